/*
 * Shows a layer set in a read-only grid, one row per layer: status icon, layer description, action
 * text, original data source and loaded-from location. Setting the layer collection rebuilds every
 * column and row from it, and a null collection leaves the grid as it was. The constructor
 * configures the grid before it checks the license, so an unlicensed construction throws after
 * InitializeComponent has already run.
 */
using Zalnonor.SpatialManager.WinApp.Properties;
using Zalnonor.SpatialManager.Common;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;

sealed class LayerGridView : System.Windows.Forms.DataGridView
{
    private ReadOnlyCollection<ConnectionSettings> layers;
    private IContainer components;

    internal LayerGridView()
    {
        InitializeComponent();
        if (!LicenseGuard.IsLicensed())
        {
            throw LicenseGuard.CreateLicenseException();
        }
    }

    internal ReadOnlyCollection<ConnectionSettings> GetLayers()
    {
        return this.layers;
    }

    /// <summary>
    /// Each call rebuilds the grid, so setting the same collection again still redraws it.
    /// </summary>
    internal void SetLayers(ReadOnlyCollection<ConnectionSettings> value)
    {
        this.layers = value;
        RefreshGrid();
    }

    private void RefreshGrid()
    {
        if (GetLayers() != null)
        {
            // Columns are cleared and added again on every rebuild, and the cell indices 0 to 4
            // used below depend on this exact column order.
            base.Columns.Clear();
            System.Windows.Forms.DataGridViewImageColumn iconColumn = new System.Windows.Forms.DataGridViewImageColumn();
            iconColumn.Image = Resources.Success_small.ToBitmap();
            iconColumn.Resizable = System.Windows.Forms.DataGridViewTriState.False;
            base.Columns.Add(iconColumn);
            base.Columns.Add(Resources.strLayer, Resources.strLayer);
            base.Columns.Add(Resources.strAction, Resources.strAction);
            base.Columns.Add(Resources.strOriginalDataSource, Resources.strOriginalDataSource);
            base.Columns.Add(Resources.strLoadedFrom, Resources.strLoadedFrom);
            foreach (ConnectionSettings settings in GetLayers())
            {
                System.Windows.Forms.DataGridViewRow dataGridViewRow = new System.Windows.Forms.DataGridViewRow();
                dataGridViewRow.CreateCells(this);
                System.Drawing.Icon icon = Resources.Success_small;
                string action;
                // Any options value other than Auto is labelled as a user choice, and the mode may
                // then append a suffix after the shared separator string.
                if (settings.GetOptions() != ParameterSet.Auto)
                {
                    action = Resources.strUser;
                }
                else
                {
                    action = Resources.strAuto;
                }
                // Only a layer that was not loaded gets the error icon. The other handled modes
                // keep the success icon, and modes not listed keep the plain user or auto label.
                switch (settings.GetMode())
                {
                    case ConnectionMode.eLayerNotLoaded:
                        icon = Resources.Error_small;
                        action = action + StringTable.ctw(-2106713370) + Resources.strDoNotLoadThisLayer;
                        break;
                    case ConnectionMode.eReferenceDataSourceChanged:
                        icon = Resources.Success_small;
                        action = action + StringTable.ctw(-2106713370) + Resources.strDataSourceChanged;
                        break;
                    case ConnectionMode.eReferenceAndProvider:
                        icon = Resources.Success_small;
                        action = action + StringTable.ctw(-2106713370) + Resources.strDataSourceChanged;
                        break;
                    case ConnectionMode.eReferenceOriginalNotFound:
                        switch (settings.GetReferenceType())
                        {
                            // Reference types not listed here add no suffix, which leaves only the
                            // user or auto label.
                            case ConnectionReferenceTypes.MissingReferenceNotFound:
                                action = action + StringTable.ctw(-2106713370) + Resources.strMissingReferencedDatasource;
                                break;
                            case ConnectionReferenceTypes.MissingReferenceLostShortcut:
                                action = action + StringTable.ctw(-2106713370) + Resources.strShortCutMissing;
                                break;
                        }
                        break;
                    // A skipped layer produces no row at all, because continue moves to the next
                    // layer before the row built above is filled or added.
                    case ConnectionMode.eLayerWantedSkiped:
                        continue;
                }
                ((System.Windows.Forms.DataGridViewImageCell)dataGridViewRow.Cells[0]).Value = icon.ToBitmap();
                dataGridViewRow.Cells[1].Value = settings.GetDescription();
                dataGridViewRow.Cells[2].Value = action;
                dataGridViewRow.Cells[3].Value = settings.GetOriginalSource();
                // A layer that was not loaded shows a fixed not-loaded text instead of its
                // loaded-from value.
                if (settings.GetMode() == ConnectionMode.eLayerNotLoaded)
                {
                    dataGridViewRow.Cells[4].Value = Resources.strNotLoaded;
                }
                else
                {
                    dataGridViewRow.Cells[4].Value = settings.GetLoadedFrom();
                }
                base.Rows.Add(dataGridViewRow);
            }
            // Fixed widths are set after all rows are added, and only for the first three columns.
            base.Columns[0].Width = 30;
            base.Columns[1].Width = 100;
            base.Columns[2].Width = 150;
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && this.components != null)
        {
            this.components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        ((ISupportInitialize)this).BeginInit();
        base.SuspendLayout();
        base.AllowUserToAddRows = false;
        base.AllowUserToDeleteRows = false;
        base.AllowUserToResizeRows = false;
        base.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
        base.ReadOnly = true;
        base.RowHeadersVisible = false;
        base.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
        ((ISupportInitialize)this).EndInit();
        base.ResumeLayout(false);
    }
}
