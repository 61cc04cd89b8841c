/*
 * Holds one connection's settings: read-only flag, option parameters, where it was loaded from,
 * reference type, original source, description and mode. Every value sits behind a plain get/set
 * pair that stores and returns it unchanged, with no validation and no links between fields, so
 * any order of calls works.
 */
using Zalnonor.SpatialManager.Common;

internal sealed class ConnectionSettings
{
    private bool isReadOnly;
    private ParameterSet options;
    private string loadedFrom;
    private ConnectionReferenceTypes referenceType;
    private string originalSource;
    private string description;
    private ConnectionMode mode;

    /// <summary>
    /// Creating an instance is gated on the license check, which throws before any field is set, so
    /// an unlicensed run never gets an object.
    /// </summary>
    internal ConnectionSettings()
    {
        if (!LicenseGuard.IsLicensed())
        {
            throw LicenseGuard.CreateLicenseException();
        }
        // Writes the default mode explicitly; the field would hold the same default without this
        // line.
        this.mode = default(ConnectionMode);
    }

    internal bool GetIsReadOnly()
    {
        return this.isReadOnly;
    }

    internal void SetIsReadOnly(bool value)
    {
        this.isReadOnly = value;
    }

    internal ParameterSet GetOptions()
    {
        return this.options;
    }

    internal void SetOptions(ParameterSet value)
    {
        this.options = value;
    }

    internal string GetLoadedFrom()
    {
        return this.loadedFrom;
    }

    internal void SetLoadedFrom(string value)
    {
        this.loadedFrom = value;
    }

    internal ConnectionReferenceTypes GetReferenceType()
    {
        return this.referenceType;
    }

    internal void SetReferenceType(ConnectionReferenceTypes value)
    {
        this.referenceType = value;
    }

    internal string GetOriginalSource()
    {
        return this.originalSource;
    }

    internal void SetOriginalSource(string value)
    {
        this.originalSource = value;
    }

    internal string GetDescription()
    {
        return this.description;
    }

    internal void SetDescription(string value)
    {
        this.description = value;
    }

    internal ConnectionMode GetMode()
    {
        return this.mode;
    }

    internal void SetMode(ConnectionMode value)
    {
        this.mode = value;
    }
}
