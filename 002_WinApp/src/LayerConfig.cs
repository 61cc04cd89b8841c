/// <summary>
/// Holds a flag byte, a label, a primary and a secondary PageState, and two PageState arrays, all
/// read and written through getter and setter pairs. Bit 0 of the flag byte reports visibility and
/// bit 1 reports locking, so a value of 3 means both and 2 means locked but hidden. The two arrays
/// start empty rather than null, though the setters accept any value. The overridden GetFlags
/// always returns 0 and ignores the stored byte, which is reachable only through GetFlags2.
/// </summary>
sealed class LayerConfig : ChunkHeader
{
    private byte flags;
    private PageState primaryItem;
    private string label;
    private PageState secondaryItem;
    private PageState[] items = new PageState[0];
    private PageState[] extraItems = new PageState[0];

    public LayerConfig()
    {
    }

    public byte GetFlags2()
    {
        return this.flags;
    }

    public void SetFlags(byte value)
    {
        this.flags = value;
    }

    public bool IsVisible()
    {
        return (GetFlags2() & 1) != 0;
    }

    public bool IsLocked()
    {
        return (GetFlags2() & 2) != 0;
    }

    public PageState GetPrimaryItem()
    {
        return this.primaryItem;
    }

    public void SetPrimaryItem(PageState value)
    {
        this.primaryItem = value;
    }

    public string GetLabel()
    {
        return this.label;
    }

    public void SetLabel(string value)
    {
        this.label = value;
    }

    public PageState[] GetItems()
    {
        return this.items;
    }

    public void SetItems(PageState[] value)
    {
        this.items = value;
    }

    public PageState[] GetExtraItems()
    {
        return this.extraItems;
    }

    public void SetExtraItems(PageState[] value)
    {
        this.extraItems = value;
    }

    public PageState GetSecondaryItem()
    {
        return this.secondaryItem;
    }

    public void SetSecondaryItem(PageState value)
    {
        this.secondaryItem = value;
    }

    public override byte GetFlags()
    {
        return 0;
    }
}
