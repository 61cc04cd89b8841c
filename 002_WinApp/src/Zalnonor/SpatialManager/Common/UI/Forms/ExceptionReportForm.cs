/*
 * Shows the exception's type as the title, the report file text on top and the full exception text
 * in a scrollable, unwrapped, read-only box.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Zalnonor.SpatialManager.Common.UI.Forms
{
    /// <summary>
    /// The details of an exception (its full text, inner exceptions and stack traces) and the
    /// exception report file, or the text that stands in its place.
    /// </summary>
    internal sealed class ExceptionReportForm : Zalnonor.Common.UI.Forms.OcForm
    {
        private TextBox reportFileTextBox;
        private TextBox detailsTextBox;
        private Button okButton;

        internal ExceptionReportForm(Exception exception, string reportFile)
        {
            this.InitializeComponent();
            this.Text = exception.GetType().FullName;
            this.reportFileTextBox.Text = reportFile;
            this.detailsTextBox.Text = exception.ToString();
        }

        /// <summary>
        /// The OK button is both the Accept and the Cancel button, so Enter and Escape both close
        /// with OK.
        /// </summary>
        private void InitializeComponent()
        {
            this.reportFileTextBox = new TextBox();
            this.detailsTextBox = new TextBox();
            this.okButton = new Button();
            this.SuspendLayout();
            this.reportFileTextBox.Dock = DockStyle.Top;
            this.reportFileTextBox.ReadOnly = true;
            this.detailsTextBox.Dock = DockStyle.Fill;
            this.detailsTextBox.Multiline = true;
            this.detailsTextBox.ReadOnly = true;
            this.detailsTextBox.ScrollBars = ScrollBars.Both;
            this.detailsTextBox.WordWrap = false;
            this.okButton.DialogResult = DialogResult.OK;
            this.okButton.Dock = DockStyle.Bottom;
            this.okButton.Image = Zalnonor.SpatialManager.WinApp.Properties.Resources.Success;
            this.okButton.Size = new Size(80, 28);
            this.AcceptButton = this.okButton;
            this.CancelButton = this.okButton;
            this.ClientSize = new Size(600, 400);
            this.Controls.Add(this.detailsTextBox);
            this.Controls.Add(this.reportFileTextBox);
            this.Controls.Add(this.okButton);
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
