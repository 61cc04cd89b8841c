using System;
using System.IO;

/// <summary>
/// Dates the licence is measured against.
/// </summary>
internal static class LicenseDates
{
    /// <summary>
    /// The date of this version: when the program's assembly was built.
    /// </summary>
    internal static DateTime can()
    {
        return File.GetLastWriteTime(typeof(LicenseDates).Assembly.Location);
    }
}
