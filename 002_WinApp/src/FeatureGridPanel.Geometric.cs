/*
 * Turns geometric analysis commands into dialog-driven workflows that read features from the
 * selected map tab, run one operation on a FeatureTable and add the result as a new layer. Each
 * workflow runs in a fixed order. It shows an options dialog, then a SetString dialog for the
 * output layer name. ResolveInputTable then picks the input, either the current selection or a
 * named layer, and ValidateSelection rejects input that is null or has no features.
 * OnProcedureStarted is raised and OnFeatureProcessed is attached to the input's
 * AnalysisFeatureProcessed event; the handler is detached and OnProcedureFinished is raised in a
 * finally block. A non-empty result is added as a layer; an empty one produces an information
 * message. Two small helpers set or test which feature layers are active.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Forms;
using Zalnonor.Common;
using Zalnonor.Common.Procedures;
using Zalnonor.Common.UI.Dialogs;
using Zalnonor.DotNetMap.CS;
using Zalnonor.DotNetMap.Data.Features;
using Zalnonor.DotNetMap.Geometries;
using Zalnonor.DotNetMap.Geometries.Utilities;
using Zalnonor.DotNetMap.Map.Layers;
using Zalnonor.DotNetMap.Map.Selection;
using Zalnonor.DotNetMap.UI.Forms;
using Zalnonor.SpatialManager.Common.Information;
using Zalnonor.SpatialManager.WinApp.Properties;

public sealed partial class FeatureGridPanel : UserControl, IObjectInformation
{
    /// <summary>
    /// Passes a null collection to the workspace's SelectFeatures. The cast gives the null literal
    /// the ReadOnlyCollection&lt;Feature&gt; type, so the call binds to the overload taking that
    /// type.
    /// </summary>
    internal void ClearSelectedFeatures()
    {
        this.Workspace.SelectFeatures((ReadOnlyCollection<Feature>)null);
    }

    /// <summary>
    /// Writes Active on every feature layer, so any earlier active flags are overwritten. For
    /// layers A, B and C with B's id, the result is A false, B true, C false. An id that matches no
    /// layer leaves every layer inactive.
    /// </summary>
    internal void ActivateLayer(Guid layerId)
    {
        foreach (VectorLayer layer in this.Workspace.GetFeatureLayersByPriority())
        {
            layer.Active = layer.Id == layerId;
        }
    }

    /// <summary>
    /// Returns true only when the layer with this id is active and no other feature layer is
    /// active. With B and C both active and B's id, otherActiveCount is 1 and the result is false.
    /// An unknown id leaves isActive false, so the result is false. Inactive layers are ignored
    /// whichever id they carry.
    /// </summary>
    internal bool IsOnlyActiveLayer(Guid layerId)
    {
        int otherActiveCount = 0;
        bool isActive = false;
        foreach (VectorLayer layer in this.Workspace.GetFeatureLayersByPriority())
        {
            if (layer.Active)
            {
                if (layer.Id == layerId)
                {
                    // This branch is reached only for an active layer, so the assignment always
                    // stores true.
                    isActive = layer.Active;
                }
                else
                {
                    otherActiveCount++;
                }
            }
        }
        return isActive && otherActiveCount == 0;
    }

    /// <summary>
    /// Turns the current selection of the selected map tab into a new layer. It throws AppException
    /// before any dialog opens when nothing is selected. If the name dialog is cancelled, nothing
    /// changes.
    /// </summary>
    internal void CreateLayerFromSelection()
    {
        if (this.SelectedMapTab.GetSelectedFeatures().Count == 0)
        {
            throw new AppException(StringTable.ctw(-2106666094), Resources.strThereIsnTAnyFeaturesSelectioned);
        }
        // The dialog receives a prompt, a proposed name made unique by MakeUniqueName, the
        // existing layer names and the message shown for a name already in use. OkButtonText
        // replaces the OK caption before ShowDialog.
        using (SetString outputLayerNameForm = new SetString(Resources.strLayerName, this.SelectedMapTab.MakeUniqueName(Resources.strNewLayer), this.SelectedMapTab.GetLayerNames(), Resources.strLayerNameAlreadyExists, false))
        {
            outputLayerNameForm.OkButtonText = Resources.strMake;
            outputLayerNameForm.ShowDialog(this);
            if (outputLayerNameForm.DialogResult == DialogResult.OK)
            {
                // The selection is read into a new table only after the name dialog closes with
                // OK, so the layer holds whatever is selected at that moment.
                SelectableFeatureTable targetSelectableTable = SelectableFeatureTable.GetAsSelectableFeatureTable(this.SelectedMapTab.CreateSelectedTable());
                this.SelectedMapTab.AddFeatureTableSource(this.appControl, targetSelectableTable, outputLayerNameForm.Value);
                // Clearing comes after AddFeatureTableSource because CreateSelectedTable above
                // reads the same selection.
                this.SelectedMapTab.ClearSelection();
            }
        }
    }

    /// <summary>
    /// Runs a buffer analysis chosen in BufferForm and stores the result as a new layer. The
    /// selected features are read once, before any dialog, only to tell the form whether the
    /// selection can serve as input.
    /// </summary>
    internal void BufferSelectedFeatures()
    {
        ReadOnlyCollection<Feature> features = this.SelectedMapTab.GetSelectedFeatures();
        using (BufferForm bufferForm = new BufferForm(this.SelectedMapTab))
        {
            bufferForm.SetLayers(this.SelectedMapTab.GetFeatureLayersByName());
            // The selection is made available only when something is already selected on the map.
            bufferForm.SetSelectionAvailable(features.Count > 0);
            // Only a positive SRID is looked up. Length units are passed to the form only for a
            // projected CRS that has a coordinate system. A geographic or unknown CRS leaves the
            // form's units untouched.
            int srid = this.SelectedMapTab.GetMapSrid();
            if (srid > 0)
            {
                CoordinateReferenceSystem crs = CoordinateReferenceSystemCollection.GetCrs(srid);
                if (crs != null && crs.CoordinateSystem != null && crs.CrsType == CoordinateReferenceSystemType.Projected)
                {
                    bufferForm.SetSourceUnits(crs.CoordinateSystem.LengthUnits);
                }
            }
            // Cancelling the buffer options returns before the name dialog is shown, so nothing is
            // created.
            if (bufferForm.ShowDialog(this) != DialogResult.OK)
            {
                return;
            }
            using (SetString outputLayerNameForm = new SetString(Resources.strLayerName, this.SelectedMapTab.MakeUniqueName(Resources.strNewLayer), this.SelectedMapTab.GetLayerNames(), Resources.strLayerNameAlreadyExists, false))
            {
                outputLayerNameForm.OkButtonText = Resources.strMake;
                outputLayerNameForm.ShowDialog(this);
                if (outputLayerNameForm.DialogResult != DialogResult.OK)
                {
                    return;
                }
                // The input is the selection or a named layer, depending on the kind chosen in the
                // form. The returned table is then checked by ValidateSelection.
                FeatureTable bufferTable = this.ResolveInputTable(bufferForm.GetLayerKind(), bufferForm.GetLayerName());
                if (!this.ValidateSelection(bufferTable))
                {
                    return;
                }
                // Progress starts with empty texts, all counts zero and the third argument false.
                // OnFeatureProcessed later reports real counts with that argument true.
                this.OnProcedureStarted(this, new ProgressiveProcedureEventArgs(new ProgressiveProcedureInfo(string.Empty, string.Empty, false, 0, 0, 0)));
                // The handler must be attached before Buffer runs so that per-feature events reach
                // OnFeatureProcessed. The finally block detaches it and raises OnProcedureFinished
                // even when Buffer throws. In that case the exception propagates and no layer is
                // added.
                bufferTable.AnalysisFeatureProcessed += new EventHandler<FeaturesProcessEventArgs>(this.OnFeatureProcessed);
                FeatureTable targetTable;
                try
                {
                    // Distance, the distance field, dissolve flag, end cap style, join style and
                    // distance factor are all read from the closed form.
                    targetTable = bufferTable.Buffer(bufferForm.GetDistance(), bufferForm.GetFieldForDistance(), bufferForm.GetDissolve(), bufferForm.GetEndCapStyle(), bufferForm.GetJoinStyle(), bufferForm.GetDistanceFactor());
                }
                finally
                {
                    bufferTable.AnalysisFeatureProcessed -= new EventHandler<FeaturesProcessEventArgs>(this.OnFeatureProcessed);
                    // Progress listeners are told that the analysis has returned or failed. No
                    // event arguments are passed.
                    this.OnProcedureFinished(this, null);
                }
                // If the result cannot be wrapped as a SelectableFeatureTable, the method ends
                // silently. If it can but has no features, the strNoGeometries information message
                // is shown instead of adding a layer.
                SelectableFeatureTable targetSelectableTable = SelectableFeatureTable.GetAsSelectableFeatureTable(targetTable);
                if (targetSelectableTable != null)
                {
                    if (targetSelectableTable.Count > 0)
                    {
                        this.SelectedMapTab.AddFeatureTableSource(this.appControl, targetSelectableTable, outputLayerNameForm.Value);
                        this.SelectedMapTab.ClearSelection();
                        return;
                    }
                    OcMessageBox.Show(this, Resources.strNoGeometries, OcMessageBoxType.Information, OcMessageBoxButtons.OK);
                }
            }
        }
    }

    /// <summary>
    /// Runs one GIS tool chosen by operation. The same GisToolsDialog is configured per operation,
    /// shown, and then read again after the name dialog to drive the analysis. Options is reused:
    /// the first switch fills it for the dialog and the second reads it back with GetCustomOptions.
    /// </summary>
    internal void RunGisTool(GisToolOperationEnum operation)
    {
        GisToolsPointsToLineOptions Options;
        double resizeMultiplier;
        ReadOnlyCollection<Feature> features;
        features = this.SelectedMapTab.GetSelectedFeatures();
        // The default resize multiplier of 3 applies to the operations without their own options.
        // The cases below override it before it is passed to SetResizeMultiplier.
        resizeMultiplier = 3;
        using (GisToolsDialog toolsForm = new GisToolsDialog(this.SelectedMapTab, operation))
        {
            toolsForm.Text = operation.ToString();
            // This switch only prepares the dialog. SimplifyFeatures, PointsToLine, AggregateLines
            // and PointsToEdgePolygon get custom options and their own multiplier. Operations not
            // named here, such as Segmentation, Polygonize and Envelope, get no custom options and
            // keep 3.
            switch (operation)
            {
                case GisToolOperationEnum.SimplifyFeatures:
                    toolsForm.SetCustomOptions(new GisToolsSimplifyOptions());
                    resizeMultiplier = 2;
                    break;
                case GisToolOperationEnum.PointsToLine:
                    // Hides the pick-point and close-polylines controls. PointsToLine fixes
                    // ClosePolylines to false, while PointsToEdgePolygon below fixes it to true;
                    // that flag is the only difference between the two setups.
                    Options = new GisToolsPointsToLineOptions();
                    Options.ShowPickPoint = false;
                    Options.ClosePolylines = false;
                    Options.ShowClosePolylines = false;
                    toolsForm.SetCustomOptions(Options);
                    resizeMultiplier = 4.4;
                    break;
                case GisToolOperationEnum.AggregateLines:
                    toolsForm.SetCustomOptions(new GisToolsAggregateLineOptions());
                    resizeMultiplier = 2.5;
                    break;
                case GisToolOperationEnum.PointsToEdgePolygon:
                    Options = new GisToolsPointsToLineOptions();
                    Options.ShowPickPoint = false;
                    Options.ClosePolylines = true;
                    Options.ShowClosePolylines = false;
                    toolsForm.SetCustomOptions(Options);
                    resizeMultiplier = 4.4;
                    break;
                case GisToolOperationEnum.ConvexHull:
                case GisToolOperationEnum.VertexExtraction:
                case GisToolOperationEnum.Union:
                case GisToolOperationEnum.Triangulation:
                    break;
            }
            // Layers, selection availability and the multiplier are set after the custom options,
            // on the same dialog instance for every operation.
            toolsForm.SetLayers(this.SelectedMapTab.GetFeatureLayersByName());
            toolsForm.SetSelectionAvailable(features.Count > 0);
            toolsForm.SetResizeMultiplier(resizeMultiplier);
            if (toolsForm.ShowDialog(this) != DialogResult.OK)
            {
                return;
            }
            // The proposed layer name is the operation's enum name made unique by MakeUniqueName,
            // for example "Union" when no layer with that name exists.
            using (SetString outputLayerNameForm = new SetString(Resources.strLayerName, this.SelectedMapTab.MakeUniqueName(operation.ToString()), this.SelectedMapTab.GetLayerNames(), Resources.strLayerNameAlreadyExists, false))
            {
                outputLayerNameForm.OkButtonText = Resources.strMake;
                outputLayerNameForm.ShowDialog(this);
                if (outputLayerNameForm.DialogResult != DialogResult.OK)
                {
                    return;
                }
                // Takes the input from the selection mode and layer name read from the tools
                // dialog after it closed.
                FeatureTable sourceTable = this.ResolveInputTable(toolsForm.GetSelectionMode(), toolsForm.GetSelectedLayerName());
                if (!this.ValidateSelection(sourceTable))
                {
                    return;
                }
                this.OnProcedureStarted(this, new ProgressiveProcedureEventArgs(new ProgressiveProcedureInfo(string.Empty, string.Empty, false, 0, 0, 0)));
                sourceTable.AnalysisFeatureProcessed += new EventHandler<FeaturesProcessEventArgs>(this.OnFeatureProcessed);
                FeatureTable targetTable = null;
                try
                {
                    // Dispatches on the same operation as the first switch. An operation without a
                    // case here leaves targetTable null, so the result handling below is skipped
                    // without any message.
                    switch (operation)
                    {
                        case GisToolOperationEnum.SimplifyFeatures:
                            // The options object set before ShowDialog is read back here. Its
                            // Tolerance is the value left in it when the dialog closed.
                            GisToolsSimplifyOptions simplifyOptions = toolsForm.GetCustomOptions() as GisToolsSimplifyOptions;
                            targetTable = sourceTable.Simplify(simplifyOptions.Tolerance);
                            break;
                        case GisToolOperationEnum.VertexExtraction:
                            targetTable = sourceTable.VertexExtraction();
                            break;
                        case GisToolOperationEnum.PointsToLine:
                        case GisToolOperationEnum.PointsToEdgePolygon:
                            Options = toolsForm.GetCustomOptions() as GisToolsPointsToLineOptions;
                            targetTable = new FeatureTable();
                            // With GroupByField set, SeparateByFieldValue splits the input into
                            // one table per field value. Otherwise the whole input forms a single
                            // group keyed strUntitled. Because the dictionary is sorted, groups
                            // are processed and appended in key order. A null result from
                            // SeparateByFieldValue sets targetTable to null below.
                            SortedDictionary<string, FeatureTable> groupedTables = new SortedDictionary<string, FeatureTable>();
                            if (Options.GroupByField != null)
                            {
                                groupedTables = sourceTable.SeparateByFieldValue(Options.GroupByField.Name, Options.GroupByField.TableName, new List<string>().AsReadOnly(), string.Empty, string.Empty);
                            }
                            else
                            {
                                groupedTables.Add(Resources.strUntitled, sourceTable);
                            }
                            if (groupedTables != null)
                            {
                                foreach (KeyValuePair<string, FeatureTable> kvp in groupedTables)
                                {
                                    FeatureTable tempTable = kvp.Value;
                                    FeatureTable lineTable;
                                    // In OrderBy mode the group is sorted ascending by
                                    // OrderByField's Id when a field is chosen, and
                                    // PointsToPolyline gets true as its second argument. Every
                                    // other mode passes false and skips the sort. ClosePolylines
                                    // from the options decides the third argument in both
                                    // branches.
                                    if (Options.OrderMode == GisToolsPointsToLineOptions.PointsToLineOrderMode.OrderBy)
                                    {
                                        if (Options.OrderByField != null)
                                        {
                                            tempTable.Sort(Options.OrderByField.Id, Zalnonor.DotNetMap.Data.Features.SortOrder.Ascending);
                                        }
                                        lineTable = tempTable.PointsToPolyline(null, true, Options.ClosePolylines);
                                    }
                                    else
                                    {
                                        lineTable = tempTable.PointsToPolyline(null, false, Options.ClosePolylines);
                                    }
                                    // A group whose PointsToPolyline call returns null adds
                                    // nothing. The other groups still contribute.
                                    if (lineTable != null)
                                    {
                                        foreach (Feature item in lineTable)
                                        {
                                            // Each resulting feature is cloned before it is added,
                                            // so targetTable receives its own Feature objects,
                                            // combined with FieldProccessingMode.Merge.
                                            targetTable.Add(item.Clone(), FieldProccessingMode.Merge);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                targetTable = null;
                            }
                            break;
                        case GisToolOperationEnum.AggregateLines:
                            GisToolsAggregateLineOptions aggregateToolsOptions = toolsForm.GetCustomOptions() as GisToolsAggregateLineOptions;
                            targetTable = sourceTable.AggregateLine(aggregateToolsOptions.AddSegments);
                            break;
                        case GisToolOperationEnum.ConvexHull:
                            targetTable = sourceTable.ConvexHull();
                            break;
                        case GisToolOperationEnum.Union:
                            targetTable = sourceTable.Union();
                            break;
                        case GisToolOperationEnum.Triangulation:
                            targetTable = sourceTable.Triangulate(false);
                            break;
                        case GisToolOperationEnum.Segmentation:
                            targetTable = sourceTable.Segmentation();
                            break;
                        case GisToolOperationEnum.Polygonize:
                            targetTable = sourceTable.Polygonize();
                            break;
                        case GisToolOperationEnum.Envelope:
                            targetTable = sourceTable.Envelope();
                            break;
                    }
                }
                finally
                {
                    // Detaching in finally keeps the panel's handler off the input table whether
                    // or not the operation throws. OnProcedureFinished is raised with null
                    // arguments in both cases.
                    sourceTable.AnalysisFeatureProcessed -= new EventHandler<FeaturesProcessEventArgs>(this.OnFeatureProcessed);
                    this.OnProcedureFinished(this, null);
                }
                // A null result, from an operation without a case or a failed grouping, ends the
                // method without adding a layer or showing a message.
                if (targetTable != null)
                {
                    SelectableFeatureTable targetSelectableTable = SelectableFeatureTable.GetAsSelectableFeatureTable(targetTable);
                    if (targetSelectableTable != null)
                    {
                        if (targetSelectableTable.Count > 0)
                        {
                            this.SelectedMapTab.AddFeatureTableSource(this.appControl, targetSelectableTable, outputLayerNameForm.Value);
                            this.SelectedMapTab.ClearSelection();
                            return;
                        }
                        OcMessageBox.Show(this, Resources.strNoGeometries, OcMessageBoxType.Information, OcMessageBoxButtons.OK);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns true only for a non-null table with at least one feature. Otherwise it shows a
    /// warning with no owner window and returns false. Callers then return before raising
    /// OnProcedureStarted, so no progress cycle is opened for rejected input.
    /// </summary>
    private bool ValidateSelection(FeatureTable inputLayer)
    {
        if (inputLayer != null && inputLayer.Count > 0)
        {
            return true;
        }
        OcMessageBox.Show(null, Resources.strNoGeometriesSelected, Resources.strWarning, OcMessageBoxButtons.OK, OcMessageBoxIcon.Warning);
        return false;
    }

    /// <summary>
    /// Relays each AnalysisFeatureProcessed event as a progress event and carries cancellation back
    /// to the running analysis.
    /// </summary>
    private void OnFeatureProcessed(object sender, FeaturesProcessEventArgs e)
    {
        // The total and the current position are converted explicitly to int. For example, 250 of
        // 1000 processed features produce progress info with total 1000 and position 250, and the
        // event's message is passed through unchanged.
        ProgressiveProcedureEventArgs progressInfo = new ProgressiveProcedureEventArgs(new ProgressiveProcedureInfo(string.Empty, e.Message, true, 0, (int)e.TotalCount, (int)e.CurrentPosition));
        this.OnProcedureProgress(sender, progressInfo);
        // Listeners of OnProcedureProgress can mark the shared info as canceled. That flag is
        // passed back through e.Cancel so the running analysis can stop.
        if (progressInfo.ProcedureProgress.Canceled)
        {
            e.Cancel = true;
        }
    }

    /// <summary>
    /// SelectedFeatures builds a table from the tab's current selection. Layer with a name returns
    /// the FeatureTable of the layer found by FindSourceByName. Layer with a null or empty name
    /// returns a newly constructed FeatureTable instead of null. Any other mode returns null, which
    /// ValidateSelection then rejects.
    /// </summary>
    private FeatureTable ResolveInputTable(FieldSelector2.FeatureSource inputLayerMode, string inputLayerName)
    {
        FeatureTable outputTable = null;
        switch (inputLayerMode)
        {
            case FieldSelector2.FeatureSource.SelectedFeatures:
                outputTable = this.SelectedMapTab.CreateSelectedTable();
                break;
            case FieldSelector2.FeatureSource.Layer:
                if (!string.IsNullOrEmpty(inputLayerName))
                {
                    outputTable = this.Workspace.FindSourceByName(inputLayerName).GetLayer().FeatureTable;
                }
                else
                {
                    outputTable = new FeatureTable();
                }
                break;
        }
        return outputTable;
    }

    /// <summary>
    /// Overlays two inputs chosen in OverlayOptionsDialog and adds the result as a new layer. Each
    /// input can independently be the selection or a named layer.
    /// </summary>
    internal void OverlayLayers()
    {
        ReadOnlyCollection<Feature> features = this.SelectedMapTab.GetSelectedFeatures();
        using (OverlayOptionsDialog overlayForm = new OverlayOptionsDialog())
        {
            overlayForm.SetLayers(this.SelectedMapTab.GetFeatureLayersByName());
            overlayForm.SetSelectionAvailable(features.Count > 0);
            if (overlayForm.ShowDialog(this) != DialogResult.OK)
            {
                return;
            }
            using (SetString outputLayerNameForm = new SetString(Resources.strLayerName, this.SelectedMapTab.MakeUniqueName(Resources.strNewLayer), this.SelectedMapTab.GetLayerNames(), Resources.strLayerNameAlreadyExists, false))
            {
                outputLayerNameForm.OkButtonText = Resources.strMake;
                outputLayerNameForm.ShowDialog(this);
                if (outputLayerNameForm.DialogResult != DialogResult.OK)
                {
                    return;
                }
                FeatureTable firstLayer = this.ResolveInputTable(overlayForm.GetFirstLayerKind(), overlayForm.GetFirstLayerName());
                if (!this.ValidateSelection(firstLayer))
                {
                    return;
                }
                // Only the first input goes through ValidateSelection. The second is handed to
                // Overlay exactly as ResolveInputTable returns it.
                FeatureTable secondLayer = this.ResolveInputTable(overlayForm.GetSecondLayerKind(), overlayForm.GetSecondLayerName());
                this.OnProcedureStarted(this, new ProgressiveProcedureEventArgs(new ProgressiveProcedureInfo(string.Empty, string.Empty, false, 0, 0, 0)));
                // Progress is tracked through the first table's event only, since Overlay is
                // called on that table.
                firstLayer.AnalysisFeatureProcessed += new EventHandler<FeaturesProcessEventArgs>(this.OnFeatureProcessed);
                FeatureTable targetTable;
                try
                {
                    // The overlay mode chosen in the dialog is passed together with the second
                    // table.
                    targetTable = firstLayer.Overlay(secondLayer, overlayForm.GetOverlayMode());
                }
                finally
                {
                    firstLayer.AnalysisFeatureProcessed -= new EventHandler<FeaturesProcessEventArgs>(this.OnFeatureProcessed);
                    this.OnProcedureFinished(this, null);
                }
                SelectableFeatureTable targetSelectableTable = SelectableFeatureTable.GetAsSelectableFeatureTable(targetTable);
                if (targetSelectableTable.Count > 0)
                {
                    this.SelectedMapTab.AddFeatureTableSource(this.appControl, targetSelectableTable, outputLayerNameForm.Value);
                    this.SelectedMapTab.ClearSelection();
                    return;
                }
                OcMessageBox.Show(this, Resources.strNoGeometries, OcMessageBoxType.Information, OcMessageBoxButtons.OK);
            }
        }
    }

    /// <summary>
    /// Dissolves the features of one named layer chosen in DissolveOptionsDialog. The input always
    /// comes from a layer, never from the selection. Features that are not polygons or
    /// multipolygons are filtered out before Dissolve.
    /// </summary>
    internal void DissolveFeatures()
    {
        using (DissolveOptionsDialog dissolveForm = new DissolveOptionsDialog())
        {
            dissolveForm.SetFieldLists(this.Workspace.GetLayerFieldLists());
            if (dissolveForm.ShowDialog(this) != DialogResult.OK)
            {
                return;
            }
            using (SetString outputLayerNameForm = new SetString(Resources.strLayerName, this.SelectedMapTab.MakeUniqueName(Resources.strNewLayer), this.SelectedMapTab.GetLayerNames(), Resources.strLayerNameAlreadyExists, false))
            {
                outputLayerNameForm.OkButtonText = Resources.strMake;
                outputLayerNameForm.ShowDialog(this);
                if (outputLayerNameForm.DialogResult != DialogResult.OK)
                {
                    return;
                }
                FeatureTable sourceTable = this.ResolveInputTable(FieldSelector2.FeatureSource.Layer, dissolveForm.GetLayerName());
                if (!this.ValidateSelection(sourceTable))
                {
                    return;
                }
                int polygonCount = 0;
                int multiPolygonCount = 0;
                // Geometry types are keyed by their localized names. The lookups below use the
                // same strings, so the keys match whatever GeometryTypeEnumLocalization returns.
                string polygonKey = Localization.GeometryTypeEnumLocalization(GeometryTypeEnum.Polygon);
                string multiPolygonKey = Localization.GeometryTypeEnumLocalization(GeometryTypeEnum.MultiPolygon);
                List<string> polygonTypes = new List<string>();
                polygonTypes.Add(polygonKey);
                List<string> multiPolygonTypes = new List<string>();
                multiPolygonTypes.Add(multiPolygonKey);
                // Two separate calls each ask for a single type, giving one dictionary for
                // polygons and one for multipolygons. If either call returns null, the filtering
                // is skipped and the table is used unchanged.
                SortedDictionary<string, FeatureTable> polygonTables = sourceTable.SeparateByGeometryType(polygonTypes.AsReadOnly());
                if (polygonTables != null)
                {
                    SortedDictionary<string, FeatureTable> multiPolygonTables = sourceTable.SeparateByGeometryType(multiPolygonTypes.AsReadOnly());
                    if (multiPolygonTables != null)
                    {
                        if (polygonTables.ContainsKey(polygonKey))
                        {
                            polygonCount = polygonTables[polygonKey].Count;
                        }
                        if (multiPolygonTables.ContainsKey(multiPolygonKey))
                        {
                            multiPolygonCount = multiPolygonTables[multiPolygonKey].Count;
                        }
                        // Filtering applies when the layer holds any feature that is neither a
                        // polygon nor a multipolygon. For example, 10 features with 6 polygons and
                        // 2 multipolygons give skippedCount 10 - 6 - 2 = 2. The polygon table then
                        // becomes the input, with the multipolygon features loaded into it through
                        // a feature reader.
                        if (sourceTable.Count != polygonCount + multiPolygonCount || sourceTable.Count == 0)
                        {
                            int skippedCount = sourceTable.Count - polygonCount - multiPolygonCount;
                            sourceTable = null;
                            if (polygonCount > 0)
                            {
                                sourceTable = polygonTables[polygonKey];
                            }
                            if (multiPolygonCount > 0)
                            {
                                if (sourceTable == null)
                                {
                                    sourceTable = multiPolygonTables[multiPolygonKey];
                                }
                                else
                                {
                                    sourceTable.Load(multiPolygonTables[multiPolygonKey].CreateFeatureReader());
                                }
                            }
                            // The filtered input must hold more than one feature. Otherwise a
                            // warning is shown and the method returns. For example, 1 polygon
                            // among 4 features ends here. When every feature is polygonal, this
                            // branch is skipped and only ValidateSelection applies.
                            if (sourceTable != null && sourceTable.Count > 1)
                            {
                                OcMessageBox.Show(this, string.Format(Resources.strDissolveFilterNonPolygonal, skippedCount.ToString(), sourceTable.Count.ToString()), Resources.strWarning, OcMessageBoxButtons.OK, OcMessageBoxIcon.Warning);
                            }
                            else
                            {
                                OcMessageBox.Show(this, Resources.strDissolveNoEnoughPolygons, Resources.strWarning, OcMessageBoxButtons.OK, OcMessageBoxIcon.Warning);
                                return;
                            }
                        }
                    }
                }
                // Checked again because sourceTable may have been replaced by a filtered table, or
                // set to null when no polygonal features were found.
                if (!this.ValidateSelection(sourceTable))
                {
                    return;
                }
                this.OnProcedureStarted(this, new ProgressiveProcedureEventArgs(new ProgressiveProcedureInfo(string.Empty, string.Empty, false, 0, 0, 0)));
                sourceTable.AnalysisFeatureProcessed += new EventHandler<FeaturesProcessEventArgs>(this.OnFeatureProcessed);
                FeatureTable targetTable;
                try
                {
                    // The dissolve field, summary fields and multipart mode come from the dialog.
                    // An empty string is passed as the second argument.
                    targetTable = sourceTable.Dissolve(dissolveForm.GetDissolveField(), string.Empty, dissolveForm.GetSummaryFields(), dissolveForm.GetMultipartMode());
                }
                finally
                {
                    sourceTable.AnalysisFeatureProcessed -= new EventHandler<FeaturesProcessEventArgs>(this.OnFeatureProcessed);
                    this.OnProcedureFinished(this, null);
                }
                // As in the other tools, a result with features becomes a new layer and the
                // selection is cleared. An empty result shows strNoGeometries instead.
                SelectableFeatureTable targetSelectableTable = SelectableFeatureTable.GetAsSelectableFeatureTable(targetTable);
                if (targetSelectableTable.Count > 0)
                {
                    this.SelectedMapTab.AddFeatureTableSource(this.appControl, targetSelectableTable, outputLayerNameForm.Value);
                    this.SelectedMapTab.ClearSelection();
                    return;
                }
                OcMessageBox.Show(this, Resources.strNoGeometries, OcMessageBoxType.Information, OcMessageBoxButtons.OK);
            }
        }
    }
}
