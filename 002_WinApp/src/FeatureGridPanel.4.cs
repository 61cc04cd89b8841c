using System;
using System.Windows.Forms;
using Zalnonor.Common.UI.Controls;
using Zalnonor.SpatialManager.Common.Information;
using Zalnonor.SpatialManager.Common.UI.Controls;

public sealed partial class FeatureGridPanel : UserControl, IObjectInformation
{
    #region events
    /// <summary>
    /// Every add and remove locks on the panel itself, so concurrent subscriptions do not lose each
    /// other's delegate combines. Removing a handler that was never added does nothing.
    /// </summary>
    public void AddLoaded(EventHandler e)
    {
        lock (this)
        { loaded += e; }
    }

    public void RemoveLoaded(EventHandler e)
    {
        lock (this)
        { loaded -= e; }
    }
    private void OnLoaded(object sender, EventArgs e)
    {
        // With no subscribers the field is null, so raising is skipped rather than throwing.
        if (loaded != null)
        {
            loaded(sender, e);
        }
    }

    /// <summary>
    /// Handlers added here are raised by OnUnloaded through saveEndedHandler.
    /// </summary>
    public void AddUnloaded(EventHandler e)
    {
        lock (this)
        { saveEndedHandler += e; }
    }

    public void RemoveUnloaded(EventHandler e)
    {
        lock (this)
        { saveEndedHandler -= e; }
    }
    private void OnUnloaded(object sender, EventArgs e)
    {
        if (saveEndedHandler != null)
        {
            saveEndedHandler(sender, e);
        }
    }

    public void AddClicked(EventHandler e)
    {
        lock (this)
        { clicked += e; }
    }

    public void RemoveClicked(EventHandler e)
    {
        lock (this)
        { clicked -= e; }
    }
    private void OnClicked(object sender, EventArgs e)
    {
        if (clicked != null)
        {
            clicked(sender, e);
        }
    }

    /// <summary>
    /// The AddCellUpdateRequested overloads differ only in handler type, and the compiler picks one
    /// by the delegate's argument type. This one stores the handler in rowSelected, which
    /// OnRowSelected raises.
    /// </summary>
    public void AddCellUpdateRequested(EventHandler<ContextCancelEventArgs> e)
    {
        lock (this)
        { rowSelected += e; }
    }

    public void RemoveCellUpdateRequested(EventHandler<ContextCancelEventArgs> e)
    {
        lock (this)
        { rowSelected -= e; }
    }
    /// <summary>
    /// The row events always pass this panel as sender. Most other raisers forward the sender they
    /// are given.
    /// </summary>
    private void OnRowSelected(ContextCancelEventArgs e)
    {
        if (rowSelected != null)
        {
            rowSelected(this, e);
        }
    }

    /// <summary>
    /// The AddExtentChanged overloads are also chosen by argument type. This one feeds
    /// rowActivated, which OnRowActivated raises.
    /// </summary>
    public void AddExtentChanged(EventHandler<ContextCancelEventArgs> e)
    {
        lock (this)
        { rowActivated += e; }
    }

    public void RemoveExtentChanged(EventHandler<ContextCancelEventArgs> e)
    {
        lock (this)
        { rowActivated -= e; }
    }
    private void OnRowActivated(ContextCancelEventArgs e)
    {
        if (rowActivated != null)
        {
            rowActivated(this, e);
        }
    }

    public void AddRefreshRequested(EventHandler e)
    {
        lock (this)
        { dataChanged2 += e; }
    }

    public void RemoveRefreshRequested(EventHandler e)
    {
        lock (this)
        { dataChanged2 -= e; }
    }
    private void OnDataChanged2(object sender, EventArgs e)
    {
        if (dataChanged2 != null)
        {
            dataChanged2(sender, e);
        }
    }

    /// <summary>
    /// Handlers go into contentChanged, which no raiser in this file invokes.
    /// </summary>
    public void AddRefreshed(EventHandler e)
    {
        lock (this)
        { contentChanged += e; }
    }

    public void RemoveRefreshed(EventHandler e)
    {
        lock (this)
        { contentChanged -= e; }
    }

    public void AddNavigated(EventHandler e)
    {
        lock (this)
        { navigated += e; }
    }

    public void RemoveNavigated(EventHandler e)
    {
        lock (this)
        { navigated -= e; }
    }
    /// <summary>
    /// The sender comes from the caller; the arguments are always EventArgs.Empty.
    /// </summary>
    private void OnNavigated(object sender)
    {
        if (navigated != null)
        {
            navigated(sender, EventArgs.Empty);
        }
    }

    /// <summary>
    /// This overload feeds cellUpdateRequested, which OnCellUpdateRequested raises with this panel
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
    /// This overload feeds gridRowChangedHandler, which OnNavigationRequested raises.
    /// </summary>
    public void AddCellUpdateRequested(EventHandler<ExtentEventArgs> e)
    {
        lock (this)
        { gridRowChangedHandler += e; }
    }

    public void RemoveCellUpdateRequested(EventHandler<ExtentEventArgs> e)
    {
        lock (this)
        { gridRowChangedHandler -= e; }
    }
    private void OnNavigationRequested(object sender, ExtentEventArgs e)
    {
        if (gridRowChangedHandler != null)
        {
            gridRowChangedHandler(sender, e);
        }
    }

    public void AddFiltered(EventHandler e)
    {
        lock (this)
        { filtered += e; }
    }

    public void RemoveFiltered(EventHandler e)
    {
        lock (this)
        { filtered -= e; }
    }
    private void OnFiltered(object sender, EventArgs e)
    {
        if (filtered != null)
        {
            filtered(sender, e);
        }
    }

    /// <summary>
    /// Handlers go into gridClosedHandler, which OnSorted raises.
    /// </summary>
    public void AddSorted(EventHandler e)
    {
        lock (this)
        { gridClosedHandler += e; }
    }

    public void RemoveSorted(EventHandler e)
    {
        lock (this)
        { gridClosedHandler -= e; }
    }
    private void OnSorted(object sender, EventArgs e)
    {
        if (gridClosedHandler != null)
        {
            gridClosedHandler(sender, e);
        }
    }

    public void AddContentChanged(EventHandler e)
    {
        lock (this)
        { contentChanged2 += e; }
    }
    public void RemoveContentChanged(EventHandler e)
    {
        lock (this)
        { contentChanged2 -= e; }
    }
    /// <summary>
    /// Subscribers run first, so the grid refresh and status bar update below see any state they
    /// changed. The refresh happens only while isDataGridShown is set; RaiseShowMyInfo runs on every
    /// call.
    /// </summary>
    private void OnContentChanged(object sender, EventArgs e)
    {
        if (contentChanged2 != null)
        {
            contentChanged2(sender, e);
        }
        if (isDataGridShown)
        {
            dataGrid.DataGrid.Refresh();
            UpdateStatusBar();
        }
        RaiseShowMyInfo();
    }

    /// <summary>
    /// This overload feeds progressChanged, which OnProgressChanged raises.
    /// </summary>
    public void AddCellUpdateRequested(EventHandler<Zalnonor.Common.Procedures.ProgressiveProcedureEventArgs> e)
    {
        lock (this)
        { progressChanged += e; }
    }

    public void RemoveCellUpdateRequested(EventHandler<Zalnonor.Common.Procedures.ProgressiveProcedureEventArgs> e)
    {
        lock (this)
        { progressChanged -= e; }
    }
    private void OnProgressChanged(object sender, Zalnonor.Common.Procedures.ProgressiveProcedureEventArgs e)
    {
        if (progressChanged != null)
        {
            progressChanged(sender, e);
        }
    }

    /// <summary>
    /// This overload feeds procedureStarted, which OnProcedureStarted raises.
    /// </summary>
    public void AddExtentChanged(EventHandler<Zalnonor.Common.Procedures.ProgressiveProcedureEventArgs> e)
    {
        lock (this)
        { procedureStarted += e; }
    }

    public void RemoveExtentChanged(EventHandler<Zalnonor.Common.Procedures.ProgressiveProcedureEventArgs> e)
    {
        lock (this)
        { procedureStarted -= e; }
    }
    private void OnProcedureStarted(object sender, Zalnonor.Common.Procedures.ProgressiveProcedureEventArgs e)
    {
        if (procedureStarted != null)
        {
            procedureStarted(sender, e);
        }
    }

    public void AddDismissed(EventHandler<Zalnonor.Common.Procedures.ProgressiveProcedureEventArgs> e)
    {
        lock (this)
        { procedureCompleted += e; }
    }

    public void RemoveDismissed(EventHandler<Zalnonor.Common.Procedures.ProgressiveProcedureEventArgs> e)
    {
        lock (this)
        { procedureCompleted -= e; }
    }
    private void OnProcedureCompleted(object sender, Zalnonor.Common.Procedures.ProgressiveProcedureEventArgs e)
    {
        if (procedureCompleted != null)
        {
            procedureCompleted(sender, e);
        }
    }

    /// <summary>
    /// This overload feeds selectionStatusHandler, which OnRowsChanged raises.
    /// </summary>
    public void AddCellUpdateRequested(EventHandler<SelectionStatusEventArgs> e)
    {
        lock (this)
        { selectionStatusHandler += e; }
    }

    public void RemoveCellUpdateRequested(EventHandler<SelectionStatusEventArgs> e)
    {
        lock (this)
        { selectionStatusHandler -= e; }
    }
    private void OnRowsChanged(object sender, SelectionStatusEventArgs e)
    {
        if (selectionStatusHandler != null)
        {
            selectionStatusHandler(sender, e);
        }
    }

    /// <summary>
    /// This overload feeds procedureEndedHandler, which OnRowsRemoved raises.
    /// </summary>
    public void AddExtentChanged(EventHandler<SelectionStatusEventArgs> e)
    {
        lock (this)
        { procedureEndedHandler += e; }
    }

    public void RemoveExtentChanged(EventHandler<SelectionStatusEventArgs> e)
    {
        lock (this)
        { procedureEndedHandler -= e; }
    }
    private void OnRowsRemoved(object sender, SelectionStatusEventArgs e)
    {
        if (procedureEndedHandler != null)
        {
            procedureEndedHandler(sender, e);
        }
    }
    #endregion
}
