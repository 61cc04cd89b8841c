using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using Zalnonor.DotNetMap.Data.ApiKey;

/// <summary>
/// The dialog's exchange with the user settings: filled from them before it is shown, and on OK
/// written back to them and saved.
/// </summary>
internal sealed partial class SpatialSettingsForm
{
    /// <summary>
    /// The symbols offered are those of the map panel (its ids and images). A feature background
    /// colour with no alpha stands for no custom colour.
    /// </summary>
    internal void ReadSettings(AppUserSettings settings, ReadOnlyCollection<Guid> symbolIds, Dictionary<Guid, SymbolData> symbols)
    {
        this.SetUiLanguageCode(settings.Language);
        this.SetCheckForUpdates(settings.CheckForUpdates);
        this.SetRibbonVisible(settings.GetRibbonVisible());
        this.SetAutoScrollLayerDataGrid(settings.GetAutoScrollLayerDataGrid());
        this.SetDefaultOpenMode(settings.GetDatasourcesDefaultOpenMode());
        this.SetGridToMapBehaviour(settings.GetGridToMapSelectionBehaviour());
        this.SetMapSelectionMethod(settings.GetMapAreaSelectionMethod());
        this.SetSelectionLayerScope(settings.GetMapSelectionLayerScope());
        this.SetSmoothingMode(settings.GetMapSmoothingMode());
        this.SetMapBackgroundColor(Color.FromArgb(settings.GetMapBackgroundColor()));
        this.SetLineColor(Color.FromArgb(settings.GetMapFeatureLineColor()));
        Color custom = Color.FromArgb(settings.GetMapFeatureBackgroundColor());
        this.SetUseCustomColor(custom.A != 0);
        this.SetFeatureBackgroundColor(custom);
        this.SetSelectedSymbolId(settings.GetMapFeatureSymbolId());
        this.SetAvailableSymbolIds(symbolIds);
        this.SetSymbols(symbols);
    }

    /// <summary>
    /// Only after OK: the values go back to the settings, with the proxy and the API keys that their
    /// buttons set, and are saved. Returns whether they were.
    /// </summary>
    internal bool WriteSettings(AppUserSettings settings)
    {
        if (!this.GetChangesApplied())
        {
            return false;
        }
        settings.Language = this.GetUiLanguageCode();
        settings.CheckForUpdates = this.GetCheckForUpdates();
        settings.SetRibbonVisible(this.GetRibbonVisible());
        settings.SetAutoScrollLayerDataGrid(this.GetAutoScrollLayerDataGrid());
        settings.SetDatasourcesDefaultOpenMode(this.GetDefaultOpenMode());
        settings.SetGridToMapSelectionBehaviour(this.GetGridToMapBehaviour());
        settings.SetMapAreaSelectionMethod(this.GetMapSelectionMethod());
        settings.SetMapSelectionLayerScope(this.GetSelectionLayerScope());
        settings.SetMapSmoothingMode(this.GetSmoothingMode());
        settings.SetMapBackgroundColor(this.GetMapBackgroundColor().ToArgb());
        settings.SetMapFeatureLineColor(this.GetLineColor().ToArgb());
        settings.SetMapFeatureBackgroundColor(this.GetUseCustomColor() ? this.GetFeatureBackgroundColor().ToArgb() : 0);
        settings.SetMapFeatureSymbolId(this.GetSelectedSymbolId());
        settings.SetProxyHost(Zalnonor.Common.WebRequestProxy.ProxyHost);
        settings.SetProxyPort(Zalnonor.Common.WebRequestProxy.ProxyPort);
        settings.SetProxyUser(Zalnonor.Common.WebRequestProxy.ProxyUser);
        settings.SetProxyPassword(Zalnonor.Common.WebRequestProxy.ProxyPassword);
        settings.SetProxyDomain(Zalnonor.Common.WebRequestProxy.ProxyDomain);
        settings.SetProxyWindowsAuthentication(Zalnonor.Common.WebRequestProxy.ProxyWindowsAuthentication);
        settings.SetApiKeys(ApiKeyManager.Providers.Select(p => new ApiKeyProviderSerializable { Name = p.Name, UserApiKey = p.ApiKey }).ToList());
        settings.Save();
        return true;
    }

    /// <summary>The code of the language the dialog shows: once loaded, the stored one or, with none, its pick.</summary>
    internal string GetShownLanguageCode() => (this.comboBoxLanguage.SelectedItem as Zalnonor.SpatialManager.Common.Language)?.LanguageCode;
}
