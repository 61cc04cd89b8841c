/*
 * A modal dialog where the user picks a feature layer and a geolocation provider for reverse
 * geocoding, plus an optional list of result types. The constructor fills the layer selector from
 * the given layers and the provider combo from the provider list. OK first checks that the
 * provider can reverse geocode. It then builds warnings for large layers or non-point geometry and
 * asks the user to confirm. The form closes with DialogResult.OK only if the user goes on. Callers
 * then read the choices through GetSelectedProvider, FindLayerByName and GetSelectedTypes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Zalnonor.Common;
using Zalnonor.Common.UI.Dialogs;
using Zalnonor.DotNetMap.Data.ApiKey;
using Zalnonor.DotNetMap.Data.Geolocation;
using Zalnonor.DotNetMap.Map.Layers;
using Zalnonor.DotNetMap.UI.Forms;
using Zalnonor.SpatialManager.Common;
using Zalnonor.SpatialManager.Common.UI.Controls;
using Zalnonor.SpatialManager.Common.UI.Forms.Geocoding.Reverse;
using Zalnonor.SpatialManager.WinApp.Properties;

sealed class GeocodeForm : Form
{
    /// <summary>
    /// Layers handed in by the caller; FindLayerByName searches this collection by name.
    /// </summary>
    readonly ReadOnlyCollection<FeatureLayer> _layers;

    /// <summary>
    /// Starts empty; SetSelectedTypes replaces the reference, so the form and the caller then share
    /// the same list instance.
    /// </summary>
    List<string> _selectedTypes = new List<string>();

    private IContainer components;
    private AppHeader _appHeader;
    private GroupBox _grpGeoService;
    private ComboBox _cmbGeoService;
    private Button _cmdCancel;
    private Button _cmdOK;
    private GroupBox _grpLayer;
    private FieldsGroupsByNameSelector _layerNameSelector;
    private Button _cmdOptions;

    internal GeocodeForm(Layer layer, ReadOnlyCollection<FeatureLayer> layers)
    {
        InitializeComponent();

        _appHeader.AppName = ApplicationNames.SpatialManager;
        _appHeader.SectionImage = AppHeader.SectionImageType.SM_GeocodeAll;

        _layers = layers;
        _layerNameSelector.LoadObjects(
            layer.Name,
            FeatureLayer.LayerNamesAndFields(layers)
            );

        _cmbGeoService.DisplayMember = Zalnonor.DotNetMap.Properties.Resources.strName;
        foreach (GeolocationProviderManager provider in GeolocationProviderManager.Providers)
        {
            _cmbGeoService.Items.Add(provider);
            // The last provider whose name matches becomes preselected; when none matches, nothing
            // is selected and OK and Options do nothing.
            if (provider.ProviderName == Zalnonor.DotNetMap.Properties.GeocodingProviders.strYahooJapan) _cmbGeoService.SelectedIndex = _cmbGeoService.Items.Count - 1;
        }

    }

    public GeolocationProviderManager GetSelectedProvider()
    {
        return _cmbGeoService.SelectedItem as GeolocationProviderManager;
    }
    /// <summary>
    /// Linear search for the first layer whose Name equals the selector text with case-sensitive
    /// ordinal string.Equals; returns null when no name matches.
    /// </summary>
    internal FeatureLayer FindLayerByName()
    {
        FeatureLayer layer = null;
        string selectedLayerName = _layerNameSelector.Text;
        foreach (FeatureLayer candidate in _layers)
        {
            if (!candidate.Name.Equals(selectedLayerName)) continue;
            layer = candidate;
            break;
        }
        return layer;
    }
    public List<string> GetSelectedTypes()
    {
        return _selectedTypes;
    }
    public void SetSelectedTypes(List<string> types)
    {
        _selectedTypes = types;
    }

    private void _cmdOK_Click(object sender, EventArgs e)
    {
        GeolocationProviderManager provider = GetSelectedProvider();
        if (provider != null)
        {
            // The capability is queried again right after this check, so only a provider with
            // reverse geocoding enabled gets past the next test.
            ProviderApiKeysSettings.CheckProviderCapability(provider.ApiKeyProviderName, ApiKeyCapabilityTypeEnum.ReverseGeocoding, this);
            if (ApiKeyManager.IsProviderCapabilityEnabled(provider.ApiKeyProviderName, ApiKeyCapabilityTypeEnum.ReverseGeocoding))
            {
                string message = string.Empty;

                // The threshold is strict: a layer of 51 features adds the too-many message
                // formatted with 51, while 50 adds nothing.
                if (FindLayerByName().FeatureTable.Count > 50)
                {
                    message = string.Format(Resources.strTooMuchItemsToGeocode, FindLayerByName().FeatureTable.Count);
                }

                bool hasNonPointFeatures = false;
                foreach (Zalnonor.DotNetMap.Data.Features.Feature feature in FindLayerByName().FeatureTable)
                {
                    // Features with null geometry are skipped; one line or polygon is enough to
                    // set the flag, and the loop still visits every feature.
                    if (feature.Geometry != null && feature.Geometry.GeometryType != Zalnonor.DotNetMap.Geometries.GeometryTypeEnum.Point) hasNonPointFeatures = true;
                }
                if (hasNonPointFeatures)
                {
                    // Two blank lines separate the accuracy warning from the count warning only
                    // when both apply.
                    if (!string.IsNullOrEmpty(message))
                    {
                        message += Environment.NewLine + Environment.NewLine;
                    }
                    message += Resources.strGeocodingReverseAccuracy;
                }
                // The confirmation is shown only when at least one warning was built; answering No
                // returns early and leaves the dialog open.
                if (!string.IsNullOrEmpty(message))
                {
                    message += Environment.NewLine + Environment.NewLine;
                    message += Resources.strAreYouSureToContinue;

                    if (OcMessageBox.Show(this, message, OcMessageBoxType.Warning, OcMessageBoxButtons.YesNo) == OcDialogResult.No)
                    {
                        return;
                    }
                }
                DialogResult = DialogResult.OK;
                Close();
            }
            else
            {
                // Keeps the form open when the provider lacks the enabled capability.
                DialogResult = DialogResult.None;
            }
        }
    }

    private void _cmdOptions_Click(object sender, EventArgs e)
    {
        GeolocationProviderManager provider = GetSelectedProvider();
        // With no provider chosen there are no options to offer, as OK then does nothing.
        if (provider == null) return;
        // The using block disposes the options dialog once it has closed.
        using (ProviderOptions optionsForm = new ProviderOptions())
        {
            optionsForm.AvailableTypes = provider.ReverseOptions;
            optionsForm.PreselectedTypes = GetSelectedTypes();
            // The type list is replaced only on OK; cancelling the options dialog keeps the
            // earlier selection.
            if(optionsForm.ShowDialog(this) == DialogResult.OK) SetSelectedTypes(optionsForm.SelectedTypes);
        }
    }

    #region Dispose
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            if (components != null)
            {
                components.Dispose();
            }
        }
        base.Dispose(disposing);
    }
    #endregion

    #region InitializeComponent
    /// <summary>
    /// Cancel closes the form through its DialogResult alone, while OK has no DialogResult and
    /// relies on its Click handler to set one.
    /// </summary>
    private void InitializeComponent()
    {
        ComponentResourceManager resources = new ComponentResourceManager(typeof(GeocodeForm));
        _appHeader = new AppHeader();
        _grpGeoService = new GroupBox();
        _cmbGeoService = new ComboBox();
        _cmdCancel = new Button();
        _cmdOK = new Button();
        _grpLayer = new GroupBox();
        _layerNameSelector = new FieldsGroupsByNameSelector();
        _cmdOptions = new Button();
        _grpGeoService.SuspendLayout();
        _grpLayer.SuspendLayout();
        SuspendLayout();
        //
        // _appHeader
        //
        resources.ApplyResources(_appHeader, "_appHeader");
        _appHeader.Name = "_appHeader";
        _appHeader.TabStop = false;
        //
        // _grpGeoService
        //
        resources.ApplyResources(_grpGeoService, "_grpGeoService");
        _grpGeoService.Controls.Add(_cmdOptions);
        _grpGeoService.Controls.Add(_cmbGeoService);
        _grpGeoService.Name = "_grpGeoService";
        _grpGeoService.TabStop = false;
        //
        // _cmbGeoService
        //
        resources.ApplyResources(_cmbGeoService, "_cmbGeoService");
        _cmbGeoService.DropDownStyle = ComboBoxStyle.DropDownList;
        _cmbGeoService.FormattingEnabled = true;
        _cmbGeoService.Name = "_cmbGeoService";
        //
        // _cmdCancel
        //
        resources.ApplyResources(_cmdCancel, "_cmdCancel");
        _cmdCancel.DialogResult = DialogResult.Cancel;
        _cmdCancel.Name = "_cmdCancel";
        _cmdCancel.UseVisualStyleBackColor = true;
        //
        // _cmdOK
        //
        resources.ApplyResources(_cmdOK, "_cmdOK");
        _cmdOK.Name = "_cmdOK";
        _cmdOK.UseVisualStyleBackColor = true;
        _cmdOK.Click += new EventHandler(_cmdOK_Click);
        //
        // _grpLayer
        //
        resources.ApplyResources(_grpLayer, "_grpLayer");
        _grpLayer.Controls.Add(_layerNameSelector);
        _grpLayer.Name = "_grpLayer";
        _grpLayer.TabStop = false;
        //
        // _layerNameSelector
        //
        _layerNameSelector.AllSelected = false;
        resources.ApplyResources(_layerNameSelector, "_layerNameSelector");
        _layerNameSelector.DropDownStyle = ComboBoxStyle.DropDownList;
        _layerNameSelector.HideContentWhenDisabled = true;
        _layerNameSelector.Name = "_layerNameSelector";
        _layerNameSelector.SelectAllEnabled = false;
        //
        // _cmdOptions
        //
        resources.ApplyResources(_cmdOptions, "_cmdOptions");
        _cmdOptions.Name = "_cmdOptions";
        _cmdOptions.UseVisualStyleBackColor = true;
        _cmdOptions.Click += new EventHandler(_cmdOptions_Click);
        //
        // GeocodeForm
        //
        resources.ApplyResources(this, "$this");
        AutoScaleMode = AutoScaleMode.Font;
        Controls.Add(_cmdCancel);
        Controls.Add(_cmdOK);
        Controls.Add(_grpLayer);
        Controls.Add(_grpGeoService);
        Controls.Add(_appHeader);
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "GeocodeForm";
        ShowIcon = false;
        ShowInTaskbar = false;
        SizeGripStyle = SizeGripStyle.Hide;
        _grpGeoService.ResumeLayout(false);
        _grpLayer.ResumeLayout(false);
        ResumeLayout(false);
    }
    #endregion
}
