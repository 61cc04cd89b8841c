/*
 * Handles the dock tabs that each hold one map workspace, plus the grid and export events around
 * them. The tab strip's context menu first hit-tests the tab under the cursor and stores its
 * workspace in tabStripMenu.Tag; the other menu actions read that Tag to act on the same
 * workspace. Bulk closes set selectedTabIndex before each close. The closing and closed handlers
 * then read it to pick which tab is selected next, and reset it to zero. When a tab closes, every
 * workspace event handler is detached, its tables are removed and the workspace is disposed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevComponents.DotNetBar;
using Zalnonor.Common;
using Zalnonor.Common.Procedures;
using Zalnonor.Common.UI.Controls;
using Zalnonor.DotNetMap.Data.Features;
using Zalnonor.DotNetMap.Data.Providers;
using Zalnonor.DotNetMap.Map.Layers;
using Zalnonor.DotNetMap.Map.Selection;
using Zalnonor.DotNetMap.UI.DataSources;
using Zalnonor.DotNetMap.UI.Forms;
using Zalnonor.SpatialManager.Common.Information;

public sealed partial class FeatureGridPanel: System.Windows.Forms.UserControl, IObjectInformation
{
    private void ContextMenuOpening(System.Object sender, System.ComponentModel.CancelEventArgs e)
    {
        // The top-left of the menu's display rectangle is tested against dockBar to find the tab
        // strip; if there is no strip there, the menu still opens unchanged.
        System.Drawing.Rectangle location = tabStripMenu.DisplayRectangle;
        TabStrip tabStrip = dockBar.GetChildAtPoint(new System.Drawing.Point(location.X, location.Y)) as TabStrip;
        if (tabStrip == null)
            return;
        // Converts the menu's screen location into tab strip coordinates so it can be compared
        // with each tab's DisplayRectangle.
        System.Drawing.Point menuLocation = tabStrip.PointToClient(tabStripMenu.Location);

        TabItem clickedTabItem = null;
        foreach (TabItem tab in tabStrip.Tabs)
        {
            // The bounds test uses strict inequalities, so a point exactly on a tab edge matches
            // no tab; if several tabs match, the last one wins.
            if (tab.DisplayRectangle.X < menuLocation.X
                && tab.DisplayRectangle.X + tab.DisplayRectangle.Width > menuLocation.X)
                if (tab.DisplayRectangle.Y < menuLocation.Y
                    && tab.DisplayRectangle.Y + tab.DisplayRectangle.Height > menuLocation.Y)
                {
                    clickedTabItem = tab;
                }
        }

        // Cancelling here stops the menu from opening when the click was not on a tab, so the
        // handlers below never run with a stale Tag from that click.
        if (clickedTabItem == null)
            e.Cancel = true;
        else
        {
            // Assumes the tab strip order matches MapTabs order, so a tab's position in the strip
            // is also its index into MapTabs.
            MapWorkspaceControl clickedWorkspace = MapTabs[tabStrip.Tabs.IndexOf(clickedTabItem)];
            tabStripMenu.Tag = clickedWorkspace;
            // Open-folder and copy-path need a file on disk, so an unsaved workspace leaves both
            // disabled.
            openFolderMenuItem.Enabled = clickedWorkspace.GetCurrentFile() != null;
            copyPathMenuItem.Enabled = clickedWorkspace.GetCurrentFile() != null;
            closeOthersMenuItem.Enabled = MapTabs.Count > 1;
        }

    }

    private void CloseTabOnClick(System.Object sender, System.EventArgs e)
    {
        MapWorkspaceControl clickedWorkspace = tabStripMenu.Tag as MapWorkspaceControl;
        if (clickedWorkspace != null)
            dockBar.CloseDockTab(((DevComponents.DotNetBar.PanelDockContainer)clickedWorkspace.Parent).DockContainerItem);
    }

    /// <summary>
    /// Always closes the last tab. Before each close it picks the highest-index tab with layer data
    /// open as the next selection. For example, with three tabs where tabs 0 and 1 have data open,
    /// j runs 1 then 0, finds tab 1 first and sets selectedTabIndex to 2.
    /// </summary>
    private void CloseAllTabs(System.Object sender, System.EventArgs e)
    {
        // Stops as soon as a tab refuses to close
        for (int i = 0, @count = MapTabs.Count; i < @count && i == @count - MapTabs.Count; i++)
        {
            selectedTabIndex = 0;
            for (int j = MapTabs.Count - 2; j >= 0; j -= 1)
            {
                if (selectedTabIndex == 0 && MapTabs[j].IsLayerDataOpen())
                    selectedTabIndex = j + 1;
            }
            dockBar.CloseDockTab(((DevComponents.DotNetBar.PanelDockContainer)MapTabs[MapTabs.Count - 1].Parent).DockContainerItem);
        }
    }

    private void CloseOtherTabs(System.Object sender, System.EventArgs e)
    {
        MapWorkspaceControl clickedWorkspace = tabStripMenu.Tag as MapWorkspaceControl;
        if (clickedWorkspace != null)
        {
            // Selects the clicked tab first; the dock bar's tab index is MapTabs index plus one,
            // the same numbering selectedTabIndex uses.
            dockBar.SelectedDockTab = MapTabs.IndexOf(clickedWorkspace) + 1;
            // Stops as soon as a tab refuses to close
            int j;
            int @count = MapTabs.Count;
            int @closed = 0;
            int i = 1;
            // i is the offset from the end of MapTabs and goes up by one when the clicked tab is
            // reached, so it is skipped. @closed counts the tabs closed or skipped so far; a
            // vetoed close leaves it behind iteration and ends the loop.
            for (int iteration = 0; iteration < @count && iteration == @closed; iteration++)
            {
                if (clickedWorkspace == MapTabs[MapTabs.Count - i])
                    i += 1;
                else
                {
                    // Look for active document
                    selectedTabIndex = 0;
                    // Searches only the tabs before the one being closed, and never picks the
                    // clicked tab, for an open-data tab to select next.
                    for (j = MapTabs.Count - (1 + i); j >= 0; j -= 1)
                    {
                        if (clickedWorkspace != MapTabs[j] && selectedTabIndex == 0 && MapTabs[j].IsLayerDataOpen())
                            selectedTabIndex = j + 1;
                    }
                    // With no open-data tab left in front, selection falls back to the clicked
                    // tab, which stays open.
                    if (selectedTabIndex == 0)
                        selectedTabIndex = MapTabs.IndexOf(clickedWorkspace) + 1;
                    dockBar.CloseDockTab(((DevComponents.DotNetBar.PanelDockContainer)MapTabs[MapTabs.Count - i].Parent).DockContainerItem);
                }
                // Example with three tabs and the clicked one last: first pass skips it (i=2,
                // @closed=1), second closes tab 1 (@closed=2), third closes tab 0 (@closed=3), and
                // the loop ends.
                @closed = @count - MapTabs.Count + i - 1;
            }
        }
    }

    private void CopyPathToClipboard(System.Object sender, System.EventArgs e)
    {
        MapWorkspaceControl clickedWorkspace = tabStripMenu.Tag as MapWorkspaceControl;
        if (clickedWorkspace != null && clickedWorkspace.GetCurrentFile() != null)
            Clipboard.SetText(clickedWorkspace.GetCurrentFile().FullName);
    }

    private void RequestOpenMap(System.Object sender, System.EventArgs e)
    {
        OnOpenRequested(this);
    }

    private void OpenContainingFolder(System.Object sender, System.EventArgs e)
    {
        MapWorkspaceControl clickedWorkspace = tabStripMenu.Tag as MapWorkspaceControl;
        if (clickedWorkspace != null && clickedWorkspace.GetCurrentFile() != null)
            Files.OpenInExplorerAndSelect(clickedWorkspace.GetCurrentFile().FullName);
    }

    private void RequestSaveTab(System.Object sender, System.EventArgs e)
    {
        MapWorkspaceControl clickedWorkspace = tabStripMenu.Tag as MapWorkspaceControl;
        if (clickedWorkspace != null)
            OnSaveRequested(new ContextCancelEventArgs(clickedWorkspace));
    }

    private void RequestSaveAll(System.Object sender, System.EventArgs e)
    {
        OnSaveAllRequested(this, EventArgs.Empty);
    }

    private void RequestSaveTabAs(object sender, EventArgs e)
    {
        MapWorkspaceControl clickedWorkspace = tabStripMenu.Tag as MapWorkspaceControl;

        if (clickedWorkspace != null)
        {
            OnSaveAsRequested(new ContextCancelEventArgs(clickedWorkspace));
        }
    }

    private void ForwardCellUpdate(object sender, DataGridViewMultipleCellUpdateRequiredEventArgs e)
    {
        this.OnCellUpdateRequested(e);
    }

    private void ShowMyInfoOnGridBarClick(object sender, System.EventArgs e)
    {
        RaiseShowMyInfo();
    }

    private void MarkDataGridClosed(object sender, DockTabClosingEventArgs e)
    {
        isDataGridShown = false;
    }

    private void FocusGrid(object sender, System.Windows.Forms.MouseEventArgs e)
    {
        LayerGrid.Select();
    }

    internal void HandleFieldValuesRequested(System.Object sender, Zalnonor.DotNetMap.UI.Forms.FieldValuesRequestedArgs e)
    {
        List<object> values = new List<object>();
        // With an empty TableName, values are gathered from every feature layer; otherwise only
        // from layers whose Name matches exactly.
        foreach (FeatureLayer layer in SelectedMapTab.GetFeatureLayersByName())
        {
            if (layer == null)
                continue;
            if (string.IsNullOrEmpty(e.TableName) || layer.Name == e.TableName)
            {
                foreach (string value in layer.FeatureTable.GetPropertyValues(e.FieldName, string.Empty, string.Empty))
                {
                    // Empty values and repeats are dropped, and the first-seen order is kept;
                    // Contains compares strings by value.
                    if (!string.IsNullOrEmpty(value) && !values.Contains(value))
                        values.Add(value);
                }
            }
        }
        e.Values = values.AsReadOnly();
    }

    private void HandleLayerChanged(object sender, System.EventArgs e)
    {
        Layer layer = sender as Layer;
        // Registered as the layer-renamed handler, it only acts when the renamed layer is the
        // table the grid shows.
        if (layer != null && layer.Id == dataGrid.DataGrid.TableId)
        {
            dataGrid.DataGrid.TableName = layer.Name;
            UpdateCaption();
        }
    }

    private void RaiseProjectChanged(object sender, System.EventArgs e)
    {
        if (projectChanged != null)
            projectChanged.Invoke(sender, e);
    }

    private void HandleDockTabChanged(object sender, DockTabChangeEventArgs e)
    {
        // Captured before Workspace is reassigned, so ChangeWorkspace gets the tab that was
        // selected before the switch.
        MapWorkspaceControl lastTab = SelectedMapTab;
        Workspace = GetWorkspaceFromDock(e.NewTab as DevComponents.DotNetBar.DockContainerItem);
        ChangeWorkspace(lastTab, SelectedMapTab);
    }

    private void HandleTabClosed(object sender, DockTabClosingEventArgs e)
    {
        // The dock layout is saved before this tab's item is removed from dockBar below.
        SaveDockLayout();
        MapWorkspaceControl workspace = GetWorkspaceFromDock(e.DockContainerItem);
        // Each detach creates a new delegate over the same method and target as the one attached,
        // one per workspace event, so this panel stops getting events from the disposed workspace.
        workspace.RemoveLayersSavedHandler(new EventHandler(HandleLayersSaved));
        workspace.RemoveTableRemovedHandler(new EventHandler(OnTableRemoved));
        workspace.RemoveProcedureProgressedHandler(new EventHandler(OnItemChanged));
        workspace.RemoveUpdateEndedHandler(new EventHandler(OnUpdateEnded));
        workspace.RemoveProjectChangedHandler(new EventHandler(RaiseProjectChanged));
        workspace.RemoveViewChangedHandler(new EventHandler(OnMapViewChanged));
        workspace.RemoveFeatureProgressHandler(new EventHandler<FeatureProgressEventArgs>(OnFeatureProgress));
        workspace.RemoveStepStartedHandler(new EventHandler<StepStartedEventArgs>(OnStepStarted));
        workspace.RemoveFeatureUpdatedHandler(new EventHandler<FeatureProcessedEventArgs>(OnFeatureUpdated));
        workspace.RemoveSelectionChangedHandler(new EventHandler<SelectionChangedEventArgs>(OnSelectionChanged));
        workspace.RemoveExtentChangedHandler(new EventHandler(OnWorkspaceExtentChanged));
        workspace.RemoveModeChangedHandler(new EventHandler(OnWorkspaceModeChanged));
        workspace.RemoveLayerGeometryChangedHandler(new EventHandler(OnLayerGeometryChanged));
        workspace.RemoveLayerAddedHandler(new EventHandler(OnWorkspaceLayerAdded));
        workspace.RemoveActiveTableChangedHandler(new EventHandler(OnActiveTableChanged));
        workspace.RemoveItemSortedHandler(new EventHandler<SortEventArgs>(OnItemSorted));
        workspace.RemoveSortCompletedHandler(new EventHandler<SortEventArgs>(OnSortCompleted));
        workspace.RemoveLayerRemovedHandler(new EventHandler(OnWorkspaceLayerRemoved));
        workspace.RemoveRefreshToggledHandler(new EventHandler(OnRefreshToggled));
        workspace.RemoveLayerRenamedHandler(new EventHandler(HandleLayerChanged));
        workspace.RemoveLayerDescriptionChangedHandler(new EventHandler(OnLayerDescriptionChanged));
        workspace.RemoveSelectionSyncedHandler(new EventHandler(OnSelectionSynced));
        workspace.RemoveDragCompletedHandler(new EventHandler(OnDragCompleted));
        workspace.RemoveNavigationRequestedHandler(new EventHandler<ExtentEventArgs>(OnNavigationRequested));
        workspace.RemoveMapChangedHandler(new EventHandler(HandleMapChanged));
        workspace.RemoveSelectionEndedHandler(new EventHandler(OnSelectionEnded));
        workspace.RemoveEditStartedHandler(new EventHandler(OnEditStarted));
        workspace.RemoveUnloadedHandler(new EventHandler(OnUnloaded));
        workspace.RemoveLoadedHandler(new EventHandler(OnLoaded));
        workspace.RemoveValidationStartedHandler(new EventHandler(RefreshLayerState));
        workspace.RemoveProcedureFinishedHandler(new EventHandler<ProgressiveProcedureEventArgs>(OnProcedureFinished));
        workspace.RemoveProcedureProgressHandler(new EventHandler<ProgressiveProcedureEventArgs>(OnProcedureProgress));
        workspace.RemoveProcedureStartedHandler(new EventHandler<ProgressiveProcedureEventArgs>(OnProcedureStarted));
        workspace.RemoveSymbolAddedHandler(new EventHandler<LayerEventArgs2>(HandleSymbolAdded));
        workspace.RemoveDataSourceValidatingHandler(new EventHandler<DataSourceValidatingEventArgs>(OnDataSourceValidating));
        workspace.RemoveValidationCompletedHandler(new EventHandler(OnViewRefreshed));
        OnTabClosed(workspace);
        // Auto refresh is off during the bulk table removal and back on after it.
        workspace.SetAutoRefresh(false);
        List<Guid> layerIds = new List<Guid>();
        // Layer ids are collected first and removed in a second loop, so removal does not change
        // the sequence being read.
        foreach (KeyValuePair<Guid, ConnectedLayer> source in workspace.CopySources())
        {
            layerIds.Add(source.Key);
        }
        foreach (Guid layerId in layerIds)
        {
            workspace.RemoveTable(layerId);
            LayerGrid.RemoveTable(layerId);
        }
        workspace.SetAutoRefresh(true);
        // A value of -1 means no tab is left selected, so the grid bar is hidden and the status
        // bar refreshed.
        if (dockBar.SelectedDockTab == -1)
        {
            SelectedMapTab = null;
            dataGridBar.Hide();
            UpdateStatusBar();
        }
        // Zero means no bulk close chose the next tab, so the workspace change is done here. It is
        // reset afterwards so the next close starts clean.
        if (selectedTabIndex == 0)
            ChangeWorkspace(workspace, SelectedMapTab);
        selectedTabIndex = 0;
        e.RemoveDockTab = true;
        dockBar.Items.Remove(e.DockContainerItem);
        workspace.ContextMenuStrip = null;
        workspace.Dispose();
    }

    private void CancelTabCloseIfVisible(object sender, DockTabClosingEventArgs e)
    {
        // While the tab menu is open a close is refused, so a bulk close started from that menu
        // stops after its first tab attempt.
        if (tabStripMenu.Visible)
        {
            e.Cancel = true;
            return;
        }
        ContextCancelEventArgs closingArgs = new ContextCancelEventArgs(GetWorkspaceFromDock(e.DockContainerItem));
        // Listeners can veto the close through closingArgs.Cancel.
        OnTabClosing(closingArgs);
        e.Cancel = closingArgs.Cancel;
        if (!e.Cancel)
        {
            // Selecting the tab chosen by a bulk close before this one goes lets HandleTabClosed
            // skip its own ChangeWorkspace call.
            if (selectedTabIndex > 0)
            {
                dockBar.SelectedDockTab = selectedTabIndex;
            }
        }
        else
            selectedTabIndex = 0;
    }

    private void HandleActivated(object sender, System.EventArgs e)
    {
        // Focus moves to the current workspace unless a workspace control already has focus;
        // otherwise the info event is raised instead.
        if (Workspace != null && !(ActiveControl is MapWorkspaceControl))
            Workspace.Select();
        else
            RaiseShowMyInfo();
    }

    private void HandleExportRequest(object sender, Zalnonor.SpatialManager.Common.UI.Controls.DataGridWithNavigation.ExportDataFileRequestedEventArgs e)
    {
        FileExportDialog fileDialog = FileExportDialog.Create(this.ParentForm, true, true, e.Filter, e.InitialDirectory, e.SuggestedName, null);
        fileDialog.Tag = this.ParentForm;
        fileDialog.Initialize();
        // Handled is set on cancel so the requester can tell that no file name was chosen and skip
        // the export.
        if (fileDialog.ShowDialog() == DialogResult.OK)
            e.Filename = fileDialog.GetFileName();
        else
            e.Handled = true;
    }

    private void StoreDirectoryPath(object sender, Zalnonor.SpatialManager.Common.UI.Controls.DataGridWithNavigation.DirectoryPathEventArgs e)
    {
        // Keeps the last export folder in user settings; LoadDirectoryPath reads the same setting
        // to seed the next export.
        appControl.UserSettings.SetDefaultDatagridExportPath(e.DirectoryPath);
    }

    private void LoadDirectoryPath(object sender, Zalnonor.SpatialManager.Common.UI.Controls.DataGridWithNavigation.DirectoryPathEventArgs e)
    {
        e.DirectoryPath = appControl.UserSettings.GetDefaultDatagridExportPath();
    }

    /// <summary>
    /// Clean up any resources being used.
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
