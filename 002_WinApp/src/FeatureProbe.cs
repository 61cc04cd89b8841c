/*
 * Tests once, when the type initializes, whether a type named in the string table resolves; a
 * failed lookup counts as unavailable.
 */
using System;

internal static class FeatureProbe
{
    private static readonly bool available;

    static FeatureProbe()
    {
        try
        {
            FeatureProbe.available = Type.GetType(StringTable.ctw(-2106702504)) != null;
        }
        catch
        {
            FeatureProbe.available = false;
        }
    }

    public static bool IsAvailable()
    {
        return FeatureProbe.available;
    }
}
