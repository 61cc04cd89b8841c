// Stand-in for the vendor's GIS library (Zalnonor.DotNetMap): the layer tree of a map control.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Zalnonor.Common.UI.Controls;
using Zalnonor.DotNetMap.Map.Layers;

namespace Zalnonor.DotNetMap.UI.Forms
{
    /// <summary>A node of the layer tree, showing one layer.</summary>
    public class LayerNode : OcTreeNode
    {
        public LayerNode(Layer layer) : base(layer.Name)
        {
            this.Layer = layer;
            this.Checked = layer.Visible;
        }

        public Layer Layer { get; private set; }

        public bool IsDirty { get; set; }
    }

    /// <summary>
    /// Lists the render layers of the current map control, top layer first; the check box of a
    /// node is the layer's visibility and the selected node its selected layer. The tree is built
    /// again whenever the map's layers, or their order, name or visibility, change.
    /// </summary>
    public class LayerControl : TreeView
    {
        private readonly Dictionary<int, Font> fonts = new Dictionary<int, Font>();
        private readonly List<RenderLayer> watched = new List<RenderLayer>();
        private MapControl mapControl;
        private bool building;

        public LayerControl()
        {
            this.CheckBoxes = true;
        }

        public event EventHandler MapControlChanged;

        public event EventHandler TreeStructureChanged;

        public event EventHandler<TreeViewEventArgs> LayerNodeAdded;

        public bool CheckBoxesOnPriorityMode { get; set; }

        public LayerTreeType CurrentTreeType { get; set; }

        public bool ShowMapNode { get; set; }

        public MapControl CurrentMapControl
        {
            get { return this.mapControl; }
            set
            {
                if (this.mapControl != null)
                {
                    this.mapControl.LayersChanged -= this.OnMapLayersChanged;
                }
                this.mapControl = value;
                if (this.mapControl != null)
                {
                    this.mapControl.LayersChanged += this.OnMapLayersChanged;
                }
                this.Rebuild();
                this.MapControlChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public Layer SelectedLayer
        {
            get { return (this.SelectedNode as LayerNode)?.Layer; }
            set
            {
                foreach (LayerNode node in this.Nodes)
                {
                    if (value != null && node.Layer.Id == value.Id)
                    {
                        this.SelectedNode = node;
                        return;
                    }
                }
            }
        }

        /// <summary>Registers the font drawn for nodes whose FontStyle is the given number.</summary>
        public void SetFontStyle(int style, Font font)
        {
            this.fonts[style] = font;
        }

        public void SetLayerIsDirty(Guid layerId, bool isDirty)
        {
            foreach (LayerNode node in this.Nodes)
            {
                if (node.Layer.Id == layerId)
                {
                    node.IsDirty = isDirty;
                    this.Invalidate();
                }
            }
        }

        private void OnMapLayersChanged(object sender, EventArgs e)
        {
            this.Rebuild();
        }

        private void OnLayerChanged(object sender, EventArgs e)
        {
            this.Rebuild();
        }

        private void Rebuild()
        {
            Layer selected = this.SelectedLayer;
            foreach (RenderLayer layer in this.watched)
            {
                layer.NameChanged -= this.OnLayerChanged;
                layer.VisibilityChanged -= this.OnLayerChanged;
                layer.PriorityChanged -= this.OnLayerChanged;
            }
            this.watched.Clear();
            this.building = true;
            this.BeginUpdate();
            try
            {
                // Removing the selected node would select (and report) another layer of the old nodes.
                this.SelectedNode = null;
                this.Nodes.Clear();
                if (this.mapControl != null)
                {
                    IList<RenderLayer> layers = this.mapControl.RenderLayers;
                    for (int i = layers.Count - 1; i >= 0; i--)
                    {
                        RenderLayer layer = layers[i];
                        LayerNode node = new LayerNode(layer);
                        this.Nodes.Add(node);
                        layer.NameChanged += this.OnLayerChanged;
                        layer.VisibilityChanged += this.OnLayerChanged;
                        layer.PriorityChanged += this.OnLayerChanged;
                        this.watched.Add(layer);
                        this.LayerNodeAdded?.Invoke(this, new TreeViewEventArgs(node));
                    }
                }
            }
            finally
            {
                this.EndUpdate();
                this.building = false;
            }
            this.SelectedLayer = selected;
            this.TreeStructureChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// A new handle keeps the selected layer: Mono's TreeView would select again the node chosen
        /// before its first handle (since rebuilt away, or another layer).
        /// </summary>
        protected override void OnBeforeSelect(TreeViewCancelEventArgs e)
        {
            e.Cancel = this.RecreatingHandle;
            base.OnBeforeSelect(e);
        }

        protected override void OnAfterCheck(TreeViewEventArgs e)
        {
            base.OnAfterCheck(e);
            LayerNode node = e.Node as LayerNode;
            if (!this.building && node != null && node.Layer.Visible != node.Checked)
            {
                node.Layer.Visible = node.Checked;
                // A cancelled change leaves the layer as it was, and so the check box.
                if (node.Layer.Visible != node.Checked)
                {
                    this.building = true;
                    node.Checked = node.Layer.Visible;
                    this.building = false;
                }
                this.mapControl?.Invalidate();
            }
        }

        protected override void OnDrawNode(DrawTreeNodeEventArgs e)
        {
            LayerNode node = e.Node as LayerNode;
            Font font;
            if (node == null || !this.fonts.TryGetValue(node.FontStyle, out font))
            {
                font = this.Font;
            }
            bool selected = (e.State & TreeNodeStates.Selected) != 0;
            Color color = selected ? SystemColors.HighlightText : this.ForeColor;
            if (selected)
            {
                e.Graphics.FillRectangle(SystemBrushes.Highlight, e.Bounds);
            }
            string text = e.Node.Text + (node != null && node.IsDirty ? " *" : string.Empty);
            TextRenderer.DrawText(e.Graphics, text, font, e.Bounds.Location, color);
        }
    }
}
