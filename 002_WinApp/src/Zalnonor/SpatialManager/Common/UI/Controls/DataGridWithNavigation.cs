/*
 * Combines a caption, a tool strip, a LayerDataGrid and a footer into the attribute grid control,
 * which reaches the rest of the program only through events. Tool buttons and row double-clicks
 * raise ViewChangeRequested, FieldsCalculatorRequested or TableDisconnectRequested. Selection
 * changes ask the host for counts through GridStatusBarStateRefreshing and rewrite the footer.
 * Export asks the host for a folder and a file name, writes CSV lines while raising a progress
 * event per feature, and reports the folder used. The host answers by filling settable properties
 * of the nested EventArgs classes, which this control reads after raising.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Zalnonor.DotNetMap.Data.Features;
using Zalnonor.DotNetMap.Data.Providers;
using Zalnonor.DotNetMap.UI.Forms;
using Zalnonor.SpatialManager.WinApp.Properties;

namespace Zalnonor.SpatialManager.Common.UI.Controls
{
    /// <summary>
    /// The attribute grid of the main window: a caption, a tool strip (zoom to the selected rows, centre
    /// on them, field calculator on the current column, export to a CSV file, disconnect the table), the
    /// grid, and a footer with the selection counts. The host answers its requests through the events.
    /// </summary>
    public class DataGridWithNavigation : UserControl
    {
        private readonly Label caption = new Label { Dock = DockStyle.Top, Height = 18 };
        private readonly ToolStrip tools = new ToolStrip { Dock = DockStyle.Top, GripStyle = ToolStripGripStyle.Hidden };
        private readonly Label footer = new Label { Dock = DockStyle.Bottom, Height = 18 };

        public DataGridWithNavigation()
        {
            this.DataGrid = new LayerDataGrid { Dock = DockStyle.Fill };
            // Both view buttons act on the grid's features with index -1; they differ only in the
            // view change type sent.
            this.tools.Items.Add(new ToolStripButton(null, Resources.ZoomSelectionSmall, (s, e) => this.RequestView(ViewChangeArgs.ViewChangeTypeEnum.SetView)) { DisplayStyle = ToolStripItemDisplayStyle.Image });
            this.tools.Items.Add(new ToolStripButton(null, Resources.ZoomPanSmall, (s, e) => this.RequestView(ViewChangeArgs.ViewChangeTypeEnum.ZoomView)) { DisplayStyle = ToolStripItemDisplayStyle.Image });
            this.tools.Items.Add(new ToolStripButton(null, Resources.DataCalculator, (s, e) => this.RequestFieldsCalculator()) { DisplayStyle = ToolStripItemDisplayStyle.Image });
            this.tools.Items.Add(new ToolStripButton(null, Resources.Export, (s, e) => this.Export()) { DisplayStyle = ToolStripItemDisplayStyle.Image });
            this.tools.Items.Add(new ToolStripButton(null, Resources.LayerDisconnect16, (s, e) => this.RequestDisconnect()) { DisplayStyle = ToolStripItemDisplayStyle.Image });
            // Every selection change goes through RefreshFooter, which does work only while the
            // footer is visible.
            this.DataGrid.SelectionChanged += (s, e) => this.RefreshFooter();
            this.DataGrid.CellDoubleClick += (s, e) =>
            {
                // Row index -1 is the column header row, which is ignored.
                if (e.RowIndex >= 0)
                {
                    // A row double-click sends that row's index with the GridItemIndex scope.
                    this.OnViewChangeRequested(new ViewChangeArgs(ViewChangeArgs.ViewChangeScopeEnum.GridItemIndex, ViewChangeArgs.ViewChangeTypeEnum.SetView, e.RowIndex));
                }
            };
            // Docking runs from the end of the collection. The caption, added last, takes the top,
            // with the tool strip below it, and the footer takes the bottom. The Fill grid, added
            // first, takes the rest.
            this.Controls.Add(this.DataGrid);
            this.Controls.Add(this.footer);
            this.Controls.Add(this.tools);
            this.Controls.Add(this.caption);
        }

        public event EventHandler BeginExportingData;

        public event EventHandler EndExportingData;

        public event EventHandler<ExportDataFileRequestedEventArgs> ExportDataFileRequested;

        public event EventHandler<FeatureProcessedEventArgs> FeatureDataExported;

        public event EventHandler<DirectoryPathEventArgs> DirectoryPathRequested;

        public event EventHandler<DirectoryPathEventArgs> DirectoryPathUpdated;

        public event EventHandler<ViewChangeArgs> ViewChangeRequested;

        public event EventHandler<FieldsCalculatorRequestedEventArgs> FieldsCalculatorRequested;

        public event EventHandler<TableDisconnectRequestedEventArgs> TableDisconnectRequested;

        public event EventHandler<GridStatusBarStateRefreshingEventArgs> GridStatusBarStateRefreshing;

        public LayerDataGrid DataGrid { get; private set; }

        public string BarText
        {
            get { return this.caption.Text; }
        }

        /// <summary>The caption names the table shown, and is empty when no table is.</summary>
        public void SetDataGridBarCaption(bool tableVisible)
        {
            // The caption is also empty when the grid has no table name.
            this.caption.Text = tableVisible && this.DataGrid.TableName != null ? this.DataGrid.TableName : string.Empty;
        }

        /// <summary>
        /// The footer: selected rows of this table / its rows, then the features selected in other tables
        /// and the number of other tables with a selection (shown only when there are some).
        /// </summary>
        public void SetDataGridStatusBarState(ReadOnlyCollection<Feature> selection, int otherSelectionCount, int selectedLayersCount)
        {
            // A grid without a table counts 0 rows.
            int rows = this.DataGrid.Table == null ? 0 : this.DataGrid.Table.Count;
            // The layer count includes this table when it has a selection, so one is taken off,
            // never going below 0. For example, 3 of 120 rows selected here, 5 features selected
            // elsewhere and 3 selected layers give "3 / 120   (+5 / 2)".
            int otherTables = Math.Max(0, selectedLayersCount - (selection.Count > 0 ? 1 : 0));
            // The bracketed part appears only when other tables have selected features.
            this.footer.Text = string.Format(CultureInfo.CurrentCulture, otherSelectionCount > 0 ? "{0} / {1}   (+{2} / {3})" : "{0} / {1}", selection.Count, rows, otherSelectionCount, otherTables);
            this.footer.Visible = true;
        }

        /// <summary>
        /// This also stops RefreshFooter until SetDataGridStatusBarState makes the footer visible
        /// again.
        /// </summary>
        public void DisableFooter()
        {
            this.footer.Text = string.Empty;
            this.footer.Visible = false;
        }

        private void RefreshFooter()
        {
            // Without a handler the counts can't be learnt, so the footer is left as it is.
            if (this.GridStatusBarStateRefreshing == null || !this.footer.Visible)
            {
                return;
            }
            GridStatusBarStateRefreshingEventArgs args = new GridStatusBarStateRefreshingEventArgs();
            this.GridStatusBarStateRefreshing(this, args);
            // The host's count of other tables is raised by one for this table, which
            // SetDataGridStatusBarState takes off again when this table has a selection. For
            // example, with 2 other tables and rows selected here, the footer shows 2.
            this.SetDataGridStatusBarState(this.DataGrid.SelectedFeatures, args.OtherTablesSelectionCount, args.OtherTablesCount + 1);
        }

        private void RequestView(ViewChangeArgs.ViewChangeTypeEnum type)
        {
            this.OnViewChangeRequested(new ViewChangeArgs(ViewChangeArgs.ViewChangeScopeEnum.GridFeatures, type, -1));
        }

        private void OnViewChangeRequested(ViewChangeArgs args)
        {
            // With no handler the request is dropped.
            if (this.ViewChangeRequested != null)
            {
                this.ViewChangeRequested(this, args);
            }
        }

        private void RequestFieldsCalculator()
        {
            // Sends the current cell's column name, or null when there is no current cell, to the
            // host.
            DataGridViewColumn column = this.DataGrid.CurrentCell == null ? null : this.DataGrid.Columns[this.DataGrid.CurrentCell.ColumnIndex];
            if (this.FieldsCalculatorRequested != null)
            {
                this.FieldsCalculatorRequested(this, new FieldsCalculatorRequestedEventArgs(column == null ? null : column.Name));
            }
        }

        private void RequestDisconnect()
        {
            TableDisconnectRequestedEventArgs args = new TableDisconnectRequestedEventArgs();
            if (this.TableDisconnectRequested != null)
            {
                this.TableDisconnectRequested(this, args);
            }
            // The grid is refreshed only when the host reports that the table was disconnected.
            if (args.Disconnected)
            {
                this.DataGrid.Refresh();
            }
        }

        /// <summary>
        /// Writes the table shown (the selected rows when there are some) to the CSV file the host
        /// names: a line of field names, then a line of values per feature.
        /// </summary>
        internal void Export()
        {
            FeatureTable table = this.DataGrid.Table;
            if (table == null)
            {
                return;
            }
            // The host may fill in a starting folder; if it does not, DirectoryPath stays null.
            DirectoryPathEventArgs folder = new DirectoryPathEventArgs();
            if (this.DirectoryPathRequested != null)
            {
                this.DirectoryPathRequested(this, folder);
            }
            ExportDataFileRequestedEventArgs request = new ExportDataFileRequestedEventArgs("*.csv|*.csv", folder.DirectoryPath, this.DataGrid.TableName + ".csv");
            if (this.ExportDataFileRequested != null)
            {
                this.ExportDataFileRequested(this, request);
            }
            // Stops without writing when the host set Handled or left Filename empty.
            if (request.Handled || string.IsNullOrEmpty(request.Filename))
            {
                return;
            }
            // Selected features are exported when there are any; with none selected, the whole
            // table is.
            ReadOnlyCollection<Feature> features = this.DataGrid.SelectedFeatures.Count > 0 ? this.DataGrid.SelectedFeatures : table.AsFeatureCol();
            // BeginExportingData and EndExportingData bracket the writing. The finally block
            // raises EndExportingData even when writing throws, and the exception then skips
            // DirectoryPathUpdated.
            this.BeginExportingData?.Invoke(this, EventArgs.Empty);
            try
            {
                // An existing file is overwritten, in UTF-8.
                using (StreamWriter writer = new StreamWriter(request.Filename, false, Encoding.UTF8))
                {
                    // The header uses the table's field order, and every data line reads the
                    // fields in that same order, so the columns line up.
                    writer.WriteLine(string.Join(",", table.Fields.Select(f => Quote(f.Name))));
                    for (int i = 0; i < features.Count; i++)
                    {
                        // Values are formatted with the invariant culture, so numbers and dates
                        // don't depend on the user's settings.
                        writer.WriteLine(string.Join(",", table.Fields.Select(f => Quote(Convert.ToString(features[i].Properties[f.Name].Value, CultureInfo.InvariantCulture)))));
                        FeatureProcessedEventArgs progress = new FeatureProcessedEventArgs(features[i], i, features.Count);
                        this.FeatureDataExported?.Invoke(this, progress);
                        // Cancel stops after the current line is written. The lines so far stay in
                        // the file, and the folder is still reported.
                        if (progress.Cancel)
                        {
                            break;
                        }
                    }
                }
            }
            finally
            {
                this.EndExportingData?.Invoke(this, EventArgs.Empty);
            }
            // Reports the folder of the written file, so the host can learn it.
            this.DirectoryPathUpdated?.Invoke(this, new DirectoryPathEventArgs { DirectoryPath = Path.GetDirectoryName(request.Filename) });
        }

        private static string Quote(string value)
        {
            value = value ?? string.Empty;
            // For example, the value He said "hi", ok is written as "He said ""hi"", ok" in
            // quotes. Values without a comma, quote or line break pass unchanged, and null becomes
            // an empty field.
            return value.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0 ? value : "\"" + value.Replace("\"", "\"\"") + "\"";
        }

        public class GridStatusBarStateRefreshingEventArgs : EventArgs
        {
            /// <summary>
            /// Filled by the host while GridStatusBarStateRefreshing is raised.
            /// </summary>
            public int OtherTablesCount { get; set; }

            public int OtherTablesSelectionCount { get; set; }
        }

        public class ViewChangeArgs : EventArgs
        {
            public ViewChangeArgs(ViewChangeScopeEnum scope, ViewChangeTypeEnum type, int index)
            {
                this.ViewChangeScope = scope;
                this.ViewChangeType = type;
                this.Index = index;
            }

            public enum ViewChangeScopeEnum
            {
                GridFeatures,
                GridItemIndex
            }

            public enum ViewChangeTypeEnum
            {
                SetView,
                ZoomView
            }

            public ViewChangeScopeEnum ViewChangeScope { get; private set; }

            public ViewChangeTypeEnum ViewChangeType { get; private set; }

            /// <summary>
            /// Holds the row index for GridItemIndex and -1 for GridFeatures.
            /// </summary>
            public int Index { get; private set; }
        }

        public class FieldsCalculatorRequestedEventArgs : EventArgs
        {
            public FieldsCalculatorRequestedEventArgs(string fieldName)
            {
                this.FieldName = fieldName;
            }

            public string FieldName { get; private set; }
        }

        public class ExportDataFileRequestedEventArgs : EventArgs
        {
            public ExportDataFileRequestedEventArgs(string filter, string initialDirectory, string suggestedName)
            {
                this.Filter = filter;
                this.InitialDirectory = initialDirectory;
                this.SuggestedName = suggestedName;
            }

            public string Filter { get; private set; }

            public string InitialDirectory { get; private set; }

            public string SuggestedName { get; private set; }

            /// <summary>
            /// Set by the host; Export writes nothing when it stays empty.
            /// </summary>
            public string Filename { get; set; }

            public bool Handled { get; set; }
        }

        public class DirectoryPathEventArgs : EventArgs
        {
            /// <summary>
            /// Read after DirectoryPathRequested, and set by this control for DirectoryPathUpdated.
            /// </summary>
            public string DirectoryPath { get; set; }
        }

        public class TableDisconnectRequestedEventArgs : EventArgs
        {
            /// <summary>
            /// Set by the host when it disconnected the table; only then is the grid refreshed.
            /// </summary>
            public bool Disconnected { get; set; }
        }
    }
}
