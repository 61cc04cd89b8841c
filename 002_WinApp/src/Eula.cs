using Zalnonor.SpatialManager.WinApp.Properties;

/// <summary>
/// The end-user licence terms shown by the about box.
/// </summary>
internal static class Eula
{
    /// <summary>
    /// The terms text as RTF: the resource text with the RTF control characters escaped.
    /// </summary>
    internal static string Terms
    {
        get
        {
            return @"{\rtf1\ansi " + Resources.strEulaTerms.Replace(@"\", @"\\").Replace("{", @"\{").Replace("}", @"\}").Replace("\n", @"\par ") + "}";
        }
    }
}
