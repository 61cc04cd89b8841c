/*
 * A fixed-size licence dialog built in code, with a header of product, edition and optional day
 * count, the caller's message, and buttons whose clicks are passed on as events while the dialog
 * stays open. Only the close button and Escape end it, both with Abort; the licence actions
 * themselves are left to the handlers of SetLicenseClicked, ExpandMaintentanceClicked and
 * ViewLicenseInfoClicked.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Zalnonor.SpatialManager.Common.Utils;
using Zalnonor.SpatialManager.WinApp.Properties;

namespace Zalnonor.SpatialManager.Common.UI.Dialogs
{
    /// <summary>
    /// The licence dialog: a trial's remaining days or a licence refusal, with the actions the
    /// caller offers (set a licence, expand maintenance, view the licence information of the key).
    /// Closing it answers Abort.
    /// </summary>
    internal sealed class TrialVersionDialog : Zalnonor.Common.UI.Forms.OcForm
    {
        /// <summary>
        /// Carries the text of the key box as it was when the button was clicked.
        /// </summary>
        internal sealed class ViewLicenseInfoEventArgs : EventArgs
        {
            internal ViewLicenseInfoEventArgs(string activationKey)
            {
                this.ActivationKey = activationKey;
            }

            internal string ActivationKey { get; private set; }
        }

        private Label headerLabel;
        private Label messageLabel;
        private TextBox keyTextBox;
        private Button setLicenseButton;
        private Button expandMaintenanceButton;
        private Button viewLicenseInfoButton;
        private Button closeButton;

        internal event EventHandler SetLicenseClicked;

        internal event EventHandler ExpandMaintentanceClicked;

        internal event EventHandler<ViewLicenseInfoEventArgs> ViewLicenseInfoClicked;

        /// <summary>
        /// Hides the licence-info button and the key box.
        /// </summary>
        internal TrialVersionDialog(int remainingDays, SpmProductEnum product, EditionEnum edition, string title, string message, bool offerRenewal)
            : this(remainingDays, product, edition, title, message, offerRenewal, false, false)
        {
        }

        /// <summary>
        /// A negative remainingDays (other than a count) shows no day count. The view-licence-info
        /// button and the activation key are shown only when asked for.
        /// </summary>
        internal TrialVersionDialog(int remainingDays, SpmProductEnum product, EditionEnum edition, string title, string message, bool offerRenewal, bool showLicenseInfo, bool showActivationKey)
        {
            this.InitializeComponent();
            this.Text = title;
            // The enum values appear by their names. For example, 5 remaining days give "product -
            // edition - 5", while -1 leaves the count out.
            this.headerLabel.Text = product + " - " + edition + (remainingDays >= 0 ? " - " + remainingDays.ToString(CultureInfo.CurrentCulture) : string.Empty);
            this.messageLabel.Text = message;
            this.expandMaintenanceButton.Visible = offerRenewal;
            this.viewLicenseInfoButton.Visible = showLicenseInfo;
            this.keyTextBox.Visible = showActivationKey;
        }

        internal string ActivationKey
        {
            get { return this.keyTextBox.Text; }
            set { this.keyTextBox.Text = value; }
        }

        private void OnSetLicenseClick(object sender, EventArgs e)
        {
            this.SetLicenseClicked?.Invoke(this, EventArgs.Empty);
        }

        private void OnExpandMaintenanceClick(object sender, EventArgs e)
        {
            this.ExpandMaintentanceClicked?.Invoke(this, EventArgs.Empty);
        }

        private void OnViewLicenseInfoClick(object sender, EventArgs e)
        {
            // The key is read at click time, so any edit the user made in the key box is passed
            // on.
            this.ViewLicenseInfoClicked?.Invoke(this, new ViewLicenseInfoEventArgs(this.ActivationKey));
        }

        /// <summary>
        /// Places the controls at fixed coordinates on a 444 by 210 client area. Only the close
        /// button has a DialogResult, Abort, which also serves Escape, so the other buttons never
        /// close the dialog by themselves.
        /// </summary>
        private void InitializeComponent()
        {
            this.headerLabel = new Label();
            this.messageLabel = new Label();
            this.keyTextBox = new TextBox();
            this.setLicenseButton = new Button();
            this.expandMaintenanceButton = new Button();
            this.viewLicenseInfoButton = new Button();
            this.closeButton = new Button();
            this.SuspendLayout();
            this.headerLabel.Font = new Font(this.Font, FontStyle.Bold);
            this.headerLabel.Location = new Point(12, 12);
            this.headerLabel.Size = new Size(420, 20);
            this.messageLabel.Location = new Point(12, 40);
            this.messageLabel.Size = new Size(420, 90);
            this.keyTextBox.Location = new Point(12, 136);
            this.keyTextBox.Size = new Size(420, 20);
            this.setLicenseButton.Image = Resources.key_go;
            this.setLicenseButton.Location = new Point(12, 168);
            this.setLicenseButton.Size = new Size(40, 30);
            this.setLicenseButton.Click += this.OnSetLicenseClick;
            this.expandMaintenanceButton.Image = Resources.update;
            this.expandMaintenanceButton.Location = new Point(58, 168);
            this.expandMaintenanceButton.Size = new Size(40, 30);
            this.expandMaintenanceButton.Click += this.OnExpandMaintenanceClick;
            this.viewLicenseInfoButton.Image = Resources.license;
            this.viewLicenseInfoButton.Location = new Point(104, 168);
            this.viewLicenseInfoButton.Size = new Size(40, 30);
            this.viewLicenseInfoButton.Click += this.OnViewLicenseInfoClick;
            this.closeButton.DialogResult = DialogResult.Abort;
            this.closeButton.Image = Resources.Close;
            this.closeButton.Location = new Point(392, 168);
            this.closeButton.Size = new Size(40, 30);
            this.CancelButton = this.closeButton;
            this.ClientSize = new Size(444, 210);
            this.Controls.AddRange(new Control[] { this.headerLabel, this.messageLabel, this.keyTextBox, this.setLicenseButton, this.expandMaintenanceButton, this.viewLicenseInfoButton, this.closeButton });
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
