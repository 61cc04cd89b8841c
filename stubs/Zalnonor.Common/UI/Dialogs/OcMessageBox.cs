// Stand-in for the vendor's common library (Zalnonor.Common): message box dialog.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Zalnonor.Common.UI.Dialogs
{
    public enum OcMessageBoxButtons
    {
        OK,
        YesNo,
    }

    public enum OcMessageBoxIcon
    {
        None,
        Information,
        Asterisk,
        Warning,
        Exclamation,
        Error,
        Hand,
        Question,
    }

    /// <summary>Kind of a message box without a caption: it picks the icon.</summary>
    public enum OcMessageBoxType
    {
        Information,
        Warning,
        Question,
    }

    public enum OcDialogResult
    {
        None,
        OK,
        Yes,
        No,
    }

    /// <summary>
    /// A modal message box whose buttons may carry texts of the caller's choosing.
    /// </summary>
    public static class OcMessageBox
    {
        public static OcDialogResult Show(IWin32Window owner, string text, OcMessageBoxType type, OcMessageBoxButtons buttons)
        {
            OcMessageBoxIcon icon = type == OcMessageBoxType.Warning ? OcMessageBoxIcon.Warning
                : type == OcMessageBoxType.Question ? OcMessageBoxIcon.Question
                : OcMessageBoxIcon.Information;
            return Show(owner, text, Application.ProductName, buttons, icon, null, null);
        }

        public static OcDialogResult Show(IWin32Window owner, string text, string caption, OcMessageBoxButtons buttons, OcMessageBoxIcon icon)
        {
            return Show(owner, text, caption, buttons, icon, null, null);
        }

        /// <summary>
        /// Shows the box; button1Text and button2Text, when given, replace the texts of the first
        /// two buttons (Yes and No of a YesNo box).
        /// </summary>
        public static OcDialogResult Show(IWin32Window owner, string text, string caption, OcMessageBoxButtons buttons, OcMessageBoxIcon icon, string button1Text, string button2Text)
        {
            using (MessageForm form = new MessageForm(text, caption, buttons, icon, button1Text, button2Text))
            {
                form.ShowDialog(owner);
                return form.Result;
            }
        }

        internal sealed class MessageForm : Form
        {
            internal MessageForm(string text, string caption, OcMessageBoxButtons buttons, OcMessageBoxIcon icon, string button1Text, string button2Text)
            {
                this.Text = caption;
                this.FormBorderStyle = FormBorderStyle.FixedDialog;
                this.StartPosition = FormStartPosition.CenterParent;
                this.MinimizeBox = false;
                this.MaximizeBox = false;
                this.ShowInTaskbar = false;
                this.AutoSize = true;
                this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
                this.Padding = new Padding(12);

                TableLayoutPanel layout = new TableLayoutPanel { ColumnCount = 2, RowCount = 2, AutoSize = true, Dock = DockStyle.Fill };
                Icon systemIcon = GetIcon(icon);
                if (systemIcon != null)
                {
                    layout.Controls.Add(new PictureBox { Image = systemIcon.ToBitmap(), SizeMode = PictureBoxSizeMode.AutoSize, Margin = new Padding(0, 0, 12, 0) }, 0, 0);
                }
                layout.Controls.Add(new Label { Text = text, AutoSize = true, MaximumSize = new Size(480, 0) }, 1, 0);

                FlowLayoutPanel buttonPanel = new FlowLayoutPanel { FlowDirection = FlowDirection.RightToLeft, AutoSize = true, Dock = DockStyle.Fill, Margin = new Padding(0, 12, 0, 0) };
                layout.Controls.Add(buttonPanel, 0, 1);
                layout.SetColumnSpan(buttonPanel, 2);
                this.Controls.Add(layout);

                // Added right to left: the last button of the row first. A button without a given text
                // shows the name of its result.
                switch (buttons)
                {
                    case OcMessageBoxButtons.OK:
                        this.AcceptButton = this.CancelButton = this.AddButton(buttonPanel, button1Text ?? OcDialogResult.OK.ToString(), OcDialogResult.OK);
                        break;
                    case OcMessageBoxButtons.YesNo:
                        this.CancelButton = this.AddButton(buttonPanel, button2Text ?? OcDialogResult.No.ToString(), OcDialogResult.No);
                        this.AcceptButton = this.AddButton(buttonPanel, button1Text ?? OcDialogResult.Yes.ToString(), OcDialogResult.Yes);
                        break;
                }
                this.Result = buttons == OcMessageBoxButtons.YesNo ? OcDialogResult.No : OcDialogResult.OK;
            }

            internal OcDialogResult Result { get; private set; }

            private Button AddButton(FlowLayoutPanel panel, string text, OcDialogResult result)
            {
                Button button = new Button { Text = text, AutoSize = true, MinimumSize = new Size(75, 0) };
                button.Click += delegate(object sender, EventArgs e)
                {
                    this.Result = result;
                    this.DialogResult = DialogResult.OK;
                };
                panel.Controls.Add(button);
                return button;
            }

            private static Icon GetIcon(OcMessageBoxIcon icon)
            {
                switch (icon)
                {
                    case OcMessageBoxIcon.Information:
                    case OcMessageBoxIcon.Asterisk:
                        return SystemIcons.Information;
                    case OcMessageBoxIcon.Warning:
                    case OcMessageBoxIcon.Exclamation:
                        return SystemIcons.Warning;
                    case OcMessageBoxIcon.Error:
                    case OcMessageBoxIcon.Hand:
                        return SystemIcons.Error;
                    case OcMessageBoxIcon.Question:
                        return SystemIcons.Question;
                    default:
                        return null;
                }
            }
        }
    }
}
