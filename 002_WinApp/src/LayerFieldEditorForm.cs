/*
 * Dialog that writes one value into a chosen field of a chosen layer's features, either all of
 * them or only the current selection. The layer combo picks a FeatureLayer from the collection
 * given to the constructor. On each layer change the form raises FeaturesRequested so a handler
 * can supply the selected features, and UpdateFormState then chooses the FeatureTable to edit and
 * which controls are enabled. Pressing populate raises Applying and sets the field through
 * SetPropertyValue, then either closes and raises Applied or shows the form again with the
 * validation reason. _itemsSelected is only filled while a FeaturesRequested handler is attached,
 * so one must be added before the form loads.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using Zalnonor.Common.UI.Dialogs;
using Zalnonor.Common.UI.Forms;
using Zalnonor.DotNetMap.Data.Features;
using Zalnonor.DotNetMap.Map.Layers;
using Zalnonor.DotNetMap.UI.Forms;
using Zalnonor.SpatialManager.Common.UI.Controls;
using Zalnonor.SpatialManager.WinApp.Properties;

/// <summary>
/// <see cref="Form"/> for edit a set of items.
/// </summary>
internal sealed class LayerFieldEditorForm : OcForm
{
    #region Fields

    /// <summary>
    /// Target of the populate action: the layer's own FeatureTable when All is chosen, otherwise a
    /// new table with the layer's fields that holds only the selected features. It is rebuilt on
    /// every UpdateFormState call.
    /// </summary>
    private FeatureTable _featureTableToEdit;
    /// <summary>
    /// Selected features of the current layer. They are replaced each time FeaturesRequested is
    /// raised with at least one handler attached, and a null answer becomes an empty list.
    /// </summary>
    private ReadOnlyCollection<Feature> _itemsSelected;
    private ReadOnlyCollection<FeatureLayer> _layers;
    /// <summary>
    /// Backing delegates for the Applied, Applying and FeaturesRequested events, changed only
    /// through the Add and Remove methods below.
    /// </summary>
    private EventHandler<FeatureTableEventArgs> _applied;
    private EventHandler<FeatureTableEventArgs> _applying;
    private EventHandler<FeaturesLoadedEventArgs> _featuresRequested;
    private System.ComponentModel.IContainer components;
    private GroupBox _groupOptions;
    private RadioButton _radioSelected;
    private RadioButton _radioAll;
    private GroupBox _groupData;
    private Button _buttonPopulate;
    private Button _buttonCancel;
    private Label _labelValue;
    private Label _labelEditField;
    private ValueEditor _popEditValue;
    private Label _labelLayer;
    private FieldsGroupsByNameSelector _fieldGroupsByLayer;
    private FieldSelector _fieldSelectPopulate;
    private Label _labelNoEdit;

    #endregion

    #region Constructors

    /// <summary>
    /// Initialize a new instance of <see cref="LayerFieldEditorForm"/> class.
    /// </summary>
    /// <param name="layer">The <see cref="Layer"/>.</param>
    /// <param name="layers">The collection of <see cref="FeatureLayer"/>.</param>
    internal
        LayerFieldEditorForm(Layer layer, ReadOnlyCollection<FeatureLayer> layers)
    {
        // Builds the controls first, because _fieldGroupsByLayer must exist before LoadObjects
        // fills it below.
        InitializeComponent();

        if (!LicenseGuard.IsLicensed())
        {
            // An unlicensed run throws from the constructor, so no form instance is returned.
            throw LicenseGuard.CreateLicenseException();
        }

        _layers = layers;
        // Fills the layer combo from the names and fields of all layers. GetFeatureLayer later
        // maps the selected entry's name back to a layer in _layers.
        _fieldGroupsByLayer.LoadObjects(layer.Name, FeatureLayer.LayerNamesAndFields(layers));
    }

    #endregion

    #region Private Methods

    FeatureLayer GetFeatureLayer()
    {
        // The combo's items are name and FieldList pairs. The name is matched against
        // FeatureLayer.Name with ordinal string Equals, and null is returned when nothing matches.
        var selected = (KeyValuePair<string, FieldList>)_fieldGroupsByLayer.SelectedItem;
        foreach (var layer in _layers)
        {
            if (layer.Name.Equals(selected.Key))
            {
                return layer;
            }
        }
        return null;
    }

    void fieldGroupsByLayer_SelectedValueChanged(object sender, EventArgs e)
    {
        LayerAndSelectionChanged();
    }

    void UpdateFieldSelector()
    {
        _fieldSelectPopulate.SetFields(_featureTableToEdit.Fields, null);
    }

    void LayerFieldEditorForm_Load(object sender, EventArgs e)
    {
        // Handlers are attached only at load, so selection changes made while the constructor
        // filled the combo do not reach LayerAndSelectionChanged.
        _fieldGroupsByLayer.SelectedValueChanged +=
            new EventHandler(fieldGroupsByLayer_SelectedValueChanged);
        _fieldSelectPopulate.SelectedValueChanged +=
            new EventHandler(fieldSelectPopulate_SelectedValueChanged);

        LayerAndSelectionChanged();
    }

    void LayerAndSelectionChanged()
    {
        var layer = GetFeatureLayer();
        // Asks the owner for this layer's selection. OnFeaturesRequested stores the answer in
        // _itemsSelected before Count is read.
        OnFeaturesRequested(
            this, new FeaturesLoadedEventArgs(layer.Id));
        long selectedCount = _itemsSelected.Count;

        if (selectedCount > 0)
        {
            // Setting Checked raises CheckedChanged, which already calls UpdateFormState, and the
            // explicit call below runs again afterwards. For example, 3 selected features check
            // Selected and put 3 into its label.
            _radioSelected.Enabled = _radioSelected.Checked = true;
            _radioSelected.Text = String.Format(
                CultureInfo.CurrentCulture,
                Resources.strLayerSelection0Items, selectedCount);
        }
        else
        {
            // With no selection only All can apply, so Selected is disabled and relabelled.
            _radioAll.Checked = true;
            _radioSelected.Enabled = false;
            _radioSelected.Text = Resources.strNoSelectedItems;
        }

        UpdateFormState();
    }

    void UpdateFormState()
    {
        var layer = GetFeatureLayer();

        if (_radioAll.Checked)
        {
            // In All mode, edits go straight to the layer's own table.
            _featureTableToEdit = layer.FeatureTable;
        }
        else
        {
            _featureTableToEdit = new FeatureTable();

            _featureTableToEdit.AddFieldList(layer.FeatureTable.Fields);
            // Requests the selection again, so _itemsSelected matches the current layer even when
            // this runs from a radio toggle rather than from a layer change.
            OnFeaturesRequested(this, new FeaturesLoadedEventArgs(layer.Id));
            _featureTableToEdit.Load(
                _itemsSelected, FieldProccessingMode.LoadedByReference);
        }

        // The field list comes from the table just chosen, so it is refreshed on every call.
        UpdateFieldSelector();

        _labelNoEdit.Visible =
            !layer.FeatureTable.Editable.Value;
        // A non-editable layer hides both radios and disables field choice, leaving the warning
        // label visible.
        _radioAll.Visible = _radioSelected.Visible = _fieldSelectPopulate.Enabled =
            layer.FeatureTable.Editable.Value;

        if (_fieldSelectPopulate.SelectedField != null)
        {
            // Populate is possible only for a field that is not read-only on an editable layer.
            // With no field selected, only the button is disabled.
            _popEditValue.Enabled = _buttonPopulate.Enabled =
                !_fieldSelectPopulate.SelectedField.ReadOnly && layer.FeatureTable.Editable.Value;
        }
        else
        {
            _buttonPopulate.Enabled = false;
        }
    }
    #endregion

    #region Public Events

    internal void AddApplied(EventHandler<FeatureTableEventArgs> value)
    {
        // Lock-free add: the handler is combined with the delegate that was read, and the result
        // is swapped in only if _applied still holds that delegate. Otherwise the loop retries
        // with the newer delegate, so concurrent changes are not lost. The other Add and Remove
        // methods use the same loop.
        EventHandler<FeatureTableEventArgs> d = _applied;
        EventHandler<FeatureTableEventArgs> action;
        do
        {
            action = d;

            EventHandler<FeatureTableEventArgs> combined = (EventHandler<FeatureTableEventArgs>)Delegate.Combine(action, value);

            d = Interlocked.CompareExchange(ref _applied, combined, action);
        }
        while (!ReferenceEquals(d, action));
    }

    internal void RemoveApplied(EventHandler<FeatureTableEventArgs> value)
    {
        // Same compare-and-swap loop using Delegate.Remove. Removing a handler that is not
        // attached leaves the list unchanged.
        EventHandler<FeatureTableEventArgs> d = _applied;
        EventHandler<FeatureTableEventArgs> action;
        do
        {
            action = d;
            EventHandler<FeatureTableEventArgs> combined = (EventHandler<FeatureTableEventArgs>)Delegate.Remove(action, value);

            d = Interlocked.CompareExchange(ref _applied, combined, action);
        }
        while (!ReferenceEquals(d, action));
    }

    private void OnApplied(object sender, FeatureTableEventArgs e)
    {
        if (_applied != null)
        {
            _applied(sender, e);
        }
    }

    internal void AddApplying(EventHandler<FeatureTableEventArgs> value)
    {
        EventHandler<FeatureTableEventArgs> d = _applying;
        EventHandler<FeatureTableEventArgs> action;
        do
        {
            action = d;

            EventHandler<FeatureTableEventArgs> combined = (EventHandler<FeatureTableEventArgs>)Delegate.Combine(action, value);

            d = Interlocked.CompareExchange(ref _applying, combined, action);
        }
        while (!ReferenceEquals(d, action));
    }

    internal void RemoveApplying(EventHandler<FeatureTableEventArgs> value)
    {
        EventHandler<FeatureTableEventArgs> d = _applying;
        EventHandler<FeatureTableEventArgs> action;
        do
        {
            action = d;
            EventHandler<FeatureTableEventArgs> combined = (EventHandler<FeatureTableEventArgs>)Delegate.Remove(action, value);

            d = Interlocked.CompareExchange(ref _applying, combined, action);
        }
        while (!ReferenceEquals(d, action));
    }

    private void OnApplying(object sender, FeatureTableEventArgs e)
    {
        if (_applying != null)
        {
            _applying(sender, e);
        }
    }

    internal void AddFeaturesRequested(
        EventHandler<FeaturesLoadedEventArgs> value)
    {
        EventHandler<FeaturesLoadedEventArgs> d = _featuresRequested;
        EventHandler<FeaturesLoadedEventArgs> action;
        do
        {
            action = d;

            EventHandler<FeaturesLoadedEventArgs> combined = (EventHandler<FeaturesLoadedEventArgs>)Delegate.Combine(action, value);

            d = Interlocked.CompareExchange(ref _featuresRequested, combined, action);
        }
        while (!ReferenceEquals(d, action));
    }

    internal void RemoveFeaturesRequested(
        EventHandler<FeaturesLoadedEventArgs> value)
    {
        EventHandler<FeaturesLoadedEventArgs> d = _featuresRequested;
        EventHandler<FeaturesLoadedEventArgs> action;
        do
        {
            action = d;
            EventHandler<FeaturesLoadedEventArgs> combined = (EventHandler<FeaturesLoadedEventArgs>)Delegate.Remove(action, value);

            d = Interlocked.CompareExchange(ref _featuresRequested, combined, action);
        }
        while (!ReferenceEquals(d, action));
    }

    void OnFeaturesRequested(object sender, FeaturesLoadedEventArgs e)
    {
        // With no handlers attached, _itemsSelected keeps its previous value.
        if (_featuresRequested != null)
        {
            // Handlers always receive the form as sender, whatever sender was passed, and supply
            // the selection through e.
            _featuresRequested(this, e);
            // A null selection is stored as an empty read-only list, so callers can read Count.
            if (e.Selected() == null)
            {
                _itemsSelected = new List<Feature>().AsReadOnly();
            }
            else
            {
                _itemsSelected = e.Selected();
            }
        }
    }
    #endregion

    #region Event Handlers

    private void ButtonPopulateClick(object sender, EventArgs e)
    {
        // The form stays hidden while Applying handlers and the write run.
        Hide();

        OnApplying(this, new FeatureTableEventArgs(_featureTableToEdit));

        // Writes the editor's value into the selected field of _featureTableToEdit, passing
        // String.Empty as the second argument. The result's ValidationResult decides between
        // reshowing and closing.
        var validation =
            _featureTableToEdit.SetPropertyValue(
            _fieldSelectPopulate.SelectedField.Name, String.Empty, _popEditValue.Value);

        if (validation.ValidationResult == ValidationResultEnum.ValidationFailed)
        {
            // On failure the form is shown again, so the message box has a visible owner and the
            // value can be corrected. Applied is not raised.
            Show();

            OcMessageBox.Show(this, validation.Reason,
                Resources.strError, OcMessageBoxButtons.OK, OcMessageBoxIcon.Hand);
        }
        else
        {
            Close();
            // Raised only when the value was written.
            OnApplied(this, new FeatureTableEventArgs(_featureTableToEdit));
        }
    }

    private void fieldSelectPopulate_SelectedValueChanged(object sender, EventArgs e)
    {
        // Binds the value editor to the chosen field.
        _popEditValue.Field = _fieldSelectPopulate.SelectedField;
    }

    void OnFieldChange(object sender, EventArgs e)
    {
        // Unlike UpdateFormState, this does not read the layer's Editable flag. On a non-editable
        // layer the field selector is already disabled.
        var value = _fieldSelectPopulate.SelectedField != null && !_fieldSelectPopulate.SelectedField.ReadOnly;
        _buttonPopulate.Enabled = value;
        _popEditValue.Enabled = value;
    }

    void OptionsChanged(object sender, EventArgs e)
    {
        // Toggling between the radios raises CheckedChanged on both, so UpdateFormState can run
        // twice per toggle.
        UpdateFormState();
    }

    void SelectedOptionChanged(object sender, EventArgs e)
    {
        UpdateFormState();
    }
    #endregion

    protected override void Dispose(bool disposing)
    {
        if (disposing && this.components != null)
        {
            this.components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Designer layout, with most sizes and texts taken from the form's resources. Because the
    /// radios' CheckedChanged handlers are wired here, any code that sets Checked also refreshes
    /// the form state. Populate and cancel act as the Accept and Cancel buttons for Enter and
    /// Escape.
    /// </summary>
    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LayerFieldEditorForm));
        this._groupOptions = new System.Windows.Forms.GroupBox();
        this._labelNoEdit = new System.Windows.Forms.Label();
        this._fieldGroupsByLayer = new Zalnonor.DotNetMap.UI.Forms.FieldsGroupsByNameSelector();
        this._labelLayer = new System.Windows.Forms.Label();
        this._radioSelected = new System.Windows.Forms.RadioButton();
        this._radioAll = new System.Windows.Forms.RadioButton();
        this._groupData = new System.Windows.Forms.GroupBox();
        this._fieldSelectPopulate = new Zalnonor.DotNetMap.UI.Forms.FieldSelector();
        this._popEditValue = new Zalnonor.SpatialManager.Common.UI.Controls.ValueEditor();
        this._labelValue = new System.Windows.Forms.Label();
        this._labelEditField = new System.Windows.Forms.Label();
        this._buttonPopulate = new System.Windows.Forms.Button();
        this._buttonCancel = new System.Windows.Forms.Button();
        this._groupOptions.SuspendLayout();
        this._groupData.SuspendLayout();
        this.SuspendLayout();
        // 
        // _groupOptions
        // 
        this._groupOptions.Controls.Add(_labelNoEdit);
        this._groupOptions.Controls.Add(this._fieldGroupsByLayer);
        this._groupOptions.Controls.Add(this._labelLayer);
        this._groupOptions.Controls.Add(this._radioSelected);
        this._groupOptions.Controls.Add(this._radioAll);
        resources.ApplyResources(this._groupOptions, "_groupOptions");
        this._groupOptions.Name = "_groupOptions";
        this._groupOptions.TabStop = false;
        // 
        // _labelNoEdit
        // 
        resources.ApplyResources(_labelNoEdit, "_labelNoEdit");
        _labelNoEdit.ForeColor = Color.Red;
        _labelNoEdit.Name = "_labelNoEdit";
        // 
        // _fieldGroupsByLayer
        // 
        _fieldGroupsByLayer.AllSelected = false;
        resources.ApplyResources(_fieldGroupsByLayer, "_fieldGroupsByLayer");
        this._fieldGroupsByLayer.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        _fieldGroupsByLayer.HideContentWhenDisabled = true;
        this._fieldGroupsByLayer.Name = "_fieldGroupsByLayer";
        _fieldGroupsByLayer.SelectAllEnabled = false;
        // 
        // _labelLayer
        // 
        resources.ApplyResources(this._labelLayer, "_labelLayer");
        this._labelLayer.Name = "_labelLayer";
        // 
        // _radioSelected
        // 
        resources.ApplyResources(this._radioSelected, "_radioSelected");
        this._radioSelected.Name = "_radioSelected";
        this._radioSelected.TabStop = true;
        this._radioSelected.UseVisualStyleBackColor = true;
        this._radioSelected.CheckedChanged += new System.EventHandler(SelectedOptionChanged);
        // 
        // _radioAll
        // 
        resources.ApplyResources(this._radioAll, "_radioAll");
        this._radioAll.Name = "_radioAll";
        this._radioAll.TabStop = true;
        this._radioAll.UseVisualStyleBackColor = true;
        _radioAll.CheckedChanged += new EventHandler(OptionsChanged);
        // 
        // _groupData
        // 
        this._groupData.Controls.Add(this._fieldSelectPopulate);
        this._groupData.Controls.Add(this._popEditValue);
        this._groupData.Controls.Add(this._labelValue);
        this._groupData.Controls.Add(this._labelEditField);
        resources.ApplyResources(this._groupData, "_groupData");
        this._groupData.Name = "_groupData";
        this._groupData.TabStop = false;
        // 
        // _fieldSelectPopulate
        // 
        _fieldSelectPopulate.AllSelected = false;
        this._fieldSelectPopulate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        resources.ApplyResources(_fieldSelectPopulate, "_fieldSelectPopulate");
        this._fieldSelectPopulate.FormattingEnabled = true;
        _fieldSelectPopulate.HideContentWhenDisabled = true;
        this._fieldSelectPopulate.Name = "_fieldSelectPopulate";
        _fieldSelectPopulate.SelectAllEnabled = false;
        _fieldSelectPopulate.ShowTableName = false;
        _fieldSelectPopulate.SelectedIndexChanged += new EventHandler(OnFieldChange);
        // 
        // _popEditValue
        // 
        this._popEditValue.Field = null;
        resources.ApplyResources(this._popEditValue, "_popEditValue");
        this._popEditValue.Name = "_popEditValue";
        // 
        // _labelValue
        // 
        resources.ApplyResources(this._labelValue, "_labelValue");
        this._labelValue.Name = "_labelValue";
        // 
        // _labelEditField
        // 
        resources.ApplyResources(this._labelEditField, "_labelEditField");
        this._labelEditField.Name = "_labelEditField";
        // 
        // _buttonPopuate
        // 
        resources.ApplyResources(this._buttonPopulate, "_buttonPopuate");
        this._buttonPopulate.Name = "_buttonPopuate";
        this._buttonPopulate.UseVisualStyleBackColor = true;
        this._buttonPopulate.Click += new System.EventHandler(ButtonPopulateClick);
        // 
        // _buttonCancel
        // 
        this._buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        resources.ApplyResources(this._buttonCancel, "_buttonCancel");
        this._buttonCancel.Name = "_buttonCancel";
        this._buttonCancel.UseVisualStyleBackColor = true;
        // 
        // LayerFieldEditorForm
        // 
        AcceptButton = this._buttonPopulate;
        resources.ApplyResources(this, "$this");
        AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        CancelButton = this._buttonCancel;
        Controls.Add(this._buttonCancel);
        Controls.Add(this._buttonPopulate);
        Controls.Add(this._groupData);
        Controls.Add(this._groupOptions);
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "FormBulkEdit";
        ShowIcon = false;
        ShowInTaskbar = false;
        Load += new EventHandler(LayerFieldEditorForm_Load);
        this._groupOptions.ResumeLayout(false);
        this._groupOptions.PerformLayout();
        this._groupData.ResumeLayout(false);
        this._groupData.PerformLayout();
        this.ResumeLayout(false);

    }
}
