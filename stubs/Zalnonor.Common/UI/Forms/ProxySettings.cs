// Stand-in for the vendor's common library (Zalnonor.Common): dialog that edits the proxy settings.
using System;
using System.Windows.Forms;

namespace Zalnonor.Common.UI.Forms
{
    /// <summary>
    /// Edits the proxy settings held by <see cref="WebRequestProxy"/>; OK stores them there and
    /// makes the next connection check ask again. The fields are labelled with the names of the
    /// settings.
    /// </summary>
    public class ProxySettings : OcForm
    {
        private readonly TextBox host = new TextBox();
        private readonly NumericUpDown port = new NumericUpDown { Maximum = 65535 };
        private readonly TextBox user = new TextBox();
        private readonly TextBox password = new TextBox { UseSystemPasswordChar = true };
        private readonly TextBox domain = new TextBox();
        private readonly CheckBox windowsAuthentication = new CheckBox { Text = nameof(WebRequestProxy.ProxyWindowsAuthentication), AutoSize = true };

        public ProxySettings()
        {
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterParent;
            this.MinimizeBox = false;
            this.MaximizeBox = false;
            this.ShowInTaskbar = false;
            this.AutoSize = true;
            this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.Padding = new Padding(8);

            TableLayoutPanel layout = new TableLayoutPanel { ColumnCount = 2, AutoSize = true, Dock = DockStyle.Fill };
            this.AddRow(layout, nameof(WebRequestProxy.ProxyHost), this.host);
            this.AddRow(layout, nameof(WebRequestProxy.ProxyPort), this.port);
            this.AddRow(layout, nameof(WebRequestProxy.ProxyUser), this.user);
            this.AddRow(layout, nameof(WebRequestProxy.ProxyPassword), this.password);
            this.AddRow(layout, nameof(WebRequestProxy.ProxyDomain), this.domain);
            layout.Controls.Add(this.windowsAuthentication);
            layout.SetColumnSpan(this.windowsAuthentication, 2);

            Button ok = new Button { Text = DialogResult.OK.ToString() };
            Button cancel = new Button { Text = DialogResult.Cancel.ToString(), DialogResult = DialogResult.Cancel };
            ok.Click += this.OnOkClick;
            FlowLayoutPanel buttons = new FlowLayoutPanel { FlowDirection = FlowDirection.RightToLeft, AutoSize = true, Dock = DockStyle.Fill };
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);
            layout.Controls.Add(buttons);
            layout.SetColumnSpan(buttons, 2);
            this.Controls.Add(layout);
            this.AcceptButton = ok;
            this.CancelButton = cancel;

            this.host.Text = WebRequestProxy.ProxyHost;
            this.port.Value = Math.Max(0, Math.Min(65535, WebRequestProxy.ProxyPort));
            this.user.Text = WebRequestProxy.ProxyUser;
            this.password.Text = WebRequestProxy.ProxyPassword;
            this.domain.Text = WebRequestProxy.ProxyDomain;
            this.windowsAuthentication.Checked = WebRequestProxy.ProxyWindowsAuthentication;
            this.windowsAuthentication.CheckedChanged += delegate { this.UpdateCredentialFields(); };
            this.UpdateCredentialFields();
        }

        private void AddRow(TableLayoutPanel layout, string label, Control field)
        {
            field.Width = 200;
            layout.Controls.Add(new Label { Text = label, AutoSize = true, Anchor = AnchorStyles.Left });
            layout.Controls.Add(field);
        }

        /// <summary>User, password and domain apply only without Windows authentication.</summary>
        private void UpdateCredentialFields()
        {
            bool own = !this.windowsAuthentication.Checked;
            this.user.Enabled = own;
            this.password.Enabled = own;
            this.domain.Enabled = own;
        }

        private void OnOkClick(object sender, EventArgs e)
        {
            WebRequestProxy.ProxyHost = this.host.Text.Trim();
            WebRequestProxy.ProxyPort = (int)this.port.Value;
            WebRequestProxy.ProxyUser = this.user.Text;
            WebRequestProxy.ProxyPassword = this.password.Text;
            WebRequestProxy.ProxyDomain = this.domain.Text;
            WebRequestProxy.ProxyWindowsAuthentication = this.windowsAuthentication.Checked;
            WebRequestProxy.ResetValidateConnection();
            this.DialogResult = DialogResult.OK;
        }
    }
}
