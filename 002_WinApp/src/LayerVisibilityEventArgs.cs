/*
 * Layer event arguments with a visible flag that starts false until SetVisible sets it.
 */
using Zalnonor.DotNetMap.Map.Layers;

sealed class LayerVisibilityEventArgs : LayerEventArgs
{
    private bool visible;

    internal LayerVisibilityEventArgs(Layer layer) : base(layer)
    {
    }

    internal bool IsVisible()
    {
        return visible;
    }

    internal void SetVisible(bool value)
    {
        visible = value;
    }
}
