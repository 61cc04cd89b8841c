/*
 * Passes a bounding box and a completion flag to handlers; GetExtent returns the box's Clone
 * result, not the stored field itself.
 */
using System;
using Zalnonor.DotNetMap.Geometries;

public sealed class ExtentEventArgs : EventArgs
{
    private BoundingBox extent;

    private bool complete;

    internal ExtentEventArgs(BoundingBox extent, bool isComplete)
    {
        this.extent = extent;
        this.complete = isComplete;
    }

    internal BoundingBox GetExtent()
    {
        return this.extent.Clone();
    }

    internal bool IsComplete()
    {
        return this.complete;
    }
}
