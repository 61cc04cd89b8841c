// Stand-in for the vendor's common library (Zalnonor.Common): small text-input dialog.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Zalnonor.Common.UI.Forms;

namespace Zalnonor.Common.UI.Dialogs
{
    /// <summary>
    /// Asks for one text (a name). OK is refused, with a message, while the text is empty or
    /// equal to one of the names already in use.
    /// </summary>
    public class SetString : OcForm
    {
        private readonly List<string> usedNames;
        private readonly string nameInUseMessage;
        private readonly bool caseSensitive;
        private readonly TextBox textBox;
        private readonly Button okButton;

        public SetString(string caption, string value, IEnumerable<string> usedNames, string nameInUseMessage, bool caseSensitive)
        {
            this.usedNames = usedNames == null ? new List<string>() : usedNames.ToList();
            this.nameInUseMessage = nameInUseMessage;
            this.caseSensitive = caseSensitive;

            this.Text = caption;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterParent;
            this.MinimizeBox = false;
            this.MaximizeBox = false;
            this.ShowInTaskbar = false;
            this.ClientSize = new System.Drawing.Size(320, 80);

            this.textBox = new TextBox { Text = value, Left = 12, Top = 12, Width = 296, Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top };
            this.okButton = new Button { Text = DialogResult.OK.ToString(), Left = 152, Top = 45, Width = 75 };
            Button cancelButton = new Button { Text = DialogResult.Cancel.ToString(), Left = 233, Top = 45, Width = 75, DialogResult = DialogResult.Cancel };
            this.okButton.Click += this.OnOkClick;
            this.Controls.AddRange(new Control[] { this.textBox, this.okButton, cancelButton });
            this.AcceptButton = this.okButton;
            this.CancelButton = cancelButton;
        }

        public string OkButtonText
        {
            get { return this.okButton.Text; }
            set { this.okButton.Text = value; }
        }

        /// <summary>The text entered, without surrounding blanks.</summary>
        public string Value
        {
            get { return this.textBox.Text.Trim(); }
        }

        private void OnOkClick(object sender, EventArgs e)
        {
            string value = this.Value;
            if (value.Length == 0)
            {
                this.textBox.Focus();
                return;
            }
            StringComparison comparison = this.caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
            if (this.usedNames.Any(n => string.Equals(n, value, comparison)))
            {
                OcMessageBox.Show(this, this.nameInUseMessage, this.Text, OcMessageBoxButtons.OK, OcMessageBoxIcon.Warning);
                this.textBox.SelectAll();
                this.textBox.Focus();
                return;
            }
            this.DialogResult = DialogResult.OK;
        }
    }
}
