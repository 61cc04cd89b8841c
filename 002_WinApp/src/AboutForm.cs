/*
 * Builds the About dialog. The constructor fills the designer-created controls with the title, a
 * version and platform line, the license description, the EULA text and a changelog link whose
 * target comes from the user settings. The changelog URL is stored as link data on the label and
 * read back by the click handler, which opens it or shows an information message when it is empty.
 * The OK button is both the accept and the cancel button, so Enter and Escape both close the
 * dialog.
 */
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using System.Reflection;

using Zalnonor.Common;
using Zalnonor.Common.UI.Forms;
using Zalnonor.Common.UI.Dialogs;
using Zalnonor.SpatialManager.Common;
using Zalnonor.SpatialManager.WinApp.Properties;

/// <summary>
/// Describes About form.
/// </summary>
internal sealed class AboutForm : OcForm
{
    #region Fields
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private IContainer components;

    private Button _okButton;
    private Label _infoLabel;
    private PictureBox _pictureBox;
    private RichTextBox _eulaRichTextBox;
    private Label _licenseDescriptionLabel;
    private LinkLabel _changeLogLinkLabel;
    private LinkLabel _linkLabel;
    #endregion

    #region Constructors
    /// <summary>
    /// Initializes a new instance of the <see cref="AboutForm"/> class.
    /// </summary>
    /// <param name="setting">The setting file.</param>
    internal AboutForm(AppUserSettings setting)
    {
        // Must run first, because every following line writes to controls this call creates.
        InitializeComponent();

        Text = string.Format(CultureInfo.CurrentCulture, Resources.strAbout0, AssemblyAttributes.AssemblyTitle(Assembly.GetExecutingAssembly()));

        _licenseDescriptionLabel.Text = LicenseGuard.GetLicenseDescription();
        // Joins the assembly version, the platform string and a fixed "64Bit" suffix with spaced
        // dashes.
        _infoLabel.Text = AssemblyAttributes.AssemblyVersion(Assembly.GetExecutingAssembly()) + "   -   " + Utils.GetPlatformString() + "   -   64Bit";
        _eulaRichTextBox.Rtf = Eula.Terms;

        _changeLogLinkLabel.Text = Resources.strApplicationChangelog;
        // An empty string marks a missing changelog URL, which the click handler turns into a
        // message instead of opening a browser.
        string data = string.Empty;
        if (setting.ChangeLogUrl != null)
        {
            data = setting.ChangeLogUrl.ToString();
        }
        // The link spans the whole label text, from 0 to its length, so a click anywhere on it
        // carries the URL as LinkData.
        _changeLogLinkLabel.Links.Add(new LinkLabel.Link(0, _changeLogLinkLabel.Text.Length, data));
        _changeLogLinkLabel.LinkClicked += _changeLogLinkLabel_LinkClicked;
    }
    #endregion

    #region Methods
    /// <summary>
    /// <see cref="LinkLabel"/> clicked event. If url was available web browser with corrent address will be started, otherwise the message box will see.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="LinkLabelLinkClickedEventArgs"/> instance containing the event data.</param>
    private void _changeLogLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
        // The `as` cast gives null for non-string link data, and IsNullOrEmpty treats that like
        // the empty default.
        string url = e.Link.LinkData as string;
        if (string.IsNullOrEmpty(url))
        {
            OcMessageBox.Show(this, Resources.strCouldNotGetApplicationChangelog, Resources.strInformation, OcMessageBoxButtons.OK, OcMessageBoxIcon.Information);
            return;
        }

        Utils.OpenUrl(url);
    }

    /// <summary>
    /// LinkLabel clicked event.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="LinkLabelLinkClickedEventArgs"/> instance containing the event data.</param>
    private void _linkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
        Utils.OpenUrl(Resources.strLicenseWebAddress);
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
        // Only the designer container is disposed here; base.Dispose releases the form and its
        // child controls.
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Required method for Designer support.
    /// </summary>
    private void InitializeComponent()
    {
        ComponentResourceManager resources = new ComponentResourceManager(typeof(AboutForm));
        _okButton = new Button();
        _infoLabel = new Label();
        _pictureBox = new PictureBox();
        _eulaRichTextBox = new RichTextBox();
        _licenseDescriptionLabel = new Label();
        _changeLogLinkLabel = new LinkLabel();
        _linkLabel = new LinkLabel();
        ((ISupportInitialize)_pictureBox).BeginInit();
        SuspendLayout();
        // 
        // _okButton
        // 
        resources.ApplyResources(_okButton, "_okButton");
        _okButton.DialogResult = DialogResult.Cancel;
        _okButton.Name = "_okButton";
        _okButton.Text = Resources.strOK;
        // 
        // _infoLabel
        // 
        resources.ApplyResources(_infoLabel, "_infoLabel");
        _infoLabel.BackColor = Color.Transparent;
        _infoLabel.ForeColor = Color.White;
        _infoLabel.Name = "_infoLabel";
        // 
        // _pictureBox
        // 
        resources.ApplyResources(_pictureBox, "_pictureBox");
        _pictureBox.BorderStyle = BorderStyle.FixedSingle;
        _pictureBox.Image = Resources.About;
        _pictureBox.Name = "_pictureBox";
        _pictureBox.TabStop = false;
        // 
        // _eulaRichTextBox
        // 
        resources.ApplyResources(_eulaRichTextBox, "_eulaRichTextBox");
        _eulaRichTextBox.BackColor = Color.White;
        _eulaRichTextBox.BorderStyle = BorderStyle.FixedSingle;
        _eulaRichTextBox.ForeColor = Color.Gray;
        _eulaRichTextBox.Name = "_eulaRichTextBox";
        _eulaRichTextBox.ReadOnly = true;
        // 
        // _licenseDescriptionLabel
        // 
        resources.ApplyResources(_licenseDescriptionLabel, "_licenseDescriptionLabel");
        _licenseDescriptionLabel.BackColor = Color.Transparent;
        _licenseDescriptionLabel.ForeColor = Color.White;
        _licenseDescriptionLabel.Name = "_licenseDescriptionLabel";
        // 
        // _changeLogLinkLabel
        // 
        resources.ApplyResources(_changeLogLinkLabel, "_changeLogLinkLabel");
        _changeLogLinkLabel.Name = "_changeLogLinkLabel";
        _changeLogLinkLabel.TabStop = true;
        // 
        // _linkLabel
        // 
        resources.ApplyResources(_linkLabel, "_linkLabel");
        _linkLabel.Name = "_linkLabel";
        _linkLabel.TabStop = true;
        _linkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(_linkLabel_LinkClicked);
        // 
        // AboutForm
        // 
        AcceptButton = _okButton;
        resources.ApplyResources(this, "$this");
        AutoScaleMode = AutoScaleMode.Font;
        BackgroundImage = Resources.About;
        CancelButton = _okButton;
        Controls.Add(_linkLabel);
        Controls.Add(_changeLogLinkLabel);
        Controls.Add(_licenseDescriptionLabel);
        Controls.Add(_eulaRichTextBox);
        Controls.Add(_infoLabel);
        Controls.Add(_okButton);
        Controls.Add(_pictureBox);
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "AboutForm";
        ShowIcon = false;
        ShowInTaskbar = false;
        ((ISupportInitialize)_pictureBox).EndInit();
        ResumeLayout(false);
        PerformLayout();
    }
    #endregion
}
