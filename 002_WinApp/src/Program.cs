/*
 * Starts the desktop application and handles its failures. Main installs the assembly-resolve and
 * exception handlers first. It exits early when a later instance is started with arguments.
 * Otherwise it hooks string localization, loads user settings, applies the saved UI culture, shows
 * the splash form and runs the main form that the splash produces. Exceptions that escape reach
 * ShowLicenseError, which either shows licence dialogs and ends the process or shows an error and
 * asks the main form to recover. OnLocalizeString supplies translated DotNetBar texts from the
 * resources.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DevComponents.DotNetBar;
using Zalnonor.Common;
using Zalnonor.Common.UI.Dialogs;
using Zalnonor.SpatialManager.Common;
using Zalnonor.SpatialManager.Common.UI.Dialogs;
using Zalnonor.SpatialManager.WinApp.Properties;
using SpmProductEnum = Zalnonor.SpatialManager.Common.Utils.SpmProductEnum;
using Utils = Zalnonor.Common.Utils;

internal static class Program
{
    [STAThread]
    internal static void Main(string[] args)
    {
        Utils.LogAssembly = Assembly.GetExecutingAssembly();
        Application.EnableVisualStyles();
        Application.SetCompatibleTextRenderingDefault(false);
        // The handlers are attached before the settings, splash or main form are created, so
        // failures in any of those steps already reach ShowLicenseError.
        AppDomain.CurrentDomain.AssemblyResolve += Program.OnAssemblyResolve;
        AppDomain.CurrentDomain.UnhandledException += Program.OnUnhandledException;
        Application.ThreadException += Program.OnThreadException;
        // A second or later instance started with arguments only writes them through
        // UpdateChecker.WriteArgumentsFile and exits without showing a window, unless its first
        // argument equals a fixed marker string. The first instance, or one started without
        // arguments, continues normally.
        if (Utils.GetInstanceIndex() > 1 && args.Length > 0 && args[0] != StringTable.ctw(-2106699713))
        {
            UpdateChecker.WriteArgumentsFile(args);
            Application.Exit();
            return;
        }
        // Subscribed before any form exists, so texts requested while the splash and main form are
        // built can be served by OnLocalizeString.
        LocalizationKeys.LocalizeString += Program.OnLocalizeString;
        AppUserSettings settings = new AppUserSettings();
        settings.Initialize();
        settings.Load();
        string text = settings.Language;
        // A missing language setting is passed to GetUICulture as an empty string rather than
        // null.
        if (text == null)
        {
            text = string.Empty;
        }
        Language language = Language.GetUICulture(text);
        // When a language is found, the setting is replaced by its language code and the thread's
        // UI culture is set before any form is built, so the forms' resource lookups use that
        // culture. When none is found, both stay as they were.
        if (language != null)
        {
            settings.Language = language.LanguageCode;
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(language.CultureCode);
        }
        using (SplashForm splashForm = new SplashForm(args, settings))
        {
            splashForm.ShowDialog();
            // Checked after the splash closes: if Bootstrap.jd() is false, the exception thrown
            // here leaves Main after the splash is disposed.
            if (!Bootstrap.jd())
            {
                throw new Exception(Bootstrap.jd(Bootstrap.MessageKey.FormLoading));
            }
            // A cancelled splash ends startup without starting the message loop.
            if (splashForm.IsCancelRequested())
            {
                Application.Exit();
            }
            else
            {
                // mainForm is stored before Application.Run so that the error handlers can use it
                // as the dialog owner and call RecoverFromError on it.
                Program.mainForm = (splashForm.GetMainForm() as MainForm);
                Application.Run(Program.mainForm);
            }
        }
    }
    private static Assembly OnAssemblyResolve(object sender, ResolveEventArgs e)
    {
        // Handles only assembly names that contain a fixed string. For those, the first embedded
        // resource whose name ends with a fixed suffix, compared case-insensitively, is read into
        // memory and loaded. Returning null for everything else leaves the normal resolution
        // failure in place.
        if (e.Name.Contains(StringTable.ctw(-2106710972)))
        {
            foreach (string text in Assembly.GetExecutingAssembly().GetManifestResourceNames())
            {
                if (text.EndsWith(StringTable.ctw(-2106710934), StringComparison.OrdinalIgnoreCase))
                {
                    using (Stream manifestResourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(text))
                    {
                        byte[] array = new byte[manifestResourceStream.Length];
                        manifestResourceStream.Read(array, 0, array.Length);
                        return Assembly.Load(array);
                    }
                }
            }
        }
        return null;
    }
    private static void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
    {
        // An ExceptionObject that is not an Exception becomes null, and ShowLicenseError then
        // skips every dialog and only asks the main form to recover.
        Program.ShowLicenseError(e.ExceptionObject as Exception);
    }
    private static void OnThreadException(object sender, ThreadExceptionEventArgs e)
    {
        Program.ShowLicenseError(e.Exception);
    }
    /// <summary>
    /// A licence exception always ends the process after its dialog. Other exceptions show a
    /// message and then tell the main form, if one exists, through RecoverFromError(true).
    /// </summary>
    internal static void ShowLicenseError(Exception e)
    {
        if (e != null)
        {
            LicenseException licenseException = e as LicenseException;
            if (licenseException != null)
            {
                // offerRenewal decides whether the dialogs offer renewal. networkError marks a
                // network licence failure and is passed to the general dialog twice.
                bool offerRenewal = false;
                bool networkError = false;
                // Only the first 10 characters of the version-too-new text are compared, so any
                // message that starts the same way matches even if the rest differs.
                if (licenseException.Message.StartsWith(Resources.strVersionNewerThanAllowed.Substring(0, 10)))
                {
                    offerRenewal = true;
                }
                else if (licenseException.Message.StartsWith(Resources.strNetworkLicenseError, StringComparison.OrdinalIgnoreCase))
                {
                    networkError = true;
                }
                else
                {
                    // For other licence messages, renewal is offered when a support end date is
                    // set (it is not default(DateTime)) and lies before LicenseDates.can().
                    offerRenewal = LicenseGuard.SupportEndDate < LicenseDates.can() && !LicenseGuard.SupportEndDate.Equals(default(DateTime));
                }
                // An expired demo trial (zero or fewer days left, excluding the int.MinValue
                // value) gets the expiry dialog, with renewal turned off.
                if (LicenseGuard.DemoMode && licenseException.TrialVersionRemainingDays <= 0 && licenseException.TrialVersionRemainingDays != int.MinValue)
                {
                    offerRenewal = false;
                    TrialVersionDialog expiredDialog = new TrialVersionDialog(licenseException.TrialVersionRemainingDays, SpmProductEnum.Desktop, LicenseGuard.GetCurrentEdition(), Resources.strTrialVersionExpiredTitle, Resources.strTrialVersionExpiredMessage, offerRenewal);
                    try
                    {
                        expiredDialog.SetLicenseClicked += new EventHandler(Program.OnSetLicenseClicked);
                        // Abort exits at once; any other result falls through to the
                        // Environment.Exit below.
                        if (expiredDialog.ShowDialog(Program.mainForm) == DialogResult.Abort)
                        {
                            Environment.Exit(0);
                        }
                        expiredDialog.SetLicenseClicked -= new EventHandler(Program.OnSetLicenseClicked);
                    }
                    finally
                    {
                        expiredDialog.Dispose();
                    }
                }
                else
                {
                    string message = e.Message;
                    // A lease whose support end date has passed replaces the message with that end
                    // date in the UI culture's short date pattern. Otherwise, an invalid computer
                    // ID gives a reactivation message containing the activation key. Both cases
                    // turn the renewal offer off.
                    if (LicenseGuard.Leasing && LicenseGuard.SupportEndDate < DateTime.Now)
                    {
                        message = string.Format(CultureInfo.CurrentUICulture, Resources.strTimeLimitedEnded, new object[]
                        {
                            LicenseGuard.SupportEndDate.ToString(CultureInfo.CurrentUICulture.DateTimeFormat.ShortDatePattern)
                        });
                        offerRenewal = false;
                    }
                    else if (licenseException.ComputerIdInvalid)
                    {
                        message = string.Format(Resources.strReactivateLicense, licenseException.ActivationKey);
                        offerRenewal = false;
                    }
                    // Renewal is still offered for any leased licence, even when offerRenewal was
                    // cleared above.
                    TrialVersionDialog trialVersionDialog = new TrialVersionDialog(-1, SpmProductEnum.Desktop, LicenseGuard.GetCurrentEdition(), Resources.strLicenseValidationFailed, message, offerRenewal || LicenseGuard.Leasing, networkError, networkError);
                    try
                    {
                        trialVersionDialog.ActivationKey = licenseException.ActivationKey;
                        trialVersionDialog.SetLicenseClicked += new EventHandler(Program.OnSetLicenseClicked);
                        trialVersionDialog.ExpandMaintentanceClicked += new EventHandler(Program.OnExpandMaintenanceClicked);
                        trialVersionDialog.ViewLicenseInfoClicked += new EventHandler<TrialVersionDialog.ViewLicenseInfoEventArgs>(Program.OnViewLicenseInfoClicked);
                        trialVersionDialog.ShowDialog();
                        trialVersionDialog.SetLicenseClicked -= new EventHandler(Program.OnSetLicenseClicked);
                        trialVersionDialog.ExpandMaintentanceClicked -= new EventHandler(Program.OnExpandMaintenanceClicked);
                        trialVersionDialog.ViewLicenseInfoClicked -= new EventHandler<TrialVersionDialog.ViewLicenseInfoEventArgs>(Program.OnViewLicenseInfoClicked);
                    }
                    finally
                    {
                        trialVersionDialog.Dispose();
                    }
                }
                // Every licence-exception path ends here, so the RecoverFromError call below runs
                // only for other exceptions or a null argument.
                Environment.Exit(0);
                return;
            }
            // Access errors get a fixed permission message. For other errors,
            // CustomErrorMessage.ShowIfNeeded is tried first, and the generic exception dialog is
            // shown only when it returns false.
            if (e is UnauthorizedAccessException)
            {
                OcMessageBox.Show(Program.mainForm, Resources.strYouDontHavePermission, Resources.strError, OcMessageBoxButtons.OK, OcMessageBoxIcon.Hand);
            }
            else if (!CustomErrorMessage.ShowIfNeeded(e.Message))
            {
                ExceptionDialog.ShowException(Program.mainForm, e);
            }
        }
        // mainForm is still null while the splash is running, so errors during startup show their
        // message without a recovery call.
        if (Program.mainForm != null)
        {
            Program.mainForm.RecoverFromError(true);
        }
    }
    private static void OnViewLicenseInfoClicked(object sender, TrialVersionDialog.ViewLicenseInfoEventArgs e)
    {
        LicenseGuard.qi(e.ActivationKey);
    }
    private static void OnExpandMaintenanceClicked(object sender, EventArgs e)
    {
        LicenseGuard.qj();
    }
    private static void OnSetLicenseClicked(object sender, EventArgs e)
    {
        // The dialog that raised the click becomes the owner of the activation dialog when it is a
        // Form; otherwise null is passed.
        LicenseGuard.ActivateLicenseDialog(sender as Form);
    }
    private static void OnLocalizeString(object sender, LocalizeEventArgs e)
    {
        string key = e.Key;
        // The hash only narrows the key to one candidate; the exact string comparison in each case
        // makes the decision. Keys with no matching case, or a hash match with different text,
        // leave the event unhandled and LocalizedValue unset.
        switch (StringHasher.Hash(key))
        {
            case 63498492u:
                if (key == StringTable.ctw(-2106710376))
                {
                    e.LocalizedValue = Resources.strDotNetBarColorPickerDialogRedLabel;
                    e.Handled = true;
                }
                return;
            case 256793438u:
                if (key == StringTable.ctw(-2106710036))
                {
                    e.LocalizedValue = Resources.strDotNetBarColorPickerDialogCustomColorsLabel;
                    e.Handled = true;
                }
                return;
            case 474053663u:
                if (key == StringTable.ctw(-2106710054))
                {
                    e.LocalizedValue = Resources.strDotNetBarColorPickerDialogCurrentColorLabel;
                    e.Handled = true;
                }
                return;
            case 1045363341u:
                if (key == StringTable.ctw(-2106710201))
                {
                    e.LocalizedValue = Resources.strDotNetBarColorPickerDialogCancelbutton;
                    e.Handled = true;
                }
                return;
            case 1182572003u:
                if (key == StringTable.ctw(-2106710235))
                {
                    e.LocalizedValue = Resources.strDotNetBarColorPickerDialogBlueLabel;
                    e.Handled = true;
                }
                return;
            case 1335773397u:
                if (key == StringTable.ctw(-2106710407))
                {
                    e.LocalizedValue = Resources.strDotNetBarColorPickerDialogOkButton;
                    e.Handled = true;
                }
                return;
            case 1529483859u:
                if (key == StringTable.ctw(-2106710908))
                {
                    e.LocalizedValue = Resources.strDotNetBarBarsysAutoHideTooltip;
                    e.Handled = true;
                }
                return;
            case 2218060428u:
                if (key == StringTable.ctw(-2106710870))
                {
                    e.LocalizedValue = Resources.strDotNetBarBarsysCloseTooltip;
                    e.Handled = true;
                }
                return;
            case 2331195356u:
                if (key == StringTable.ctw(-2106710522))
                {
                    e.LocalizedValue = Resources.strDotNetBarColorPickerDialogGreenLabel;
                    e.Handled = true;
                }
                return;
            case 2342664890u:
                if (key == StringTable.ctw(-2106710833))
                {
                    e.LocalizedValue = Resources.strDotNetBarColorPickerMoreColors;
                    e.Handled = true;
                }
                return;
            case 2454498159u:
                if (key == StringTable.ctw(-2106710174))
                {
                    e.LocalizedValue = Resources.strDotNetBarColorPickerDialogCaption;
                    e.Handled = true;
                }
                return;
            case 2483618564u:
                if (key == StringTable.ctw(-2106710493))
                {
                    e.LocalizedValue = Resources.strDotNetBarColorPickerDialogNewColorLabel;
                    e.Handled = true;
                }
                return;
            case 2559622733u:
                if (key == StringTable.ctw(-2106710290))
                {
                    e.LocalizedValue = Resources.strDotNetBarColorPickerDialogTabCustom;
                    e.Handled = true;
                }
                return;
            case 2987910394u:
                if (key == StringTable.ctw(-2106710264))
                {
                    e.LocalizedValue = Resources.strDotNetBarColorPickerThemeColorsLabel;
                    e.Handled = true;
                }
                return;
            case 3373019644u:
                if (key == StringTable.ctw(-2106710798))
                {
                    e.LocalizedValue = Resources.strDotNetBarColorPickerStandardColorsLabel;
                    e.Handled = true;
                }
                return;
            case 3385689052u:
                if (key == StringTable.ctw(-2106710341))
                {
                    e.LocalizedValue = Resources.strDotNetBarColorPickerDialogRgbLabel;
                    e.Handled = true;
                }
                return;
            case 3630997815u:
                if (key == StringTable.ctw(-2106711800))
                {
                    e.LocalizedValue = Resources.strDotNetBarColorPickerDialogTabStandard;
                    e.Handled = true;
                }
                return;
            case 4100717011u:
                if (key == StringTable.ctw(-2106710142))
                {
                    e.LocalizedValue = Resources.strDotNetBarColorPickerDialogColorModelLabel;
                    e.Handled = true;
                }
                return;
            case 4188468268u:
                if (key == StringTable.ctw(-2106710310))
                {
                    e.LocalizedValue = Resources.strDotNetBarColorPickerDialogStandardColorsLabel;
                    e.Handled = true;
                }
                return;
        }
    }
    /// <summary>
    /// Owner for the error and licence dialogs and the target of RecoverFromError; Main assigns it
    /// from the splash form.
    /// </summary>
    private static MainForm mainForm;
}
