/*
 * Asks the user how to go on while a layer's map data is loading: redraw everything, draw only the
 * new data, or abort. The choice is kept in mode and read back through GetResult, and
 * ShouldRemember tells whether the remember box applies.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Zalnonor.Common;
using Zalnonor.Common.UI.Dialogs;
using Zalnonor.Common.UI.Forms;

internal sealed class LoadingCancelDialog : OcForm {
	/// <summary>
	/// Stays None until a choice is made, and is None after a confirmed abort or when the dialog is
	/// closed any other way.
	/// </summary>
	private ConnectionMode mode;
	/// <summary>
	/// Required designer variable.
	/// </summary>
	private IContainer components;
	private Label messageLabel;
	private Button noButton;
	private GroupBox optionsGroupBox;
	private RadioButton redrawAllRadioButton;
	private RadioButton drawNewDataRadioButton;
	private PictureBox iconPictureBox;
	private CheckBox rememberCheckBox;
	private Label layerNameLabel;
	private Button abortButton;

	internal LoadingCancelDialog(string layerName, string message) {
		InitializeComponent();
		if (!LicenseGuard.IsLicensed()) {
			throw LicenseGuard.CreateLicenseException();
		}
		layerNameLabel.Text = Zalnonor.SpatialManager.WinApp.Properties.Resources.strLayer + StringTable.ctw(-2106714737) + layerName;
		messageLabel.Text = message;
		drawNewDataRadioButton.Checked = true;
		mode = ConnectionMode.None;
	}

	internal bool ShouldRemember() {
		// The box starts checked, but a disabled box counts as not remembered.
		return rememberCheckBox.Checked && rememberCheckBox.Enabled;
	}

	internal ConnectionMode GetResult() {
		return mode;
	}

	private void NoButton_Click(object sender, EventArgs e) {
		// noButton is the AcceptButton, so pressing Enter also lands here; the constructor
		// preselects the new-data option.
		if (redrawAllRadioButton.Checked) {
			mode = ConnectionMode.RedrawAll;
		} else {
			mode = ConnectionMode.DrawNewData;
		}
		base.Close();
	}

	private void AbortButton_Click(object sender, EventArgs e) {
		// Only a Yes answer closes the dialog; No leaves it open with mode unchanged.
		if (OcMessageBox.Show(
			this, Zalnonor.SpatialManager.WinApp.Properties.Resources.strAreYouSureYouWantToCancelMapLoading, Zalnonor.SpatialManager.WinApp.Properties.Resources.strQuestion, OcMessageBoxButtons.YesNo, OcMessageBoxIcon.Warning,
			Zalnonor.SpatialManager.WinApp.Properties.Resources.strCancelLoading, Zalnonor.SpatialManager.WinApp.Properties.Resources.strDoNotCancelLoading
			) == OcDialogResult.Yes) {
			DialogResult = DialogResult.Cancel;
			mode = ConnectionMode.None;
			base.Close();
		}
	}

	protected override void Dispose(bool disposing) {
		if (disposing && components != null) {
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	#region Windows Form Designer generated code
	/// <summary>
	/// Required method for Designer support - do not modify
	/// the contents of this method with the code editor.
	/// </summary>
	private void InitializeComponent() {
		System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LoadingCancelDialog));
		this.messageLabel = new System.Windows.Forms.Label();
		this.noButton = new System.Windows.Forms.Button();
		this.optionsGroupBox = new System.Windows.Forms.GroupBox();
		this.redrawAllRadioButton = new System.Windows.Forms.RadioButton();
		this.drawNewDataRadioButton = new System.Windows.Forms.RadioButton();
		this.iconPictureBox = new System.Windows.Forms.PictureBox();
		this.rememberCheckBox = new System.Windows.Forms.CheckBox();
		this.layerNameLabel = new System.Windows.Forms.Label();
		this.abortButton = new System.Windows.Forms.Button();
		this.optionsGroupBox.SuspendLayout();
		((System.ComponentModel.ISupportInitialize)(this.iconPictureBox)).BeginInit();
		this.SuspendLayout();
		resources.ApplyResources(this.messageLabel, StringTable.ctw(-2106710749));
		this.messageLabel.Name = StringTable.ctw(-2106710749);
		resources.ApplyResources(this.noButton, StringTable.ctw(-2106710704));
		this.noButton.Name = StringTable.ctw(-2106710704);
		this.noButton.UseVisualStyleBackColor = true;
		this.noButton.Click += new System.EventHandler(NoButton_Click);
		resources.ApplyResources(this.optionsGroupBox, StringTable.ctw(-2106692923));
		this.optionsGroupBox.Controls.Add(this.redrawAllRadioButton);
		this.optionsGroupBox.Controls.Add(this.drawNewDataRadioButton);
		this.optionsGroupBox.Name = StringTable.ctw(-2106692923);
		this.optionsGroupBox.TabStop = false;
		resources.ApplyResources(this.redrawAllRadioButton, StringTable.ctw(-2106710716));
		this.redrawAllRadioButton.Name = StringTable.ctw(-2106710716);
		this.redrawAllRadioButton.TabStop = true;
		this.redrawAllRadioButton.UseVisualStyleBackColor = true;
		resources.ApplyResources(this.drawNewDataRadioButton, StringTable.ctw(-2106710674));
		this.drawNewDataRadioButton.Name = StringTable.ctw(-2106710674);
		this.drawNewDataRadioButton.TabStop = true;
		this.drawNewDataRadioButton.UseVisualStyleBackColor = true;
		resources.ApplyResources(this.iconPictureBox, StringTable.ctw(-2106699255));
		this.iconPictureBox.Image = global::Zalnonor.SpatialManager.WinApp.Properties.Resources.Error;
		this.iconPictureBox.Name = StringTable.ctw(-2106699255);
		this.iconPictureBox.TabStop = false;
		resources.ApplyResources(this.rememberCheckBox, StringTable.ctw(-2106710642));
		this.rememberCheckBox.Checked = true;
		this.rememberCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
		this.rememberCheckBox.Name = StringTable.ctw(-2106710642);
		this.rememberCheckBox.UseVisualStyleBackColor = true;
		resources.ApplyResources(this.layerNameLabel, StringTable.ctw(-2106710607));
		this.layerNameLabel.Name = StringTable.ctw(-2106710607);
		resources.ApplyResources(this.abortButton, StringTable.ctw(-2106692812));
		this.abortButton.Name = StringTable.ctw(-2106692812);
		this.abortButton.UseVisualStyleBackColor = true;
		this.abortButton.Click += new System.EventHandler(AbortButton_Click);
		this.AcceptButton = this.noButton;
		resources.ApplyResources(this, StringTable.ctw(-2106698904));
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		this.Controls.Add(this.abortButton);
		this.Controls.Add(this.layerNameLabel);
		this.Controls.Add(this.noButton);
		this.Controls.Add(this.rememberCheckBox);
		this.Controls.Add(this.iconPictureBox);
		this.Controls.Add(this.optionsGroupBox);
		this.Controls.Add(this.messageLabel);
		this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
		this.MaximizeBox = false;
		this.MinimizeBox = false;
		this.Name = StringTable.ctw(-2106710566);
		this.ShowIcon = false;
		this.ShowInTaskbar = false;
		this.optionsGroupBox.ResumeLayout(false);
		this.optionsGroupBox.PerformLayout();
		((System.ComponentModel.ISupportInitialize)(this.iconPictureBox)).EndInit();
		this.ResumeLayout(false);
		this.PerformLayout();
	}
	#endregion
}
