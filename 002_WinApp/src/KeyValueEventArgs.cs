using System;
using System.Collections.Generic;

/// <summary>
/// A <see cref="EventArgs"/> carrying a key/value pair.
/// </summary>
internal sealed class KeyValueEventArgs :
    EventArgs
{
    /// <summary>
    /// A struct, so it starts as key zero and a null value until SetPair is called.
    /// </summary>
    private KeyValuePair<int, string> _pair = new KeyValuePair<int, string>(-1, null);

    /// <returns>
    /// The <see cref="KeyValuePair{Int32, String}"/> carried.
    /// </returns>
    internal KeyValuePair<int, string> GetPair()
    {
        return this._pair;
    }
    /// <param name="value">
    /// A <see cref="KeyValuePair{Int32, String}"/> to carry.
    /// </param>
    internal void SetPair(KeyValuePair<int, string> value)
    {
        this._pair = value;
    }
}
