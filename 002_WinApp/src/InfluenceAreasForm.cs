/*
 * Dialog for choosing the source of influence areas: a FieldSelector2 receives the layer list and
 * reports the source kind and layer name, an InfluenceAreasOptions control sits beside it, and OK
 * and Cancel end the form through their DialogResult values. It keeps no workspace and handles no
 * QueryChanged event. LayerCancelEventArgs is cancelable event data carrying a layer's Guid and
 * its ConnectedLayer.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Forms;
using Zalnonor.SpatialManager.Common;
using Zalnonor.SpatialManager.Common.UI.Controls;
using Zalnonor.DotNetMap.Map.Layers;
using Zalnonor.DotNetMap.UI.Forms;

public sealed class InfluenceAreasForm : Form
{
    private IContainer components;
    private Button cancelButton;
    private Button okButton;
    private AppHeader appHeader1;
    private FieldSelector2 sourceSelector;
    private InfluenceAreasOptions influenceAreasOptions;

    public InfluenceAreasForm()
    {
        // InitializeComponent creates appHeader1, so it must run before the header is configured.
        InitializeComponent();
        this.appHeader1.AppName = ApplicationNames.Spm;
        this.appHeader1.SectionImage = AppHeader.SectionImageType.InfluenceAreas;
    }

    public void SetLayers(ReadOnlyCollection<FeatureLayer> layers)
    {
        this.sourceSelector.SetSourceLayers(layers);
    }

    public FieldSelector2.FeatureSource GetLayerKind()
    {
        return this.sourceSelector.SourceLayerOption;
    }

    public string GetLayerName()
    {
        return this.sourceSelector.SelectedLayerName;
    }

    /// <summary>
    /// The flag only turns the source selector's selection option on or off.
    /// </summary>
    public void SetSelectionAvailable(bool available)
    {
        this.sourceSelector.EnableSelectionOption(available);
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && this.components != null)
        {
            this.components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// The options control is added to the form directly, not inside a group box, and no selector
    /// events are wired.
    /// </summary>
    private void InitializeComponent()
    {
        ComponentResourceManager resources = new ComponentResourceManager(typeof(InfluenceAreasForm));
        this.cancelButton = new Button();
        this.okButton = new Button();
        this.appHeader1 = new AppHeader();
        this.sourceSelector = new FieldSelector2();
        this.influenceAreasOptions = new InfluenceAreasOptions();
        this.SuspendLayout();
        resources.ApplyResources(this.cancelButton, StringTable.ctw(-2106692812));
        this.cancelButton.DialogResult = DialogResult.Cancel;
        this.cancelButton.Name = StringTable.ctw(-2106692812);
        this.cancelButton.UseVisualStyleBackColor = true;
        resources.ApplyResources(this.okButton, StringTable.ctw(-2106692828));
        this.okButton.DialogResult = DialogResult.OK;
        this.okButton.Name = StringTable.ctw(-2106692828);
        this.okButton.UseVisualStyleBackColor = true;
        resources.ApplyResources(this.appHeader1, StringTable.ctw(-2106692776));
        this.appHeader1.Name = StringTable.ctw(-2106692776);
        resources.ApplyResources(this.sourceSelector, StringTable.ctw(-2106692792));
        this.sourceSelector.Name = StringTable.ctw(-2106692792);
        resources.ApplyResources(this.influenceAreasOptions, StringTable.ctw(-2106690195));
        this.influenceAreasOptions.Name = StringTable.ctw(-2106690195);
        resources.ApplyResources(this, StringTable.ctw(-2106698904));
        this.AutoScaleMode = AutoScaleMode.Font;
        this.Controls.Add(this.influenceAreasOptions);
        this.Controls.Add(this.sourceSelector);
        this.Controls.Add(this.appHeader1);
        this.Controls.Add(this.okButton);
        this.Controls.Add(this.cancelButton);
        this.FormBorderStyle = FormBorderStyle.FixedSingle;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = StringTable.ctw(-2106690159);
        this.ShowIcon = false;
        this.ShowInTaskbar = false;
        this.ResumeLayout(false);
    }
}

/// <summary>
/// Both values are fixed at construction and exposed only through the internal getters.
/// </summary>
internal sealed class LayerCancelEventArgs : CancelEventArgs
{
    private Guid layerId;
    private ConnectedLayer layer;

    internal LayerCancelEventArgs(Guid layerId, ConnectedLayer layer)
    {
        this.layerId = layerId;
        this.layer = layer;
    }

    internal Guid GetId() { return this.layerId; }
    internal ConnectedLayer GetLayer() { return this.layer; }
}
