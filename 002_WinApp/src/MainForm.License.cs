using Zalnonor.Common.UI.Dialogs;
using Zalnonor.SpatialManager.Common.Utils;
using Zalnonor.SpatialManager.WinApp.Properties;

internal sealed partial class MainForm
{
    /// <summary>
    /// True when the licence stands and its edition is at least the given one; otherwise the
    /// message (or the licence refusal) is shown and false returned.
    /// </summary>
    internal static bool CheckLicense(EditionEnum edition, string message)
    {
        if (LicenseGuard.IsLicensed() && LicenseGuard.GetCurrentEdition() >= edition)
        {
            return true;
        }
        OcMessageBox.Show(null, string.IsNullOrEmpty(message) ? Resources.strLicenseValidationFailed : message, OcMessageBoxType.Warning, OcMessageBoxButtons.OK);
        return false;
    }
}
