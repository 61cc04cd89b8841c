using System.ComponentModel;
using System.Windows.Forms;
using DevComponents.DotNetBar;
using Zalnonor.SpatialManager.Common.Information;

public sealed partial class FeatureGridPanel : UserControl, IObjectInformation
{
  /// <summary>
  /// Builds the docking layout, both context menus and drag-drop; the layout is suspended until
  /// every control is configured.
  /// </summary>
  private void InitializeComponent()
  {
	components = new System.ComponentModel.Container();
	System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FeatureGridPanel));
	barManager = new DevComponents.DotNetBar.DotNetBarManager(components);
	bottomDockSite = new DevComponents.DotNetBar.DockSite();
	dataGridBar = new DevComponents.DotNetBar.Bar();
	leftDockPanel = new DevComponents.DotNetBar.PanelDockContainer();
	dataGridDock = new DevComponents.DotNetBar.DockContainerItem();
	dockSiteCenter = new DevComponents.DotNetBar.DockSite();
	dockBar = new DevComponents.DotNetBar.Bar();
	tabStripMenu = new System.Windows.Forms.ContextMenuStrip(components);
	openMenuItem = new System.Windows.Forms.ToolStripMenuItem();
	saveMenuItem = new System.Windows.Forms.ToolStripMenuItem();
	saveAsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
	saveAllMenuItem = new System.Windows.Forms.ToolStripMenuItem();
	gridContextSeparator1 = new System.Windows.Forms.ToolStripSeparator();
	closeMenuItem = new System.Windows.Forms.ToolStripMenuItem();
	closeAllMenuItem = new System.Windows.Forms.ToolStripMenuItem();
	closeOthersMenuItem = new System.Windows.Forms.ToolStripMenuItem();
	gridContextSeparator2 = new System.Windows.Forms.ToolStripSeparator();
	copyPathMenuItem = new System.Windows.Forms.ToolStripMenuItem();
	openFolderMenuItem = new System.Windows.Forms.ToolStripMenuItem();
	rightDockPanel = new DevComponents.DotNetBar.PanelDockContainer();
	rightDockItem = new DevComponents.DotNetBar.DockContainerItem();
	leftDockSite = new DevComponents.DotNetBar.DockSite();
	rightDockSite = new DevComponents.DotNetBar.DockSite();
	toolbarBottomDockSite = new DevComponents.DotNetBar.DockSite();
	toolbarLeftDockSite = new DevComponents.DotNetBar.DockSite();
	toolbarRightDockSite = new DevComponents.DotNetBar.DockSite();
	toolbarTopDockSite = new DevComponents.DotNetBar.DockSite();
	topDockSite = new DevComponents.DotNetBar.DockSite();
	exportMenuItem = new System.Windows.Forms.ToolStripMenuItem();
	zoomMenuItem = new System.Windows.Forms.ToolStripMenuItem();
	unlockLayersMenuItem = new System.Windows.Forms.ToolStripMenuItem();
	refreshMapMenuItem = new System.Windows.Forms.ToolStripMenuItem();
	lockLayersMenuItem = new System.Windows.Forms.ToolStripMenuItem();
	mapContextMenu = new System.Windows.Forms.ContextMenuStrip(components);
	saveMapMenuItem = new System.Windows.Forms.ToolStripMenuItem();
	tabContextSeparator4 = new System.Windows.Forms.ToolStripSeparator();
	LayerToolsMenu = new System.Windows.Forms.ToolStripMenuItem();
	invertSelectionMenuItem = new System.Windows.Forms.ToolStripMenuItem();
	createLayerMenuItem = new System.Windows.Forms.ToolStripMenuItem();
	TableListMenu = new System.Windows.Forms.ToolStripMenuItem();
	mapSettingsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
	SelectionToolsMenu = new System.Windows.Forms.ToolStripMenuItem();
	tabContextSeparator1 = new System.Windows.Forms.ToolStripSeparator();
	SelectionMenu = new System.Windows.Forms.ToolStripMenuItem();
	SetCurrentLayerMenu = new System.Windows.Forms.ToolStripMenuItem();
	IsolateLayerMenu = new System.Windows.Forms.ToolStripMenuItem();
	TurnOffLayerMenu = new System.Windows.Forms.ToolStripMenuItem();
	SelectionLayersMenu = new System.Windows.Forms.ToolStripMenuItem();
	selectAllMenuItem = new System.Windows.Forms.ToolStripMenuItem();
	MenuSeparator = new System.Windows.Forms.ToolStripSeparator();
	pointerModeMenuItem = new System.Windows.Forms.ToolStripMenuItem();
	zoomOutModeMenuItem = new System.Windows.Forms.ToolStripMenuItem();
	panModeMenuItem = new System.Windows.Forms.ToolStripMenuItem();
	showDataGridMenuItem = new System.Windows.Forms.ToolStripMenuItem();
	tabContextSeparator3 = new System.Windows.Forms.ToolStripSeparator();
	identifyModeMenuItem = new System.Windows.Forms.ToolStripMenuItem();
	zoomInModeMenuItem = new System.Windows.Forms.ToolStripMenuItem();
	tableInformationMenuItem = new System.Windows.Forms.ToolStripMenuItem();
	LayerListMenu = new System.Windows.Forms.ToolStripMenuItem();
	hideLabelsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
	zoomToFullExtentMenuItem = new System.Windows.Forms.ToolStripMenuItem();
	exportMapMenuItem = new System.Windows.Forms.ToolStripMenuItem();
	dataGrid = new Zalnonor.SpatialManager.Common.UI.Controls.DataGridWithNavigation();
	bottomDockSite.SuspendLayout();
	((System.ComponentModel.ISupportInitialize)dataGridBar).BeginInit();
	dataGridBar.SuspendLayout();
	leftDockPanel.SuspendLayout();
	dockSiteCenter.SuspendLayout();
	((System.ComponentModel.ISupportInitialize)dockBar).BeginInit();
	dockBar.SuspendLayout();
	tabStripMenu.SuspendLayout();
	mapContextMenu.SuspendLayout();
	this.SuspendLayout();
	// 
	// barManager
	// 
	barManager.AutoDispatchShortcuts.Add(DevComponents.DotNetBar.eShortcut.F1);
	barManager.AutoDispatchShortcuts.Add(DevComponents.DotNetBar.eShortcut.CtrlC);
	barManager.AutoDispatchShortcuts.Add(DevComponents.DotNetBar.eShortcut.CtrlA);
	barManager.AutoDispatchShortcuts.Add(DevComponents.DotNetBar.eShortcut.CtrlV);
	barManager.AutoDispatchShortcuts.Add(DevComponents.DotNetBar.eShortcut.CtrlX);
	barManager.AutoDispatchShortcuts.Add(DevComponents.DotNetBar.eShortcut.CtrlZ);
	barManager.AutoDispatchShortcuts.Add(DevComponents.DotNetBar.eShortcut.CtrlY);
	barManager.AutoDispatchShortcuts.Add(DevComponents.DotNetBar.eShortcut.Del);
	barManager.AutoDispatchShortcuts.Add(DevComponents.DotNetBar.eShortcut.Ins);
	barManager.BottomDockSite = bottomDockSite;
	barManager.EnableFullSizeDock = false;
	barManager.FillDockSite = dockSiteCenter;
	barManager.LeftDockSite = leftDockSite;
	barManager.LicenseKey = StringTable.ctw(-2106695936);
	barManager.ParentForm = null;
	barManager.ParentUserControl = this;
	barManager.RightDockSite = rightDockSite;
	barManager.Style = DevComponents.DotNetBar.eDotNetBarStyle.StyleManagerControlled;
	barManager.ToolbarBottomDockSite = toolbarBottomDockSite;
	barManager.ToolbarLeftDockSite = toolbarLeftDockSite;
	barManager.ToolbarRightDockSite = toolbarRightDockSite;
	barManager.ToolbarTopDockSite = toolbarTopDockSite;
	barManager.TopDockSite = topDockSite;
	// 
	// bottomDockSite
	// 
	bottomDockSite.AccessibleRole = System.Windows.Forms.AccessibleRole.Window;
	bottomDockSite.Controls.Add(dataGridBar);
	resources.ApplyResources(bottomDockSite, StringTable.ctw(-2106717824));
	bottomDockSite.DocumentDockContainer = new DevComponents.DotNetBar.DocumentDockContainer(new DevComponents.DotNetBar.DocumentBaseContainer[] { new DevComponents.DotNetBar.DocumentBarContainer(dataGridBar, 798, 186) }, DevComponents.DotNetBar.eOrientation.Vertical);
	bottomDockSite.Name = StringTable.ctw(-2106717824);
	bottomDockSite.TabStop = false;
	// 
	// dataGridBar
	// 
	resources.ApplyResources(dataGridBar, StringTable.ctw(-2106663728));
	dataGridBar.AccessibleRole = System.Windows.Forms.AccessibleRole.ToolBar;
	dataGridBar.AutoSyncBarCaption = true;
	dataGridBar.BarType = DevComponents.DotNetBar.eBarType.DockWindow;
	dataGridBar.CanCustomize = false;
	dataGridBar.CanHide = true;
	dataGridBar.CloseSingleTab = true;
	dataGridBar.Controls.Add(leftDockPanel);
	dataGridBar.GrabHandleStyle = DevComponents.DotNetBar.eGrabHandleStyle.Caption;
	dataGridBar.Items.AddRange(new DevComponents.DotNetBar.BaseItem[] { dataGridDock });
	dataGridBar.LayoutType = DevComponents.DotNetBar.eLayoutType.DockContainer;
	dataGridBar.Name = StringTable.ctw(-2106663728);
	dataGridBar.PaddingBottom = 0;
	dataGridBar.PaddingLeft = 0;
	dataGridBar.PaddingRight = 0;
	dataGridBar.PaddingTop = 0;
	dataGridBar.Stretch = true;
	dataGridBar.Style = DevComponents.DotNetBar.eDotNetBarStyle.StyleManagerControlled;
	dataGridBar.TabStop = false;
	dataGridBar.DockTabClosed += new DevComponents.DotNetBar.DockTabClosingEventHandler(this.MarkDataGridClosed);
	dataGridBar.Click += new System.EventHandler(this.ShowMyInfoOnGridBarClick);
	dataGridBar.MouseDown += new System.Windows.Forms.MouseEventHandler(this.FocusGrid);
	// 
	// leftDockPanel
	// 
	leftDockPanel.ColorSchemeStyle = DevComponents.DotNetBar.eDotNetBarStyle.StyleManagerControlled;
	leftDockPanel.Controls.Add(dataGrid);
	resources.ApplyResources(leftDockPanel, StringTable.ctw(-2106663742));
	leftDockPanel.Name = StringTable.ctw(-2106663742);
	leftDockPanel.Style.Alignment = System.Drawing.StringAlignment.Center;
	leftDockPanel.Style.BackColor1.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.BarBackground;
	leftDockPanel.Style.BorderColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.BarDockedBorder;
	leftDockPanel.Style.ForeColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemText;
	leftDockPanel.Style.GradientAngle = 90;
	// 
	// dataGridDock
	// 
	dataGridDock.Control = leftDockPanel;
	dataGridDock.Image = Zalnonor.SpatialManager.WinApp.Properties.Resources.DataGrid;
	dataGridDock.Name = StringTable.ctw(-2106718049);
	resources.ApplyResources(dataGridDock, StringTable.ctw(-2106718049));
	// 
	// dockSiteCenter
	// 
	dockSiteCenter.AccessibleRole = System.Windows.Forms.AccessibleRole.Window;
	dockSiteCenter.Controls.Add(dockBar);
	resources.ApplyResources(dockSiteCenter, StringTable.ctw(-2106717776));
	dockSiteCenter.DocumentDockContainer = new DevComponents.DotNetBar.DocumentDockContainer(new DevComponents.DotNetBar.DocumentBaseContainer[] { new DevComponents.DotNetBar.DocumentBarContainer(dockBar, 798, 437) }, DevComponents.DotNetBar.eOrientation.Horizontal);
	dockSiteCenter.Name = StringTable.ctw(-2106717776);
	dockSiteCenter.TabStop = false;
	// 
	// dockBar
	// 
	resources.ApplyResources(dockBar, StringTable.ctw(-2106663706));
	dockBar.AccessibleRole = System.Windows.Forms.AccessibleRole.ToolBar;
	dockBar.AlwaysDisplayDockTab = true;
	dockBar.CanCustomize = false;
	dockBar.CanDockBottom = false;
	dockBar.CanDockDocument = true;
	dockBar.CanDockLeft = false;
	dockBar.CanDockRight = false;
	dockBar.CanDockTop = false;
	dockBar.CanHide = true;
	dockBar.CanUndock = false;
	dockBar.CloseSingleTab = true;
	dockBar.ContextMenuStrip = tabStripMenu;
	dockBar.Controls.Add(rightDockPanel);
	dockBar.DockTabAlignment = DevComponents.DotNetBar.eTabStripAlignment.Top;
	dockBar.DockTabCloseButtonVisible = true;
	dockBar.Items.AddRange(new DevComponents.DotNetBar.BaseItem[] { rightDockItem });
	dockBar.LayoutType = DevComponents.DotNetBar.eLayoutType.DockContainer;
	dockBar.Name = StringTable.ctw(-2106663706);
	dockBar.PaddingBottom = 0;
	dockBar.PaddingLeft = 0;
	dockBar.PaddingRight = 0;
	dockBar.PaddingTop = 0;
	dockBar.SaveLayoutChanges = false;
	dockBar.SelectedDockTab = 0;
	dockBar.Stretch = true;
	dockBar.Style = DevComponents.DotNetBar.eDotNetBarStyle.StyleManagerControlled;
	dockBar.TabNavigation = true;
	dockBar.TabStop = false;
	dockBar.DockTabChange += new DevComponents.DotNetBar.DotNetBarManager.DockTabChangeEventHandler(this.HandleDockTabChanged);
	dockBar.DockTabClosing += new DevComponents.DotNetBar.DockTabClosingEventHandler(this.CancelTabCloseIfVisible);
	dockBar.DockTabClosed += new DevComponents.DotNetBar.DockTabClosingEventHandler(this.HandleTabClosed);
	dockBar.Enter += new System.EventHandler(this.HandleActivated);
	// 
	// tabStripMenu
	// 
	tabStripMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { openMenuItem, saveMenuItem, saveAsMenuItem, saveAllMenuItem, gridContextSeparator1, closeMenuItem, closeAllMenuItem, closeOthersMenuItem, gridContextSeparator2, copyPathMenuItem, openFolderMenuItem });
	tabStripMenu.Name = StringTable.ctw(-2106663148);
	resources.ApplyResources(tabStripMenu, StringTable.ctw(-2106663148));
	tabStripMenu.Opening += new System.ComponentModel.CancelEventHandler(this.ContextMenuOpening);
	// 
	// openMenuItem
	// 
	openMenuItem.Image = Zalnonor.SpatialManager.WinApp.Properties.Resources.OpenSmall;
	openMenuItem.Name = StringTable.ctw(-2106663168);
	resources.ApplyResources(openMenuItem, StringTable.ctw(-2106663168));
	openMenuItem.Click += new System.EventHandler(this.RequestOpenMap);
	// 
	// saveMenuItem
	// 
	saveMenuItem.Image = Zalnonor.SpatialManager.WinApp.Properties.Resources.SaveSmall;
	saveMenuItem.Name = StringTable.ctw(-2106663128);
	resources.ApplyResources(saveMenuItem, StringTable.ctw(-2106663128));
	saveMenuItem.Click += new System.EventHandler(this.RequestSaveTab);
	// 
	// saveAsMenuItem
	// 
	saveAsMenuItem.Image = Zalnonor.SpatialManager.WinApp.Properties.Resources.SaveAsSmall;
	saveAsMenuItem.Name = StringTable.ctw(-2106663088);
	resources.ApplyResources(saveAsMenuItem, StringTable.ctw(-2106663088));
	saveAsMenuItem.Click += new System.EventHandler(this.RequestSaveTabAs);
	// 
	// saveAllMenuItem
	// 
	saveAllMenuItem.Image = Zalnonor.SpatialManager.WinApp.Properties.Resources.SaveAllSmall;
	saveAllMenuItem.Name = StringTable.ctw(-2106663046);
	resources.ApplyResources(saveAllMenuItem, StringTable.ctw(-2106663046));
	saveAllMenuItem.Click += new System.EventHandler(this.RequestSaveAll);
	// 
	// gridContextSeparator1
	// 
	gridContextSeparator1.Name = StringTable.ctw(-2106663009);
	resources.ApplyResources(gridContextSeparator1, StringTable.ctw(-2106663009));
	// 
	// closeMenuItem
	// 
	closeMenuItem.Image = Zalnonor.SpatialManager.WinApp.Properties.Resources.Close;
	closeMenuItem.Name = StringTable.ctw(-2106663039);
	resources.ApplyResources(closeMenuItem, StringTable.ctw(-2106663039));
	closeMenuItem.Click += new System.EventHandler(this.CloseTabOnClick);
	// 
	// closeAllMenuItem
	// 
	closeAllMenuItem.Image = Zalnonor.SpatialManager.WinApp.Properties.Resources.CloseAll;
	closeAllMenuItem.Name = StringTable.ctw(-2106663000);
	resources.ApplyResources(closeAllMenuItem, StringTable.ctw(-2106663000));
	closeAllMenuItem.Click += new System.EventHandler(this.CloseAllTabs);
	// 
	// closeOthersMenuItem
	// 
	closeOthersMenuItem.Image = Zalnonor.SpatialManager.WinApp.Properties.Resources.CloseAllButThis;
	closeOthersMenuItem.Name = StringTable.ctw(-2106662964);
	resources.ApplyResources(closeOthersMenuItem, StringTable.ctw(-2106662964));
	closeOthersMenuItem.Click += new System.EventHandler(this.CloseOtherTabs);
	// 
	// gridContextSeparator2
	// 
	gridContextSeparator2.Name = StringTable.ctw(-2106662935);
	resources.ApplyResources(gridContextSeparator2, StringTable.ctw(-2106662935));
	// 
	// copyPathMenuItem
	// 
	copyPathMenuItem.Image = Zalnonor.SpatialManager.WinApp.Properties.Resources.CopyPath;
	copyPathMenuItem.Name = StringTable.ctw(-2106663405);
	resources.ApplyResources(copyPathMenuItem, StringTable.ctw(-2106663405));
	copyPathMenuItem.Click += new System.EventHandler(this.CopyPathToClipboard);
	// 
	// openFolderMenuItem
	// 
	openFolderMenuItem.Image = Zalnonor.SpatialManager.WinApp.Properties.Resources.folder;
	openFolderMenuItem.Name = StringTable.ctw(-2106663377);
	resources.ApplyResources(openFolderMenuItem, StringTable.ctw(-2106663377));
	openFolderMenuItem.Click += new System.EventHandler(this.OpenContainingFolder);
	// 
	// rightDockPanel
	// 
	rightDockPanel.ColorSchemeStyle = DevComponents.DotNetBar.eDotNetBarStyle.StyleManagerControlled;
	resources.ApplyResources(rightDockPanel, StringTable.ctw(-2106718133));
	rightDockPanel.Name = StringTable.ctw(-2106718133);
	rightDockPanel.Style.Alignment = System.Drawing.StringAlignment.Center;
	rightDockPanel.Style.BackColor1.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.BarBackground;
	rightDockPanel.Style.BorderColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.BarDockedBorder;
	rightDockPanel.Style.ForeColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.ItemText;
	rightDockPanel.Style.GradientAngle = 90;
	// 
	// rightDockItem
	// 
	rightDockItem.Control = rightDockPanel;
	rightDockItem.Name = StringTable.ctw(-2106663349);
	rightDockItem.Visible = false;
	// 
	// leftDockSite
	// 
	leftDockSite.AccessibleRole = System.Windows.Forms.AccessibleRole.Window;
	resources.ApplyResources(leftDockSite, StringTable.ctw(-2106718189));
	leftDockSite.DocumentDockContainer = new DevComponents.DotNetBar.DocumentDockContainer();
	leftDockSite.Name = StringTable.ctw(-2106718189);
	leftDockSite.TabStop = false;
	// 
	// rightDockSite
	// 
	rightDockSite.AccessibleRole = System.Windows.Forms.AccessibleRole.Window;
	resources.ApplyResources(rightDockSite, StringTable.ctw(-2106717415));
	rightDockSite.DocumentDockContainer = new DevComponents.DotNetBar.DocumentDockContainer();
	rightDockSite.Name = StringTable.ctw(-2106717415);
	rightDockSite.TabStop = false;
	// 
	// toolbarBottomDockSite
	// 
	toolbarBottomDockSite.AccessibleRole = System.Windows.Forms.AccessibleRole.Window;
	resources.ApplyResources(toolbarBottomDockSite, StringTable.ctw(-2106717431));
	toolbarBottomDockSite.Name = StringTable.ctw(-2106717431);
	toolbarBottomDockSite.TabStop = false;
	// 
	// toolbarLeftDockSite
	// 
	toolbarLeftDockSite.AccessibleRole = System.Windows.Forms.AccessibleRole.Window;
	resources.ApplyResources(toolbarLeftDockSite, StringTable.ctw(-2106717383));
	toolbarLeftDockSite.Name = StringTable.ctw(-2106717383);
	toolbarLeftDockSite.TabStop = false;
	// 
	// toolbarRightDockSite
	// 
	toolbarRightDockSite.AccessibleRole = System.Windows.Forms.AccessibleRole.Window;
	resources.ApplyResources(toolbarRightDockSite, StringTable.ctw(-2106717399));
	toolbarRightDockSite.Name = StringTable.ctw(-2106717399);
	toolbarRightDockSite.TabStop = false;
	// 
	// toolbarTopDockSite
	// 
	toolbarTopDockSite.AccessibleRole = System.Windows.Forms.AccessibleRole.Window;
	resources.ApplyResources(toolbarTopDockSite, StringTable.ctw(-2106717351));
	toolbarTopDockSite.Name = StringTable.ctw(-2106717351);
	toolbarTopDockSite.TabStop = false;
	// 
	// topDockSite
	// 
	topDockSite.AccessibleRole = System.Windows.Forms.AccessibleRole.Window;
	resources.ApplyResources(topDockSite, StringTable.ctw(-2106717367));
	topDockSite.DocumentDockContainer = new DevComponents.DotNetBar.DocumentDockContainer();
	topDockSite.Name = StringTable.ctw(-2106717367);
	topDockSite.TabStop = false;
	// 
	// exportMenuItem
	// 
	exportMenuItem.Name = StringTable.ctw(-2106663317);
	resources.ApplyResources(exportMenuItem, StringTable.ctw(-2106663317));
	// 
	// zoomMenuItem
	// 
	zoomMenuItem.Name = StringTable.ctw(-2106663288);
	resources.ApplyResources(zoomMenuItem, StringTable.ctw(-2106663288));
	// 
	// unlockLayersMenuItem
	// 
	unlockLayersMenuItem.Name = StringTable.ctw(-2106663256);
	resources.ApplyResources(unlockLayersMenuItem, StringTable.ctw(-2106663256));
	// 
	// refreshMapMenuItem
	// 
	refreshMapMenuItem.Name = StringTable.ctw(-2106663227);
	resources.ApplyResources(refreshMapMenuItem, StringTable.ctw(-2106663227));
	// 
	// lockLayersMenuItem
	// 
	lockLayersMenuItem.Name = StringTable.ctw(-2106663194);
	resources.ApplyResources(lockLayersMenuItem, StringTable.ctw(-2106663194));
	// 
	// mapContextMenu
	// 
	mapContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { saveMapMenuItem, tabContextSeparator4, LayerToolsMenu, invertSelectionMenuItem, createLayerMenuItem, TableListMenu, SelectionToolsMenu, tabContextSeparator1, SelectionMenu, SetCurrentLayerMenu, IsolateLayerMenu, TurnOffLayerMenu, SelectionLayersMenu, MenuSeparator, pointerModeMenuItem, zoomOutModeMenuItem, panModeMenuItem, showDataGridMenuItem, tabContextSeparator3, identifyModeMenuItem, zoomInModeMenuItem, tableInformationMenuItem, LayerListMenu, zoomToFullExtentMenuItem });
	mapContextMenu.Name = StringTable.ctw(-2106664704);
	resources.ApplyResources(mapContextMenu, StringTable.ctw(-2106664656));
	mapContextMenu.Opening += new System.ComponentModel.CancelEventHandler(this.RefreshMenuState);
	// 
	// saveMapMenuItem
	// 
	saveMapMenuItem.Image = Zalnonor.SpatialManager.WinApp.Properties.Resources.SaveSmall;
	saveMapMenuItem.Name = StringTable.ctw(-2106664613);
	resources.ApplyResources(saveMapMenuItem, StringTable.ctw(-2106664613));
	saveMapMenuItem.Click += new System.EventHandler(this.RequestSaveMap);
	// 
	// tabContextSeparator4
	// 
	tabContextSeparator4.Name = StringTable.ctw(-2106664581);
	resources.ApplyResources(tabContextSeparator4, StringTable.ctw(-2106664581));
	// 
	// LayerToolsMenu
	// 
	LayerToolsMenu.Image = Zalnonor.SpatialManager.WinApp.Properties.Resources.EraseSmall;
	LayerToolsMenu.Name = StringTable.ctw(-2106664547);
	resources.ApplyResources(LayerToolsMenu, StringTable.ctw(-2106664547));
	LayerToolsMenu.Click += new System.EventHandler(this.RefreshMenuStatus);
	// 
	// invertSelectionMenuItem
	// 
	invertSelectionMenuItem.Image = Zalnonor.SpatialManager.WinApp.Properties.Resources.InvertSmall;
	invertSelectionMenuItem.Name = StringTable.ctw(-2106664517);
	resources.ApplyResources(invertSelectionMenuItem, StringTable.ctw(-2106664517));
	invertSelectionMenuItem.Click += new System.EventHandler(this.InvertSelection);
	// 
	// createLayerMenuItem
	// 
	createLayerMenuItem.Image = Zalnonor.SpatialManager.WinApp.Properties.Resources.MakeLayerSmall;
	createLayerMenuItem.Name = StringTable.ctw(-2106664488);
	resources.ApplyResources(createLayerMenuItem, StringTable.ctw(-2106664488));
	createLayerMenuItem.Click += new System.EventHandler(this.OnCreateLayerFromSelectionClick);
	// 
	// TableListMenu
	// 
	TableListMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { mapSettingsMenuItem });
	TableListMenu.Image = Zalnonor.SpatialManager.WinApp.Properties.Resources.CopyToLayer;
	TableListMenu.Name = StringTable.ctw(-2106664454);
	resources.ApplyResources(TableListMenu, StringTable.ctw(-2106664454));
	TableListMenu.DropDownOpening += new System.EventHandler(this.RebuildTableMenu);
	// 
	// mapSettingsMenuItem
	// 
	mapSettingsMenuItem.Name = StringTable.ctw(-2106664938);
	resources.ApplyResources(mapSettingsMenuItem, StringTable.ctw(-2106664938));
	// 
	// SelectionToolsMenu
	// 
	SelectionToolsMenu.Image = Zalnonor.SpatialManager.WinApp.Properties.Resources.SpatialQuerySmall;
	SelectionToolsMenu.Name = StringTable.ctw(-2106664908);
	resources.ApplyResources(SelectionToolsMenu, StringTable.ctw(-2106664908));
	SelectionToolsMenu.Click += new System.EventHandler(this.RequestSpatialQuery);
	// 
	// tabContextSeparator1
	// 
	tabContextSeparator1.Name = StringTable.ctw(-2106664885);
	resources.ApplyResources(tabContextSeparator1, StringTable.ctw(-2106664885));
	// 
	// SelectionMenu
	// 
	SelectionMenu.Image = Zalnonor.SpatialManager.WinApp.Properties.Resources.Deselect16;
	SelectionMenu.Name = StringTable.ctw(-2106664851);
	resources.ApplyResources(SelectionMenu, StringTable.ctw(-2106664851));
	SelectionMenu.Click += new System.EventHandler(this.ClearSelection);
	// 
	// SetCurrentLayerMenu
	// 
	SetCurrentLayerMenu.Image = Zalnonor.SpatialManager.WinApp.Properties.Resources.SelectedLayers;
	SetCurrentLayerMenu.Name = StringTable.ctw(-2106664820);
	resources.ApplyResources(SetCurrentLayerMenu, StringTable.ctw(-2106664820));
	SetCurrentLayerMenu.Click += new System.EventHandler(this.SetCurrentLayer);
	// 
	// IsolateLayerMenu
	// 
	IsolateLayerMenu.Image = Zalnonor.SpatialManager.WinApp.Properties.Resources.Isolate;
	IsolateLayerMenu.Name = StringTable.ctw(-2106664794);
	resources.ApplyResources(IsolateLayerMenu, StringTable.ctw(-2106664794));
	IsolateLayerMenu.Click += new System.EventHandler(this.IsolateLayer);
	// 
	// TurnOffLayerMenu
	// 
	TurnOffLayerMenu.Image = Zalnonor.SpatialManager.WinApp.Properties.Resources.hide;
	TurnOffLayerMenu.Name = StringTable.ctw(-2106664707);
	resources.ApplyResources(TurnOffLayerMenu, StringTable.ctw(-2106664707));
	TurnOffLayerMenu.Click += new System.EventHandler(this.TurnOffLayer);
	// 
	// SelectionLayersMenu
	// 
	SelectionLayersMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { selectAllMenuItem });
	SelectionLayersMenu.Image = Zalnonor.SpatialManager.WinApp.Properties.Resources.SelectedLayers;
	SelectionLayersMenu.Name = StringTable.ctw(-2106664168);
	resources.ApplyResources(SelectionLayersMenu, StringTable.ctw(-2106664168));
	// 
	// selectAllMenuItem
	// 
	selectAllMenuItem.Name = StringTable.ctw(-2106664149);
	resources.ApplyResources(selectAllMenuItem, StringTable.ctw(-2106664149));
	// 
	// MenuSeparator
	// 
	MenuSeparator.Name = StringTable.ctw(-2106664114);
	resources.ApplyResources(MenuSeparator, StringTable.ctw(-2106664114));
	// 
	// pointerModeMenuItem
	// 
	pointerModeMenuItem.Image = Zalnonor.SpatialManager.WinApp.Properties.Resources.SelectSmall;
	pointerModeMenuItem.Name = StringTable.ctw(-2106664086);
	resources.ApplyResources(pointerModeMenuItem, StringTable.ctw(-2106664086));
	pointerModeMenuItem.Click += new System.EventHandler(this.SetPointerMode);
	// 
	// zoomOutModeMenuItem
	// 
	zoomOutModeMenuItem.Image = Zalnonor.SpatialManager.WinApp.Properties.Resources.SelectRadius;
	zoomOutModeMenuItem.Name = StringTable.ctw(-2106664053);
	resources.ApplyResources(zoomOutModeMenuItem, StringTable.ctw(-2106664053));
	zoomOutModeMenuItem.Click += new System.EventHandler(this.SetZoomOutMode);
	// 
	// panModeMenuItem
	// 
	panModeMenuItem.Image = Zalnonor.SpatialManager.WinApp.Properties.Resources.SelectArea;
	panModeMenuItem.Name = StringTable.ctw(-2106664024);
	resources.ApplyResources(panModeMenuItem, StringTable.ctw(-2106664024));
	panModeMenuItem.Click += new System.EventHandler(this.SetNavigateMode);
	// 
	// showDataGridMenuItem
	// 
	showDataGridMenuItem.Image = Zalnonor.SpatialManager.WinApp.Properties.Resources.Query;
	showDataGridMenuItem.Name = StringTable.ctw(-2106663985);
	resources.ApplyResources(showDataGridMenuItem, StringTable.ctw(-2106663985));
	showDataGridMenuItem.Click += new System.EventHandler(this.RequestDataGrid);
	// 
	// tabContextSeparator3
	// 
	tabContextSeparator3.Name = StringTable.ctw(-2106663955);
	resources.ApplyResources(tabContextSeparator3, StringTable.ctw(-2106663955));
	// 
	// identifyModeMenuItem
	// 
	identifyModeMenuItem.Image = Zalnonor.SpatialManager.WinApp.Properties.Resources.ZoomWindowSmall;
	identifyModeMenuItem.Name = StringTable.ctw(-2106664428);
	resources.ApplyResources(identifyModeMenuItem, StringTable.ctw(-2106664428));
	identifyModeMenuItem.Click += new System.EventHandler(this.SetIdentifyMode);
	// 
	// zoomInModeMenuItem
	// 
	zoomInModeMenuItem.Image = Zalnonor.SpatialManager.WinApp.Properties.Resources.ZoomPanSmall;
	zoomInModeMenuItem.Name = StringTable.ctw(-2106664395);
	resources.ApplyResources(zoomInModeMenuItem, StringTable.ctw(-2106664395));
	zoomInModeMenuItem.Click += new System.EventHandler(this.SetZoomInMode);
	// 
	// tableInformationMenuItem
	// 
	tableInformationMenuItem.Image = Zalnonor.SpatialManager.WinApp.Properties.Resources.ZoomExtensionSmall;
	tableInformationMenuItem.Name = StringTable.ctw(-2106664359);
	resources.ApplyResources(tableInformationMenuItem, StringTable.ctw(-2106664359));
	tableInformationMenuItem.Click += new System.EventHandler(this.ShowTableInfo);
	// 
	// LayerListMenu
	// 
	LayerListMenu.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { hideLabelsMenuItem });
	LayerListMenu.Image = Zalnonor.SpatialManager.WinApp.Properties.Resources.ZoomLayerSmall;
	LayerListMenu.Name = StringTable.ctw(-2106664325);
	resources.ApplyResources(LayerListMenu, StringTable.ctw(-2106664325));
	// 
	// hideLabelsMenuItem
	// 
	hideLabelsMenuItem.Name = StringTable.ctw(-2106664299);
	resources.ApplyResources(hideLabelsMenuItem, StringTable.ctw(-2106664299));
	// 
	// zoomToFullExtentMenuItem
	// 
	zoomToFullExtentMenuItem.Image = Zalnonor.SpatialManager.WinApp.Properties.Resources.ZoomSelectionSmall;
	zoomToFullExtentMenuItem.Name = StringTable.ctw(-2106664270);
	resources.ApplyResources(zoomToFullExtentMenuItem, StringTable.ctw(-2106664270));
	zoomToFullExtentMenuItem.Click += new System.EventHandler(this.ResetMapExtent);
	// 
	// exportMapMenuItem
	// 
	exportMapMenuItem.Name = StringTable.ctw(-2106664248);
	resources.ApplyResources(exportMapMenuItem, StringTable.ctw(-2106664248));
	// 
	// dataGrid
	// 
	resources.ApplyResources(dataGrid, StringTable.ctw(-2106664205));
	dataGrid.Name = StringTable.ctw(-2106664205);
	// 
	// FeatureGridPanel
	// 
	this.AllowDrop = true;
	resources.ApplyResources(this, StringTable.ctw(-2106698904));
	this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
	this.Controls.Add(dockSiteCenter);
	this.Controls.Add(rightDockSite);
	this.Controls.Add(leftDockSite);
	this.Controls.Add(topDockSite);
	this.Controls.Add(bottomDockSite);
	this.Controls.Add(toolbarLeftDockSite);
	this.Controls.Add(toolbarRightDockSite);
	this.Controls.Add(toolbarTopDockSite);
	this.Controls.Add(toolbarBottomDockSite);
	this.Name = StringTable.ctw(-2106661611);
	this.DragDrop += new System.Windows.Forms.DragEventHandler(this.HandleFilesDropped);
	this.DragEnter += new System.Windows.Forms.DragEventHandler(this.AllowCopyDrag);
	bottomDockSite.ResumeLayout(false);
	((System.ComponentModel.ISupportInitialize)dataGridBar).EndInit();
	dataGridBar.ResumeLayout(false);
	leftDockPanel.ResumeLayout(false);
	dockSiteCenter.ResumeLayout(false);
	((System.ComponentModel.ISupportInitialize)dockBar).EndInit();
	dockBar.ResumeLayout(false);
	tabStripMenu.ResumeLayout(false);
	mapContextMenu.ResumeLayout(false);
	this.ResumeLayout(false);
  }
}
