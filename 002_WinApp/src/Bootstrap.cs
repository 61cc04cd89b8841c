using Zalnonor.SpatialManager.WinApp.Properties;

/// <summary>
/// The start-up guard of forms and docks: they load only behind the licence check.
/// </summary>
internal static class Bootstrap
{
    internal enum MessageKey
    {
        FormLoading,
        Item2
    }

    internal static bool jd()
    {
        return LicenseGuard.IsLicensed();
    }

    /// <summary>
    /// The message of a load refused at the given step.
    /// </summary>
    internal static string jd(MessageKey key)
    {
        return Resources.strLicenseValidationFailed;
    }
}
