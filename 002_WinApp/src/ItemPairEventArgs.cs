using System;

/// <summary>
/// The map tab left and the map tab shown when the active tab changes; either may be null.
/// </summary>
public sealed class ItemPairEventArgs : EventArgs
{
    MapWorkspaceControl target;
    MapWorkspaceControl source;

    internal ItemPairEventArgs(MapWorkspaceControl source, MapWorkspaceControl target)
    {
        this.source = source;
        this.target = target;
    }

    internal MapWorkspaceControl Target()
    {
        return this.target;
    }

    internal MapWorkspaceControl Source()
    {
        return this.source;
    }
}
