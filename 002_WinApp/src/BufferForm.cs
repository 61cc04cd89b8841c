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
    private MapWorkspaceControl ownerMapForm;
    private IContainer components;
    private BufferOptions bufferOptionsCtrl1;
    private Button cancelButton;
    private Button okButton;
    private AppHeader appHeader1;
    private FieldSelector2 sourceLayerCtrl1;
    private GroupBox groupBox1;

    /// <summary>
    /// mapForm is used later to look up layers and the current selection; it must not be null when
    /// the source changes.
    /// </summary>
    public BufferForm(MapWorkspaceControl mapForm)
    {
        this.InitializeComponent();
        this.appHeader1.AppName = ApplicationNames.Spm;
        this.appHeader1.SectionImage = AppHeader.SectionImageType.Buffer;
        this.ownerMapForm = mapForm;
    }

    public bool GetDissolve()
    {
        return this.bufferOptionsCtrl1.Dissolve;
    }

    public double GetDistance()
    {
        return this.bufferOptionsCtrl1.Distance;
    }

    public double GetDistanceFactor()
    {
        return this.bufferOptionsCtrl1.DistanceFactor;
    }

    public Zalnonor.DotNetMap.Geometries.Geometry.BufferEndCapStyle GetEndCapStyle()
    {
        return this.bufferOptionsCtrl1.EndCapStyle;
    }
    public Zalnonor.DotNetMap.Geometries.Geometry.BufferJoinStyle GetJoinStyle()
    {
        return this.bufferOptionsCtrl1.JoinStyle;
    }
    public string GetFieldForDistance()
    {
        return this.bufferOptionsCtrl1.FieldForDistance;
    }
    public void SetLayers(ReadOnlyCollection<FeatureLayer> layers)
    {
        this.sourceLayerCtrl1.SetSourceLayers(layers);
    }

    public FieldSelector2.FeatureSource GetLayerKind()
    {
        return this.sourceLayerCtrl1.SourceLayerOption;
    }

    public string GetLayerName()
    {
        return this.sourceLayerCtrl1.SelectedLayerName;
    }

    public void SetSourceUnits(Zalnonor.DotNetMap.Geometries.Measurement.LengthUnitsEnum unit)
    {
        this.bufferOptionsCtrl1.SourceUnits = unit;
    }

    public void SetSelectionAvailable(bool available)
    {
        this.sourceLayerCtrl1.EnableSelectionOption(available);
    }

    // When the source is changed, update the fields in buffer options form. in order to be able to buffer using a field distance.
    private void sourceLayerCtrl1_QueryChanged(object sender, EventArgs e)
    {
        FeatureTable ft;
        // For the current-selection source, fields come from a table built from the selection, not
        // from a named layer.
        if (this.sourceLayerCtrl1.SourceLayerOption == FieldSelector2.FeatureSource.SelectedFeatures)
        {
            ft = this.ownerMapForm.CreateSelectedTable();
            this.bufferOptionsCtrl1.Fields = ft.Fields;
            return;
        }
        string layerName = this.sourceLayerCtrl1.SelectedLayerName;
        // If no layer is selected, the field list is left as it was.
        if (!string.IsNullOrEmpty(layerName))
        {
            // Assumes the name resolves to a layer whose FeatureTable is a FeatureTable.
            ConnectedLayer source = this.ownerMapForm.FindSourceByName(layerName);
            this.bufferOptionsCtrl1.Fields = ((FeatureTable)source.GetLayer().FeatureTable).Fields;
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && this.components != null)
        {
            this.components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        ComponentResourceManager resources = new ComponentResourceManager(typeof(BufferForm));
        this.bufferOptionsCtrl1 = new BufferOptions();
        this.cancelButton = new Button();
        this.okButton = new Button();
        this.appHeader1 = new AppHeader();
        this.sourceLayerCtrl1 = new FieldSelector2();
        this.groupBox1 = new GroupBox();
        this.groupBox1.SuspendLayout();
        this.SuspendLayout();
        resources.ApplyResources(this.bufferOptionsCtrl1, StringTable.ctw(-2106692856));
        this.bufferOptionsCtrl1.Name = StringTable.ctw(-2106692856);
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
        resources.ApplyResources(this.sourceLayerCtrl1, StringTable.ctw(-2106692792));
        this.sourceLayerCtrl1.Name = StringTable.ctw(-2106692792);
        this.sourceLayerCtrl1.QueryChanged += new EventHandler<EventArgs>(this.sourceLayerCtrl1_QueryChanged);
        resources.ApplyResources(this.groupBox1, StringTable.ctw(-2106692758));
        this.groupBox1.Controls.Add(this.bufferOptionsCtrl1);
        this.groupBox1.Name = StringTable.ctw(-2106692758);
        this.groupBox1.TabStop = false;
        resources.ApplyResources(this, StringTable.ctw(-2106698904));
        this.AutoScaleMode = AutoScaleMode.Font;
        this.Controls.Add(this.groupBox1);
        this.Controls.Add(this.sourceLayerCtrl1);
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
