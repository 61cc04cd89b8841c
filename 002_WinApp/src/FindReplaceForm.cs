/*
 * Runs a find-and-replace dialog over the property values of features in the layers visible at the
 * current scale. The user picks a layer and either one field or all fields, then types the text to
 * find and its replacement. Each match is located through the selected layer's FeatureTable and
 * announced through PropertyValueFound, so the owner decides how to show it. Several inputs come
 * back from the owner through request events: layer visibility, the list of fields to search and
 * the pair currently in view. Each answer is copied into a field right after its event is raised.
 * Replace-all relays the table's progress events to this form's subscribers for one call, then
 * shows the outcome in a ValidationResults dialog.
 */
using Zalnonor.Common.UI.Dialogs;
using Zalnonor.Common.UI.Forms;
using Zalnonor.DotNetMap.Data.Features;
using Zalnonor.DotNetMap.Map.Layers;
using Zalnonor.DotNetMap.UI.Forms;
using Zalnonor.SpatialManager.Common.UI.Forms;
using Zalnonor.SpatialManager.WinApp.Base.UI.Forms;
using Zalnonor.SpatialManager.WinApp.Properties;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Forms;

internal sealed class FindReplaceForm : OcForm
{
    #region Private Fields

    /// <summary>
    /// Table of the layer chosen in layersCombobox. LoadFeatureTable sets it on load and on every
    /// layer change, and every find and replace goes through it.
    /// </summary>
    private FeatureTable _featureTable;
    /// <summary>
    /// Last match as (feature index, field name). Key -1 means no position yet, and FindNext turns
    /// it into (0, null) before searching. A search that finds nothing stores Key -1 again.
    /// </summary>
    private KeyValuePair<int, string> _next;
    /// <summary>
    /// Answer from the last LayerVisibilityRequested. It decides whether the all-fields search uses
    /// the owner's field list and whether chbExactMatch can be ticked.
    /// </summary>
    private bool _layerVisible;
    /// <summary>
    /// Pair the owner reports through PairRequested. Replace next compares it with _next, so only
    /// the match this form last found is replaced.
    /// </summary>
    private KeyValuePair<int, string> _validating;
    /// <summary>
    /// Field names from the last FieldsRequested answer. They limit the all-fields search and are
    /// handed to fieldsCombobox together with the table's full field list.
    /// </summary>
    private ReadOnlyCollection<string> _validatingProperties;
    /// <summary>
    /// Layers the user can choose from. LayerFromSelectedLayerName finds the selected layer here by
    /// name.
    /// </summary>
    private ReadOnlyCollection<FeatureLayer> _visibleInScaleFeatureLayers;

    /// <summary>
    /// Each delegate field backs one Add/Remove method pair. It is changed only through AddHandler
    /// and RemoveHandler.
    /// </summary>
    private EventHandler<PropertyValueFoundEventArgs> _propertyValueFound;
    private EventHandler<LayerVisibilityEventArgs> _layerVisibilityRequested;
    private EventHandler<ReplaceAllPropertyValuesEventArgs> _itemProcessed;
    private EventHandler<ReplaceAllPropertyValuesEventArgs> _itemValidated;
    private EventHandler<EventArgs> _processEnded;
    private EventHandler<EventArgs> _processStarted;
    private EventHandler<EventArgs> _validationEnded;
    private EventHandler<EventArgs> _validationStarted;
    private EventHandler<KeyValueEventArgs> _pairRequested;
    private EventHandler<FieldsRequestEventArgs> _fieldsRequested;

    private Label lblField;
    private TextBox txtOldValue;
    private TextBox txtNewValue;
    private Label lblValue;
    private GroupBox grpOptions;
    private CheckBox chbMatchCase;
    private CheckBox chbContains;
    private Button btnReplaceNext;
    private Button btnFindNext;
    private Button btnReplaceAll;
    private CheckBox chbExactMatch;
    private GroupBox grpLayers;
    private Label lblLayerField;
    private Label lblLayer;
    private FieldsGroupsByNameSelector layersCombobox;
    private FieldSelector fieldsCombobox;
    private Label lblReadOnlyCtrl;
    private Label lblReadOnly;
    private Button btnClose;

    #endregion Private Fields

    #region Public Constructors

    /// <summary>
    /// selectedLayer must not be null, because its Name preselects the layer in layersCombobox.
    /// </summary>
    internal FindReplaceForm(Layer selectedLayer, ReadOnlyCollection<FeatureLayer> visibleInScaleFeatureLayers)
    {
        InitializeComponent();
        // InitializeComponent has already run when the licence check happens. Without a licence
        // the constructor throws and no form is returned.
        if (!LicenseGuard.IsLicensed())
        {
            throw LicenseGuard.CreateLicenseException();
        }
        _visibleInScaleFeatureLayers = visibleInScaleFeatureLayers;
        layersCombobox.LoadObjects(selectedLayer.Name, FeatureLayer.LayerNamesAndFields(visibleInScaleFeatureLayers));
        // The handler is attached only after LoadObjects, so filling and preselecting the list
        // does not run layersCombobox_SelectedValueChanged. The table is first loaded in the Load
        // handler instead.
        layersCombobox.SelectedValueChanged += layersCombobox_SelectedValueChanged;
    }

    #endregion Public Constructors

    #region Public Events

    #region PropertyValueFound Event

    /// <summary>
    /// Subscribers attach through these Add/Remove pairs rather than through C# events, and each
    /// pair updates its delegate field atomically.
    /// </summary>
    internal void AddPropertyValueFoundHandler(EventHandler<PropertyValueFoundEventArgs> value)
    {
        AddHandler(ref _propertyValueFound, value);
    }

    internal void RemovePropertyValueFoundHandler(EventHandler<PropertyValueFoundEventArgs> value)
    {
        RemoveHandler(ref _propertyValueFound, value);
    }

    /// <summary>
    /// Raises the event announcing the next value that was found.
    /// </summary>
    private void OnPropertyValueFound(object sender, PropertyValueFoundEventArgs e)
    {
        if (_propertyValueFound != null)
        {
            _propertyValueFound(sender, e);
        }
    }

    #endregion PropertyValueFound Event

    #region LayerVisibilityRequested Event

    internal void AddLayerVisibilityRequestedHandler(EventHandler<LayerVisibilityEventArgs> value)
    {
        AddHandler(ref _layerVisibilityRequested, value);
    }

    internal void RemoveLayerVisibilityRequestedHandler(EventHandler<LayerVisibilityEventArgs> value)
    {
        RemoveHandler(ref _layerVisibilityRequested, value);
    }

    /// <summary>
    /// Raises the event asking about the selected layer and keeps the answer.
    /// </summary>
    private void OnLayerVisibilityRequested(object sender, LayerVisibilityEventArgs e)
    {
        if (_layerVisibilityRequested != null)
        {
            _layerVisibilityRequested(sender, e);
            // _layerVisible changes only when a handler is attached; with no subscriber it keeps
            // its previous value, which starts as false.
            _layerVisible = e.IsVisible();
        }
    }

    #endregion LayerVisibilityRequested Event

    #region ItemProcessed Event

    internal void AddItemProcessedHandler(EventHandler<ReplaceAllPropertyValuesEventArgs> value)
    {
        AddHandler(ref _itemProcessed, value);
    }

    internal void RemoveItemProcessedHandler(EventHandler<ReplaceAllPropertyValuesEventArgs> value)
    {
        RemoveHandler(ref _itemProcessed, value);
    }

    /// <summary>
    /// Relays the table's ReplaceAllPropertyValuesItemProcessed, passing on the table's own sender
    /// and arguments. It is subscribed only during btnReplaceAll_Click.
    /// </summary>
    private void OnItemProcessed(object sender, ReplaceAllPropertyValuesEventArgs e)
    {
        if (_itemProcessed != null)
        {
            _itemProcessed(sender, e);
        }
    }

    #endregion ItemProcessed Event

    #region ItemValidated Event

    internal void AddItemValidatedHandler(EventHandler<ReplaceAllPropertyValuesEventArgs> value)
    {
        AddHandler(ref _itemValidated, value);
    }

    internal void RemoveItemValidatedHandler(EventHandler<ReplaceAllPropertyValuesEventArgs> value)
    {
        RemoveHandler(ref _itemValidated, value);
    }

    /// <summary>
    /// Relays each item the table validates during replace-all, with the table's sender and
    /// arguments.
    /// </summary>
    private void OnItemValidated(object sender, ReplaceAllPropertyValuesEventArgs e)
    {
        if (_itemValidated != null)
        {
            _itemValidated(sender, e);
        }
    }

    #endregion ItemValidated Event

    #region ProcessEnded Event

    internal void AddProcessEndedHandler(EventHandler<EventArgs> value)
    {
        AddHandler(ref _processEnded, value);
    }

    internal void RemoveProcessEndedHandler(EventHandler<EventArgs> value)
    {
        RemoveHandler(ref _processEnded, value);
    }

    /// <summary>
    /// Like the other replace-all relays, this one is raised only while the
    /// ReplaceAllPropertyValues call in btnReplaceAll_Click runs.
    /// </summary>
    private void OnProcessEnded(object sender, EventArgs e)
    {
        if (_processEnded != null)
        {
            _processEnded(sender, e);
        }
    }

    #endregion ProcessEnded Event

    #region ProcessStarted Event

    internal void AddProcessStartedHandler(EventHandler<EventArgs> value)
    {
        AddHandler(ref _processStarted, value);
    }

    internal void RemoveProcessStartedHandler(EventHandler<EventArgs> value)
    {
        RemoveHandler(ref _processStarted, value);
    }

    private void OnProcessStarted(object sender, EventArgs e)
    {
        if (_processStarted != null)
        {
            _processStarted(sender, e);
        }
    }

    #endregion ProcessStarted Event

    #region ValidationEnded Event

    internal void AddValidationEndedHandler(EventHandler<EventArgs> value)
    {
        AddHandler(ref _validationEnded, value);
    }

    internal void RemoveValidationEndedHandler(EventHandler<EventArgs> value)
    {
        RemoveHandler(ref _validationEnded, value);
    }

    private void OnValidationEnded(object sender, EventArgs e)
    {
        if (_validationEnded != null)
        {
            _validationEnded(sender, e);
        }
    }

    #endregion ValidationEnded Event

    #region ValidationStarted Event

    internal void AddValidationStartedHandler(EventHandler<EventArgs> value)
    {
        AddHandler(ref _validationStarted, value);
    }

    internal void RemoveValidationStartedHandler(EventHandler<EventArgs> value)
    {
        RemoveHandler(ref _validationStarted, value);
    }

    private void OnValidationStarted(object sender, EventArgs e)
    {
        if (_validationStarted != null)
        {
            _validationStarted(sender, e);
        }
    }

    #endregion ValidationStarted Event

    #region PairRequested Event

    internal void AddPairRequestedHandler(EventHandler<KeyValueEventArgs> value)
    {
        AddHandler(ref _pairRequested, value);
    }

    internal void RemovePairRequestedHandler(EventHandler<KeyValueEventArgs> value)
    {
        RemoveHandler(ref _pairRequested, value);
    }

    /// <summary>
    /// Handlers fill e. RequestValidatingPair reads e.GetPair() afterwards, whether or not any
    /// handler ran.
    /// </summary>
    private void OnPairRequested(object sender, KeyValueEventArgs e)
    {
        if (_pairRequested != null)
        {
            _pairRequested(sender, e);
        }
    }

    #endregion PairRequested Event

    #region FieldsRequested Event

    internal void AddFieldsRequestedHandler(EventHandler<FieldsRequestEventArgs> value)
    {
        AddHandler(ref _fieldsRequested, value);
    }

    internal void RemoveFieldsRequestedHandler(EventHandler<FieldsRequestEventArgs> value)
    {
        RemoveHandler(ref _fieldsRequested, value);
    }

    /// <summary>
    /// Raises the event asking for the fields to search and keeps the answer.
    /// </summary>
    private void OnFieldsRequested(object sender, FieldsRequestEventArgs e)
    {
        if (_fieldsRequested != null)
        {
            _fieldsRequested(sender, e);
            _validatingProperties = e.GetFields();
        }
    }

    #endregion FieldsRequested Event

    /// <summary>
    /// Combines the delegate read from the field with value, then publishes the result with
    /// CompareExchange only if the field still holds that same delegate. If another thread changed
    /// it in between, CompareExchange returns the newer delegate and the loop retries from it.
    /// Delegates are immutable, so the old one is never altered.
    /// </summary>
    private static void AddHandler<T>(ref EventHandler<T> field, EventHandler<T> value)
    {
        EventHandler<T> oldHandler;

        EventHandler<T> currentHandler = field;
        do
        {
            oldHandler = currentHandler;
            EventHandler<T> newHandler = (EventHandler<T>)Delegate.Combine(
                oldHandler, value);
            currentHandler = System.Threading.Interlocked.CompareExchange(
                ref field, newHandler, oldHandler);
        } while (currentHandler != oldHandler);
    }

    /// <summary>
    /// Uses the same retry loop with Delegate.Remove. Removing the last handler leaves the field
    /// null, which is the case the On methods test for.
    /// </summary>
    private static void RemoveHandler<T>(ref EventHandler<T> field, EventHandler<T> value)
    {
        EventHandler<T> oldHandler;
        EventHandler<T> newHandler;

        EventHandler<T> currentHandler = field;
        do
        {
            oldHandler = currentHandler;
            newHandler = (EventHandler<T>)Delegate.Remove(
                oldHandler, value);
            currentHandler = System.Threading.Interlocked.CompareExchange(
                ref field, newHandler, oldHandler);
        } while (currentHandler != oldHandler);
    }

    #endregion Public Events

    #region Private Properties

    /// <value>
    /// Required designer variable.
    /// </value>
    private IContainer components = null;

    #endregion Private Properties

    #region Private Methods

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">
    /// true if managed resources should be disposed; otherwise,
    /// false.
    /// </param>
    protected override void Dispose(bool disposing)
    {
        // Components are released only on an explicit Dispose, not from a finalizer.
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Resources are looked up by the keys given here. btnFindNext uses "btnReplace", lblLayerField
    /// uses "lblField2" and lblLayer uses "lblVisibleInScele1", so the resource file must keep
    /// those names. Enter runs Find Next through AcceptButton, and Escape closes through btnClose.
    /// </summary>
    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FindReplaceForm));
        this.lblField = new System.Windows.Forms.Label();
        this.txtOldValue = new System.Windows.Forms.TextBox();
        this.txtNewValue = new System.Windows.Forms.TextBox();
        this.lblValue = new System.Windows.Forms.Label();
        this.grpOptions = new System.Windows.Forms.GroupBox();
        this.chbExactMatch = new System.Windows.Forms.CheckBox();
        this.chbMatchCase = new System.Windows.Forms.CheckBox();
        this.chbContains = new System.Windows.Forms.CheckBox();
        this.btnReplaceNext = new System.Windows.Forms.Button();
        this.btnFindNext = new System.Windows.Forms.Button();
        this.btnReplaceAll = new System.Windows.Forms.Button();
        this.grpLayers = new System.Windows.Forms.GroupBox();
        this.lblReadOnly = new System.Windows.Forms.Label();
        this.lblReadOnlyCtrl = new System.Windows.Forms.Label();
        this.fieldsCombobox = new Zalnonor.DotNetMap.UI.Forms.FieldSelector();
        this.lblLayerField = new System.Windows.Forms.Label();
        this.lblLayer = new System.Windows.Forms.Label();
        this.layersCombobox = new Zalnonor.DotNetMap.UI.Forms.FieldsGroupsByNameSelector();
        this.btnClose = new System.Windows.Forms.Button();
        this.grpOptions.SuspendLayout();
        this.grpLayers.SuspendLayout();
        this.SuspendLayout();
        // 
        // lblField
        // 
        resources.ApplyResources(this.lblField, "lblField");
        this.lblField.Name = "lblField";
        // 
        // txtOldValue
        // 
        resources.ApplyResources(this.txtOldValue, "txtOldValue");
        this.txtOldValue.Name = "txtOldValue";
        this.txtOldValue.TextChanged += new System.EventHandler(this.txtOldValue_TextChanged);
        // 
        // txtNewValue
        // 
        resources.ApplyResources(this.txtNewValue, "txtNewValue");
        this.txtNewValue.Name = "txtNewValue";
        // 
        // lblValue
        // 
        resources.ApplyResources(this.lblValue, "lblValue");
        this.lblValue.Name = "lblValue";
        // 
        // grpOptions
        // 
        resources.ApplyResources(this.grpOptions, "grpOptions");
        this.grpOptions.Controls.Add(this.chbExactMatch);
        this.grpOptions.Controls.Add(this.chbMatchCase);
        this.grpOptions.Controls.Add(this.chbContains);
        this.grpOptions.Name = "grpOptions";
        this.grpOptions.TabStop = false;
        // 
        // chbExactMatch
        // 
        resources.ApplyResources(this.chbExactMatch, "chbExactMatch");
        this.chbExactMatch.Name = "chbExactMatch";
        this.chbExactMatch.UseVisualStyleBackColor = true;
        // 
        // chbMatchCase
        // 
        resources.ApplyResources(this.chbMatchCase, "chbMatchCase");
        this.chbMatchCase.Name = "chbMatchCase";
        this.chbMatchCase.UseVisualStyleBackColor = true;
        // 
        // chbContains
        // 
        resources.ApplyResources(this.chbContains, "chbContains");
        this.chbContains.Name = "chbContains";
        this.chbContains.UseVisualStyleBackColor = true;
        // 
        // btnReplaceNext
        // 
        resources.ApplyResources(this.btnReplaceNext, "btnReplaceNext");
        this.btnReplaceNext.Name = "btnReplaceNext";
        this.btnReplaceNext.UseVisualStyleBackColor = true;
        this.btnReplaceNext.Click += new System.EventHandler(this.btnReplaceNext_Click);
        // 
        // btnReplace
        // 
        resources.ApplyResources(this.btnFindNext, "btnReplace");
        this.btnFindNext.Name = "btnReplace";
        this.btnFindNext.UseVisualStyleBackColor = true;
        this.btnFindNext.Click += new System.EventHandler(this.btnFindNext_Click);
        // 
        // btnReplaceAll
        // 
        resources.ApplyResources(this.btnReplaceAll, "btnReplaceAll");
        this.btnReplaceAll.Name = "btnReplaceAll";
        this.btnReplaceAll.UseVisualStyleBackColor = true;
        this.btnReplaceAll.Click += new System.EventHandler(this.btnReplaceAll_Click);
        // 
        // grpLayers
        // 
        resources.ApplyResources(this.grpLayers, "grpLayers");
        this.grpLayers.Controls.Add(this.lblReadOnly);
        this.grpLayers.Controls.Add(this.lblReadOnlyCtrl);
        this.grpLayers.Controls.Add(this.fieldsCombobox);
        this.grpLayers.Controls.Add(this.lblLayerField);
        this.grpLayers.Controls.Add(this.lblLayer);
        this.grpLayers.Controls.Add(this.layersCombobox);
        this.grpLayers.Name = "grpLayers";
        this.grpLayers.TabStop = false;
        // 
        // lblReadOnly
        // 
        resources.ApplyResources(this.lblReadOnly, "lblReadOnly");
        this.lblReadOnly.ForeColor = System.Drawing.Color.Red;
        this.lblReadOnly.Name = "lblReadOnly";
        // 
        // lblReadOnlyCtrl
        // 
        resources.ApplyResources(this.lblReadOnlyCtrl, "lblReadOnlyCtrl");
        this.lblReadOnlyCtrl.ForeColor = System.Drawing.Color.Red;
        this.lblReadOnlyCtrl.Name = "lblReadOnlyCtrl";
        // 
        // fieldsCombobox
        // 
        resources.ApplyResources(this.fieldsCombobox, "fieldsCombobox");
        this.fieldsCombobox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.fieldsCombobox.FormattingEnabled = true;
        this.fieldsCombobox.Name = "fieldsCombobox";
        this.fieldsCombobox.SelectAllEnabled = false;
        this.fieldsCombobox.SelectedIndexChanged += new System.EventHandler(this.FieldsCombobox_SelectedIndexChanged);
        // 
        // lblField2
        // 
        resources.ApplyResources(this.lblLayerField, "lblField2");
        this.lblLayerField.Name = "lblField2";
        // 
        // lblVisibleInScele1
        // 
        resources.ApplyResources(this.lblLayer, "lblVisibleInScele1");
        this.lblLayer.Name = "lblVisibleInScele1";
        // 
        // layersCombobox
        // 
        resources.ApplyResources(this.layersCombobox, "layersCombobox");
        this.layersCombobox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.layersCombobox.FormattingEnabled = true;
        this.layersCombobox.Name = "layersCombobox";
        this.layersCombobox.SelectAllEnabled = false;
        // 
        // btnClose
        // 
        resources.ApplyResources(this.btnClose, "btnClose");
        this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        this.btnClose.Name = "btnClose";
        this.btnClose.UseVisualStyleBackColor = true;
        // 
        // FindReplaceForm
        // 
        this.AcceptButton = this.btnFindNext;
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.CancelButton = this.btnClose;
        this.Controls.Add(this.grpLayers);
        this.Controls.Add(this.btnReplaceAll);
        this.Controls.Add(this.btnFindNext);
        this.Controls.Add(this.btnClose);
        this.Controls.Add(this.btnReplaceNext);
        this.Controls.Add(this.grpOptions);
        this.Controls.Add(this.txtNewValue);
        this.Controls.Add(this.lblValue);
        this.Controls.Add(this.txtOldValue);
        this.Controls.Add(this.lblField);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "frmReplaceAllPropertyValues";
        this.ShowIcon = false;
        this.ShowInTaskbar = false;
        this.Load += new System.EventHandler(this.FindReplaceForm_Load);
        this.grpOptions.ResumeLayout(false);
        this.grpOptions.PerformLayout();
        this.grpLayers.ResumeLayout(false);
        this.grpLayers.PerformLayout();
        this.ResumeLayout(false);
        this.PerformLayout();

    }

    /// <summary>
    /// Replacing needs an editable table, non-empty search text, and either all fields or a
    /// writable selected field. Example: editable table, one field selected, field read-only,
    /// search text "abc": enabled is false. Editable must hold a value and the selected layer must
    /// be found, since both are dereferenced.
    /// </summary>
    private void UpdateControls()
    {
        FeatureLayer layer = LayerFromSelectedLayerName();
        lblReadOnly.Visible = !layer.FeatureTable.Editable.Value;
        bool enabled;
        if (fieldsCombobox.AllSelected)
        {
            enabled = layer.FeatureTable.Editable.Value && txtOldValue.Text.Length != 0;
        }
        else
        {
            enabled = layer.FeatureTable.Editable.Value && !fieldsCombobox.SelectedField.ReadOnly && txtOldValue.Text.Length != 0;
        }
        txtNewValue.Enabled = enabled;
        btnReplaceAll.Enabled = enabled;
        btnReplaceNext.Enabled = enabled;
        // Places the red warning labels. When both show they stack at 72 and 87, and a single one
        // sits at 80.
        if (lblReadOnly.Visible)
        {
            if (lblReadOnlyCtrl.Visible)
            {
                lblReadOnly.Top = 72;
                lblReadOnlyCtrl.Top = 87;
                return;
            }
            lblReadOnly.Top = 80;
            return;
        }
        if (lblReadOnlyCtrl.Visible)
        {
            lblReadOnlyCtrl.Top = 80;
        }
    }

    /// <summary>
    /// The owner's answer ends up in _layerVisible through OnLayerVisibilityRequested.
    /// </summary>
    private void RequestLayerVisibility()
    {
        OnLayerVisibilityRequested(this, new LayerVisibilityEventArgs(LayerFromSelectedLayerName()));
    }

    private void RequestValidatingPair()
    {
        KeyValueEventArgs e = new KeyValueEventArgs();
        OnPairRequested(this, e);
        // _validating is replaced even when no handler is attached, taking whatever the arguments
        // hold by default.
        _validating = e.GetPair();
    }

    private void RequestFields()
    {
        // _validatingProperties changes only when a handler answers. Otherwise it keeps its
        // previous list.
        OnFieldsRequested(this, new FieldsRequestEventArgs(LayerFromSelectedLayerName()));
    }

    private void btnFindNext_Click(object sender, EventArgs e)
    {
        FindNext();
    }

    private void btnReplaceAll_Click(object sender, EventArgs e)
    {
        // The form is hidden while the replacement runs. The six table events are relayed to this
        // form's subscribers and unsubscribed once the call returns.
        base.Hide();
        _featureTable.ReplaceAllPropertyValuesValidationStarted += OnValidationStarted;
        _featureTable.ReplaceAllPropertyValuesItemValidated += OnItemValidated;
        _featureTable.ReplaceAllPropertyValuesValidationEnded += OnValidationEnded;
        _featureTable.ReplaceAllPropertyValuesProcessStarted += OnProcessStarted;
        _featureTable.ReplaceAllPropertyValuesItemProcessed += OnItemProcessed;
        _featureTable.ReplaceAllPropertyValuesProcessEnded += OnProcessEnded;
        FeatureTablePropertyValidationCol result;
        // All fields, a visible layer and no exact match: only the owner's field list is searched.
        // All fields otherwise: the table searches every field. Single field: only that field is
        // searched.
        if (fieldsCombobox.AllSelected)
        {
            RequestLayerVisibility();

            if (!chbExactMatch.Checked && _layerVisible)
            {
                RequestFields();
                result = _featureTable.ReplaceAllPropertyValues(_validatingProperties, txtOldValue.Text, txtNewValue.Text, GetFindOptions(), true);
            }
            else
            {
                result = _featureTable.ReplaceAllPropertyValues(txtOldValue.Text, txtNewValue.Text, GetFindOptions(), true);
            }
        }
        else
        {
            result = _featureTable.ReplaceAllPropertyValues(SelectedField(), txtOldValue.Text, txtNewValue.Text, GetFindOptions(), true);
        }
        _featureTable.ReplaceAllPropertyValuesValidationStarted -= OnValidationStarted;
        _featureTable.ReplaceAllPropertyValuesItemValidated -= OnItemValidated;
        _featureTable.ReplaceAllPropertyValuesValidationEnded -= OnValidationEnded;
        _featureTable.ReplaceAllPropertyValuesProcessStarted -= OnProcessStarted;
        _featureTable.ReplaceAllPropertyValuesItemProcessed -= OnItemProcessed;
        _featureTable.ReplaceAllPropertyValuesProcessEnded -= OnProcessEnded;
        using (ValidationResults validationResults = new ValidationResults(result))
        {
            validationResults.ShowDialog(this);
            // When validation errors remain the dialog comes back so the user can adjust the
            // input. Otherwise it closes.
            if (result.HasValidationErrors())
            {
                base.Show();
            }
            else
            {
                base.Close();
            }
        }
    }

    private void btnReplaceNext_Click(object sender, EventArgs e)
    {
        RequestValidatingPair();
        // Key -1 means the owner reports no current item, so nothing is replaced and the search
        // just moves on.
        if (_validating.Key != -1)
        {
            Feature feature = _featureTable[_validating.Key];
            string fieldName = _validating.Value;
            if (feature.Properties.ContainsProperty(fieldName, true))
            {
                // The replacement happens only when the owner's pair equals the last match and the
                // property is writable. Example: _next (12,"NAME") and owner pair (12,"NAME") is
                // replaced; owner pair (13,"NAME") is skipped.
                if (!feature.Properties[fieldName].ReadOnly && _validating.Key != -1 && _validating.Key == _next.Key && _validating.Value == _next.Value)
                {
                    FeaturePropertyValidation fieldValidation = feature.ReplacePropertyValue(fieldName, txtOldValue.Text, txtNewValue.Text, GetFindOptions());
                    if (fieldValidation.ValidationResult == ValidationResultEnum.ValidationFailed)
                    {
                        OcMessageBox.Show(this, Resources.strNoReplacementWasSuccessful + Environment.NewLine + fieldValidation.Reason, Resources.strError, OcMessageBoxButtons.OK, OcMessageBoxIcon.Hand);
                    }
                    else if (fieldValidation.ValidationResult == ValidationResultEnum.WarningAdviced)
                    {
                        OcMessageBox.Show(this, Resources.strNoReplacementWasSuccessful + Environment.NewLine + fieldValidation.Reason, Resources.strWarning, OcMessageBoxButtons.OK, OcMessageBoxIcon.Exclamation);
                    }
                }
            }
        }
        // Runs in every case, so the button always advances to the next match.
        FindNext(true);
    }

    private string SelectedField()
    {
        return fieldsCombobox.SelectedField.Name;
    }

    private void LoadFeatureTable()
    {
        // _featureTable must be set first, because FillFields reads its fields.
        _featureTable = LayerFromSelectedLayerName().FeatureTable;
        FillFields();
    }

    private void FindReplaceForm_Load(object sender, EventArgs e)
    {
        // Find Next stays disabled until text is typed, through txtOldValue_TextChanged.
        btnReplaceAll.Enabled = false;
        btnReplaceNext.Enabled = false;
        btnFindNext.Enabled = false;
        // Key -1 makes the first FindNext start from feature 0.
        _next = new KeyValuePair<int, string>(-1, null);
        LoadFeatureTable();
        RequestLayerVisibility();
        chbExactMatch.Enabled = _layerVisible;
        UpdateControls();
    }

    /// <summary>
    /// Maps the two boxes to flags. Neither gives None, Match Case alone gives MatchCase, Contains
    /// alone gives WholeValue, and both give MatchCase|WholeValue. chbExactMatch is not part of
    /// these flags; it chooses the search route instead.
    /// </summary>
    private FindOptions GetFindOptions()
    {
        if (!chbContains.Checked && !chbMatchCase.Checked)
        {
            return FindOptions.None;
        }
        if (!chbContains.Checked && chbMatchCase.Checked)
        {
            return FindOptions.MatchCase;
        }
        if (chbContains.Checked && chbMatchCase.Checked)
        {
            return FindOptions.MatchCase | FindOptions.WholeValue;
        }
        if (chbContains.Checked)
        {
            return FindOptions.WholeValue;
        }
        return FindOptions.None;
    }

    private void FieldsCombobox_SelectedIndexChanged(object sender, EventArgs e)
    {
        UpdateControls();
    }

    private void layersCombobox_SelectedValueChanged(object sender, EventArgs e)
    {
        LoadFeatureTable();
        UpdateControls();
    }

    /// <summary>
    /// btnFindNext needs only search text, while the replace buttons also need a writable
    /// target. UpdateControls then applies the table's editable state on top.
    /// </summary>
    private void txtOldValue_TextChanged(object sender, EventArgs e)
    {
        btnFindNext.Enabled = (txtOldValue.Text.Length != 0);
        bool canReplace = txtOldValue.Text.Length != 0 && (fieldsCombobox.AllSelected || !fieldsCombobox.SelectedField.ReadOnly);
        btnReplaceAll.Enabled = canReplace;
        btnReplaceNext.Enabled = canReplace;
        UpdateControls();
    }

    private FeatureLayer LayerFromSelectedLayerName()
    {
        // Items in layersCombobox are (layer name, FieldList) pairs. A null SelectedItem cannot be
        // unboxed, so a layer must be selected.
        KeyValuePair<string, FieldList> selectedItem = (KeyValuePair<string, FieldList>)layersCombobox.SelectedItem;
        foreach (FeatureLayer item in _visibleInScaleFeatureLayers)
        {
            if (item.Name.Equals(selectedItem.Key))
            {
                return item;
            }
        }
        // Returned when the selected name is not among the visible layers. Callers dereference the
        // result.
        return null;
    }

    private void FindNext(bool forReplace = false)
    {
        int key = 0;
        string value = null;
        string text = txtOldValue.Text;
        if (_next.Key == -1)
        {
            _next = new KeyValuePair<int, string>(0, null);
        }
        // The all-fields route gets back the whole (index, field) pair from the table. The
        // single-field route gets back only an index and pairs it with the field name itself.
        if (fieldsCombobox.AllSelected)
        {
            RequestLayerVisibility();
            if (!chbExactMatch.Checked && _layerVisible)
            {
                RequestFields();
                _next = _featureTable.FindNextPropertyValue(_validatingProperties, text, _next.Key, _next.Value, GetFindOptions(), forReplace);
            }
            else
            {
                _next = _featureTable.FindNextPropertyValue(text, _next.Key, _next.Value, GetFindOptions(), forReplace);
            }
            key = _next.Key;
            value = _next.Value;
        }
        else
        {
            value = SelectedField();
            // After a fresh start (0, null) the search begins at row 0. After a match (5, "NAME")
            // it begins at row 6, so the same match is not returned again. forReplace is not
            // passed on this route.
            key = _featureTable.FindNextPropertyValue(value, text, _next.Value == null ? _next.Key : _next.Key + 1, GetFindOptions());
            // The match found is kept, as in the search over all fields, so that replace next
            // recognises it; the next search starts after it. A result of -1 starts it again from
            // the top.
            _next = new KeyValuePair<int, string>(key, value);
        }
        if (key == -1)
        {
            // No PropertyValueFound is raised. Because _next now has Key -1, the next call starts
            // again from row 0.
            OcMessageBox.Show(this, Resources.strYouHaveReachedTheEndOfTheTable, Resources.strInformation, OcMessageBoxButtons.OK, OcMessageBoxIcon.Asterisk);
            return;
        }
        OnPropertyValueFound(this, new PropertyValueFoundEventArgs(LayerFromSelectedLayerName(), key, value));
    }

    private void FillFields()
    {
        List<string> list = new List<string>();
        foreach (Field field in _featureTable.Fields)
        {
            // RequestFields is raised once per field, so each Contains test uses the owner's
            // latest answer.
            RequestFields();
            if (!_validatingProperties.Contains(field.Name))
            {
                continue;
            }
            list.Add(field.Name);
        }
        fieldsCombobox.SetFields(_featureTable.Fields, list.AsReadOnly());
        fieldsCombobox.SelectAllEnabled = true;
        lblReadOnlyCtrl.Visible = false;
        // The read-only notice shows when at least one field of the table is read-only.
        foreach (Field field in _featureTable.Fields)
        {
            if (field.ReadOnly)
            {
                lblReadOnlyCtrl.Visible = true;
                break;
            }
        }
        // With all fields selected, exact match follows layer visibility and starts unticked. With
        // a single field it is disabled, and ticked when that field is not in the owner's list.
        if (fieldsCombobox.AllSelected)
        {
            RequestLayerVisibility();
            chbExactMatch.Enabled = _layerVisible;
            chbExactMatch.Checked = false;
        }
        else
        {
            chbExactMatch.Enabled = false;
            RequestFields();
            chbExactMatch.Checked = !_validatingProperties.Contains(SelectedField());
        }
    }

    #endregion Private Methods
}
