using System;

/// <summary>
/// A marker symbol a map tab has added, for the other tabs to share.
/// </summary>
public sealed class LayerEventArgs2 : EventArgs
{
    private SymbolData symbol;

    internal LayerEventArgs2(SymbolData symbol)
    {
        this.symbol = symbol;
    }

    internal SymbolData GetSymbol()
    {
        return this.symbol;
    }
}
