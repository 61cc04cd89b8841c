using System;
using System.Xml.Serialization;

internal sealed class ProgressEventArgs : EventArgs
{
    private string payload;

    private ConnectionSettings context;

    /// <summary>
    /// Construction throws the exception from LicenseGuard.CreateLicenseException when LicenseGuard.IsLicensed is false.
    /// Context starts as a fresh ConnectionSettings.
    /// </summary>
    internal ProgressEventArgs(string payload)
    {
        if (!LicenseGuard.IsLicensed())
        {
            throw LicenseGuard.CreateLicenseException();
        }
        this.payload = payload;
        this.context = new ConnectionSettings();
    }

    internal string GetPayload()
    {
        return this.payload;
    }

    internal ConnectionSettings GetContext()
    {
        return this.context;
    }

    internal void SetContext(ConnectionSettings value)
    {
        this.context = value;
    }
}
