/*
 * Shows a connection's parameters as key and value rows in a grid, lets the user edit the values
 * and checks them by opening a test connection. The Connection setter fills the grid from Info().
 * CreateEditedConnection turns the grid back into a connection string and asks the original
 * connection's provider for a new connection. TestParameters opens such a connection read-only and
 * reports the result in a message box. SaveConnectionProperties replaces Connection with a
 * read-write one, which also reloads the grid.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using System.Windows.Forms;
using Zalnonor.Common.UI.Dialogs;
using Zalnonor.DotNetMap.Data.Features;
using Zalnonor.DotNetMap.Data.Providers;
using Zalnonor.SpatialManager.WinApp.Properties;

namespace Zalnonor.SpatialManager.Common.UI.Controls
{
    /// <summary>
    /// Edits the parameters of a connection (a row for each) and tests them: a connection made
    /// from the edited values must open and hold the schema and feature class given.
    /// </summary>
    public class CnnParamWithTest : UserControl
    {
        private readonly Label sourceLabel = new Label { Dock = DockStyle.Top, AutoEllipsis = true };
        private readonly DataGridView grid = new DataGridView();
        private readonly Button testButton = new Button { Dock = DockStyle.Bottom, Text = Resources.strConnection };
        private Connection connection;
        private string sourceName;

        public CnnParamWithTest()
        {
            this.grid.Dock = DockStyle.Fill;
            this.grid.AllowUserToAddRows = false;
            this.grid.AllowUserToDeleteRows = false;
            this.grid.RowHeadersVisible = false;
            this.grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.grid.Columns.Add("key", Resources.strPropertyName);
            this.grid.Columns.Add("value", Resources.strCurrentValue);
            // Only the value column is editable; the keys come from the connection and are written
            // back unchanged.
            this.grid.Columns[0].ReadOnly = true;
            // The button reports success as well as failure; callers passing false hear only of
            // failures.
            this.testButton.Click += (sender, e) => this.TestParameters(true);
            // The Fill grid is added first, so it is docked last and takes the space left by the
            // label at the top and the button at the bottom.
            this.Controls.Add(this.grid);
            this.Controls.Add(this.sourceLabel);
            this.Controls.Add(this.testButton);
        }

        /// <summary>The connection edited; after SaveConnectionProperties, the one made from the edited values.</summary>
        public Connection Connection
        {
            get { return this.connection; }
            set
            {
                this.connection = value;
                // Old rows are removed first. A null connection leaves the grid empty, and later
                // tests then return false.
                this.grid.Rows.Clear();
                if (value != null)
                {
                    foreach (KeyValuePair<string, string> pair in value.Info())
                    {
                        this.grid.Rows.Add(pair.Key, pair.Value);
                    }
                }
            }
        }

        public string SchemaName { get; set; }

        public string FeatureClassName { get; set; }

        public ReadOnlyCollection<Field> SourceFields { get; set; }

        public string SourceName
        {
            get { return this.sourceName; }
            set
            {
                this.sourceName = value;
                this.sourceLabel.Text = value;
            }
        }

        /// <summary>
        /// True when a read-only connection made from the edited values opens (a missing file does
        /// not) and holds the schema and feature class; else the user is told and false is returned.
        /// </summary>
        public bool TestParameters(bool showSuccessMessage)
        {
            bool valid = false;
            try
            {
                using (Connection test = this.CreateEditedConnection(Zalnonor.DotNetMap.Data.Providers.ConnectionMode.ReadOnly))
                {
                    if (test != null)
                    {
                        test.Open();
                        // An empty SchemaName needs only a successful Open; an empty
                        // FeatureClassName needs only the schema to exist.
                        valid = string.IsNullOrEmpty(this.SchemaName)
                            || (test.Schemas.SchemaExists(this.SchemaName)
                                && (string.IsNullOrEmpty(this.FeatureClassName) || test.Schemas[this.SchemaName].FeatureClasses.FeatureClassExists(this.FeatureClassName)));
                    }
                }
            }
            catch (Exception exception)
            {
                // The exception text is added to the message and false is returned at once, so the
                // plain message below is not shown as well.
                OcMessageBox.Show(this, Resources.strCantConnectToTheDatasource + Environment.NewLine + exception.Message, OcMessageBoxType.Warning, OcMessageBoxButtons.OK);
                return false;
            }
            // A null test connection, when no connection is set, also ends here as false.
            if (!valid)
            {
                OcMessageBox.Show(this, Resources.strCantConnectToTheDatasource, OcMessageBoxType.Warning, OcMessageBoxButtons.OK);
            }
            else if (showSuccessMessage)
            {
                OcMessageBox.Show(this, Resources.strTheOperationWasSuccessful, OcMessageBoxType.Information, OcMessageBoxButtons.OK);
            }
            return valid;
        }

        /// <summary>The connection becomes one made from the edited values.</summary>
        public void SaveConnectionProperties()
        {
            // Nothing changes when no connection is set; the new connection is not opened here.
            Connection edited = this.CreateEditedConnection(Zalnonor.DotNetMap.Data.Providers.ConnectionMode.ReadWrite);
            if (edited != null)
            {
                this.Connection = edited;
            }
        }

        private Connection CreateEditedConnection(Zalnonor.DotNetMap.Data.Providers.ConnectionMode mode)
        {
            if (this.connection == null)
            {
                return null;
            }
            // Commits a cell still being edited, so its value goes into the string.
            this.grid.EndEdit();
            // For example, rows (File, a.shp) and (Name, roads) give "Provider=" plus the provider
            // key, then ";File=a.shp;Name=roads;". A null cell appends nothing, leaving "key=;".
            StringBuilder text = new StringBuilder("Provider=" + this.connection.Provider.Key + ";");
            foreach (DataGridViewRow row in this.grid.Rows)
            {
                text.Append(row.Cells[0].Value).Append('=').Append(row.Cells[1].Value).Append(';');
            }
            // The original connection's provider makes the new connection, so the provider can't
            // change through the grid.
            return this.connection.Provider.CreateConnection(text.ToString(), mode);
        }
    }
}
