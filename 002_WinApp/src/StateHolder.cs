/*
 * Holds a count and an enabled flag behind plain getters and setters, with no checks on stored
 * values.
 */
using Zalnonor.SpatialManager.DataSources;

internal sealed class StateHolder
{
    private int count;

    private bool enabled;

    public int GetCount()
    {
        return this.count;
    }

    public void SetCount(int value)
    {
        this.count = value;
    }

    public bool GetEnabled()
    {
        return this.enabled;
    }

    public void SetEnabled(bool value)
    {
        this.enabled = value;
    }
}
