/*
 * Dialog that gathers buffer settings: a source, either a layer or the current selection, picked
 * in a FieldSelector2, plus the distance, distance factor, distance field, end-cap and join styles
 * and dissolve flag held by an embedded BufferOptions control. The getters pass straight through
 * to those two controls. When the selector raises QueryChanged, the handler copies the chosen
 * source's fields into BufferOptions, taking them from the workspace's selected-feature table or
 * from the named layer's feature table. OK and Cancel end the form through their DialogResult
 * values.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Forms;
using Zalnonor.SpatialManager.Common;
using Zalnonor.SpatialManager.Common.UI.Controls;
using Zalnonor.DotNetMap.Data.Features;
using Zalnonor.DotNetMap.Map.Layers;
using Zalnonor.DotNetMap.UI.Forms;

public sealed class BufferForm : Form
{
    private MapWorkspaceControl workspace;
    private IContainer components;
    private BufferOptions bufferOptions;
    private Button cancelButton;
    private Button okButton;
    private AppHeader appHeader1;
    private FieldSelector2 sourceSelector;
    private GroupBox groupBox1;

    /// <summary>
    /// workspace is used later to look up layers and the current selection; it must not be null when
    /// the source changes.
    /// </summary>
    public BufferForm(MapWorkspaceControl workspace)
    {
        // InitializeComponent has to run before the header properties are set, because it is what
        // creates appHeader1.
        this.InitializeComponent();
        this.appHeader1.AppName = ApplicationNames.Spm;
        this.appHeader1.SectionImage = AppHeader.SectionImageType.Buffer;
        this.workspace = workspace;
    }

    /// <summary>
    /// Each getter reads the option control's current value, so it reflects whatever the user left
    /// in the dialog when it closed.
    /// </summary>
    public bool GetDissolve()
    {
        return this.bufferOptions.Dissolve;
    }

    public double GetDistance()
    {
        return this.bufferOptions.Distance;
    }

    public double GetDistanceFactor()
    {
        return this.bufferOptions.DistanceFactor;
    }

    public Zalnonor.DotNetMap.Geometries.Geometry.BufferEndCapStyle GetEndCapStyle()
    {
        return this.bufferOptions.EndCapStyle;
    }
    public Zalnonor.DotNetMap.Geometries.Geometry.BufferJoinStyle GetJoinStyle()
    {
        return this.bufferOptions.JoinStyle;
    }
    public string GetFieldForDistance()
    {
        return this.bufferOptions.FieldForDistance;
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

    public void SetSourceUnits(Zalnonor.DotNetMap.Geometries.Measurement.LengthUnitsEnum unit)
    {
        this.bufferOptions.SourceUnits = unit;
    }

    public void SetSelectionAvailable(bool available)
    {
        this.sourceSelector.EnableSelectionOption(available);
    }

    // When the source is changed, update the fields in buffer options form. in order to be able to buffer using a field distance.
    private void sourceSelector_QueryChanged(object sender, EventArgs e)
    {
        // The selection branch ignores any layer name and returns early, so each change applies
        // exactly one field source.
        if (this.sourceSelector.SourceLayerOption == FieldSelector2.FeatureSource.SelectedFeatures)
        {
            this.bufferOptions.Fields = this.workspace.CreateSelectedTable().Fields;
            return;
        }
        string layerName = this.sourceSelector.SelectedLayerName;
        // With a null or empty layer name, the previous field list is left in place.
        if (!string.IsNullOrEmpty(layerName))
        {
            ConnectedLayer source = this.workspace.FindSourceByName(layerName);
            // The layer's table is cast to FeatureTable to reach its Fields, which feed the
            // distance-by-field choice.
            this.bufferOptions.Fields = ((FeatureTable)source.GetLayer().FeatureTable).Fields;
        }
    }

    /// <summary>
    /// The null check lets disposal go ahead when no component container was created.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && this.components != null)
        {
            this.components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Controls are built between SuspendLayout and ResumeLayout so layout runs once; the
    /// QueryChanged subscription made here is what ties source changes to the field refresh.
    /// </summary>
    private void InitializeComponent()
    {
        ComponentResourceManager resources = new ComponentResourceManager(typeof(BufferForm));
        this.bufferOptions = new BufferOptions();
        this.cancelButton = new Button();
        this.okButton = new Button();
        this.appHeader1 = new AppHeader();
        this.sourceSelector = new FieldSelector2();
        this.groupBox1 = new GroupBox();
        this.groupBox1.SuspendLayout();
        this.SuspendLayout();
        resources.ApplyResources(this.bufferOptions, StringTable.ctw(-2106692856));
        this.bufferOptions.Name = StringTable.ctw(-2106692856);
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
        this.sourceSelector.QueryChanged += new EventHandler<EventArgs>(this.sourceSelector_QueryChanged);
        resources.ApplyResources(this.groupBox1, StringTable.ctw(-2106692758));
        this.groupBox1.Controls.Add(this.bufferOptions);
        this.groupBox1.Name = StringTable.ctw(-2106692758);
        this.groupBox1.TabStop = false;
        resources.ApplyResources(this, StringTable.ctw(-2106698904));
        this.AutoScaleMode = AutoScaleMode.Font;
        this.Controls.Add(this.groupBox1);
        this.Controls.Add(this.sourceSelector);
        this.Controls.Add(this.appHeader1);
        this.Controls.Add(this.okButton);
        this.Controls.Add(this.cancelButton);
        this.FormBorderStyle = FormBorderStyle.FixedSingle;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = StringTable.ctw(-2106692710);
        this.ShowIcon = false;
        this.ShowInTaskbar = false;
        this.groupBox1.ResumeLayout(false);
        this.ResumeLayout(false);
    }
}
