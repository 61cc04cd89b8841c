/*
 * Exposes the panel's notifications through Add/Remove method pairs rather than C# event
 * declarations, each pair editing one multicast delegate field. Adding and removing lock on the
 * panel instance, and a matching private raiser invokes that field only when it is non-null. Most
 * raisers forward the sender they receive. The save, save-as and cell-update raisers pass the
 * panel itself. Raising a selection change also refreshes the grid and the status bar when the
 * grid is shown, and then calls RaiseShowMyInfo.
 */
using System;
using System.Windows.Forms;
using Zalnonor.Common.UI.Controls;
using Zalnonor.SpatialManager.Common.Information;
using Zalnonor.SpatialManager.Common.UI.Controls;

public sealed partial class FeatureGridPanel : UserControl, IObjectInformation
{
    #region events
    /// <summary>
    /// Subscribing combines the handler into the multicast delegate while holding a lock on the
    /// panel, so two threads adding at once cannot lose each other's handler. Adding the same
    /// handler twice makes it run twice per raise, and adding null leaves the list unchanged.
    /// </summary>
    public void AddLoaded(EventHandler e)
    {
        lock (this)
        { loaded += e; }
    }

    /// <summary>
    /// Removal drops only the last matching occurrence of the handler. Removing a handler that was
    /// never added, or null, leaves the list as it was.
    /// </summary>
    public void RemoveLoaded(EventHandler e)
    {
        lock (this)
        { loaded -= e; }
    }
    private void OnLoaded(object sender, EventArgs e)
    {
        // With no subscribers the field is null, and this check keeps a raise with zero handlers
        // from throwing NullReferenceException.
        if (loaded != null)
        {
            // Handlers run in the order they were added. If one throws, the handlers after it do
            // not run and the exception reaches whoever called OnLoaded.
            loaded(sender, e);
        }
    }

    /// <summary>
    /// Handlers added here are raised by OnUnloaded through unloadedHandler.
    /// </summary>
    public void AddUnloaded(EventHandler e)
    {
        lock (this)
        { unloadedHandler += e; }
    }

    public void RemoveUnloaded(EventHandler e)
    {
        lock (this)
        { unloadedHandler -= e; }
    }
    private void OnUnloaded(object sender, EventArgs e)
    {
        // The same null guard as OnLoaded applies, so unloading with no subscribers does nothing.
        if (unloadedHandler != null)
        {
            unloadedHandler(sender, e);
        }
    }

    public void AddMapChanged(EventHandler e)
    {
        lock (this)
        { mapChanged += e; }
    }

    public void RemoveMapChanged(EventHandler e)
    {
        lock (this)
        { mapChanged -= e; }
    }
    private void OnMapChanged(object sender, EventArgs e)
    {
        // The sender and args are forwarded exactly as received.
        if (mapChanged != null)
        {
            mapChanged(sender, e);
        }
    }

    /// <summary>
    /// This stores the handler in saveRequestedHandler, which OnSaveRequested raises.
    /// </summary>
    public void AddSaveRequested(EventHandler<ContextCancelEventArgs> e)
    {
        lock (this)
        { saveRequestedHandler += e; }
    }

    public void RemoveSaveRequested(EventHandler<ContextCancelEventArgs> e)
    {
        lock (this)
        { saveRequestedHandler -= e; }
    }
    /// <summary>
    /// The save request events always pass this panel as sender. Most other raisers forward the
    /// sender they are given.
    /// </summary>
    private void OnSaveRequested(ContextCancelEventArgs e)
    {
        // Every subscriber receives the same ContextCancelEventArgs instance in turn. A value one
        // handler writes into it is therefore visible to later handlers and to the caller after
        // this returns.
        if (saveRequestedHandler != null)
        {
            saveRequestedHandler(this, e);
        }
    }

    /// <summary>
    /// This feeds saveAsRequestedHandler, which OnSaveAsRequested raises.
    /// </summary>
    public void AddSaveAsRequested(EventHandler<ContextCancelEventArgs> e)
    {
        lock (this)
        { saveAsRequestedHandler += e; }
    }

    public void RemoveSaveAsRequested(EventHandler<ContextCancelEventArgs> e)
    {
        lock (this)
        { saveAsRequestedHandler -= e; }
    }
    private void OnSaveAsRequested(ContextCancelEventArgs e)
    {
        // This works like OnSaveRequested, sharing one args instance across all save-as
        // subscribers.
        if (saveAsRequestedHandler != null)
        {
            saveAsRequestedHandler(this, e);
        }
    }

    public void AddSaveAllRequested(EventHandler e)
    {
        lock (this)
        { saveAllRequestedHandler += e; }
    }

    public void RemoveSaveAllRequested(EventHandler e)
    {
        lock (this)
        { saveAllRequestedHandler -= e; }
    }
    /// <summary>
    /// Unlike the save and save-as raisers, this forwards the caller's sender and plain EventArgs.
    /// </summary>
    private void OnSaveAllRequested(object sender, EventArgs e)
    {
        if (saveAllRequestedHandler != null)
        {
            saveAllRequestedHandler(sender, e);
        }
    }

    /// <summary>
    /// Handlers go into projectChanged, which no raiser in this file invokes.
    /// </summary>
    public void AddProjectChanged(EventHandler e)
    {
        lock (this)
        { projectChanged += e; }
    }

    public void RemoveProjectChanged(EventHandler e)
    {
        lock (this)
        { projectChanged -= e; }
    }

    public void AddOpenRequested(EventHandler e)
    {
        lock (this)
        { openRequested += e; }
    }

    public void RemoveOpenRequested(EventHandler e)
    {
        lock (this)
        { openRequested -= e; }
    }
    /// <summary>
    /// Only a sender is taken and EventArgs.Empty is always passed, so subscribers learn who asked
    /// but get no other data.
    /// </summary>
    private void OnOpenRequested(object sender)
    {
        if (openRequested != null)
        {
            openRequested(sender, EventArgs.Empty);
        }
    }

    /// <summary>
    /// This feeds cellUpdateRequested, which OnCellUpdateRequested raises with this panel
    /// as sender.
    /// </summary>
    public void AddCellUpdateRequested(EventHandler<DataGridViewMultipleCellUpdateRequiredEventArgs> e)
    {
        lock (this)
        { cellUpdateRequested += e; }
    }

    public void RemoveCellUpdateRequested(EventHandler<DataGridViewMultipleCellUpdateRequiredEventArgs> e)
    {
        lock (this)
        { cellUpdateRequested -= e; }
    }
    private void OnCellUpdateRequested(DataGridViewMultipleCellUpdateRequiredEventArgs e)
    {
        if (cellUpdateRequested != null)
        {
            cellUpdateRequested(this, e);
        }
    }

    /// <summary>
    /// This feeds navigationRequestedHandler, which OnNavigationRequested raises.
    /// </summary>
    public void AddNavigationRequested(EventHandler<ExtentEventArgs> e)
    {
        lock (this)
        { navigationRequestedHandler += e; }
    }

    public void RemoveNavigationRequested(EventHandler<ExtentEventArgs> e)
    {
        lock (this)
        { navigationRequestedHandler -= e; }
    }
    /// <summary>
    /// The caller's sender and the ExtentEventArgs are passed on unchanged.
    /// </summary>
    private void OnNavigationRequested(object sender, ExtentEventArgs e)
    {
        if (navigationRequestedHandler != null)
        {
            navigationRequestedHandler(sender, e);
        }
    }

    public void AddSpatialQueryRequested(EventHandler e)
    {
        lock (this)
        { spatialQueryRequested += e; }
    }

    public void RemoveSpatialQueryRequested(EventHandler e)
    {
        lock (this)
        { spatialQueryRequested -= e; }
    }
    private void OnSpatialQueryRequested(object sender, EventArgs e)
    {
        // With no subscribers the request is dropped without any effect.
        if (spatialQueryRequested != null)
        {
            spatialQueryRequested(sender, e);
        }
    }

    /// <summary>
    /// Handlers go into dataGridRequestedHandler, which OnDataGridRequested raises.
    /// </summary>
    public void AddDataGridRequested(EventHandler e)
    {
        lock (this)
        { dataGridRequestedHandler += e; }
    }

    public void RemoveDataGridRequested(EventHandler e)
    {
        lock (this)
        { dataGridRequestedHandler -= e; }
    }
    private void OnDataGridRequested(object sender, EventArgs e)
    {
        if (dataGridRequestedHandler != null)
        {
            dataGridRequestedHandler(sender, e);
        }
    }

    /// <summary>
    /// Handlers added here are invoked from RaiseSelectionChanged, which does more after calling
    /// them.
    /// </summary>
    public void AddSelectionChanged(EventHandler e)
    {
        lock (this)
        { selectionChanged += e; }
    }
    public void RemoveSelectionChanged(EventHandler e)
    {
        lock (this)
        { selectionChanged -= e; }
    }
    /// <summary>
    /// Subscribers run first, so the grid refresh and status bar update below see any state they
    /// changed. The refresh happens only while isDataGridShown is set; RaiseShowMyInfo runs on every
    /// call.
    /// </summary>
    private void RaiseSelectionChanged(object sender, EventArgs e)
    {
        if (selectionChanged != null)
        {
            // If a subscriber throws here, the grid refresh, the status bar update and
            // RaiseShowMyInfo below are all skipped for this change.
            selectionChanged(sender, e);
        }
        if (isDataGridShown)
        {
            // Refresh invalidates the grid and repaints it at once, so the rows reflect the new
            // selection before the status bar is recomputed.
            dataGrid.DataGrid.Refresh();
            UpdateStatusBar();
        }
        RaiseShowMyInfo();
    }

    /// <summary>
    /// This feeds procedureFinishedHandler, which OnProcedureFinished raises.
    /// </summary>
    public void AddProcedureFinished(EventHandler<Zalnonor.Common.Procedures.ProgressiveProcedureEventArgs> e)
    {
        lock (this)
        { procedureFinishedHandler += e; }
    }

    public void RemoveProcedureFinished(EventHandler<Zalnonor.Common.Procedures.ProgressiveProcedureEventArgs> e)
    {
        lock (this)
        { procedureFinishedHandler -= e; }
    }
    /// <summary>
    /// The three procedure raisers share the ProgressiveProcedureEventArgs type, but each has its
    /// own delegate field, so a listener must subscribe separately to each stage it wants.
    /// </summary>
    private void OnProcedureFinished(object sender, Zalnonor.Common.Procedures.ProgressiveProcedureEventArgs e)
    {
        if (procedureFinishedHandler != null)
        {
            procedureFinishedHandler(sender, e);
        }
    }

    /// <summary>
    /// This feeds procedureProgressHandler, which OnProcedureProgress raises.
    /// </summary>
    public void AddProcedureProgress(EventHandler<Zalnonor.Common.Procedures.ProgressiveProcedureEventArgs> e)
    {
        lock (this)
        { procedureProgressHandler += e; }
    }

    public void RemoveProcedureProgress(EventHandler<Zalnonor.Common.Procedures.ProgressiveProcedureEventArgs> e)
    {
        lock (this)
        { procedureProgressHandler -= e; }
    }
    private void OnProcedureProgress(object sender, Zalnonor.Common.Procedures.ProgressiveProcedureEventArgs e)
    {
        if (procedureProgressHandler != null)
        {
            procedureProgressHandler(sender, e);
        }
    }

    public void AddProcedureStarted(EventHandler<Zalnonor.Common.Procedures.ProgressiveProcedureEventArgs> e)
    {
        // The started stage is stored in procedureStartedHandler, apart from the progress and
        // finished lists.
        lock (this)
        { procedureStartedHandler += e; }
    }

    public void RemoveProcedureStarted(EventHandler<Zalnonor.Common.Procedures.ProgressiveProcedureEventArgs> e)
    {
        lock (this)
        { procedureStartedHandler -= e; }
    }
    private void OnProcedureStarted(object sender, Zalnonor.Common.Procedures.ProgressiveProcedureEventArgs e)
    {
        if (procedureStartedHandler != null)
        {
            // The sender and progress args pass through unchanged, as in the other procedure
            // raisers.
            procedureStartedHandler(sender, e);
        }
    }

    /// <summary>
    /// This feeds rowsChangedHandler, which OnRowsChanged raises.
    /// </summary>
    public void AddRowsChanged(EventHandler<SelectionStatusEventArgs> e)
    {
        lock (this)
        { rowsChangedHandler += e; }
    }

    public void RemoveRowsChanged(EventHandler<SelectionStatusEventArgs> e)
    {
        lock (this)
        { rowsChangedHandler -= e; }
    }
    private void OnRowsChanged(object sender, SelectionStatusEventArgs e)
    {
        // OnRowsChanged and OnRowsRemoved both carry SelectionStatusEventArgs, but their handlers
        // live in separate fields, so subscribing to one does not deliver the other.
        if (rowsChangedHandler != null)
        {
            rowsChangedHandler(sender, e);
        }
    }

    /// <summary>
    /// This feeds rowsRemovedHandler, which OnRowsRemoved raises.
    /// </summary>
    public void AddRowsRemoved(EventHandler<SelectionStatusEventArgs> e)
    {
        lock (this)
        { rowsRemovedHandler += e; }
    }

    public void RemoveRowsRemoved(EventHandler<SelectionStatusEventArgs> e)
    {
        lock (this)
        { rowsRemovedHandler -= e; }
    }
    private void OnRowsRemoved(object sender, SelectionStatusEventArgs e)
    {
        if (rowsRemovedHandler != null)
        {
            // Like every raiser here, this runs on the caller's thread without taking the lock
            // that Add and Remove use.
            rowsRemovedHandler(sender, e);
        }
    }
    #endregion
}
