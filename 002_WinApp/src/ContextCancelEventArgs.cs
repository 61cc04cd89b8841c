/*
 * Event data that carries a MapWorkspaceControl next to the inherited Cancel flag, so handlers can
 * veto.
 */
using System.ComponentModel;
using Zalnonor.SpatialManager.Common.UI.Controls;

public sealed class ContextCancelEventArgs : CancelEventArgs {
    MapWorkspaceControl context;

    internal ContextCancelEventArgs(MapWorkspaceControl param) {
        context = param;
    }

    internal MapWorkspaceControl GetContext() {
        return context;
    }
}
