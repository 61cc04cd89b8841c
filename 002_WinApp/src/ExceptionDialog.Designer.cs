internal sealed partial class ExceptionDialog
{

    private System.ComponentModel.IContainer components;

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExceptionDialog));
        this.panel1 = new System.Windows.Forms.Panel();
        this.m_pictureBox1 = new System.Windows.Forms.PictureBox();
        this.m_ErrorLabel = new System.Windows.Forms.TextBox();
        this.m_okButton = new System.Windows.Forms.Button();
        this.m_exceptionDetails = new System.Windows.Forms.TextBox();
        this.m_additionalInformation = new System.Windows.Forms.Label();
        this.m_moreDetailsButton = new System.Windows.Forms.Button();
        this.m_exitButton = new System.Windows.Forms.Button();
        this.panel1.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.m_pictureBox1)).BeginInit();
        this.SuspendLayout();
        // 
        // panel1
        // 
        resources.ApplyResources(this.panel1, "panel1");
        this.panel1.BackColor = System.Drawing.Color.White;
        this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
        this.panel1.Controls.Add(this.m_pictureBox1);
        this.panel1.Controls.Add(this.m_ErrorLabel);
        this.panel1.Name = "panel1";
        // 
        // m_pictureBox1
        // 
        resources.ApplyResources(this.m_pictureBox1, "m_pictureBox1");
        this.m_pictureBox1.Image = global::Zalnonor.SpatialManager.WinApp.Properties.Resources.Error;
        this.m_pictureBox1.Name = "m_pictureBox1";
        this.m_pictureBox1.TabStop = false;
        // 
        // m_ErrorLabel
        // 
        resources.ApplyResources(this.m_ErrorLabel, "m_ErrorLabel");
        this.m_ErrorLabel.BackColor = System.Drawing.Color.White;
        this.m_ErrorLabel.BorderStyle = System.Windows.Forms.BorderStyle.None;
        this.m_ErrorLabel.Name = "m_ErrorLabel";
        this.m_ErrorLabel.ReadOnly = true;
        this.m_ErrorLabel.TabStop = false;
        // 
        // m_okButton
        // 
        resources.ApplyResources(this.m_okButton, "m_okButton");
        this.m_okButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        this.m_okButton.Name = "m_okButton";
        this.m_okButton.UseVisualStyleBackColor = true;
        this.m_okButton.Click += new System.EventHandler(this.OnOkButtonClick);
        // 
        // m_exceptionDetails
        // 
        resources.ApplyResources(this.m_exceptionDetails, "m_exceptionDetails");
        this.m_exceptionDetails.BackColor = System.Drawing.Color.White;
        this.m_exceptionDetails.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
        this.m_exceptionDetails.Name = "m_exceptionDetails";
        this.m_exceptionDetails.ReadOnly = true;
        this.m_exceptionDetails.TabStop = false;
        // 
        // m_additionalInformation
        // 
        resources.ApplyResources(this.m_additionalInformation, "m_additionalInformation");
        this.m_additionalInformation.Name = "m_additionalInformation";
        // 
        // m_moreDetailsButton
        // 
        resources.ApplyResources(this.m_moreDetailsButton, "m_moreDetailsButton");
        this.m_moreDetailsButton.Name = "m_moreDetailsButton";
        this.m_moreDetailsButton.UseVisualStyleBackColor = true;
        this.m_moreDetailsButton.Click += new System.EventHandler(this.OnMoreDetailsButtonClick);
        // 
        // m_exitButton
        // 
        resources.ApplyResources(this.m_exitButton, "m_exitButton");
        this.m_exitButton.Name = "m_exitButton";
        this.m_exitButton.UseVisualStyleBackColor = true;
        this.m_exitButton.Click += new System.EventHandler(this.OnExit);
        // 
        // ExceptionDialog
        // 
        this.AcceptButton = this.m_okButton;
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.CancelButton = this.m_okButton;
        this.Controls.Add(this.m_exitButton);
        this.Controls.Add(this.m_moreDetailsButton);
        this.Controls.Add(this.m_additionalInformation);
        this.Controls.Add(this.m_exceptionDetails);
        this.Controls.Add(this.m_okButton);
        this.Controls.Add(this.panel1);
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "ExceptionForm";
        this.ShowIcon = false;
        this.ShowInTaskbar = false;
        this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
        this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.OnFormClosing);
        this.panel1.ResumeLayout(false);
        this.panel1.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)(this.m_pictureBox1)).EndInit();
        this.ResumeLayout(false);
        this.PerformLayout();

    }
    #endregion

    private System.Windows.Forms.Panel panel1;
    private System.Windows.Forms.PictureBox m_pictureBox1;
    private System.Windows.Forms.TextBox m_ErrorLabel;
    private System.Windows.Forms.Button m_okButton;
    private System.Windows.Forms.TextBox m_exceptionDetails;
    private System.Windows.Forms.Label m_additionalInformation;
    private System.Windows.Forms.Button m_moreDetailsButton;
    private System.Windows.Forms.Button m_exitButton;
}
