/*
 * Keeps the main window's ribbon, status bar and docks in step with the map view. Most commands
 * and map events end by calling one or more Refresh methods, which read the active tab and its
 * active layer afresh each time instead of keeping copies. Long work is wrapped in
 * SetBusyState(true) and SetBusyState(false) inside try/finally, and the isProcessing flag it sets
 * makes closing and save requests refuse while work runs. Options flow from the user settings into
 * the map view at load through ApplySettings, and back from the view into the settings at closing.
 * Command line files, drops, the open dialog and a second start of the program all end in
 * OpenFiles.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Windows.Forms;
using DevComponents.DotNetBar;
using DevComponents.Editors;
using Zalnonor.Common;
using Zalnonor.Common.Procedures;
using Zalnonor.Common.UI.Dialogs;
using Zalnonor.DotNetMap.Data.Providers;
using Zalnonor.DotNetMap.Geometries;
using Zalnonor.DotNetMap.Map.Layers;
using Zalnonor.DotNetMap.UI.DataSources;
using Zalnonor.DotNetMap.UI.Forms;
using Zalnonor.SpatialManager.Common;
using Zalnonor.SpatialManager.Common.UI.Controls;
using Zalnonor.SpatialManager.DataSources;
using Zalnonor.SpatialManager.DataSources.UI.Controls;
using Zalnonor.SpatialManager.WinApp.Properties;
using Zalnonor.SpatialManager.WinApp.Workspaces;

/// <summary>
/// The members of the main window that its constructor wires and its buttons call: the map view's
/// events shown in the status bar, the properties dock and the button states; the commands of the
/// map view, the layers panel and the data sources browser; the window's start and close.
/// </summary>
internal sealed partial class MainForm
{
    /// <summary>The map tab the commands act on, or null when no map is open.</summary>
    private MapWorkspaceControl ActiveMap
    {
        get
        {
            // Every command reads the active tab through this property, so no copy of the tab is
            // held that could fall behind when the user switches tabs.
            return this.MapView.SelectedMapTab;
        }
    }

    /// <summary>The active layer of the active map when it is a feature layer.</summary>
    private FeatureLayer ActiveFeatureLayer
    {
        get
        {
            // A tile or other non-feature active layer fails the as cast and yields null, so
            // commands that need feature data switch off even though a layer is active; no open
            // map gives null as well.
            return this.ActiveMap == null ? null : this.ActiveMap.GetActiveLayer() as FeatureLayer;
        }
    }

    /// <summary>
    /// Called by Program after an error was shown: the operation that failed is over, so the
    /// window leaves its busy state and reads its state again.
    /// </summary>
    internal void RecoverFromError(bool reset)
    {
        // The window is reset only when asked and only while it still exists; RefreshAll then
        // enables each button by the state found now rather than the state before the failed
        // operation.
        if (reset && !this.IsDisposed)
        {
            this.isProcessing = false;
            this.SetBusyState(false);
            this.RefreshAll();
        }
    }

    #region Window start and close

    /// <summary>Restores the window bounds and the dock layout saved on the last close.</summary>
    private void OnMainFormLoad(object sender, EventArgs e)
    {
        AppUserSettings settings = this.appControl.UserSettings;
        // isRestoring keeps OnMainFormResize from recording the bounds and states set below as the
        // user's own choice; it has to be cleared before previousWindowState is taken from the
        // restored state.
        this.isRestoring = true;
        Size size = settings.GetWindowSize();
        // A zero width or height means no bounds were stored, so the window keeps the start
        // position it was designed with; only a size positive in both directions moves and sizes
        // it.
        if (size.Width > 0 && size.Height > 0)
        {
            this.StartPosition = FormStartPosition.Manual;
            this.Location = settings.GetWindowLocation();
            this.Size = size;
        }
        if (settings.GetWindowMaximized())
        {
            this.WindowState = FormWindowState.Maximized;
        }
        // previousWindowState is what leaving full screen returns to, so a window that comes back
        // maximized also leaves full screen maximized.
        this.previousWindowState = this.WindowState;
        this.isRestoring = false;
        if (this.appControl.AppLayoutFile != null && this.appControl.AppLayoutFile.Exists)
        {
            try
            {
                // Reads back the file that OnMainFormClosing writes with SaveLayout; only an XML
                // error is caught here, so other failures in reading it still reach the caller.
                this.dotNetBarManager1.LoadLayout(this.appControl.AppLayoutFile.FullName);
            }
            catch (System.Xml.XmlException)
            {
                // A damaged layout file is left for the default layout.
            }
        }
        // The browser and task manager are given appControl's lists and connection manager;
        // SaveDataSources later saves appControl's lists whenever a node is deleted, edited or
        // renamed.
        this.dataSourcesBrowser.UserDataSources = this.appControl.DataSources;
        this.dataSourcesBrowser.ShortCuts = this.appControl.ShortCuts;
        this.taskManager.ProviderManager = this.appControl.CnnManager;
        this.taskManager.Tasks = this.appControl.Tasks;
        // ApplySettings ends with RefreshViewState, so the ribbon's toggles, combos and colour
        // pickers show the options just read.
        this.ApplySettings();
    }

    /// <summary>The map view takes its options from the user settings.</summary>
    private void ApplySettings()
    {
        AppUserSettings settings = this.appControl.UserSettings;
        this.dataSourcesBrowser.DefaultOpenMode = settings.GetDatasourcesDefaultOpenMode();
        this.MapView.FeatureSymbolId = settings.GetMapFeatureSymbolId();
        this.MapView.GridToMapBehaviour = settings.GetGridToMapSelectionBehaviour();
        this.MapView.SelectionScope = settings.GetMapSelectionLayerScope();
        this.MapView.SelectionMethods = settings.GetMapAreaSelectionMethod();
        this.MapView.RenderSmoothing = settings.GetMapSmoothingMode();
        this.MapView.AutoScrollLayers = settings.GetAutoScrollLayerDataGrid();
        // Colours are stored as ARGB integers: Color.FromArgb(int) restores them with alpha, and
        // OnMainFormClosing writes them back with ToArgb, so each value survives the round trip;
        // for example opaque white is stored as -1.
        this.MapView.MapBackColor = Color.FromArgb(settings.GetMapBackgroundColor());
        this.MapView.FeatureFillColor = Color.FromArgb(settings.GetMapFeatureBackgroundColor());
        this.MapView.FeatureLineColor = Color.FromArgb(settings.GetMapFeatureLineColor());
        this.RefreshViewState();
    }

    /// <summary>The files given on the command line are opened once the window is shown.</summary>
    private void OnMainFormShown(object sender, EventArgs e)
    {
        // The pending list is copied and emptied before anything is opened, so each file is opened
        // once and OpenFiles enumerates a list of its own.
        List<string> files = new List<string>(this.filesToOpen);
        this.filesToOpen.Clear();
        this.OpenFiles(files);
        this.RefreshAll();
    }

    /// <summary>
    /// Asks before unsaved maps are lost, then saves the window state and the layouts.
    /// </summary>
    private void OnMainFormClosing(object sender, FormClosingEventArgs e)
    {
        // While an operation runs the close is refused outright, with no message; isProcessing is
        // set by SetBusyState.
        if (this.isProcessing)
        {
            e.Cancel = true;
            return;
        }
        // The user is asked only when some tab is modified; a Cancel from SaveModifiedLayers stops
        // the close before any setting is written, so a cancelled close leaves the stored settings
        // as they were.
        if (this.MapView.HasModifiedTab && this.SaveModifiedLayers(this.MapView.MapTabs, true) == DialogResult.Cancel)
        {
            e.Cancel = true;
            return;
        }
        // From here on OnTempFileCreated ignores new argument files, so nothing is opened into a
        // window that is closing.
        this.isClosing = true;
        AppUserSettings settings = this.appControl.UserSettings;
        settings.SetWindowMaximized(this.WindowState == FormWindowState.Maximized);
        // When the window is maximized or minimized, Bounds holds that size, so RestoreBounds, the
        // normal size, is saved instead; for example a window maximized after being 800 by 600
        // stores 800 by 600 with maximized true, and OnMainFormLoad applies the size and then
        // maximizes.
        Rectangle bounds = this.WindowState == FormWindowState.Normal ? this.Bounds : this.RestoreBounds;
        settings.SetWindowLocation(bounds.Location);
        settings.SetWindowSize(bounds.Size);
        settings.SetRestoreBoundsLocation(this.RestoreBounds.Location);
        settings.SetRestoreBoundsSize(this.RestoreBounds.Size);
        settings.SetGridToMapSelectionBehaviour(this.MapView.GridToMapBehaviour);
        settings.SetMapSelectionLayerScope(this.MapView.SelectionScope);
        settings.SetMapAreaSelectionMethod(this.MapView.SelectionMethods);
        settings.SetMapSmoothingMode(this.MapView.RenderSmoothing);
        settings.SetAutoScrollLayerDataGrid(this.MapView.AutoScrollLayers);
        settings.SetMapBackgroundColor(this.MapView.MapBackColor.ToArgb());
        settings.SetMapFeatureBackgroundColor(this.MapView.FeatureFillColor.ToArgb());
        settings.SetMapFeatureLineColor(this.MapView.FeatureLineColor.ToArgb());
        // The settings are saved before the layouts, so a failure in writing a layout still leaves
        // the window and map options stored.
        settings.Save();
        if (this.appControl.AppLayoutFile != null)
        {
            // Unlike the load, the save needs only a file object, not an existing file, so the
            // first close creates the layout file.
            this.dotNetBarManager1.SaveLayout(this.appControl.AppLayoutFile.FullName);
        }
        // The map view's docks keep a layout of their own, apart from the main bars' layout file.
        this.MapView.SaveDockLayout();
    }

    private void OnMainFormResize(object sender, EventArgs e)
    {
        // Only states the user chose are remembered: not the ones set while restoring at load, not
        // the maximize forced by full screen, and never Minimized, so leaving full screen can't
        // return to a minimized window.
        if (!this.isRestoring && !this.isFullScreen && this.WindowState != FormWindowState.Minimized)
        {
            this.previousWindowState = this.WindowState;
        }
    }

    /// <summary>A dock bar shown or hidden (also by its own close button), or another tab brought to its front.</summary>
    private void OnDockBarChanged(object sender, EventArgs e) => this.RefreshViewState();

    private void OnBarUndock(object sender, EventArgs e)
    {
        // Any sender other than a Bar is ignored; a bar gets its layout recalculated after leaving
        // the dock.
        Bar bar = sender as Bar;
        if (bar != null)
        {
            bar.RecalcLayout();
        }
    }

    /// <summary>
    /// A file of arguments written by another start of the program: its files are opened here,
    /// on the window's thread, and the file is removed.
    /// </summary>
    private void OnTempFileCreated(object sender, FileSystemEventArgs e)
    {
        // The watcher raises this on another thread; once closing has begun, or before the window
        // has a handle, BeginInvoke below could not be used, so the file is left unread.
        if (this.isClosing || !this.IsHandleCreated)
        {
            return;
        }
        string text;
        try
        {
            // The watcher reports the file once it is created, which can be before its text is in.
            text = File.ReadAllText(e.FullPath);
            // Up to 50 more reads 20 ms apart, about one second in all, while the file is still
            // empty; text still empty after that splits into no files and nothing opens.
            for (int wait = 0; wait < 50 && text.Length == 0; wait++)
            {
                System.Threading.Thread.Sleep(20);
                text = File.ReadAllText(e.FullPath);
            }
            // The file is removed once read, so the same arguments are not taken again; an IO
            // error in any read or in the deletion drops the request silently.
            File.Delete(e.FullPath);
        }
        catch (IOException)
        {
            return;
        }
        // UpdateChecker.WriteArgumentsFile joins the arguments with this separator.
        string[] files = text.Split(new[] { StringTable.ctw(-2106690526) }, StringSplitOptions.RemoveEmptyEntries);
        // BeginInvoke passes the opening to the window's thread and returns at once, so the
        // watcher's thread is not held while the maps load.
        this.BeginInvoke(new VoidAction(() => this.OpenFiles(files)));
    }

    /// <summary>Opens each file as a layer in a map tab of its own.</summary>
    private void OpenFiles(IEnumerable<string> files)
    {
        // Each file gets its own busy state, cleared in finally even when OpenMapFile throws; such
        // an exception leaves the loop, so the files after it are not opened and the final
        // RefreshAll is not reached.
        foreach (string file in files)
        {
            this.SetBusyState(true);
            try
            {
                this.MapView.OpenMapFile(this.appControl, new FileAdapter(file));
            }
            finally
            {
                this.SetBusyState(false);
            }
        }
        this.RefreshAll();
    }

    #endregion

    #region State of the window

    /// <summary>While busy the commands are off, the cursor waits and the progress bar shows.</summary>
    private void SetBusyState(bool busy)
    {
        // isProcessing is the flag read by OnMainFormClosing and OnSaveRequested; the whole ribbon
        // is disabled so no command starts while another is running.
        this.isProcessing = busy;
        this.UseWaitCursor = busy;
        this.Cursor = busy ? Cursors.WaitCursor : Cursors.Default;
        this.ribbonControl1.Enabled = !busy;
        this.progressBarItem1.Visible = busy;
        // Leaving the busy state resets the bar and writes Ready over whatever the work last
        // showed; a caller that wants a final message, as OnProcedureFinished does, has to set it
        // after this call.
        if (!busy)
        {
            this.progressBarItem1.Value = 0;
            this.StatusLabel.Text = Resources.strReady;
        }
    }

    private void RefreshAll()
    {
        // Each step reads the active tab and layer again, which makes RefreshAll the one call that
        // brings the whole window in line after any change; UpdateLayerTools, last, also records
        // the active feature layer's id used by paste.
        this.RefreshLayerList();
        this.RefreshInfo();
        this.RefreshEditButtons();
        this.RefreshItemButtons();
        this.RefreshSelectionButtons();
        this.RefreshViewButtons();
        this.RefreshLayerButtons();
        this.RefreshViewState();
        this.UpdateLayerTools(this.ActiveFeatureLayer);
    }

    /// <summary>The layers panel shows the layers of the active map.</summary>
    private void RefreshLayerList()
    {
        if (this.layerInfoPanel != null)
        {
            // Null, with no map open, clears the panel.
            this.layerInfoPanel.CurrentMap = this.ActiveMap == null ? null : this.ActiveMap.GetMapControl();
        }
    }

    /// <summary>The title shows the map's name; the scale label its extent's width.</summary>
    private void RefreshInfo()
    {
        string product = AssemblyAttributes.AssemblyProduct(System.Reflection.Assembly.GetExecutingAssembly());
        // The title is the product name from the assembly attribute, followed by the map name when
        // a map is open, for example the product name, a dash and Map1.
        this.Text = this.ActiveMap == null ? product : product + " - " + this.ActiveMap.GetMapName();
        // A map of tile layers alone has no extent of its own.
        BoundingBox extent = this.ActiveMap == null ? null : this.ActiveMap.GetMapExtent();
        // The width of the extent in map units with group separators and no decimals: 12345.6
        // shows as 12,346 under an English culture. A null extent empties the label.
        this.ScaleLabel.Text = extent == null ? string.Empty : extent.Width.ToString("N0", System.Globalization.CultureInfo.CurrentCulture);
    }

    /// <summary>Edition commands need an active feature layer that is not read only.</summary>
    private void RefreshEditButtons()
    {
        // These buttons follow only whether the active layer is a feature layer; with no map open
        // the property is null and all of them are off.
        bool layer = this.ActiveFeatureLayer != null;
        this.buttonItem9.Enabled = layer;
        this.buttonItem32.Enabled = layer;
        this.buttonItem33.Enabled = layer;
        this.buttonItem34.Enabled = layer;
        this.buttonItem42.Enabled = layer;
        this.buttonItem54.Enabled = layer;
        this.buttonItem19.Enabled = layer;
    }

    /// <summary>The layer commands need an active layer.</summary>
    private void RefreshItemButtons()
    {
        // Two tiers: any active layer, tile layers included, enables the general layer buttons,
        // while the feature buttons and the symbol gallery need a feature layer; buttonItem69
        // needs only an open map.
        bool layer = this.ActiveMap != null && this.ActiveMap.GetActiveLayer() != null;
        bool feature = this.ActiveFeatureLayer != null;
        this.buttonItem16.Enabled = layer;
        this.buttonItem56.Enabled = layer;
        this.buttonItem57.Enabled = layer;
        this.buttonItem68.Enabled = layer;
        this.buttonItem69.Enabled = this.ActiveMap != null;
        this.buttonItem29.Enabled = feature;
        this.buttonItem38.Enabled = feature;
        this.buttonItem39.Enabled = feature;
        this.buttonItem40.Enabled = feature;
        this.buttonItem41.Enabled = feature;
        this.galleryContainer1.Enabled = feature;
    }

    /// <summary>The selection commands need selected features.</summary>
    private void RefreshSelectionButtons()
    {
        // A selection count above zero enables the selection buttons; buttonItem28 follows the
        // active feature layer instead, selection or not.
        bool selection = this.ActiveMap != null && this.ActiveMap.GetSelectedFeatures().Count > 0;
        this.buttonItem10.Enabled = selection;
        this.buttonItem17.Enabled = selection;
        this.buttonItem18.Enabled = selection;
        this.buttonItem27.Enabled = selection;
        this.buttonItem30.Enabled = selection;
        this.buttonItem35.Enabled = selection;
        this.buttonItem36.Enabled = selection;
        this.buttonItem37.Enabled = selection;
        this.buttonItem28.Enabled = this.ActiveFeatureLayer != null;
    }

    /// <summary>The map commands need an open map.</summary>
    private void RefreshViewButtons()
    {
        bool map = this.ActiveMap != null;
        // The array holds the buttons that follow an open map; a button left out of it is not
        // switched with the map.
        foreach (ButtonItem button in new[] { this.buttonItem3, this.buttonItem4, this.buttonItem5, this.buttonItem6, this.buttonItem7, this.buttonItem8, this.buttonItem11, this.buttonItem12, this.buttonItem13, this.buttonItem14, this.buttonItem15, this.buttonItem20, this.buttonItem24, this.buttonItem25, this.buttonItem26, this.buttonItem31 })
        {
            button.Enabled = map;
        }
        this.colorPickerDropDown3.Enabled = map;
    }

    /// <summary>The layers panel can be undocked when its layers overflow it.</summary>
    private void RefreshLayerButtons()
    {
        // The undock button needs the layers panel to be hosted in its container and a map to be
        // open.
        this.buttonItem58.Enabled = this.controlContainerItem1.Control != null && this.ActiveMap != null;
    }

    /// <summary>The checked state of the mode and option buttons and the combos follow the map view.</summary>
    private void RefreshViewState()
    {
        // A dock button shows checked only when its tab is the front tab of a visible bar, which
        // is exactly when ToggleDock would hide it on the next press.
        this.buttonItem21.Checked = IsInFront(this.bar1, this.dockContainerItem1);
        this.buttonItem22.Checked = IsInFront(this.bar1, this.dockContainerItem2);
        this.buttonItem23.Checked = IsInFront(this.bar2, this.dockContainerItem4);
        // Drag and Click are separate values, so at most one of the two selection buttons shows
        // checked.
        this.buttonItem25.Checked = this.MapView.SelectionMethods == MapControlSelectionMethods.Drag;
        this.buttonItem26.Checked = this.MapView.SelectionMethods == MapControlSelectionMethods.Click;
        this.buttonItem59.Checked = this.MapView.FeatureFillEnabled;
        this.buttonItem60.Checked = this.MapView.RenderSmoothing == SmoothingMode.AntiAlias;
        this.buttonItem61.Checked = this.MapView.AutoScrollLayers;
        this.buttonItem66.Checked = this.isFullScreen;
        // The combos are matched by each item's Tag, so their text and order can change while the
        // value still picks the right item.
        this.SelectComboItem(this.comboBoxItem1, this.MapView.GridToMapBehaviour);
        this.SelectComboItem(this.comboBoxItem2, this.MapView.SelectionScope);
        this.colorPickerDropDown1.SelectedColor = this.MapView.FeatureFillColor;
        this.colorPickerDropDown2.SelectedColor = this.MapView.FeatureLineColor;
        this.colorPickerDropDown4.SelectedColor = this.MapView.MapBackColor;
    }

    private void SelectComboItem(ComboBoxItem combo, object value)
    {
        // Equals compares the boxed enum values by value. Every matching item is chosen in turn,
        // so with duplicate tags the last wins; a value that matches no item leaves the combo as
        // it was.
        for (int i = 0; i < combo.Items.Count; i++)
        {
            if (Equals(((ComboItem)combo.Items[i]).Tag, value))
            {
                combo.SelectedIndex = i;
            }
        }
    }

    /// <summary>The layer tab's group is titled by the active layer, whose id the commands use.</summary>
    private void UpdateLayerTools(Layer layer)
    {
        // With no layer the group title is cleared but the last id is kept, so activeLayerId
        // changes here only when a layer is given.
        this.ribbonTabItemGroup1.GroupTitle = layer == null ? null : layer.Name;
        if (layer != null)
        {
            // activeLayerId is the layer OnPasteFeaturesClick pastes into.
            this.activeLayerId = layer.Id;
        }
    }

    #endregion

    #region Map view events

    /// <summary>An operation ended: its message goes to the status bar, a failure to a message box.</summary>
    private void OnSourceAdded(object sender, OperationEventArgs e)
    {
        // The message is shown in every case; only an operation that neither succeeded nor was
        // cancelled also gets a message box, with its details on a second line.
        this.StatusLabel.Text = e.Message();
        if (!e.Succeeded() && !e.Cancelled())
        {
            OcMessageBox.Show(this, e.Message() + Environment.NewLine + e.Details(), OcMessageBoxType.Warning, OcMessageBoxButtons.OK);
        }
        this.RefreshAll();
    }

    private void OnLayerStateChanged(object sender, EventArgs e)
    {
        this.RefreshItemButtons();
        this.RefreshEditButtons();
        this.UpdateLayerTools(this.ActiveFeatureLayer);
    }

    private void OnLayerRemoved(object sender, EventArgs e) => this.RefreshAll();

    private void OnMapTabClosed(object sender, ContextCancelEventArgs e) => this.RefreshAll();

    private void OnExtentChanged(object sender, EventArgs e) => this.RefreshInfo();

    private void OnLayerCreated(object sender, EventArgs e) => this.RefreshAll();

    /// <summary>
    /// Removing a source refreshes only the panel and the layer buttons, not the title or the
    /// selection buttons.
    /// </summary>
    private void OnSourceRemoved(object sender, EventArgs e)
    {
        this.RefreshLayerList();
        this.RefreshItemButtons();
    }

    /// <summary>Each processed feature moves the progress bar.</summary>
    private void OnFeatureProcessed(object sender, Zalnonor.DotNetMap.Data.Providers.FeatureProcessedEventArgs e) => this.ShowProgress(e.Position, e.TotalCount);

    private void OnFeatureProgress(object sender, FeatureProgressEventArgs e)
    {
        // The resource format receives the position, the total and the layer name in that order;
        // for example 250, 1000 and a layer named Roads fill its slots 0, 1 and 2.
        this.StatusLabel.Text = string.Format(System.Globalization.CultureInfo.CurrentCulture, Resources.strLoading0Of1FeaturesInLayer, e.GetPosition(), e.GetTotal(), e.GetLayerName());
        this.ShowProgress(e.GetPosition(), e.GetTotal());
        this.AskLoadingCancel(e);
    }

    private void OnStepStarted(object sender, Zalnonor.DotNetMap.Data.Providers.StepStartedEventArgs e)
    {
        this.StatusLabel.Text = e.Message;
        // DoEvents lets the label repaint while the step holds the window's thread; it also
        // handles other queued messages, and the busy state keeps the ribbon disabled meanwhile.
        Application.DoEvents();
    }

    private void OnFeatureUpdated(object sender, Zalnonor.DotNetMap.Data.Providers.FeatureProcessedEventArgs e)
    {
        this.progressBarItem1.Visible = false;
        this.StatusLabel.Text = Resources.strReady;
    }

    private void ShowProgress(long position, long total)
    {
        this.progressBarItem1.Visible = total > 0;
        // The maximum is held between 1 and int.MaxValue: a total of 0 gives 1 (the bar is hidden
        // then anyway), and a total of 5,000,000,000 gives 2,147,483,647.
        this.progressBarItem1.Maximum = (int)Math.Min(int.MaxValue, Math.Max(total, 1));
        // The value is capped at the maximum, so position 120 of a total of 100 shows a full bar
        // instead of being out of range.
        this.progressBarItem1.Value = (int)Math.Min(position, this.progressBarItem1.Maximum);
        Application.DoEvents();
    }

    /// <summary>Raised when the map's selection changed: the edition and selection commands follow it.</summary>
    private void OnSelectionChanged(object sender, EventArgs e)
    {
        this.RefreshEditButtons();
        this.RefreshSelectionButtons();
    }

    private void OnSymbolsChanged(object sender, EventArgs e) => this.UpdateLayerTools(this.ActiveFeatureLayer);

    private void OnExportEnded(object sender, EventArgs e) => this.RefreshSelectionButtons();

    /// <summary>The properties dock shows the information of the object that asks.</summary>
    private void OnInfoRequested(object sender, EventArgs e)
    {
        Zalnonor.SpatialManager.Common.Information.IObjectInformation information = sender as Zalnonor.SpatialManager.Common.Information.IObjectInformation;
        if (information != null)
        {
            this.objectProperties.Information = information;
        }
    }

    private void OnDataGridRequested(object sender, EventArgs e) => this.MapView.ShowDataGridDock();

    private void OnDragCompleted(object sender, EventArgs e) => this.RefreshSelectionButtons();

    /// <summary>Files dropped on the map are opened as layers.</summary>
    private void OnFileDropped(object sender, FileDropEventArgs e) => this.OpenFiles(e.GetFiles());

    private void OnMapViewChanged(object sender, EventArgs e) => this.RefreshAll();

    private void OnActiveLayerChanged(object sender, EventArgs e) => this.RefreshEditButtons();

    private void OnMapLoaded(object sender, EventArgs e) => this.RefreshAll();

    private void OnMapUnloaded(object sender, EventArgs e) => this.RefreshAll();

    private void OnMapChanged(object sender, EventArgs e) => this.RefreshSelectionButtons();

    private void OnSaveRequested(object sender, ContextCancelEventArgs e) => e.Cancel = this.isProcessing;

    private void OnSaveAsRequested(object sender, ContextCancelEventArgs e) => this.RefreshAll();

    private void OnMapTitleChanged(object sender, EventArgs e) => this.RefreshInfo();

    private void OnProjectChanged(object sender, EventArgs e) => this.RefreshInfo();

    /// <summary>The extent the map asks for is shown in the scale label once complete.</summary>
    private void OnExtentRequested(object sender, ExtentEventArgs e)
    {
        // Only a complete request updates the label; an incomplete one leaves the last width in
        // place.
        if (e.IsComplete())
        {
            this.ScaleLabel.Text = e.GetExtent().Width.ToString("N0", System.Globalization.CultureInfo.CurrentCulture);
        }
    }

    private void OnOpenRequested(object sender, EventArgs e)
    {
        this.RefreshInfo();
        this.RefreshSelectionButtons();
    }

    /// <summary>A long procedure starts: the window is busy and its progress shows.</summary>
    private void OnProcedureStarted(object sender, ProgressiveProcedureEventArgs e)
    {
        this.SetBusyState(true);
        // The start also shows the procedure's first progress, through the same handler the later
        // updates use.
        this.OnProcedureProgress(sender, e);
    }

    private void OnProcedureProgress(object sender, ProgressiveProcedureEventArgs e)
    {
        ProgressiveProcedureInfo info = e.ProcedureProgress;
        // The message is preferred; an empty or null message falls back to the procedure's title.
        this.StatusLabel.Text = string.IsNullOrEmpty(info.Message) ? info.Title : info.Message;
        this.progressBarItem1.Visible = info.ShowProgress;
        if (info.ShowProgress)
        {
            this.progressBarItem1.Minimum = info.Minimum;
            // Minimum and maximum are set before the value, and the maximum is kept at least one
            // above the minimum so the range is never empty: minimum 0 and maximum 0 give a
            // maximum of 1.
            this.progressBarItem1.Maximum = Math.Max(info.Minimum + 1, info.Maximum);
            this.progressBarItem1.Value = info.Value;
        }
        Application.DoEvents();
    }

    private void OnProcedureFinished(object sender, ProgressiveProcedureEventArgs e)
    {
        // SetBusyState(false) writes Ready first, so the procedure's last message, when it has
        // one, has to be set after it to stay visible.
        this.SetBusyState(false);
        // The args, or their progress, may be null; in that case Ready stays in the label.
        if (e != null && e.ProcedureProgress != null && !string.IsNullOrEmpty(e.ProcedureProgress.Message))
        {
            this.StatusLabel.Text = e.ProcedureProgress.Message;
        }
        this.RefreshAll();
    }

    private void OnSymbolAdded(object sender, LayerEventArgs2 e) => this.UpdateLayerTools(this.ActiveFeatureLayer);

    private void OnDataSourceValidating(object sender, DataSourceValidatingEventArgs e)
    {
        this.StatusLabel.Text = e.Message;
        Application.DoEvents();
    }

    private void OnViewRefreshed(object sender, EventArgs e) => this.RefreshViewButtons();

    /// <summary>A map tab is about to close: its state is read again.</summary>
    private void OnMapTabClosing(object sender, ContextCancelEventArgs e)
    {
        // Closing a tab ends any busy state before the window reads its state again, so a tab
        // closed during work does not leave the ribbon disabled.
        this.SetBusyState(false);
        this.RefreshAll();
    }

    private void OnLayerDescriptionChanged(object sender, EventArgs e) => this.RefreshSelectionButtons();

    private void OnSelectionSynced(object sender, EventArgs e)
    {
        this.RefreshSelectionButtons();
        this.RefreshEditButtons();
    }

    private void OnAutoRefreshToggled(object sender, EventArgs e) => this.RefreshEditButtons();

    #endregion

    #region Layers panel

    /// <summary>The layers panel's content outgrew it: it can be undocked.</summary>
    private void OnPanelStateChanged(object sender, EventArgs e) => this.RefreshLayerButtons();

    private void OnPanelVisibleChanged(object sender, EventArgs e) => this.RefreshLayerButtons();

    private void OnPanelClick(object sender, EventArgs e)
    {
        DockableForm form = sender as DockableForm;
        // A click undocks the panel only when it is docked and its content overflows; a floating
        // panel or one that fits stays as it is.
        if (form != null && form.IsDocked() && form.HasOverflow())
        {
            form.Undock();
        }
    }

    private void OnPanelDeactivate(object sender, EventArgs e) => this.RefreshLayerButtons();

    private void OnShowLayerInfo(object sender, EventArgs e) => this.objectProperties.Information = this.layerInfoPanel;

    private void OnUpdateLayerInfo(object sender, EventArgs e)
    {
        // The dock is assigned again only when it already shows the layers panel, so an update of
        // the panel never replaces other information the dock is showing.
        if (this.objectProperties.Information == this.layerInfoPanel)
        {
            this.objectProperties.Information = this.layerInfoPanel;
        }
    }

    /// <summary>The layer picked in the layers panel becomes the active layer of the map.</summary>
    private void OnSelectedLayerChanged(object sender, EventArgs e)
    {
        Layer layer = this.layerInfoPanel.SelectedLayer;
        // Unlike UpdateLayerTools, which keeps the last id when given no layer, this resets the id
        // to Guid.Empty when nothing is picked.
        this.activeLayerId = layer == null ? Guid.Empty : layer.Id;
        // Only a render layer can become the map's active layer; any picked layer still titles the
        // layer group through UpdateLayerTools.
        if (layer is RenderLayer && this.ActiveMap != null)
        {
            this.ActiveMap.SetActiveLayer((RenderLayer)layer);
        }
        this.RefreshItemButtons();
        this.RefreshEditButtons();
        this.UpdateLayerTools(layer);
    }

    #endregion

    #region Data sources browser

    /// <summary>Opens the feature class of a node as a layer of the active map (or a new one).</summary>
    private void OpenFeatureClass(IFeatureClassNode node)
    {
        if (node == null || node.Connection == null)
        {
            return;
        }
        // The owner's type decides how the connection is referenced, tested in this order: a
        // shortcut owner gives Shortcut, a user data source gives UserDataSource, any other owner
        // or none gives FilePath.
        ConnectionReferenceTypes referenceType = node.Owner is Zalnonor.SpatialManager.DataSources.Shortcut ? ConnectionReferenceTypes.Shortcut : node.Owner is UserDataSource ? ConnectionReferenceTypes.UserDataSource : ConnectionReferenceTypes.FilePath;
        Guid ownerId = node.Owner == null ? Guid.Empty : node.Owner.Id;
        // A file node's feature class is the one of its connection's first schema, as in DataSourceSelectionForm.
        FeatureClassNode featureClass = node as FeatureClassNode;
        // A node that isn't a FeatureClassNode names no class, so its connection is opened, if
        // closed, just to read the first class of the first schema, and closed again afterwards; a
        // connection that was already open is left open.
        bool closed = featureClass == null && node.Connection.State == ConnectionState.Closed;
        if (closed)
        {
            node.Connection.Open();
        }
        // Schemas[0] and FeatureClasses[0]: for a file node, the first schema and the first
        // feature class in it.
        string schema = featureClass == null ? node.Connection.Schemas[0].Name : featureClass.Schema.Name;
        string table = featureClass == null ? node.Connection.Schemas[0].FeatureClasses[0].Name : featureClass.FeatureClass.Name;
        if (closed)
        {
            node.Connection.Close();
        }
        this.SetBusyState(true);
        try
        {
            this.MapView.AddConnectionTab(this.appControl, node.Connection, referenceType, ownerId, schema, table, true);
        }
        finally
        {
            this.SetBusyState(false);
        }
        this.RefreshAll();
    }

    private void OnNodeDefaultAction(object sender, NodeEventArgs e) => this.OpenFeatureClass(e.FeatureClass);

    private void OnOpenFeatureClassNode(object sender, NodeEventArgs e) => this.OpenFeatureClass(e.FeatureClass);

    /// <summary>
    /// Adds the OSM tiles map of the button (its tag names the schema) under the layers of the
    /// active map, or to a new map: a layer per tile level, each shown at the scales of its level.
    /// </summary>
    private void OnBackgroundMapClick(object sender, EventArgs e)
    {
        string schema = (string)((ButtonItem)sender).Tag;
        // A read-only connection of the tile provider; the button's Tag must be a string naming
        // one of its schemas, or the cast throws.
        Connection connection = this.appControl.CnnManager.CreateConnection("Provider=DOTNETMAPOSMTILES;", Zalnonor.DotNetMap.Data.Providers.ConnectionMode.ReadOnly);
        // bottom is the priority of the last render layer of the active map, or 0 with no map or
        // no layers; for example a last layer of priority 3 makes each added tile layer priority
        // 2.
        int bottom = this.ActiveMap == null || this.ActiveMap.GetRenderLayerCount() == 0 ? 0 : this.ActiveMap.GetRenderLayer(this.ActiveMap.GetRenderLayerCount() - 1).Priority;
        this.SetBusyState(true);
        try
        {
            foreach (FeatureClass level in connection.Schemas[schema].FeatureClasses)
            {
                this.MapView.AddConnectionTab(this.appControl, connection, ConnectionReferenceTypes.None, Guid.Empty, schema, level.Name, true);
                // The code takes the map's active layer after each add as the level just added and
                // gives it the priority below bottom.
                this.ActiveMap.GetActiveLayer().Priority = bottom - 1;
            }
        }
        finally
        {
            this.SetBusyState(false);
        }
        this.RefreshAll();
    }

    /// <summary>Exports the feature class of a node: a task copies it to a file the user picks.</summary>
    private void OnNodeExportRequested(object sender, NodeEventArgs e)
    {
        IFeatureClassNode node = e.FeatureClass;
        if (node == null)
        {
            return;
        }
        // The path picked in the save dialog becomes the target's connection string, as a file
        // path reference.
        using (SaveFileDialog dialog = new SaveFileDialog())
        {
            if (dialog.ShowDialog(this) == DialogResult.OK)
            {
                this.RunCopyTask(this.Reference(node), new Zalnonor.SpatialManager.Tasks.TaskDataReference { ReferenceType = ConnectionReferenceTypes.FilePath, ConnectionString = dialog.FileName });
            }
        }
    }

    /// <summary>Imports a file the user picks into the feature class of a node through a task.</summary>
    private void OnNodeImportRequested(object sender, NodeEventArgs e)
    {
        IFeatureClassNode node = e.FeatureClass;
        if (node == null)
        {
            return;
        }
        using (OpenFileDialog dialog = new OpenFileDialog())
        {
            if (dialog.ShowDialog(this) == DialogResult.OK)
            {
                // The import is the export reversed: the picked file is the source and the node
                // the target.
                this.RunCopyTask(new Zalnonor.SpatialManager.Tasks.TaskDataReference { ReferenceType = ConnectionReferenceTypes.FilePath, ConnectionString = dialog.FileName }, this.Reference(node));
            }
        }
    }

    private Zalnonor.SpatialManager.Tasks.TaskDataReference Reference(IFeatureClassNode node)
    {
        FeatureClassNode featureClass = node as FeatureClassNode;
        // The reference is always of type FilePath, with the node's connection string; a node that
        // isn't a FeatureClassNode leaves the schema and class names null.
        return new Zalnonor.SpatialManager.Tasks.TaskDataReference
        {
            ReferenceType = ConnectionReferenceTypes.FilePath,
            ConnectionString = node.Connection.ConnectionString,
            SchemaName = featureClass == null ? null : featureClass.Schema.Name,
            FeatureClassName = featureClass == null ? null : featureClass.FeatureClass.Name
        };
    }

    private void RunCopyTask(Zalnonor.SpatialManager.Tasks.TaskDataReference source, Zalnonor.SpatialManager.Tasks.TaskDataReference target)
    {
        Zalnonor.SpatialManager.Tasks.Task task = new Zalnonor.SpatialManager.Tasks.Task { Source = source, Target = target };
        Zalnonor.SpatialManager.Tasks.TaskRunner runner = new Zalnonor.SpatialManager.Tasks.TaskRunner(this.appControl.CnnManager, task);
        // Each finished step of the task shows its name and message in the status label.
        runner.StepEnded += (s, e) => this.StatusLabel.Text = e.StepName + " " + e.Message;
        // The busy state brackets the run and is cleared in finally, whether the task ends or
        // throws.
        this.SetBusyState(true);
        try
        {
            runner.ExternalExecute();
        }
        finally
        {
            this.SetBusyState(false);
        }
    }

    /// <summary>A data source or shortcut was deleted, edited or renamed in the browser: the lists are saved.</summary>
    private void OnNodeDeleted(object sender, NodeEventArgs e) => this.SaveDataSources();

    private void OnNodeEdited(object sender, NodeEventArgs e) => this.SaveDataSources();

    private void OnNodeRenamed(object sender, NodeEventArgs e) => this.SaveDataSources();

    private void SaveDataSources()
    {
        // Both lists are saved on any node change, whichever of them the node belongs to.
        this.appControl.SaveUserDataSources(this, EventArgs.Empty);
        this.appControl.SaveShortcuts(this, EventArgs.Empty);
    }

    /// <summary>Edits the connection of a user data source node in the connection dialog.</summary>
    private void OnNodeEditRequested(object sender, NodeEventArgs e)
    {
        UserDataSourceNode node = e.Node as UserDataSourceNode;
        // Only a user data source node with a connection can be edited; anything else cancels the
        // browser's edit.
        if (node == null || node.DataSource.Connection == null)
        {
            e.Cancel = true;
            return;
        }
        using (ConnectionEditDialog dialog = new ConnectionEditDialog(node.DataSource.Connection, null, null))
        {
            // The dialog closes with no DialogResult: an edit applied by OK sets HasConnectionChanged.
            dialog.ShowDialog(this);
            // The data source takes the new connection string only when the dialog reports a
            // change; otherwise the edit is cancelled and the node stays as it was.
            e.Cancel = !dialog.HasConnectionChanged();
            if (!e.Cancel)
            {
                node.DataSource.ConnectionString = dialog.GetConnection().ConnectionString;
            }
        }
    }

    /// <summary>A deletion goes on only when the user agrees.</summary>
    private void OnNodeDeleteRequested(object sender, NodeEventArgs e) => e.Cancel = OcMessageBox.Show(this, Resources.strDelete + " " + e.Node.Text, OcMessageBoxType.Question, OcMessageBoxButtons.YesNo) != OcDialogResult.Yes;

    /// <summary>A new user data source, named as its feature class: the connection of the one picked in the selection form; it is listed and saved.</summary>
    private void OnUserDataSourceCreationRequest(object sender, EventArgs e)
    {
        using (DataSourceSelectionForm form = new DataSourceSelectionForm(this.appControl.CnnManager, this.appControl.DataSources, this.appControl.ShortCuts, Resources.strCreateTaskSourceSelectionDescription))
        {
            // OK without a selected connection adds nothing.
            if (form.ShowDialog(this) == DialogResult.OK && form.GetSelectedConnection() != null)
            {
                // The new data source is named after the picked feature class and holds only the
                // connection string; it is added to appControl's list and then both lists are
                // saved.
                this.appControl.DataSources.Add(new UserDataSource { Name = form.GetFeatureClassName(), ConnectionString = form.GetSelectedConnection().ConnectionString });
                this.SaveDataSources();
            }
        }
    }

    #endregion

    #region Commands

    private void OnNewMapClick(object sender, EventArgs e)
    {
        this.MapView.AddMapTab();
        this.RefreshAll();
    }

    private void OnOpenFileClick(object sender, EventArgs e)
    {
        using (OpenFileDialog dialog = new OpenFileDialog { Multiselect = true })
        {
            if (dialog.ShowDialog(this) == DialogResult.OK)
            {
                // Multiselect lets several files be picked; OpenFiles opens each in a map tab of
                // its own.
                this.OpenFiles(dialog.FileNames);
            }
        }
    }

    /// <summary>Opens as a layer the feature class picked in the data source selection form.</summary>
    private void OnOpenDataSourceClick(object sender, EventArgs e)
    {
        using (DataSourceSelectionForm form = new DataSourceSelectionForm(this.appControl.CnnManager, this.appControl.DataSources, this.appControl.ShortCuts, Resources.strCreateTaskSourceSelectionDescription))
        {
            if (form.ShowDialog(this) == DialogResult.OK && form.GetSelectedConnection() != null)
            {
                this.SetBusyState(true);
                try
                {
                    this.MapView.AddConnectionTab(this.appControl, form.GetSelectedConnection(), form.GetReferenceType(), form.GetOwnerId(), form.GetSchemaName(), form.GetFeatureClassName(), true);
                }
                finally
                {
                    this.SetBusyState(false);
                }
                this.RefreshAll();
            }
        }
    }

    private void OnSaveClick(object sender, EventArgs e)
    {
        this.MapView.SaveActiveLayer();
        this.RefreshAll();
    }

    private void OnSaveAsClick(object sender, EventArgs e)
    {
        this.MapView.SaveActiveLayerAs();
        this.RefreshAll();
    }

    private void OnSaveLayersClick(object sender, EventArgs e)
    {
        // The result is ignored, as nothing follows the save here.
        this.SaveModifiedLayers(new[] { this.ActiveMap }, false);
    }

    private void OnCloseMapClick(object sender, EventArgs e)
    {
        // A modified map is offered for saving first; Cancel keeps the tab open and skips the
        // refresh.
        if (this.ActiveMap.IsModified() && this.SaveModifiedLayers(new[] { this.ActiveMap }, true) == DialogResult.Cancel)
        {
            return;
        }
        this.MapView.CloseActiveTab();
        this.RefreshAll();
    }

    /// <summary>Shows the print preview of the active map; the page settings are kept for the next time.</summary>
    private void OnPrintPreviewClick(object sender, EventArgs e)
    {
        using (Zalnonor.SpatialManager.WinApp.PrintPreviewForm form = new Zalnonor.SpatialManager.WinApp.PrintPreviewForm())
        {
            Zalnonor.DotNetMap.UI.Print.Document document = new Zalnonor.DotNetMap.UI.Print.Document(this.ActiveMap.GetMapControl());
            // Page settings chosen in an earlier preview carry over; the first preview uses the
            // document's defaults.
            if (this.pageSettings != null)
            {
                document.DefaultPageSettings = this.pageSettings;
            }
            form.SetDocument(document);
            form.ShowDialog(this);
            // The settings are read back after the dialog, so changes made in the preview are kept
            // for the next one.
            this.pageSettings = document.DefaultPageSettings;
        }
    }

    private void OnCopyMapClick(object sender, EventArgs e) => this.MapView.CopyMapToClipboard(false, false);

    private void OnPasteFeaturesClick(object sender, EventArgs e)
    {
        // The counts are taken before the paste and passed to MarkChanged after it, with no table.
        Dictionary<ConnectedLayer, int> counts = CountChanges(this.ActiveMap);
        this.MapView.PasteFeaturesFromClipboard(this.activeLayerId);
        MarkChanged(counts, null);
        this.RefreshAll();
    }

    private void OnLayerFromSelectionClick(object sender, EventArgs e)
    {
        this.MapView.CreateLayerFromSelection();
        this.RefreshAll();
    }

    private void SetMapMode(MapControlModes mode)
    {
        // The buttons below show at most one mode checked, the one just set; they are enabled only
        // while a map is open, as RefreshViewButtons switches them.
        this.ActiveMap.SetMode(mode);
        this.buttonItem11.Checked = mode == MapControlModes.ZoomIn;
        this.buttonItem12.Checked = mode == MapControlModes.ZoomOut;
        this.buttonItem13.Checked = mode == MapControlModes.Pan;
        this.buttonItem14.Checked = mode == MapControlModes.Identify;
        this.buttonItem24.Checked = mode == MapControlModes.Select;
    }

    private void OnZoomInClick(object sender, EventArgs e) => this.SetMapMode(MapControlModes.ZoomIn);

    private void OnZoomOutClick(object sender, EventArgs e) => this.SetMapMode(MapControlModes.ZoomOut);

    private void OnPanClick(object sender, EventArgs e) => this.SetMapMode(MapControlModes.Pan);

    private void OnIdentifyClick(object sender, EventArgs e) => this.SetMapMode(MapControlModes.Identify);

    private void OnSelectClick(object sender, EventArgs e) => this.SetMapMode(MapControlModes.Select);

    private void OnZoomFullClick(object sender, EventArgs e)
    {
        // Each zoom changes the extent, so RefreshInfo updates the width in the scale label.
        this.ActiveMap.ZoomToFullExtent();
        this.RefreshInfo();
    }

    private void OnZoomLayerClick(object sender, EventArgs e)
    {
        this.ActiveMap.ZoomToLayer(this.ActiveMap.GetActiveLayer());
        this.RefreshInfo();
    }

    private void OnZoomSelectionClick(object sender, EventArgs e)
    {
        this.ActiveMap.ZoomToSelection();
        this.RefreshInfo();
    }

    private void OnCenterSelectionClick(object sender, EventArgs e)
    {
        this.ActiveMap.CenterOnSelection(true);
        this.RefreshInfo();
    }

    private void OnRefreshLayerClick(object sender, EventArgs e) => this.MapView.RefreshActiveFeatureLayer();

    private void OnDataGridClick(object sender, EventArgs e) => this.MapView.ShowDataGridDock();

    /// <summary>Whether the dock tab is shown in front of its bar's tabs (a press on its button would hide it).</summary>
    private static bool IsInFront(Bar bar, DockContainerItem item) => bar.Visible && item.Visible && bar.SelectedDockContainerItem == item;

    /// <summary>Brings a dock tab to the front (showing its bar), or hides it when it is in front already.</summary>
    private void ToggleDock(Bar bar, DockContainerItem item)
    {
        // A tab in front of a visible bar is closed on press; a tab behind another tab, hidden or
        // in a hidden bar is shown and brought to the front. Two presses in a row therefore show
        // and then hide it.
        bool show = !IsInFront(bar, item);
        item.Visible = show;
        if (show)
        {
            bar.Visible = true;
            bar.SelectedDockContainerItem = item;
        }
        else
        {
            bar.CloseDockTab(item);
        }
        // The layout is recalculated and the dock buttons' checked state read again, so they match
        // what was just done.
        bar.RecalcLayout();
        this.RefreshViewState();
    }

    private void OnShowBrowserClick(object sender, EventArgs e) => this.ToggleDock(this.bar1, this.dockContainerItem1);

    private void OnShowTasksClick(object sender, EventArgs e) => this.ToggleDock(this.bar1, this.dockContainerItem2);

    private void OnShowPropertiesClick(object sender, EventArgs e) => this.ToggleDock(this.bar2, this.dockContainerItem4);

    private void OnSelectByAreaClick(object sender, EventArgs e)
    {
        this.MapView.SelectionMethods = MapControlSelectionMethods.Drag;
        this.RefreshViewState();
    }

    private void OnSelectByClickClick(object sender, EventArgs e)
    {
        this.MapView.SelectionMethods = MapControlSelectionMethods.Click;
        this.RefreshViewState();
    }

    private void OnClearSelectionClick(object sender, EventArgs e)
    {
        // Clearing refreshes only the selection buttons.
        this.MapView.ClearSelectedFeatures();
        this.RefreshSelectionButtons();
    }

    private void OnInvertSelectionClick(object sender, EventArgs e)
    {
        this.ActiveMap.InvertSelection();
        this.RefreshSelectionButtons();
    }

    private void OnDeleteSelectedClick(object sender, EventArgs e)
    {
        this.MapView.DeleteSelectedFeatures();
        this.RefreshAll();
    }

    private void OnActivateAllClick(object sender, EventArgs e)
    {
        this.MapView.ActivateAllLayers();
        this.RefreshAll();
    }

    private void OnFieldCalculatorClick(object sender, EventArgs e)
    {
        this.MapView.RunFieldCalculator(null);
        this.RefreshAll();
    }

    private void OnRemoveNextFeatureClick(object sender, EventArgs e)
    {
        this.MapView.RemoveNextSelectedFeature();
        this.RefreshAll();
    }

    private void OnRotateNextFeatureClick(object sender, EventArgs e)
    {
        this.MapView.RotateNextSelectedFeature();
        this.RefreshAll();
    }

    private void OnBufferClick(object sender, EventArgs e)
    {
        this.MapView.BufferSelectedFeatures();
        this.RefreshAll();
    }

    private void OnInfluenceAreasClick(object sender, EventArgs e)
    {
        this.MapView.CreateVoronoiLayer();
        this.RefreshAll();
    }

    private void OnCentroidsClick(object sender, EventArgs e)
    {
        this.MapView.CreateCentroidLayer();
        this.RefreshAll();
    }

    private void OnOverlayClick(object sender, EventArgs e)
    {
        this.MapView.OverlayLayers();
        this.RefreshAll();
    }

    private void OnDissolveClick(object sender, EventArgs e)
    {
        this.MapView.DissolveFeatures();
        this.RefreshAll();
    }

    /// <summary>The GIS tool of the button (its Tag) runs on the active layer.</summary>
    private void OnGisToolClick(object sender, EventArgs e)
    {
        // The button's Tag must hold a GisToolOperationEnum value, or the cast throws.
        this.MapView.RunGisTool((GisToolOperationEnum)((BaseItem)sender).Tag);
        this.RefreshAll();
    }

    private void OnMoveLayerUpClick(object sender, EventArgs e)
    {
        this.MapView.MoveLayerUp(this.ActiveMap.GetActiveLayer());
        // Moving changes only the order, so only the layer list is refreshed.
        this.RefreshLayerList();
    }

    private void OnMoveLayerDownClick(object sender, EventArgs e)
    {
        this.MapView.MoveLayerDown(this.ActiveMap.GetActiveLayer());
        this.RefreshLayerList();
    }

    /// <summary>The active layer leaves the map and the grid.</summary>
    private void OnRemoveLayerClick(object sender, EventArgs e)
    {
        // The layer is removed by the id of the map's active layer.
        this.MapView.RemoveTableById(this.ActiveMap.GetActiveLayer().Id);
        this.RefreshAll();
    }

    private void OnConnectionReportClick(object sender, EventArgs e) => this.ActiveMap.ShowTableInformation();

    /// <summary>
    /// The layers panel's form must be a DockableForm, or the cast throws.
    /// </summary>
    private void OnUndockLayersClick(object sender, EventArgs e) => ((DockableForm)this.layerInfoPanel.FindForm()).Undock();

    private void OnFillEnabledClick(object sender, EventArgs e)
    {
        this.MapView.FeatureFillEnabled = !this.MapView.FeatureFillEnabled;
        this.RefreshViewState();
    }

    private void OnSmoothingClick(object sender, EventArgs e)
    {
        // Toggles between AntiAlias and None; any other mode read from the settings, such as
        // HighQuality, turns into AntiAlias on the first press.
        this.MapView.RenderSmoothing = this.MapView.RenderSmoothing == SmoothingMode.AntiAlias ? SmoothingMode.None : SmoothingMode.AntiAlias;
        this.RefreshViewState();
    }

    private void OnAutoScrollClick(object sender, EventArgs e)
    {
        this.MapView.AutoScrollLayers = !this.MapView.AutoScrollLayers;
        this.RefreshViewState();
    }

    /// <summary>
    /// The view's colours apply at once and are written to the settings only at closing.
    /// </summary>
    private void OnFeatureFillColorChanged(object sender, EventArgs e) => this.MapView.FeatureFillColor = this.colorPickerDropDown1.SelectedColor;

    private void OnFeatureLineColorChanged(object sender, EventArgs e) => this.MapView.FeatureLineColor = this.colorPickerDropDown2.SelectedColor;

    private void OnMapViewBackColorChanged(object sender, EventArgs e) => this.MapView.MapBackColor = this.colorPickerDropDown4.SelectedColor;

    private void OnMapBackColorChanged(object sender, EventArgs e)
    {
        if (this.ActiveMap != null)
        {
            // This colour goes to the active map only and is not written to the settings; with no
            // map open nothing changes.
            this.ActiveMap.SetBackColor(this.colorPickerDropDown3.SelectedColor);
        }
    }

    private void OnGridBehaviourChanged(object sender, EventArgs e)
    {
        ComboItem item = this.comboBoxItem1.SelectedItem as ComboItem;
        if (item != null)
        {
            // The item's Tag must hold the enum value, as SelectComboItem also assumes when it
            // matches by Tag.
            this.MapView.GridToMapBehaviour = (GridToMapSelectionBehaviourEnum)item.Tag;
        }
    }

    private void OnSelectionScopeChanged(object sender, EventArgs e)
    {
        ComboItem item = this.comboBoxItem2.SelectedItem as ComboItem;
        if (item != null)
        {
            this.MapView.SelectionScope = (SelectionLayerScopeEnum)item.Tag;
            if (this.layerInfoPanel != null)
            {
                // The layers panel follows the same scope as the map view.
                this.layerInfoPanel.SelectionScope = this.MapView.SelectionScope;
            }
        }
    }

    /// <summary>Selects the features related to the selection by the spatial query of the form.</summary>
    private void OnSpatialSelectionClick(object sender, EventArgs e)
    {
        MapWorkspaceControl map = this.ActiveMap;
        using (SpatialSelectionForm form = new SpatialSelectionForm(this.ActiveFeatureLayer, map.GetFeatureLayersByName()))
        {
            // Guid.Empty asks for the selection of the whole map; any other id for that layer's
            // selection.
            form.AddFeaturesRequested((s, args) => args.SetSelected(args.LayerId == Guid.Empty ? map.GetSelectedFeatures() : map.GetSelectionForLayer(args.LayerId)));
            // The form's result is applied to the map with the form's own select mode.
            form.AddSelectionCalculated((s, args) => map.SelectFeaturesMode(args.Features, args.SelectMode));
            form.ShowDialog(this);
        }
        this.RefreshSelectionButtons();
    }

    /// <summary>Finds and replaces values of the active layer; each match found is selected on the map.</summary>
    private void OnFindReplaceClick(object sender, EventArgs e)
    {
        MapWorkspaceControl map = this.ActiveMap;
        // found starts as (-1, null), no match yet; each match replaces it, and the form gets it
        // back through the pair request, so it always learns the latest match.
        KeyValuePair<int, string> found = new KeyValuePair<int, string>(-1, null);
        using (FindReplaceForm form = new FindReplaceForm(this.ActiveFeatureLayer, map.GetFeatureLayersByName()))
        {
            form.AddFieldsRequestedHandler((object s, FieldsRequestEventArgs args) =>
            {
                List<string> names = new List<string>();
                // The field names are listed in the order of the table's fields.
                foreach (Zalnonor.DotNetMap.Data.Features.Field field in args.Layer.FeatureTable.Fields)
                {
                    names.Add(field.Name);
                }
                args.SetFields(names.AsReadOnly());
            });
            form.AddLayerVisibilityRequestedHandler((object s, LayerVisibilityEventArgs args) => args.SetVisible(args.Layer.Visible));
            form.AddPropertyValueFoundHandler((object s, PropertyValueFoundEventArgs args) =>
            {
                found = new KeyValuePair<int, string>(args.Index, args.FieldName);
                // The feature at the match's index in the layer's table becomes the only selected
                // feature, as SelectModes.New replaces the selection.
                map.SelectFeaturesMode(new List<Zalnonor.DotNetMap.Data.Features.Feature> { args.Layer.FeatureTable[args.Index] }.AsReadOnly(), SelectModes.New);
            });
            form.AddPairRequestedHandler((object s, KeyValueEventArgs args) => args.SetPair(found));
            // The counts are taken before the dialog opens and passed to MarkChanged after it
            // closes, so they cover every edit made in it.
            Dictionary<ConnectedLayer, int> counts = CountChanges(map);
            form.ShowDialog(this);
            MarkChanged(counts, null);
        }
        this.RefreshAll();
    }

    /// <summary>Edits a field of many features at once; the features are the layer's selection.</summary>
    private void OnFieldEditorClick(object sender, EventArgs e)
    {
        MapWorkspaceControl map = this.ActiveMap;
        using (LayerFieldEditorForm form = new LayerFieldEditorForm(this.ActiveFeatureLayer, map.GetFeatureLayersByName()))
        {
            form.AddFeaturesRequested((object s, Zalnonor.DotNetMap.Data.Features.FeaturesLoadedEventArgs args) => args.SetSelected(map.GetSelectionForLayer(args.LayerId)));
            form.AddApplied((object s, FeatureTableEventArgs args) =>
            {
                // On each Apply the counts are taken at that moment and passed with the edited
                // table, and the active feature layer is read again.
                MarkChanged(CountChanges(map), args.Table());
                this.MapView.RefreshActiveFeatureLayer();
            });
            form.ShowDialog(this);
        }
        this.RefreshAll();
    }

    /// <summary>Separates the active layer by the values of a field: each value's features become a layer.</summary>
    private void OnSeparateLayerClick(object sender, EventArgs e)
    {
        MapWorkspaceControl map = this.ActiveMap;
        FeatureLayer layer = this.ActiveFeatureLayer;
        using (SeparateLayerForm form = new SeparateLayerForm())
        {
            form.SetSourceTable(layer.FeatureTable);
            // Cancelling returns before any layer is added and without a refresh.
            if (form.ShowDialog(this) != DialogResult.OK)
            {
                return;
            }
            foreach (KeyValuePair<string, Zalnonor.DotNetMap.Data.Features.FeatureTable> table in form.GetSeparatedTables())
            {
                // Each value's table becomes a layer named after the source layer and the value,
                // for example Roads_A for a value A of Roads, which MakeUniqueName alters if
                // taken.
                map.AddFeatureTableSource(this.appControl, Zalnonor.DotNetMap.Data.Features.SelectableFeatureTable.GetAsSelectableFeatureTable(table.Value), map.MakeUniqueName(layer.Name + "_" + table.Key));
            }
        }
        this.RefreshAll();
    }

    /// <summary>Reverse geocodes the features of a layer in the geocoding form; the layer is read again.</summary>
    private void OnGeocodeClick(object sender, EventArgs e)
    {
        using (GeocodeForm form = new GeocodeForm(this.ActiveFeatureLayer, this.ActiveMap.GetFeatureLayersByName()))
        {
            if (form.ShowDialog(this) == DialogResult.OK)
            {
                // Only OK geocodes; the active layer is read again afterwards so the new values
                // show.
                this.ReverseGeocode(form.GetSelectedProvider(), form.FindLayerByName(), form.GetSelectedTypes());
                this.MapView.RefreshActiveFeatureLayer();
            }
        }
        this.RefreshAll();
    }

    /// <summary>The settings dialog: on OK the settings are saved and the map view takes them.</summary>
    private void OnOptionsClick(object sender, EventArgs e)
    {
        using (SpatialSettingsForm form = new SpatialSettingsForm())
        {
            form.ReadSettings(this.appControl.UserSettings, this.MapView.SymbolIds, this.MapView.SymbolsById);
            // The language is changed when OK writes another than the one the dialog showed at first.
            string language = null;
            // The language is taken when the dialog loads, before the user can change it, for
            // comparison after it closes.
            form.Load += (s, a) => language = form.GetShownLanguageCode();
            // The dialog's OK closes it with no dialog result: WriteSettings knows whether OK was pressed.
            form.ShowDialog(this);
            // WriteSettings returns true when OK was pressed; only then does the map view take the
            // new options.
            if (form.WriteSettings(this.appControl.UserSettings))
            {
                this.ApplySettings();
                // A language other than the one shown at load only asks for a restart; the running
                // window keeps its language.
                if (language != this.appControl.UserSettings.Language)
                {
                    OcMessageBox.Show(this, Resources.strApplicationMustBeRestartedToApplyLanguageSettings, OcMessageBoxType.Information, OcMessageBoxButtons.OK);
                }
            }
            // Its update button closes it asking for the update check.
            if (form.GetUpdateCheckRequested())
            {
                // The update check starts after the dialog has closed, with the saved settings.
                UpdateChecker.StartUpdateCheck(this, this.appControl.UserSettings, true);
            }
        }
    }

    private void OnAboutClick(object sender, EventArgs e)
    {
        using (AboutForm form = new AboutForm(this.appControl.UserSettings))
        {
            form.ShowDialog(this);
        }
    }

    private void OnCheckUpdatesClick(object sender, EventArgs e) => UpdateChecker.StartUpdateCheck(this, this.appControl.UserSettings, true);

    /// <summary>
    /// No owner is passed, so the activation uses the stored key and any refusal is shown with no
    /// owner window.
    /// </summary>
    private void OnLicenseClick(object sender, EventArgs e) => LicenseGuard.ActivateLicenseDialog();

    /// <summary>Full screen takes the frame off and maximizes the window; again restores both.</summary>
    private void OnFullScreenClick(object sender, EventArgs e)
    {
        // isFullScreen is set before WindowState changes, so the resize caused by maximizing is
        // not recorded by OnMainFormResize and previousWindowState stays the state to return to.
        this.isFullScreen = !this.isFullScreen;
        this.FormBorderStyle = this.isFullScreen ? FormBorderStyle.None : FormBorderStyle.Sizable;
        this.WindowState = this.isFullScreen ? FormWindowState.Maximized : this.previousWindowState;
        this.RefreshViewState();
    }

    /// <summary>
    /// Close runs OnMainFormClosing, which can still cancel while work runs or when the user
    /// cancels saving.
    /// </summary>
    private void OnExitClick(object sender, EventArgs e) => this.Close();

    #endregion
}
