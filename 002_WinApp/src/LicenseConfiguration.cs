/*
 * Implements the licensing side of Configuration: a handful of members answer straight from fields
 * and base properties, while almost every other operation places this instance and its arguments
 * in an object array and passes it, with a string token and ServiceBootstrap.GetResourceStream(),
 * to the proxy from ServiceBootstrap.GetProxy(). Methods that return a value call Invoke and cast
 * its result, and void ones call Execute. Parameters passed by ref or out are copied back from
 * their array slots in a finally block, so whatever the proxy leaves in those slots reaches the
 * caller even when the call throws. Because slot 0 is normally this instance, proxied routines can
 * reach the fields below; the two static proxied methods pass no instance.
 */
using System;
using System.Windows.Forms;
using Zalnonor.SpatialManager.Common;
using Zalnonor.SpatialManager.Common.Utils;
using QlmLicenseLib;

/// <summary>
/// Licensing
/// </summary>
internal sealed class LicenseConfiguration : Configuration
{
    /// <summary>
    /// ComputerIdInvalid compares the status cast to int for equality with this value, so a status
    /// whose integer differs in any way, even by one extra bit, does not count.
    /// </summary>
    private const int MachineInvalidStatus = 256;
    /// <summary>
    /// GetLicenseBinding casts this to ELicenseBinding when activations are not floating; floating
    /// activations get the enum's default value instead.
    /// </summary>
    private const int NodeLockedBinding = 10;

    /// <summary>
    /// No statement in this class assigns it, so it stays false unless changed through the instance
    /// handed to the proxy; IsLicenseLoaded only reads it.
    /// </summary>
    private bool _licenseLoaded;
    /// <summary>
    /// Can be null: DaysLeft checks for that, but GetStatus and ExpiryDate outside a trial
    /// dereference it directly, so those need a license object first.
    /// </summary>
    private QlmLicense _license;
    private EServerErrorCode _serverErrorCode;
    private ILicenseInfo _licenseInfo;
    /// <summary>
    /// Read only through IsComputerIdUnavailable.
    /// </summary>
    private bool _computerIdUnavailable;
    /// <summary>
    /// Instance delegate for the parameterless activation-failed notification;
    /// AddActivationFailedHandler and RemoveActivationFailedHandler combine into and remove from
    /// it.
    /// </summary>
    private EventHandler _activationFailed;
    /// <summary>
    /// Static, so handlers registered here are shared by every instance and stay referenced until
    /// they are removed.
    /// </summary>
    private static EventHandler<Configuration.LicenseActivationFailedEventArgs> _licenseActivationFailed;

    #region Public interface

    /// <summary>
    /// Accepts a missing key or one of three fixed strings; any other formatted key gives false.
    /// </summary>
    public sealed override bool KeyIsRecognized
    {
        get {
            // Null or empty counts as recognized, so a configuration with no key yet passes this
            // check.
            if (string.IsNullOrEmpty(base.ActivationKeyFormatted)) {
                return true;
            }
            // Both sides are upper-cased with the invariant culture, so letter case is ignored the
            // same way under every system locale.
            if (base.ActivationKeyFormatted.ToUpperInvariant().Equals(StringTable.ctw(-2106698083).ToUpperInvariant())) {
                return true;
            }
            if (base.ActivationKeyFormatted.ToUpperInvariant().Equals(StringTable.ctw(-2106698065).ToUpperInvariant())) {
                return true;
            }
            // Last of the three accepted values; a key matching none of them falls through to
            // false.
            return base.ActivationKeyFormatted.ToUpperInvariant().Equals(StringTable.ctw(-2106697991).ToUpperInvariant());
        }
    }

    public sealed override bool ComputerIdInvalid
    {
        get {
            // Equality, not a bit test: a status whose int value is 256 gives true, and 257 gives
            // false.
            return (int)GetStatus() == MachineInvalidStatus;
        }
    }

    public sealed override string CurrentComputerId
    {
        get {
            // Always passes false as the hash flag of GetCurrentComputerId.
            return GetCurrentComputerId(false);
        }
    }

    private ELicenseBinding GetLicenseBinding()
    {
        // Non-floating activations give NodeLockedBinding cast to the enum, e.g. 10; floating ones
        // give default(ELicenseBinding), whose underlying value is 0.
        if (!base.ActivationsAreFloating) {
            return (ELicenseBinding)NodeLockedBinding;
        }
        return default(ELicenseBinding);
    }

    public sealed override int DaysLeft
    {
        get {
            // With no license object this reports zero days instead of throwing.
            if (_license == null) {
                return 0;
            }
            return _license.DaysLeft;
        }
    }

    public sealed override DateTime ExpiryDate
    {
        get {
            // During a trial the date is computed from the local clock at each read, e.g. 14
            // remaining days gives the current time plus 14 days, so the value moves forward with
            // every call; outside a trial it comes from _license.
            if (base.TrialActive) {
                return DateTime.Now.AddDays(base.TrialDaysRemaining);
            }
            return _license.ExpiryDate;
        }
    }

    /// <summary>
    /// The active license edition
    /// </summary>
    /// <returns>Active edition</returns>
    internal EditionEnum GetEdition()
    {
        // Direct cast of the base EditionId; an id with no matching EditionEnum member still casts
        // without error and yields an unnamed enum value.
        return (EditionEnum)base.EditionId;
    }

    internal bool IsLicenseLoaded()
    {
        return _licenseLoaded;
    }

    /// <summary>
    /// License status
    /// </summary>
    /// <returns>Current license status</returns>
    private ELicenseStatus GetStatus()
    {
        // Needs _license to be non-null; ComputerIdInvalid depends on this call.
        return _license.GetStatus();
    }

    private bool IsComputerIdUnavailable()
    {
        return _computerIdUnavailable;
    }

    /// <summary>
    /// These four getters expose base properties at internal visibility and change nothing.
    /// </summary>
    internal string GetProductCode()
    {
        return base.ProductCode;
    }

    internal string GetCustomerName()
    {
        return base.CustomerName;
    }

    internal string GetCompanyName()
    {
        return base.CompanyName;
    }

    internal string GetLicenseeEmail()
    {
        return base.LicenseeEmail;
    }

    /// <summary>
    /// Updates company and user name based on license information
    /// </summary>
    private void UpdateNames()
    {
        // The shape repeated throughout: slot 0 holds this instance, the token picks the routine,
        // and Execute returns nothing to read.
        object[] objectArray1 = new object[1];
        objectArray1[0] = this;
        ServiceBootstrap.GetProxy().Execute(ServiceBootstrap.GetResourceStream(), "1OX_%G^4Vs", objectArray1);
    }

    /// <summary>
    /// Gets the license info for the current license.
    /// </summary>
    /// <returns></returns>
    private QlmLicense GetCurrentLicenseInfo()
    {
        object[] objectArray1 = new object[1];
        objectArray1[0] = this;
        // Invoke returns object, cast here to QlmLicense; a result of another type throws
        // InvalidCastException, while null passes through the cast.
        return
            (QlmLicense)
            ServiceBootstrap.GetProxy().Invoke(ServiceBootstrap.GetResourceStream(), "IXQZpG^4U#",
                                               objectArray1);
    }

    /// <summary>
    /// Validates license.
    /// </summary>
    private bool ValidateLicense()
    {
        object[] objectArray1 = new object[1];
        objectArray1[0] = this;
        // Unboxing to bool throws on a null or non-bool result, so the caller gets true, false or
        // an exception, never a default.
        return
            (bool)
            ServiceBootstrap.GetProxy().Invoke(
                ServiceBootstrap.GetResourceStream(), "iI-0)G^4Vh",
                objectArray1);
    }

    /// <summary>
    /// Gets current Computer Id.
    /// </summary>
    /// <param name="hash"></param>
    /// <returns></returns>
    private string GetCurrentComputerId(bool hash)
    {
        object[] objectArray1 = new object[2];
        objectArray1[0] = this;
        // The flag is boxed into slot 1 and never read back, so the proxy cannot change it for the
        // caller.
        objectArray1[1] = hash;
        return
            (string)
            ServiceBootstrap.GetProxy().Invoke(
                ServiceBootstrap.GetResourceStream(), "R!jF5G^4Tt",
                objectArray1);
    }

    private void UpdateActivationState(ref bool changed)
    {
        object[] objectArray1 = new object[2];
        objectArray1[0] = this;
        // Boxing puts a copy of the ref value in the array; only the read-back in finally makes
        // any update from the proxy visible to the caller.
        objectArray1[1] = changed;
        try {
            ServiceBootstrap.GetProxy().Execute(
                ServiceBootstrap.GetResourceStream(), "JUMusG^4Tm", objectArray1);
        }
        finally {
            // Runs even when Execute throws, so changed then holds whatever is in slot 1, the
            // original value unless it was replaced; a null or non-bool there makes this unboxing
            // throw from the finally and replace any exception already in flight.
            changed = (bool)objectArray1[1];
        }
    }

    /// <summary>
    /// Activates license.
    /// </summary>
    /// <param name="lic"></param>
    /// <param name="activationKey"></param>
    /// <returns></returns>
    private bool ActivateLicense(QlmLicense lic, string activationKey)
    {
        // Overload that takes an explicit license object; the license and key go in slots 1 and 2
        // and neither is read back.
        object[] objectArray1 = new object[3];
        objectArray1[0] = this;
        objectArray1[1] = lic;
        objectArray1[2] = activationKey;
        return
            (bool)
            ServiceBootstrap.GetProxy().Invoke(
                ServiceBootstrap.GetResourceStream(), "0R\\D\"G^4Ta",
                objectArray1);
    }

    /// <summary>
    /// Validates whether workstation limit is met on floating licenses.
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    private bool ValidateComputerLimit(string key)
    {
        object[] objectArray1 = new object[2];
        objectArray1[0] = this;
        // The key is an input only; the limit answer comes solely from the unboxed result.
        objectArray1[1] = key;
        return
            (bool)
            ServiceBootstrap.GetProxy().Invoke(
                ServiceBootstrap.GetResourceStream(), "fmS=!G^4Te",
                objectArray1);
    }

    private bool CheckLicense(out string message)
    {
        object[] objectArray1 = new object[2];
        objectArray1[0] = this;
        // Slot 1 starts null for the out parameter, so message stays null unless the proxy stores
        // a string there.
        objectArray1[1] = null;
        try {
            return
                (bool)
                ServiceBootstrap.GetProxy().Invoke(
                    ServiceBootstrap.GetResourceStream(), "", objectArray1);
        }
        finally {
            // Assigning in finally gives the out parameter a value on every normal exit; a
            // non-string in the slot throws InvalidCastException here.
            message = (string)objectArray1[1];
        }
    }

    /// <summary>
    /// Same ref round trip as UpdateActivationState, with a different token.
    /// </summary>
    private void ProcessLicenseState(ref bool changed)
    {
        object[] objectArray1 = new object[2];
        objectArray1[0] = this;
        objectArray1[1] = changed;
        try {
            ServiceBootstrap.GetProxy().Execute(
                ServiceBootstrap.GetResourceStream(), "+anfhG^4Tc", objectArray1);
        }
        finally {
            changed = (bool)objectArray1[1];
        }
    }

    private bool CheckActivationKey(string key)
    {
        object[] objectArray1 = new object[2];
        objectArray1[0] = this;
        // The key is passed by value; the answer is the unboxed bool result.
        objectArray1[1] = key;
        return
            (bool)
            ServiceBootstrap.GetProxy().Invoke(
                ServiceBootstrap.GetResourceStream(), "\\p]$WG^4T]",
                objectArray1);
    }

    /// <summary>
    /// Void call; the license and reason code go in slots 1 and 2 and nothing is read back.
    /// </summary>
    private void DeactivateActivation(QlmLicense lic, string reasonCode)
    {
        object[] objectArray1 = new object[3];
        objectArray1[0] = this;
        objectArray1[1] = lic;
        objectArray1[2] = reasonCode;
        ServiceBootstrap.GetProxy().Execute(
            ServiceBootstrap.GetResourceStream(), ":47S@G^4W4", objectArray1);
    }

    /// <summary>
    /// Does the license have an expiry date?
    /// </summary>
    /// <returns></returns>
    private bool DoHasExpiry(bool isTrialEdition, bool refreshOnly)
    {
        // Both flags are passed by value in slots 1 and 2; the answer comes only from unboxing the
        // Invoke result.
        object[] objectArray1 = new object[3];
        objectArray1[0] = this;
        objectArray1[1] = isTrialEdition;
        objectArray1[2] = refreshOnly;
        return
            (bool)
            ServiceBootstrap.GetProxy().Invoke(
                ServiceBootstrap.GetResourceStream(), "'7G=ZG^4W3",
                objectArray1);
    }

    /// <summary>
    /// Validates the license past expiry.
    /// </summary>
    /// <param name="key"></param>
    /// <param name="refreshOnly"></param>
    /// <param name="info"></param>
    /// <param name="pastExpiry"></param>
    /// <param name="licensed"></param>
    /// <returns></returns>
    private bool ValidatePastExpiry(string key, ref bool refreshOnly, ref string info, bool pastExpiry,
                                    bool licensed)
    {
        // Six slots in order: this, key, refreshOnly, info, pastExpiry, licensed; only slots 2 and
        // 3 are copied back, so pastExpiry and licensed are inputs only.
        object[] objectArray1 = new object[6];
        objectArray1[0] = this;
        objectArray1[1] = key;
        objectArray1[2] = refreshOnly;
        objectArray1[3] = info;
        objectArray1[4] = pastExpiry;
        objectArray1[5] = licensed;
        bool bool1;
        try {
            // The result is held in a local so the finally can refresh the ref parameters before
            // it is returned; if Invoke throws, they are still refreshed and the exception
            // propagates.
            bool1 =
                (bool)
                ServiceBootstrap.GetProxy().Invoke(
                    ServiceBootstrap.GetResourceStream(),
                    "*drKeG^4W7", objectArray1);
        }
        finally {
            // refreshOnly comes back from slot 2 and info from slot 3; a null in slot 2 makes this
            // unboxing throw.
            refreshOnly = (bool)objectArray1[2];
            info = (string)objectArray1[3];
        }
        return bool1;
    }

    private bool ValidateActivation(string key, string computerId, ref string info, ELicenseBinding binding,
                                    ref bool changed, ref string message)
    {
        // Seven slots; info (3), changed (5) and message (6) are copied back, while key,
        // computerId and binding are inputs only.
        object[] objectArray1 = new object[7];
        objectArray1[0] = this;
        objectArray1[1] = key;
        objectArray1[2] = computerId;
        objectArray1[3] = info;
        objectArray1[4] = binding;
        objectArray1[5] = changed;
        objectArray1[6] = message;
        try {
            // Returning inside try still runs the finally, so all three ref parameters are updated
            // before the caller sees the result.
            return
                (bool)
                ServiceBootstrap.GetProxy().Invoke(
                    ServiceBootstrap.GetResourceStream(),
                    "JUMusG^4W.", objectArray1);
        }
        finally {
            info = (string)objectArray1[3];
            changed = (bool)objectArray1[5];
            message = (string)objectArray1[6];
        }
    }

    private bool CheckEntitlement(string key, bool refreshOnly)
    {
        object[] objectArray1 = new object[3];
        objectArray1[0] = this;
        objectArray1[1] = key;
        // refreshOnly travels as a boxed bool in slot 2 and is not read back.
        objectArray1[2] = refreshOnly;
        return
            (bool)
            ServiceBootstrap.GetProxy().Invoke(
                ServiceBootstrap.GetResourceStream(), "`I32bG^4W\"",
                objectArray1);
    }

    private bool ValidateComputerLicense(ComputerLicense license, bool refreshOnly)
    {
        object[] objectArray1 = new object[3];
        objectArray1[0] = this;
        // The ComputerLicense object goes in slot 1 as given; no null check happens here.
        objectArray1[1] = license;
        objectArray1[2] = refreshOnly;
        return
            (bool)
            ServiceBootstrap.GetProxy().Invoke(
                ServiceBootstrap.GetResourceStream(), "Uj[]AG^4Vo",
                objectArray1);
    }

    /// <summary>
    /// registers network activations
    /// </summary>
    /// <param name="maxActivations"></param>
    /// <param name="timeoutInterval"></param>
    /// <returns></returns>
    private bool RegisterNetworkActivations(int maxActivations, int timeoutInterval)
    {
        object[] objectArray1 = new object[3];
        objectArray1[0] = this;
        // Both ints are boxed by value with no range check here, so zero or negative counts reach
        // the proxy unchanged.
        objectArray1[1] = maxActivations;
        objectArray1[2] = timeoutInterval;
        return
            (bool)
            ServiceBootstrap.GetProxy().Invoke(
                ServiceBootstrap.GetResourceStream(), "Ed`CdG^4Vu",
                objectArray1);
    }

    /// <summary>
    /// Checks the range.
    /// </summary>
    /// <param name="trialExpiry"></param>
    /// <param name="start"></param>
    /// <param name="now"></param>
    /// <param name="computerId"></param>
    private void CheckRange(ref string trialExpiry, DateTime start, DateTime now, string computerId)
    {
        // Only trialExpiry is read back; the two DateTime values and computerId are inputs.
        object[] objectArray1 = new object[5];
        objectArray1[0] = this;
        objectArray1[1] = trialExpiry;
        objectArray1[2] = start;
        objectArray1[3] = now;
        objectArray1[4] = computerId;
        try {
            ServiceBootstrap.GetProxy().Execute(
                ServiceBootstrap.GetResourceStream(),
                "^jUZ]G^4TQ", objectArray1);
        }
        finally {
            // Runs even if Execute throws, so trialExpiry keeps its original value unless the
            // proxy replaced slot 1; a non-string there throws InvalidCastException.
            trialExpiry = (string)objectArray1[1];
        }
    }

    /// <summary>
    /// Try to get entitlement id.
    /// </summary>
    private void TryGetEntitlementId()
    {
        // Takes and returns nothing beyond this instance, so any effect lands on this object's
        // state or outside it.
        object[] objectArray1 = new object[1];
        objectArray1[0] = this;
        ServiceBootstrap.GetProxy().Execute(
            ServiceBootstrap.GetResourceStream(), "`dN;cG^4Vr",
            objectArray1);
    }

    /// <summary>
    /// Check whether registration/entitlement is required.
    /// </summary>
    private void CheckEntitlementRequirement()
    {
        // Same instance-only shape as TryGetEntitlementId, with a different token.
        object[] objectArray1 = new object[1];
        objectArray1[0] = this;
        ServiceBootstrap.GetProxy().Execute(
            ServiceBootstrap.GetResourceStream(), "?[[BQG^4Vi",
            objectArray1);
    }

    /// <summary>
    /// Online validation of activationkey
    /// </summary>
    /// <param name="activation_key"></param>
    /// <param name="refreshOnly"></param>
    /// <returns></returns>
    protected override bool ActivateLicense(string activation_key, bool refreshOnly)
    {
        // Base-class override for online activation; refreshOnly rides in slot 2 as a boxed bool.
        object[] objectArray1 = new object[3];
        objectArray1[0] = this;
        objectArray1[1] = activation_key;
        objectArray1[2] = refreshOnly;
        return
            (bool)
            ServiceBootstrap.GetProxy().Invoke(
                ServiceBootstrap.GetResourceStream(), "VL<oCG^4W'",
                objectArray1);
    }

    /// <summary>
    /// Offline activation of activation key
    /// </summary>
    /// <param name="activation_key"></param>
    /// <param name="activation_data"></param>
    /// <returns></returns>
    protected override bool ActivateLicenseOffline(string activation_key, string activation_data)
    {
        // Offline counterpart of the override above; the key and the activation data go in slots 1
        // and 2.
        object[] objectArray1 = new object[3];
        objectArray1[0] = this;
        objectArray1[1] = activation_key;
        objectArray1[2] = activation_data;
        return
            (bool)
            ServiceBootstrap.GetProxy().Invoke(
                ServiceBootstrap.GetResourceStream(), "*drKeG^4TW",
                objectArray1);
    }

    /// <summary>
    /// Deactivate license online
    /// </summary>
    /// <returns></returns>
    protected override string DeactivateLicense()
    {
        // The string result is cast from Invoke, so a null result is returned as null.
        object[] objectArray1 = new object[1];
        objectArray1[0] = this;
        return
            (string)
            ServiceBootstrap.GetProxy().Invoke(
                ServiceBootstrap.GetResourceStream(), "\\UApVG^4U7",
                objectArray1);
    }

    /// <summary>
    /// Deactivate offline
    /// </summary>
    /// <returns></returns>
    protected override string DeactivateLicenseOffline()
    {
        // Offline counterpart of DeactivateLicense, with the same null-through cast of the result.
        object[] objectArray1 = new object[1];
        objectArray1[0] = this;
        return
            (string)
            ServiceBootstrap.GetProxy().Invoke(
                ServiceBootstrap.GetResourceStream(), "%XieUG^4U+",
                objectArray1);
    }

    protected override string FormatLicenseKey(string key)
    {
        // Returns the string from Invoke; the input key is not changed in place.
        object[] objectArray1 = new object[2];
        objectArray1[0] = this;
        objectArray1[1] = key;
        return
            (string)
            ServiceBootstrap.GetProxy().Invoke(
                ServiceBootstrap.GetResourceStream(), "0n\"M#G^4TV",
                objectArray1);
    }

    protected override bool GetActivationKeyFeature(string key, int part, int feature)
    {
        // part and feature are passed as given; no bounds check happens here.
        object[] objectArray1 = new object[4];
        objectArray1[0] = this;
        objectArray1[1] = key;
        objectArray1[2] = part;
        objectArray1[3] = feature;
        return
            (bool)
            ServiceBootstrap.GetProxy().Invoke(
                ServiceBootstrap.GetResourceStream(), "Q[O=4G^4TV",
                objectArray1);
    }

    protected override string GetActivationKeyFromLegacy(string key, ref string activationKey)
    {
        // Returns one string and also writes activationKey from slot 2, read back in finally so it
        // is updated even when Invoke throws.
        object[] objectArray1 = new object[3];
        objectArray1[0] = this;
        objectArray1[1] = key;
        objectArray1[2] = activationKey;
        string text1;
        try {
            text1 =
                (string)
                ServiceBootstrap.GetProxy().Invoke(
                    ServiceBootstrap.GetResourceStream(),
                    "l$\\#1G^4TU", objectArray1);
        }
        finally {
            activationKey = (string)objectArray1[2];
        }
        return text1;
    }

    protected override bool GetLicenseFeature(int part, int feature)
    {
        // Same query as GetActivationKeyFeature, minus the key argument.
        object[] objectArray1 = new object[3];
        objectArray1[0] = this;
        objectArray1[1] = part;
        objectArray1[2] = feature;
        return
            (bool)
            ServiceBootstrap.GetProxy().Invoke(
                ServiceBootstrap.GetResourceStream(), "!.B<GG^4TR",
                objectArray1);
    }

    /// <summary>
    /// ping the license service
    /// </summary>
    /// <returns></returns>
    protected override bool PingLicenseService()
    {
        // The service answer is reduced to the unboxed bool result.
        object[] objectArray1 = new object[1];
        objectArray1[0] = this;
        return
            (bool)
            ServiceBootstrap.GetProxy().Invoke(
                ServiceBootstrap.GetResourceStream(), "f6r*tG^4Vg",
                objectArray1);
    }

    /// <summary>
    /// Gets a refreshed license info.
    /// </summary>
    /// <param name="message"></param>
    /// <returns></returns>
    protected override bool RefreshLicense(out string message)
    {
        // Same out pattern as CheckLicense: slot 1 starts null and message is copied from it after
        // the call, whether or not the call throws.
        object[] objectArray1 = new object[2];
        objectArray1[0] = this;
        objectArray1[1] = null;
        bool bool1;
        try {
            bool1 =
                (bool)
                ServiceBootstrap.GetProxy().Invoke(
                    ServiceBootstrap.GetResourceStream(),
                    "\"3=<K!G^4TQ", objectArray1);
        }
        finally {
            message = (string)objectArray1[1];
        }
        return bool1;
    }

    protected override bool ValidateAndStoreDemoLicense(string licenseActivation)
    {
        // The activation string goes in slot 1; success is the unboxed bool result.
        object[] objectArray1 = new object[2];
        objectArray1[0] = this;
        objectArray1[1] = licenseActivation;
        return
            (bool)
            ServiceBootstrap.GetProxy().Invoke(
                ServiceBootstrap.GetResourceStream(),
                "Apo,XG^4TA", objectArray1);
    }

    /// <summary>
    /// validate activationkey before activating
    /// </summary>
    /// <param name="activation_key"></param>
    /// <returns></returns>
    protected override bool ValidateActivationKeyBeforeActivation(string activation_key)
    {
        // Takes the key alone and reports the result as the unboxed bool.
        object[] objectArray1 = new object[2];
        objectArray1[0] = this;
        objectArray1[1] = activation_key;
        return
            (bool)
            ServiceBootstrap.GetProxy().Invoke(
                ServiceBootstrap.GetResourceStream(),
                "q0d^AG^4TA", objectArray1);
    }

    /// <summary>
    /// Void instance-only call; the caller learns nothing from its return.
    /// </summary>
    internal void ClearLicenseData()
    {
        object[] objectArray1 = new object[1];
        objectArray1[0] = this;
        ServiceBootstrap.GetProxy().Execute(
            ServiceBootstrap.GetResourceStream(), "\"FY`KG^4Vi",
            objectArray1);
    }

    /// <summary>
    /// Same shape as ClearLicenseData with a different token.
    /// </summary>
    internal void ClearActivationData()
    {
        object[] objectArray1 = new object[1];
        objectArray1[0] = this;
        ServiceBootstrap.GetProxy().Execute(
            ServiceBootstrap.GetResourceStream(), "\\UApVG^4Vi",
            objectArray1);
    }

    /// <summary>
    /// The key is passed by value; nothing is read back.
    /// </summary>
    internal void StoreActivationKey(string activationKey)
    {
        object[] objectArray1 = new object[2];
        objectArray1[0] = this;
        objectArray1[1] = activationKey;
        ServiceBootstrap.GetProxy().Execute(
            ServiceBootstrap.GetResourceStream(), "n9ob8G^4TO",
            objectArray1);
    }

    /// <summary>
    /// The bool argument goes in slot 1; the answer is the unboxed result.
    /// </summary>
    internal bool IsFeatureEnabled(bool value)
    {
        object[] objectArray1 = new object[2];
        objectArray1[0] = this;
        objectArray1[1] = value;
        return
            (bool)
            ServiceBootstrap.GetProxy().Invoke(
                ServiceBootstrap.GetResourceStream(), "%=N\\TG^4TN",
                objectArray1);
    }

    /// <summary>
    /// Void call; the online flag is boxed into slot 1.
    /// </summary>
    internal void SetOnlineMode(bool online)
    {
        object[] objectArray1 = new object[2];
        objectArray1[0] = this;
        objectArray1[1] = online;
        ServiceBootstrap.GetProxy().Execute(
            ServiceBootstrap.GetResourceStream(), "?@@9PG^4TM",
            objectArray1);
    }

    /// <summary>
    /// The form and the edition are handed over as is; this method adds no thread or null check of
    /// its own.
    /// </summary>
    internal void ShowEditionDialog(Form form, EditionEnum edition)
    {
        object[] objectArray1 = new object[3];
        objectArray1[0] = this;
        objectArray1[1] = form;
        objectArray1[2] = edition;
        ServiceBootstrap.GetProxy().Execute(
            ServiceBootstrap.GetResourceStream(), "nU5k9G^4TC",
            objectArray1);
    }

    /// <summary>
    /// Unlike TrialActive on the base, this asks the proxy every time it is called.
    /// </summary>
    internal bool IsTrialActive()
    {
        object[] objectArray1 = new object[1];
        objectArray1[0] = this;
        return
            (bool)
            ServiceBootstrap.GetProxy().Invoke(
                ServiceBootstrap.GetResourceStream(), "I=6QoG^4Vf",
                objectArray1);
    }

    /// <summary>
    /// A fresh proxied query on each call, with no caching here.
    /// </summary>
    internal bool IsExpired()
    {
        object[] objectArray1 = new object[1];
        objectArray1[0] = this;
        return
            (bool)
            ServiceBootstrap.GetProxy().Invoke(
                ServiceBootstrap.GetResourceStream(), "%=N\\TG^4UL",
                objectArray1);
    }

    /// <summary>
    /// The form is passed through to the proxy unchanged.
    /// </summary>
    internal void ShowRegistrationForm(Form form)
    {
        object[] objectArray1 = new object[2];
        objectArray1[0] = this;
        objectArray1[1] = form;
        ServiceBootstrap.GetProxy().Execute(
            ServiceBootstrap.GetResourceStream(), "gO4O#G^4TB",
            objectArray1);
    }

    /// <summary>
    /// Same pass-through shape as ShowRegistrationForm.
    /// </summary>
    internal void ShowActivationForm(Form form)
    {
        object[] objectArray1 = new object[2];
        objectArray1[0] = this;
        objectArray1[1] = form;
        ServiceBootstrap.GetProxy().Execute(
            ServiceBootstrap.GetResourceStream(), "-%15lG^4Ua",
            objectArray1);
    }

    /// <summary>
    /// Same pass-through shape as ShowRegistrationForm.
    /// </summary>
    internal void ShowAboutForm(Form form)
    {
        object[] objectArray1 = new object[2];
        objectArray1[0] = this;
        objectArray1[1] = form;
        ServiceBootstrap.GetProxy().Execute(
            ServiceBootstrap.GetResourceStream(), "%XieUG^4U`",
            objectArray1);
    }

    /// <summary>
    /// Event-handler signature; sender and e are forwarded together with this instance, so a
    /// proxied routine does the handling.
    /// </summary>
    private void OnActivationRequested(object sender, EventArgs e)
    {
        object[] objectArray1 = new object[3];
        objectArray1[0] = this;
        objectArray1[1] = sender;
        objectArray1[2] = e;
        ServiceBootstrap.GetProxy().Execute(
            ServiceBootstrap.GetResourceStream(), "R=0O6G^4U`",
            objectArray1);
    }

    /// <summary>
    /// Forwards like OnActivationRequested, with a different token.
    /// </summary>
    private void OnDeactivationRequested(object sender, EventArgs e)
    {
        object[] objectArray1 = new object[3];
        objectArray1[0] = this;
        objectArray1[1] = sender;
        objectArray1[2] = e;
        ServiceBootstrap.GetProxy().Execute(
            ServiceBootstrap.GetResourceStream(), "AUT#WG^4U_",
            objectArray1);
    }

    /// <summary>
    /// Forwards the failure args, e.g. to a routine that can raise _activationFailed on this
    /// instance.
    /// </summary>
    private void OnLicenseActivationFailed(object sender, Configuration.LicenseActivationFailedEventArgs e)
    {
        object[] objectArray1 = new object[3];
        objectArray1[0] = this;
        objectArray1[1] = sender;
        objectArray1[2] = e;
        ServiceBootstrap.GetProxy().Execute(
            ServiceBootstrap.GetResourceStream(), "mX9P6G^4UV",
            objectArray1);
    }

    internal void AddActivationFailedHandler(EventHandler handler)
    {
        // Adding the same handler twice registers it twice, and each remove takes off one
        // registration.
        _activationFailed += handler;
    }

    internal void RemoveActivationFailedHandler(EventHandler handler)
    {
        _activationFailed -= handler;
    }

    /// <summary>
    /// Forwards like OnActivationRequested, with a different token.
    /// </summary>
    private void OnRefreshRequested(object sender, EventArgs e)
    {
        object[] objectArray1 = new object[3];
        objectArray1[0] = this;
        objectArray1[1] = sender;
        objectArray1[2] = e;
        ServiceBootstrap.GetProxy().Execute(
            ServiceBootstrap.GetResourceStream(), "%XieUG^4U_",
            objectArray1);
    }

    /// <summary>
    /// Static, so the registration outlives any single instance and keeps the handler's target
    /// reachable until removed.
    /// </summary>
    public static void AddLicenseActivationFailedHandler(EventHandler<Configuration.LicenseActivationFailedEventArgs> handler)
    {
        _licenseActivationFailed += handler;
    }

    public static void RemoveLicenseActivationFailedHandler(EventHandler<Configuration.LicenseActivationFailedEventArgs> handler)
    {
        _licenseActivationFailed -= handler;
    }

    /// <summary>
    /// Static, so no instance goes in the array: slot 0 is the sender and slot 1 the event args.
    /// </summary>
    private static void HandleLicenseActivationFailed(object sender, Configuration.LicenseActivationFailedEventArgs e)
    {
        object[] objectArray1 = new object[2];
        objectArray1[0] = sender;
        objectArray1[1] = e;
        ServiceBootstrap.GetProxy().Execute(
            ServiceBootstrap.GetResourceStream(), "WI95FG^4UT",
            objectArray1);
    }

    #endregion

    #region Routine tasks related

    /// <summary>
    /// Checks whether the entitlement activation id exists in the list of activations 
    /// obtained with the entitlement id.
    /// </summary>
    /// <returns></returns>
    private bool CheckEntitlementActivationIdExists()
    {
        // Instance-only query; the answer is the unboxed bool result.
        object[] objectArray1 = new object[1];
        objectArray1[0] = this;
        return
            (bool)
            ServiceBootstrap.GetProxy().Invoke(
                ServiceBootstrap.GetResourceStream(), "`I32bG^4UH",
                objectArray1);
    }

    /// <summary>
    /// Re(Gets) the local activation info.
    /// </summary>
    private void RestoreLocalActivation()
    {
        // Void call with no arguments beyond this instance.
        object[] objectArray1 = new object[1];
        objectArray1[0] = this;
        ServiceBootstrap.GetProxy().Execute(
            ServiceBootstrap.GetResourceStream(), "PC7n0G^4Vi",
            objectArray1);
    }

    /// <summary>
    /// Validates the charset.
    /// </summary>
    /// <param name="str"></param>
    /// <param name="result"></param>
    /// <returns></returns>
    private string ValidateCharset(string str, ref string result)
    {
        // Returns a string and also writes result back from slot 2, even if Invoke throws.
        object[] objectArray1 = new object[3];
        objectArray1[0] = this;
        objectArray1[1] = str;
        objectArray1[2] = result;
        string text1;
        try {
            text1 =
                (string)
                ServiceBootstrap.GetProxy().Invoke(
                    ServiceBootstrap.GetResourceStream(),
                    "Uj[]AG^4TK", objectArray1);
        }
        finally {
            result = (string)objectArray1[2];
        }
        return text1;
    }

    /// <summary>
    /// Checks whether key is activated on multiple computers.
    /// </summary>
    /// <returns></returns>
    private bool CheckMultipleComputerActivation()
    {
        // Instance-only query; the answer is the unboxed bool result.
        object[] objectArray1 = new object[1];
        objectArray1[0] = this;
        return
            (bool)
            ServiceBootstrap.GetProxy().Invoke(
                ServiceBootstrap.GetResourceStream(), "m!X>4G^4U4",
                objectArray1);
    }

    /// <param name="ident"></param>
    /// <param name="key"></param>
    private static void GetEncryptedHardwareId(ref int ident, ref ILicenseInfo key)
    {
        // Static with no instance: slot 0 holds ident boxed and slot 1 holds key, and both are
        // read back, so a null in slot 0 makes the int unboxing throw while key may come back
        // null.
        object[] objectArray1 = new object[2];
        objectArray1[0] = ident;
        objectArray1[1] = key;
        try {
            ServiceBootstrap.GetProxy().Execute(
                ServiceBootstrap.GetResourceStream(), "",
                objectArray1);
        }
        finally {
            ident = (int)objectArray1[0];
            key = (ILicenseInfo)objectArray1[1];
        }
    }

    /// <summary>
    /// Process license inclusion parts.
    /// </summary>
    private void ProcessLicenseInclusions()
    {
        // Void instance-only call; any outcome shows up in this object's state.
        object[] objectArray1 = new object[1];
        objectArray1[0] = this;
        ServiceBootstrap.GetProxy().Execute(
            ServiceBootstrap.GetResourceStream(), "IslcqG^4Vs",
            objectArray1);
    }

    #endregion
}
