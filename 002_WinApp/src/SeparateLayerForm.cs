using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Globalization;

using Zalnonor.Common;
using Zalnonor.Common.UI.Forms;
using Zalnonor.Common.UI.Dialogs;
using Zalnonor.DotNetMap.Data.Features;
using Zalnonor.DotNetMap.Geometries;
using Zalnonor.DotNetMap.Geometries.Utilities;
using Zalnonor.DotNetMap.UI.Forms;
using Zalnonor.SpatialManager.WinApp.Properties;

/// <summary>
/// Form for separating layer to multiple new ones. Multiple separation options are available.
/// </summary>
internal sealed class SeparateLayerForm : OcForm
{
    #region Fields
    /// <summary>
    /// Separated feature table result.
    /// </summary>
    private SortedDictionary<string, FeatureTable> _separatedTables;

    /// <summary>
    /// Generate new layer selected option in <see cref="_optionsBox"/>.
    /// </summary>
    private SeparationMode _selectedSeparateLayerOptions;

    /// <summary>
    /// Umbrella layer to be separate.
    /// </summary>
    private FeatureTable _umbrellaFeatureTable;

    /// <summary>
    /// An empty value of selected field.
    /// </summary>
    private string _emptyFieldValue;

    /// <summary>
    /// An undefined value of selected field.
    /// </summary>
    private string _undefinedFieldValue;

    /// <summary>
    /// Required designer variable.
    /// </summary>
    private IContainer components;

    private FieldSelector _fieldCombobox;
    private Button _okButton;
    private Button _cancelButton;
    private CheckedListBox _fieldValuesCheckedListBox;
    private CheckBox _showPreDefinedValueCheckBox;
    private Label _fieldLabel;
    private Label _valuesLabel;
    private Button _checkAllButton;
    private Button _uncheckAllButton;
    private ComboBox _optionsBox;
    private Label _optionsLabel;
    #endregion

    #region Constructors
    /// <summary>
    /// Initializes a new instance of the <see cref="SeparateLayerForm"/> class.
    /// </summary>
    internal SeparateLayerForm()
    {
        // Controls are built before the licence check, so an unlicensed run still creates them and
        // then throws; callers must handle the exception instead of a form.
        InitializeComponent();

        if (!LicenseGuard.IsLicensed())
            throw LicenseGuard.CreateLicenseException();
    }
    #endregion

    #region Methods

    #region Public Methods
    /// <summary>
    /// Sets Umbrella layer to be separated in this form..
    /// </summary>
    /// <param name="selectedFeatureTable">The selected feature table.</param>
    internal void SetSourceTable(FeatureTable selectedFeatureTable)
    {
        // Must be called before the form is shown: the Load and field-selection handlers
        // dereference this table without a null check.
        _umbrellaFeatureTable = selectedFeatureTable;
    }

    /// <summary>
    /// Gets the value of _showPreDefinedValueCheckBox .
    /// </summary>
    internal bool IsKeepSourceChecked()
    {
        return _showPreDefinedValueCheckBox.Checked;
    }

    /// <summary>
    /// Gets the value of <see cref="_separatedTables"/>.
    /// </summary>
    internal SortedDictionary<string, FeatureTable> GetSeparatedTables()
    {
        return _separatedTables;
    }

    /// <summary>
    /// Gets the selected separation option.
    /// </summary>
    internal SeparationMode GetSelectedMode()
    {
        return _selectedSeparateLayerOptions;
    }

    /// <summary>
    /// Gets the selected field name if available.
    /// </summary>
    internal string GetSelectedFieldName()
    {
        // Falls back to the combo text when no field object is selected, which is the case for the
        // inserted geometry entry at index 0.
        return _fieldCombobox.SelectedField != null ? _fieldCombobox.SelectedField.Name : _fieldCombobox.Text;
    }
    #endregion

    #region Event handlers
    /// <summary>
    /// Handles the SelectedIndexChanged event of the <see cref="_optionsBox" /> control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
    private void _optionsBox_SelectedIndexChanged(object sender, EventArgs e)
    {
        // The items are KeyValuePair entries bound from the dictionary in the Load handler, so
        // this cast depends on that binding staying in place.
        _selectedSeparateLayerOptions = ((KeyValuePair<string, SeparationMode>)_optionsBox.SelectedItem).Value;
    }

    /// <summary>
    /// Handles the Click event of the <see cref="_okButton" /> control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
    private void _okButton_Click(object sender, EventArgs e)
    {
        List<string> fieldValuesForNewLayer = new List<string>();
        // for each selected field values
        foreach (string fieldValue in _fieldValuesCheckedListBox.CheckedItems)
        {
            fieldValuesForNewLayer.Add(fieldValue);
        }

        // An empty selection would make every separation produce nothing, so the user is stopped
        // here and the form stays open.
        if (fieldValuesForNewLayer.Count == 0)
        {
            // show warning
            OcMessageBox.Show(this, Resources.strSeparateOneFieldMustBeSelected, Resources.strWarning, OcMessageBoxButtons.OK, OcMessageBoxIcon.Warning);
            return;
        }

        // ask confirmation
        if (OcMessageBox.Show(this, string.Format(Resources.strSeparateNewLayersQuestion, fieldValuesForNewLayer.Count, CultureInfo.CurrentCulture),
                                      Resources.strWarning,
                                      OcMessageBoxButtons.YesNo,
                                      OcMessageBoxIcon.Question,
                                      Resources.strMake,
                                      Resources.strDoNotMake) == OcDialogResult.Yes)
        {
            // Geometry separation
            if (_fieldCombobox.SelectedIndex == 0)
            {
                // Index 0 is always the geometry entry inserted at load, so the checked strings
                // here are localized geometry type names rather than field values.
                _separatedTables = _umbrellaFeatureTable.SeparateByGeometryType(fieldValuesForNewLayer.AsReadOnly());
            }
            else
            {
                // The empty and undefined labels are passed so the table can map those display
                // entries back to blank or missing values; they must match the strings added to
                // the list.
                _separatedTables = _umbrellaFeatureTable.SeparateByFieldValue(
                                                    _fieldCombobox.SelectedField.Name,
                                                    string.Empty,
                                                    fieldValuesForNewLayer.AsReadOnly(),
                                                    _emptyFieldValue, _undefinedFieldValue);
            }

            // The dialog only closes with OK when at least one table was produced; otherwise it
            // stays open and nothing is returned.
            if (GetSeparatedTables() != null && GetSeparatedTables().Count > 0)
            {
                DialogResult = DialogResult.OK;
                Close();
            }
        }
    }

    /// <summary>
    /// Handles the Click event of the <see cref="_checkAllButton" /> control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
    private void _checkAllButton_Click(object sender, EventArgs e)
    {
        SetAllValuesChecked(true);
    }

    /// <summary>
    /// Handles the Click event of the <see cref="_uncheckAllButton" /> control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
    private void _uncheckAllButton_Click(object sender, EventArgs e)
    {
        SetAllValuesChecked(false);
    }

    /// <summary>
    /// Handles the SelectedIndexChanged event of the <see cref="_fieldCombobox" /> control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
    private void _fieldCombobox_SelectedIndexChanged(object sender, EventArgs e)
    {
        // clear listCheckbox
        _fieldValuesCheckedListBox.Items.Clear();
        // make listbox disabled
        _fieldValuesCheckedListBox.Enabled = false;
        // add loading item
        _fieldValuesCheckedListBox.Items.Add(Resources.strLoading);
        // make a re paint to see loading text
        Application.DoEvents();
        // clear loading item
        _fieldValuesCheckedListBox.Items.Clear();
        // make listbox enabled
        _fieldValuesCheckedListBox.Enabled = true;
        // These flags let blank and undefined values be appended once after all ordinary values,
        // instead of where the sort placed them.
        bool hasEmptyItem = false;
        bool hasUndefined = false;

        List<string> sortedFieldValues;
        // define sorted field value
        if (_fieldCombobox.SelectedIndex == 0)
        {
            sortedFieldValues = new List<string>();
            // Geometry types are shown localized, and the same strings are later handed back to
            // SeparateByGeometryType.
            foreach (GeometryTypeEnum geometryType in _umbrellaFeatureTable.GetGeometryValues())
            {
                sortedFieldValues.Add(Localization.GeometryTypeEnumLocalization(geometryType));
            }
        }
        else
        {
            // Built before the values are read so the table can report missing values under this
            // exact label, which the loop below then recognizes.
            _undefinedFieldValue = string.Format(Resources.strSeparateUndefinedField, _fieldCombobox.SelectedField.Name, CultureInfo.CurrentCulture);
            sortedFieldValues = new List<string>(_umbrellaFeatureTable.GetPropertyValues(_fieldCombobox.SelectedField.Name,
                                                                                         string.Empty,
                                                                                         _undefinedFieldValue));
        }
        // sort values
        sortedFieldValues.Sort(new StringNumericComparer());

        //remove empty and undefined items
        foreach (string fieldValue in sortedFieldValues)
        {
            // Blank values are held back and shown under a readable label for the field, added
            // after the loop.
            if (string.IsNullOrEmpty(fieldValue))
            {
                hasEmptyItem = true;
                continue;
            }

            // Compared with the label built above; for the geometry entry the label is left from
            // an earlier field selection, if any.
            if (string.Equals(fieldValue, _undefinedFieldValue))
            {
                hasUndefined = true;
                continue;
            }

            _fieldValuesCheckedListBox.Items.Add(fieldValue);
        }
        // set empty field value in list except geometry type
        if (_fieldCombobox.SelectedIndex != 0)
        {
            // Rebuilt for every field so the label names the field in use; the OK handler passes
            // it back for matching.
            _emptyFieldValue = string.Format(Resources.strSeparateEmptyField, _fieldCombobox.SelectedField.Name, CultureInfo.CurrentCulture);
            // add empty field value
            if (hasEmptyItem)
                _fieldValuesCheckedListBox.Items.Add(_emptyFieldValue);
            // add undefined field value
            if (hasUndefined)
                _fieldValuesCheckedListBox.Items.Add(_undefinedFieldValue);
        }
    }

    /// <summary>
    /// Handles the Load event of the <see cref="SeparateLayerForm" /> control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
    private void SeparateLayerForm_Load(object sender, EventArgs e)
    {
        // Fields must be loaded first so the geometry entry can be inserted ahead of them at index
        // 0.
        _fieldCombobox.SetFields(_umbrellaFeatureTable.Fields, null);
        // add geometry type in fieldCombo for this layer
        _fieldCombobox.Items.Insert(0, Resources.strGeometry);
        // select first item
        _fieldCombobox.SelectedIndex = 0;
        // clear options
        _optionsBox.Items.Clear();
        // create comboEdit items
        Dictionary<string, SeparationMode> createLayerComboEditItems = new Dictionary<string, SeparationMode>();
        // add comboEdit items to comboEdit DataSource
        createLayerComboEditItems.Add(Resources.strSeparateValue, SeparationMode.Value);
        createLayerComboEditItems.Add(Resources.strSeparateFieldValue, SeparationMode.FieldValue);
        createLayerComboEditItems.Add(Resources.strSeparateLayerValue, SeparationMode.LayerValue);
        createLayerComboEditItems.Add(Resources.strSeparateLayerFieldValue, SeparationMode.LayerFieldValue);

        // A dictionary keeps keys unique, so two options with the same localized text would throw
        // on Add.
        _optionsBox.DataSource = new BindingSource(createLayerComboEditItems, null);
        _optionsBox.DisplayMember = "Key";
        _optionsBox.ValueMember = "Value";
        // Index 1 selects FieldValue as the default, following the insertion order of the entries
        // above.
        _optionsBox.SelectedIndex = 1;
    }
    #endregion

    #region Internals
    /// <summary>
    /// Checks or unchecks all the items of the values list.
    /// </summary>
    /// <param name="isChecked">true to check all items; otherwise false.</param>
    private void SetAllValuesChecked(bool isChecked)
    {
        // Counts the rendered entries, including the empty and undefined labels, so those are
        // checked as well.
        for (int index = 0; index < _fieldValuesCheckedListBox.Items.Count; index++)
        {
            _fieldValuesCheckedListBox.SetItemChecked(index, isChecked);
        }
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Required method for Designer support.
    /// </summary>
    private void InitializeComponent()
    {
        ComponentResourceManager resources = new ComponentResourceManager(typeof(SeparateLayerForm));
        _okButton = new Button();
        _cancelButton = new Button();
        _fieldValuesCheckedListBox = new CheckedListBox();
        _showPreDefinedValueCheckBox = new CheckBox();
        _fieldLabel = new Label();
        _valuesLabel = new Label();
        _checkAllButton = new Button();
        _uncheckAllButton = new Button();
        _optionsBox = new ComboBox();
        _optionsLabel = new Label();
        _fieldCombobox = new FieldSelector();
        SuspendLayout();
        // 
        // _okButton
        // 
        resources.ApplyResources(_okButton, "_okButton");
        _okButton.Name = "_okButton";
        _okButton.UseVisualStyleBackColor = true;
        _okButton.Click += new EventHandler(_okButton_Click);
        // 
        // _cancelButton
        // 
        resources.ApplyResources(_cancelButton, "_cancelButton");
        _cancelButton.DialogResult = DialogResult.Cancel;
        _cancelButton.Name = "_cancelButton";
        _cancelButton.UseVisualStyleBackColor = true;
        // 
        // _fieldValuesCheckedListBox
        // 
        resources.ApplyResources(_fieldValuesCheckedListBox, "_fieldValuesCheckedListBox");
        _fieldValuesCheckedListBox.CheckOnClick = true;
        _fieldValuesCheckedListBox.FormattingEnabled = true;
        _fieldValuesCheckedListBox.Name = "_fieldValuesCheckedListBox";
        // 
        // _showPreDefinedValueCheckBox
        // 
        resources.ApplyResources(_showPreDefinedValueCheckBox, "_showPreDefinedValueCheckBox");
        _showPreDefinedValueCheckBox.Checked = true;
        _showPreDefinedValueCheckBox.CheckState = CheckState.Checked;
        _showPreDefinedValueCheckBox.Name = "_showPreDefinedValueCheckBox";
        _showPreDefinedValueCheckBox.UseVisualStyleBackColor = true;
        // 
        // _fieldLabel
        // 
        resources.ApplyResources(_fieldLabel, "_fieldLabel");
        _fieldLabel.Name = "_fieldLabel";
        // 
        // _valuesLabel
        // 
        resources.ApplyResources(_valuesLabel, "_valuesLabel");
        _valuesLabel.Name = "_valuesLabel";
        // 
        // _checkAllButton
        // 
        resources.ApplyResources(_checkAllButton, "_checkAllButton");
        _checkAllButton.Name = "_checkAllButton";
        _checkAllButton.UseVisualStyleBackColor = true;
        _checkAllButton.Click += new EventHandler(_checkAllButton_Click);
        // 
        // _uncheckAllButton
        // 
        resources.ApplyResources(_uncheckAllButton, "_uncheckAllButton");
        _uncheckAllButton.Name = "_uncheckAllButton";
        _uncheckAllButton.UseVisualStyleBackColor = true;
        _uncheckAllButton.Click += new EventHandler(_uncheckAllButton_Click);
        // 
        // _optionsBox
        // 
        resources.ApplyResources(_optionsBox, "_optionsBox");
        _optionsBox.DropDownStyle = ComboBoxStyle.DropDownList;
        _optionsBox.FormattingEnabled = true;
        _optionsBox.Name = "_optionsBox";
        _optionsBox.SelectedIndexChanged += new EventHandler(_optionsBox_SelectedIndexChanged);
        // 
        // _optionsLabel
        // 
        resources.ApplyResources(_optionsLabel, "_optionsLabel");
        _optionsLabel.Name = "_optionsLabel";
        // 
        // _fieldCombobox
        // 
        resources.ApplyResources(_fieldCombobox, "_fieldCombobox");
        _fieldCombobox.AllSelected = false;
        _fieldCombobox.DropDownStyle = ComboBoxStyle.DropDownList;
        _fieldCombobox.FormattingEnabled = true;
        _fieldCombobox.HideContentWhenDisabled = true;
        _fieldCombobox.Name = "_fieldCombobox";
        _fieldCombobox.SelectAllEnabled = false;
        _fieldCombobox.ShowTableName = false;
        _fieldCombobox.SelectedIndexChanged += new EventHandler(_fieldCombobox_SelectedIndexChanged);
        // 
        // SeparateLayerForm
        // 
        AcceptButton = _okButton;
        resources.ApplyResources(this, "$this");
        AutoScaleMode = AutoScaleMode.Font;
        CancelButton = _cancelButton;
        Controls.Add(_optionsLabel);
        Controls.Add(_optionsBox);
        Controls.Add(_uncheckAllButton);
        Controls.Add(_checkAllButton);
        Controls.Add(_valuesLabel);
        Controls.Add(_fieldLabel);
        Controls.Add(_showPreDefinedValueCheckBox);
        Controls.Add(_fieldValuesCheckedListBox);
        Controls.Add(_cancelButton);
        Controls.Add(_okButton);
        Controls.Add(_fieldCombobox);
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "SeparateLayerForm";
        ShowIcon = false;
        ShowInTaskbar = false;
        Load += new EventHandler(SeparateLayerForm_Load);
        ResumeLayout(false);
        PerformLayout();
    }
    #endregion
    #endregion
}
