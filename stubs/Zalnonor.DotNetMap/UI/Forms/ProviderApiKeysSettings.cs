// Stand-in for the vendor's GIS library (Zalnonor.DotNetMap): dialog editing the API keys of the web service providers.
using System;
using System.Windows.Forms;
using Zalnonor.DotNetMap.Data.ApiKey;

namespace Zalnonor.DotNetMap.UI.Forms
{
    public class ProviderApiKeysSettings : Form
    {
        private readonly DataGridView grid = new DataGridView();

        public ProviderApiKeysSettings()
        {
            Button ok = new Button { DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            Button cancel = new Button { DialogResult = DialogResult.Cancel, Dock = DockStyle.Bottom };
            this.grid.Dock = DockStyle.Fill;
            this.grid.AllowUserToAddRows = false;
            this.grid.Columns.Add("Name", string.Empty);
            this.grid.Columns.Add("ApiKey", string.Empty);
            this.grid.Columns[0].ReadOnly = true;
            foreach (ApiKeyProvider provider in ApiKeyManager.Providers)
            {
                this.grid.Rows.Add(provider.Name, provider.ApiKey);
            }
            this.Controls.Add(this.grid);
            this.Controls.Add(ok);
            this.Controls.Add(cancel);
            this.AcceptButton = ok;
            this.CancelButton = cancel;
            this.ClientSize = new System.Drawing.Size(400, 240);
            this.ShowInTaskbar = false;
            ok.Click += this.OnOkClick;
        }

        private void OnOkClick(object sender, EventArgs e)
        {
            this.grid.EndEdit();
            foreach (DataGridViewRow row in this.grid.Rows)
            {
                ApiKeyManager.SetProviderApiKey((string)row.Cells[0].Value, Convert.ToString(row.Cells[1].Value));
            }
        }

        /// <summary>When the provider's capability needs a key that is not set, asks the user for it.</summary>
        public static void CheckProviderCapability(string providerName, ApiKeyCapabilityTypeEnum capability, IWin32Window owner)
        {
            if (!ApiKeyManager.IsProviderCapabilityEnabled(providerName, capability))
            {
                using (ProviderApiKeysSettings settings = new ProviderApiKeysSettings())
                {
                    settings.ShowDialog(owner);
                }
            }
        }
    }
}
