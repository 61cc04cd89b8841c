/*
 * Hosts the map tabs and the shared feature grid in a DotNetBar dock layout, and keeps display
 * settings in step across every tab. Each map tab is a MapWorkspaceControl inside a
 * PanelDockContainer whose DockContainerItem sits on dockBar; MapTabs rebuilds the list of views
 * from those dock items on every read. Settings such as fill, line colour, smoothing, symbol id
 * and selection methods are held in fields, copied into each new view by CreateMapView and pushed
 * to all open views by their setters. The constructor checks the licence, sizes the grid and wires
 * its export, path and selection events back into this panel. New tabs are built by CreateMapView,
 * then attached and selected through AddDockTab.
 */
using DevComponents.DotNetBar;
using Zalnonor.Common;
using Zalnonor.Common.Procedures;
using Zalnonor.Common.UI.Controls;
using Zalnonor.DotNetMap.Data.Features;
using Zalnonor.DotNetMap.Data.Providers;
using Zalnonor.DotNetMap.Geometries;
using Zalnonor.DotNetMap.Map.Layers;
using Zalnonor.DotNetMap.UI.DataSources;
using Zalnonor.DotNetMap.UI.Forms;
using Zalnonor.SpatialManager.Common;
using Zalnonor.SpatialManager.Common.Information;
using Zalnonor.SpatialManager.Common.UI.Controls;
using Zalnonor.SpatialManager.WinApp.Base;
using Zalnonor.SpatialManager.WinApp.Properties;
using Zalnonor.SpatialManager.WinApp.Workspaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

/// <summary>
/// Map view.
/// </summary>
public sealed partial class FeatureGridPanel : UserControl, IObjectInformation
{
    /// <summary>
    /// AppControl.
    /// </summary>
    private AppControl appControl;
    /// <summary>
    /// Active map view.
    /// </summary>
    private MapWorkspaceControl Workspace;
    /// <summary>
    /// Starts true and is returned as-is by IsDataGridShown, so a new panel reports the grid shown
    /// before any tab exists.
    /// </summary>
    private bool isDataGridShown = true;
    /// <summary>
    /// Backs LastMapFolder. Its setter raises OnDataChanged only when the stored string actually
    /// changes.
    /// </summary>
    private string lastMapFolder;
    private int selectedTabIndex;
    /// <summary>
    /// Gets and sets the state of grid to map selection behaviour.
    /// </summary>
    private static GridToMapSelectionBehaviourEnum gridToMapBehaviour;
    /// <summary>
    /// Backs LayoutFile. It is stored and returned as given, with no check that the file exists.
    /// </summary>
    private FileInfo layoutFile;
    /// <summary>
    /// Current key value of the workspace.
    /// </summary>
    private Guid featureSymbolId = new Guid("{FAFA84FE-D28B-11CF-BC9C-00AA00A104E9}");
    private bool layoutRestored;
    /// <summary>
    /// Current value of the map counter.
    /// </summary>
    private int tabCounter;
    /// <summary>
    /// Exposed through SymbolIds as a read-only wrapper over this same list, so callers see later
    /// changes but cannot add or remove entries through it.
    /// </summary>
    private List<Guid> symbolIds = new List<Guid>();
    /// <summary>
    /// Layer selection type.
    /// </summary>
    private SelectionLayerScopeEnum selectionScope;
    /// <summary>
    /// Gets or sets the background color of the map controls.
    /// </summary>
    private Color mapBackColor = Color.White;
    /// <summary>
    /// The three feature drawing settings below are copied into each new view by CreateMapView and
    /// pushed to every open view by their property setters.
    /// </summary>
    private Color featureFillColor = Color.White;
    private Color featureLineColor = Color.White;
    private bool featureFillEnabled;
    /// <summary>
    /// Passed to each new view through SetSymbols in CreateMapView, and returned as-is by
    /// SymbolsById, so callers share this one dictionary instance.
    /// </summary>
    private Dictionary<Guid, SymbolData> symbolsById;
    /// <summary>
    /// Gets or sets the selection methods that this map can handle (rectangle, distance, polygon select etc.).
    /// </summary>
    private MapControlSelectionMethods selectionMethods;
    /// <summary>
    /// Defaults to anti-aliased drawing, so a view created before RenderSmoothing is set still
    /// draws smoothed geometries.
    /// </summary>
    private SmoothingMode renderSmoothing = SmoothingMode.AntiAlias;
    private EventHandler showMyInfoHandler;
    private EventHandler updateMyInfoHandler;
    private EventHandler dataChangedHandler;
    private EventHandler statusChangedHandler;
    private EventHandler<FeatureProcessedEventArgs> featureProcessedHandler;
    private EventHandler<FileDropEventArgs> filesDroppedHandler;
    private EventHandler<OperationEventArgs> sourceAddedHandler;
    private EventHandler<OperationEventArgs> sourceRemovedHandler;
    private EventHandler tableRemovedHandler;
    private EventHandler itemChangedHandler;
    private EventHandler<ItemPairEventArgs> workspaceChanged;
    private EventHandler layersSavedHandler;
    private EventHandler updateEndedHandler;
    private EventHandler mapViewChangedHandler;
    private EventHandler<FeatureProgressEventArgs> featureProgressHandler;
    private EventHandler<FeatureProcessedEventArgs> featureUpdatedHandler;
    private EventHandler extentChangedHandler;
    private EventHandler modeChangedHandler;
    private EventHandler layerGeometryChangedHandler;
    private EventHandler layerAddedHandler;
    private EventHandler activeTableChanged;
    private EventHandler itemSorted;
    private EventHandler sortCompleted;
    private EventHandler selectionEndedHandler;
    private EventHandler editStartedHandler;
    private EventHandler dataSourceValidating;
    private EventHandler loaded;
    private EventHandler unloadedHandler;
    private EventHandler mapChanged;
    private EventHandler<ContextCancelEventArgs> saveRequestedHandler;
    private EventHandler<ContextCancelEventArgs> saveAsRequestedHandler;
    private EventHandler saveAllRequestedHandler;
    private EventHandler projectChanged;
    private EventHandler openRequested;
    private EventHandler<DataGridViewMultipleCellUpdateRequiredEventArgs> cellUpdateRequested;
    private EventHandler<ExtentEventArgs> navigationRequestedHandler;
    private EventHandler spatialQueryRequested;
    private EventHandler dataGridRequestedHandler;
    private EventHandler selectionChanged;
    private EventHandler<ProgressiveProcedureEventArgs> procedureFinishedHandler;
    private EventHandler<ProgressiveProcedureEventArgs> procedureProgressHandler;
    private EventHandler<ProgressiveProcedureEventArgs> procedureStartedHandler;
    private EventHandler<SelectionStatusEventArgs> rowsChangedHandler;
    private EventHandler<SelectionStatusEventArgs> rowsRemovedHandler;
    private EventHandler<StepStartedEventArgs> stepStarted;
    private EventHandler<LayerEventArgs2> symbolAdded;
    private EventHandler<DataSourceValidatingEventArgs> dataSourceValidatingHandler;
    private EventHandler viewRefreshedHandler;
    private EventHandler<ContextCancelEventArgs> tabOpenedHandler;
    private EventHandler<ContextCancelEventArgs> tabClosedHandler;
    private EventHandler<ContextCancelEventArgs> tabClosingHandler;
    private EventHandler refreshToggled;
    private EventHandler layerDescriptionChanged;
    private EventHandler selectionSyncedHandler;
    private EventHandler dragCompleted;
    private IContainer components;
    private DotNetBarManager barManager;
    private DockSite bottomDockSite;
    private PanelDockContainer leftDockPanel;
    private DockContainerItem dataGridDock;
    private DockSite leftDockSite;
    private DockSite rightDockSite;
    private DockSite topDockSite;
    private DockSite toolbarLeftDockSite;
    private DockSite toolbarRightDockSite;
    private DockSite toolbarTopDockSite;
    private DockSite toolbarBottomDockSite;
    private DockSite dockSiteCenter;
    /// <summary>
    /// Holds one DockContainerItem per map tab. MapTabs, SelectedMapTab and the tab creation
    /// methods all read or change its Items and its selected tab.
    /// </summary>
    private Bar dockBar;
    private PanelDockContainer rightDockPanel;
    private DockContainerItem rightDockItem;
    private ToolStripMenuItem exportMenuItem;
    private ToolStripMenuItem zoomMenuItem;
    /// <summary>
    /// One menu instance is assigned to every view created by CreateMapView, so all map tabs share
    /// the same context menu.
    /// </summary>
    private ContextMenuStrip mapContextMenu;
    private ToolStripMenuItem LayerToolsMenu;
    private ToolStripMenuItem SelectionToolsMenu;
    /// <summary>
    /// Layer context menu.
    /// </summary>
    internal Bar dataGridBar;
    private ToolStripSeparator tabContextSeparator1;
    private ToolStripMenuItem identifyModeMenuItem;
    private ToolStripMenuItem zoomInModeMenuItem;
    private ToolStripMenuItem tableInformationMenuItem;
    private ToolStripMenuItem pointerModeMenuItem;
    private ToolStripSeparator MenuSeparator;
    private ToolStripMenuItem zoomOutModeMenuItem;
    private ToolStripMenuItem panModeMenuItem;
    private ToolStripMenuItem showDataGridMenuItem;
    private ToolStripSeparator tabContextSeparator3;
    private ToolStripMenuItem SelectionMenu;
    private ToolStripMenuItem SelectionLayersMenu;
    private ToolStripMenuItem SetCurrentLayerMenu;
    private ToolStripMenuItem selectAllMenuItem;
    private ToolStripMenuItem saveMapMenuItem;
    private ToolStripSeparator tabContextSeparator4;
    private ToolStripMenuItem invertSelectionMenuItem;
    private ToolStripMenuItem createLayerMenuItem;
    private ToolStripMenuItem zoomToFullExtentMenuItem;
    private ToolStripMenuItem LayerListMenu;
    private ToolStripMenuItem hideLabelsMenuItem;
    private ToolStripMenuItem TurnOffLayerMenu;
    private ToolStripMenuItem IsolateLayerMenu;
    private ToolStripMenuItem lockLayersMenuItem;
    private ToolStripMenuItem unlockLayersMenuItem;
    private ToolStripMenuItem refreshMapMenuItem;
    private ToolStripMenuItem TableListMenu;
    private ToolStripMenuItem exportMapMenuItem;
    private ToolStripMenuItem mapSettingsMenuItem;
    private ContextMenuStrip tabStripMenu;
    private ToolStripMenuItem saveMenuItem;
    private ToolStripMenuItem saveAsMenuItem;
    private ToolStripSeparator gridContextSeparator1;
    private ToolStripMenuItem closeMenuItem;
    private ToolStripMenuItem closeAllMenuItem;
    private ToolStripMenuItem closeOthersMenuItem;
    private ToolStripSeparator gridContextSeparator2;
    private ToolStripMenuItem openFolderMenuItem;
    private ToolStripMenuItem openMenuItem;
    private ToolStripMenuItem saveAllMenuItem;
    private ToolStripMenuItem copyPathMenuItem;
    /// <summary>
    /// Layer dataGrid
    /// </summary>
    private DataGridWithNavigation dataGrid;

    /// <summary>
    /// Initializes a new instance of the FeatureGridPanel class.
    /// </summary>
    public FeatureGridPanel()
    {
        // Designer-created controls such as dataGrid, dockBar and bottomDockSite must exist before
        // the lines below touch them.
        InitializeComponent();

        // The licence check comes before any event wiring, so an unlicensed run throws from the
        // constructor and never attaches handlers to the grid.
        if (!LicenseGuard.IsLicensed())
        {
            throw LicenseGuard.CreateLicenseException();
        }

        this.dataGridBar.HideFloatingInactive = false;
        this.dockBar.CanTearOffTabs = false;

        // The grid is pinned to the top-left of its host and sized from the bottom dock site: with
        // a dock site 800 by 300 pixels, the grid gets 796 by 248.
        this.LayerGrid.Location = new System.Drawing.Point(0, 0);
        this.LayerGrid.Width = this.bottomDockSite.Width - 4;
        this.LayerGrid.Height = this.bottomDockSite.Height - 52;

        // Assigned through the FeatureDataGrid type rather than an instance, so the confirmation
        // text applies to that type as a whole and not only to this panel's grid.
        Zalnonor.DotNetMap.UI.Forms.FeatureDataGrid.CustomTextForConfirmDeleteSelected = Resources.strConfirmDeleteSelectedInTable;

        // The grid's export start, export end, per-feature export and folder path events are
        // routed into this panel's own handlers, so export progress and the remembered folder pass
        // through the panel.
        this.dataGrid.DisableFooter();
        this.dataGrid.BeginExportingData += this.OnDataChanged;
        this.dataGrid.ExportDataFileRequested += this.HandleExportRequest;
        this.dataGrid.EndExportingData += this.OnStatusChanged;
        this.dataGrid.FeatureDataExported += this.OnFeatureProcessed;
        this.dataGrid.DirectoryPathRequested += this.LoadDirectoryPath;
        this.dataGrid.DirectoryPathUpdated += this.StoreDirectoryPath;
        this.dataGrid.ViewChangeRequested += this.HandleViewChange;
        this.dataGrid.FieldsCalculatorRequested += this.HandleFieldsCalculatorRequested;
        this.dataGrid.TableDisconnectRequested += this.DisconnectTable;
        this.dataGrid.GridStatusBarStateRefreshing += this.UpdateStatusBar;
        // Each selection change in the grid is sent to SelectFeatures with SelectModes.New, using
        // the grid's SelectedFeatures as the new selection.
        this.LayerGrid.SelectionChanged += (s, e) => this.SelectFeatures(this.LayerGrid.SelectedFeatures, SelectModes.New);
        // Runs last, after the grid events are wired.
        this.InitializeSymbols();
    }
    /// <summary>
    /// Toggle auto scroll.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool AutoScrollLayers
    {
        get
        {
            // Both the navigation wrapper and its inner grid are checked, so reading this before
            // the grid exists gives false instead of throwing.
            if (this.dataGrid != null &&
                this.dataGrid.DataGrid != null)
            {
                return this.dataGrid.DataGrid.AutoScrollLayerDataGrid;
            }

            return false;
        }

        set
        {
            // When the grid is missing, the assignment is silently dropped and the value is not
            // kept anywhere.
            if (this.dataGrid != null &&
                this.dataGrid.DataGrid != null)
            {
                this.dataGrid.DataGrid.AutoScrollLayerDataGrid = value;
            }
        }
    }

    /// <summary>
    /// Static and write-only through SelectionToolsVisible, so setting it on one instance affects all.
    /// </summary>
    private static bool ShowSelectionTools = true;
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    internal static bool SelectionToolsVisible
    {
        set
        {
            // The backing field is static, so this write is seen by every FeatureGridPanel, and
            // there is no getter to read the value back.
            ShowSelectionTools = value;
        }
    }
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    internal bool HasTabWithSources
    {
        get
        {
            // Stops at the first tab that reports sources. With no tabs open the loop body never
            // runs and the result is false.
            foreach (MapWorkspaceControl workspace in this.MapTabs)
            {
                if (workspace.HasSources())
                {
                    return true;
                }
            }

            return false;
        }
    }
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    internal bool HasModifiedTab
    {
        get
        {
            // True as soon as any one open tab reports modifications. An empty tab list gives
            // false.
            foreach (MapWorkspaceControl workspace in this.MapTabs)
            {
                if (workspace.IsModified())
                {
                    return true;
                }
            }

            return false;
        }
    }
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    internal bool HasTabWithLayerData
    {
        get
        {
            // Same short-circuit scan as HasTabWithSources, checking whether a tab has layer data
            // open.
            foreach (MapWorkspaceControl workspace in this.MapTabs)
            {
                if (workspace.IsLayerDataOpen())
                {
                    return true;
                }
            }

            return false;
        }
    }
    /// <summary>
    /// Gets app control.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    internal AppControl HostAppControl
    {
        get
        {
            // Plain field access: setting this does not notify the open tabs or change any other
            // state.
            return this.appControl;
        }

        set
        {
            this.appControl = value;
        }
    }
    /// <summary>
    /// Gets the map views of the open tabs.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    internal ReadOnlyCollection<MapWorkspaceControl> MapTabs
    {
        get
        {
            MapWorkspaceControl workspace = null;

            List<MapWorkspaceControl> workspaces = new List<MapWorkspaceControl>();

            // Rebuilt from dockBar.Items on every read, in dock bar order. Callers that read it
            // inside a loop build a new list on each read.
            foreach (DockContainerItem dockItem in this.dockBar.Items)
            {
                // Dock items that do not yield a workspace are skipped, so the count can be lower
                // than the number of dock items.
                workspace = GetWorkspaceFromDock(dockItem);

                if (workspace != null)
                {
                    workspaces.Add(workspace);
                }
            }

            // The read-only wrapper is over a fresh list, so it is a snapshot and does not follow
            // later tab changes.
            return workspaces.AsReadOnly();
        }
    }
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    internal bool IsDataGridShown
    {
        get
        {
            return this.isDataGridShown;
        }
    }
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    internal string LastMapFolder
    {
        get
        {
            return this.lastMapFolder;
        }

        set
        {
            // Strings are compared by value, so assigning an equal path raises no data change
            // notification.
            if (value != this.lastMapFolder)
            {
                this.lastMapFolder = value;
                this.OnDataChanged(this, EventArgs.Empty);
            }
        }
    }
    /// <summary>
    /// Gets and sets the active map view.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    internal MapWorkspaceControl SelectedMapTab
    {
        get
        {
            // Returns the cached Workspace field. The setter below writes that field only when
            // given null.
            return this.Workspace;
        }

        set
        {
            // After clearing the field for null, execution still continues to the dock bar update
            // below.
            if (value == null)
            {
                this.Workspace = null;
            }

            // The dock tab index is the view's position in MapTabs plus one: the third view (index
            // 2) gives 3, and null or an unknown view (IndexOf gives -1) gives 0.
            int _selectedTabIndex = this.MapTabs.IndexOf(value) + 1;

            // Assigning only when the index differs avoids re-selecting the tab that is already
            // selected.
            if (_selectedTabIndex != this.dockBar.SelectedDockTab)
            {
                this.dockBar.SelectedDockTab = _selectedTabIndex;
            }
        }
    }

    /// <summary>
    /// Gets or sets the key value of the workspace.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    internal Guid FeatureSymbolId
    {
        get
        {
            return this.featureSymbolId;
        }

        set
        {
            // The new id is stored first so that each view receives the same value. Tabs created
            // later get it through CreateMapView.
            this.featureSymbolId = value;

            foreach (MapWorkspaceControl workspace in this.MapTabs)
            {
                workspace.SetSymbolId(this.featureSymbolId);
            }
        }
    }
    /// <summary>
    /// Gets and sets the state of grid to map selection behaviour.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    internal GridToMapSelectionBehaviourEnum GridToMapBehaviour
    {
        get
        {
            // The backing field is static, so every FeatureGridPanel shares one behaviour setting.
            return gridToMapBehaviour;
        }

        set
        {
            // Assigning the current value does nothing. A real change is applied to the active tab
            // at once, before the value is stored.
            if (value != gridToMapBehaviour)
            {
                if (this.SelectedMapTab != null)
                {
                    // Center re-centres the active view on its selection and Zoom zooms to it. Any
                    // other value is only stored and does not move the map.
                    if (value == GridToMapSelectionBehaviourEnum.Center)
                    {
                        this.SelectedMapTab.CenterOnSelection(true);
                    }
                    else if (value == GridToMapSelectionBehaviourEnum.Zoom)
                    {
                        this.SelectedMapTab.ZoomToSelection();
                    }
                }

                gridToMapBehaviour = value;
            }
        }
    }
    /// <summary>
    /// Gets the layer dataGrid.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    internal LayerDataGrid LayerGrid
    {
        get
        {
            // Unlike AutoScrollLayers, this reads through dataGrid without a null check.
            return this.dataGrid.DataGrid;
        }
    }
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    internal FileInfo LayoutFile
    {
        get
        {
            return this.layoutFile;
        }

        set
        {
            this.layoutFile = value;
        }
    }
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    internal ReadOnlyCollection<Guid> SymbolIds
    {
        get
        {
            // AsReadOnly wraps the live list rather than copying it, so the returned collection
            // reflects later changes to symbolIds.
            return this.symbolIds.AsReadOnly();
        }
    }
    /// <summary>
    /// Gets or sets the layer scope type.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    internal SelectionLayerScopeEnum SelectionScope
    {
        get
        {
            return this.selectionScope;
        }

        set
        {
            // Only stored here. Unlike SelectionMethods, the setter does not push the value to the
            // open tabs.
            this.selectionScope = value;
        }
    }
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    internal Dictionary<Guid, SymbolData> SymbolsById
    {
        get
        {
            // Returns the field itself, so changes made through the result affect the dictionary
            // that new views receive in CreateMapView.
            return this.symbolsById;
        }
    }
    /// <summary>
    /// Gets or sets the selection methods that this map can handle (rectangle, distance, polygon select etc.).
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    internal MapControlSelectionMethods SelectionMethods
    {
        get
        {
            return this.selectionMethods;
        }

        set
        {
            // Stored first, then pushed to every open view, so existing and future tabs use the
            // same selection methods.
            this.selectionMethods = value;

            foreach (MapWorkspaceControl workspace in this.MapTabs)
            {
                workspace.SetSelectionMethod(this.selectionMethods);
            }
        }
    }
    /// <summary>
    /// Gets or sets the background color of the map controls.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    internal Color MapBackColor
    {
        get
        {
            return this.mapBackColor;
        }

        set
        {
            // Only stored. Open views keep their current background, and only views created
            // afterwards by CreateMapView receive this colour through SetBackColor.
            this.mapBackColor = value;
        }
    }
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    internal Color FeatureFillColor
    {
        get
        {
            return this.featureFillColor;
        }

        set
        {
            // Pushed to every open view whether or not fill is enabled.
            this.featureFillColor = value;

            foreach (MapWorkspaceControl workspace in this.MapTabs)
            {
                workspace.SetFillColor(this.featureFillColor);
            }
        }
    }
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    internal bool FeatureFillEnabled
    {
        get
        {
            return this.featureFillEnabled;
        }

        set
        {
            // Each open view receives the flag through SetFillEnabled. Any fill colour already set
            // on a view is left unchanged.
            this.featureFillEnabled = value;

            foreach (MapWorkspaceControl workspace in this.MapTabs)
            {
                workspace.SetFillEnabled(this.featureFillEnabled);
            }
        }
    }
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    internal Color FeatureLineColor
    {
        get
        {
            return this.featureLineColor;
        }

        set
        {
            // Stored and then pushed to all open views, the same way as the fill settings.
            this.featureLineColor = value;

            foreach (MapWorkspaceControl workspace in this.MapTabs)
            {
                workspace.SetLineColor(this.featureLineColor);
            }
        }
    }
    /// <summary>
    /// Gets and sets the mode, which is used to draw geometries.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    internal SmoothingMode RenderSmoothing
    {
        get
        {
            return this.renderSmoothing;
        }

        set
        {
            // Each open view gets the new mode through SetSmoothingMode. New views get it in
            // CreateMapView.
            this.renderSmoothing = value;

            foreach (MapWorkspaceControl workspace in this.MapTabs)
            {
                workspace.SetSmoothingMode(this.renderSmoothing);
            }
        }
    }

    /// <summary>
    /// Activates the feature layers of the active map view.
    /// </summary>
    internal void ActivateAllLayers()
    {
        // Reads the Workspace field directly, with no null check. Layers are switched on in the
        // order GetFeatureLayersByPriority returns them.
        foreach (FeatureLayer _currentLayer in this.Workspace.GetFeatureLayersByPriority())
        {
            _currentLayer.Active = true;
        }
    }
    /// <summary>
    /// Adds a connection source to the active map view or to a new map tab.
    /// </summary>
    internal bool AddConnectionTab(AppControl control, Connection connection, ConnectionReferenceTypes referenceType, Guid sourceId, string sourceName, string tableName, bool useActiveTab)
    {
        bool _success = false;

        // With useActiveTab set and a tab selected, the source goes into that tab. The method then
        // reports true without checking what AddConnectionSource returned.
        if (useActiveTab)
        {
            if (this.SelectedMapTab != null)
            {
                this.SelectedMapTab.AddConnectionSource(control, connection, referenceType, sourceId, sourceName, tableName);
                this.dockBar.SelectedDockContainerItem.Focus();
                this.RaiseShowMyInfo();
                _success = true;
                return _success;
            }
        }

        // The tab name is the resource text plus the counter once it is above zero: counter 0
        // gives the plain text, counter 2 gives the text followed by 2.
        string _tabName = Resources.strMapTabText;

        if (this.tabCounter > 0)
        {
            _tabName += this.tabCounter.ToString(CultureInfo.CurrentCulture);
        }

        // The new tab is attached and selected before the source is loaded, so the rollback below
        // has to close it again if loading fails.
        MapWorkspaceControl _activeView = this.CreateMapView(_tabName);
        DockContainerItem _dockTab = this.AddDockTab(_activeView);
        this.dockBar.SelectedDockContainerItem = _dockTab;
        this.dockBar.SelectedDockContainerItem.Focus();

        try
        {
            // The counter moves on only after a successful load, so a failed attempt leaves the
            // same name free for the next tab.
            if (_activeView.AddConnectionSource(control, connection, referenceType, sourceId, sourceName, tableName))
            {
                _activeView.ZoomToFullExtent();
                this.tabCounter++;
                _success = true;
                this.RaiseShowMyInfo();
            }
            else
            {
                // A false result from AddConnectionSource closes the new tab, so no empty tab is
                // left behind.
                this.dockBar.CloseDockTab(_dockTab);
            }
        }
        catch
        {
            // On an exception the new tab is closed too, and the exception is then rethrown to the
            // caller.
            this.dockBar.CloseDockTab(_dockTab);
            throw;
        }

        return _success;
    }

    /// <summary>
    /// Adds a new tab for Map.
    /// </summary>
    internal bool AddMapTab()
    {
        // Builds the tab name from the same resource text and counter rule as AddConnectionTab.
        string _tabName = Resources.strMapTabText;

        if (this.tabCounter > 0)
        {
            _tabName += this.tabCounter.ToString(CultureInfo.CurrentCulture);
        }

        MapWorkspaceControl _activeView = this.CreateMapView(_tabName);
        // The counter is increased straight after the view is created, before the tab is added to
        // the dock bar.
        this.tabCounter++;

        // A fixed spatial reference id is given to the blank map before its tab is attached.
        _activeView.SetMapSrid(3857);

        DockContainerItem _dockTab = this.AddDockTab(_activeView);

        this.dockBar.SelectedDockContainerItem = _dockTab;
        this.dockBar.SelectedDockContainerItem.Focus();

        return false;
    }

    /// <summary>
    /// Add a new map view.
    /// </summary>
    /// <param name="tabName">Tab name.</param>
    private MapWorkspaceControl CreateMapView(string tabName)
    {
        // The dock layout is saved only when tabs already exist, capturing the arrangement before
        // the new tab is added.
        if (this.MapTabs.Count > 0)
        {
            this.SaveDockLayout();
        }

        // The view goes inside a PanelDockContainer attached to a new DockContainerItem.
        // AddDockTab later finds that item again through the view's Parent, so this chain must
        // stay in place.
        DockContainerItem _dockTab = new DockContainerItem();

        PanelDockContainer _panel = new PanelDockContainer();

        MapWorkspaceControl _actView = new MapWorkspaceControl();

        // Every setting below is applied between BeginLoading and EndLoading, so the view receives
        // the whole configuration before loading ends.
        _actView.BeginLoading();

        _dockTab.Text = tabName;

        // The shared mapContextMenu is attached here. CloseActiveTab detaches it again before a
        // tab is closed.
        _actView.ContextMenuStrip = this.mapContextMenu;
        _actView.SetSmoothingMode(this.renderSmoothing);
        _actView.SetBackColor(this.mapBackColor);
        _actView.SetSelectionMethod(this.selectionMethods);
        _actView.SetFillEnabled(this.featureFillEnabled);

        // The fill colour is only pushed when featureFillEnabled is true, matching the FeatureFillColor
        // setter which also calls SetFillColor.
        if (this.featureFillEnabled)
        {
            _actView.SetFillColor(this.featureFillColor);
        }

        _actView.SetLineColor(this.featureLineColor);
        _actView.SetSymbolId(this.featureSymbolId);
        _actView.SetMapName(tabName);

        // The view receives the panel's own SymbolsById dictionary.
        _actView.SetSymbols(this.SymbolsById);

        _actView.Dock = DockStyle.Fill;

        _panel.Controls.Add(_actView);
        _dockTab.Control = _panel;
        _actView.EndLoading();

        return _actView;
    }
    /// <summary>
    /// Adds the tab of the given map view to the dock bar.
    /// </summary>
    /// <param name="workspace">The item.</param>
    /// <returns>The tab.</returns>
    private DockContainerItem AddDockTab(MapWorkspaceControl workspace)
    {
        // Relies on the view being hosted in a PanelDockContainer, as CreateMapView arranges. A
        // view with a different parent fails this lookup.
        DockContainerItem _dockTab = (workspace.Parent as PanelDockContainer).DockContainerItem;

        // Bootstrap.jd is checked before the tab joins dockBar, so when it fails the exception is
        // thrown and nothing is added.
        if (!Bootstrap.jd())
        {
            throw new Exception(Bootstrap.jd(Bootstrap.MessageKey.Item2));
        }

        this.dockBar.Items.Add(_dockTab);

        // The first tab makes a hidden dock bar visible. When the bar is already shown, its layout
        // is recalculated to fit the new tab.
        if (!this.dockBar.Visible)
        {
            this.dockBar.Visible = true;
        }
        else
        {
            this.dockBar.RecalcLayout();
        }

        // The layout is restored after the tab is added and before OnTabOpened, so handlers of
        // that event see the restored arrangement.
        this.RestoreLayout();

        this.OnTabOpened(workspace);

        return _dockTab;
    }

    /// <summary>
    /// Close active map view.
    /// </summary>
    internal void CloseActiveTab()
    {
        // The shared context menu is detached from the closing view first, leaving it assigned
        // only to the views that stay open.
        if (this.SelectedMapTab != null)
        {
            this.SelectedMapTab.ContextMenuStrip = null;
        }

        // With no selected dock item nothing is closed. When only the view is missing, the menu
        // step above is skipped.
        if (this.dockBar.SelectedDockContainerItem != null)
        {
            this.dockBar.CloseDockTab(this.dockBar.SelectedDockContainerItem);
        }
    }

    /// <summary>
    /// Copies the active map to the clipboard.
    /// </summary>
    internal void CopyMapToClipboard(bool firstOption, bool secondOption)
    {
        // Does nothing when no tab is selected. Both flags are passed on unchanged.
        if (this.SelectedMapTab != null)
        {
            this.SelectedMapTab.CopyMapToClipboard(firstOption, secondOption);
        }
    }
    /// <summary>
    /// Execute Paste Features From Clip Board
    /// </summary>
    /// <param name="layerId"></param>
    internal void PasteFeaturesFromClipboard(Guid layerId)
    {
        // Auto refresh is turned off while features are added one by one and turned back on after
        // the loop.
        this.SelectedMapTab.SetAutoRefresh(false);
        // The target layer is found by id among the active view's copy sources. Its SRID decides
        // which feature table is requested next.
        FeatureLayer _targetLayer = this.SelectedMapTab.CopySources()[layerId].GetLayer();

        SpatialReferenceId _targetSrid = _targetLayer.Srid;

        // Each feature comes from CreateSridTable for the target layer's SRID. A clone of it is
        // added, using RawOrDefaultIfInvalid for field values.
        foreach (Feature _feature in this.SelectedMapTab.CreateSridTable(_targetSrid.Value))
        {
            _targetLayer.FeatureTable.Add(_feature.Clone(), FieldProccessingMode.RawOrDefaultIfInvalid);
        }

        this.SelectedMapTab.SetAutoRefresh(true);
    }

    /// <summary>
    /// Deletes the selected features of the active map view.
    /// </summary>
    internal void DeleteSelectedFeatures()
    {
        // Passes the call to the cached Workspace field, like ActivateAllLayers, with no check
        // that a tab is selected.
        this.Workspace.DeleteSelectedFeatures();
    }
}
