using System;
using System.IO;
using Zalnonor.DotNetMap.Data.Providers;
using Zalnonor.SpatialManager.Common.Utils;
using Zalnonor.SpatialManager.DataSources;
using Zalnonor.SpatialManager.Tasks;
using Zalnonor.SpatialManager.WinApp.Base;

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

    /// <summary>The settings saved in the user folder, loaded as SplashForm loads them.</summary>
    private protected static AppUserSettings LoadSettings()
    {
        AppUserSettings settings = new AppUserSettings();
        settings.Initialize();
        settings.Load();
        return settings;
    }

    /// <summary>As SplashForm makes it, from the settings saved in the user folder.</summary>
    private protected static AppControl CreateAppControl()
    {
        return new AppControl(LoadSettings(), new UserDataSourceCollection(), new Manager(), new ShortcutCollection(), new TaskCollection());
    }

    public virtual void Dispose()
    {
        LicenseGuard.TestEdition = null;
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", this.savedConfigHome);
        Directory.Delete(this.root, true);
    }
}
