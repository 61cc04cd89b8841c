using System.Globalization;

/// <summary>
/// The program's table of hidden texts. Each text is stood in for by a placeholder made from its
/// id alone (unique per id, at least 10 characters, usable as a resource name); nothing is decoded.
/// </summary>
internal static class StringTable
{
    internal static string ctw(int id)
    {
        return "#" + id.ToString("D9", CultureInfo.InvariantCulture);
    }
}
