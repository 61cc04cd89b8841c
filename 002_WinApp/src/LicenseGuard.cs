using System;
using System.Reflection;
using System.Windows.Forms;
using Zalnonor.Common;
using Zalnonor.Common.UI.Dialogs;
using Zalnonor.SpatialManager.Common.UI.Dialogs;
using Zalnonor.SpatialManager.Common.Utils;
using Zalnonor.SpatialManager.WinApp.Properties;

/// <summary>
/// The program's licence check. Every answer comes from the licence state, which no key, licence
/// file, setting, date, environment variable or argument changes: the online actions go to the
/// licence server stand-in, which always refuses. Only test code stands a state behind the check.
/// </summary>
internal static class LicenseGuard
{
    internal enum LicenseLevel
    {
        Trial,
        c_Pack1,
        Unlimited
    }

    /// <summary>
    /// Set only by test code: a licence of this edition stands behind the check. Null, the only
    /// value the program itself ever sees, is the refused state.
    /// </summary>
    internal static EditionEnum? TestEdition;

    internal static readonly string SpMapManager = EditionEnum.SpMap_Manager.ToString();

    internal static readonly string SpMapGis = EditionEnum.SpMap_Gis.ToString();

    internal static readonly string SpMapLocate = EditionEnum.SpMap_Locate.ToString();

    internal static bool IsLicensed()
    {
        return LicenseGuard.TestEdition.HasValue;
    }

    /// <summary>
    /// The refusal of the current state, with the details the licence dialogs show.
    /// </summary>
    internal static LicenseException CreateLicenseException()
    {
        return new LicenseException(Resources.strLicenseValidationFailed, LicenseGuard.RemainingUsageDays, false, LicenseGuard.CurrentActivationKey);
    }

    internal static EditionEnum GetCurrentEdition()
    {
        return LicenseGuard.TestEdition.GetValueOrDefault();
    }

    internal static string EditionName => LicenseGuard.GetCurrentEdition().ToString();

    internal static LicenseLevel Remaining => LicenseGuard.IsLicensed() ? LicenseLevel.Unlimited : LicenseLevel.Trial;

    // The state holds no activation: no demo, floating, leased or supported licence, no key, no
    // day count (int.MinValue: not a trial).
    internal static bool DemoMode => false;

    internal static bool FloatingMode => false;

    internal static bool Leasing => false;

    internal static int RemainingUsageDays => int.MinValue;

    internal static DateTime SupportEndDate => default(DateTime);

    internal static int SupportEndDateDays => 0;

    internal static string CurrentActivationKey => null;

    internal static string ComputerID => Environment.MachineName;

    internal static string GetLicenseDescription()
    {
        return LicenseGuard.IsLicensed() ? LicenseGuard.EditionName : Resources.strLicenseValidationFailed;
    }

    /// <summary>
    /// True when an activation key is stored, so activation is tried at start.
    /// </summary>
    internal static bool pe()
    {
        return !string.IsNullOrEmpty(LicenseGuard.CurrentActivationKey);
    }

    /// <summary>
    /// The message of a floating licence that the network licence server did not grant.
    /// </summary>
    internal static string px()
    {
        return Resources.strNetworkLicenseError;
    }

    /// <summary>
    /// No licence file or key is read: the state stays as it is.
    /// </summary>
    internal static void LoadAppUpgrade()
    {
    }

    /// <summary>
    /// Nothing of a licence is applied beyond its edition, which the state already holds.
    /// </summary>
    internal static void LoadUpgradeByAppLicenseInfo()
    {
    }

    /// <summary>
    /// Start-up activation of the stored key, silent: the server's refusal leaves the state as it is.
    /// </summary>
    internal static void pr()
    {
        LicenseServer.Accepts(nameof(LicenseGuard.pr), LicenseGuard.CurrentActivationKey);
    }

    /// <summary>
    /// Activates the key of the licence dialog that asks (else the stored key) on the server.
    /// </summary>
    internal static void ActivateLicenseDialog(IWin32Window owner = null)
    {
        TrialVersionDialog dialog = owner as TrialVersionDialog;
        LicenseGuard.Online(owner, nameof(LicenseGuard.ActivateLicenseDialog), dialog != null ? dialog.ActivationKey : LicenseGuard.CurrentActivationKey);
    }

    internal static void SetNewDemoVersion(IWin32Window owner, EditionEnum edition)
    {
        LicenseGuard.Online(owner, nameof(LicenseGuard.SetNewDemoVersion), edition.ToString());
    }

    internal static void OnlineActivateSupport()
    {
        LicenseGuard.Online(null, nameof(LicenseGuard.OnlineActivateSupport), LicenseGuard.CurrentActivationKey);
    }

    internal static void OnlineDeactivateLicense(IWin32Window owner)
    {
        LicenseGuard.Online(owner, nameof(LicenseGuard.OnlineDeactivateLicense), LicenseGuard.CurrentActivationKey);
    }

    internal static void OnlineRefreshLicense(IWin32Window owner)
    {
        LicenseGuard.Online(owner, nameof(LicenseGuard.OnlineRefreshLicense), LicenseGuard.CurrentActivationKey);
    }

    /// <summary>
    /// Asks the server for the licence information of the key.
    /// </summary>
    internal static void qi(string activationKey)
    {
        LicenseGuard.Online(null, nameof(LicenseGuard.qi), activationKey);
    }

    /// <summary>
    /// Asks the server to expand the maintenance period of the stored key.
    /// </summary>
    internal static void qj()
    {
        LicenseGuard.Online(null, nameof(LicenseGuard.qj), LicenseGuard.CurrentActivationKey);
    }

    /// <summary>
    /// The state would change only on the server's word; its refusal is shown to the user.
    /// </summary>
    private static void Online(IWin32Window owner, string request, string value)
    {
        if (!LicenseServer.Accepts(request, value))
        {
            OcMessageBox.Show(owner, Resources.strLicenseValidationFailed, Resources.strError, OcMessageBoxButtons.OK, OcMessageBoxIcon.Error);
        }
    }

    /// <summary>
    /// No exception report file is kept by this build.
    /// </summary>
    internal static bool IsReportUnavailable()
    {
        return LicenseGuard.GetExceptionReportFile() == null;
    }

    internal static string GetExceptionReportFile()
    {
        return null;
    }

    // Build constants read by the update address: no installation mode, no index.
    internal static bool ConstsInstallationMode()
    {
        return false;
    }

    internal static int ConstsInstIndex()
    {
        return 0;
    }

    internal static bool DebugConstsValue()
    {
#if DEBUG
        return true;
#else
        return false;
#endif
    }

    internal static string ProductNameConst()
    {
        return AssemblyAttributes.AssemblyProduct(Assembly.GetExecutingAssembly());
    }
}
