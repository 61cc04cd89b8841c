/*
 * Builds and wires the application's main ribbon window. The constructors check the license,
 * create the designer controls, and take the app control and command-line arguments. A "$"
 * argument deletes the saved layout files, and any argument with both a file name and an extension
 * is queued in filesToOpen. The constructor then connects map view, dock bar, layer info panel and
 * data sources browser events to the form's handlers and sets the initial state of buttons and
 * labels. Last, it starts watching the user folder for new "temp.*" files; Dispose releases that
 * watcher along with the other components.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Printing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using DevComponents.DotNetBar;
using DevComponents.Editors;
using Zalnonor.Common;
using Zalnonor.Common.Objects;
using Zalnonor.Common.Procedures;
using Zalnonor.DotNetMap.Data.Providers;
using Zalnonor.DotNetMap.Map.Layers;
using Zalnonor.DotNetMap.UI.DataSources;
using Zalnonor.SpatialManager.Common.Information;
using Zalnonor.SpatialManager.Common.UI.Controls;
using Zalnonor.SpatialManager.Common.UI.Forms;
using Zalnonor.SpatialManager.DataSources.UI.Controls;
using Zalnonor.SpatialManager.WinApp.Base;
using Exception = System.Exception;

internal sealed partial class MainForm : Office2007RibbonForm
{
	/// <summary>
	/// Bundles a string-keyed map of property elements, an object information instance, the owning
	/// form and a hosting user control into one object that can be passed around as a unit.
	/// </summary>
	private sealed class ContextState
	{
		public Dictionary<string, PropertyElement> propertyElements;

		public IObjectInformation objectInformation;

		public MainForm owner;

		public UserControl hostControl;
	}

	/// <summary>
	/// A delegate type with no parameters and no return value.
	/// </summary>
	private delegate void VoidAction();

	private AppControl appControl;

	/// <summary>
	/// Set when the instance is created: field initializers run before either constructor body, so
	/// this is earlier than InitializeComponent and the event wiring.
	/// </summary>
	private DateTime startTime = DateTime.Now;

	private bool isInitialized;

	private BackgroundWorker worker;

	private bool isProcessing;

	private PageSettings pageSettings;

	private bool isClosing;

	private bool isFullScreen;

	/// <summary>
	/// Static, so one value is shared by every MainForm instance rather than kept per window.
	/// </summary>
	private static bool isStarted;

	/// <summary>
	/// Filled by the argument constructor in argument order, with duplicates kept. An argument
	/// reaches this list only if it has both a file name and an extension.
	/// </summary>
	private List<string> filesToOpen = new List<string>();

	private RibbonTabItem selectedRibbonTab;

	private System.Windows.Forms.Timer timer;

	private bool isRestoring;

	private FormWindowState previousWindowState;

	private LayerInfoPanel layerInfoPanel;

	/// <summary>
	/// Starts as Guid.Empty, meaning no layer id has been recorded yet.
	/// </summary>
	private Guid activeLayerId = Guid.Empty;

	private SearchLocationForm searchLocationForm;

	/// <summary>
	/// The constructor adds the file system watcher to this container, so it must already exist by
	/// then. Dispose releases everything it holds.
	/// </summary>
	private IContainer components;

	private RibbonControl ribbonControl1;

	private RibbonPanel ribbonPanel1;

	private RibbonBar ribbonBar1;

	private RibbonPanel ribbonPanel2;

	private RibbonTabItem ribbonTabItem1;

	private StyleManager styleManager1;

	private DotNetBarManager dotNetBarManager1;

	private DockSite dockSite1;

	private DockSite dockSite2;

	private Bar bar1;

	private PanelDockContainer panelDockContainer1;

	private global::Zalnonor.SpatialManager.DataSources.UI.Controls.DataSourcesBrowser dataSourcesBrowser;

	private PanelDockContainer panelDockContainer2;

	private global::Zalnonor.SpatialManager.Tasks.UI.Controls.TaskManager taskManager;

	private DockContainerItem dockContainerItem1;

	private DockContainerItem dockContainerItem2;

	private DockSite dockSite3;

	private DockSite dockSite4;

	private DockSite dockSite5;

	private DockSite dockSite6;

	private DockSite dockSite7;

	private DockSite dockSite8;

	private DockSite dockSite9;

	private Bar bar2;

	private PanelDockContainer panelDockContainer3;

	private DockContainerItem dockContainerItem3;

	private RibbonBar ribbonBar2;

	private ButtonItem buttonItem1;

	private ButtonItem buttonItem2;

	private ButtonItem buttonItem3;

	private ItemContainer itemContainer1;

	private ButtonItem buttonItem4;

	private ButtonItem buttonItem5;

	private ButtonItem buttonItem6;

	/// <summary>
	/// Internal rather than private, so other types in this assembly can reach the map view
	/// directly.
	/// </summary>
	internal FeatureGridPanel MapView;

	private ButtonItem buttonItem7;

	private RibbonTabItemGroup ribbonTabItemGroup1;

	private ButtonItem buttonItem8;

	private Bar bar3;

	internal LabelItem StatusLabel;

	private ProgressBarItem progressBarItem1;

	private ButtonItem buttonItem9;

	private PanelDockContainer panelDockContainer4;

	private global::Zalnonor.SpatialManager.Common.UI.Controls.ObjectProperties objectProperties;

	private DockContainerItem dockContainerItem4;

	private ButtonItem buttonItem10;

	private RibbonPanel ribbonPanel3;

	private RibbonBar ribbonBar3;

	private ButtonItem buttonItem11;

	private RibbonTabItem ribbonTabItem2;

	internal LabelItem ScaleLabel;

	private ButtonItem buttonItem12;

	private RibbonPanel ribbonPanel4;

	private RibbonBar ribbonBar4;

	private ItemContainer itemContainer2;

	private ButtonItem buttonItem13;

	private ButtonItem buttonItem14;

	private ButtonItem buttonItem15;

	private RibbonTabItem ribbonTabItem3;

	private ItemContainer itemContainer3;

	private ButtonItem buttonItem16;

	private ButtonItem buttonItem17;

	private ItemContainer itemContainer4;

	private RibbonBar ribbonBar5;

	private ItemContainer itemContainer5;

	private ItemContainer itemContainer6;

	private ItemContainer itemContainer7;

	private ColorPickerDropDown colorPickerDropDown1;

	private ButtonItem buttonItem18;

	private LabelItem labelItem1;

	private GalleryContainer galleryContainer1;

	private ButtonItem buttonItem19;

	private ButtonItem buttonItem20;

	private ButtonItem buttonItem21;

	private ButtonItem buttonItem22;

	private ButtonItem buttonItem23;

	private ColorPickerDropDown colorPickerDropDown2;

	private ButtonItem buttonItem24;

	private LabelItem labelItem2;

	private GalleryContainer galleryContainer2;

	private ButtonItem buttonItem25;

	private ButtonItem buttonItem26;

	private ButtonItem buttonItem27;

	private ButtonItem buttonItem28;

	private LabelItem labelItem3;

	private GalleryContainer galleryContainer3;

	private ButtonItem buttonItem29;

	private ButtonItem buttonItem30;

	private ButtonItem buttonItem31;

	private ButtonItem buttonItem32;

	private ButtonItem buttonItem33;

	private LabelItem labelItem4;

	private ButtonItem buttonItem34;

	private ItemContainer itemContainer8;

	private ButtonItem buttonItem35;

	private LabelItem labelItem5;

	private ButtonItem buttonItem36;

	private RibbonPanel ribbonPanel5;

	private RibbonBar ribbonBar6;

	private RibbonTabItem ribbonTabItem4;

	private ItemContainer itemContainer9;

	private ButtonItem buttonItem37;

	private ButtonItem buttonItem38;

	private ItemContainer itemContainer10;

	private ItemContainer itemContainer11;

	private ButtonItem buttonItem39;

	private ButtonItem buttonItem40;

	private RibbonBar ribbonBar7;

	private RibbonBar ribbonBar8;

	private ButtonItem buttonItem41;

	private ButtonItem buttonItem42;

	private ButtonItem buttonItem43;

	private ButtonItem buttonItem44;

	private ButtonItem buttonItem45;

	private ButtonItem buttonItem46;

	private ButtonItem buttonItem47;

	private ButtonItem buttonItem48;

	private ButtonItem buttonItem49;

	private ButtonItem buttonItem50;

	private RibbonBar ribbonBar9;

	private ItemContainer itemContainer12;

	private ItemContainer itemContainer13;

	private LabelItem labelItem6;

	private ComboBoxItem comboBoxItem1;

	private ComboItem comboItem1;

	private ComboItem comboItem2;

	private ComboItem comboItem3;

	private ItemContainer itemContainer14;

	private LabelItem labelItem7;

	private ComboBoxItem comboBoxItem2;

	private ComboItem comboItem4;

	private ComboItem comboItem5;

	private ButtonItem buttonItem51;

	private ItemContainer itemContainer15;

	private ButtonItem buttonItem52;

	private ButtonItem buttonItem53;

	private ButtonItem buttonItem54;

	private ItemContainer itemContainer16;

	private ButtonItem buttonItem55;

	private ButtonItem buttonItem56;

	private ButtonItem buttonItem57;

	private Bar bar4;

	private ItemContainer itemContainer17;

	private ColorPickerDropDown colorPickerDropDown3;

	private SliderItem sliderItem1;

	private GalleryContainer galleryContainer4;

	private ItemContainer itemContainer18;

	private ItemContainer itemContainer19;

	private ButtonItem buttonItem58;

	private ItemContainer itemContainer20;

	private ButtonItem buttonItem59;

	private PrintDialog printDialog1;

	private ButtonItem buttonItem60;

	private ButtonItem buttonItem61;

	private ButtonItem buttonItem62;

	private ButtonItem buttonItem63;

	private ButtonItem buttonItem64;

	private ButtonItem buttonItem65;

	private ButtonItem buttonItem66;

	private ButtonItem buttonItem67;

	private ColorPickerDropDown colorPickerDropDown4;

	private ButtonItem buttonItem68;

	private ButtonItem buttonItem69;

	private ButtonItem buttonItem70;

	private ButtonItem buttonItem71;

	private ButtonItem buttonItem72;

	private ButtonItem buttonItem73;

	private ButtonItem buttonItem74;

	private ButtonItem buttonItem75;

	private ButtonItem buttonItem76;

	private ButtonItem buttonItem77;

	private ButtonItem buttonItem78;

	private ButtonItem buttonItem79;

	private ItemContainer itemContainer21;

	private ControlContainerItem controlContainerItem1;

	private ButtonItem buttonItem80;

	private ButtonItem buttonItem81;

	private ButtonItem buttonItem82;

	private ButtonItem buttonItem83;

	private ButtonItem buttonItem84;

	private ItemContainer itemContainer22;

	private ButtonItem buttonItem85;

	private ButtonItem buttonItem86;

	private ButtonItem buttonItem87;

	private ButtonItem buttonItem88;

	private ButtonItem buttonItem89;

	private ButtonItem buttonItem90;

	private ButtonItem buttonItem91;

	private LabelItem labelItem8;

	private LabelItem labelItem9;

	private ButtonItem buttonItem92;

	private LabelItem labelItem10;

	private LabelItem labelItem11;

	private ButtonItem buttonItem93;

	private LabelItem labelItem12;

	private LabelItem labelItem13;

	private LabelItem labelItem14;

	private ItemContainer itemContainer23;

	private ItemContainer itemContainer24;

	private LabelItem labelItem15;

	private LabelItem labelItem16;

	private LabelItem labelItem17;

	private LabelItem labelItem18;

	private LabelItem labelItem19;

	private LabelItem labelItem20;

	private ButtonItem buttonItem94;

	private ButtonItem buttonItem95;

	private ButtonItem buttonItem96;

	private ButtonItem buttonItem97;

	private RibbonBar ribbonBar10;

	private ButtonItem buttonItem98;

	private ButtonItem buttonItem99;

	private ButtonItem buttonItem100;

	private ButtonItem buttonItem101;

	private ButtonItem buttonItem102;

	private ButtonItem buttonItem103;

	private ButtonItem buttonItem104;

	private ButtonItem buttonItem105;

	private ButtonItem buttonItem106;

	private ButtonItem buttonItem107;

	private ButtonItem buttonItem108;

	private ButtonItem buttonItem109;

	private ButtonItem buttonItem110;

	private ButtonItem buttonItem111;

	private ButtonItem buttonItem112;

	private ButtonItem buttonItem113;

	private ButtonItem buttonItem114;

	private ButtonItem buttonItem115;

	private ButtonItem buttonItem116;

	private ButtonItem buttonItem117;

	private ButtonItem buttonItem118;

	/// <summary>
	/// The license check comes before InitializeComponent. An unlicensed run throws before any
	/// control is created, and the argument constructor never reaches its own body.
	/// </summary>
	public MainForm()
	{
		if (!LicenseGuard.IsLicensed())
		{
			throw LicenseGuard.CreateLicenseException();
		}
		InitializeComponent();
	}

	/// <summary>
	/// Chaining to this() runs the license check and InitializeComponent first. That is why bar1,
	/// bar2, MapView and the other designer controls are not null anywhere in this body.
	/// </summary>
	public MainForm(string[] args, AppControl appControl)
		: this()
	{
		// Both null checks throw AppException and reuse only the message text of an
		// ArgumentNullException. Nothing has been assigned or subscribed yet when they fire.
		if (appControl == null)
		{
			throw new AppException("Production.Publish.MainForm.MainForm(ArgsToOpen obja, AppControl apps)", new ArgumentNullException("aps").Message);
		}
		if (args == null)
		{
			throw new AppException("Production.Publish.MainForm.MainForm(ArgsToOpen obja, AppControl apps)", new ArgumentNullException("ArgsToOpen = null").Message);
		}
		this.appControl = appControl;
		// The window title comes from the product attribute of the running assembly.
		Text = AssemblyAttributes.AssemblyProduct(Assembly.GetExecutingAssembly());
		// OnDockBarChanged handles both visibility changes and dock tab changes on both dock bars.
		// Either kind of change on bar1 or bar2 leads to the same handler.
		dotNetBarManager1.BarUndock += OnBarUndock;
		bar1.VisibleChanged += OnDockBarChanged;
		bar1.DockTabChange += OnDockBarChanged;
		bar2.VisibleChanged += OnDockBarChanged;
		bar2.DockTabChange += OnDockBarChanged;
		// The data sources browser gets the app control's connection manager as its provider
		// manager.
		dataSourcesBrowser.ProviderManager = this.appControl.CnnManager;
		// The export path must be set before the argument loop. A "$" argument deletes this file
		// and nulls LayoutFile; if the loop ran first, this line would set the path again. For a
		// user folder "D:\work" the path becomes "D:\work\SpatialManager.dc3layout.sml".
		MapView.LayoutFile = new FileInfo(appControl.UserSettings.UserFolder + Path.DirectorySeparatorChar.ToString() + "SpatialManager.dc3layout.sml");
		MapView.HostAppControl = this.appControl;
		// Arguments are handled one by one in order. "C:\maps\city.shp" has file name "city.shp"
		// and extension ".shp", so it is queued. "C:\maps\" has no file name and "README" has no
		// extension, so both are ignored without an error.
		foreach (string text in args)
		{
			if (text == "$")
			{
				// The application layout file is deleted only when it exists on disk.
				if (appControl.AppLayoutFile.Exists)
				{
					appControl.AppLayoutFile.Delete();
				}
				// The null check covers a second "$" argument. The first one sets LayoutFile to
				// null, and without this check the Exists call on the next pass would hit a null
				// reference.
				if (MapView.LayoutFile != null && MapView.LayoutFile.Exists)
				{
					MapView.LayoutFile.Delete();
				}
				// After deleting the files, the app control's layout file is cleared and the map
				// view keeps no export path. Later code sees null rather than a file that no
				// longer exists.
				appControl.ClearAppLayoutFile();
				MapView.LayoutFile = null;
			}
			else if (!string.IsNullOrEmpty(Path.GetFileName(text)) && !string.IsNullOrEmpty(Path.GetExtension(text)))
			{
				filesToOpen.Add(text);
			}
		}
		// Every map view event is subscribed here, before the Refresh calls below, so handlers are
		// in place when the form first shows.
		MapView.AddSourceAdded(new EventHandler<OperationEventArgs>(OnSourceAdded));
		MapView.AddLayerGeometryChanged(new EventHandler(OnLayerStateChanged));
		MapView.AddTableRemoved(new EventHandler(OnLayerRemoved));
		MapView.AddTabClosed(OnMapTabClosed);
		MapView.AddExtentChanged(new EventHandler(OnExtentChanged));
		MapView.AddLayerAdded(OnLayerCreated);
		MapView.AddSourceRemoved(new EventHandler<OperationEventArgs>(OnSourceRemoved));
		MapView.AddFeatureProcessed(new EventHandler<FeatureProcessedEventArgs>(OnFeatureProcessed));
		MapView.AddFeatureProgress(new EventHandler<FeatureProgressEventArgs>(OnFeatureProgress));
		MapView.AddStepStarted(new EventHandler<StepStartedEventArgs>(OnStepStarted));
		MapView.AddFeatureUpdated(new EventHandler<FeatureProcessedEventArgs>(OnFeatureUpdated));
		MapView.AddSelectionChanged(OnSelectionChanged);
		// AddSymbolAdded is registered twice, here with OnSymbolsChanged and again further down
		// with OnSymbolAdded. Each symbol-added event therefore runs both handlers.
		MapView.AddSymbolAdded(new EventHandler<LayerEventArgs2>(OnSymbolsChanged));
		MapView.AddStatusChanged(OnExportEnded);
		// ShowMyInfo is a plain event and is subscribed with +=, unlike the other map view events,
		// which are added through Add methods.
		MapView.ShowMyInfo += OnInfoRequested;
		MapView.AddDataGridRequested(OnDataGridRequested);
		MapView.AddDragCompleted(OnDragCompleted);
		MapView.AddFilesDropped(new EventHandler<FileDropEventArgs>(OnFileDropped));
		MapView.AddMapViewChanged(OnMapViewChanged);
		MapView.AddActiveTableChanged(OnActiveLayerChanged);
		MapView.AddLoaded(OnMapLoaded);
		MapView.AddUnloaded(OnMapUnloaded);
		MapView.AddMapChanged(OnMapChanged);
		MapView.AddSaveRequested(new EventHandler<ContextCancelEventArgs>(OnSaveRequested));
		MapView.AddSaveAsRequested(new EventHandler<ContextCancelEventArgs>(OnSaveAsRequested));
		MapView.AddDataChanged(OnMapTitleChanged);
		MapView.AddProjectChanged(OnProjectChanged);
		MapView.AddNavigationRequested(new EventHandler<ExtentEventArgs>(OnExtentRequested));
		MapView.AddOpenRequested(OnOpenRequested);
		MapView.AddProcedureFinished(new EventHandler<ProgressiveProcedureEventArgs>(OnProcedureFinished));
		MapView.AddProcedureProgress(new EventHandler<ProgressiveProcedureEventArgs>(OnProcedureProgress));
		MapView.AddProcedureStarted(new EventHandler<ProgressiveProcedureEventArgs>(OnProcedureStarted));
		MapView.AddSymbolAdded(new EventHandler<LayerEventArgs2>(OnSymbolAdded));
		MapView.AddDataSourceValidating(new EventHandler<DataSourceValidatingEventArgs>(OnDataSourceValidating));
		MapView.AddViewRefreshed(OnViewRefreshed);
		MapView.AddTabClosing(new EventHandler<ContextCancelEventArgs>(OnMapTabClosing));
		MapView.AddLayerDescriptionChanged(OnLayerDescriptionChanged);
		MapView.AddSelectionSynced(OnSelectionSynced);
		MapView.AddRefreshToggled(OnAutoRefreshToggled);
		// The dockable form is owned by this form. Its host panel, created with the values 223 and
		// 66, becomes the control of controlContainerItem1, so the panel appears inside the ribbon
		// item.
		DockableForm dockableForm = new DockableForm();
		dockableForm.Owner = this;
		controlContainerItem1.Control = dockableForm.CreateHostPanel(223, 66);
		// The state changed, visibility, click and deactivate events of the dockable form each go
		// to their own handler on this form.
		dockableForm.AddStateChangedHandler(OnPanelStateChanged);
		dockableForm.VisibleChanged += OnPanelVisibleChanged;
		dockableForm.Click += OnPanelClick;
		dockableForm.Deactivate += OnPanelDeactivate;
		// The layer info panel is the dockable form's content view. Setting its Workspace to
		// MapView makes it work against the same map view whose events this form handles.
		layerInfoPanel = dockableForm.ContentView();
		layerInfoPanel.ShowMyInfo += OnShowLayerInfo;
		layerInfoPanel.UpdateMyInfo += OnUpdateLayerInfo;
		layerInfoPanel.AddSelectedLayerChangedHandler(OnSelectedLayerChanged);
		layerInfoPanel.Workspace = MapView;
		// Drag and drop is switched on for the browser. Node actions such as open, edit, delete,
		// rename, import and export are routed to handlers on this form.
		dataSourcesBrowser.AllowDrop = true;
		dataSourcesBrowser.NodeDefaultActionRequested += OnNodeDefaultAction;
		dataSourcesBrowser.NodeExportRequested += OnNodeExportRequested;
		dataSourcesBrowser.NodeImportRequested += OnNodeImportRequested;
		dataSourcesBrowser.NodeDeleted += OnNodeDeleted;
		dataSourcesBrowser.NodeEdited += OnNodeEdited;
		dataSourcesBrowser.NodeRenamed += OnNodeRenamed;
		dataSourcesBrowser.OpenFeatureClassNodeRequested += OnOpenFeatureClassNode;
		dataSourcesBrowser.NodeEditRequested += OnNodeEditRequested;
		dataSourcesBrowser.NodeDeleteRequested += OnNodeDeleteRequested;
		dataSourcesBrowser.UserDataSourceCreationRequest += OnUserDataSourceCreationRequest;
		// buttonItem11 and buttonItem12 start disabled.
		buttonItem11.Enabled = false;
		buttonItem12.Enabled = false;
		// The scale label starts empty.
		ScaleLabel.Text = string.Empty;
		// The initial UI state is set in sequence: the form is marked not busy, then the layer
		// list, info, and edit, item, selection, view and layer button groups are refreshed. Layer
		// tools are updated with null, meaning no layer.
		SetBusyState(false);
		RefreshLayerList();
		RefreshInfo();
		RefreshEditButtons();
		RefreshItemButtons();
		RefreshSelectionButtons();
		RefreshViewButtons();
		RefreshLayerButtons();
		RefreshViewState();
		UpdateLayerTools(null);
		// The user folder is created if it is missing. FileSystemWatcher throws when its Path does
		// not exist, so this has to come before the watcher is built.
		if (!Directory.Exists(appControl.UserSettings.UserFolder))
		{
			Directory.CreateDirectory(appControl.UserSettings.UserFolder);
		}
		// Only changes to last-write time and file name are watched in the user folder.
		FileSystemWatcher fileSystemWatcher = new FileSystemWatcher
		{
			Path = appControl.UserSettings.UserFolder,
			NotifyFilter = (NotifyFilters.LastWrite | NotifyFilters.FileName)
		};
		// OnTempFileCreated handles only the Created event; changes to or deletion of a matching
		// file raise no handled event.
		fileSystemWatcher.Created += OnTempFileCreated;
		// Disposed with the form's components, so it stops watching once the form is gone.
		components.Add(fileSystemWatcher);
		// The filter matches names beginning with "temp.", such as "temp.xml" or "temp.sml". It is
		// set before watching starts, so no event is raised for other files.
		fileSystemWatcher.Filter = "temp.*";
		// Watching starts last, after the handler, container and filter are all in place.
		fileSystemWatcher.EnableRaisingEvents = true;
	}

	/// <summary>
	/// Components, including the file system watcher, are released only when disposing is true,
	/// meaning Dispose was called rather than a finalizer. The base form is disposed in both cases.
	/// </summary>
	protected override void Dispose(bool disposing)
	{
		if (disposing && components != null)
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}
}
