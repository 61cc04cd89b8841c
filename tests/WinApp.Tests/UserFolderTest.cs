using System;
using System.IO;
using Zalnonor.SpatialManager.Common.Utils;

/// <summary>
/// A test behind the licence check with the given edition and with the user folder moved to a
/// temporary one (the user folder lies under XDG_CONFIG_HOME on Mono), removed afterwards.
/// </summary>
public abstract class UserFolderTest : IDisposable
{
    protected readonly string root = Path.Combine(Path.GetTempPath(), "tests-" + Guid.NewGuid().ToString("N"));
    private readonly string savedConfigHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");

    protected UserFolderTest(EditionEnum edition)
    {
        Directory.CreateDirectory(this.root);
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(this.root, "config"));
        LicenseGuard.TestEdition = edition;
    }

    public virtual void Dispose()
    {
        LicenseGuard.TestEdition = null;
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", this.savedConfigHome);
        Directory.Delete(this.root, true);
    }
}
