using System;

/// <summary>
/// Progress of the features of one layer of a map tab: how many of the total are done.
/// </summary>
public sealed class FeatureProgressEventArgs : EventArgs
{
    private string layerName;
    private long position;
    private long total;
    private bool cancelled;

    internal FeatureProgressEventArgs(string layerName, long position, long total)
    {
        this.layerName = layerName;
        this.position = position;
        this.total = total;
    }

    internal string GetLayerName()
    {
        return this.layerName;
    }

    internal long GetPosition()
    {
        return this.position;
    }

    internal long GetTotal()
    {
        return this.total;
    }

    /// <summary>A handler that cancels stops the loading of the layer.</summary>
    internal bool IsCancelled()
    {
        return this.cancelled;
    }

    internal void SetCancelled(bool value)
    {
        this.cancelled = value;
    }
}
