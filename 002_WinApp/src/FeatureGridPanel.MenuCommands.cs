/*
 * Menu and toolbar handlers for a map panel: a field calculator that writes an evaluated
 * expression into a layer field, a context menu rebuilt each time it opens, map-mode switches, and
 * layer commands such as zoom, isolate, turn off and copy-to-table. Nearly every handler reads the
 * panel's Workspace or SelectedMapTab and does nothing when the one it checks is null. Items that
 * act on a layer store that layer's Guid in Tag, and the click handler casts it back to look up
 * the layer. Menus built at run time detach each old item's Click handler before clearing, and
 * then add fresh items.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;
using Zalnonor.Common;
using Zalnonor.Common.Procedures;
using Zalnonor.DotNetMap.Data.Expressions;
using Zalnonor.DotNetMap.Data.Features;
using Zalnonor.DotNetMap.Geometries;
using Zalnonor.DotNetMap.Map;
using Zalnonor.DotNetMap.Map.Layers;
using Zalnonor.DotNetMap.UI.Forms;
using Zalnonor.DotNetMap.UI.Forms.ExpressionEditor;
using Zalnonor.SpatialManager.Common.Utils;
using Zalnonor.SpatialManager.WinApp.Properties;
using Zalnonor.SpatialManager.WinApp.Workspaces;
using Zalnonor.SpatialManager.Common.Information;
using Zalnonor.SpatialManager.Common;
using Zalnonor.Common.UI.Dialogs;
using Zalnonor.SpatialManager.Common.UI.Forms;
using static Zalnonor.SpatialManager.Common.UI.Controls.DataGridWithNavigation;

public sealed partial class FeatureGridPanel : UserControl, IObjectInformation
{
    #region Methods

    /// <summary>
    /// Shows the field calculator with the active layer preset as both source and target. On OK, it
    /// evaluates the expression for each feature of the chosen source, either the whole layer or
    /// only its selected features, and writes the result into the target field. It counts successes
    /// and failures and reports both in a message box. The dialog's preview and field-value
    /// requests are answered through PreviewTable and HandleFieldValuesRequested.
    /// </summary>
    internal void RunFieldCalculator(string targetFieldName)
    {
        // Nothing happens unless the Enterprise license check passes.
        if (MainForm.CheckLicense(EditionEnum.Enterprise, string.Empty))
        {
            var activeLayerName = Workspace.GetActiveLayer().Name;
            using (var fieldCalculator = new FieldCalculator
            {
                AppName = ApplicationNames.Desktop,
                TargetTable = activeLayerName,
                SourceTable = activeLayerName,
                TargetFieldName = targetFieldName
            })
            {
                // Keyed by layer name, so the dialog lists tables sorted by name. Two feature
                // layers with the same name would make Add throw on the second.
                var tables = new SortedDictionary<string, FieldList>();
                foreach (var featureLayer in Workspace.GetFeatureLayersByName())
                {
                    tables.Add(featureLayer.Name, featureLayer.FeatureTable.Fields);
                }
                fieldCalculator.Tables = tables;
                // Offered only when some feature is selected anywhere in the workspace, though the
                // selection actually used later is the one for the chosen source layer.
                fieldCalculator.ApplyToSelectionEnabled = Workspace.GetSelectedFeatures().Count > 0;

                // Both handlers are removed again once the dialog has returned, before the using
                // block disposes the calculator.
                fieldCalculator.PreviewTableRequested += PreviewTable;
                fieldCalculator.FieldValuesRequested += HandleFieldValuesRequested;

                if (fieldCalculator.ShowDialog(this) == DialogResult.OK)
                {
                    var progress = 0;
                    var skipped = 0;
                    // The user may have picked a source table other than the active layer, so the
                    // source is looked up again by the dialog's choice.
                    var source = Workspace.FindSourceByName(fieldCalculator.SourceTable);
                    FeatureTable featureTable;
                    // For selection mode, a new table is filled from the selection of the source's
                    // layer id. Otherwise the layer's own feature table is used directly.
                    if (fieldCalculator.ApplyToSelection)
                    {
                        featureTable = new FeatureTable();
                        foreach (var feature in Workspace.GetSelectionForLayer(source.GetLayerId()))
                        {
                            featureTable.Add(feature, FieldProccessingMode.Filter);
                        }
                    }
                    else
                    {
                        featureTable = source.GetLayer().FeatureTable;
                    }

                    // A null or empty table skips evaluation, but the refresh, save and result
                    // message below still run and report zero updated features.
                    if (featureTable != null && featureTable.Count > 0)
                    {
                        var expression = new Expression(fieldCalculator.ExpressionLiteral);
                        // A target field not yet present in the target table's field list is added
                        // to the table being processed. The source is detached from its database
                        // first.
                        var fields = tables[fieldCalculator.TargetTable];
                        var targetField = fieldCalculator.TargetField;
                        if (fields.GetFieldByName(targetField.Name) == null)
                        {
                            source.DetachFromDatabase();
                            featureTable.AddField(targetField);
                        }

                        // Started with zero totals, then each iteration reports position i out of
                        // featureTable.Count. For 3 features the reported positions are 0, 1 and
                        // 2.
                        OnProcedureStarted(this, new ProgressiveProcedureEventArgs(new ProgressiveProcedureInfo(string.Empty, string.Empty, false, 0, 0, 0)));
                        for (var i = 0; i < featureTable.Count; i++)
                        {
                            var feature = featureTable[i];
                            // Any exception from evaluation or assignment counts the feature as
                            // skipped, and the loop goes on with the next one. The source is
                            // marked modified only after a successful write.
                            try
                            {
                                var result = expression.Evaluate(feature, null);
                                feature.Properties[targetField.Name].Value = result;
                                source.SetModified(true);
                                progress++;
                            }
                            catch
                            {
                                skipped++;
                            }

                            OnProcedureProgress(this, new ProgressiveProcedureEventArgs(
                                new ProgressiveProcedureInfo(
                                    string.Empty,
                                    Resources.strEvaluatingExpression,
                                    true,
                                    0,
                                    featureTable.Count,
                                    i)));
                        }
                    }

                    // Runs whether or not any feature was processed, including when the table was
                    // empty.
                    LayerGrid.Refresh();
                    Workspace.SaveLayers();

                    OnProcedureFinished(this, null);

                    // With 8 successes and 2 failures, the message is the result line plus a
                    // second line for the 2 skipped features. With no failures, only the first
                    // line is shown.
                    var msg = string.Format(CultureInfo.CurrentUICulture, Resources.strFieldCalculatorResult, progress);
                    if (skipped > 0)
                    {
                        msg += Environment.NewLine + string.Format(CultureInfo.CurrentUICulture, Resources.strFieldCalculatorResultSkipped, skipped);
                    }

                    OcMessageBox.Show(null, msg, OcMessageBoxType.Information, OcMessageBoxButtons.OK);
                }

                fieldCalculator.PreviewTableRequested -= PreviewTable;
                fieldCalculator.FieldValuesRequested -= HandleFieldValuesRequested;
            }
        }
    }

    /// <summary>
    /// Answers the calculator's preview request with a new table holding the first features of the
    /// named source. With 500 features and limitTo 100 it copies 100. A limit of zero or below
    /// gives an empty table.
    /// </summary>
    private void PreviewTable(object sender, PreviewTableRequestedEventArgs e)
    {
        var featureTable = new FeatureTable();
        var sourceFeatureTable = Workspace.FindSourceByName(e.TableName).GetLayer().FeatureTable;
        for (var i = 0; i < Math.Min(sourceFeatureTable.Count, e.limitTo); i++)
        {
            featureTable.Add(sourceFeatureTable[i], FieldProccessingMode.Filter);
        }

        e.FeatureTable = featureTable;
    }

    /// <summary>
    /// Detaches the source of the active layer and reports success, whichever table the request
    /// names.
    /// </summary>
    private void DisconnectTable(object sender, TableDisconnectRequestedEventArgs e)
    {
        Workspace.FindSourceByName(Workspace.GetActiveLayer().Name).DetachFromDatabase();
        e.Disconnected = true;
    }

    private void HandleMapChanged(object sender, EventArgs e)
    {
        // Own info is raised only for changes from this panel's workspace. The title and map
        // changed notification run for any sender, and sender may not be a MapWorkspaceControl, in
        // which case null is passed.
        if (Workspace == sender)
        {
            RaiseUpdateMyInfo();
        }

        UpdateDockTitle(sender as MapWorkspaceControl);
        // Re-raised with this panel as sender, so listeners see the panel rather than the
        // workspace that changed.
        OnMapChanged(this, EventArgs.Empty);
    }

    private void RefreshLayerState(object sender, EventArgs e)
    {
        UpdateDockTitle(sender as MapWorkspaceControl);
    }

    private void InvertSelection(object sender, EventArgs e)
    {
        if (null != Workspace)
        {
            SelectedMapTab.InvertSelection();
        }
    }

    /// <summary>
    /// The Tag holds the id of the layer under the cursor, set when the context menu was built in
    /// RefreshMenuState.
    /// </summary>
    private void IsolateLayer(object sender, EventArgs e)
    {
        var toolStripDropDownItem = sender as ToolStripDropDownItem;
        if (null != toolStripDropDownItem && null != Workspace)
        {
            var id = (Guid)toolStripDropDownItem.Tag;
            ActivateLayer(id);
        }
    }

    /// <summary>
    /// Runs as the context menu opens and rebuilds its dynamic parts from the current workspace
    /// state. e.Cancel is never set, so the menu always opens. Every optional item is hidden first,
    /// and each one is shown again only when its case applies, so nothing stale from a previous
    /// opening stays visible.
    /// </summary>
    private void RefreshMenuState(object sender, CancelEventArgs e)
    {
        var anyVisible = false;
        SelectionToolsMenu.Visible = LayerToolsMenu.Visible = ShowSelectionTools;
        // The selection tools, layer tools, create-layer and full-extent items are enabled only
        // when the selected map tab has selected features.
        SelectionToolsMenu.Enabled = LayerToolsMenu.Enabled = createLayerMenuItem.Enabled = zoomToFullExtentMenuItem.Enabled = SelectedMapTab.GetSelectedFeatures().Count > 0;
        MenuSeparator.Visible = false;
        SelectionMenu.Visible = false;
        SelectionLayersMenu.Visible = false;
        SetCurrentLayerMenu.Visible = false;
        IsolateLayerMenu.Visible = false;
        TurnOffLayerMenu.Visible = false;
        // Detaching before Clear keeps discarded items from still holding a reference to this
        // panel through ZoomToLayer.
        foreach (ToolStripMenuItem item in LayerListMenu.DropDownItems)
        {
            item.Click -= ZoomToLayer;
        }

        LayerListMenu.DropDownItems.Clear();
        if (Workspace != null && !Workspace.IsEmpty())
        {
            foreach (FeatureLayer layer in Workspace.GetFeatureLayersByName())
            {
                var renderLayer = layer as RenderLayer;
                var layerItem = new ToolStripMenuItem(layer.Name);
                layerItem.Tag = layer.Id;
                layerItem.Click += ZoomToLayer;
                LayerListMenu.DropDownItems.Add(layerItem);
                // A layer can be zoomed to only if it is a RenderLayer with a bounding box; other
                // layers are listed but disabled.
                layerItem.Enabled = renderLayer != null && renderLayer.BBox != null;
            }

            ToolStripMenuItem item;
            string name;
            FeatureLayer featureLayer;
            ReadOnlyCollection<Feature> values;
            int extraActiveLayers;
            ReadOnlyCollection<Feature> selectables;
            string layerName, formattedLayerName;
            var selected = Workspace.GetSelectedFeatures().Count > 0;
            if (selected)
            {
                anyVisible = true;
                SelectionMenu.Visible = true;
            }

            // With scope All and an active selection, the menu lists the layers holding selected
            // features. In every other case it offers the set current, turn off and isolate
            // commands for the layer under the mouse cursor.
            var canSelect = SelectionScope == SelectionLayerScopeEnum.All && selected;
            if (canSelect)
            {
                anyVisible = true;
                SelectionLayersMenu.Visible = true;
                foreach (ToolStripMenuItem layerItem in SelectionLayersMenu.DropDownItems)
                {
                    layerItem.Click -= SelectFeaturesInLayer;
                }

                SelectionLayersMenu.DropDownItems.Clear();
                foreach (Layer selectedLayer in Workspace.GetSelectedLayers())
                {
                    featureLayer = selectedLayer as FeatureLayer;
                    if (featureLayer != null)
                    {
                        values = Workspace.GetSelectionForLayer(featureLayer.Id);
                        // Each label shows the layer name and its selected-feature count, for
                        // example "Roads (12)".
                        name = featureLayer.Name + @" (" + values.Count.ToString(CultureInfo.CurrentCulture) + @")";
                        item = new ToolStripMenuItem(name);
                        item.Tag = featureLayer.Id;
                        item.Click += SelectFeaturesInLayer;
                        SelectionLayersMenu.DropDownItems.Add(item);
                    }
                }
            }
            else
            {
                var cursor = Cursor.Position;
                // The last feature in the hit list decides which layer the three layer commands
                // act on.
                selectables = Workspace.GetFeaturesAt(new System.Drawing.Point(cursor.X, cursor.Y), HitDepth.All, true);
                if (selectables.Count > 0)
                {
                    featureLayer = Workspace.FindLayerForFeature(selectables[selectables.Count - 1]);
                    layerName = featureLayer.Name;
                    formattedLayerName = featureLayer.Name;
                    // Names longer than 15 characters are cut to 12 characters plus "...", which
                    // is 15 in total. A 20-character name becomes 15 characters, while a name of
                    // exactly 15 is kept whole.
                    if (formattedLayerName.Length > 15)
                    {
                        formattedLayerName = formattedLayerName.Substring(0, 12) + @"...";
                    }

                    anyVisible = true;
                    SetCurrentLayerMenu.Text = string.Format(CultureInfo.CurrentCulture, Resources.strSet0AsCurrentLayer, formattedLayerName);
                    SetCurrentLayerMenu.Tag = featureLayer.Id;
                    SetCurrentLayerMenu.Visible = true;
                    SetCurrentLayerMenu.Enabled = featureLayer.Id != Workspace.GetActiveLayer().Id;
                    TurnOffLayerMenu.Text = string.Format(CultureInfo.CurrentCulture, Resources.strTurnOff0, formattedLayerName);
                    TurnOffLayerMenu.Tag = featureLayer.Id;
                    TurnOffLayerMenu.Visible = true;
                    IsolateLayerMenu.Text = string.Format(CultureInfo.CurrentCulture, Resources.strIsolate0, formattedLayerName);
                    IsolateLayerMenu.Tag = featureLayer.Id;
                    IsolateLayerMenu.Visible = true;
                    IsolateLayerMenu.Enabled = !IsOnlyActiveLayer(featureLayer.Id);

                    // Tooltips carry the full layer name only when the menu text was shortened.
                    // Otherwise they are cleared, so an old name cannot linger.
                    if (layerName.Length != formattedLayerName.Length)
                    {
                        SetCurrentLayerMenu.ToolTipText = string.Format(CultureInfo.CurrentCulture, Resources.strSet0AsCurrentLayer, layerName);
                        TurnOffLayerMenu.ToolTipText = string.Format(CultureInfo.CurrentCulture, Resources.strTurnOff0, layerName);
                        IsolateLayerMenu.ToolTipText = string.Format(CultureInfo.CurrentCulture, Resources.strIsolate0, layerName);
                    }
                    else
                    {
                        SetCurrentLayerMenu.ToolTipText = TurnOffLayerMenu.ToolTipText = IsolateLayerMenu.ToolTipText = string.Empty;
                    }

                    // For the active layer, extraActiveLayers ends as the count of active layers minus one.
                    // Turning it off is allowed only when at least two layers are active, so one
                    // layer stays visible.
                    if (featureLayer.Id == Workspace.GetActiveLayer().Id)
                    {
                        // Starting at -1 and adding one per active layer, three active layers give
                        // 2 and enable the item. If this is the only active layer, the count ends
                        // at 0 and the item is disabled.
                        extraActiveLayers = -1;
                        foreach (FeatureLayer priorityLayer in Workspace.GetFeatureLayersByPriority())
                        {
                            if (priorityLayer.Active)
                            {
                                extraActiveLayers++;
                            }
                        }

                        TurnOffLayerMenu.Enabled = extraActiveLayers > 0;
                    }
                    else
                    {
                        TurnOffLayerMenu.Enabled = true;
                    }
                }
                else
                {
                    // With nothing under the cursor, the three items keep the hidden state set
                    // above, and their old text is cleared.
                    SetCurrentLayerMenu.Text =
                    TurnOffLayerMenu.Text =
                    IsolateLayerMenu.Text = string.Empty;
                }
            }

            TableListMenu.Enabled = Workspace.HasSources();
        }

        MenuSeparator.Visible = anyVisible;
        if (null != SelectedMapTab)
        {
            var visible = null != SelectedMapTab.GetActiveLayer();
            var mapExtent = Workspace.GetMapExtent();
            // The layer list is enabled only when the map extent has positive width and height and
            // the tab has an active layer. A null extent or one with zero width or height disables
            // it.
            var enabled = mapExtent != null && (mapExtent.XMax - mapExtent.XMin) > 0 && (mapExtent.YMax - mapExtent.YMin) > 0;
            LayerListMenu.Enabled = visible && enabled;
        }
        else
        {
            LayerListMenu.Enabled = false;
        }
    }

    private void SetNavigateMode(object sender, EventArgs e)
    {
        if (null != SelectedMapTab)
        {
            SelectedMapTab.SetMode(MapControlModes.Pan);
        }
    }

    private void RefreshMenuStatus(object sender, EventArgs e)
    {
        UpdateSelectionInfo();
    }

    private void ClearSelection(object sender, EventArgs e)
    {
        if (null != Workspace)
        {
            Workspace.ClearSelection();
        }
    }

    private void ShowTableInfo(object sender, EventArgs e)
    {
        if (null != SelectedMapTab)
        {
            SelectedMapTab.ShowTableInformation();
        }
    }

    private void OnCreateLayerFromSelectionClick(object sender, EventArgs e)
    {
        CreateLayerFromSelection();
    }

    private void SetZoomInMode(object sender, EventArgs e)
    {
        if (null != SelectedMapTab)
        {
            SelectedMapTab.SetMode(MapControlModes.ZoomIn);
        }
    }

    private void RequestDataGrid(object sender, EventArgs e)
    {
        OnDataGridRequested(this, EventArgs.Empty);
    }

    private void RequestSpatialQuery(object sender, EventArgs e)
    {
        OnSpatialQueryRequested(this, EventArgs.Empty);
    }

    private void SetZoomOutMode(object sender, EventArgs e)
    {
        if (null != SelectedMapTab)
        {
            SelectedMapTab.SetMode(MapControlModes.ZoomOut);
        }
    }

    /// <summary>
    /// Replaces the current selection with only the features already selected in the chosen layer,
    /// narrowing a selection that spans several layers down to one.
    /// </summary>
    private void SelectFeaturesInLayer(object sender, EventArgs e)
    {
        var toolStripDropDownItem = sender as ToolStripDropDownItem;
        if (null != toolStripDropDownItem && null != Workspace)
        {
            var id = (Guid)toolStripDropDownItem.Tag;
            Workspace.SelectFeaturesMode(Workspace.GetSelectionForLayer(id), SelectModes.New);
        }
    }

    private void SetPointerMode(object sender, EventArgs e)
    {
        if (null != SelectedMapTab)
        {
            SelectedMapTab.SetMode(MapControlModes.Default);
        }
    }

    private void SetCurrentLayer(object sender, EventArgs e)
    {
        var toolStripDropDownItem = sender as ToolStripDropDownItem;
        if (null != toolStripDropDownItem && null != Workspace)
        {
            var id = (Guid)toolStripDropDownItem.Tag;
            // The source is found by the layer id stored in Tag, and a source without a layer is
            // ignored.
            RenderLayer currentRenderLayer = Workspace.CopySources()[id].GetLayer();
            if (null != currentRenderLayer)
            {
                SelectedMapTab.SetActiveLayer(currentRenderLayer);
            }
        }
    }

    private void TurnOffLayer(object sender, EventArgs e)
    {
        var toolStripDropDownItem = sender as ToolStripDropDownItem;
        if (null != toolStripDropDownItem && null != Workspace)
        {
            var id = (Guid)toolStripDropDownItem.Tag;
            RenderLayer currentRenderLayer = Workspace.CopySources()[id].GetLayer();
            if (null != currentRenderLayer)
            {
                // Only the layer's Active flag changes here. Whether the item may be used at all
                // was decided when the menu was built.
                currentRenderLayer.Active = false;
            }
        }
    }

    private void SetIdentifyMode(object sender, EventArgs e)
    {
        if (null != SelectedMapTab)
        {
            SelectedMapTab.SetMode(MapControlModes.Identify);
        }
    }

    private void ZoomToLayer(object sender, EventArgs e)
    {
        var toolStripDropDownItem = sender as ToolStripDropDownItem;
        if (null != toolStripDropDownItem && null != Workspace)
        {
            var id = (Guid)toolStripDropDownItem.Tag;
            RenderLayer currentRenderLayer = Workspace.CopySources()[id].GetLayer();
            if (null != currentRenderLayer)
            {
                SelectedMapTab.ZoomToLayer(currentRenderLayer);
            }
        }
    }

    private void ResetMapExtent(object sender, EventArgs e)
    {
        if (null != SelectedMapTab)
        {
            Workspace.ZoomToFullExtent();
        }
    }

    private void OnLayersChanged(object sender, EventArgs e)
    {
        UpdateSelectionInfo();
    }

    /// <summary>
    /// Lists one item per selected source of the map tab, each tagged with the source's layer id,
    /// so CopySelectedFeatures knows which table to copy into.
    /// </summary>
    private void RebuildTableMenu(object sender, EventArgs e)
    {
        foreach (ToolStripMenuItem item in TableListMenu.DropDownItems)
        {
            item.Click -= CopySelectedFeatures;
        }

        TableListMenu.DropDownItems.Clear();
        if (null != SelectedMapTab)
        {
            foreach (ConnectedLayer source in SelectedMapTab.GetSelectedSources())
            {
                var tableItem = new ToolStripMenuItem(source.GetLayerName());
                tableItem.Tag = source.GetLayerId();
                tableItem.Click += CopySelectedFeatures;
                TableListMenu.DropDownItems.Add(tableItem);
            }
        }
    }

    /// <summary>
    /// Adds a clone of each selected feature to the feature table of the source whose layer id is
    /// in the clicked item's Tag.
    /// </summary>
    private void CopySelectedFeatures(object sender, EventArgs e)
    {
        var currentItem = sender as ToolStripMenuItem;
        // Auto refresh stays off while the features are added and is switched back on afterwards,
        // including when no item or map tab is present.
        Workspace.SetAutoRefresh(false);
        if (null != currentItem && null != SelectedMapTab)
        {
            foreach (var feature in SelectedMapTab.GetSelectedFeatures())
            {
                SelectedMapTab.CopySources()[(Guid)currentItem.Tag].GetLayer().FeatureTable.Add(feature.Clone(), FieldProccessingMode.Filter);
            }
        }

        Workspace.SetAutoRefresh(true);
    }

    private void RequestSaveMap(object sender, EventArgs e)
    {
        // The selected map tab is passed as the context of the cancellable save request.
        OnSaveRequested(new ContextCancelEventArgs(SelectedMapTab));
    }
    #endregion
}
