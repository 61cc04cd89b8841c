// Stand-in for the commercial DevComponents DotNetBar library: the ToolStrip that shows a list of items, and ItemPanel.
namespace DevComponents.DotNetBar
{
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>Shows a list of items as ToolStrip items; rebuilt when the list changes.</summary>
    internal sealed class ItemStrip : ToolStrip
    {
        /// <summary>A control that shows its items through a strip.</summary>
        internal interface IHost
        {
            ItemStrip Strip { get; }
        }

        private readonly IList<BaseItem> source;
        private bool built;

        internal ItemStrip(IList<BaseItem> source, eOrientation orientation, bool multiLine)
        {
            this.source = source;
            this.GripStyle = ToolStripGripStyle.Hidden;
            this.CanOverflow = false;
            this.Dock = DockStyle.None;
            this.AutoSize = true;
            this.RenderMode = ToolStripRenderMode.System;
            this.LayoutStyle = orientation == eOrientation.Vertical ? ToolStripLayoutStyle.VerticalStackWithOverflow : (multiLine ? ToolStripLayoutStyle.Flow : ToolStripLayoutStyle.HorizontalStackWithOverflow);
        }

        internal static void Fill(ToolStripItemCollection target, IEnumerable<BaseItem> items)
        {
            target.Clear();
            foreach (BaseItem item in items)
            {
                target.Add(item.GetView());
            }
        }

        internal void Rebuild()
        {
            this.built = true;
            this.SuspendLayout();
            Fill(this.Items, this.source);
            this.ResumeLayout(true);
            if (this.Dock == DockStyle.None)
            {
                this.Size = this.GetPreferredSize(Size.Empty);
            }
            for (Control p = this.Parent; p != null; p = p.Parent)
            {
                p.PerformLayout();
            }
        }

        /// <summary>Rebuilds only once the strip was built, else on its first showing.</summary>
        internal void Changed()
        {
            if (this.built)
            {
                this.Rebuild();
            }
        }

        protected override void OnHandleCreated(System.EventArgs e)
        {
            base.OnHandleCreated(e);
            if (!this.built)
            {
                this.Rebuild();
            }
        }
    }

    /// <summary>A panel that lays out items.</summary>
    public class ItemPanel : Control, ItemStrip.IHost
    {
        private readonly ItemStrip strip;

        public ItemPanel()
        {
            this.Items = new ItemList<BaseItem>(i => { i.ContainerControl = this; this.strip?.Changed(); }, i => { i.ContainerControl = null; this.strip.Changed(); });
            this.strip = new ItemStrip(this.Items, eOrientation.Vertical, false) { Dock = DockStyle.Fill };
            this.Controls.Add(this.strip);
        }

        public ItemList<BaseItem> Items { get; }
        /// <summary>
        /// BackgroundStyle is created but never read, so this panel paints nothing from it, unlike
        /// DotNetBar's ItemPanel, which draws its background and border from this style.
        /// </summary>
        public ElementStyle BackgroundStyle { get; } = new ElementStyle();
        public bool ContainerControlProcessDialogKey { get; set; }
        public string LicenseKey { get; set; }

        public eOrientation LayoutOrientation
        {
            get { return this.strip.LayoutStyle == ToolStripLayoutStyle.VerticalStackWithOverflow ? eOrientation.Vertical : eOrientation.Horizontal; }
            set { this.strip.LayoutStyle = value == eOrientation.Vertical ? ToolStripLayoutStyle.VerticalStackWithOverflow : ToolStripLayoutStyle.HorizontalStackWithOverflow; }
        }

        ItemStrip ItemStrip.IHost.Strip => this.strip;
    }
}
