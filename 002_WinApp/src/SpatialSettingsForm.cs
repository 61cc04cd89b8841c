/*
 * A modal preferences dialog that carries settings in and out through paired getter and setter
 * methods backed by private fields. The caller sets the values, the available symbol ids and the
 * symbol dictionary before showing the form. PreferencesForm_Load copies them into the General and
 * Map tab controls, rebuilds the symbol gallery and fills the License tab from LicenseGuard. OK
 * copies every control back into the fields, sets changesApplied and closes. Cancel has no click
 * handler, so the fields keep their incoming values. The update button only raises a flag and
 * closes, and the caller reads the getters afterwards.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

using Zalnonor.DotNetMap.UI.Forms;
using Zalnonor.Common.UI;
using Zalnonor.SpatialManager.DataSources;
using Zalnonor.DotNetMap.Data;
using Zalnonor.SpatialManager.WinApp.Properties;
using Zalnonor.SpatialManager.Common;
using System.Globalization;
using Zalnonor.SpatialManager.Common.UI.Controls;
using Zalnonor.SpatialManager.WinApp.Workspaces;
using System.Drawing.Drawing2D;

internal sealed partial class SpatialSettingsForm : Zalnonor.Common.UI.Forms.OcForm
{
    #region Private Members

    /// <summary>
    /// Set only by updateButton_Click. Closing through OK or Cancel leaves it at the value the
    /// caller set.
    /// </summary>
    private bool updateCheckRequested;
    private bool checkForUpdates;
    private bool ribbonVisible;
    private DefaultOpenModeEnum defaultOpenMode;
    private string uiLanguageCode;
    /// <summary>
    /// Has no setter. It starts false and only applyButton_Click turns it on, so it stays false
    /// after Cancel, the update button or closing the window.
    /// </summary>
    private bool changesApplied;
    private GridToMapSelectionBehaviourEnum gridToMapBehaviour;

    private MapControlSelectionMethods mapSelectionMethod;
    private System.Drawing.Color mapBackgroundColor;
    /// <summary>
    /// UpdateGallery compares each available id with this value to pre-select a symbol.
    /// applyButton_Click keeps it when the symbol button carries no Guid in its Tag.
    /// </summary>
    private System.Guid selectedSymbolId;
    /// <summary>
    /// Overwritten on OK only while the custom option is checked; otherwise the stored colour
    /// survives unchanged. On load the picker shows it only when useCustomColor is true, and black
    /// otherwise.
    /// </summary>
    private System.Drawing.Color featureBackgroundColor;
    private bool useCustomColor;
    private System.Drawing.Color lineColor;
    /// <summary>
    /// Enumeration order is gallery order. It must be set before the form loads, because
    /// UpdateGallery runs foreach over it and a null collection throws NullReferenceException.
    /// </summary>
    private System.Collections.ObjectModel.ReadOnlyCollection<System.Guid> availableSymbolIds;
    private SelectionLayerScopeEnum selectionLayerScope;
    private Dictionary<Guid, SymbolData> symbols;
    private bool autoScrollLayerDataGrid;
    /// <summary>
    /// Round-trips through a two-item combo, so only two values come back. For example, HighQuality
    /// loads as item 1 and returns as AntiAlias, while Default loads as item 0 and returns as None.
    /// </summary>
    private System.Drawing.Drawing2D.SmoothingMode smoothingMode;

    #endregion

    #region Designer Members

    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.Button cancelButton;
    private System.Windows.Forms.Button okButton;
    private DevComponents.DotNetBar.SuperTabControl tabControlMain;
    private DevComponents.DotNetBar.SuperTabControlPanel tabControlPanel1;
    private DevComponents.DotNetBar.ItemPanel itemPanelGeneral;
    private DevComponents.DotNetBar.SuperTabItem tabItemGeneral;
    private DevComponents.DotNetBar.SuperTabControlPanel tabControlPanel2;
    private DevComponents.DotNetBar.ItemPanel itemPanel1;
    private DevComponents.DotNetBar.SuperTabItem tabItemMap;
    private DevComponents.DotNetBar.ItemContainer labelItemWorkspace;
    private DevComponents.DotNetBar.LabelItem labelItemWorkspaceTitle;
    private DevComponents.DotNetBar.ItemContainer itemContainer9;
    private DevComponents.DotNetBar.ItemContainer itemContainer10;
    private DevComponents.DotNetBar.LabelItem labelItem1;
    private DevComponents.DotNetBar.ItemContainer itemContainer11;
    private DevComponents.DotNetBar.ComboBoxItem cbOption;
    private DevComponents.Editors.ComboItem comboItem1;
    private DevComponents.Editors.ComboItem comboItem2;
    private DevComponents.DotNetBar.ItemContainer labelItemMisc;
    private DevComponents.DotNetBar.LabelItem labelItemMiscTitle;
    private DevComponents.DotNetBar.ItemContainer itemContainer17;
    private DevComponents.DotNetBar.ItemContainer itemContainerMouseCoord;
    private DevComponents.DotNetBar.LabelItem labelItem6;
    private DevComponents.DotNetBar.ItemContainer itemContainerScaleBar;
    private DevComponents.DotNetBar.CheckBoxItem checkForUpdatesCheckBox;
    private DevComponents.DotNetBar.ItemContainer itemContainer3;
    private DevComponents.DotNetBar.ItemContainer itemContainer19;
    private DevComponents.DotNetBar.LabelItem labelItem5;
    private DevComponents.DotNetBar.ItemContainer itemContainer18;
    private DevComponents.DotNetBar.CheckBoxItem ribbonVisibleCheckBox;
    private DevComponents.DotNetBar.ItemContainer labelItemMap;
    private DevComponents.DotNetBar.LabelItem labelItem3;
    private DevComponents.DotNetBar.ItemContainer itemContainer7;
    private DevComponents.DotNetBar.ItemContainer itemContainer8;
    private DevComponents.DotNetBar.LabelItem linesInfoLabel;
    private DevComponents.DotNetBar.ItemContainer itemContainer20;
    private DevComponents.DotNetBar.ColorPickerDropDown buttonSelectColor;
    private DevComponents.DotNetBar.ItemContainer itemContainer21;
    private DevComponents.DotNetBar.ItemContainer itemContainer22;
    private DevComponents.DotNetBar.LabelItem labelItem9;
    private DevComponents.DotNetBar.ItemContainer itemContainer23;
    private DevComponents.DotNetBar.ColorPickerDropDown lineColorPicker;
    private DevComponents.DotNetBar.ItemContainer labelItemSelectMap;
    private DevComponents.DotNetBar.LabelItem labelItemSelectMapTitle;
    private DevComponents.DotNetBar.ItemContainer itemContainer36;
    private DevComponents.DotNetBar.ItemContainer itemContainer37;
    private DevComponents.DotNetBar.LabelItem labelItem16;
    private DevComponents.DotNetBar.ItemContainer itemContainer46;
    private DevComponents.DotNetBar.ComboBoxItem selectionMethodComboBox;
    private DevComponents.Editors.ComboItem comboItem13;
    private DevComponents.Editors.ComboItem comboItem5;
    private DevComponents.DotNetBar.ItemContainer itemContainerSelectLinesColor;
    private DevComponents.DotNetBar.ItemContainer itemContainerSelectLinesStyle;
    private DevComponents.DotNetBar.LabelItem labelItem8;
    private DevComponents.DotNetBar.ItemContainer itemContainer26;
    private DevComponents.DotNetBar.ItemContainer itemContainerCustomLineColor;
    private DevComponents.DotNetBar.CheckBoxItem noCustomColorOption;
    private DevComponents.DotNetBar.ItemContainer itemContainerSelectLinesColor2;
    private DevComponents.DotNetBar.ItemContainer itemContainer30;
    private DevComponents.DotNetBar.ItemContainer itemContainer25;
    private DevComponents.DotNetBar.CheckBoxItem customColorOption;
    private DevComponents.DotNetBar.ItemContainer itemContainer5;
    private DevComponents.DotNetBar.ColorPickerDropDown buttonBorderColor;
    private DevComponents.DotNetBar.ItemContainer itemContainerBorderStyle;
    private DevComponents.DotNetBar.ItemContainer itemContainer40;
    private DevComponents.DotNetBar.LabelItem labelItem24;
    private DevComponents.DotNetBar.ItemContainer itemContainerStyle;
    private DevComponents.DotNetBar.ButtonItem symbolButton;
    private DevComponents.DotNetBar.LabelItem labelItem7;
    private DevComponents.DotNetBar.GalleryContainer symbolGallery;
    private DevComponents.DotNetBar.ItemContainer itemContainer33;
    private DevComponents.DotNetBar.ItemContainer itemContainer34;
    private DevComponents.DotNetBar.LabelItem labelItem15;
    private DevComponents.DotNetBar.ItemContainer itemContainer35;
    private DevComponents.DotNetBar.ComboBoxItem qualityModeComboBox;
    private DevComponents.Editors.ComboItem qualityModeAliasSimple;
    private DevComponents.Editors.ComboItem qualityModeAliasSmooth;
    private DevComponents.DotNetBar.ItemContainer itemContainer50;
    private DevComponents.DotNetBar.ItemContainer itemContainer51;
    private DevComponents.DotNetBar.ItemContainer itemContainer39;
    private DevComponents.DotNetBar.ItemContainer itemContainerQualityMode;
    private DevComponents.DotNetBar.ItemContainer itemContainer45;
    private DevComponents.DotNetBar.ItemContainer itemContainerPoints;
    private DevComponents.DotNetBar.LabelItem labelItem27;
    private DevComponents.DotNetBar.LabelItem labelItem18;
    private DevComponents.DotNetBar.ComboBoxItem behaviorComboBox;
    private DevComponents.Editors.ComboItem behaviorNone;
    private DevComponents.Editors.ComboItem behaviorCenter;
    private DevComponents.Editors.ComboItem behaviorZoom;
    private DevComponents.Editors.ComboItem comboItem18;
    private DevComponents.Editors.ComboItem comboItem19;
    private DevComponents.DotNetBar.ComboBoxItem autoScrollComboBox;
    private DevComponents.Editors.ComboItem autoScrollOffItem;
    private DevComponents.Editors.ComboItem autoScrollOnItem;
    private DevComponents.DotNetBar.LabelItem labelItem22;
    private DevComponents.DotNetBar.ItemContainer itemContainerLanguage;
    private DevComponents.DotNetBar.ItemContainer itemContainerLanguageLabel;
    private DevComponents.DotNetBar.LabelItem labelItemLanguage;
    private DevComponents.DotNetBar.ItemContainer itemContainerLanguages;
    private DevComponents.DotNetBar.ComboBoxItem comboBoxLanguage;
    private DevComponents.DotNetBar.ItemContainer labelItemMouseCoord;
    private DevComponents.DotNetBar.LabelItem labelItem2;
    private DevComponents.DotNetBar.ItemContainer itemContainerUpdate;
    private DevComponents.DotNetBar.ItemContainer itemContainer53;
    private DevComponents.DotNetBar.ItemContainer itemContainer54;
    private DevComponents.DotNetBar.LabelItem labelItem28;
    private DevComponents.DotNetBar.ItemContainer itemContainer55;
    private DevComponents.DotNetBar.ComboBoxItem layerComboBox;
    private DevComponents.Editors.ComboItem comboItem11;
    private DevComponents.Editors.ComboItem comboItem12;
    private DevComponents.DotNetBar.SuperTabControlPanel tabControlPanel3;
    private DevComponents.DotNetBar.ItemPanel itemPanel4;
    private DevComponents.Editors.ComboItem comboItem3;
    private DevComponents.Editors.ComboItem comboItem4;
    private DevComponents.Editors.ComboItem comboItem6;
    private DevComponents.Editors.ComboItem comboItem7;
    private DevComponents.Editors.ComboItem comboItem8;
    private DevComponents.Editors.ComboItem comboItem9;
    private DevComponents.Editors.ComboItem comboItem10;
    private DevComponents.Editors.ComboItem comboItem14;
    private DevComponents.Editors.ComboItem comboItem15;
    private DevComponents.Editors.ComboItem comboItem16;
    private DevComponents.Editors.ComboItem comboItem17;
    private DevComponents.DotNetBar.SuperTabItem tabItemLicense;
    private DevComponents.DotNetBar.ItemContainer itemContainer14;
    private DevComponents.DotNetBar.ItemContainer itemContainer15;
    private DevComponents.DotNetBar.LabelItem labelItem4;
    private DevComponents.DotNetBar.ItemContainer itemContainer16;
    private DevComponents.DotNetBar.LabelItem labelItem17;
    private DevComponents.Editors.ComboItem length1;
    private DevComponents.Editors.ComboItem length2;
    private DevComponents.Editors.ComboItem length3;
    private DevComponents.Editors.ComboItem comboItem20;
    private DevComponents.Editors.ComboItem comboItem21;
    private DevComponents.Editors.ComboItem comboItem22;
    private DevComponents.DotNetBar.ItemContainer itemContainer44;
    private DevComponents.DotNetBar.ControlContainerItem itemContainerSpacer3;
    private DevComponents.DotNetBar.ButtonItem buttonItem2;
    private DevComponents.DotNetBar.ItemContainer itemContainer32;
    private DevComponents.DotNetBar.ControlContainerItem itemContainerSpacer5;
    private DevComponents.DotNetBar.ItemContainer itemContainer13;
    private DevComponents.DotNetBar.ButtonItem buttonItem1;
    private DevComponents.DotNetBar.ItemContainer itemContainer47;
    private DevComponents.DotNetBar.LabelItem labelItem25;
    private DevComponents.DotNetBar.ItemContainer itemContainer48;
    private DevComponents.DotNetBar.LabelItem labelItem26;
    private DevComponents.DotNetBar.ItemContainer itemContainerProxy;
    private DevComponents.DotNetBar.ItemContainer itemContainerApiKeys;
    private DevComponents.DotNetBar.ButtonItem proxyButton;
    private DevComponents.DotNetBar.ButtonItem apiKeysButton;
    private DevComponents.DotNetBar.ItemContainer itemContainer2;
    /// <summary>
    /// Its click and demo events are subscribed in PreferencesForm_Load rather than here, and they
    /// forward to LicenseGuard.
    /// </summary>
    private Zalnonor.SpatialManager.Common.UI.Controls.LicenseOptions licenseOptions;
    private DevComponents.DotNetBar.ControlContainerItem itemContainerSpacer;

    #endregion

    #region Construction

    /// <summary>
    /// Builds the controls first, then refuses to construct at all when LicenseGuard reports no
    /// licence, so callers get an exception instead of a form.
    /// </summary>
    internal SpatialSettingsForm()
    {
        InitializeComponent();

        // The check runs after InitializeComponent, so the controls already exist when the
        // exception is thrown.
        if (!LicenseGuard.IsLicensed())
        {
            throw LicenseGuard.CreateLicenseException();
        }

        // All three colour pickers replace their designer images with the NoColor resource.
        // buttonColorPicker_SelectedColorChanged later changes only their Text.
        buttonSelectColor.Image = Resources.NoColor;
        buttonBorderColor.Image = Resources.NoColor;
        lineColorPicker.Image = Resources.NoColor;
    }

    #endregion

    #region Internal Members

    /// <summary>
    /// The setters write only the fields, and Load is the one place those reach the controls. A
    /// setter called after Load changes nothing on screen, and OK then overwrites the field with
    /// the control value.
    /// </summary>
    internal bool GetUpdateCheckRequested()
    {
        return updateCheckRequested;
    }

    internal void SetUpdateCheckRequested(bool value)
    {
        updateCheckRequested = value;
    }

    internal bool GetCheckForUpdates()
    {
        return checkForUpdates;
    }

    internal void SetCheckForUpdates(bool value)
    {
        checkForUpdates = value;
    }

    internal bool GetRibbonVisible()
    {
        return ribbonVisible;
    }

    internal void SetRibbonVisible(bool value)
    {
        ribbonVisible = value;
    }

    internal DefaultOpenModeEnum GetDefaultOpenMode()
    {
        return defaultOpenMode;
    }

    internal void SetDefaultOpenMode(DefaultOpenModeEnum value)
    {
        defaultOpenMode = value;
    }

    /// <summary>
    /// Null is allowed. Load then matches the current UI culture instead, and OK replaces it only
    /// when a language is selected.
    /// </summary>
    internal string GetUiLanguageCode()
    {
        return uiLanguageCode;
    }

    internal void SetUiLanguageCode(string value)
    {
        uiLanguageCode = value;
    }

    /// <summary>
    /// Check this rather than the dialog result. okButton sets no DialogResult, so OK cannot be
    /// told from Cancel through ShowDialog's return value.
    /// </summary>
    internal bool GetChangesApplied()
    {
        return changesApplied;
    }

    internal GridToMapSelectionBehaviourEnum GetGridToMapBehaviour()
    {
        return gridToMapBehaviour;
    }

    internal void SetGridToMapBehaviour(GridToMapSelectionBehaviourEnum value)
    {
        gridToMapBehaviour = value;
    }

    internal MapControlSelectionMethods GetMapSelectionMethod()
    {
        return mapSelectionMethod;
    }

    internal void SetMapSelectionMethod(MapControlSelectionMethods value)
    {
        mapSelectionMethod = value;
    }

    internal System.Drawing.Color GetMapBackgroundColor()
    {
        return mapBackgroundColor;
    }

    internal void SetMapBackgroundColor(System.Drawing.Color value)
    {
        mapBackgroundColor = value;
    }

    internal System.Guid GetSelectedSymbolId()
    {
        return selectedSymbolId;
    }

    internal void SetSelectedSymbolId(System.Guid value)
    {
        selectedSymbolId = value;
    }

    internal System.Drawing.Color GetFeatureBackgroundColor()
    {
        return featureBackgroundColor;
    }

    internal void SetFeatureBackgroundColor(System.Drawing.Color value)
    {
        featureBackgroundColor = value;
    }

    internal bool GetUseCustomColor()
    {
        return useCustomColor;
    }

    internal void SetUseCustomColor(bool value)
    {
        useCustomColor = value;
    }

    internal System.Drawing.Color GetLineColor()
    {
        return lineColor;
    }

    internal void SetLineColor(System.Drawing.Color value)
    {
        lineColor = value;
    }

    internal SelectionLayerScopeEnum GetSelectionLayerScope()
    {
        return selectionLayerScope;
    }

    internal void SetSelectionLayerScope(SelectionLayerScopeEnum value)
    {
        selectionLayerScope = value;
    }

    internal SmoothingMode GetSmoothingMode()
    {
        return smoothingMode;
    }

    internal void SetSmoothingMode(SmoothingMode value)
    {
        smoothingMode = value;
    }

    internal bool GetAutoScrollLayerDataGrid()
    {
        return autoScrollLayerDataGrid;
    }

    internal void SetAutoScrollLayerDataGrid(bool value)
    {
        autoScrollLayerDataGrid = value;
    }

    /// <summary>
    /// Stores the reference as given. Call it before the form loads, since UpdateGallery reads it
    /// only then.
    /// </summary>
    internal void SetAvailableSymbolIds(System.Collections.ObjectModel.ReadOnlyCollection<System.Guid> availableSymbolIds)
    {
        this.availableSymbolIds = availableSymbolIds;
    }

    /// <summary>
    /// Must hold an entry for every id passed to SetAvailableSymbolIds. UpdateGallery indexes it
    /// directly, so a missing id throws KeyNotFoundException.
    /// </summary>
    internal void SetSymbols(Dictionary<Guid, SymbolData> symbols)
    {
        this.symbols = symbols;
    }

    #endregion

    #region Events

    private void updateButton_Click(object sender, EventArgs e)
    {
        // The caller checks GetUpdateCheckRequested after the dialog closes. Changes made in the
        // other tabs are not kept on this path.
        updateCheckRequested = true;
        this.Close();
    }

    /// <summary>
    /// Shared by all three colour pickers. A named colour is shown by its name, so Color.Red gives
    /// "Red". Any other colour is shown as invariant "R,G,B", so FromArgb(12, 34, 56) gives
    /// "12,34,56" and alpha is not shown.
    /// </summary>
    private void buttonColorPicker_SelectedColorChanged(object sender, EventArgs e)
    {
        DevComponents.DotNetBar.ColorPickerDropDown colorPicker = sender as DevComponents.DotNetBar.ColorPickerDropDown;

        if (colorPicker.SelectedColor.IsNamedColor)
        {
            colorPicker.Text = colorPicker.SelectedColor.Name;
        }
        else
        {
            colorPicker.Text = colorPicker.SelectedColor.R.ToString(CultureInfo.InvariantCulture) + "," + colorPicker.SelectedColor.G.ToString(CultureInfo.InvariantCulture) + "," + colorPicker.SelectedColor.B.ToString(CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// Copies the stored settings into the controls, builds the symbol gallery, then fills and
    /// wires the licence control.
    /// </summary>
    private void PreferencesForm_Load(object sender, EventArgs e)
    {
        // Index stays -1 until a language matches. Every language is added to the combo, whether
        // or not it matches.
        int index = -1;
        Zalnonor.SpatialManager.Common.Language[] languages = Zalnonor.SpatialManager.Common.Language.GetUICultures();
        for (int i = 0; i < languages.Length; i++)
        {
            Zalnonor.SpatialManager.Common.Language l = languages[i];
            // With an explicit code the match is exact. With a null code the current culture's
            // two-letter name is used, so a de-DE culture compares "de". There is no break, so if
            // two entries match, the later one wins.
            if ((uiLanguageCode != null && uiLanguageCode == l.LanguageCode) || (uiLanguageCode == null && System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == l.LanguageCode))
            {
                index = i;
            }
            comboBoxLanguage.Items.Add(l);
        }
        // With no match the first language is selected. That language is then what OK stores as
        // the code.
        if (index > -1)
        {
            comboBoxLanguage.SelectedIndex = index;
        }
        else
        {
            comboBoxLanguage.SelectedIndex = 0;
        }

        // Each enum value is used directly as the item index, and applyButton_Click casts the
        // index back the same way. The combo items must therefore stay in the enum's numeric
        // order; each of these combos holds two items, so only the values 0 and 1 have an item.
        this.checkForUpdatesCheckBox.Checked = this.checkForUpdates;
        this.ribbonVisibleCheckBox.Checked = this.ribbonVisible;
        this.selectionMethodComboBox.SelectedIndex = (int)this.mapSelectionMethod;
        this.layerComboBox.SelectedIndex = (int)this.selectionLayerScope;

        // Any value other than None or Center is shown as Zoom. OK likewise maps every other
        // selection back to Zoom.
        if (this.gridToMapBehaviour == GridToMapSelectionBehaviourEnum.None)
        {
            this.behaviorComboBox.SelectedItem = this.behaviorNone;
        } else if (this.gridToMapBehaviour == GridToMapSelectionBehaviourEnum.Center)
        {
            this.behaviorComboBox.SelectedItem = this.behaviorCenter;
        } else
        {
            this.behaviorComboBox.SelectedItem = this.behaviorZoom;
        }

        // autoScrollLayerDataGrid is represented by the auto-scroll combo: true selects its "on"
        // item.
        this.autoScrollComboBox.SelectedItem = (this.autoScrollLayerDataGrid ? this.autoScrollOnItem : this.autoScrollOffItem);

        switch (this.smoothingMode)
        {
            case SmoothingMode.HighQuality:
            case SmoothingMode.AntiAlias:
                this.qualityModeComboBox.SelectedIndex = 1;
                break;
            default:
                this.qualityModeComboBox.SelectedIndex = 0;
                break;
        }

        this.buttonSelectColor.SelectedColor = this.mapBackgroundColor;

        // Both radio items come from the one flag, so exactly one starts checked. The Click
        // handlers keep them in step after that.
        this.customColorOption.Checked = this.useCustomColor;
        this.noCustomColorOption.Checked = !this.useCustomColor;
        this.buttonBorderColor.Enabled = this.useCustomColor;
        // The picker is enabled only for a custom colour; otherwise it shows black as a
        // placeholder that OK never reads.
        this.buttonBorderColor.SelectedColor = (this.useCustomColor ? this.featureBackgroundColor : System.Drawing.Color.Black);

        this.lineColorPicker.SelectedColor = this.lineColor;

        // Same index-equals-enum rule as the combos above. The two items must follow
        // DefaultOpenModeEnum's numbering.
        this.cbOption.SelectedIndex = (int)this.defaultOpenMode;

        // Must run after selectedSymbolId, availableSymbolIds and symbols are set,
        // because it selects the matching gallery item.
        UpdateGallery();

        // License options control setup
        
        licenseOptions.AvailableEditions.Add(LicenseGuard.SpMapManager);
        // These three names are appended to whatever list the designer loaded from resources.
        // licenseOptions_DemoVersionChanged compares EditionName against the same LicenseGuard
        // names.
        licenseOptions.AvailableEditions.Add(LicenseGuard.SpMapGis);
        licenseOptions.AvailableEditions.Add(LicenseGuard.SpMapLocate);

        // Each licence value is copied once, at load time, from LicenseGuard's current state.
        licenseOptions.Edition = LicenseGuard.GetCurrentEdition();
        licenseOptions.EditionName = LicenseGuard.EditionName;
        licenseOptions.Demo = LicenseGuard.DemoMode;
        licenseOptions.Floating = LicenseGuard.FloatingMode;
        // Unlimited demo means Remaining equals LicenseLevel.Unlimited. Any other level leaves the
        // flag false.
        licenseOptions.UnlimitedDemo = LicenseGuard.Remaining == LicenseGuard.LicenseLevel.Unlimited;
        licenseOptions.StatusValid = LicenseGuard.IsLicensed();
        licenseOptions.RemainingUsageDays = LicenseGuard.RemainingUsageDays;
        licenseOptions.Leasing = LicenseGuard.Leasing;
        licenseOptions.SupportEndDate = LicenseGuard.SupportEndDate;
        licenseOptions.SupportEndDateRemainingDays = LicenseGuard.SupportEndDateDays;
        licenseOptions.ActivationKey = LicenseGuard.CurrentActivationKey;
        licenseOptions.ComputerID = LicenseGuard.ComputerID;
        // These handlers are attached in Load, so each one is subscribed once per form instance.
        licenseOptions.ActivateLicenseClicked += new EventHandler(this.licenseOptionsActivate_Click);
        licenseOptions.ActivateSupportLicenseClicked += new EventHandler(this.licenseOptionsActivateSupport_Click);
        licenseOptions.DeactivateLicenseClicked += new EventHandler(this.licenseOptionsDeactivate_Click);
        licenseOptions.RefreshLicenseClicked += new EventHandler(licenseOptionsRefresh_Click);
        licenseOptions.DemoVersionChanged += new EventHandler(licenseOptions_DemoVersionChanged);
    }

    /// <summary>
    /// Maps the control's edition name back to an EditionEnum. Any name other than the Locate or
    /// Gis name, null included, falls through to Manager.
    /// </summary>
    void licenseOptions_DemoVersionChanged(object sender, EventArgs e)
    {
        Zalnonor.SpatialManager.Common.Utils.EditionEnum ed;
        if (licenseOptions.EditionName == LicenseGuard.SpMapLocate)
        {
            ed = Zalnonor.SpatialManager.Common.Utils.EditionEnum.SpMap_Locate;
        }
        else if (licenseOptions.EditionName == LicenseGuard.SpMapGis)
        {
            ed = Zalnonor.SpatialManager.Common.Utils.EditionEnum.SpMap_Gis;
        }
        else
        {
            ed = Zalnonor.SpatialManager.Common.Utils.EditionEnum.SpMap_Manager;
        }

        // "as" yields null when Parent is unset or is not a Form, and null is then what
        // LicenseGuard receives as the owner.
        LicenseGuard.SetNewDemoVersion(this.Parent as Form, ed);
    }

    /// <summary>
    /// The activate, deactivate and refresh handlers pass this form as the owner. Support
    /// activation takes no owner.
    /// </summary>
    void licenseOptionsActivate_Click(object sender, EventArgs eventArgs)
    {
        LicenseGuard.ActivateLicenseDialog(this);
    }

    void licenseOptionsActivateSupport_Click(object sender, EventArgs eventArgs)
    {
        LicenseGuard.OnlineActivateSupport();
    }

    void licenseOptionsDeactivate_Click(object sender, EventArgs eventArgs)
    {
        LicenseGuard.OnlineDeactivateLicense(this);
    }

    void licenseOptionsRefresh_Click(object sender, EventArgs eventArgs)
    {
        LicenseGuard.OnlineRefreshLicense(this);
    }

    /// <summary>
    /// Copies every control back into its field, and only then marks the changes as applied and
    /// closes.
    /// </summary>
    private void applyButton_Click(object sender, EventArgs e)
    {
        // Without a selection the previous code, which may be null, is kept.
        if (comboBoxLanguage.SelectedIndex >= 0)
        {
            this.uiLanguageCode = (comboBoxLanguage.SelectedItem as Zalnonor.SpatialManager.Common.Language).LanguageCode;
        }
        this.mapBackgroundColor = buttonSelectColor.SelectedColor;
        this.useCustomColor = customColorOption.Checked;
        // The feature colour is copied only while the custom option is on, so turning it off
        // leaves the last custom colour stored.
        if (this.useCustomColor)
        {
            this.featureBackgroundColor = buttonBorderColor.SelectedColor;
        }
        // Only UpdateGallery or a gallery click puts a Guid in the Tag, which happens when
        // selectedSymbolId matches an available id or the user picks a symbol; a stored symbol
        // the gallery doesn't offer (the default one) leaves it empty and is kept.
        this.selectedSymbolId = (symbolButton.Tag as Guid?) ?? this.selectedSymbolId;
        // Index 0 gives None and index 1 gives AntiAlias. HighQuality is never written back.
        this.smoothingMode = (this.qualityModeComboBox.SelectedIndex == 0 ? SmoothingMode.None : SmoothingMode.AntiAlias);
        this.mapSelectionMethod = (MapControlSelectionMethods)selectionMethodComboBox.SelectedIndex;
        this.selectionLayerScope = (SelectionLayerScopeEnum)layerComboBox.SelectedIndex;
        // A reference comparison against the designer item: anything other than the "on" item,
        // including no selection, gives false.
        this.autoScrollLayerDataGrid = (autoScrollComboBox.SelectedItem == autoScrollOnItem);
        this.lineColor = lineColorPicker.SelectedColor;
        this.ribbonVisible = ribbonVisibleCheckBox.Checked;

        // Identifies the selection by item reference, not by index. Anything that is neither the
        // None nor the Center item becomes Zoom.
        if (this.behaviorComboBox.SelectedItem == this.behaviorNone)
        {
            this.gridToMapBehaviour = GridToMapSelectionBehaviourEnum.None;
        } else if (this.behaviorComboBox.SelectedItem == this.behaviorCenter)
        {
            this.gridToMapBehaviour = GridToMapSelectionBehaviourEnum.Center;
        } else
        {
            this.gridToMapBehaviour = GridToMapSelectionBehaviourEnum.Zoom;
        }
        this.checkForUpdates = checkForUpdatesCheckBox.Checked;
        this.defaultOpenMode = (DefaultOpenModeEnum)cbOption.SelectedIndex;
        // Set just before Close, so the flag is true only when every field above has been copied.
        changesApplied = true;
        this.Close();
    }

    /// <summary>
    /// Copies both the image and the symbol Guid onto the drop-down button. The Tag is what
    /// applyButton_Click reads back.
    /// </summary>
    private void gallery_SelectedItemChanged(DevComponents.DotNetBar.ButtonItem button)
    {
        this.symbolButton.Image = button.Image;
        this.symbolButton.Tag = button.Tag;
    }

    /// <summary>
    /// Mirrors noCustomColorOption_Click. The two handlers together keep exactly one radio item
    /// checked.
    /// </summary>
    private void customColorOption_Click(object sender, EventArgs e)
    {
        this.noCustomColorOption.Checked = !this.customColorOption.Checked;
        this.buttonBorderColor.Enabled = this.customColorOption.Checked;
    }

    private void noCustomColorOption_Click(object sender, EventArgs e)
    {
        this.customColorOption.Checked = !this.noCustomColorOption.Checked;
        this.buttonBorderColor.Enabled = this.customColorOption.Checked;
    }

    private void proxyButton_Click(object sender, EventArgs e)
    {
        // The using block disposes the proxy dialog after its modal session. Its result is
        // ignored, because that dialog handles its own settings.
        using (Zalnonor.Common.UI.Forms.ProxySettings proxySettings = new Zalnonor.Common.UI.Forms.ProxySettings())
        {
            proxySettings.ShowDialog(this);
        }
    }

    private void apiKeysButton_Click(object sender, EventArgs e)
    {
        // Same pattern as the proxy dialog: shown modally with this form as owner, then disposed.
        using (Zalnonor.DotNetMap.UI.Forms.ProviderApiKeysSettings apiKeys = new Zalnonor.DotNetMap.UI.Forms.ProviderApiKeysSettings())
        {
            apiKeys.ShowDialog(this);
        }
    }

    #endregion

    #region Non-public Members

    /// <summary>
    /// components is disposed only on an explicit Dispose call, then the base form cleans up.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Builds the three tabs and wires OK to applyButton_Click and the update button to
    /// updateButton_Click. Cancel becomes the form's CancelButton with DialogResult Cancel. The
    /// colour pickers share buttonColorPicker_SelectedColorChanged and the radio items get their
    /// Click handlers. The symbol button is wired to galleryItemClick, and Load to
    /// PreferencesForm_Load.
    /// </summary>
    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SpatialSettingsForm));
        this.cancelButton = new System.Windows.Forms.Button();
        this.okButton = new System.Windows.Forms.Button();
        this.tabControlMain = new DevComponents.DotNetBar.SuperTabControl();
        this.tabControlPanel1 = new DevComponents.DotNetBar.SuperTabControlPanel();
        this.itemPanelGeneral = new DevComponents.DotNetBar.ItemPanel();
        this.labelItemWorkspace = new DevComponents.DotNetBar.ItemContainer();
        this.labelItemWorkspaceTitle = new DevComponents.DotNetBar.LabelItem();
        this.itemContainerLanguage = new DevComponents.DotNetBar.ItemContainer();
        this.itemContainerLanguageLabel = new DevComponents.DotNetBar.ItemContainer();
        this.labelItemLanguage = new DevComponents.DotNetBar.LabelItem();
        this.itemContainerLanguages = new DevComponents.DotNetBar.ItemContainer();
        this.comboBoxLanguage = new DevComponents.DotNetBar.ComboBoxItem();
        this.itemContainer9 = new DevComponents.DotNetBar.ItemContainer();
        this.itemContainer10 = new DevComponents.DotNetBar.ItemContainer();
        this.labelItem1 = new DevComponents.DotNetBar.LabelItem();
        this.itemContainer11 = new DevComponents.DotNetBar.ItemContainer();
        this.cbOption = new DevComponents.DotNetBar.ComboBoxItem();
        this.comboItem1 = new DevComponents.Editors.ComboItem();
        this.comboItem2 = new DevComponents.Editors.ComboItem();
        this.itemContainer2 = new DevComponents.DotNetBar.ItemContainer();
        this.itemContainerProxy = new DevComponents.DotNetBar.ItemContainer();
        this.proxyButton = new DevComponents.DotNetBar.ButtonItem();
        this.itemContainerApiKeys = new DevComponents.DotNetBar.ItemContainer();
        this.apiKeysButton = new DevComponents.DotNetBar.ButtonItem();
        this.labelItemMisc = new DevComponents.DotNetBar.ItemContainer();
        this.labelItemMiscTitle = new DevComponents.DotNetBar.LabelItem();
        this.itemContainer17 = new DevComponents.DotNetBar.ItemContainer();
        this.itemContainerScaleBar = new DevComponents.DotNetBar.ItemContainer();
        this.checkForUpdatesCheckBox = new DevComponents.DotNetBar.CheckBoxItem();
        this.itemContainerMouseCoord = new DevComponents.DotNetBar.ItemContainer();
        this.labelItem6 = new DevComponents.DotNetBar.LabelItem();
        this.itemContainer3 = new DevComponents.DotNetBar.ItemContainer();
        this.itemContainer18 = new DevComponents.DotNetBar.ItemContainer();
        this.ribbonVisibleCheckBox = new DevComponents.DotNetBar.CheckBoxItem();
        this.itemContainer19 = new DevComponents.DotNetBar.ItemContainer();
        this.labelItem5 = new DevComponents.DotNetBar.LabelItem();
        this.labelItemMouseCoord = new DevComponents.DotNetBar.ItemContainer();
        this.labelItem2 = new DevComponents.DotNetBar.LabelItem();
        this.itemContainerUpdate = new DevComponents.DotNetBar.ItemContainer();
        this.buttonItem1 = new DevComponents.DotNetBar.ButtonItem();
        this.tabItemGeneral = new DevComponents.DotNetBar.SuperTabItem();
        this.tabControlPanel2 = new DevComponents.DotNetBar.SuperTabControlPanel();
        this.itemPanel1 = new DevComponents.DotNetBar.ItemPanel();
        this.labelItemMap = new DevComponents.DotNetBar.ItemContainer();
        this.labelItem3 = new DevComponents.DotNetBar.LabelItem();
        this.itemContainer33 = new DevComponents.DotNetBar.ItemContainer();
        this.itemContainer34 = new DevComponents.DotNetBar.ItemContainer();
        this.labelItem15 = new DevComponents.DotNetBar.LabelItem();
        this.itemContainer35 = new DevComponents.DotNetBar.ItemContainer();
        this.qualityModeComboBox = new DevComponents.DotNetBar.ComboBoxItem();
        this.qualityModeAliasSimple = new DevComponents.Editors.ComboItem();
        this.qualityModeAliasSmooth = new DevComponents.Editors.ComboItem();
        this.itemContainer7 = new DevComponents.DotNetBar.ItemContainer();
        this.itemContainer8 = new DevComponents.DotNetBar.ItemContainer();
        this.linesInfoLabel = new DevComponents.DotNetBar.LabelItem();
        this.itemContainer20 = new DevComponents.DotNetBar.ItemContainer();
        this.buttonSelectColor = new DevComponents.DotNetBar.ColorPickerDropDown();
        this.itemContainer21 = new DevComponents.DotNetBar.ItemContainer();
        this.itemContainer22 = new DevComponents.DotNetBar.ItemContainer();
        this.labelItem9 = new DevComponents.DotNetBar.LabelItem();
        this.itemContainer23 = new DevComponents.DotNetBar.ItemContainer();
        this.lineColorPicker = new DevComponents.DotNetBar.ColorPickerDropDown();
        this.itemContainerSelectLinesColor = new DevComponents.DotNetBar.ItemContainer();
        this.itemContainerSelectLinesStyle = new DevComponents.DotNetBar.ItemContainer();
        this.labelItem8 = new DevComponents.DotNetBar.LabelItem();
        this.itemContainer26 = new DevComponents.DotNetBar.ItemContainer();
        this.itemContainerCustomLineColor = new DevComponents.DotNetBar.ItemContainer();
        this.noCustomColorOption = new DevComponents.DotNetBar.CheckBoxItem();
        this.itemContainerSelectLinesColor2 = new DevComponents.DotNetBar.ItemContainer();
        this.itemContainer30 = new DevComponents.DotNetBar.ItemContainer();
        this.labelItem22 = new DevComponents.DotNetBar.LabelItem();
        this.itemContainer25 = new DevComponents.DotNetBar.ItemContainer();
        this.customColorOption = new DevComponents.DotNetBar.CheckBoxItem();
        this.itemContainer5 = new DevComponents.DotNetBar.ItemContainer();
        this.buttonBorderColor = new DevComponents.DotNetBar.ColorPickerDropDown();
        this.itemContainerBorderStyle = new DevComponents.DotNetBar.ItemContainer();
        this.itemContainer40 = new DevComponents.DotNetBar.ItemContainer();
        this.labelItem24 = new DevComponents.DotNetBar.LabelItem();
        this.itemContainerStyle = new DevComponents.DotNetBar.ItemContainer();
        this.symbolButton = new DevComponents.DotNetBar.ButtonItem();
        this.labelItem7 = new DevComponents.DotNetBar.LabelItem();
        this.symbolGallery = new DevComponents.DotNetBar.GalleryContainer();
        this.itemContainer47 = new DevComponents.DotNetBar.ItemContainer();
        this.labelItem25 = new DevComponents.DotNetBar.LabelItem();
        this.itemContainer48 = new DevComponents.DotNetBar.ItemContainer();
        this.labelItem26 = new DevComponents.DotNetBar.LabelItem();
        this.labelItemSelectMap = new DevComponents.DotNetBar.ItemContainer();
        this.labelItemSelectMapTitle = new DevComponents.DotNetBar.LabelItem();
        this.itemContainer53 = new DevComponents.DotNetBar.ItemContainer();
        this.itemContainer54 = new DevComponents.DotNetBar.ItemContainer();
        this.labelItem28 = new DevComponents.DotNetBar.LabelItem();
        this.itemContainer55 = new DevComponents.DotNetBar.ItemContainer();
        this.layerComboBox = new DevComponents.DotNetBar.ComboBoxItem();
        this.comboItem11 = new DevComponents.Editors.ComboItem();
        this.comboItem12 = new DevComponents.Editors.ComboItem();
        this.itemContainer36 = new DevComponents.DotNetBar.ItemContainer();
        this.itemContainer37 = new DevComponents.DotNetBar.ItemContainer();
        this.labelItem16 = new DevComponents.DotNetBar.LabelItem();
        this.itemContainer46 = new DevComponents.DotNetBar.ItemContainer();
        this.selectionMethodComboBox = new DevComponents.DotNetBar.ComboBoxItem();
        this.comboItem13 = new DevComponents.Editors.ComboItem();
        this.comboItem5 = new DevComponents.Editors.ComboItem();
        this.itemContainer50 = new DevComponents.DotNetBar.ItemContainer();
        this.itemContainer51 = new DevComponents.DotNetBar.ItemContainer();
        this.labelItem27 = new DevComponents.DotNetBar.LabelItem();
        this.itemContainer39 = new DevComponents.DotNetBar.ItemContainer();
        this.behaviorComboBox = new DevComponents.DotNetBar.ComboBoxItem();
        this.behaviorNone = new DevComponents.Editors.ComboItem();
        this.behaviorCenter = new DevComponents.Editors.ComboItem();
        this.behaviorZoom = new DevComponents.Editors.ComboItem();
        this.itemContainerQualityMode = new DevComponents.DotNetBar.ItemContainer();
        this.itemContainer45 = new DevComponents.DotNetBar.ItemContainer();
        this.labelItem18 = new DevComponents.DotNetBar.LabelItem();
        this.itemContainerPoints = new DevComponents.DotNetBar.ItemContainer();
        this.autoScrollComboBox = new DevComponents.DotNetBar.ComboBoxItem();
        this.autoScrollOffItem = new DevComponents.Editors.ComboItem();
        this.autoScrollOnItem = new DevComponents.Editors.ComboItem();
        this.tabItemMap = new DevComponents.DotNetBar.SuperTabItem();
        this.tabControlPanel3 = new DevComponents.DotNetBar.SuperTabControlPanel();
        this.itemPanel4 = new DevComponents.DotNetBar.ItemPanel();
        this.tabItemLicense = new DevComponents.DotNetBar.SuperTabItem();
        this.itemContainer44 = new DevComponents.DotNetBar.ItemContainer();
        this.itemContainerSpacer3 = new DevComponents.DotNetBar.ControlContainerItem();
        this.comboItem3 = new DevComponents.Editors.ComboItem();
        this.comboItem4 = new DevComponents.Editors.ComboItem();
        this.comboItem6 = new DevComponents.Editors.ComboItem();
        this.comboItem7 = new DevComponents.Editors.ComboItem();
        this.comboItem8 = new DevComponents.Editors.ComboItem();
        this.comboItem9 = new DevComponents.Editors.ComboItem();
        this.comboItem10 = new DevComponents.Editors.ComboItem();
        this.comboItem14 = new DevComponents.Editors.ComboItem();
        this.comboItem15 = new DevComponents.Editors.ComboItem();
        this.comboItem16 = new DevComponents.Editors.ComboItem();
        this.comboItem17 = new DevComponents.Editors.ComboItem();
        this.comboItem18 = new DevComponents.Editors.ComboItem();
        this.comboItem19 = new DevComponents.Editors.ComboItem();
        this.itemContainer14 = new DevComponents.DotNetBar.ItemContainer();
        this.itemContainer15 = new DevComponents.DotNetBar.ItemContainer();
        this.labelItem4 = new DevComponents.DotNetBar.LabelItem();
        this.itemContainer16 = new DevComponents.DotNetBar.ItemContainer();
        this.labelItem17 = new DevComponents.DotNetBar.LabelItem();
        this.length1 = new DevComponents.Editors.ComboItem();
        this.length2 = new DevComponents.Editors.ComboItem();
        this.length3 = new DevComponents.Editors.ComboItem();
        this.comboItem20 = new DevComponents.Editors.ComboItem();
        this.comboItem21 = new DevComponents.Editors.ComboItem();
        this.comboItem22 = new DevComponents.Editors.ComboItem();
        this.buttonItem2 = new DevComponents.DotNetBar.ButtonItem();
        this.itemContainer32 = new DevComponents.DotNetBar.ItemContainer();
        this.itemContainerSpacer5 = new DevComponents.DotNetBar.ControlContainerItem();
        this.itemContainer13 = new DevComponents.DotNetBar.ItemContainer();
        this.itemContainerSpacer = new DevComponents.DotNetBar.ControlContainerItem();
        this.licenseOptions = new Zalnonor.SpatialManager.Common.UI.Controls.LicenseOptions();
        ((System.ComponentModel.ISupportInitialize)(this.tabControlMain)).BeginInit();
        this.tabControlMain.SuspendLayout();
        this.tabControlPanel1.SuspendLayout();
        this.tabControlPanel2.SuspendLayout();
        this.tabControlPanel3.SuspendLayout();
        this.itemPanel4.SuspendLayout();
        this.SuspendLayout();
        // 
        // cancelButton
        // 
        resources.ApplyResources(this.cancelButton, "cancelButton");
        this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        this.cancelButton.Name = "cancelButton";
        this.cancelButton.UseVisualStyleBackColor = true;
        // 
        // okButton
        // 
        resources.ApplyResources(this.okButton, "okButton");
        this.okButton.Name = "okButton";
        this.okButton.UseVisualStyleBackColor = true;
        this.okButton.Click += new System.EventHandler(this.applyButton_Click);
        // 
        // tabControlMain
        // 
        resources.ApplyResources(this.tabControlMain, "tabControlMain");
        this.tabControlMain.ControlBox.Category = resources.GetString("tabControlMain.ControlBox.Category");
        this.tabControlMain.ControlBox.CloseBox.Category = resources.GetString("tabControlMain.ControlBox.CloseBox.Category");
        this.tabControlMain.ControlBox.CloseBox.Description = resources.GetString("tabControlMain.ControlBox.CloseBox.Description");
        this.tabControlMain.ControlBox.CloseBox.Name = "";
        this.tabControlMain.ControlBox.CloseBox.Tag = resources.GetObject("tabControlMain.ControlBox.CloseBox.Tag");
        this.tabControlMain.ControlBox.Description = resources.GetString("tabControlMain.ControlBox.Description");
        this.tabControlMain.ControlBox.MenuBox.Category = resources.GetString("tabControlMain.ControlBox.MenuBox.Category");
        this.tabControlMain.ControlBox.MenuBox.Description = resources.GetString("tabControlMain.ControlBox.MenuBox.Description");
        this.tabControlMain.ControlBox.MenuBox.Name = "";
        this.tabControlMain.ControlBox.MenuBox.Tag = resources.GetObject("tabControlMain.ControlBox.MenuBox.Tag");
        this.tabControlMain.ControlBox.Name = "";
        this.tabControlMain.ControlBox.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
        this.tabControlMain.ControlBox.MenuBox,
        this.tabControlMain.ControlBox.CloseBox});
        this.tabControlMain.ControlBox.Tag = resources.GetObject("tabControlMain.ControlBox.Tag");
        this.tabControlMain.Controls.Add(this.tabControlPanel1);
        this.tabControlMain.Controls.Add(this.tabControlPanel2);
        this.tabControlMain.Controls.Add(this.tabControlPanel3);
        this.tabControlMain.FixedTabSize = new System.Drawing.Size(150, 0);
        this.tabControlMain.Name = "tabControlMain";
        this.tabControlMain.ReorderTabsEnabled = true;
        this.tabControlMain.SelectedTabIndex = 0;
        this.tabControlMain.TabAlignment = DevComponents.DotNetBar.eTabStripAlignment.Left;
        this.tabControlMain.Tabs.AddRange(new DevComponents.DotNetBar.BaseItem[] {
        this.tabItemGeneral,
        this.tabItemMap,
        this.tabItemLicense});
        // 
        // tabControlPanel1
        // 
        this.tabControlPanel1.Controls.Add(this.itemPanelGeneral);
        resources.ApplyResources(this.tabControlPanel1, "tabControlPanel1");
        this.tabControlPanel1.Name = "tabControlPanel1";
        this.tabControlPanel1.TabItem = this.tabItemGeneral;
        // 
        // itemPanelGeneral
        // 
        resources.ApplyResources(this.itemPanelGeneral, "itemPanelGeneral");
        this.itemPanelGeneral.BackgroundStyle.Class = "ItemPanelBackground";
        this.itemPanelGeneral.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
        this.itemPanelGeneral.ContainerControlProcessDialogKey = true;
        this.itemPanelGeneral.Items.AddRange(new DevComponents.DotNetBar.BaseItem[] {
        this.labelItemWorkspace,
        this.itemContainerLanguage,
        this.itemContainer9,
        this.itemContainer2,
        this.labelItemMisc,
        this.itemContainer17,
        this.itemContainer3,
        this.labelItemMouseCoord,
        this.itemContainerUpdate});
        this.itemPanelGeneral.LayoutOrientation = DevComponents.DotNetBar.eOrientation.Vertical;
        this.itemPanelGeneral.LicenseKey = "F962CEC7-CD8F-4911-A9E9-CAB39962FC1F";
        this.itemPanelGeneral.Name = "itemPanelGeneral";
        // 
        // labelItemWorkspace
        // 
        this.labelItemWorkspace.BackgroundStyle.Class = "";
        this.labelItemWorkspace.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
        this.labelItemWorkspace.BackgroundStyle.MarginLeft = 10;
        this.labelItemWorkspace.BackgroundStyle.MarginRight = 10;
        this.labelItemWorkspace.Name = "labelItemWorkspace";
        this.labelItemWorkspace.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
        this.labelItemWorkspaceTitle});
        // 
        // labelItemWorkspaceTitle
        // 
        this.labelItemWorkspaceTitle.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(234)))), ((int)(((byte)(234)))));
        this.labelItemWorkspaceTitle.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.labelItemWorkspaceTitle.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(90)))), ((int)(((byte)(90)))), ((int)(((byte)(90)))));
        this.labelItemWorkspaceTitle.Name = "labelItemWorkspaceTitle";
        this.labelItemWorkspaceTitle.PaddingBottom = 5;
        this.labelItemWorkspaceTitle.PaddingLeft = 5;
        this.labelItemWorkspaceTitle.PaddingRight = 5;
        this.labelItemWorkspaceTitle.PaddingTop = 5;
        this.labelItemWorkspaceTitle.Stretch = true;
        resources.ApplyResources(this.labelItemWorkspaceTitle, "labelItemWorkspaceTitle");
        this.labelItemWorkspaceTitle.Width = 1000;
        // 
        // itemContainerLanguage
        // 
        this.itemContainerLanguage.BackgroundStyle.Class = "";
        this.itemContainerLanguage.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
        this.itemContainerLanguage.BackgroundStyle.MarginLeft = 20;
        this.itemContainerLanguage.BackgroundStyle.MarginRight = 10;
        this.itemContainerLanguage.Name = "itemContainerLanguage";
        this.itemContainerLanguage.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
        this.itemContainerLanguageLabel,
        this.itemContainerLanguages});
        // 
        // itemContainerLanguageLabel
        // 
        this.itemContainerLanguageLabel.BackgroundStyle.Class = "";
        this.itemContainerLanguageLabel.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
        this.itemContainerLanguageLabel.LayoutOrientation = DevComponents.DotNetBar.eOrientation.Vertical;
        this.itemContainerLanguageLabel.MinimumSize = new System.Drawing.Size(170, 0);
        this.itemContainerLanguageLabel.Name = "itemContainerLanguageLabel";
        this.itemContainerLanguageLabel.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
        this.labelItemLanguage});
        this.itemContainerLanguageLabel.VerticalItemAlignment = DevComponents.DotNetBar.eVerticalItemsAlignment.Middle;
        // 
        // labelItemLanguage
        // 
        this.labelItemLanguage.Name = "labelItemLanguage";
        this.labelItemLanguage.PaddingLeft = 4;
        resources.ApplyResources(this.labelItemLanguage, "labelItemLanguage");
        // 
        // itemContainerLanguages
        // 
        this.itemContainerLanguages.BackgroundStyle.Class = "";
        this.itemContainerLanguages.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
        this.itemContainerLanguages.LayoutOrientation = DevComponents.DotNetBar.eOrientation.Vertical;
        this.itemContainerLanguages.Name = "itemContainerLanguages";
        this.itemContainerLanguages.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
        this.comboBoxLanguage});
        // 
        // comboBoxLanguage
        // 
        this.comboBoxLanguage.ComboWidth = 115;
        this.comboBoxLanguage.DropDownHeight = 106;
        this.comboBoxLanguage.Name = "comboBoxLanguage";
        // 
        // itemContainer9
        // 
        this.itemContainer9.BackgroundStyle.Class = "";
        this.itemContainer9.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
        this.itemContainer9.BackgroundStyle.MarginLeft = 20;
        this.itemContainer9.BackgroundStyle.MarginRight = 10;
        this.itemContainer9.Name = "itemContainer9";
        this.itemContainer9.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
        this.itemContainer10,
        this.itemContainer11});
        // 
        // itemContainer10
        // 
        this.itemContainer10.BackgroundStyle.Class = "";
        this.itemContainer10.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
        this.itemContainer10.LayoutOrientation = DevComponents.DotNetBar.eOrientation.Vertical;
        this.itemContainer10.MinimumSize = new System.Drawing.Size(170, 0);
        this.itemContainer10.Name = "itemContainer10";
        this.itemContainer10.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
        this.labelItem1});
        this.itemContainer10.VerticalItemAlignment = DevComponents.DotNetBar.eVerticalItemsAlignment.Middle;
        // 
        // labelItem1
        // 
        this.labelItem1.Name = "labelItem1";
        this.labelItem1.PaddingLeft = 4;
        resources.ApplyResources(this.labelItem1, "labelItem1");
        // 
        // itemContainer11
        // 
        this.itemContainer11.BackgroundStyle.Class = "";
        this.itemContainer11.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
        this.itemContainer11.LayoutOrientation = DevComponents.DotNetBar.eOrientation.Vertical;
        this.itemContainer11.Name = "itemContainer11";
        this.itemContainer11.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
        this.cbOption});
        // 
        // cbOption
        // 
        this.cbOption.ComboWidth = 115;
        this.cbOption.DropDownHeight = 106;
        this.cbOption.Items.AddRange(new object[] {
        this.comboItem1,
        this.comboItem2});
        this.cbOption.Name = "cbOption";
        // 
        // comboItem1
        // 
        resources.ApplyResources(this.comboItem1, "comboItem1");
        // 
        // comboItem2
        // 
        resources.ApplyResources(this.comboItem2, "comboItem2");
        // 
        // itemContainer2
        // 
        this.itemContainer2.BackgroundStyle.Class = "";
        this.itemContainer2.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
        this.itemContainer2.BackgroundStyle.MarginLeft = 20;
        this.itemContainer2.Name = "itemContainer2";
        this.itemContainer2.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
        this.itemContainerProxy,
        this.itemContainerApiKeys});
        // 
        // itemContainerProxy
        // 
        this.itemContainerProxy.BackgroundStyle.Class = "";
        this.itemContainerProxy.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
        this.itemContainerProxy.MinimumSize = new System.Drawing.Size(170, 0);
        this.itemContainerProxy.Name = "itemContainerProxy";
        this.itemContainerProxy.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
        this.proxyButton});
        // 
        // proxyButton
        // 
        this.proxyButton.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
        this.proxyButton.Image = global::Zalnonor.SpatialManager.WinApp.Properties.Resources.proxy16;
        this.proxyButton.Name = "licenseProxy";
        resources.ApplyResources(this.proxyButton, "licenseProxy");
        this.proxyButton.Click += new System.EventHandler(this.proxyButton_Click);
        // 
        // itemContainerApiKeys
        // 
        this.itemContainerApiKeys.BackgroundStyle.Class = "";
        this.itemContainerApiKeys.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
        this.itemContainerApiKeys.Name = "itemContainerApiKeys";
        this.itemContainerApiKeys.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
        this.apiKeysButton});
        // 
        // apiKeysButton
        // 
        this.apiKeysButton.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
        this.apiKeysButton.Image = global::Zalnonor.SpatialManager.WinApp.Properties.Resources.apikey;
        this.apiKeysButton.Name = "licenseApiKeys";
        resources.ApplyResources(this.apiKeysButton, "licenseApiKeys");
        this.apiKeysButton.Click += new System.EventHandler(this.apiKeysButton_Click);
        // 
        // labelItemMisc
        // 
        this.labelItemMisc.BackgroundStyle.Class = "";
        this.labelItemMisc.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
        this.labelItemMisc.BackgroundStyle.MarginLeft = 10;
        this.labelItemMisc.BackgroundStyle.MarginRight = 10;
        this.labelItemMisc.Name = "labelItemMisc";
        this.labelItemMisc.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
        this.labelItemMiscTitle});
        // 
        // labelItemMiscTitle
        // 
        this.labelItemMiscTitle.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(234)))), ((int)(((byte)(234)))));
        this.labelItemMiscTitle.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.labelItemMiscTitle.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(90)))), ((int)(((byte)(90)))), ((int)(((byte)(90)))));
        this.labelItemMiscTitle.Name = "labelItemMiscTitle";
        this.labelItemMiscTitle.PaddingBottom = 5;
        this.labelItemMiscTitle.PaddingLeft = 5;
        this.labelItemMiscTitle.PaddingRight = 5;
        this.labelItemMiscTitle.PaddingTop = 5;
        this.labelItemMiscTitle.Stretch = true;
        resources.ApplyResources(this.labelItemMiscTitle, "labelItemMiscTitle");
        this.labelItemMiscTitle.Width = 1000;
        // 
        // itemContainer17
        // 
        this.itemContainer17.BackgroundStyle.Class = "";
        this.itemContainer17.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
        this.itemContainer17.BackgroundStyle.MarginLeft = 20;
        this.itemContainer17.BackgroundStyle.MarginRight = 10;
        this.itemContainer17.Name = "itemContainer17";
        this.itemContainer17.ResizeItemsToFit = false;
        this.itemContainer17.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
        this.itemContainerScaleBar,
        this.itemContainerMouseCoord});
        // 
        // itemContainerScaleBar
        // 
        this.itemContainerScaleBar.BackgroundStyle.Class = "";
        this.itemContainerScaleBar.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
        this.itemContainerScaleBar.LayoutOrientation = DevComponents.DotNetBar.eOrientation.Vertical;
        this.itemContainerScaleBar.MinimumSize = new System.Drawing.Size(0, 26);
        this.itemContainerScaleBar.Name = "itemContainerScaleBar";
        this.itemContainerScaleBar.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
        this.checkForUpdatesCheckBox});
        this.itemContainerScaleBar.VerticalItemAlignment = DevComponents.DotNetBar.eVerticalItemsAlignment.Middle;
        // 
        // checkForUpdatesCheckBox
        // 
        this.checkForUpdatesCheckBox.Name = "keepOpen";
        // 
        // itemContainerMouseCoord
        // 
        this.itemContainerMouseCoord.BackgroundStyle.Class = "";
        this.itemContainerMouseCoord.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
        this.itemContainerMouseCoord.MinimumSize = new System.Drawing.Size(330, 24);
        this.itemContainerMouseCoord.MultiLine = true;
        this.itemContainerMouseCoord.Name = "itemContainerMouseCoord";
        this.itemContainerMouseCoord.ResizeItemsToFit = false;
        this.itemContainerMouseCoord.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
        this.labelItem6});
        // 
        // labelItem6
        // 
        this.labelItem6.BorderSide = DevComponents.DotNetBar.eBorderSide.None;
        this.labelItem6.Name = "labelItem6";
        this.labelItem6.PaddingBottom = 5;
        this.labelItem6.PaddingTop = 5;
        resources.ApplyResources(this.labelItem6, "labelItem6");
        this.labelItem6.Width = 420;
        this.labelItem6.WordWrap = true;
        // 
        // itemContainer3
        // 
        this.itemContainer3.BackgroundStyle.Class = "";
        this.itemContainer3.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
        this.itemContainer3.BackgroundStyle.MarginLeft = 20;
        this.itemContainer3.BackgroundStyle.MarginRight = 10;
        this.itemContainer3.Name = "itemContainer3";
        this.itemContainer3.ResizeItemsToFit = false;
        this.itemContainer3.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
        this.itemContainer18,
        this.itemContainer19});
        // 
        // itemContainer18
        // 
        this.itemContainer18.BackgroundStyle.Class = "";
        this.itemContainer18.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
        this.itemContainer18.LayoutOrientation = DevComponents.DotNetBar.eOrientation.Vertical;
        this.itemContainer18.MinimumSize = new System.Drawing.Size(0, 26);
        this.itemContainer18.Name = "itemContainer18";
        this.itemContainer18.ResizeItemsToFit = false;
        this.itemContainer18.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
        this.ribbonVisibleCheckBox});
        this.itemContainer18.VerticalItemAlignment = DevComponents.DotNetBar.eVerticalItemsAlignment.Middle;
        // 
        // ribbonVisibleCheckBox
        // 
        this.ribbonVisibleCheckBox.Name = "quickDrop";
        // 
        // itemContainer19
        // 
        this.itemContainer19.BackgroundStyle.Class = "";
        this.itemContainer19.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
        this.itemContainer19.LayoutOrientation = DevComponents.DotNetBar.eOrientation.Vertical;
        this.itemContainer19.MinimumSize = new System.Drawing.Size(330, 24);
        this.itemContainer19.Name = "itemContainer19";
        this.itemContainer19.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
        this.labelItem5});
        // 
        // labelItem5
        // 
        this.labelItem5.Name = "labelItem5";
        this.labelItem5.PaddingBottom = 5;
        this.labelItem5.PaddingTop = 5;
        resources.ApplyResources(this.labelItem5, "labelItem5");
        this.labelItem5.Width = 365;
        this.labelItem5.WordWrap = true;
        // 
        // labelItemMouseCoord
        // 
        this.labelItemMouseCoord.BackgroundStyle.Class = "";
        this.labelItemMouseCoord.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
        this.labelItemMouseCoord.BackgroundStyle.MarginLeft = 10;
        this.labelItemMouseCoord.BackgroundStyle.MarginRight = 10;
        this.labelItemMouseCoord.Name = "labelItemMouseCoord";
        this.labelItemMouseCoord.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
        this.labelItem2});
        // 
        // labelItem2
        // 
        this.labelItem2.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(234)))), ((int)(((byte)(234)))));
        this.labelItem2.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.labelItem2.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(90)))), ((int)(((byte)(90)))), ((int)(((byte)(90)))));
        this.labelItem2.Name = "labelItem2";
        this.labelItem2.PaddingBottom = 5;
        this.labelItem2.PaddingLeft = 5;
        this.labelItem2.PaddingRight = 5;
        this.labelItem2.PaddingTop = 5;
        this.labelItem2.Stretch = true;
        resources.ApplyResources(this.labelItem2, "labelItem2");
        this.labelItem2.Width = 1000;
        // 
        // itemContainerUpdate
        // 
        this.itemContainerUpdate.BackgroundStyle.Class = "";
        this.itemContainerUpdate.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
        this.itemContainerUpdate.BackgroundStyle.MarginLeft = 20;
        this.itemContainerUpdate.BackgroundStyle.MarginRight = 10;
        this.itemContainerUpdate.Name = "itemContainerUpdate";
        this.itemContainerUpdate.ResizeItemsToFit = false;
        this.itemContainerUpdate.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
        this.buttonItem1});
        // 
        // buttonItem1
        // 
        this.buttonItem1.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
        this.buttonItem1.Image = global::Zalnonor.SpatialManager.WinApp.Properties.Resources.update;
        this.buttonItem1.Name = "buttonItem1";
        resources.ApplyResources(this.buttonItem1, "buttonItem1");
        this.buttonItem1.Click += new System.EventHandler(this.updateButton_Click);
        // 
        // tabItemGeneral
        // 
        this.tabItemGeneral.AttachedControl = this.tabControlPanel1;
        this.tabItemGeneral.GlobalItem = false;
        this.tabItemGeneral.Image = global::Zalnonor.SpatialManager.WinApp.Properties.Resources.generalPreferences;
        this.tabItemGeneral.Name = "tabItemGeneral";
        resources.ApplyResources(this.tabItemGeneral, "tabItemGeneral");
        // 
        // tabControlPanel2
        // 
        this.tabControlPanel2.Controls.Add(this.itemPanel1);
        resources.ApplyResources(this.tabControlPanel2, "tabControlPanel2");
        this.tabControlPanel2.Name = "tabControlPanel2";
        this.tabControlPanel2.TabItem = this.tabItemMap;
        // 
        // itemPanel1
        // 
        resources.ApplyResources(this.itemPanel1, "itemPanel1");
        this.itemPanel1.BackgroundStyle.Class = "ItemPanelBackground";
        this.itemPanel1.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
        this.itemPanel1.ContainerControlProcessDialogKey = true;
        this.itemPanel1.Items.AddRange(new DevComponents.DotNetBar.BaseItem[] {
        this.labelItemMap,
        this.itemContainer33,
        this.itemContainer7,
        this.itemContainer21,
        this.itemContainerSelectLinesColor,
        this.itemContainerSelectLinesColor2,
        this.itemContainerBorderStyle,
        this.itemContainer47,
        this.labelItemSelectMap,
        this.itemContainer53,
        this.itemContainer36,
        this.itemContainer50,
        this.itemContainerQualityMode});
        this.itemPanel1.LayoutOrientation = DevComponents.DotNetBar.eOrientation.Vertical;
        this.itemPanel1.LicenseKey = "F962CEC7-CD8F-4911-A9E9-CAB39962FC1F";
        this.itemPanel1.Name = "itemPanel1";
        // 
        // labelItemMap
        // 
        this.labelItemMap.BackgroundStyle.Class = "";
        this.labelItemMap.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
        this.labelItemMap.BackgroundStyle.MarginLeft = 10;
        this.labelItemMap.BackgroundStyle.MarginRight = 10;
        this.labelItemMap.Name = "labelItemMap";
        this.labelItemMap.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
        this.labelItem3});
        // 
        // labelItem3
        // 
        this.labelItem3.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(234)))), ((int)(((byte)(234)))));
        this.labelItem3.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.labelItem3.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(90)))), ((int)(((byte)(90)))), ((int)(((byte)(90)))));
        this.labelItem3.Name = "labelItem3";
        this.labelItem3.PaddingBottom = 5;
        this.labelItem3.PaddingLeft = 5;
        this.labelItem3.PaddingRight = 5;
        this.labelItem3.PaddingTop = 5;
        this.labelItem3.Stretch = true;
        resources.ApplyResources(this.labelItem3, "labelItem3");
        this.labelItem3.Width = 1000;
        // 
        // itemContainer33
        // 
        this.itemContainer33.BackgroundStyle.Class = "";
        this.itemContainer33.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
        this.itemContainer33.BackgroundStyle.MarginLeft = 20;
        this.itemContainer33.BackgroundStyle.MarginRight = 10;
        this.itemContainer33.Name = "itemContainer33";
        this.itemContainer33.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
        this.itemContainer34,
        this.itemContainer35});
        // 
        // itemContainer34
        // 
        this.itemContainer34.BackgroundStyle.Class = "";
        this.itemContainer34.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
        this.itemContainer34.LayoutOrientation = DevComponents.DotNetBar.eOrientation.Vertical;
        this.itemContainer34.MinimumSize = new System.Drawing.Size(185, 0);
        this.itemContainer34.Name = "itemContainer34";
        this.itemContainer34.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
        this.labelItem15});
        this.itemContainer34.VerticalItemAlignment = DevComponents.DotNetBar.eVerticalItemsAlignment.Middle;
        // 
        // labelItem15
        // 
        this.labelItem15.Name = "labelItem15";
        resources.ApplyResources(this.labelItem15, "labelItem15");
        // 
        // itemContainer35
        // 
        this.itemContainer35.BackgroundStyle.Class = "";
        this.itemContainer35.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
        this.itemContainer35.LayoutOrientation = DevComponents.DotNetBar.eOrientation.Vertical;
        this.itemContainer35.Name = "itemContainer35";
        this.itemContainer35.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
        this.qualityModeComboBox});
        // 
        // qualityModeComboBox
        // 
        this.qualityModeComboBox.ComboWidth = 115;
        this.qualityModeComboBox.DropDownHeight = 106;
        this.qualityModeComboBox.Items.AddRange(new object[] {
        this.qualityModeAliasSimple,
        this.qualityModeAliasSmooth});
        this.qualityModeComboBox.Name = "qualityModeComboBox";
        // 
        // qualityModeAliasSimple
        // 
        resources.ApplyResources(this.qualityModeAliasSimple, "qualityModeAliasSimple");
        // 
        // qualityModeAliasSmooth
        // 
        resources.ApplyResources(this.qualityModeAliasSmooth, "qualityModeAliasSmooth");
        // 
        // itemContainer7
        // 
        this.itemContainer7.BackgroundStyle.Class = "";
        this.itemContainer7.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
        this.itemContainer7.BackgroundStyle.MarginLeft = 20;
        this.itemContainer7.BackgroundStyle.MarginRight = 10;
        this.itemContainer7.Name = "itemContainer7";
        this.itemContainer7.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
        this.itemContainer8,
        this.itemContainer20});
        // 
        // itemContainer8
        // 
        this.itemContainer8.BackgroundStyle.Class = "";
        this.itemContainer8.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
        this.itemContainer8.LayoutOrientation = DevComponents.DotNetBar.eOrientation.Vertical;
        this.itemContainer8.MinimumSize = new System.Drawing.Size(185, 0);
        this.itemContainer8.Name = "itemContainer8";
        this.itemContainer8.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
        this.linesInfoLabel});
        this.itemContainer8.VerticalItemAlignment = DevComponents.DotNetBar.eVerticalItemsAlignment.Middle;
        // 
        // linesInfoLabel
        // 
        this.linesInfoLabel.Name = "linesInfoLabel";
        resources.ApplyResources(this.linesInfoLabel, "linesInfoLabel");
        // 
        // itemContainer20
        // 
        this.itemContainer20.BackgroundStyle.Class = "";
        this.itemContainer20.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
        this.itemContainer20.LayoutOrientation = DevComponents.DotNetBar.eOrientation.Vertical;
        this.itemContainer20.Name = "itemContainer20";
        this.itemContainer20.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
        this.buttonSelectColor});
        // 
        // buttonSelectColor
        // 
        this.buttonSelectColor.AutoExpandOnClick = true;
        this.buttonSelectColor.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
        this.buttonSelectColor.FixedSize = new System.Drawing.Size(115, 22);
        this.buttonSelectColor.Image = ((System.Drawing.Image)(resources.GetObject("buttonSelectColor.Image")));
        this.buttonSelectColor.Name = "buttonSelectColor";
        this.buttonSelectColor.SelectedColorImageRectangle = new System.Drawing.Rectangle(1, 1, 14, 14);
        resources.ApplyResources(this.buttonSelectColor, "buttonSelectColor");
        this.buttonSelectColor.SelectedColorChanged += new System.EventHandler(this.buttonColorPicker_SelectedColorChanged);
        // 
        // itemContainer21
        // 
        this.itemContainer21.BackgroundStyle.Class = "";
        this.itemContainer21.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
        this.itemContainer21.BackgroundStyle.MarginLeft = 20;
        this.itemContainer21.BackgroundStyle.MarginRight = 10;
        this.itemContainer21.Name = "itemContainer21";
        this.itemContainer21.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
        this.itemContainer22,
        this.itemContainer23});
        // 
        // itemContainer22
        // 
        this.itemContainer22.BackgroundStyle.Class = "";
        this.itemContainer22.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
        this.itemContainer22.LayoutOrientation = DevComponents.DotNetBar.eOrientation.Vertical;
        this.itemContainer22.MinimumSize = new System.Drawing.Size(185, 0);
        this.itemContainer22.Name = "itemContainer22";
        this.itemContainer22.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
        this.labelItem9});
        this.itemContainer22.VerticalItemAlignment = DevComponents.DotNetBar.eVerticalItemsAlignment.Middle;
        // 
        // labelItem9
        // 
        this.labelItem9.Name = "labelItem9";
        resources.ApplyResources(this.labelItem9, "labelItem9");
        // 
        // itemContainer23
        // 
        this.itemContainer23.BackgroundStyle.Class = "";
        this.itemContainer23.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
        this.itemContainer23.LayoutOrientation = DevComponents.DotNetBar.eOrientation.Vertical;
        this.itemContainer23.Name = "itemContainer23";
        this.itemContainer23.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
        this.lineColorPicker});
        // 
        // lineColorPicker
        // 
        this.lineColorPicker.AutoExpandOnClick = true;
        this.lineColorPicker.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
        this.lineColorPicker.FixedSize = new System.Drawing.Size(115, 22);
        this.lineColorPicker.Image = ((System.Drawing.Image)(resources.GetObject("buttonInfoRectangleColor.Image")));
        this.lineColorPicker.Name = "buttonInfoRectangleColor";
        this.lineColorPicker.SelectedColorImageRectangle = new System.Drawing.Rectangle(1, 1, 14, 14);
        resources.ApplyResources(this.lineColorPicker, "buttonInfoRectangleColor");
        this.lineColorPicker.SelectedColorChanged += new System.EventHandler(this.buttonColorPicker_SelectedColorChanged);
        // 
        // itemContainerSelectLinesColor
        // 
        this.itemContainerSelectLinesColor.BackgroundStyle.Class = "";
        this.itemContainerSelectLinesColor.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
        this.itemContainerSelectLinesColor.BackgroundStyle.MarginLeft = 20;
        this.itemContainerSelectLinesColor.BackgroundStyle.MarginRight = 10;
        this.itemContainerSelectLinesColor.Name = "itemContainerSelectLinesColor";
        this.itemContainerSelectLinesColor.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
        this.itemContainerSelectLinesStyle,
        this.itemContainer26});
        // 
        // itemContainerSelectLinesStyle
        // 
        this.itemContainerSelectLinesStyle.BackgroundStyle.Class = "";
        this.itemContainerSelectLinesStyle.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
        this.itemContainerSelectLinesStyle.LayoutOrientation = DevComponents.DotNetBar.eOrientation.Vertical;
        this.itemContainerSelectLinesStyle.MinimumSize = new System.Drawing.Size(185, 0);
        this.itemContainerSelectLinesStyle.Name = "itemContainerSelectLinesStyle";
        this.itemContainerSelectLinesStyle.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
        this.labelItem8});
        this.itemContainerSelectLinesStyle.VerticalItemAlignment = DevComponents.DotNetBar.eVerticalItemsAlignment.Middle;
        // 
        // labelItem8
        // 
        this.labelItem8.Name = "labelItem8";
        resources.ApplyResources(this.labelItem8, "labelItem8");
        // 
        // itemContainer26
        // 
        this.itemContainer26.BackgroundStyle.Class = "";
        this.itemContainer26.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
        this.itemContainer26.MinimumSize = new System.Drawing.Size(115, 22);
        this.itemContainer26.Name = "itemContainer26";
        this.itemContainer26.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
        this.itemContainerCustomLineColor});
        // 
        // itemContainerCustomLineColor
        // 
        this.itemContainerCustomLineColor.BackgroundStyle.Class = "";
        this.itemContainerCustomLineColor.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
        this.itemContainerCustomLineColor.MinimumSize = new System.Drawing.Size(115, 22);
        this.itemContainerCustomLineColor.Name = "itemContainerCustomLineColor";
        this.itemContainerCustomLineColor.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
        this.noCustomColorOption});
        // 
        // noCustomColorOption
        // 
        this.noCustomColorOption.CheckBoxStyle = DevComponents.DotNetBar.eCheckBoxStyle.RadioButton;
        this.noCustomColorOption.Name = "noRegularColor";
        resources.ApplyResources(this.noCustomColorOption, "noRegularColor");
        this.noCustomColorOption.Click += new System.EventHandler(this.noCustomColorOption_Click);
        // 
        // itemContainerSelectLinesColor2
        // 
        this.itemContainerSelectLinesColor2.BackgroundStyle.Class = "";
        this.itemContainerSelectLinesColor2.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
        this.itemContainerSelectLinesColor2.BackgroundStyle.MarginLeft = 20;
        this.itemContainerSelectLinesColor2.BackgroundStyle.MarginRight = 10;
        this.itemContainerSelectLinesColor2.Name = "itemContainerSelectLinesColor2";
        this.itemContainerSelectLinesColor2.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
        this.itemContainer30,
        this.itemContainer25,
        this.itemContainer5});
        // 
        // itemContainer30
        // 
        this.itemContainer30.BackgroundStyle.Class = "";
        this.itemContainer30.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
        this.itemContainer30.LayoutOrientation = DevComponents.DotNetBar.eOrientation.Vertical;
        this.itemContainer30.MinimumSize = new System.Drawing.Size(185, 0);
        this.itemContainer30.Name = "itemContainer30";
        this.itemContainer30.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
        this.labelItem22});
        this.itemContainer30.VerticalItemAlignment = DevComponents.DotNetBar.eVerticalItemsAlignment.Middle;
        // 
        // labelItem22
        // 
        this.labelItem22.Name = "labelItem22";
        // 
        // itemContainer25
        // 
        this.itemContainer25.BackgroundStyle.Class = "";
        this.itemContainer25.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
        this.itemContainer25.MinimumSize = new System.Drawing.Size(115, 22);
        this.itemContainer25.Name = "itemContainer25";
        this.itemContainer25.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
        this.customColorOption});
        // 
        // customColorOption
        // 
        this.customColorOption.CheckBoxStyle = DevComponents.DotNetBar.eCheckBoxStyle.RadioButton;
        this.customColorOption.Name = "checkBoxInheritColor";
        resources.ApplyResources(this.customColorOption, "checkBoxInheritColor");
        this.customColorOption.Click += new System.EventHandler(this.customColorOption_Click);
        // 
        // itemContainer5
        // 
        this.itemContainer5.BackgroundStyle.Class = "";
        this.itemContainer5.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
        this.itemContainer5.Name = "itemContainer5";
        this.itemContainer5.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
        this.buttonBorderColor});
        // 
        // buttonBorderColor
        // 
        this.buttonBorderColor.AutoExpandOnClick = true;
        this.buttonBorderColor.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
        this.buttonBorderColor.Enabled = false;
        this.buttonBorderColor.FixedSize = new System.Drawing.Size(115, 22);
        this.buttonBorderColor.Image = ((System.Drawing.Image)(resources.GetObject("buttonBorderColor.Image")));
        this.buttonBorderColor.Name = "buttonBorderColor";
        this.buttonBorderColor.SelectedColorImageRectangle = new System.Drawing.Rectangle(1, 1, 14, 14);
        resources.ApplyResources(this.buttonBorderColor, "buttonBorderColor");
        this.buttonBorderColor.SelectedColorChanged += new System.EventHandler(this.buttonColorPicker_SelectedColorChanged);
        // 
        // itemContainerBorderStyle
        // 
        this.itemContainerBorderStyle.BackgroundStyle.Class = "";
        this.itemContainerBorderStyle.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
        this.itemContainerBorderStyle.BackgroundStyle.MarginLeft = 20;
        this.itemContainerBorderStyle.BackgroundStyle.MarginRight = 10;
        this.itemContainerBorderStyle.Name = "itemContainerBorderStyle";
        this.itemContainerBorderStyle.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
        this.itemContainer40,
        this.itemContainerStyle});
        // 
        // itemContainer40
        // 
        this.itemContainer40.BackgroundStyle.Class = "";
        this.itemContainer40.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
        this.itemContainer40.LayoutOrientation = DevComponents.DotNetBar.eOrientation.Vertical;
        this.itemContainer40.MinimumSize = new System.Drawing.Size(185, 0);
        this.itemContainer40.Name = "itemContainer40";
        this.itemContainer40.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
        this.labelItem24});
        this.itemContainer40.VerticalItemAlignment = DevComponents.DotNetBar.eVerticalItemsAlignment.Middle;
        // 
        // labelItem24
        // 
        this.labelItem24.Name = "labelItem24";
        resources.ApplyResources(this.labelItem24, "labelItem24");
        // 
        // itemContainerStyle
        // 
        this.itemContainerStyle.BackgroundStyle.Class = "";
        this.itemContainerStyle.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
        this.itemContainerStyle.LayoutOrientation = DevComponents.DotNetBar.eOrientation.Vertical;
        this.itemContainerStyle.Name = "itemContainerStyle";
        this.itemContainerStyle.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
        this.symbolButton});
        // 
        // symbolButton
        // 
        this.symbolButton.AutoExpandOnClick = true;
        this.symbolButton.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
        this.symbolButton.FixedSize = new System.Drawing.Size(115, 22);
        this.symbolButton.Image = global::Zalnonor.SpatialManager.WinApp.Properties.Resources.Cruz;
        this.symbolButton.Name = "gallery_SelectedBorderStyle";
        this.symbolButton.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
        this.labelItem7,
        this.symbolGallery});
        resources.ApplyResources(this.symbolButton, "gallery_SelectedBorderStyle");
        this.symbolButton.Click += new System.EventHandler(this.galleryItemClick);
        // 
        // labelItem7
        // 
        this.labelItem7.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(221)))), ((int)(((byte)(231)))), ((int)(((byte)(238)))));
        this.labelItem7.BorderSide = DevComponents.DotNetBar.eBorderSide.Bottom;
        this.labelItem7.BorderType = DevComponents.DotNetBar.eBorderType.SingleLine;
        this.labelItem7.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(21)))), ((int)(((byte)(110)))));
        this.labelItem7.Name = "labelItem7";
        this.labelItem7.PaddingBottom = 1;
        this.labelItem7.PaddingLeft = 10;
        this.labelItem7.PaddingTop = 1;
        this.labelItem7.SingleLineColor = System.Drawing.Color.FromArgb(((int)(((byte)(197)))), ((int)(((byte)(197)))), ((int)(((byte)(197)))));
        resources.ApplyResources(this.labelItem7, "labelItem7");
        // 
        // symbolGallery
        // 
        this.symbolGallery.BackgroundStyle.Class = "";
        this.symbolGallery.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
        this.symbolGallery.EnableGalleryPopup = false;
        this.symbolGallery.MinimumSize = new System.Drawing.Size(150, 72);
        this.symbolGallery.Name = "gallery_BorderStyles";
        // 
        // itemContainer47
        // 
        this.itemContainer47.BackgroundStyle.Class = "";
        this.itemContainer47.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
        this.itemContainer47.BackgroundStyle.MarginLeft = 10;
        this.itemContainer47.BackgroundStyle.MarginRight = 10;
        this.itemContainer47.Name = "itemContainer47";
        this.itemContainer47.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
        this.labelItem25,
        this.itemContainer48,
        this.labelItem26});
        // 
        // labelItem25
        // 
        this.labelItem25.Name = "labelItem25";
        // 
        // itemContainer48
        // 
        this.itemContainer48.BackgroundStyle.Class = "";
        this.itemContainer48.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
        this.itemContainer48.Name = "itemContainer48";
        // 
        // labelItem26
        // 
        this.labelItem26.Name = "labelItem26";
        // 
        // labelItemSelectMap
        // 
        this.labelItemSelectMap.BackgroundStyle.Class = "";
        this.labelItemSelectMap.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
        this.labelItemSelectMap.BackgroundStyle.MarginLeft = 10;
        this.labelItemSelectMap.BackgroundStyle.MarginRight = 10;
        this.labelItemSelectMap.Name = "labelItemSelectMap";
        this.labelItemSelectMap.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
        this.labelItemSelectMapTitle});
        // 
        // labelItemSelectMapTitle
        // 
        this.labelItemSelectMapTitle.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(234)))), ((int)(((byte)(234)))));
        this.labelItemSelectMapTitle.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
        this.labelItemSelectMapTitle.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(90)))), ((int)(((byte)(90)))), ((int)(((byte)(90)))));
        this.labelItemSelectMapTitle.Name = "labelItemSelectMapTitle";
        this.labelItemSelectMapTitle.PaddingBottom = 5;
        this.labelItemSelectMapTitle.PaddingLeft = 5;
        this.labelItemSelectMapTitle.PaddingRight = 5;
        this.labelItemSelectMapTitle.PaddingTop = 5;
        this.labelItemSelectMapTitle.Stretch = true;
        resources.ApplyResources(this.labelItemSelectMapTitle, "labelItemSelectMapTitle");
        this.labelItemSelectMapTitle.Width = 1000;
        // 
        // itemContainer53
        // 
        this.itemContainer53.BackgroundStyle.Class = "";
        this.itemContainer53.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
        this.itemContainer53.BackgroundStyle.MarginLeft = 20;
        this.itemContainer53.BackgroundStyle.MarginRight = 10;
        this.itemContainer53.Name = "itemContainer53";
        this.itemContainer53.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
        this.itemContainer54,
        this.itemContainer55});
        // 
        // itemContainer54
        // 
        this.itemContainer54.BackgroundStyle.Class = "";
        this.itemContainer54.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
        this.itemContainer54.LayoutOrientation = DevComponents.DotNetBar.eOrientation.Vertical;
        this.itemContainer54.MinimumSize = new System.Drawing.Size(185, 0);
        this.itemContainer54.Name = "itemContainer54";
        this.itemContainer54.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
        this.labelItem28});
        this.itemContainer54.VerticalItemAlignment = DevComponents.DotNetBar.eVerticalItemsAlignment.Middle;
        // 
        // labelItem28
        // 
        this.labelItem28.Name = "labelItem28";
        resources.ApplyResources(this.labelItem28, "labelItem28");
        // 
        // itemContainer55
        // 
        this.itemContainer55.BackgroundStyle.Class = "";
        this.itemContainer55.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
        this.itemContainer55.LayoutOrientation = DevComponents.DotNetBar.eOrientation.Vertical;
        this.itemContainer55.Name = "itemContainer55";
        this.itemContainer55.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
        this.layerComboBox});
        // 
        // layerComboBox
        // 
        this.layerComboBox.ComboWidth = 150;
        this.layerComboBox.DropDownHeight = 106;
        this.layerComboBox.DropDownWidth = 150;
        this.layerComboBox.Items.AddRange(new object[] {
        this.comboItem11,
        this.comboItem12});
        this.layerComboBox.Name = "layerComboBox";
        // 
        // comboItem11
        // 
        resources.ApplyResources(this.comboItem11, "comboItem11");
        // 
        // comboItem12
        // 
        resources.ApplyResources(this.comboItem12, "comboItem12");
        // 
        // itemContainer36
        // 
        this.itemContainer36.BackgroundStyle.Class = "";
        this.itemContainer36.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
        this.itemContainer36.BackgroundStyle.MarginLeft = 20;
        this.itemContainer36.BackgroundStyle.MarginRight = 10;
        this.itemContainer36.Name = "itemContainer36";
        this.itemContainer36.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
        this.itemContainer37,
        this.itemContainer46});
        // 
        // itemContainer37
        // 
        this.itemContainer37.BackgroundStyle.Class = "";
        this.itemContainer37.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
        this.itemContainer37.LayoutOrientation = DevComponents.DotNetBar.eOrientation.Vertical;
        this.itemContainer37.MinimumSize = new System.Drawing.Size(185, 0);
        this.itemContainer37.Name = "itemContainer37";
        this.itemContainer37.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
        this.labelItem16});
        this.itemContainer37.VerticalItemAlignment = DevComponents.DotNetBar.eVerticalItemsAlignment.Middle;
        // 
        // labelItem16
        // 
        this.labelItem16.Name = "labelItem16";
        resources.ApplyResources(this.labelItem16, "labelItem16");
        // 
        // itemContainer46
        // 
        this.itemContainer46.BackgroundStyle.Class = "";
        this.itemContainer46.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
        this.itemContainer46.LayoutOrientation = DevComponents.DotNetBar.eOrientation.Vertical;
        this.itemContainer46.Name = "itemContainer46";
        this.itemContainer46.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
        this.selectionMethodComboBox});
        // 
        // selectionMethodComboBox
        // 
        this.selectionMethodComboBox.ComboWidth = 150;
        this.selectionMethodComboBox.DropDownHeight = 106;
        this.selectionMethodComboBox.DropDownWidth = 150;
        this.selectionMethodComboBox.Items.AddRange(new object[] {
        this.comboItem13,
        this.comboItem5});
        this.selectionMethodComboBox.Name = "cursorPosCombo";
        // 
        // comboItem13
        // 
        resources.ApplyResources(this.comboItem13, "comboItem13");
        // 
        // comboItem5
        // 
        resources.ApplyResources(this.comboItem5, "comboItem5");
        // 
        // itemContainer50
        // 
        this.itemContainer50.BackgroundStyle.Class = "";
        this.itemContainer50.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
        this.itemContainer50.BackgroundStyle.MarginLeft = 20;
        this.itemContainer50.BackgroundStyle.MarginRight = 10;
        this.itemContainer50.Name = "itemContainer50";
        this.itemContainer50.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
        this.itemContainer51,
        this.itemContainer39});
        // 
        // itemContainer51
        // 
        this.itemContainer51.BackgroundStyle.Class = "";
        this.itemContainer51.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
        this.itemContainer51.LayoutOrientation = DevComponents.DotNetBar.eOrientation.Vertical;
        this.itemContainer51.MinimumSize = new System.Drawing.Size(185, 0);
        this.itemContainer51.Name = "itemContainer51";
        this.itemContainer51.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
        this.labelItem27});
        this.itemContainer51.VerticalItemAlignment = DevComponents.DotNetBar.eVerticalItemsAlignment.Middle;
        // 
        // labelItem27
        // 
        this.labelItem27.Name = "labelItem27";
        resources.ApplyResources(this.labelItem27, "labelItem27");
        // 
        // itemContainer39
        // 
        this.itemContainer39.BackgroundStyle.Class = "";
        this.itemContainer39.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
        this.itemContainer39.LayoutOrientation = DevComponents.DotNetBar.eOrientation.Vertical;
        this.itemContainer39.Name = "itemContainer39";
        this.itemContainer39.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
        this.behaviorComboBox});
        // 
        // behaviorComboBox
        // 
        this.behaviorComboBox.ComboWidth = 150;
        this.behaviorComboBox.DropDownHeight = 106;
        this.behaviorComboBox.DropDownWidth = 150;
        this.behaviorComboBox.Items.AddRange(new object[] {
        this.behaviorNone,
        this.behaviorCenter,
        this.behaviorZoom});
        this.behaviorComboBox.Name = "behaviorComboBox";
        // 
        // behaviorNone
        // 
        resources.ApplyResources(this.behaviorNone, "behaviorNone");
        // 
        // behaviorCenter
        // 
        resources.ApplyResources(this.behaviorCenter, "behaviorCenter");
        // 
        // behaviorZoom
        // 
        resources.ApplyResources(this.behaviorZoom, "behaviorZoom");
        // 
        // itemContainerQualityMode
        // 
        this.itemContainerQualityMode.BackgroundStyle.Class = "";
        this.itemContainerQualityMode.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
        this.itemContainerQualityMode.BackgroundStyle.MarginLeft = 20;
        this.itemContainerQualityMode.BackgroundStyle.MarginRight = 10;
        this.itemContainerQualityMode.Name = "itemContainerQualityMode";
        this.itemContainerQualityMode.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
        this.itemContainer45,
        this.itemContainerPoints});
        // 
        // itemContainer45
        // 
        this.itemContainer45.BackgroundStyle.Class = "";
        this.itemContainer45.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
        this.itemContainer45.LayoutOrientation = DevComponents.DotNetBar.eOrientation.Vertical;
        this.itemContainer45.MinimumSize = new System.Drawing.Size(185, 0);
        this.itemContainer45.Name = "itemContainer45";
        this.itemContainer45.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
        this.labelItem18});
        this.itemContainer45.VerticalItemAlignment = DevComponents.DotNetBar.eVerticalItemsAlignment.Middle;
        // 
        // labelItem18
        // 
        this.labelItem18.Name = "labelItem18";
        resources.ApplyResources(this.labelItem18, "labelItem18");
        // 
        // itemContainerPoints
        // 
        this.itemContainerPoints.BackgroundStyle.Class = "";
        this.itemContainerPoints.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
        this.itemContainerPoints.LayoutOrientation = DevComponents.DotNetBar.eOrientation.Vertical;
        this.itemContainerPoints.Name = "itemContainerPoints";
        this.itemContainerPoints.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
        this.autoScrollComboBox});
        // 
        // autoScrollComboBox
        // 
        this.autoScrollComboBox.ComboWidth = 150;
        this.autoScrollComboBox.DropDownHeight = 106;
        this.autoScrollComboBox.DropDownWidth = 150;
        this.autoScrollComboBox.Items.AddRange(new object[] {
        this.autoScrollOffItem,
        this.autoScrollOnItem});
        this.autoScrollComboBox.Name = "outlineStyleCombo";
        // 
        // autoScrollOffItem
        // 
        resources.ApplyResources(this.autoScrollOffItem, "outlineStyleNormal");
        // 
        // autoScrollOnItem
        // 
        resources.ApplyResources(this.autoScrollOnItem, "outlineStyleSmooth");
        // 
        // tabItemMap
        // 
        this.tabItemMap.AttachedControl = this.tabControlPanel2;
        resources.ApplyResources(this.tabItemMap, "tabItemMap");
        this.tabItemMap.GlobalItem = false;
        this.tabItemMap.Image = global::Zalnonor.SpatialManager.WinApp.Properties.Resources.workspaceOptions;
        this.tabItemMap.Name = "tabItemMap";
        this.tabItemMap.TextAlignment = DevComponents.DotNetBar.eItemAlignment.Near;
        // 
        // tabControlPanel3
        // 
        this.tabControlPanel3.Controls.Add(this.itemPanel4);
        resources.ApplyResources(this.tabControlPanel3, "tabControlPanel3");
        this.tabControlPanel3.Name = "tabControlPanel3";
        this.tabControlPanel3.TabItem = this.tabItemLicense;
        // 
        // itemPanel4
        // 
        this.itemPanel4.BackgroundStyle.Class = "ItemPanelBackground";
        this.itemPanel4.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
        this.itemPanel4.ContainerControlProcessDialogKey = true;
        this.itemPanel4.Controls.Add(this.licenseOptions);
        this.itemPanel4.Items.AddRange(new DevComponents.DotNetBar.BaseItem[] {
        this.itemContainerSpacer});
        this.itemPanel4.LayoutOrientation = DevComponents.DotNetBar.eOrientation.Vertical;
        this.itemPanel4.LicenseKey = "F962CEC7-CD8F-4911-A9E9-CAB39962FC1F";
        resources.ApplyResources(this.itemPanel4, "itemPanel4");
        this.itemPanel4.Name = "itemPanel4";
        // 
        // tabItemLicense
        // 
        this.tabItemLicense.AttachedControl = this.tabControlPanel3;
        resources.ApplyResources(this.tabItemLicense, "tabItemLicense");
        this.tabItemLicense.GlobalItem = false;
        this.tabItemLicense.Image = global::Zalnonor.SpatialManager.WinApp.Properties.Resources.license;
        this.tabItemLicense.Name = "tabItemLicense";
        this.tabItemLicense.TextAlignment = DevComponents.DotNetBar.eItemAlignment.Near;
        // 
        // itemContainer44
        // 
        this.itemContainer44.BackgroundStyle.Class = "";
        this.itemContainer44.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
        this.itemContainer44.BackgroundStyle.MarginLeft = 20;
        this.itemContainer44.BackgroundStyle.MarginRight = 10;
        this.itemContainer44.MinimumSize = new System.Drawing.Size(0, 20);
        this.itemContainer44.Name = "itemContainer44";
        this.itemContainer44.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
        this.itemContainerSpacer3});
        // 
        // itemContainerSpacer3
        // 
        this.itemContainerSpacer3.AllowItemResize = false;
        this.itemContainerSpacer3.MenuVisibility = DevComponents.DotNetBar.eMenuVisibility.VisibleAlways;
        this.itemContainerSpacer3.Name = "itemContainerSpacer3";
        // 
        // comboItem3
        // 
        resources.ApplyResources(this.comboItem3, "comboItem3");
        // 
        // comboItem4
        // 
        resources.ApplyResources(this.comboItem4, "comboItem4");
        // 
        // comboItem6
        // 
        resources.ApplyResources(this.comboItem6, "comboItem6");
        // 
        // comboItem7
        // 
        resources.ApplyResources(this.comboItem7, "comboItem7");
        // 
        // comboItem9
        // 
        resources.ApplyResources(this.comboItem9, "comboItem9");
        // 
        // comboItem10
        // 
        resources.ApplyResources(this.comboItem10, "comboItem10");
        // 
        // comboItem14
        // 
        resources.ApplyResources(this.comboItem14, "comboItem14");
        // 
        // comboItem15
        // 
        resources.ApplyResources(this.comboItem15, "comboItem15");
        // 
        // comboItem16
        // 
        resources.ApplyResources(this.comboItem16, "comboItem16");
        // 
        // comboItem17
        // 
        resources.ApplyResources(this.comboItem17, "comboItem17");
        // 
        // comboItem18
        // 
        resources.ApplyResources(this.comboItem18, "comboItem18");
        // 
        // comboItem19
        // 
        resources.ApplyResources(this.comboItem19, "comboItem19");
        // 
        // itemContainer14
        // 
        this.itemContainer14.BackgroundStyle.Class = "";
        this.itemContainer14.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
        this.itemContainer14.BackgroundStyle.MarginLeft = 20;
        this.itemContainer14.BackgroundStyle.MarginRight = 10;
        this.itemContainer14.Name = "itemContainer14";
        this.itemContainer14.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
        this.itemContainer15,
        this.itemContainer16,
        this.labelItem17});
        // 
        // itemContainer15
        // 
        this.itemContainer15.BackgroundStyle.Class = "";
        this.itemContainer15.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
        this.itemContainer15.LayoutOrientation = DevComponents.DotNetBar.eOrientation.Vertical;
        this.itemContainer15.MinimumSize = new System.Drawing.Size(155, 0);
        this.itemContainer15.Name = "itemContainer15";
        this.itemContainer15.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
        this.labelItem4});
        this.itemContainer15.VerticalItemAlignment = DevComponents.DotNetBar.eVerticalItemsAlignment.Middle;
        // 
        // labelItem4
        // 
        this.labelItem4.Name = "labelItem4";
        resources.ApplyResources(this.labelItem4, "labelItem4");
        // 
        // itemContainer16
        // 
        this.itemContainer16.BackgroundStyle.Class = "";
        this.itemContainer16.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
        this.itemContainer16.LayoutOrientation = DevComponents.DotNetBar.eOrientation.Vertical;
        this.itemContainer16.Name = "itemContainer16";
        // 
        // labelItem17
        // 
        this.labelItem17.Name = "labelItem17";
        resources.ApplyResources(this.labelItem17, "labelItem17");
        // 
        // length1
        // 
        resources.ApplyResources(this.length1, "length1");
        // 
        // length2
        // 
        resources.ApplyResources(this.length2, "length2");
        // 
        // length3
        // 
        resources.ApplyResources(this.length3, "length3");
        // 
        // comboItem20
        // 
        resources.ApplyResources(this.comboItem20, "comboItem20");
        // 
        // comboItem21
        // 
        resources.ApplyResources(this.comboItem21, "comboItem21");
        // 
        // comboItem22
        // 
        resources.ApplyResources(this.comboItem22, "comboItem22");
        // 
        // buttonItem2
        // 
        this.buttonItem2.Name = "buttonItem2";
        resources.ApplyResources(this.buttonItem2, "buttonItem2");
        // 
        // itemContainer32
        // 
        this.itemContainer32.BackgroundStyle.Class = "";
        this.itemContainer32.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
        this.itemContainer32.BackgroundStyle.MarginLeft = 20;
        this.itemContainer32.BackgroundStyle.MarginRight = 10;
        this.itemContainer32.MinimumSize = new System.Drawing.Size(0, 20);
        this.itemContainer32.Name = "itemContainer32";
        this.itemContainer32.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
        this.itemContainerSpacer5});
        // 
        // itemContainerSpacer5
        // 
        this.itemContainerSpacer5.AllowItemResize = false;
        this.itemContainerSpacer5.MenuVisibility = DevComponents.DotNetBar.eMenuVisibility.VisibleAlways;
        this.itemContainerSpacer5.Name = "itemContainerSpacer5";
        // 
        // itemContainer13
        // 
        this.itemContainer13.BackgroundStyle.Class = "";
        this.itemContainer13.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
        this.itemContainer13.Name = "itemContainer13";
        // 
        // itemContainerSpacer
        // 
        this.itemContainerSpacer.AllowItemResize = false;
        this.itemContainerSpacer.MenuVisibility = DevComponents.DotNetBar.eMenuVisibility.VisibleAlways;
        this.itemContainerSpacer.Name = "itemContainerSpacer";
        // 
        // licenseOptions
        // 
        this.licenseOptions.AvailableEditions = ((System.Collections.Generic.List<string>)(resources.GetObject("licenseOptions.AvailableEditions")));
        resources.ApplyResources(this.licenseOptions, "licenseOptions");
        this.licenseOptions.Edition = Zalnonor.SpatialManager.Common.Utils.EditionEnum.SpMap_Manager_Evaluation;
        this.licenseOptions.EditionName = null;
        this.licenseOptions.Floating = false;
        this.licenseOptions.ForeColor = System.Drawing.SystemColors.ControlText;
        this.licenseOptions.Name = "licenseOptions";
        this.licenseOptions.Product = Zalnonor.SpatialManager.Common.Utils.SpmProductEnum.SpMap;
        // 
        // SpatialSettingsForm
        // 
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.CancelButton = this.cancelButton;
        this.Controls.Add(this.tabControlMain);
        this.Controls.Add(this.okButton);
        this.Controls.Add(this.cancelButton);
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "PreferencesForm";
        this.ShowIcon = false;
        this.ShowInTaskbar = false;
        this.Load += new System.EventHandler(this.PreferencesForm_Load);
        ((System.ComponentModel.ISupportInitialize)(this.tabControlMain)).EndInit();
        this.tabControlMain.ResumeLayout(false);
        this.tabControlPanel1.ResumeLayout(false);
        this.tabControlPanel2.ResumeLayout(false);
        this.tabControlPanel3.ResumeLayout(false);
        this.itemPanel4.ResumeLayout(false);
        this.ResumeLayout(false);

    }

    #endregion

    #region Private Members

    /// <summary>
    /// Rebuilds the symbol gallery from availableSymbolIds. An empty collection leaves the
    /// gallery empty and the button Tag unchanged.
    /// </summary>
    private void UpdateGallery()
    {
        // Clearing first keeps a repeated call from duplicating gallery items.
        this.symbolGallery.SubItems.Clear(); ;

        foreach (System.Guid id in this.availableSymbolIds)
        {
            DevComponents.DotNetBar.ButtonItem item = new DevComponents.DotNetBar.ButtonItem();
            // The item does not toggle a checked state on click; the selection is shown on
            // symbolButton instead.
            item.AutoCheckOnClick = false;
            // The popup closes once a symbol is clicked.
            item.AutoCollapseOnClick = true;
            item.Visible = true;
            // The Guid is boxed into the Tag, which gallery_SelectedItemChanged copies onto
            // symbolButton for applyButton_Click to unbox as Guid?.
            item.Tag = id;

            // The image comes from the SymbolData entry of the same id, fetched anew on every
            // rebuild.
            item.Image = symbols[id].GetImage();
            // Every gallery item routes its click through galleryItemClick, which reuses the same
            // selection path as the pre-selection below.
            item.Click += new EventHandler(galleryItemClick);
            this.symbolGallery.SubItems.Add(item);
            // Pre-selects the stored symbol. If the id is not among the available ones, the
            // button keeps its previous image and Tag.
            if (id == this.selectedSymbolId)
            {
                // If the same id appears twice in the collection, the later item is the one copied
                // onto the button.
                this.gallery_SelectedItemChanged(item);
            }
        }
    }

    /// <summary>
    /// Casts sender directly, so a non-ButtonItem sender throws InvalidCastException. The symbol
    /// button itself is also wired here, and clicking it copies its own image and Tag back onto
    /// itself, leaving them unchanged.
    /// </summary>
    private void galleryItemClick(object sender, EventArgs e)
    {
        this.gallery_SelectedItemChanged((DevComponents.DotNetBar.ButtonItem)sender);
    }

    #endregion
}
