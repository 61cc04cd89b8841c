/*
 * Wraps a CustomCryptoLicense and answers questions about it: status, expiry, features 7 and 8,
 * floating activations and named values. The license is created and loaded lazily on first use and
 * cached in the instance. Most other queries, and the constructor's initialization, go through
 * ServiceBootstrap's proxy with a resource stream, a key string, and this instance plus any
 * arguments. The static constructor makes one such proxy call before any instance exists.
 */
using System;
using System.Globalization;
using LogicNP;
using Zalnonor.SpatialManager.Common;

sealed class LicenseChecker
{
    static byte[] licenseBytes;
    static Utils.SpmProductEnum productType;
    private CustomCryptoLicense license;
    private bool isLoaded;

    internal LicenseChecker()
    {
        Initialize();
    }

    static LicenseChecker()
    {
        ServiceBootstrap.GetProxy().cvx(ServiceBootstrap.GetResourceStream(), "NdZA+G^4Vm", null);
    }

    /// <summary>
    /// Creates the license on the first call and calls Load on each call until one returns true, so
    /// a failed load is retried later. The cached object is returned either way.
    /// </summary>
    private CustomCryptoLicense GetLicense()
    {
        if (license == null)
        {
            license = CreateLicense();
            isLoaded = false;
        }
        if (!isLoaded)
        {
            isLoaded = license.Load();
        }
        CryptoLicensing.LicenseStatus licenseStatus = license.Status;
        return license;
    }

    private CryptoLicensing.LicenseStatus GetStatus()
    {
        return GetLicense().Status;
    }

    /// <summary>
    /// The license is valid only while the computed expiry lies after the current local time, so an
    /// expiry equal to now already counts as invalid.
    /// </summary>
    internal bool IsLicenseValid()
    {
        return GetExpiryDate() > DateTime.Now;
    }

    internal bool HasFeature7()
    {
        return GetLicense().IsFeaturePresentEx(7);
    }

    internal bool HasFeature8()
    {
        return GetLicense().IsFeaturePresentEx(8);
    }

    internal bool AreActivationsFloating()
    {
        return GetLicense().ActivationsAreFloating;
    }

    /// <summary>
    /// Formats the license's own expiry date with the current UI culture's long date pattern. This
    /// date is read directly from the license, not from the proxy-computed GetExpiryDate.
    /// </summary>
    internal string GetExpiryDateText()
    {
        return GetLicense().DateExpires.ToString(CultureInfo.CurrentUICulture.DateTimeFormat.LongDatePattern, CultureInfo.CurrentUICulture);
    }

    internal string GetDisplayString()
    {
        return (string)GetLicenseValue(StringTable.ctw(-2106700065));
    }

    internal CryptoLicensing.LicenseStatus GetLicenseStatus()
    {
        return GetStatus();
    }

    /// <summary>
    /// Loads the license first, then passes it to the proxy computation.
    /// </summary>
    internal DateTime GetExpiryDate()
    {
        CustomCryptoLicense currentLicense = GetLicense();
        return ComputeExpiryDate(currentLicense);
    }

    /// <summary>
    /// Like the other proxy-backed members, the result is cast directly. A null return throws
    /// NullReferenceException when unboxed to DateTime, and a value of another type throws
    /// InvalidCastException.
    /// </summary>
    private DateTime ComputeExpiryDate(CustomCryptoLicense currentLicense)
    {
        return (DateTime)ServiceBootstrap.GetProxy().cvs(ServiceBootstrap.GetResourceStream(), "W-s,EG^4Va", new object[] { this, currentLicense });
    }

    internal bool CheckLicenseFlag()
    {
        return (bool)ServiceBootstrap.GetProxy().cvs(ServiceBootstrap.GetResourceStream(), "-%15lG^4Vl", new object[] { this });
    }

    internal void SendLicenseUpdate()
    {
        ServiceBootstrap.GetProxy().cvx(ServiceBootstrap.GetResourceStream(), "mX9P6G^4Vm", new object[] { this });
    }

    private object GetLicenseValue(string name)
    {
        return ServiceBootstrap.GetProxy().cvs(ServiceBootstrap.GetResourceStream(), "<.04FG^4V_", new object[] { this, name });
    }

    private static string GetLicenseText()
    {
        return (string)ServiceBootstrap.GetProxy().cvs(ServiceBootstrap.GetResourceStream(), "XaPYJG^4V^", null);
    }

    private static string GetServiceText()
    {
        return (string)ServiceBootstrap.GetProxy().cvs(ServiceBootstrap.GetResourceStream(), "@XW]TG^4Vd", null);
    }

    private static CustomCryptoLicense CreateLicense()
    {
        return (CustomCryptoLicense)ServiceBootstrap.GetProxy().cvs(ServiceBootstrap.GetResourceStream(), ":47S@G^4VY", null);
    }

    internal bool HasFeatureNamed(string name)
    {
        return (bool)ServiceBootstrap.GetProxy().cvs(ServiceBootstrap.GetResourceStream(), "3.67*G^4VX", new object[] { this, name });
    }

    internal DateTime GetDateFor(string name)
    {
        return (DateTime)ServiceBootstrap.GetProxy().cvs(ServiceBootstrap.GetResourceStream(), "Y^LtMG^4VW", new object[] { this, name });
    }

    internal bool CheckNamedFlag(string name)
    {
        return (bool)ServiceBootstrap.GetProxy().cvs(ServiceBootstrap.GetResourceStream(), "FFAUfG^4VW", new object[] { this, name });
    }

    internal string GetNamedValue(string name)
    {
        return (string)ServiceBootstrap.GetProxy().cvs(ServiceBootstrap.GetResourceStream(), "R!jF5G^4UE", new object[] { this, name });
    }

    private void Initialize()
    {
        ServiceBootstrap.GetProxy().cvx(ServiceBootstrap.GetResourceStream(), "#", new object[] { this });
    }
}
