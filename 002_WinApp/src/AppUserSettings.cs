/*
 * Keeps this application's user preferences in a UserSettingsSerializable object held by the
 * generic UserSettings base, and builds the address used to check for updates. Each accessor reads
 * or writes one field of SerializedUserSettings directly, with no checks or conversion.
 * BuildUpdateUrl combines license state, debug state and the product version into a query string
 * and stores the result in UpdateUrl. Two overrides connect the base class to this application:
 * one returns this assembly, and the other recreates the settings object before base
 * initialization runs.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Zalnonor.SpatialManager.Common;
using System.Drawing.Drawing2D;
using Zalnonor.DotNetMap.UI.Forms;
using Zalnonor.SpatialManager.DataSources;
using Zalnonor.DotNetMap.Data.ApiKey;
using Zalnonor.SpatialManager.WinApp.Workspaces;
using Zalnonor.SpatialManager.WinApp.Base;
using System.Windows.Forms;
using System.Reflection;

/// <summary>
/// Binds the base class to UserSettingsSerializable so that SerializedUserSettings is typed and
/// every accessor below can reach its fields without casts.
/// </summary>
internal sealed class AppUserSettings : Zalnonor.SpatialManager.Common.UserSettings<UserSettingsSerializable>
{
    internal AppUserSettings()
    {
        this.InstallerMsiName = "SpmSetup.msi";
        // Every accessor dereferences SerializedUserSettings without a null check, so the object
        // has to exist from construction onward; InitializeSerializable later swaps in a new
        // instance.
        SerializedUserSettings = new UserSettingsSerializable();
    }

    public List<ApiKeyProviderSerializable> GetApiKeys()
    {
        // Returns the stored list itself rather than a copy, so a caller that adds or removes keys
        // changes the settings directly.
        return this.SerializedUserSettings.ApiKeys;
    }

    public void SetApiKeys(List<ApiKeyProviderSerializable> value)
    {
        // Stores the caller's list reference as it is; a null argument is stored as null and later
        // returned by GetApiKeys.
        this.SerializedUserSettings.ApiKeys = value;
    }

    internal bool GetAutoScrollLayerDataGrid()
    {
        return this.SerializedUserSettings.AutoScrollLayerDataGrid;
    }

    internal void SetAutoScrollLayerDataGrid(bool value)
    {
        this.SerializedUserSettings.AutoScrollLayerDataGrid = value;
    }

    internal DefaultOpenModeEnum GetDatasourcesDefaultOpenMode()
    {
        return this.SerializedUserSettings.DatasourcesDefaultOpenMode;
    }

    internal void SetDatasourcesDefaultOpenMode(DefaultOpenModeEnum value)
    {
        this.SerializedUserSettings.DatasourcesDefaultOpenMode = value;
    }

    internal string GetDefaultDatagridExportPath()
    {
        return this.SerializedUserSettings.DefaultDatagridExportPath;
    }

    internal void SetDefaultDatagridExportPath(string value)
    {
        this.SerializedUserSettings.DefaultDatagridExportPath = value;
    }

    internal string GetDefaultMapPath()
    {
        return this.SerializedUserSettings.DefaultMapPath;
    }

    internal void SetDefaultMapPath(string value)
    {
        this.SerializedUserSettings.DefaultMapPath = value;
    }

    internal string GetDefaultSymbolPath()
    {
        return this.SerializedUserSettings.DefaultSymbolPath;
    }

    internal void SetDefaultSymbolPath(string value)
    {
        this.SerializedUserSettings.DefaultSymbolPath = value;
    }

    internal GridToMapSelectionBehaviourEnum GetGridToMapSelectionBehaviour()
    {
        return this.SerializedUserSettings.GridToMapSelectionBehaviour;
    }

    internal void SetGridToMapSelectionBehaviour(GridToMapSelectionBehaviourEnum value)
    {
        this.SerializedUserSettings.GridToMapSelectionBehaviour = value;
    }

    public int GetImagerySelectHeight()
    {
        return this.SerializedUserSettings.ImagerySelectHeight;
    }

    public void SetImagerySelectHeight(int value)
    {
        this.SerializedUserSettings.ImagerySelectHeight = value;
    }

    public int GetImagerySelectWidth()
    {
        return this.SerializedUserSettings.ImagerySelectWidth;
    }

    public void SetImagerySelectWidth(int value)
    {
        this.SerializedUserSettings.ImagerySelectWidth = value;
    }

    internal MapControlSelectionMethods GetMapAreaSelectionMethod()
    {
        return this.SerializedUserSettings.MapAreaSelectionMethod;
    }

    internal void SetMapAreaSelectionMethod(MapControlSelectionMethods value)
    {
        this.SerializedUserSettings.MapAreaSelectionMethod = value;
    }

    internal int GetMapBackgroundColor()
    {
        return this.SerializedUserSettings.MapBackgroundColor;
    }

    internal void SetMapBackgroundColor(int value)
    {
        this.SerializedUserSettings.MapBackgroundColor = value;
    }

    internal int GetMapFeatureBackgroundColor()
    {
        return this.SerializedUserSettings.MapFeatureBackgroundColor;
    }

    internal void SetMapFeatureBackgroundColor(int value)
    {
        this.SerializedUserSettings.MapFeatureBackgroundColor = value;
    }

    internal int GetMapFeatureLineColor()
    {
        return this.SerializedUserSettings.MapFeatureLineColor;
    }

    internal void SetMapFeatureLineColor(int value)
    {
        this.SerializedUserSettings.MapFeatureLineColor = value;
    }

    internal Guid GetMapFeatureSymbolId()
    {
        return this.SerializedUserSettings.MapFeatureSymbolId;
    }

    internal void SetMapFeatureSymbolId(Guid value)
    {
        this.SerializedUserSettings.MapFeatureSymbolId = value;
    }

    internal SelectionLayerScopeEnum GetMapSelectionLayerScope()
    {
        return this.SerializedUserSettings.MapSelectionLayerScope;
    }

    internal void SetMapSelectionLayerScope(SelectionLayerScopeEnum value)
    {
        this.SerializedUserSettings.MapSelectionLayerScope = value;
    }

    internal SmoothingMode GetMapSmoothingMode()
    {
        return this.SerializedUserSettings.MapSmoothingMode;
    }

    internal void SetMapSmoothingMode(SmoothingMode value)
    {
        this.SerializedUserSettings.MapSmoothingMode = value;
    }

    internal string GetProxyHost()
    {
        return this.SerializedUserSettings.ProxyHost;
    }

    internal void SetProxyHost(string value)
    {
        this.SerializedUserSettings.ProxyHost = value;
    }

    internal int GetProxyPort()
    {
        return this.SerializedUserSettings.ProxyPort;
    }

    internal void SetProxyPort(int value)
    {
        this.SerializedUserSettings.ProxyPort = value;
    }

    internal string GetProxyUser()
    {
        return this.SerializedUserSettings.ProxyUser;
    }

    internal void SetProxyUser(string value)
    {
        this.SerializedUserSettings.ProxyUser = value;
    }

    internal string GetProxyPassword()
    {
        return this.SerializedUserSettings.ProxyPassword;
    }

    internal void SetProxyPassword(string value)
    {
        this.SerializedUserSettings.ProxyPassword = value;
    }

    internal string GetProxyDomain()
    {
        return this.SerializedUserSettings.ProxyDomain;
    }

    internal void SetProxyDomain(string value)
    {
        this.SerializedUserSettings.ProxyDomain = value;
    }

    internal bool GetProxyWindowsAuthentication()
    {
        return this.SerializedUserSettings.ProxyWindowsAuthentication;
    }

    internal void SetProxyWindowsAuthentication(bool value)
    {
        this.SerializedUserSettings.ProxyWindowsAuthentication = value;
    }

    /// <summary>
    /// This class only writes the restore bounds and has no getters for them; any reading happens
    /// outside these accessors.
    /// </summary>
    internal void SetRestoreBoundsLocation(Point value)
    {
        this.SerializedUserSettings.RestoreBoundsLocation = value;
    }

    internal void SetRestoreBoundsSize(Size value)
    {
        this.SerializedUserSettings.RestoreBoundsSize = value;
    }

    internal bool GetRibbonVisible()
    {
        return this.SerializedUserSettings.RibbonVisible;
    }

    internal void SetRibbonVisible(bool value)
    {
        this.SerializedUserSettings.RibbonVisible = value;
    }

    /// <summary>
    /// Location and size are value types, so the caller gets a copy, and changing it has no effect
    /// until SetWindowLocation or SetWindowSize is called.
    /// </summary>
    internal Point GetWindowLocation()
    {
        return this.SerializedUserSettings.WindowLocation;
    }

    internal void SetWindowLocation(Point value)
    {
        this.SerializedUserSettings.WindowLocation = value;
    }

    internal bool GetWindowMaximized()
    {
        return this.SerializedUserSettings.WindowMaximized;
    }

    internal void SetWindowMaximized(bool value)
    {
        this.SerializedUserSettings.WindowMaximized = value;
    }

    internal Size GetWindowSize()
    {
        return this.SerializedUserSettings.WindowSize;
    }

    internal void SetWindowSize(Size value)
    {
        this.SerializedUserSettings.WindowSize = value;
    }

    internal void BuildUpdateUrl()
    {
        // -1 marks the non-installation case, so that suppIndex is always sent, even when no
        // installation index applies.
        int suppIndexVal = -1;
        if (LicenseGuard.ConstsInstallationMode())
        {
            // For example, an installation index of 0 is sent as 1 and an index of 3 as 4, which
            // keeps these values apart from the -1 used outside installation mode.
            suppIndexVal = LicenseGuard.ConstsInstIndex() + 1;// assigned index is shifted by one.
        }

        int debugVal = 0;
        // Converts the debug flag to 0 or 1 for the query string.
        if (LicenseGuard.DebugConstsValue()) { debugVal = 1; }

        string queryStr = string.Format(@"productName={0}&productVersion={1}&suppIndex={2}&debugMode={3}", LicenseGuard.ProductNameConst(), Application.ProductVersion, suppIndexVal, debugVal  );

        // Overwrites UpdateUrl on every call, so it reflects the license and debug state only as
        // of the most recent call; code that reads UpdateUrl depends on this method having run
        // first.
        this.UpdateUrl = "https" + @"://www.zalnonor.com/api/spm_auto_update.aspx?" + queryStr;
    }

    /// <summary>
    /// GetExecutingAssembly resolves to the assembly that contains this method, so the base class
    /// receives the assembly holding AppUserSettings.
    /// </summary>
    protected override Assembly GetExecutingAssembly()
    {
        return System.Reflection.Assembly.GetExecutingAssembly();
    }

    protected override void InitializeSerializable()
    {
        // Replaces the settings object with fresh defaults before the base initialization runs, so
        // whatever the base does there acts on the new instance and no values from the old one
        // remain.
        SerializedUserSettings = new UserSettingsSerializable();
        base.InitializeSerializable();
    }
}
