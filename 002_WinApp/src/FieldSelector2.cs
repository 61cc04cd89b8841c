using System;
using System.Collections.ObjectModel;
using System.Windows.Forms;
using Zalnonor.DotNetMap.Map.Layers;

/// <summary>
/// Picks the features a tool works on: the current selection of the map, or a whole layer by name.
/// QueryChanged is raised when the choice changes.
/// </summary>
public class FieldSelector2 : UserControl
{
    private readonly RadioButton selectionOption = new RadioButton { Dock = DockStyle.Top, Enabled = false };
    private readonly RadioButton layerOption = new RadioButton { Dock = DockStyle.Top, Checked = true };
    private readonly ComboBox layers = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Dock = DockStyle.Top };

    public enum FeatureSource
    {
        SelectedFeatures,
        Layer
    }

    public event EventHandler<EventArgs> QueryChanged;

    public FieldSelector2()
    {
        this.Controls.Add(this.layers);
        this.Controls.Add(this.layerOption);
        this.Controls.Add(this.selectionOption);
        this.selectionOption.CheckedChanged += this.OnChoiceChanged;
        this.layers.SelectedIndexChanged += this.OnChoiceChanged;
    }

    public FeatureSource SourceLayerOption
    {
        get { return this.selectionOption.Checked ? FeatureSource.SelectedFeatures : FeatureSource.Layer; }
    }

    /// <summary>The chosen layer's name; null when the selection is the source or no layer is listed.</summary>
    public string SelectedLayerName
    {
        get { return this.selectionOption.Checked ? null : this.layers.SelectedItem as string; }
        set { this.layers.SelectedItem = value; }
    }

    public void SetSourceLayers(ReadOnlyCollection<FeatureLayer> sourceLayers)
    {
        this.layers.Items.Clear();
        foreach (FeatureLayer layer in sourceLayers)
        {
            this.layers.Items.Add(layer.Name);
        }
        this.layers.SelectedIndex = this.layers.Items.Count > 0 ? 0 : -1;
    }

    /// <summary>Offers the selection as source only when enabled (something is selected), and then takes it.</summary>
    public void EnableSelectionOption(bool enable)
    {
        this.selectionOption.Enabled = enable;
        this.selectionOption.Checked = enable;
        this.layerOption.Checked = !enable;
    }

    private void OnChoiceChanged(object sender, EventArgs e)
    {
        this.layers.Enabled = this.layerOption.Checked;
        if (this.QueryChanged != null)
        {
            this.QueryChanged(this, EventArgs.Empty);
        }
    }
}
