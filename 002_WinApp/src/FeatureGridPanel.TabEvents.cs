/*
 * Supplies the feature grid panel's public event plumbing and the handlers that tie the grid to
 * its map tabs. Each event has an Add/Remove pair that updates a private delegate field without
 * locking, and a private On method that raises it. Some raisers forward the original sender and
 * arguments; others substitute this panel as sender or send EventArgs.Empty. The handlers below
 * share newly added symbols with every other open tab, feed selection counts to the grid status
 * bar, and turn grid rows into one bounding box that the selected map tab zooms to or centres on.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows.Forms;
using Zalnonor.DotNetMap.Data.Features;
using Zalnonor.DotNetMap.Data.Providers;
using Zalnonor.DotNetMap.Geometries;
using Zalnonor.DotNetMap.Map.Layers;
using Zalnonor.DotNetMap.Map.Selection;
using Zalnonor.DotNetMap.UI.DataSources;
using Zalnonor.SpatialManager.Common.Information;
using Zalnonor.SpatialManager.Common.UI.Controls;

public sealed partial class FeatureGridPanel : UserControl, IObjectInformation
{
    #region Events
    /// <summary>
    /// Subscribes a handler without a lock: build a new combined delegate from a snapshot of the
    /// field, then publish it with a compare-and-swap. If another thread replaced the field in
    /// between, the swap fails and the loop retries against the newer value, so no concurrent
    /// subscription is lost.
    /// </summary>
    public void AddStepStarted(EventHandler<StepStartedEventArgs> e)
    {
        // Snapshot taken once before the loop; after that the loop refreshes it from
        // CompareExchange's return value instead of rereading the field.
        EventHandler<StepStartedEventArgs> handler = stepStarted; // atomic operation
        EventHandler<StepStartedEventArgs> previous;
        do
        {
            previous = handler;
            // Combine with a null previous value simply yields e, so the first subscriber needs no
            // special case.
            EventHandler<StepStartedEventArgs> combined = (EventHandler<StepStartedEventArgs>)Delegate.Combine(previous, e);
            // CompareExchange returns the value the field held before the call. It equals previous only
            // when the swap succeeded, which ends the loop.
            handler = Interlocked.CompareExchange<EventHandler<StepStartedEventArgs>>(ref stepStarted, combined, previous);
        } while (handler != previous);
    }
    /// <summary>
    /// Unsubscribes with the same compare-and-swap retry loop as AddStepStarted, using
    /// Delegate.Remove in place of Combine.
    /// </summary>
    public void RemoveStepStarted(EventHandler<StepStartedEventArgs> e)
    {
        EventHandler<StepStartedEventArgs> handler = stepStarted; // atomic operation
        EventHandler<StepStartedEventArgs> previous;
        do
        {
            previous = handler;
            // Remove returns the list unchanged when e is not subscribed, and null once the last
            // handler is gone, which leaves the field null as the raisers expect.
            EventHandler<StepStartedEventArgs> removed = (EventHandler<StepStartedEventArgs>)Delegate.Remove(previous, e);
            handler = Interlocked.CompareExchange<EventHandler<StepStartedEventArgs>>(ref stepStarted, removed, previous);
        } while (handler != previous);
    }
    /// <summary>
    /// Forwards the original sender and arguments untouched, so subscribers see the object that
    /// started the step rather than this panel.
    /// </summary>
    private void OnStepStarted(object e, StepStartedEventArgs args)
    {
        if (stepStarted != null)
        {
            stepStarted(e, args);
        }
    }

    /// <summary>
    /// Same lock-free subscribe loop as AddStepStarted, applied to the symbolAdded field.
    /// </summary>
    public void AddSymbolAdded(EventHandler<LayerEventArgs2> e)
    {
        EventHandler<LayerEventArgs2> handler = symbolAdded; // atomic operation
        EventHandler<LayerEventArgs2> previous;
        do
        {
            previous = handler;
            EventHandler<LayerEventArgs2> combined = (EventHandler<LayerEventArgs2>)Delegate.Combine(previous, e);
            handler = Interlocked.CompareExchange<EventHandler<LayerEventArgs2>>(ref symbolAdded, combined, previous);
        } while (handler != previous);
    }
    /// <summary>
    /// Lock-free unsubscribe for symbolAdded; the loop retries whenever another thread changed the
    /// field first.
    /// </summary>
    public void RemoveSymbolAdded(EventHandler<LayerEventArgs2> e)
    {
        EventHandler<LayerEventArgs2> handler = symbolAdded; // atomic operation
        EventHandler<LayerEventArgs2> previous;
        do
        {
            previous = handler;
            EventHandler<LayerEventArgs2> removed = (EventHandler<LayerEventArgs2>)Delegate.Remove(previous, e);
            handler = Interlocked.CompareExchange<EventHandler<LayerEventArgs2>>(ref symbolAdded, removed, previous);
        } while (handler != previous);
    }
    /// <summary>
    /// Raised by HandleSymbolAdded after the symbol has been spread to the other tabs, with the tab
    /// that produced it as sender.
    /// </summary>
    private void OnSymbolAdded(object e, LayerEventArgs2 args)
    {
        if (symbolAdded != null)
        {
            symbolAdded(e, args);
        }
    }

    /// <summary>
    /// Lock-free subscribe loop for dataSourceValidatingHandler.
    /// </summary>
    public void AddDataSourceValidating(EventHandler<DataSourceValidatingEventArgs> e)
    {
        EventHandler<DataSourceValidatingEventArgs> handler = dataSourceValidatingHandler; // atomic operation
        EventHandler<DataSourceValidatingEventArgs> previous;
        do
        {
            previous = handler;
            EventHandler<DataSourceValidatingEventArgs> combined = (EventHandler<DataSourceValidatingEventArgs>)Delegate.Combine(previous, e);
            handler = Interlocked.CompareExchange<EventHandler<DataSourceValidatingEventArgs>>(ref dataSourceValidatingHandler, combined, previous);
        } while (handler != previous);
    }
    /// <summary>
    /// Lock-free unsubscribe loop for dataSourceValidatingHandler.
    /// </summary>
    public void RemoveDataSourceValidating(EventHandler<DataSourceValidatingEventArgs> e)
    {
        EventHandler<DataSourceValidatingEventArgs> handler = dataSourceValidatingHandler; // atomic operation
        EventHandler<DataSourceValidatingEventArgs> previous;
        do
        {
            previous = handler;
            EventHandler<DataSourceValidatingEventArgs> removed = (EventHandler<DataSourceValidatingEventArgs>)Delegate.Remove(previous, e);
            handler = Interlocked.CompareExchange<EventHandler<DataSourceValidatingEventArgs>>(ref dataSourceValidatingHandler, removed, previous);
        } while (handler != previous);
    }
    /// <summary>
    /// The incoming sender e is ignored; subscribers always receive this panel as sender, while
    /// args is passed through as is.
    /// </summary>
    private void OnDataSourceValidating(object e, DataSourceValidatingEventArgs args)
    {
        if (dataSourceValidatingHandler != null)
        {
            dataSourceValidatingHandler(this, args);
        }
    }

    /// <summary>
    /// Lock-free subscribe loop for viewRefreshedHandler.
    /// </summary>
    public void AddViewRefreshed(EventHandler e)
    {
        EventHandler handler = viewRefreshedHandler; // atomic operation
        EventHandler previous;
        do
        {
            previous = handler;
            EventHandler combined = (EventHandler)Delegate.Combine(previous, e);
            handler = Interlocked.CompareExchange<EventHandler>(ref viewRefreshedHandler, combined, previous);
        } while (handler != previous);
    }
    /// <summary>
    /// Lock-free unsubscribe loop for viewRefreshedHandler.
    /// </summary>
    public void RemoveViewRefreshed(EventHandler e)
    {
        EventHandler handler = viewRefreshedHandler; // atomic operation
        EventHandler previous;
        do
        {
            previous = handler;
            EventHandler removed = (EventHandler)Delegate.Remove(previous, e);
            handler = Interlocked.CompareExchange<EventHandler>(ref viewRefreshedHandler, removed, previous);
        } while (handler != previous);
    }
    /// <summary>
    /// Re-raises with this panel as sender and the original args.
    /// </summary>
    private void OnViewRefreshed(object e, EventArgs args)
    {
        if (viewRefreshedHandler != null)
        {
            viewRefreshedHandler(this, args);
        }
    }

    /// <summary>
    /// Lock-free subscribe loop for tabOpenedHandler.
    /// </summary>
    public void AddTabOpened(EventHandler<ContextCancelEventArgs> e)
    {
        EventHandler<ContextCancelEventArgs> handler = tabOpenedHandler; // atomic operation
        EventHandler<ContextCancelEventArgs> previous;
        do
        {
            previous = handler;
            EventHandler<ContextCancelEventArgs> combined = (EventHandler<ContextCancelEventArgs>)Delegate.Combine(previous, e);
            handler = Interlocked.CompareExchange<EventHandler<ContextCancelEventArgs>>(ref tabOpenedHandler, combined, previous);
        } while (handler != previous);
    }
    /// <summary>
    /// Lock-free unsubscribe loop for tabOpenedHandler.
    /// </summary>
    public void RemoveTabOpened(EventHandler<ContextCancelEventArgs> e)
    {
        EventHandler<ContextCancelEventArgs> handler = tabOpenedHandler; // atomic operation
        EventHandler<ContextCancelEventArgs> previous;
        do
        {
            previous = handler;
            EventHandler<ContextCancelEventArgs> removed = (EventHandler<ContextCancelEventArgs>)Delegate.Remove(previous, e);
            handler = Interlocked.CompareExchange<EventHandler<ContextCancelEventArgs>>(ref tabOpenedHandler, removed, previous);
        } while (handler != previous);
    }
    /// <summary>
    /// Completes a tab's opening before anyone is told about it: loading is ended, auto refresh is
    /// switched on and the dock title is updated, and only then do subscribers get the tab wrapped
    /// in a ContextCancelEventArgs.
    /// </summary>
    private void OnTabOpened(MapWorkspaceControl e)
    {
        e.EndLoading();
        e.SetAutoRefresh(true);
        UpdateDockTitle(e);
        if (tabOpenedHandler != null)
        {
            tabOpenedHandler(this, new ContextCancelEventArgs(e));
        }
    }

    /// <summary>
    /// Lock-free subscribe loop for tabClosedHandler.
    /// </summary>
    public void AddTabClosed(EventHandler<ContextCancelEventArgs> e)
    {
        EventHandler<ContextCancelEventArgs> handler = tabClosedHandler; // atomic operation
        EventHandler<ContextCancelEventArgs> previous;
        do
        {
            previous = handler;
            EventHandler<ContextCancelEventArgs> combined = (EventHandler<ContextCancelEventArgs>)Delegate.Combine(previous, e);
            handler = Interlocked.CompareExchange<EventHandler<ContextCancelEventArgs>>(ref tabClosedHandler, combined, previous);
        } while (handler != previous);
    }
    /// <summary>
    /// Lock-free unsubscribe loop for tabClosedHandler.
    /// </summary>
    public void RemoveTabClosed(EventHandler<ContextCancelEventArgs> e)
    {
        EventHandler<ContextCancelEventArgs> handler = tabClosedHandler; // atomic operation
        EventHandler<ContextCancelEventArgs> previous;
        do
        {
            previous = handler;
            EventHandler<ContextCancelEventArgs> removed = (EventHandler<ContextCancelEventArgs>)Delegate.Remove(previous, e);
            handler = Interlocked.CompareExchange<EventHandler<ContextCancelEventArgs>>(ref tabClosedHandler, removed, previous);
        } while (handler != previous);
    }
    /// <summary>
    /// Builds a fresh ContextCancelEventArgs around the closed tab for each raise; nothing else is
    /// done to the tab here.
    /// </summary>
    private void OnTabClosed(MapWorkspaceControl e)
    {
        if (tabClosedHandler != null)
        {
            tabClosedHandler(this, new ContextCancelEventArgs(e));
        }
    }

    /// <summary>
    /// Lock-free subscribe loop for tabClosingHandler.
    /// </summary>
    public void AddTabClosing(EventHandler<ContextCancelEventArgs> e)
    {
        EventHandler<ContextCancelEventArgs> handler = tabClosingHandler; // atomic operation
        EventHandler<ContextCancelEventArgs> previous;
        do
        {
            previous = handler;
            EventHandler<ContextCancelEventArgs> combined = (EventHandler<ContextCancelEventArgs>)Delegate.Combine(previous, e);
            handler = Interlocked.CompareExchange<EventHandler<ContextCancelEventArgs>>(ref tabClosingHandler, combined, previous);
        } while (handler != previous);
    }
    /// <summary>
    /// Lock-free unsubscribe loop for tabClosingHandler.
    /// </summary>
    public void RemoveTabClosing(EventHandler<ContextCancelEventArgs> e)
    {
        EventHandler<ContextCancelEventArgs> handler = tabClosingHandler; // atomic operation
        EventHandler<ContextCancelEventArgs> previous;
        do
        {
            previous = handler;
            EventHandler<ContextCancelEventArgs> removed = (EventHandler<ContextCancelEventArgs>)Delegate.Remove(previous, e);
            handler = Interlocked.CompareExchange<EventHandler<ContextCancelEventArgs>>(ref tabClosingHandler, removed, previous);
        } while (handler != previous);
    }
    /// <summary>
    /// Passes the caller's own args object through instead of creating a new one, so anything
    /// subscribers set on it is visible to the caller after this returns.
    /// </summary>
    private void OnTabClosing(ContextCancelEventArgs e)
    {
        if (tabClosingHandler != null)
        {
            tabClosingHandler(this, e);
        }
    }

    /// <summary>
    /// Lock-free subscribe loop for refreshToggled.
    /// </summary>
    public void AddRefreshToggled(EventHandler e)
    {
        EventHandler handler = refreshToggled; // atomic operation
        EventHandler previous;
        do
        {
            previous = handler;
            EventHandler combined = (EventHandler)Delegate.Combine(previous, e);
            handler = Interlocked.CompareExchange<EventHandler>(ref refreshToggled, combined, previous);
        } while (handler != previous);
    }
    /// <summary>
    /// Lock-free unsubscribe loop for refreshToggled.
    /// </summary>
    public void RemoveRefreshToggled(EventHandler e)
    {
        EventHandler handler = refreshToggled; // atomic operation
        EventHandler previous;
        do
        {
            previous = handler;
            EventHandler removed = (EventHandler)Delegate.Remove(previous, e);
            handler = Interlocked.CompareExchange<EventHandler>(ref refreshToggled, removed, previous);
        } while (handler != previous);
    }
    /// <summary>
    /// Both incoming sender and args are dropped: subscribers get this panel and EventArgs.Empty.
    /// </summary>
    private void OnRefreshToggled(object e, EventArgs args)
    {
        if (refreshToggled != null)
        {
            refreshToggled(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Lock-free subscribe loop for layerDescriptionChanged.
    /// </summary>
    public void AddLayerDescriptionChanged(EventHandler e)
    {
        EventHandler handler = layerDescriptionChanged; // atomic operation
        EventHandler previous;
        do
        {
            previous = handler;
            EventHandler combined = (EventHandler)Delegate.Combine(previous, e);
            handler = Interlocked.CompareExchange<EventHandler>(ref layerDescriptionChanged, combined, previous);
        } while (handler != previous);
    }
    /// <summary>
    /// Lock-free unsubscribe loop for layerDescriptionChanged.
    /// </summary>
    public void RemoveLayerDescriptionChanged(EventHandler e)
    {
        EventHandler handler = layerDescriptionChanged; // atomic operation
        EventHandler previous;
        do
        {
            previous = handler;
            EventHandler removed = (EventHandler)Delegate.Remove(previous, e);
            handler = Interlocked.CompareExchange<EventHandler>(ref layerDescriptionChanged, removed, previous);
        } while (handler != previous);
    }
    /// <summary>
    /// Like OnRefreshToggled, replaces sender with this panel and args with EventArgs.Empty.
    /// </summary>
    private void OnLayerDescriptionChanged(object e, EventArgs args)
    {
        if (layerDescriptionChanged != null)
        {
            layerDescriptionChanged(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Lock-free subscribe loop for selectionSyncedHandler.
    /// </summary>
    public void AddSelectionSynced(EventHandler e)
    {
        EventHandler handler = selectionSyncedHandler; // atomic operation
        EventHandler previous;
        do
        {
            previous = handler;
            EventHandler combined = (EventHandler)Delegate.Combine(previous, e);
            handler = Interlocked.CompareExchange<EventHandler>(ref selectionSyncedHandler, combined, previous);
        } while (handler != previous);
    }
    /// <summary>
    /// Lock-free unsubscribe loop for selectionSyncedHandler.
    /// </summary>
    public void RemoveSelectionSynced(EventHandler e)
    {
        EventHandler handler = selectionSyncedHandler; // atomic operation
        EventHandler previous;
        do
        {
            previous = handler;
            EventHandler removed = (EventHandler)Delegate.Remove(previous, e);
            handler = Interlocked.CompareExchange<EventHandler>(ref selectionSyncedHandler, removed, previous);
        } while (handler != previous);
    }
    /// <summary>
    /// Forwards the original sender and args unchanged.
    /// </summary>
    private void OnSelectionSynced(object e, EventArgs args)
    {
        if (selectionSyncedHandler != null)
        {
            selectionSyncedHandler(e, args);
        }
    }

    /// <summary>
    /// Lock-free subscribe loop for dragCompleted.
    /// </summary>
    public void AddDragCompleted(EventHandler e)
    {
        EventHandler handler = dragCompleted; // atomic operation
        EventHandler previous;
        do
        {
            previous = handler;
            EventHandler combined = (EventHandler)Delegate.Combine(previous, e);
            handler = Interlocked.CompareExchange<EventHandler>(ref dragCompleted, combined, previous);
        } while (handler != previous);
    }
    /// <summary>
    /// Lock-free unsubscribe loop for dragCompleted.
    /// </summary>
    public void RemoveDragCompleted(EventHandler e)
    {
        EventHandler handler = dragCompleted; // atomic operation
        EventHandler previous;
        do
        {
            previous = handler;
            EventHandler removed = (EventHandler)Delegate.Remove(previous, e);
            handler = Interlocked.CompareExchange<EventHandler>(ref dragCompleted, removed, previous);
        } while (handler != previous);
    }
    /// <summary>
    /// Forwards the original sender and args unchanged.
    /// </summary>
    private void OnDragCompleted(object e, EventArgs args)
    {
        if (dragCompleted != null)
        {
            dragCompleted(e, args);
        }
    }

    /// <summary>
    /// Accepts every drag as a copy, whatever format the dragged data is in.
    /// </summary>
    private void AllowCopyDrag(object e, DragEventArgs args)
    {
        args.Effect = DragDropEffects.Copy;
    }
    /// <summary>
    /// Reads the dropped file paths as a string array and re-raises them with this panel as sender.
    /// </summary>
    private void HandleFilesDropped(object e, DragEventArgs args)
    {
        string[] data = (string[])args.Data.GetData(DataFormats.FileDrop);
        OnFilesDropped(this, new FileDropEventArgs(data));
    }
    #endregion
    #region Functions
    /// <summary>
    /// Selection behaviour is applied only for changes that did not come from the control's own
    /// selection; the change is re-raised in both cases.
    /// </summary>
    private void OnSelectionChanged(object e, SelectionChangedEventArgs args)
    {
        if (!args.ControlSelection)
        {
            ApplySelectionBehaviour();
        }
        RaiseSelectionChanged(this, args);
    }
    /// <summary>
    /// The sender is expected to be the tab whose layers were saved; "as" gives null for any other
    /// sender, and that value goes straight to UpdateDockTitle.
    /// </summary>
    private void HandleLayersSaved(object e, EventArgs args)
    {
        MapWorkspaceControl workspace = (e as MapWorkspaceControl);
        UpdateDockTitle(workspace);
        RaiseLayersSaved(this, EventArgs.Empty);
    }
    /// <summary>
    /// Keeps symbols consistent across tabs: the new symbol is registered by its Id in symbolsById,
    /// copied into each other open tab, and then announced.
    /// </summary>
    private void HandleSymbolAdded(object e, LayerEventArgs2 args)
    {
        symbolsById.Add(args.GetSymbol().Id, args.GetSymbol());
        foreach (MapWorkspaceControl current in MapTabs)
        {
            // The tab that raised the event already has the symbol, so only the others are asked
            // to add it.
            if (current != e)
            {
                current.AddSymbolIfMissing(args.GetSymbol());
            }
        }
        OnSymbolAdded(e, args);
    }
    /// <summary>
    /// Fills the status bar's counts for selections outside the grid's own table, using the
    /// selected map tab.
    /// </summary>
    private void UpdateStatusBar(object e, DataGridWithNavigation.GridStatusBarStateRefreshingEventArgs args)
    {
        ReadOnlyCollection<Feature> readOnlyCollection = SelectedMapTab.GetSelectionForLayer(LayerGrid.TableId);
        // Features selected in the tab minus those selected in the grid's table; for example 10
        // selected in total with 4 in this table gives 6.
        int num = SelectedMapTab.GetSelectedFeatures().Count - readOnlyCollection.Count;
        // Selected layers minus one for the grid's own table; for example 3 selected layers report
        // 2 other tables.
        int num2 = SelectedMapTab.GetSelectedLayers().Count - 1;
        args.OtherTablesCount = num2;
        args.OtherTablesSelectionCount = num;
    }
    /// <summary>
    /// Builds one bounding box from grid rows, adjusts each row's box through a matching render
    /// layer when the row names one, then moves the selected map tab to it.
    /// </summary>
    private void HandleViewChange(object e, DataGridWithNavigation.ViewChangeArgs args)
    {
        BoundingBox boundingBox = null;
        switch (args.ViewChangeScope)
        {
        // Joins the boxes of every selected feature that has a geometry; features without one add
        // nothing.
        case DataGridWithNavigation.ViewChangeArgs.ViewChangeScopeEnum.GridFeatures:
            foreach (Feature current in this.dataGrid.DataGrid.SelectedFeatures)
            {
                if (current.Geometry != null)
                {
                    // Works from a clone of the geometry's box, which the render layer adjustment
                    // and the join below then use.
                    BoundingBox boundingBox2 = current.Geometry.BoundingBox.Clone();
                    // A row can name a layer through the extended property keyed by
                    // StringTable.ctw(-2106663773), whose value is read as a Guid string.
                    if (current.ExtendedProperties.ContainsProperty(StringTable.ctw(-2106663773)))
                    {
                        // A null property value leaves the id as Guid.Empty, which is then
                        // compared against the layer ids like any other id.
                        Guid empty = Guid.Empty;
                        if (current.ExtendedProperties[StringTable.ctw(-2106663773)].Value != null)
                        {
                            empty = new Guid((string)current.ExtendedProperties[StringTable.ctw(-2106663773)].Value);
                        }
                        // The first render layer whose Id matches gets to rework the row's box;
                        // the loop stops there.
                        for (int i = 0; i < this.SelectedMapTab.GetRenderLayerCount(); i++)
                        {
                            RenderLayer renderLayer = this.SelectedMapTab.GetRenderLayer(i);
                            if (renderLayer != null && ((Layer)renderLayer).Id == empty)
                            {
                                boundingBox2 = renderLayer.GetRenderBoundingBox(boundingBox2);
                                break;
                            }
                        }
                    }
                    // The first box found starts the union; each later one is joined onto it, so
                    // two boxes give one box spanning both.
                    if (boundingBox == null)
                    {
                        boundingBox = boundingBox2;
                    }
                    else
                    {
                        boundingBox = boundingBox.Join(boundingBox2);
                    }
                }
            }
            break;
        // Uses the single row at args.Index in the grid's table.
        case DataGridWithNavigation.ViewChangeArgs.ViewChangeScopeEnum.GridItemIndex:
            Feature feature = dataGrid.DataGrid.Table[args.Index];
            if (feature.Geometry != null)
            {
                // The box stays null when this row has no geometry.
                boundingBox = feature.Geometry.BoundingBox.Clone();
            }
            // The row's box is adjusted through its matching render layer as in the
            // selected-features case, but this loop does not stop at the first match.
            if (feature.ExtendedProperties.ContainsProperty(StringTable.ctw(-2106663773)))
            {
                Guid empty2 = Guid.Empty;
                if (feature.ExtendedProperties[StringTable.ctw(-2106663773)].Value != null)
                {
                    empty2 = new Guid((string)feature.ExtendedProperties[StringTable.ctw(-2106663773)].Value);
                }
                for (int j = 0; j < this.SelectedMapTab.GetRenderLayerCount(); j++)
                {
                    RenderLayer renderLayer2 = this.SelectedMapTab.GetRenderLayer(j);
                    if (renderLayer2 != null && ((Layer)renderLayer2).Id == empty2)
                    {
                        boundingBox = renderLayer2.GetRenderBoundingBox(boundingBox);
                    }
                }
            }
            break;
        }
        // When no box could be formed nothing moves; otherwise SetView zooms to the box and
        // ZoomView only centres on it, and any other type does nothing.
        if (boundingBox != null)
        {
            switch (args.ViewChangeType)
            {
            case DataGridWithNavigation.ViewChangeArgs.ViewChangeTypeEnum.SetView:
                this.SelectedMapTab.ZoomToBoxSafe(boundingBox, true);
                return;
            case DataGridWithNavigation.ViewChangeArgs.ViewChangeTypeEnum.ZoomView:
                this.SelectedMapTab.CenterView(boundingBox);
                return;
            default:
                return;
            }
        }
    }
    /// <summary>
    /// Opens the field calculator for the field named by the grid.
    /// </summary>
    private void HandleFieldsCalculatorRequested(object e, DataGridWithNavigation.FieldsCalculatorRequestedEventArgs args)
    {
        RunFieldCalculator(args.FieldName);
    }
    #endregion
}
