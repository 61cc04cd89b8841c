using System;
using System.Windows.Forms;
using Zalnonor.Common.Procedures;
using Zalnonor.DotNetMap.Data.Features;
using Zalnonor.DotNetMap.Data.Providers;
using Zalnonor.DotNetMap.Map.Selection;
using Zalnonor.DotNetMap.UI.DataSources;
using Zalnonor.SpatialManager.Common.Information;

public sealed partial class FeatureGridPanel : UserControl, IObjectInformation
{
    #region Workspace

    /// <summary>
    /// Moves the event subscriptions from the old workspace to the new one
    /// </summary>
    /// <param name="oldWorkspace">Workspace being left</param>
    /// <param name="newWorkspace">Workspace being activated</param>
    private void ChangeWorkspace(MapWorkspaceControl oldWorkspace, MapWorkspaceControl newWorkspace)
    {
        // Fires before any handler is moved, so subscribers still see the old workspace wired to
        // this panel when they get the old/new pair. Either item in the pair may be null.
        if (workspaceChanged != null)
            workspaceChanged(this, new ItemPairEventArgs(oldWorkspace, newWorkspace));

        // A null old workspace means there is nothing to detach, for example on the first
        // activation.
        if (oldWorkspace != null)
        {
            // Each removal builds a new delegate instance. Delegate equality compares target and
            // method, not instance, so a fresh delegate matches the one added earlier. Each entry
            // must keep the same delegate type as its counterpart in the attach block below.
            oldWorkspace.RemoveSourceAddedHandler(new EventHandler<OperationEventArgs>(OnSourceAdded));
            oldWorkspace.RemoveSourceRemovedHandler(new EventHandler<OperationEventArgs>(OnSourceRemoved));
            oldWorkspace.RemoveTableRemovedHandler(new EventHandler(OnTableRemoved));
            oldWorkspace.RemoveProcedureProgressedHandler(new EventHandler(OnItemChanged));
            oldWorkspace.RemoveUpdateEndedHandler(new EventHandler(OnUpdateEnded));
            oldWorkspace.RemoveProjectChangedHandler(new EventHandler(RaiseProjectChanged));
            oldWorkspace.RemoveViewChangedHandler(new EventHandler(OnMapViewChanged));
            oldWorkspace.RemoveFeatureProgressHandler(new EventHandler<FeatureProgressEventArgs>(OnFeatureProgress));
            oldWorkspace.RemoveStepStartedHandler(new EventHandler<StepStartedEventArgs>(OnStepStarted));
            oldWorkspace.RemoveFeatureUpdatedHandler(new EventHandler<FeatureProcessedEventArgs>(OnFeatureUpdated));
            oldWorkspace.RemoveSelectionChangedHandler(new EventHandler<SelectionChangedEventArgs>(OnSelectionChanged));
            oldWorkspace.RemoveExtentChangedHandler(new EventHandler(OnWorkspaceExtentChanged));
            oldWorkspace.RemoveModeChangedHandler(new EventHandler(OnWorkspaceModeChanged));
            oldWorkspace.RemoveLayerGeometryChangedHandler(new EventHandler(OnLayerGeometryChanged));
            oldWorkspace.RemoveLayerAddedHandler(new EventHandler(OnWorkspaceLayerAdded));
            oldWorkspace.RemoveActiveTableChangedHandler(new EventHandler(OnActiveTableChanged));
            oldWorkspace.RemoveItemSortedHandler(new EventHandler<SortEventArgs>(OnItemSorted));
            oldWorkspace.RemoveSortCompletedHandler(new EventHandler<SortEventArgs>(OnSortCompleted));
            oldWorkspace.RemoveLayerRemovedHandler(new EventHandler(OnWorkspaceLayerRemoved));
            oldWorkspace.RemoveRefreshToggledHandler(new EventHandler(OnRefreshToggled));
            oldWorkspace.RemoveLayerRenamedHandler(new EventHandler(HandleLayerChanged));
            oldWorkspace.RemoveLayerDescriptionChangedHandler(new EventHandler(OnLayerDescriptionChanged));
            oldWorkspace.RemoveSelectionSyncedHandler(new EventHandler(OnSelectionSynced));
            oldWorkspace.RemoveDragCompletedHandler(new EventHandler(OnDragCompleted));
            oldWorkspace.RemoveNavigationRequestedHandler(new EventHandler<ExtentEventArgs>(OnNavigationRequested));
            oldWorkspace.RemoveLayersSavedHandler(new EventHandler(HandleLayersSaved));
            oldWorkspace.RemoveMapChangedHandler(new EventHandler(HandleMapChanged));
            oldWorkspace.RemoveSelectionEndedHandler(new EventHandler(OnSelectionEnded));
            oldWorkspace.RemoveEditStartedHandler(new EventHandler(OnEditStarted));
            oldWorkspace.RemoveUnloadedHandler(new EventHandler(OnUnloaded));
            oldWorkspace.RemoveLoadedHandler(new EventHandler(OnLoaded));
            oldWorkspace.RemoveValidationStartedHandler(new EventHandler(RefreshLayerState));
            oldWorkspace.RemoveProcedureFinishedHandler(new EventHandler<ProgressiveProcedureEventArgs>(OnProcedureFinished));
            oldWorkspace.RemoveProcedureProgressHandler(new EventHandler<ProgressiveProcedureEventArgs>(OnProcedureProgress));
            oldWorkspace.RemoveProcedureStartedHandler(new EventHandler<ProgressiveProcedureEventArgs>(OnProcedureStarted));
            oldWorkspace.RemoveRowsChangedHandler(new EventHandler<SelectionStatusEventArgs>(OnRowsChanged));
            oldWorkspace.RemoveRowsRemovedHandler(new EventHandler<SelectionStatusEventArgs>(OnRowsRemoved));
            oldWorkspace.RemoveSymbolAddedHandler(new EventHandler<LayerEventArgs2>(HandleSymbolAdded));
            oldWorkspace.RemoveDataSourceValidatingHandler(new EventHandler<DataSourceValidatingEventArgs>(OnDataSourceValidating));
            oldWorkspace.RemoveValidationCompletedHandler(new EventHandler(OnViewRefreshed));
        }

        // A null new workspace leaves the panel detached from everything, and its own subscribers
        // then receive no further forwarded events.
        if (newWorkspace != null)
        {
            // The attach list mirrors the detach list above, entry for entry, in delegate type and
            // method. Adding an entry here without its removal counterpart keeps the panel
            // subscribed to a workspace after it is left. The panel then also forwards that
            // workspace's events.
            newWorkspace.AddSourceAddedHandler(new EventHandler<OperationEventArgs>(OnSourceAdded));
            newWorkspace.AddSourceRemovedHandler(new EventHandler<OperationEventArgs>(OnSourceRemoved));
            newWorkspace.AddTableRemovedHandler(new EventHandler(OnTableRemoved));
            newWorkspace.AddProcedureProgressedHandler(new EventHandler(OnItemChanged));
            newWorkspace.AddUpdateEndedHandler(new EventHandler(OnUpdateEnded));
            newWorkspace.AddProjectChangedHandler(new EventHandler(RaiseProjectChanged));
            newWorkspace.AddViewChangedHandler(new EventHandler(OnMapViewChanged));
            newWorkspace.AddFeatureProgressHandler(new EventHandler<FeatureProgressEventArgs>(OnFeatureProgress));
            newWorkspace.AddStepStartedHandler(new EventHandler<StepStartedEventArgs>(OnStepStarted));
            newWorkspace.AddFeatureUpdatedHandler(new EventHandler<FeatureProcessedEventArgs>(OnFeatureUpdated));
            newWorkspace.AddSelectionChangedHandler(new EventHandler<SelectionChangedEventArgs>(OnSelectionChanged));
            newWorkspace.AddExtentChangedHandler(new EventHandler(OnWorkspaceExtentChanged));
            newWorkspace.AddModeChangedHandler(new EventHandler(OnWorkspaceModeChanged));
            newWorkspace.AddLayerGeometryChangedHandler(new EventHandler(OnLayerGeometryChanged));
            newWorkspace.AddLayerAddedHandler(new EventHandler(OnWorkspaceLayerAdded));
            newWorkspace.AddActiveTableChangedHandler(new EventHandler(OnActiveTableChanged));
            newWorkspace.AddItemSortedHandler(new EventHandler<SortEventArgs>(OnItemSorted));
            newWorkspace.AddSortCompletedHandler(new EventHandler<SortEventArgs>(OnSortCompleted));
            newWorkspace.AddLayerRemovedHandler(new EventHandler(OnWorkspaceLayerRemoved));
            newWorkspace.AddRefreshToggledHandler(new EventHandler(OnRefreshToggled));
            newWorkspace.AddLayerRenamedHandler(new EventHandler(HandleLayerChanged));
            newWorkspace.AddLayerDescriptionChangedHandler(new EventHandler(OnLayerDescriptionChanged));
            newWorkspace.AddSelectionSyncedHandler(new EventHandler(OnSelectionSynced));
            newWorkspace.AddDragCompletedHandler(new EventHandler(OnDragCompleted));
            newWorkspace.AddNavigationRequestedHandler(new EventHandler<ExtentEventArgs>(OnNavigationRequested));
            newWorkspace.AddLayersSavedHandler(new EventHandler(HandleLayersSaved));
            newWorkspace.AddMapChangedHandler(new EventHandler(HandleMapChanged));
            newWorkspace.AddSelectionEndedHandler(new EventHandler(OnSelectionEnded));
            newWorkspace.AddEditStartedHandler(new EventHandler(OnEditStarted));
            newWorkspace.AddUnloadedHandler(new EventHandler(OnUnloaded));
            newWorkspace.AddLoadedHandler(new EventHandler(OnLoaded));
            newWorkspace.AddValidationStartedHandler(new EventHandler(RefreshLayerState));
            newWorkspace.AddProcedureFinishedHandler(new EventHandler<ProgressiveProcedureEventArgs>(OnProcedureFinished));
            newWorkspace.AddProcedureProgressHandler(new EventHandler<ProgressiveProcedureEventArgs>(OnProcedureProgress));
            newWorkspace.AddProcedureStartedHandler(new EventHandler<ProgressiveProcedureEventArgs>(OnProcedureStarted));
            newWorkspace.AddRowsChangedHandler(new EventHandler<SelectionStatusEventArgs>(OnRowsChanged));
            newWorkspace.AddRowsRemovedHandler(new EventHandler<SelectionStatusEventArgs>(OnRowsRemoved));
            newWorkspace.AddSymbolAddedHandler(new EventHandler<LayerEventArgs2>(HandleSymbolAdded));
            newWorkspace.AddDataSourceValidatingHandler(new EventHandler<DataSourceValidatingEventArgs>(OnDataSourceValidating));
            newWorkspace.AddValidationCompletedHandler(new EventHandler(OnViewRefreshed));
        }
    }

    /// <summary>
    /// Handler for workspace layer removed event
    /// </summary>
    /// <param name="sender">Sender</param>
    /// <param name="e">Event arguments</param>
    private void OnWorkspaceLayerRemoved(object sender, EventArgs e)
    {
        // A layer removed from the workspace is not forwarded as an event. It triggers
        // RaiseShowMyInfo instead.
        RaiseShowMyInfo();
    }

    #endregion

    #region Event subscription

    /// <summary>
    /// Subscribes a layers saved handler
    /// </summary>
    public void AddLayersSaved(EventHandler handler)
    {
        // A handler added twice is invoked twice. Each removal then takes off only its last
        // occurrence.
        layersSavedHandler += handler;
    }

    /// <summary>
    /// Unsubscribes a layers saved handler
    /// </summary>
    public void RemoveLayersSaved(EventHandler handler)
    {
        // Removing a handler that was never added leaves the list unchanged. Removing the last one
        // sets the field back to null, which is why every raise checks for null first.
        layersSavedHandler -= handler;
    }

    /// <summary>
    /// Fires the layers saved event
    /// </summary>
    private void RaiseLayersSaved(FeatureGridPanel sender, EventArgs e)
    {
        // The sender is passed through as given rather than forced to this panel.
        if (layersSavedHandler != null)
            layersSavedHandler(sender, e);
    }

    /// <summary>
    /// Subscribes an update ended handler
    /// </summary>
    public void AddUpdateEnded(EventHandler handler)
    {
        updateEndedHandler += handler;
    }

    /// <summary>
    /// Unsubscribes an update ended handler
    /// </summary>
    public void RemoveUpdateEnded(EventHandler handler)
    {
        updateEndedHandler -= handler;
    }

    /// <summary>
    /// Handler for workspace update ended event
    /// </summary>
    private void OnUpdateEnded(object sender, EventArgs e)
    {
        // The workspace's update-ended event is forwarded to the update ended subscribers. The
        // workspace's sender is passed on, not this panel.
        if (updateEndedHandler != null)
            updateEndedHandler(sender, e);
    }

    /// <summary>
    /// Subscribes a map view changed handler
    /// </summary>
    public void AddMapViewChanged(EventHandler handler)
    {
        mapViewChangedHandler += handler;
    }

    /// <summary>
    /// Unsubscribes a map view changed handler
    /// </summary>
    public void RemoveMapViewChanged(EventHandler handler)
    {
        mapViewChangedHandler -= handler;
    }

    /// <summary>
    /// Handler for workspace view changed event
    /// </summary>
    private void OnMapViewChanged(object sender, EventArgs e)
    {
        // The workspace's view changed event reaches the map view changed subscribers. Renaming
        // either side means updating this pairing.
        if (mapViewChangedHandler != null)
            mapViewChangedHandler(sender, e);
    }

    /// <summary>
    /// Subscribes a feature progress handler
    /// </summary>
    public void AddFeatureProgress(EventHandler<FeatureProgressEventArgs> handler)
    {
        // These subscribers receive the workspace's FeatureProgressEventArgs unchanged, through
        // the handler attached with that argument type in ChangeWorkspace.
        featureProgressHandler += handler;
    }

    /// <summary>
    /// Unsubscribes a feature progress handler
    /// </summary>
    public void RemoveFeatureProgress(EventHandler<FeatureProgressEventArgs> handler)
    {
        featureProgressHandler -= handler;
    }

    /// <summary>
    /// Handler for workspace feature progress event
    /// </summary>
    private void OnFeatureProgress(object sender, FeatureProgressEventArgs e)
    {
        // The sender stays the workspace rather than this panel, so subscribers can tell which
        // workspace reported progress.
        if (featureProgressHandler != null)
            featureProgressHandler(sender, e);
    }

    /// <summary>
    /// Subscribes a feature updated handler
    /// </summary>
    public void AddFeatureUpdated(EventHandler<FeatureProcessedEventArgs> handler)
    {
        // These subscribers receive FeatureProcessedEventArgs from the workspace.
        featureUpdatedHandler += handler;
    }

    /// <summary>
    /// Unsubscribes a feature updated handler
    /// </summary>
    public void RemoveFeatureUpdated(EventHandler<FeatureProcessedEventArgs> handler)
    {
        featureUpdatedHandler -= handler;
    }

    /// <summary>
    /// Handler for workspace feature processed event
    /// </summary>
    private void OnFeatureUpdated(object sender, FeatureProcessedEventArgs e)
    {
        // The workspace's feature processed event is forwarded to the featureUpdatedHandler
        // subscribers.
        if (featureUpdatedHandler != null)
            featureUpdatedHandler(sender, e);
    }

    /// <summary>
    /// Subscribes an extent changed handler
    /// </summary>
    public void AddExtentChanged(EventHandler handler)
    {
        extentChangedHandler += handler;
    }

    /// <summary>
    /// Unsubscribes an extent changed handler
    /// </summary>
    public void RemoveExtentChanged(EventHandler handler)
    {
        extentChangedHandler -= handler;
    }

    /// <summary>
    /// Handler for workspace extent changed event
    /// </summary>
    private void OnWorkspaceExtentChanged(object sender, EventArgs e)
    {
        if (extentChangedHandler != null)
            extentChangedHandler(sender, e);
    }

    /// <summary>
    /// Subscribes a mode changed handler
    /// </summary>
    public void AddModeChanged(EventHandler handler)
    {
        // These subscribers are fed by the workspace's mode changed event, through
        // OnWorkspaceModeChanged.
        modeChangedHandler += handler;
    }

    /// <summary>
    /// Unsubscribes a mode changed handler
    /// </summary>
    public void RemoveModeChanged(EventHandler handler)
    {
        modeChangedHandler -= handler;
    }

    /// <summary>
    /// Handler for workspace mode changed event
    /// </summary>
    private void OnWorkspaceModeChanged(object sender, EventArgs e)
    {
        // The workspace's mode changed event is forwarded to the mode changed subscribers.
        if (modeChangedHandler != null)
            modeChangedHandler(sender, e);
    }

    /// <summary>
    /// Subscribes a layer geometry changed handler
    /// </summary>
    public void AddLayerGeometryChanged(EventHandler handler)
    {
        // The layerGeometryChangedHandler subscribers are fed by the workspace's layer geometry
        // changed event, not by its layer added event.
        layerGeometryChangedHandler += handler;
    }

    /// <summary>
    /// Unsubscribes a layer geometry changed handler
    /// </summary>
    public void RemoveLayerGeometryChanged(EventHandler handler)
    {
        layerGeometryChangedHandler -= handler;
    }

    /// <summary>
    /// Handler for workspace layer geometry changed event
    /// </summary>
    private void OnLayerGeometryChanged(object sender, EventArgs e)
    {
        // The workspace's layer geometry changed event is forwarded to the
        // layerGeometryChangedHandler subscribers.
        if (layerGeometryChangedHandler != null)
            layerGeometryChangedHandler(sender, e);
    }

    /// <summary>
    /// Subscribes a layer added handler
    /// </summary>
    public void AddLayerAdded(EventHandler handler)
    {
        // The layerAddedHandler subscribers are fed by the workspace's layer added event, through
        // OnWorkspaceLayerAdded.
        layerAddedHandler += handler;
    }

    /// <summary>
    /// Unsubscribes a layer added handler
    /// </summary>
    public void RemoveLayerAdded(EventHandler handler)
    {
        layerAddedHandler -= handler;
    }

    /// <summary>
    /// Handler for workspace layer added event
    /// </summary>
    private void OnWorkspaceLayerAdded(object sender, EventArgs e)
    {
        // The workspace's layer added event is forwarded to the layerAddedHandler subscribers.
        if (layerAddedHandler != null)
            layerAddedHandler(sender, e);
    }

    /// <summary>
    /// Subscribes an active table changed handler
    /// </summary>
    public void AddActiveTableChanged(EventHandler handler)
    {
        // Subscribers here are notified when the workspace's active table changes.
        activeTableChanged += handler;
    }

    /// <summary>
    /// Unsubscribes an active table changed handler
    /// </summary>
    public void RemoveActiveTableChanged(EventHandler handler)
    {
        activeTableChanged -= handler;
    }

    /// <summary>
    /// Handler for workspace active table changed event
    /// </summary>
    private void OnActiveTableChanged(object sender, EventArgs e)
    {
        if (activeTableChanged != null)
            activeTableChanged(sender, e);
    }

    /// <summary>
    /// Subscribes an item sorted handler
    /// </summary>
    public void AddItemSorted(EventHandler handler)
    {
        // The subscriber type is a plain EventHandler. The forwarded SortEventArgs arrive typed as
        // EventArgs, so subscribers must cast to read them.
        itemSorted += handler;
    }

    /// <summary>
    /// Unsubscribes an item sorted handler
    /// </summary>
    public void RemoveItemSorted(EventHandler handler)
    {
        itemSorted -= handler;
    }

    /// <summary>
    /// Handler for workspace sort event
    /// </summary>
    private void OnItemSorted(object sender, SortEventArgs e)
    {
        // A SortEventArgs is passed where EventArgs is expected. This compiles only if
        // SortEventArgs derives from EventArgs.
        if (itemSorted != null)
            itemSorted(sender, e);
    }

    /// <summary>
    /// Subscribes a sort completed handler
    /// </summary>
    public void AddSortCompleted(EventHandler handler)
    {
        // The sort completed subscribers are fed by the sort completed event, with SortEventArgs as
        // the arguments.
        sortCompleted += handler;
    }

    /// <summary>
    /// Unsubscribes a sort completed handler
    /// </summary>
    public void RemoveSortCompleted(EventHandler handler)
    {
        sortCompleted -= handler;
    }

    /// <summary>
    /// Handler for workspace sort completed event
    /// </summary>
    private void OnSortCompleted(object sender, SortEventArgs e)
    {
        // The workspace's sort completed event is forwarded to the sort completed subscribers.
        if (sortCompleted != null)
            sortCompleted(sender, e);
    }

    /// <summary>
    /// Subscribes a selection ended handler
    /// </summary>
    public void AddSelectionEnded(EventHandler handler)
    {
        selectionEndedHandler += handler;
    }

    /// <summary>
    /// Unsubscribes a selection ended handler
    /// </summary>
    public void RemoveSelectionEnded(EventHandler handler)
    {
        selectionEndedHandler -= handler;
    }

    /// <summary>
    /// Handler for workspace selection ended event
    /// </summary>
    private void OnSelectionEnded(object sender, EventArgs e)
    {
        if (selectionEndedHandler != null)
            selectionEndedHandler(sender, e);
    }

    /// <summary>
    /// Subscribes an edit started handler
    /// </summary>
    public void AddEditStarted(EventHandler handler)
    {
        editStartedHandler += handler;
    }

    /// <summary>
    /// Unsubscribes an edit started handler
    /// </summary>
    public void RemoveEditStarted(EventHandler handler)
    {
        editStartedHandler -= handler;
    }

    /// <summary>
    /// Handler for workspace edit started event
    /// </summary>
    private void OnEditStarted(object sender, EventArgs e)
    {
        if (editStartedHandler != null)
            editStartedHandler(sender, e);
    }

    /// <summary>
    /// Subscribes a data source validating handler
    /// </summary>
    public void AddDataSourceValidating(EventHandler handler)
    {
        // Nothing shown in this file calls RaiseDataSourceValidating. The workspace's validating
        // event is routed to OnDataSourceValidating in ChangeWorkspace instead.
        dataSourceValidating += handler;
    }

    /// <summary>
    /// Unsubscribes a data source validating handler
    /// </summary>
    public void RemoveDataSourceValidating(EventHandler handler)
    {
        dataSourceValidating -= handler;
    }

    /// <summary>
    /// Fires the data source validating event
    /// </summary>
    private void RaiseDataSourceValidating(object sender, EventArgs e)
    {
        // The sender is passed through unchanged, as with the other forwarding methods.
        if (dataSourceValidating != null)
            dataSourceValidating(sender, e);
    }

    #endregion
}
