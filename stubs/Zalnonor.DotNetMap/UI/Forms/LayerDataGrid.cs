// Stand-in for the vendor's GIS library (Zalnonor.DotNetMap): the attribute grid of a layer's feature table.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Forms;
using Zalnonor.DotNetMap.Data.Features;

namespace Zalnonor.DotNetMap.UI.Forms
{
    public enum TableDesignMode
    {
        ReadOnly,
        Edit
    }

    /// <summary>
    /// A grid over a feature table: one row per feature, one column per field, read from and
    /// written to the features (virtual mode).
    /// </summary>
    public class FeatureDataGrid : DataGridView
    {
        private FeatureTable table;

        /// <summary>Set while the grid's own code changes its rows or selection, whose SelectionChanged is not raised.</summary>
        private bool changingByCode;

        public FeatureDataGrid()
        {
            this.VirtualMode = true;
            this.AllowUserToAddRows = false;
            this.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.ReadOnly = true;
            this.AllowUserToDeleteRows = false;
        }

        /// <summary>The question asked before selected rows are deleted.</summary>
        public static string CustomTextForConfirmDeleteSelected { get; set; }

        public FeatureTable Table
        {
            get { return this.table; }
        }

        public TableDesignMode DesignMode2 { get; private set; }

        public ReadOnlyCollection<Feature> SelectedFeatures
        {
            get
            {
                List<Feature> list = new List<Feature>();
                if (this.table != null)
                {
                    foreach (DataGridViewRow row in this.SelectedRows)
                    {
                        if (row.Index >= 0 && row.Index < this.table.Count)
                        {
                            list.Add(this.table[row.Index]);
                        }
                    }
                    list.Sort((a, b) => this.table.IndexOf(a).CompareTo(this.table.IndexOf(b)));
                }
                return list.AsReadOnly();
            }
        }

        protected void ShowTable(FeatureTable featureTable, TableDesignMode mode)
        {
            this.table = featureTable;
            this.DesignMode2 = mode;
            this.RefreshTableDesign();
        }

        /// <summary>Rebuilds the columns from the table's fields and the rows from its features.</summary>
        public void RefreshTableDesign()
        {
            this.ChangeByCode(this.RebuildTable);
        }

        private void RebuildTable()
        {
            // An edit still open is dropped first, so no current cell is left among the rows and columns removed.
            this.CancelEdit();
            this.CurrentCell = null;
            this.Rows.Clear();
            this.Columns.Clear();
            bool editable = this.table != null && this.DesignMode2 == TableDesignMode.Edit && this.table.Editable.Value;
            this.ReadOnly = !editable;
            this.AllowUserToDeleteRows = editable;
            if (this.table == null)
            {
                return;
            }
            foreach (Field field in this.table.Fields)
            {
                DataGridViewTextBoxColumn column = new DataGridViewTextBoxColumn { Name = field.Name, HeaderText = field.Name, ReadOnly = field.ReadOnly };
                this.Columns.Add(column);
            }
            if (this.Columns.Count > 0)
            {
                this.RowCount = this.table.Count;
            }
        }

        public override void Refresh()
        {
            if (this.table != null && this.Columns.Count > 0 && this.RowCount != this.table.Count)
            {
                this.ChangeByCode(() => this.RowCount = this.table.Count);
            }
            base.Refresh();
        }

        /// <summary>SelectionChanged tells only of the selections the user makes.</summary>
        protected override void OnSelectionChanged(EventArgs e)
        {
            if (!this.changingByCode)
            {
                base.OnSelectionChanged(e);
            }
        }

        protected void ChangeByCode(Action change)
        {
            this.changingByCode = true;
            try
            {
                change();
            }
            finally
            {
                this.changingByCode = false;
            }
        }

        protected override void OnCellValueNeeded(DataGridViewCellValueEventArgs e)
        {
            base.OnCellValueNeeded(e);
            if (this.table != null && e.RowIndex < this.table.Count)
            {
                Feature feature = this.table[e.RowIndex];
                string name = this.Columns[e.ColumnIndex].Name;
                e.Value = feature.Properties.ContainsProperty(name) ? feature.Properties[name].Value : null;
            }
        }

        /// <summary>An accepted value that changes the feature is written to it, and only then is CellValuePushed raised.</summary>
        protected override void OnCellValuePushed(DataGridViewCellValueEventArgs e)
        {
            if (this.table != null && e.RowIndex < this.table.Count)
            {
                // A value its field refuses is dropped; the cell shows the feature's value again.
                Field field = this.table.Fields.GetFieldByName(this.Columns[e.ColumnIndex].Name);
                Feature feature = this.table[e.RowIndex];
                object value;
                if (field != null && field.Validate(e.Value, out value) == null && !Equals(value, feature.Properties.ContainsProperty(field.Name) ? feature.Properties[field.Name].Value : null))
                {
                    if (!feature.Properties.ContainsProperty(field.Name))
                    {
                        feature.Properties.Add(new FeatureProperty(field));
                    }
                    feature.Properties[field.Name].Value = value;
                    this.table.ChangesCount++;
                    base.OnCellValuePushed(e);
                }
            }
        }

        /// <summary>A value the cell can't take is refused: the edit is cancelled, the cell keeps the value it had.</summary>
        protected override void OnDataError(bool displayErrorDialogIfNoHandler, DataGridViewDataErrorEventArgs e)
        {
            base.OnDataError(displayErrorDialogIfNoHandler, e);
            this.CancelEdit();
        }

        protected override void OnUserDeletingRow(DataGridViewRowCancelEventArgs e)
        {
            base.OnUserDeletingRow(e);
            if (!e.Cancel && !string.IsNullOrEmpty(CustomTextForConfirmDeleteSelected) && e.Row.Index == this.SelectedRows[0].Index)
            {
                e.Cancel = MessageBox.Show(this, CustomTextForConfirmDeleteSelected, string.Empty, MessageBoxButtons.YesNo) != DialogResult.Yes;
            }
        }

        /// <summary>The row's feature is removed from the table, then UserDeletedRow is raised.</summary>
        protected override void OnUserDeletedRow(DataGridViewRowEventArgs e)
        {
            if (this.table != null && e.Row.Index < this.table.Count)
            {
                this.table.Remove(this.table[e.Row.Index]);
            }
            base.OnUserDeletedRow(e);
        }

        /// <summary>
        /// Delete asks once before the selected rows are deleted, then removes their features, the
        /// highest row first (Mono's grid only removes the rows, raising neither UserDeletingRow nor
        /// UserDeletedRow).
        /// </summary>
        protected override bool ProcessDataGridViewKey(KeyEventArgs e)
        {
            if (e.KeyData != Keys.Delete || !this.AllowUserToDeleteRows || this.SelectedRows.Count == 0)
            {
                return base.ProcessDataGridViewKey(e);
            }
            DataGridViewRowCancelEventArgs deleting = new DataGridViewRowCancelEventArgs(this.SelectedRows[0]);
            this.OnUserDeletingRow(deleting);
            if (!deleting.Cancel)
            {
                List<DataGridViewRow> rows = new List<DataGridViewRow>(this.SelectedRows.Cast<DataGridViewRow>());
                rows.Sort((a, b) => b.Index.CompareTo(a.Index));
                rows.ForEach(row => this.OnUserDeletedRow(new DataGridViewRowEventArgs(row)));
                this.ChangeByCode(this.ClearSelection);
                this.Refresh();
            }
            return true;
        }

        /// <summary>A press on the grid (a row header too) gives it the keyboard focus, so Delete reaches it.</summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            this.Focus();
            base.OnMouseDown(e);
        }
    }

    /// <summary>The grid of the active layer's table, known by the layer's id and name.</summary>
    public class LayerDataGrid : FeatureDataGrid
    {
        public Guid TableId { get; private set; }

        public string TableName { get; set; }

        /// <summary>Whether the grid scrolls to the first selected feature when the selection is set.</summary>
        public bool AutoScrollLayerDataGrid { get; set; } = true;

        /// <summary>Shows a table; the given features are selected.</summary>
        public void SetActiveTable(Guid tableId, string tableName, FeatureTable table, IList<Feature> selectedFeatures, TableDesignMode mode)
        {
            this.TableId = tableId;
            this.TableName = tableName;
            this.ShowTable(table, mode);
            this.SetSelectedFeatures(selectedFeatures);
        }

        public void SetSelectedFeatures(IList<Feature> features)
        {
            this.ChangeByCode(() => this.SelectRows(features));
        }

        private void SelectRows(IList<Feature> features)
        {
            this.ClearSelection();
            if (this.Table == null || features == null)
            {
                return;
            }
            int first = -1;
            foreach (Feature feature in features)
            {
                int index = this.Table.IndexOf(feature);
                if (index >= 0 && index < this.RowCount)
                {
                    this.Rows[index].Selected = true;
                    first = first < 0 ? index : Math.Min(first, index);
                }
            }
            if (this.AutoScrollLayerDataGrid && first >= 0)
            {
                this.FirstDisplayedScrollingRowIndex = first;
            }
        }

        /// <summary>Empties the grid when it shows the table with this id.</summary>
        public void RemoveTable(Guid tableId)
        {
            if (this.TableId == tableId)
            {
                this.SetActiveTable(Guid.Empty, string.Empty, null, null, TableDesignMode.ReadOnly);
            }
        }
    }
}
