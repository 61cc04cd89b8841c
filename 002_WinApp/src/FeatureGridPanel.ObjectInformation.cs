/*
 * Builds the property rows and caption that an information view shows for this grid panel, and
 * exposes subscription methods for the panel's notifications. Info reads the selected features of
 * the current map tab once and picks one of three outputs by their count: map-level rows when
 * nothing is selected, FeatureInformation rows for one feature, and FeatureListInformation rows
 * for several. Every key joins a category, a group and an item name with Texts.PropertySeparator.
 * Title follows the same count thresholds to choose its caption. Most Add/Remove pairs combine or
 * remove handlers on a delegate field, and a private method invokes that delegate only when it has
 * subscribers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows.Forms;
using Zalnonor.DotNetMap.CS;
using Zalnonor.DotNetMap.Data.Features;
using Zalnonor.DotNetMap.Data.Providers;
using Zalnonor.SpatialManager.Common;
using Zalnonor.SpatialManager.Common.Information;
using Zalnonor.SpatialManager.WinApp;
using Zalnonor.SpatialManager.WinApp.Properties;

public sealed partial class FeatureGridPanel : UserControl, IObjectInformation
{
    #region IObjectInformation Members

    /// <summary>
    /// Informacja o aktualnie zaznaczonym obiekcie
    /// </summary>
    public Dictionary<string, PropertyElement> Info
    {
        // The result depends on state: empty dictionary with no map tab, null when the workspace
        // is invalid, otherwise rows chosen by the selection count.
        get
        {
            if (SelectedMapTab != null)
            {
                // This returns null, not an empty dictionary, so callers must handle both shapes.
                if (!Workspace.IsValid())
                    return null;

                // The selection is read once here, so all three branches below test the same
                // snapshot.
                ReadOnlyCollection<Feature> selected = SelectedMapTab.GetSelectedFeatures();

                if (selected.Count == 0)
                {
                    Dictionary<string, PropertyElement>  info = new Dictionary<string, PropertyElement>();
                    // Dictionary.Add throws on a duplicate key, so every group and item
                    // combination in this branch must produce a distinct string.
                    info.Add(Texts.General + Texts.PropertySeparator + Resources.strGeneral + Texts.PropertySeparator + Resources.strName, new PropertyElement(SelectedMapTab.GetMapName()));
                    info.Add(Texts.General + Texts.PropertySeparator + Resources.strGeneral + Texts.PropertySeparator + Resources.strLayersCount, new PropertyElement(SelectedMapTab.GetRenderLayerCount().ToString(CultureInfo.CurrentCulture)));
                    // A map tab with no current file is reported with the unsaved text; otherwise
                    // the full path is passed through Files.GetFolderLocalizedPath.
                    info.Add(Texts.General + Texts.PropertySeparator + Resources.strGeneral + Texts.PropertySeparator + Resources.strMapFilePath, new PropertyElement((SelectedMapTab.GetCurrentFile() == null) ? Resources.strMapUnsaved : Zalnonor.Common.Files.GetFolderLocalizedPath(SelectedMapTab.GetCurrentFile().FullName)));

                    // The code row shows a numeric SRID only when it is zero or positive; a
                    // negative value such as -1 shows the unknown-CRS text instead.
                    if (SelectedMapTab.GetMapSrid() >= 0)
                        info.Add(Texts.General + Texts.PropertySeparator + Resources.strGeometry + Texts.PropertySeparator + Resources.strSRIDCode, new PropertyElement(SelectedMapTab.GetMapSrid().ToString(CultureInfo.CurrentCulture)));
                    else
                        info.Add(Texts.General + Texts.PropertySeparator + Resources.strGeometry + Texts.PropertySeparator + Resources.strSRIDCode, new PropertyElement(Resources.strCRSUnknown));

                    // Zero gets the undefined-CRS name. Every other value, negative ones included,
                    // is looked up in CoordinateReferenceSystemCollection.
                    if (SelectedMapTab.GetMapSrid() == 0)
                        info.Add(Texts.General + Texts.PropertySeparator + Resources.strGeometry + Texts.PropertySeparator + Resources.strSRIDName, new PropertyElement(Resources.strCRSUndefined));
                    else
                    {
                        CoordinateReferenceSystem crs = CoordinateReferenceSystemCollection.GetCrs(SelectedMapTab.GetMapSrid());
                        // A code that the collection cannot resolve still gets a name row, showing
                        // the unknown-CRS text.
                        if (crs == null)
                            info.Add(Texts.General + Texts.PropertySeparator + Resources.strGeometry + Texts.PropertySeparator + Resources.strSRIDName, new PropertyElement(Resources.strCRSUnknown));
                        else
                            info.Add(Texts.General + Texts.PropertySeparator + Resources.strGeometry + Texts.PropertySeparator + Resources.strSRIDName, new PropertyElement(crs.Name));
                    }

                    // With no extent the four bounding-box rows are left out entirely. The extent
                    // is fetched again for each coordinate.
                    if (SelectedMapTab.GetMapExtent() != null)
                    {
                        info.Add(Texts.General + Texts.PropertySeparator + Resources.strBoundingBox + Texts.PropertySeparator + Texts.Xmin, new PropertyElement(SelectedMapTab.GetMapExtent().XMin.ToString(CultureInfo.CurrentCulture)));
                        info.Add(Texts.General + Texts.PropertySeparator + Resources.strBoundingBox + Texts.PropertySeparator + Texts.Ymin, new PropertyElement(SelectedMapTab.GetMapExtent().YMin.ToString(CultureInfo.CurrentCulture)));
                        info.Add(Texts.General + Texts.PropertySeparator + Resources.strBoundingBox + Texts.PropertySeparator + Texts.Xmax, new PropertyElement(SelectedMapTab.GetMapExtent().XMax.ToString(CultureInfo.CurrentCulture)));
                        info.Add(Texts.General + Texts.PropertySeparator + Resources.strBoundingBox + Texts.PropertySeparator + Texts.Ymax, new PropertyElement(SelectedMapTab.GetMapExtent().YMax.ToString(CultureInfo.CurrentCulture)));
                    }

                    return info;
                }

                if (selected.Count == 1)
                {
                    // Only the single-feature view sets IncludeExtendedProperties; the
                    // multi-feature branch leaves it unset.
                    FeatureInformation info = new FeatureInformation(selected[0]);
                    info.IncludeExtendedProperties = true;
                    info.IncludeType = true;
                    info.LayerIdField = Texts.P_IM_MAP_ID;
                    // A fresh copy of the workspace sources is converted on every read of Info.
                    // This lets the information object map the value of the P_IM_MAP_ID field to a
                    // layer name.
                    info.LayerIdNameTable = ConvertToStringMap(Workspace.CopySources());
                    // This is a direct cast, so an appControl that is not an ObjectsReferences
                    // throws InvalidCastException rather than yielding null.
                    info.References = (ObjectsReferences)appControl;
                    return info.SelectionInfo;
                }

                // After the checks for 0 and 1 this condition always holds, because a count cannot
                // be negative.
                if (selected.Count > 1)
                {
                    FeatureListInformation listInfo = new FeatureListInformation(selected);
                    listInfo.IncludeType = true;
                    listInfo.LayerIdField = Texts.P_IM_MAP_ID;
                    listInfo.LayerIdNameTable = ConvertToStringMap(Workspace.CopySources());
                    listInfo.References = (ObjectsReferences)appControl;
                    return listInfo.SelectionInfo;
                }
            }
            // Reached only when there is no selected map tab, because every branch above returns.
            return new Dictionary<string, PropertyElement>();
        }
    }

    /// <summary>
    /// Tytuł kontrolki - w tym przypadku uzależniony od liczności zaznaczonych obiektów
    /// </summary>
    public string Title
    {
        // Unlike Info, this getter does not check the workspace's validity. It treats a missing
        // tab the same as an empty selection, so 0 gives the workspace caption, 1 the feature
        // caption, and 2 or more the selection caption.
        get
        {
            ReadOnlyCollection<Feature> selected = null;
            if (SelectedMapTab != null)
                selected = SelectedMapTab.GetSelectedFeatures();

            if (selected == null || selected.Count == 0)
                return Resources.strWorkspace;

            if (selected.Count == 1)
                return Resources.strFeature;

            return Resources.strSelection;
        }
    }

    /// <summary>
    /// Zdarzenie wywoływane w momencie żądania wyświetlenia informacji o zaznaczonym obiekcie
    /// </summary>
    public event EventHandler ShowMyInfo
    {
        // The event's add and remove accessors store subscribers in a private delegate field that
        // RaiseShowMyInfo invokes.
        add { showMyInfoHandler += value; }
        remove { showMyInfoHandler -= value; }
    }

    private void RaiseShowMyInfo()
    {
        // Handlers always receive this panel as sender and EventArgs.Empty. With no subscribers
        // the call is skipped, which avoids a null delegate invocation.
        if (showMyInfoHandler != null)
            showMyInfoHandler(this, EventArgs.Empty);
    }

    /// <summary>
    /// Zdarzenie wywoływane w momencie żądania aktualizacji informacji o zaznaczonym obiekcie
    /// </summary>
    public event EventHandler UpdateMyInfo
    {
        // UpdateMyInfo follows the same field-backed pattern as ShowMyInfo, with its own delegate
        // field.
        add { updateMyInfoHandler += value; }
        remove { updateMyInfoHandler -= value; }
    }

    private void RaiseUpdateMyInfo()
    {
        if (updateMyInfoHandler != null)
            updateMyInfoHandler(this, EventArgs.Empty);
    }

    #endregion

    /// <summary>
    /// Delegate combination keeps duplicates: adding the same handler twice makes it run twice, and
    /// each removal drops one occurrence.
    /// </summary>
    public void AddDataChanged(EventHandler handler)
    {
        dataChangedHandler += handler;
    }

    public void RemoveDataChanged(EventHandler handler)
    {
        dataChangedHandler -= handler;
    }

    /// <summary>
    /// The sender and arguments are passed on unchanged, so subscribers see the original source
    /// rather than this panel.
    /// </summary>
    private void OnDataChanged(Object sender, EventArgs e)
    {
        if (dataChangedHandler != null)
            dataChangedHandler(sender, e);
    }

    public void AddStatusChanged(EventHandler handler)
    {
        statusChangedHandler += handler;
    }

    public void RemoveStatusChanged(EventHandler handler)
    {
        statusChangedHandler -= handler;
    }

    /// <summary>
    /// Like the other forwarders, this does nothing when no handler is attached.
    /// </summary>
    private void OnStatusChanged(Object sender, EventArgs e)
    {
        if (statusChangedHandler != null)
            statusChangedHandler(sender, e);
    }

    public void AddFeatureProcessed(EventHandler<FeatureProcessedEventArgs> handler)
    {
        featureProcessedHandler += handler;
    }

    public void RemoveFeatureProcessed(EventHandler<FeatureProcessedEventArgs> handler)
    {
        featureProcessedHandler -= handler;
    }

    /// <summary>
    /// Forwards a FeatureProcessedEventArgs to every attached handler in the order they were added.
    /// </summary>
    private void OnFeatureProcessed(Object sender, FeatureProcessedEventArgs e)
    {
        if (featureProcessedHandler != null)
            featureProcessedHandler(sender, e);
    }

    public void AddFilesDropped(EventHandler<FileDropEventArgs> handler)
    {
        filesDroppedHandler += handler;
    }

    public void RemoveFilesDropped(EventHandler<FileDropEventArgs> handler)
    {
        filesDroppedHandler -= handler;
    }

    /// <summary>
    /// The FileDropEventArgs instance reaches subscribers as received, so all of them share one
    /// object.
    /// </summary>
    private void OnFilesDropped(Object sender, FileDropEventArgs e)
    {
        if (filesDroppedHandler != null)
            filesDroppedHandler(sender, e);
    }

    public void AddSourceAdded(EventHandler<OperationEventArgs> handler)
    {
        sourceAddedHandler += handler;
    }

    public void RemoveSourceAdded(EventHandler<OperationEventArgs> handler)
    {
        sourceAddedHandler -= handler;
    }

    /// <summary>
    /// Source-added and source-removed notifications use separate delegate fields, so subscribing
    /// to one does not subscribe to the other.
    /// </summary>
    private void OnSourceAdded(Object sender, OperationEventArgs e)
    {
        if (sourceAddedHandler != null)
            sourceAddedHandler(sender, e);
    }

    public void AddSourceRemoved(EventHandler<OperationEventArgs> handler)
    {
        sourceRemovedHandler += handler;
    }

    public void RemoveSourceRemoved(EventHandler<OperationEventArgs> handler)
    {
        sourceRemovedHandler -= handler;
    }

    private void OnSourceRemoved(Object sender, OperationEventArgs e)
    {
        if (sourceRemovedHandler != null)
            sourceRemovedHandler(sender, e);
    }

    public void AddTableRemoved(EventHandler handler)
    {
        tableRemovedHandler += handler;
    }

    public void RemoveTableRemoved(EventHandler handler)
    {
        tableRemovedHandler -= handler;
    }

    /// <summary>
    /// Subscribers run first; only after they return are the caption refreshed and the grid footer
    /// disabled. If a handler throws, those two steps are skipped.
    /// </summary>
    private void OnTableRemoved(Object sender, EventArgs e)
    {
        if (tableRemovedHandler != null)
            tableRemovedHandler(sender, e);
        UpdateCaption();
        dataGrid.DisableFooter();
    }

    public void AddItemChanged(EventHandler handler)
    {
        itemChangedHandler += handler;
    }

    public void RemoveItemChanged(EventHandler handler)
    {
        itemChangedHandler -= handler;
    }

    /// <summary>
    /// Invokes item-changed subscribers only when at least one is attached.
    /// </summary>
    private void OnItemChanged(Object sender, EventArgs e)
    {
        if (itemChangedHandler != null)
            itemChangedHandler(sender, e);
    }

    /// <summary>
    /// Handlers receive ItemPairEventArgs through the workspaceChanged field. This part of the
    /// class has no method that raises it.
    /// </summary>
    public void AddWorkspaceChanged(EventHandler<ItemPairEventArgs> handler)
    {
        workspaceChanged += handler;
    }

    public void RemoveWorkspaceChanged(EventHandler<ItemPairEventArgs> handler)
    {
        workspaceChanged -= handler;
    }
}
