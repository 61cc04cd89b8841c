using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Orders texts that both read as numbers by their value, numbers before other texts, and other
/// texts by the current culture.
/// </summary>
internal sealed class StringNumericComparer : IComparer<string>
{
    public int Compare(string x, string y)
    {
        double a;
        double b;
        bool xIsNumber = double.TryParse(x, NumberStyles.Any, CultureInfo.CurrentCulture, out a);
        bool yIsNumber = double.TryParse(y, NumberStyles.Any, CultureInfo.CurrentCulture, out b);
        if (xIsNumber && yIsNumber)
        {
            return a.CompareTo(b);
        }
        if (xIsNumber != yIsNumber)
        {
            return xIsNumber ? -1 : 1;
        }
        return string.Compare(x, y, StringComparison.CurrentCulture);
    }
}
