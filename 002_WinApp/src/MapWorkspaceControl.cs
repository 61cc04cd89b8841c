/*
 * Wraps a map control as one workspace tab. The tab owns the connected layers drawn on that map,
 * keyed by layer id, and passes map and layer events on through a table of handlers keyed by name.
 * It keeps the tab's colours, SRID, active layer and selection in step with a layer info panel and
 * a data grid. Sources come in through AddSource, which loads the layer, gives it the next drawing
 * priority, registers it and raises SourceAdded, LayerAdded and MapChanged; RemoveTable undoes
 * this and disposes the source. Edits made in the grid or by deleting features mark the owning
 * source modified, so SaveLayers can write it back.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Windows.Forms;
using Zalnonor.Common;
using Zalnonor.Common.Procedures;
using Zalnonor.DotNetMap.CS;
using Zalnonor.DotNetMap.CS.CoordinateOperations;
using Zalnonor.DotNetMap.Data.Features;
using Zalnonor.DotNetMap.Data.Providers;
using Zalnonor.DotNetMap.Geometries;
using Zalnonor.DotNetMap.Map.Layers;
using Zalnonor.DotNetMap.Map.Selection;
using Zalnonor.DotNetMap.UI;
using Zalnonor.DotNetMap.UI.DataSources;
using Zalnonor.DotNetMap.UI.Forms;
using Zalnonor.SpatialManager.Common;
using Zalnonor.SpatialManager.WinApp.Base;
using ConnectionMode = Zalnonor.DotNetMap.Data.Providers.ConnectionMode;

/// <summary>
/// One map tab: its map control, the sources (connected layers) drawn on it, keyed by layer id,
/// the selection, the map file it was opened from, and the events the map view forwards.
/// </summary>
public sealed class MapWorkspaceControl : UserControl
{
    /// <summary>
    /// The one map control of the tab. The constructor docks it and adds it as a child, and every
    /// view, selection and layer call below goes to it.
    /// </summary>
    private readonly MapControl map = new MapControl();
    /// <summary>
    /// Keyed by FeatureLayer.Id, the same key the grid's TableId and GetSelectionForLayer use.
    /// AddSource and RemoveTable change this dictionary and map.Layers together, so every entry's
    /// layer is also on the map.
    /// </summary>
    private readonly Dictionary<Guid, ConnectedLayer> sources = new Dictionary<Guid, ConnectedLayer>();
    /// <summary>
    /// Each key is an event name joined to the full name of the handler's delegate type.
    /// "ExtentChanged" with EventHandler and a name with EventHandler&lt;T&gt; therefore land in
    /// separate slots, and Raise must build the same key or nothing fires.
    /// </summary>
    private readonly Dictionary<string, Delegate> handlers = new Dictionary<string, Delegate>();
    /// <summary>
    /// SetSymbols replaces this with the caller's dictionary, so AddSymbolIfMissing writes into
    /// that shared instance and not into a private copy.
    /// </summary>
    private Dictionary<Guid, SymbolData> symbols = new Dictionary<Guid, SymbolData>();
    /// <summary>
    /// Starts with three empty strings. AddConnectionLayers replaces it once a connection has added
    /// at least one layer.
    /// </summary>
    private ConnectionDefinition definition = new ConnectionDefinition(string.Empty, string.Empty, string.Empty);
    /// <summary>
    /// Set by OpenProjectFile and AddSource. AddConnectionLayers and DoSaveActiveObjectAs read it,
    /// so one of those setters must have run before them.
    /// </summary>
    private AppControl appControl;
    private FileAdapter currentFile;
    private RenderLayer activeLayer;
    private LayerInfoPanel layerHolder;
    private LayerDataGrid grid;
    /// <summary>
    /// Handed to each new ConnectedLayer when it is built. Changing it later does not touch layers
    /// already added.
    /// </summary>
    private Guid symbolId;
    /// <summary>
    /// 0 means not yet chosen. SetMapSrid, or the first source added with a positive source SRID,
    /// sets it.
    /// </summary>
    private int mapSrid;
    /// <summary>
    /// Goes from false to true only once, in EndLoading, so Loaded is raised at most once per tab.
    /// </summary>
    private bool loaded;
    /// <summary>
    /// Only decides whether OnFeaturesEdited redraws at once. Turning it back on in SetAutoRefresh
    /// redraws to catch up.
    /// </summary>
    private bool autoRefresh = true;
    /// <summary>
    /// Set by adding or removing a source. Cleared only after OpenProjectFile has finished loading.
    /// </summary>
    private bool layoutModified;
    /// <summary>
    /// These three values are written into every vector layer by ApplyColors, so a layer's own
    /// colours are overwritten whenever one of them changes or a source is added.
    /// </summary>
    private bool fillEnabled;
    private Color fillColor;
    private Color lineColor;

    public MapWorkspaceControl()
    {
        // Throws before the map control is docked or any handler attached, so an unlicensed call
        // never builds a half-set-up tab.
        if (!LicenseGuard.IsLicensed())
        {
            throw LicenseGuard.CreateLicenseException();
        }
        this.map.Dock = DockStyle.Fill;
        this.Controls.Add(this.map);
        // The grid is synced first, so handlers of SelectionChanged already see the grid showing
        // the new selection.
        this.map.SelectionChanged += (s, e) =>
        {
            this.ShowSelectionInGrid();
            this.Raise("SelectionChanged", e);
        };
        // These map events are passed on under the names that AddExtentChangedHandler and
        // AddModeChangedHandler register.
        this.map.ExtentChanged += (s, e) => this.Raise("ExtentChanged", e);
        this.map.ModeChanged += (s, e) => this.Raise("ModeChanged", e);
    }

    /// <summary>
    /// Callers get the live control, and changes made on it directly raise none of this tab's
    /// events except those the map itself forwards.
    /// </summary>
    internal MapControl GetMapControl()
    {
        return this.map;
    }

    #region Events

    /// <summary>
    /// A handler already attached is not attached twice.
    /// </summary>
    private void Listen(string name, Delegate handler, bool add)
    {
        // For example "LayerAdded" with an EventHandler gives "LayerAdded" followed by
        // "System.EventHandler". Raise rebuilds the key from the same parts.
        string key = name + handler.GetType().FullName;
        Delegate current;
        // A missing key leaves current null. Delegate.Combine(null, handler) then returns the
        // handler alone, and Delegate.Remove(null, handler) returns null.
        this.handlers.TryGetValue(key, out current);
        // A delegate equal to one already in the invocation list (same target and method) is not
        // combined again, so adding twice still calls it once.
        if (add && current != null && Array.IndexOf(current.GetInvocationList(), handler) >= 0)
        {
            return;
        }
        // Removing the last handler stores null under the key rather than deleting it. Both Raise
        // overloads check for null before invoking.
        this.handlers[key] = add ? Delegate.Combine(current, handler) : Delegate.Remove(current, handler);
    }

    /// <summary>
    /// Looks up the plain EventHandler slot. Sender defaults to this tab, but LayerRenamed and
    /// LayerDescriptionChanged pass the renamed layer instead.
    /// </summary>
    private void Raise(string name, EventArgs e, object sender = null)
    {
        Delegate handler;
        if (this.handlers.TryGetValue(name + typeof(EventHandler).FullName, out handler) && handler != null)
        {
            ((EventHandler)handler)(sender ?? this, e);
        }
    }

    /// <summary>
    /// The key uses EventHandler&lt;T&gt; with T the compile-time type of e, so the args type at
    /// the call must be exactly the one the matching Add method registered.
    /// </summary>
    private void Raise<T>(string name, T e) where T : EventArgs
    {
        Delegate handler;
        if (this.handlers.TryGetValue(name + typeof(EventHandler<T>).FullName, out handler) && handler != null)
        {
            ((EventHandler<T>)handler)(this, e);
        }
    }

    /// <summary>
    /// Each Add/Remove pair must use the same name string, and the same delegate type, as the Raise
    /// call that fires it.
    /// </summary>
    internal void AddSelectionChangedHandler(EventHandler<SelectionChangedEventArgs> value) => this.Listen("SelectionChanged", value, true);
    internal void RemoveSelectionChangedHandler(EventHandler<SelectionChangedEventArgs> value) => this.Listen("SelectionChanged", value, false);
    internal void AddFeatureProgressHandler(EventHandler<FeatureProgressEventArgs> value) => this.Listen("FeatureProgress", value, true);
    internal void RemoveFeatureProgressHandler(EventHandler<FeatureProgressEventArgs> value) => this.Listen("FeatureProgress", value, false);
    internal void AddFeatureUpdatedHandler(EventHandler<FeatureProcessedEventArgs> value) => this.Listen("FeatureUpdated", value, true);
    internal void RemoveFeatureUpdatedHandler(EventHandler<FeatureProcessedEventArgs> value) => this.Listen("FeatureUpdated", value, false);
    internal void AddStepStartedHandler(EventHandler<StepStartedEventArgs> value) => this.Listen("StepStarted", value, true);
    internal void RemoveStepStartedHandler(EventHandler<StepStartedEventArgs> value) => this.Listen("StepStarted", value, false);
    internal void AddSourceAddedHandler(EventHandler<OperationEventArgs> value) => this.Listen("SourceAdded", value, true);
    internal void RemoveSourceAddedHandler(EventHandler<OperationEventArgs> value) => this.Listen("SourceAdded", value, false);
    internal void AddSourceRemovedHandler(EventHandler<OperationEventArgs> value) => this.Listen("SourceRemoved", value, true);
    internal void RemoveSourceRemovedHandler(EventHandler<OperationEventArgs> value) => this.Listen("SourceRemoved", value, false);
    internal void AddTableRemovedHandler(EventHandler value) => this.Listen("TableRemoved", value, true);
    internal void RemoveTableRemovedHandler(EventHandler value) => this.Listen("TableRemoved", value, false);
    internal void AddItemSortedHandler(EventHandler<SortEventArgs> value) => this.Listen("ItemSorted", value, true);
    internal void RemoveItemSortedHandler(EventHandler<SortEventArgs> value) => this.Listen("ItemSorted", value, false);
    internal void AddSortCompletedHandler(EventHandler<SortEventArgs> value) => this.Listen("SortCompleted", value, true);
    internal void RemoveSortCompletedHandler(EventHandler<SortEventArgs> value) => this.Listen("SortCompleted", value, false);
    internal void AddNavigationRequestedHandler(EventHandler<ExtentEventArgs> value) => this.Listen("NavigationRequested", value, true);
    internal void RemoveNavigationRequestedHandler(EventHandler<ExtentEventArgs> value) => this.Listen("NavigationRequested", value, false);
    internal void AddProcedureStartedHandler(EventHandler<ProgressiveProcedureEventArgs> value) => this.Listen("ProcedureStarted", value, true);
    internal void RemoveProcedureStartedHandler(EventHandler<ProgressiveProcedureEventArgs> value) => this.Listen("ProcedureStarted", value, false);
    internal void AddProcedureProgressHandler(EventHandler<ProgressiveProcedureEventArgs> value) => this.Listen("ProcedureProgress", value, true);
    internal void RemoveProcedureProgressHandler(EventHandler<ProgressiveProcedureEventArgs> value) => this.Listen("ProcedureProgress", value, false);
    internal void AddProcedureFinishedHandler(EventHandler<ProgressiveProcedureEventArgs> value) => this.Listen("ProcedureFinished", value, true);
    internal void RemoveProcedureFinishedHandler(EventHandler<ProgressiveProcedureEventArgs> value) => this.Listen("ProcedureFinished", value, false);
    internal void AddRowsChangedHandler(EventHandler<SelectionStatusEventArgs> value) => this.Listen("RowsChanged", value, true);
    internal void RemoveRowsChangedHandler(EventHandler<SelectionStatusEventArgs> value) => this.Listen("RowsChanged", value, false);
    internal void AddRowsRemovedHandler(EventHandler<SelectionStatusEventArgs> value) => this.Listen("RowsRemoved", value, true);
    internal void RemoveRowsRemovedHandler(EventHandler<SelectionStatusEventArgs> value) => this.Listen("RowsRemoved", value, false);
    internal void AddSymbolAddedHandler(EventHandler<LayerEventArgs2> value) => this.Listen("SymbolAdded", value, true);
    internal void RemoveSymbolAddedHandler(EventHandler<LayerEventArgs2> value) => this.Listen("SymbolAdded", value, false);
    internal void AddDataSourceValidatingHandler(EventHandler<DataSourceValidatingEventArgs> value) => this.Listen("DataSourceValidating", value, true);
    internal void RemoveDataSourceValidatingHandler(EventHandler<DataSourceValidatingEventArgs> value) => this.Listen("DataSourceValidating", value, false);
    internal void AddProcedureProgressedHandler(EventHandler value) => this.Listen("ProcedureProgressed", value, true);
    internal void RemoveProcedureProgressedHandler(EventHandler value) => this.Listen("ProcedureProgressed", value, false);
    internal void AddActiveTableChangedHandler(EventHandler value) => this.Listen("ActiveTableChanged", value, true);
    internal void RemoveActiveTableChangedHandler(EventHandler value) => this.Listen("ActiveTableChanged", value, false);
    internal void AddDragCompletedHandler(EventHandler value) => this.Listen("DragCompleted", value, true);
    internal void RemoveDragCompletedHandler(EventHandler value) => this.Listen("DragCompleted", value, false);
    internal void AddEditStartedHandler(EventHandler value) => this.Listen("EditStarted", value, true);
    internal void RemoveEditStartedHandler(EventHandler value) => this.Listen("EditStarted", value, false);
    internal void AddExtentChangedHandler(EventHandler value) => this.Listen("ExtentChanged", value, true);
    internal void RemoveExtentChangedHandler(EventHandler value) => this.Listen("ExtentChanged", value, false);
    internal void AddLayerAddedHandler(EventHandler value) => this.Listen("LayerAdded", value, true);
    internal void RemoveLayerAddedHandler(EventHandler value) => this.Listen("LayerAdded", value, false);
    internal void AddLayerDescriptionChangedHandler(EventHandler value) => this.Listen("LayerDescriptionChanged", value, true);
    internal void RemoveLayerDescriptionChangedHandler(EventHandler value) => this.Listen("LayerDescriptionChanged", value, false);
    internal void AddLayerGeometryChangedHandler(EventHandler value) => this.Listen("LayerGeometryChanged", value, true);
    internal void RemoveLayerGeometryChangedHandler(EventHandler value) => this.Listen("LayerGeometryChanged", value, false);
    internal void AddLayerRenamedHandler(EventHandler value) => this.Listen("LayerRenamed", value, true);
    internal void RemoveLayerRenamedHandler(EventHandler value) => this.Listen("LayerRenamed", value, false);
    internal void AddLayerRemovedHandler(EventHandler value) => this.Listen("LayerRemoved", value, true);
    internal void RemoveLayerRemovedHandler(EventHandler value) => this.Listen("LayerRemoved", value, false);
    internal void AddLoadedHandler(EventHandler value) => this.Listen("Loaded", value, true);
    internal void RemoveLoadedHandler(EventHandler value) => this.Listen("Loaded", value, false);
    internal void AddMapChangedHandler(EventHandler value) => this.Listen("MapChanged", value, true);
    internal void RemoveMapChangedHandler(EventHandler value) => this.Listen("MapChanged", value, false);
    internal void AddModeChangedHandler(EventHandler value) => this.Listen("ModeChanged", value, true);
    internal void RemoveModeChangedHandler(EventHandler value) => this.Listen("ModeChanged", value, false);
    internal void AddProjectChangedHandler(EventHandler value) => this.Listen("ProjectChanged", value, true);
    internal void RemoveProjectChangedHandler(EventHandler value) => this.Listen("ProjectChanged", value, false);
    internal void AddRefreshToggledHandler(EventHandler value) => this.Listen("RefreshToggled", value, true);
    internal void RemoveRefreshToggledHandler(EventHandler value) => this.Listen("RefreshToggled", value, false);
    internal void AddSelectionEndedHandler(EventHandler value) => this.Listen("SelectionEnded", value, true);
    internal void RemoveSelectionEndedHandler(EventHandler value) => this.Listen("SelectionEnded", value, false);
    internal void AddSelectionSyncedHandler(EventHandler value) => this.Listen("SelectionSynced", value, true);
    internal void RemoveSelectionSyncedHandler(EventHandler value) => this.Listen("SelectionSynced", value, false);
    internal void AddLayersSavedHandler(EventHandler value) => this.Listen("LayersSaved", value, true);
    internal void RemoveLayersSavedHandler(EventHandler value) => this.Listen("LayersSaved", value, false);
    internal void AddUnloadedHandler(EventHandler value) => this.Listen("Unloaded", value, true);
    internal void RemoveUnloadedHandler(EventHandler value) => this.Listen("Unloaded", value, false);
    internal void AddUpdateEndedHandler(EventHandler value) => this.Listen("UpdateEnded", value, true);
    internal void RemoveUpdateEndedHandler(EventHandler value) => this.Listen("UpdateEnded", value, false);
    internal void AddValidationCompletedHandler(EventHandler value) => this.Listen("ValidationCompleted", value, true);
    internal void RemoveValidationCompletedHandler(EventHandler value) => this.Listen("ValidationCompleted", value, false);
    internal void AddValidationStartedHandler(EventHandler value) => this.Listen("ValidationStarted", value, true);
    internal void RemoveValidationStartedHandler(EventHandler value) => this.Listen("ValidationStarted", value, false);
    internal void AddViewChangedHandler(EventHandler value) => this.Listen("ViewChanged", value, true);
    internal void RemoveViewChangedHandler(EventHandler value) => this.Listen("ViewChanged", value, false);

    #endregion

    #region Settings

    /// <summary>
    /// Must be paired with EndLoading, which resumes the map's layout.
    /// </summary>
    internal void BeginLoading()
    {
        this.map.SuspendLayout();
    }

    /// <summary>
    /// Ends a batch of settings; the first call marks the tab loaded and raises Loaded.
    /// </summary>
    internal void EndLoading()
    {
        // Layout is resumed on every call. The loaded flag and the Loaded event happen only the
        // first time.
        this.map.ResumeLayout();
        if (!this.loaded)
        {
            this.loaded = true;
            this.Raise("Loaded", EventArgs.Empty);
        }
    }

    internal bool IsLoaded()
    {
        return this.loaded;
    }

    /// <summary>
    /// Turning refresh on redraws the map, so edits that skipped a redraw while it was off become
    /// visible. RefreshToggled is raised for both values.
    /// </summary>
    internal void SetAutoRefresh(bool value)
    {
        this.autoRefresh = value;
        if (value)
        {
            this.map.Invalidate();
        }
        this.Raise("RefreshToggled", EventArgs.Empty);
    }

    /// <summary>
    /// The new smoothing mode shows only on the next paint, so the map is invalidated at once.
    /// </summary>
    internal void SetSmoothingMode(SmoothingMode value)
    {
        this.map.SmoothingMode = value;
        this.map.Invalidate();
    }

    internal void SetBackColor(Color value)
    {
        this.map.BackColor = value;
    }

    /// <summary>
    /// Each colour setter reapplies all three values to every vector layer, not just the one that
    /// changed.
    /// </summary>
    internal void SetFillColor(Color value)
    {
        this.fillColor = value;
        this.ApplyColors();
    }

    internal void SetFillEnabled(bool value)
    {
        this.fillEnabled = value;
        this.ApplyColors();
    }

    internal void SetLineColor(Color value)
    {
        this.lineColor = value;
        this.ApplyColors();
    }

    /// <summary>
    /// The tab's feature colours go to its vector layers: their line, and their fill when filling is on.
    /// </summary>
    private void ApplyColors()
    {
        // Only VectorLayer instances are styled; other layers such as tiles keep their look. The
        // fill colour is written even while fill is hidden, so enabling fill later shows the last
        // colour chosen.
        foreach (Layer layer in this.map.Layers)
        {
            VectorLayer vector = layer as VectorLayer;
            if (vector != null)
            {
                vector.Style.Line.Color = this.lineColor;
                vector.Style.Fill.Visible = this.fillEnabled;
                vector.Style.Fill.BackColor = this.fillColor;
            }
        }
        // One invalidate after the loop redraws all restyled layers together.
        this.map.Invalidate();
    }

    internal void SetSelectionMethod(MapControlSelectionMethods value)
    {
        this.map.SelectionMethod = value;
    }

    internal void SetSymbolId(Guid value)
    {
        this.symbolId = value;
    }

    /// <summary>
    /// The symbols are the panel's own dictionary, shared by every tab.
    /// </summary>
    internal void SetSymbols(Dictionary<Guid, SymbolData> value)
    {
        this.symbols = value;
    }

    /// <summary>
    /// If the id is already present, the existing symbol is kept and the new one is dropped.
    /// </summary>
    internal void AddSymbolIfMissing(SymbolData symbol)
    {
        if (!this.symbols.ContainsKey(symbol.Id))
        {
            this.symbols.Add(symbol.Id, symbol);
        }
    }

    /// <summary>
    /// Changes the current definition in place. A later AddConnectionLayers that adds a layer
    /// replaces the whole definition, so a name set before that is lost.
    /// </summary>
    internal void SetMapName(string value)
    {
        this.definition.Name = value;
    }

    internal string GetMapName()
    {
        return this.definition.Name;
    }

    /// <summary>
    /// What the tab is saved as: its name, and the data source of its layers.
    /// </summary>
    internal ConnectionDefinition GetDefinition()
    {
        return this.definition;
    }

    /// <summary>
    /// The map name doubles as the suggested file name.
    /// </summary>
    internal string GetDefaultFileName()
    {
        return this.definition.Name;
    }

    /// <summary>
    /// Set this before adding sources: AddSource passes this value to LoadLayer, and it only picks
    /// an SRID itself while this is still 0.
    /// </summary>
    internal void SetMapSrid(int value)
    {
        this.mapSrid = value;
    }

    internal int GetMapSrid()
    {
        return this.mapSrid;
    }

    internal FileAdapter GetCurrentFile()
    {
        return this.currentFile;
    }

    /// <summary>
    /// The holder is pointed at this tab's map. A layer is selected in it only when the tab already
    /// has an active one; otherwise the holder keeps its previous selection.
    /// </summary>
    internal void SetActiveLayerHolder(LayerInfoPanel holder)
    {
        this.layerHolder = holder;
        holder.CurrentMap = this.map;
        if (this.activeLayer != null)
        {
            holder.SelectedLayer = this.activeLayer;
        }
    }

    /// <summary>
    /// Stays true until this control is disposed.
    /// </summary>
    internal bool IsValid()
    {
        return !this.IsDisposed;
    }

    internal bool IsEmpty()
    {
        return this.map.Layers.Count == 0;
    }

    internal bool HasSources()
    {
        return this.sources.Count > 0;
    }

    /// <summary>
    /// Open layer data here means the same as having at least one connected source.
    /// </summary>
    internal bool IsLayerDataOpen()
    {
        return this.HasSources();
    }

    /// <summary>
    /// Layers of a tab not opened from a data source of its own live in the tab itself.
    /// </summary>
    internal bool IsEmbeddedInProject()
    {
        return string.IsNullOrEmpty(this.definition.GetConnectionString());
    }

    /// <summary>
    /// Only the per-source flags are checked. Layer added, removed or reordered is reported
    /// separately by IsLayoutModified.
    /// </summary>
    internal bool IsModified()
    {
        foreach (ConnectedLayer source in this.sources.Values)
        {
            if (source.IsModified())
            {
                return true;
            }
        }
        return false;
    }

    internal bool IsLayoutModified()
    {
        return this.layoutModified;
    }

    #endregion

    #region Sources

    /// <summary>
    /// A shallow copy holding the same ConnectedLayer objects. Callers can loop over it while
    /// RemoveTable changes the original.
    /// </summary>
    internal Dictionary<Guid, ConnectedLayer> CopySources()
    {
        return new Dictionary<Guid, ConnectedLayer>(this.sources);
    }

    /// <summary>
    /// The first match in dictionary order wins when two sources share a name. Returns null when
    /// none matches.
    /// </summary>
    internal ConnectedLayer FindSourceByName(string name)
    {
        foreach (ConnectedLayer source in this.sources.Values)
        {
            if (source.GetLayerName() == name)
            {
                return source;
            }
        }
        return null;
    }

    /// <summary>
    /// Sources are kept in dictionary order, and only those whose layer reports active are
    /// included.
    /// </summary>
    internal ReadOnlyCollection<ConnectedLayer> GetSelectedSources()
    {
        List<ConnectedLayer> list = new List<ConnectedLayer>();
        foreach (ConnectedLayer source in this.sources.Values)
        {
            if (source.IsLayerActive())
            {
                list.Add(source);
            }
        }
        return list.AsReadOnly();
    }

    /// <summary>
    /// Adds the feature class tableName of schema sourceName of the connection as a layer.
    /// </summary>
    internal bool AddConnectionSource(AppControl control, Connection connection, ConnectionReferenceTypes referenceType, Guid sourceId, string sourceName, string tableName)
    {
        // The table name is passed twice, once as the layer's name and once as the table to read.
        ConnectedLayer source = new ConnectedLayer(control, tableName, referenceType, sourceId, connection, sourceName, tableName, this.symbolId);
        return this.AddSource(control, source);
    }

    /// <summary>
    /// Adds every feature class of the connection as a layer; label and name describe the tab.
    /// </summary>
    internal bool AddConnectionLayers(Connection connection, string label, string name)
    {
        // With |= every feature class is tried even after one fails. The result is true if any
        // single class was added.
        bool added = false;
        foreach (FeatureSchema schema in connection.Schemas)
        {
            foreach (FeatureClass featureClass in schema.FeatureClasses)
            {
                added |= this.AddConnectionSource(this.appControl, connection, ConnectionReferenceTypes.FilePath, Guid.Empty, schema.Name, featureClass.Name);
            }
        }
        // A connection with no schemas, or where no class loaded, leaves the definition and name
        // unchanged and returns false.
        if (added)
        {
            this.definition = new ConnectionDefinition(name, string.Empty, label);
        }
        return added;
    }

    /// <summary>
    /// Opens the map file: its data source's feature classes become the tab's layers.
    /// </summary>
    internal bool OpenProjectFile(AppControl control, FileAdapter sourceFile)
    {
        // Set here because AddConnectionLayers passes this field on to each AddConnectionSource
        // call.
        this.appControl = control;
        // The connection is disposed when this block ends, whether or not any layer was added.
        using (Connection connection = control.CnnManager.CreateConnection(sourceFile, ConnectionMode.ReadWrite))
        {
            // On failure, currentFile and layoutModified are left as they were and no zoom
            // happens.
            if (connection == null || !this.AddConnectionLayers(connection, string.Empty, Path.GetFileNameWithoutExtension(sourceFile.Name)))
            {
                return false;
            }
        }
        // These run only after a successful load. The reset undoes the layoutModified = true that
        // AddSource set for each layer, so a freshly opened file counts as unchanged.
        this.currentFile = sourceFile;
        this.layoutModified = false;
        this.ZoomToFullExtent();
        return true;
    }

    internal void AddFeatureTableSource(AppControl control, SelectableFeatureTable table, string name)
    {
        this.AddSource(control, new ConnectedLayer(control, name, table, this.symbolId));
    }

    /// <summary>
    /// Event handlers are attached before LoadLayer so progress made during the load is already
    /// passed on.
    /// </summary>
    private bool AddSource(AppControl control, ConnectedLayer source)
    {
        this.appControl = control;
        source.AddFeatureLoadedHandler((s, e) =>
        {
            // Listeners can cancel through the progress args; the result is copied back into
            // e.Cancel so the load can stop.
            FeatureProgressEventArgs progress = new FeatureProgressEventArgs(source.GetLayerName(), e.Position, e.TotalCount);
            this.Raise("FeatureProgress", progress);
            e.Cancel = progress.IsCancelled();
        });
        source.AddFeatureUpdatedHandler((s, e) => this.Raise("FeatureUpdated", e));
        source.AddStepStartedHandler((s, e) => this.Raise("StepStarted", e));
        source.AddChangedHandler((s, e) => this.Raise("MapChanged", EventArgs.Empty));
        // A failed load returns false before anything is registered or added to the map. The
        // handlers stay attached to the discarded source.
        if (!source.LoadLayer(control, false, null, this.mapSrid, this.mapSrid))
        {
            return false;
        }
        FeatureLayer layer = source.GetLayer();
        source.GetSource().SetLayerName(layer.Name);
        // Only the first source can set the map SRID, and only if none was set. For example, with
        // mapSrid 0 and a first table whose source SRID is 4326, the map takes 4326, and later
        // sources are loaded with 4326.
        if (this.mapSrid == 0 && this.sources.Count == 0 && layer.FeatureTable.SourceSrid.Value > 0)
        {
            this.mapSrid = layer.FeatureTable.SourceSrid.Value;
        }
        // An empty map gives priority 0. Otherwise the new layer gets one more than the last
        // render layer, so a last priority of 4 gives 5 and the new layer is drawn on top.
        layer.Priority = this.map.RenderLayers.Count == 0 ? 0 : this.map.RenderLayers[this.map.RenderLayers.Count - 1].Priority + 1;
        // The layer itself is passed as sender, so listeners can tell which layer changed.
        layer.NameChanged += (s, e) => this.Raise("LayerRenamed", e, s);
        layer.DescriptionChanged += (s, e) => this.Raise("LayerDescriptionChanged", e, s);
        // Dictionary.Add throws on a duplicate layer id, and it runs before the map add, so a
        // duplicate never reaches the map.
        this.sources.Add(layer.Id, source);
        this.map.Layers.Add(layer);
        // A new vector layer takes the tab's feature colours too.
        this.ApplyColors();
        this.layoutModified = true;
        // Only the first source zooms to everything; later additions leave the user's view alone.
        if (this.sources.Count == 1)
        {
            this.map.ZoomAll();
        }
        // The newly added layer always becomes the active one.
        this.SetActiveLayer(layer);
        this.Raise("SourceAdded", new OperationEventArgs(true, source.GetSource().DescribeSource(), layer.Name, string.Empty, string.Empty));
        this.Raise("LayerAdded", EventArgs.Empty);
        this.Raise("MapChanged", EventArgs.Empty);
        return true;
    }

    /// <summary>
    /// Marks the source for saving and reports the geometry change. The redraw is skipped while
    /// auto refresh is off.
    /// </summary>
    private void OnFeaturesEdited(ConnectedLayer source)
    {
        source.SetModified(true);
        this.Raise("LayerGeometryChanged", EventArgs.Empty);
        if (this.autoRefresh)
        {
            this.map.Invalidate();
        }
    }

    /// <summary>
    /// An id with no source is ignored, and no events are raised.
    /// </summary>
    internal void RemoveTable(Guid layerId)
    {
        ConnectedLayer source;
        if (!this.sources.TryGetValue(layerId, out source))
        {
            return;
        }
        this.sources.Remove(layerId);
        this.map.Layers.Remove(source.GetLayer());
        // If the removed layer was active, the top render layer (the last in the list) takes over,
        // or null when none are left. Null clears the active layer without touching the holder's
        // selection.
        if (this.activeLayer == source.GetLayer())
        {
            ReadOnlyCollection<RenderLayer> layers = this.map.RenderLayers;
            this.SetActiveLayer(layers.Count > 0 ? layers[layers.Count - 1] : null);
        }
        this.layoutModified = true;
        // The events fire before the source is disposed, so the source's description and name are
        // still readable here and in the handlers.
        this.Raise("SourceRemoved", new OperationEventArgs(true, source.GetSource().DescribeSource(), source.GetLayerName(), string.Empty, string.Empty));
        this.Raise("TableRemoved", EventArgs.Empty);
        this.Raise("LayerRemoved", EventArgs.Empty);
        this.Raise("MapChanged", EventArgs.Empty);
        source.Dispose();
    }

    /// <summary>
    /// Writes the modified layers back to their data sources.
    /// </summary>
    internal void SaveLayers()
    {
        // LayersSaved is raised after every source has been visited, even if none was written.
        foreach (ConnectedLayer source in this.sources.Values)
        {
            this.SaveSource(source);
        }
        this.Raise("LayersSaved", EventArgs.Empty);
    }

    private void SaveSource(ConnectedLayer source)
    {
        // Only sources that are both modified and connected reach UpdateTable. Sources built from
        // an in-memory feature table without a connection are skipped.
        if (source.IsModified() && source.HasConnection() && !source.UpdateTable())
        {
            source.SetModified(false);
        }
    }

    internal void DoSaveActiveObject()
    {
        // The source is found by the active layer's name, so with two layers of the same name the
        // first one in dictionary order is saved.
        ConnectedLayer source = this.activeLayer == null ? null : this.FindSourceByName(this.activeLayer.Name);
        if (source != null)
        {
            this.SaveSource(source);
            this.Raise("LayersSaved", EventArgs.Empty);
        }
    }

    /// <summary>
    /// Writes the active layer's features to a new file chosen by the user, a shapefile by its extension.
    /// </summary>
    internal void DoSaveActiveObjectAs()
    {
        // Nothing happens unless the active layer is a FeatureLayer.
        FeatureLayer layer = this.activeLayer as FeatureLayer;
        if (layer == null)
        {
            return;
        }
        FileExportDialog dialog = FileExportDialog.Create(this.ParentForm, true, true, "*.shp|*.shp", string.Empty, layer.Name, null);
        dialog.Initialize();
        // If the dialog is cancelled, nothing is written and LayersSaved is not raised.
        if (dialog.ShowDialog() != DialogResult.OK)
        {
            return;
        }
        using (Connection connection = this.appControl.CnnManager.CreateConnection(new FileAdapter(dialog.GetFileName()), ConnectionMode.ReadWrite))
        {
            // The file name without its extension is used both as the table name and as the
            // adapter's second name argument.
            string name = Path.GetFileNameWithoutExtension(dialog.GetFileName());
            connection.CreateFeatureTableAdapter(name, name).Update(layer.FeatureTable);
        }
        this.Raise("LayersSaved", EventArgs.Empty);
    }

    /// <summary>
    /// Shows how each source of the tab is connected.
    /// </summary>
    internal void ShowTableInformation()
    {
        // Each source is asked for its settings with false, in dictionary order, and the list is
        // shown in a modal window owned by this tab.
        List<ConnectionSettings> items = new List<ConnectionSettings>();
        foreach (ConnectedLayer source in this.sources.Values)
        {
            items.Add(source.GetSource().PrepareLayerSource(false));
        }
        using (ItemListForm form = new ItemListForm(items.AsReadOnly()))
        {
            form.ShowDialog(this);
        }
    }

    #endregion

    #region Layers

    internal int GetRenderLayerCount()
    {
        return this.map.RenderLayers.Count;
    }

    /// <summary>The render layer at the index, from the front: 0 is the top layer (drawn last); null outside the range.</summary>
    internal RenderLayer GetRenderLayer(int index)
    {
        ReadOnlyCollection<RenderLayer> layers = this.map.RenderLayers;
        // RenderLayers runs bottom to top, so the index is mirrored. With 3 layers, index 0 gives
        // layers[2] (the top), index 2 gives layers[0], and index 3 or -1 gives null.
        return index >= 0 && index < layers.Count ? layers[layers.Count - 1 - index] : null;
    }

    internal int IndexOfRenderLayer(RenderLayer layer)
    {
        int index = this.map.RenderLayers.IndexOf(layer);
        // The inverse of GetRenderLayer: the item at list position 2 of 3 gives 0. A layer not in
        // the list gives -1.
        return index < 0 ? -1 : this.map.RenderLayers.Count - 1 - index;
    }

    /// <summary>
    /// The vector layers, drawn order (lowest priority first).
    /// </summary>
    internal ReadOnlyCollection<FeatureLayer> GetFeatureLayersByPriority()
    {
        List<FeatureLayer> list = new List<FeatureLayer>();
        foreach (RenderLayer layer in this.map.RenderLayers)
        {
            // Kept in RenderLayers order, so the first item is drawn first and lies at the bottom.
            if (layer is VectorLayer)
            {
                list.Add((FeatureLayer)layer);
            }
        }
        return list.AsReadOnly();
    }

    internal ReadOnlyCollection<FeatureLayer> GetFeatureLayersByName()
    {
        List<FeatureLayer> list = new List<FeatureLayer>(this.GetFeatureLayersByPriority());
        // Sorted by name with current-culture comparison; the drawing order is not changed.
        list.Sort((a, b) => string.Compare(a.Name, b.Name, StringComparison.CurrentCulture));
        return list.AsReadOnly();
    }

    /// <summary>
    /// Every map layer is included, not just feature layers, so tile layer names also block names
    /// in MakeUniqueName.
    /// </summary>
    internal List<string> GetLayerNames()
    {
        List<string> names = new List<string>();
        foreach (Layer layer in this.map.Layers)
        {
            names.Add(layer.Name);
        }
        return names;
    }

    /// <summary>
    /// The name itself when no layer has it, else the name followed by the first free number from 2.
    /// </summary>
    internal string MakeUniqueName(string name)
    {
        // Case-sensitive check. For example, with "Roads" and "Roads2" taken, "Roads" tries
        // Roads2, finds it taken, and returns Roads3.
        List<string> names = this.GetLayerNames();
        string unique = name;
        for (int i = 2; names.Contains(unique); i++)
        {
            unique = name + i.ToString(System.Globalization.CultureInfo.CurrentCulture);
        }
        return unique;
    }

    internal List<KeyValuePair<string, FieldList>> GetLayerFieldLists()
    {
        return FeatureLayer.LayerNamesAndFields(this.GetFeatureLayersByName());
    }

    internal RenderLayer GetActiveLayer()
    {
        return this.activeLayer;
    }

    /// <summary>
    /// The holder is updated only while it shows this tab's map and the layer isn't null.
    /// ActiveTableChanged is raised in every case.
    /// </summary>
    internal void SetActiveLayer(RenderLayer layer)
    {
        this.activeLayer = layer;
        if (this.layerHolder != null && layer != null && this.layerHolder.CurrentMap == this.map)
        {
            this.layerHolder.SelectedLayer = layer;
        }
        this.Raise("ActiveTableChanged", EventArgs.Empty);
    }

    /// <summary>
    /// Each feature layer's table is scanned from the bottom layer up. A feature in no layer gives
    /// null.
    /// </summary>
    internal FeatureLayer FindLayerForFeature(Feature feature)
    {
        foreach (FeatureLayer layer in this.GetFeatureLayersByPriority())
        {
            if (layer.FeatureTable.IndexOf(feature) >= 0)
            {
                return layer;
            }
        }
        return null;
    }

    /// <summary>
    /// The features a few pixels around a screen point, top layer first (the depth is every layer).
    /// </summary>
    internal ReadOnlyCollection<Feature> GetFeaturesAt(System.Drawing.Point screenPoint, HitDepth depth, bool selectableOnly)
    {
        // The screen point is made relative to the map. The corners are 3 pixels off in each
        // direction; since pixel y grows downward, +3 in y is the lower edge, so the box is 6
        // pixels wide around the point.
        System.Drawing.Point p = this.map.PointToClient(screenPoint);
        double x1, y1, x2, y2;
        this.map.ToMap(new System.Drawing.Point(p.X - 3, p.Y + 3), out x1, out y1);
        this.map.ToMap(new System.Drawing.Point(p.X + 3, p.Y - 3), out x2, out y2);
        return this.map.FindFeatures(new BoundingBox(x1, y1, x2, y2), selectableOnly).AsReadOnly();
    }

    /// <summary>
    /// True when there is no active layer or when it is not a vector layer.
    /// </summary>
    internal bool CheckDataGridTable()
    {
        return !(this.activeLayer is VectorLayer);
    }

    /// <summary>
    /// A grid is offered only for a feature layer whose table has at least one row.
    /// </summary>
    internal bool CheckDataGridByLayer()
    {
        FeatureLayer layer = this.activeLayer as FeatureLayer;
        return layer != null && layer.FeatureTable != null && layer.FeatureTable.Count > 0;
    }

    /// <summary>
    /// Shows the layer's table in the grid, editable for a layer kept in memory or in a file; a
    /// value written in the grid marks the layer modified, and so do rows deleted in it.
    /// </summary>
    internal void ShowLayerTable(LayerDataGrid grid, FeatureLayer layer)
    {
        // Unsubscribing before subscribing means that showing tables in the same grid again never
        // attaches the handlers twice.
        grid.CellValuePushed -= this.OnGridValuePushed;
        grid.CellValuePushed += this.OnGridValuePushed;
        grid.UserDeletedRow -= this.OnGridRowDeleted;
        grid.UserDeletedRow += this.OnGridRowDeleted;
        // The grid opens with the map's current selection for this layer already applied.
        grid.SetActiveTable(layer.Id, layer.Name, layer.FeatureTable, this.GetSelectionForLayer(layer.Id), TableDesignMode.Edit);
        // Stored so later map selection changes can be mirrored into this grid by
        // ShowSelectionInGrid.
        this.grid = grid;
    }

    /// <summary>
    /// The grid showing a table of this map shows the map's selection of it, unless it is already
    /// the grid's (made there by the user).
    /// </summary>
    private void ShowSelectionInGrid()
    {
        // The grid may be showing a table from another tab. TableId must be one of this tab's
        // sources before anything is pushed.
        if (this.grid != null && this.sources.ContainsKey(this.grid.TableId))
        {
            ReadOnlyCollection<Feature> selection = this.GetSelectionForLayer(this.grid.TableId);
            // The comparison is a set test, so order does not count. The grid is rewritten only
            // when the features actually differ.
            if (!new HashSet<Feature>(selection).SetEquals(this.grid.SelectedFeatures))
            {
                this.grid.SetSelectedFeatures(selection);
            }
        }
    }

    private void OnGridValuePushed(object sender, DataGridViewCellValueEventArgs e)
    {
        ConnectedLayer source;
        // The edited row's table is found through the grid's TableId. Edits to a table that is not
        // this tab's source are ignored.
        if (this.sources.TryGetValue(((LayerDataGrid)sender).TableId, out source))
        {
            source.SetModified(true);
        }
    }

    /// <summary>
    /// The feature of a row deleted in the grid has left its layer: the layer is modified and
    /// redrawn, and the selection keeps only features still in a layer.
    /// </summary>
    private void OnGridRowDeleted(object sender, DataGridViewRowEventArgs e)
    {
        ConnectedLayer source;
        if (this.sources.TryGetValue(((LayerDataGrid)sender).TableId, out source))
        {
            this.OnFeaturesEdited(source);
            // Selected features that no longer belong to any layer are dropped, and the rest are
            // selected again as a new selection, which raises SelectionEnded.
            this.SelectFeaturesMode(new List<Feature>(this.GetSelectedFeatures()).FindAll(f => this.FindLayerForFeature(f) != null).AsReadOnly(), SelectModes.New);
        }
    }

    #endregion

    #region Selection

    internal ReadOnlyCollection<Feature> GetSelectedFeatures()
    {
        return this.map.SelectedFeatures;
    }

    internal ReadOnlyCollection<Feature> GetSelectionForLayer(Guid layerId)
    {
        return this.map.GetSelectionForLayer(layerId);
    }

    /// <summary>
    /// The feature layers holding selected features, bottom first.
    /// </summary>
    internal ReadOnlyCollection<FeatureLayer> GetSelectedLayers()
    {
        List<FeatureLayer> list = new List<FeatureLayer>();
        foreach (FeatureLayer layer in this.GetFeatureLayersByPriority())
        {
            if (this.GetSelectionForLayer(layer.Id).Count > 0)
            {
                list.Add(layer);
            }
        }
        return list.AsReadOnly();
    }

    internal void SelectFeatures(ReadOnlyCollection<Feature> features)
    {
        this.SelectFeaturesMode(features, SelectModes.New);
    }

    internal void SelectFeaturesMode(ReadOnlyCollection<Feature> features, SelectModes mode)
    {
        // Null becomes an empty list, so a null selection with SelectModes.New clears it.
        // SelectionEnded is raised for every mode.
        this.map.SelectFeatures(features ?? new List<Feature>().AsReadOnly(), mode);
        this.Raise("SelectionEnded", EventArgs.Empty);
    }

    internal void ClearSelection()
    {
        this.map.ClearSelection();
        this.Raise("SelectionEnded", EventArgs.Empty);
    }

    internal void InvertSelection()
    {
        this.map.InvertSelection();
        this.Raise("SelectionEnded", EventArgs.Empty);
    }

    /// <summary>
    /// A new table holding copies of the selected features.
    /// </summary>
    internal FeatureTable CreateSelectedTable()
    {
        // Each selected feature is added in Copy mode. The new table has no link to the layers.
        FeatureTable table = new FeatureTable();
        foreach (Feature feature in this.GetSelectedFeatures())
        {
            table.Add(feature, FieldProccessingMode.Copy);
        }
        return table;
    }

    /// <summary>
    /// Copies of the selected features, their geometries taken from their layer's SRID to the given one.
    /// </summary>
    internal FeatureTable CreateSridTable(int srid)
    {
        FeatureTable table = new FeatureTable();
        CoordinateReferenceSystem target = CoordinateReferenceSystemCollection.GetCrs(srid);
        foreach (Feature feature in this.GetSelectedFeatures())
        {
            Feature copy = feature.Clone();
            FeatureLayer layer = this.FindLayerForFeature(feature);
            // The geometry is reprojected only when both systems are known, their codes differ and
            // the copy has a geometry. For example, a feature from a layer in the target SRID, or
            // from no layer, is copied unchanged. Copies are added in Merge mode.
            CoordinateReferenceSystem source = layer == null ? null : CoordinateReferenceSystemCollection.GetCrs(layer.FeatureTable.SourceSrid.Value);
            if (source != null && target != null && source.Code != target.Code && copy.Geometry != null)
            {
                copy.Geometry = new CoordinateTransformation(source, target).ApplyTransformationGeometry(copy.Geometry, source, target);
            }
            table.Add(copy, FieldProccessingMode.Merge);
        }
        return table;
    }

    internal void DeleteSelectedFeatures()
    {
        // The selection is copied first because removing features changes the layers while the
        // loop runs. Each removal marks its source modified and may redraw.
        foreach (Feature feature in new List<Feature>(this.GetSelectedFeatures()))
        {
            FeatureLayer layer = this.FindLayerForFeature(feature);
            if (layer != null)
            {
                layer.FeatureTable.Remove(feature);
                this.OnFeaturesEdited(this.sources[layer.Id]);
            }
        }
        // The whole selection is cleared afterwards, including features that belonged to no layer.
        this.ClearSelection();
    }

    /// <summary>
    /// Takes the first selected feature out of the selection, so the next one comes first.
    /// </summary>
    internal void DoRemoveNextSelectedFeature()
    {
        // For example, a selection of A, B, C becomes B, C. An empty selection is left untouched,
        // and no event fires.
        List<Feature> selected = new List<Feature>(this.GetSelectedFeatures());
        if (selected.Count > 0)
        {
            selected.RemoveAt(0);
            this.SelectFeaturesMode(selected.AsReadOnly(), SelectModes.New);
        }
    }

    /// <summary>
    /// Moves the first selected feature to the end of the selection, so the next one comes first.
    /// </summary>
    internal void DoRotateNextSelectedFeature()
    {
        // For example, A, B, C becomes A, B, C, A after the add and B, C, A after the removal.
        // With a single feature nothing changes.
        List<Feature> selected = new List<Feature>(this.GetSelectedFeatures());
        if (selected.Count > 1)
        {
            selected.Add(selected[0]);
            selected.RemoveAt(0);
            this.SelectFeaturesMode(selected.AsReadOnly(), SelectModes.New);
        }
    }

    #endregion

    #region View

    internal void SetMode(MapControlModes mode)
    {
        this.map.Mode = mode;
    }

    /// <summary>
    /// The joined extent of the layers' data, or null with no data.
    /// </summary>
    internal BoundingBox GetMapExtent()
    {
        BoundingBox extent = null;
        foreach (RenderLayer layer in this.map.RenderLayers)
        {
            // Tile layers are left out. An extent with no other layers, or whose layers give no
            // box, is null.
            BoundingBox box = layer is TilesLayer ? null : layer.GetRenderBoundingBox(layer.BBox);
            if (box != null)
            {
                // The first box is cloned, so the running extent that Join extends is never a
                // layer's own box object.
                extent = extent == null ? box.Clone() : extent.Join(box);
            }
        }
        return extent;
    }

    private BoundingBox GetSelectionExtent()
    {
        BoundingBox extent = null;
        foreach (Feature feature in this.GetSelectedFeatures())
        {
            FeatureLayer layer = this.FindLayerForFeature(feature);
            if (feature.Geometry != null && layer != null)
            {
                BoundingBox box = layer.GetRenderBoundingBox(feature.Geometry.BoundingBox.Clone());
                // The feature's box is cloned before it is handed to the layer, so the geometry's
                // own box is not passed in. Features without geometry or outside any layer are
                // skipped.
                extent = extent == null ? box : extent.Join(box);
            }
        }
        return extent;
    }

    internal void ZoomToFullExtent()
    {
        this.map.ZoomAll();
        this.Raise("ViewChanged", EventArgs.Empty);
    }

    internal void ZoomToLayer(RenderLayer layer)
    {
        this.map.ZoomToLayer(layer);
        this.Raise("ViewChanged", EventArgs.Empty);
    }

    internal void ZoomToSelection()
    {
        BoundingBox box = this.GetSelectionExtent();
        if (box != null)
        {
            this.ZoomToBoxSafe(box, true);
        }
    }

    internal void CenterOnSelection(bool refresh)
    {
        BoundingBox box = this.GetSelectionExtent();
        if (box != null)
        {
            this.CenterView(box);
        }
    }

    internal void CenterView(BoundingBox box)
    {
        // The centre is the midpoint of the box. For example, x 10 to 30 and y 0 to 8 give the
        // centre (20, 4). The scale does not change.
        this.map.Center = new Zalnonor.DotNetMap.Geometries.Point((box.XMin + box.XMax) / 2, (box.YMin + box.YMax) / 2);
        this.Raise("ViewChanged", EventArgs.Empty);
    }

    /// <summary>
    /// Shows the box; a box without width or height (a point) is only centred on, keeping the scale.
    /// </summary>
    internal void ZoomToBoxSafe(BoundingBox box, bool refresh)
    {
        // For example, a box with XMin = XMax = 5 has width 0 and is centred on at x 5; a box
        // inverted on either axis takes the same path.
        if (box.XMax - box.XMin <= 0 || box.YMax - box.YMin <= 0)
        {
            this.CenterView(box);
            return;
        }
        this.map.ZoomToExtent(box);
        this.Raise("ViewChanged", EventArgs.Empty);
    }

    /// <summary>
    /// Puts a picture of the map on the clipboard.
    /// </summary>
    internal void CopyMapToClipboard(bool firstOption, bool secondOption)
    {
        // Mono's clipboard keeps the image and reads it only when asked, so it is not disposed here.
        Bitmap bitmap = new Bitmap(Math.Max(1, this.map.Width), Math.Max(1, this.map.Height));
        // The bitmap is at least 1 by 1, so a map with zero size still produces an image.
        this.map.DrawToBitmap(bitmap, new Rectangle(0, 0, bitmap.Width, bitmap.Height));
        Clipboard.SetImage(bitmap);
    }

    #endregion

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // Unloaded is raised while the sources still exist, so handlers can read them. Then
            // each source is disposed and the dictionary emptied before the base class disposes
            // the child controls.
            this.Raise("Unloaded", EventArgs.Empty);
            foreach (ConnectedLayer source in this.sources.Values)
            {
                source.Dispose();
            }
            this.sources.Clear();
        }
        base.Dispose(disposing);
    }
}
