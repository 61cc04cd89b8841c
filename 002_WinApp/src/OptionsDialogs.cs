/*
 * Builds the small modal dialogs that gather the options of the centroid, overlay and dissolve
 * tools. OptionsDialogBase supplies the OK and Cancel buttons and the window style. Each derived
 * dialog stacks its option controls from the top through AddOption and keeps them in readonly
 * fields. The caller fills the dialog first with layers or field lists, and with whether a
 * selection exists, then shows it. After OK it reads the choices back through the Get methods,
 * which only forward what the controls hold at that moment.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Forms;
using Zalnonor.DotNetMap.Data.Features;
using Zalnonor.DotNetMap.Map.Layers;
using Zalnonor.DotNetMap.UI.Forms;

/// <summary>
/// The base of the option dialogs FeatureGridPanel opens: OK and Cancel under the options.
/// </summary>
internal class OptionsDialogBase : Form
{
    internal OptionsDialogBase()
    {
        // Setting DialogResult on the buttons is what closes a modal dialog and returns OK or
        // Cancel, so no click handlers are needed.
        Button okButton = new Button { DialogResult = DialogResult.OK, Dock = DockStyle.Bottom, Name = "okButton" };
        Button cancelButton = new Button { DialogResult = DialogResult.Cancel, Dock = DockStyle.Bottom, Name = "cancelButton" };
        // Both buttons dock to the bottom. WinForms docks the Controls collection from its last
        // entry backwards, so the later-added Cancel button takes the bottom edge and OK sits just
        // above it.
        this.Controls.Add(okButton);
        this.Controls.Add(cancelButton);
        // Enter then acts as OK and Escape as Cancel.
        this.AcceptButton = okButton;
        this.CancelButton = cancelButton;
        this.FormBorderStyle = FormBorderStyle.FixedDialog;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.ShowIcon = false;
        this.ShowInTaskbar = false;
        this.StartPosition = FormStartPosition.CenterParent;
        this.ClientSize = new System.Drawing.Size(320, 260);
    }

    /// <summary>
    /// BringToFront moves the new control to the start of the Controls collection, which is docked
    /// last. Each option therefore lands below those added before it, and the options read top-down
    /// in the order of the AddOption calls. The same control is returned so the caller can keep it
    /// in a field.
    /// </summary>
    protected T AddOption<T>(T control) where T : Control
    {
        control.Dock = DockStyle.Top;
        this.Controls.Add(control);
        control.BringToFront();
        return control;
    }
}

/// <summary>The source of the centroids.</summary>
internal sealed class CentroidOptionsDialog : OptionsDialogBase
{
    private readonly FieldSelector2 source;

    internal CentroidOptionsDialog()
    {
        this.source = this.AddOption(new FieldSelector2 { Height = 90 });
    }

    internal void SetLayers(ReadOnlyCollection<FeatureLayer> layers)
    {
        this.source.SetSourceLayers(layers);
    }

    internal void SetSelectionAvailable(bool available)
    {
        this.source.EnableSelectionOption(available);
    }

    internal FieldSelector2.FeatureSource GetLayerKind()
    {
        return this.source.SourceLayerOption;
    }

    internal string GetLayerName()
    {
        return this.source.SelectedLayerName;
    }
}

/// <summary>The two sources of the overlay (the first may be the selection) and the overlay mode.</summary>
internal sealed class OverlayOptionsDialog : OptionsDialogBase
{
    private readonly FieldSelector2 first;
    private readonly FieldSelector2 second;
    private readonly ComboBox mode;

    internal OverlayOptionsDialog()
    {
        this.first = this.AddOption(new FieldSelector2 { Height = 90 });
        this.second = this.AddOption(new FieldSelector2 { Height = 90 });
        // The list holds every value of OverlayMode in declaration order, so GetOverlayMode can
        // cast the selected item straight back to the enum.
        this.mode = this.AddOption(new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, DataSource = Enum.GetValues(typeof(OverlayMode)) });
    }

    internal void SetLayers(ReadOnlyCollection<FeatureLayer> layers)
    {
        this.first.SetSourceLayers(layers);
        this.second.SetSourceLayers(layers);
    }

    /// <summary>
    /// EnableSelectionOption is called only on the first selector; the second is never offered the
    /// selection here.
    /// </summary>
    internal void SetSelectionAvailable(bool selectionAvailable)
    {
        this.first.EnableSelectionOption(selectionAvailable);
    }

    internal FieldSelector2.FeatureSource GetFirstLayerKind()
    {
        return this.first.SourceLayerOption;
    }

    internal string GetFirstLayerName()
    {
        return this.first.SelectedLayerName;
    }

    internal FieldSelector2.FeatureSource GetSecondLayerKind()
    {
        return this.second.SourceLayerOption;
    }

    internal string GetSecondLayerName()
    {
        return this.second.SelectedLayerName;
    }

    internal OverlayMode GetOverlayMode()
    {
        return (OverlayMode)this.mode.SelectedItem;
    }
}

/// <summary>
/// The layer to dissolve, the field whose values group the features ("*" for one group), the fields
/// summed per group and whether the merged geometries stay multipart.
/// </summary>
internal sealed class DissolveOptionsDialog : OptionsDialogBase
{
    private readonly FieldsGroupsByNameSelector layers;
    private readonly FieldSelector dissolveField;
    private readonly CheckedListBox summaryFields;
    private readonly CheckBox multipart;

    internal DissolveOptionsDialog()
    {
        // Each item is a KeyValuePair of layer name and FieldList, as loaded by SetFieldLists;
        // GetLayerName and OnLayerChanged cast SelectedItem back to that type.
        this.layers = this.AddOption(new FieldsGroupsByNameSelector { DropDownStyle = ComboBoxStyle.DropDownList });
        this.dissolveField = this.AddOption(new FieldSelector { DropDownStyle = ComboBoxStyle.DropDownList, SelectAllEnabled = true });
        // Items are Field objects shown by their Name; CheckOnClick checks a row with a single
        // click.
        this.summaryFields = this.AddOption(new CheckedListBox { CheckOnClick = true, DisplayMember = "Name", Height = 80 });
        // Starts checked, so merged geometries stay multipart unless the user clears it.
        this.multipart = this.AddOption(new CheckBox { Checked = true });
        // Changing the layer rebuilds both field controls from that layer's fields.
        this.layers.SelectedIndexChanged += this.OnLayerChanged;
    }

    internal void SetFieldLists(IEnumerable<KeyValuePair<string, FieldList>> fieldLists)
    {
        // The pairs become the layer items; the field controls are filled only when a layer
        // becomes selected, through OnLayerChanged.
        this.layers.LoadObjects(null, fieldLists);
    }

    internal string GetLayerName()
    {
        // Null when no layer is selected.
        return this.layers.SelectedItem == null ? null : ((KeyValuePair<string, FieldList>)this.layers.SelectedItem).Key;
    }

    internal string GetDissolveField()
    {
        return this.dissolveField.SelectedField == null ? null : this.dissolveField.SelectedField.Name;
    }

    /// <summary>
    /// Returns the names of the checked fields in list order; the collection is empty, not null,
    /// when none is checked.
    /// </summary>
    internal ReadOnlyCollection<string> GetSummaryFields()
    {
        List<string> names = new List<string>();
        foreach (Field field in this.summaryFields.CheckedItems)
        {
            names.Add(field.Name);
        }
        return names.AsReadOnly();
    }

    internal bool GetMultipartMode()
    {
        return this.multipart.Checked;
    }

    /// <summary>
    /// With no layer selected, an empty FieldList clears both controls. Checks in the summary list
    /// are lost on every layer change because the list is rebuilt.
    /// </summary>
    private void OnLayerChanged(object sender, EventArgs e)
    {
        FieldList fields = this.layers.SelectedItem == null ? new FieldList() : ((KeyValuePair<string, FieldList>)this.layers.SelectedItem).Value;
        this.dissolveField.SetFields(fields, null);
        this.summaryFields.Items.Clear();
        foreach (Field field in fields)
        {
            this.summaryFields.Items.Add(field);
        }
    }
}
