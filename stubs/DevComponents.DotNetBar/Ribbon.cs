// Stand-in for the commercial DevComponents DotNetBar library: forms, ribbon, ribbon tabs and ribbon bars.
namespace DevComponents.DotNetBar
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Adds nothing to Form, so these windows keep the system frame instead of the Office-styled
    /// frame that DotNetBar draws.
    /// </summary>
    public class Office2007Form : Form
    {
    }

    /// <summary>
    /// Adds nothing to Form either. The ribbon is neither drawn into the title bar nor given the
    /// styled frame of DotNetBar's ribbon form.
    /// </summary>
    public class Office2007RibbonForm : Form
    {
    }

    /// <summary>Holds the application style.</summary>
    public class StyleManager : Component
    {
        public StyleManager(IContainer container)
        {
            container.Add(this);
        }

        /// <summary>
        /// The style is only stored here, and setting it restyles nothing, while DotNetBar's
        /// StyleManager applies the chosen style across the application.
        /// </summary>
        public eStyle ManagerStyle { get; set; }
    }

    /// <summary>
    /// The ribbon: a row of tabs (its Items) above the panel of the selected tab. Its panels are
    /// added to Controls.
    /// </summary>
    public class RibbonControl : Control, ItemStrip.IHost
    {
        private readonly ItemStrip header;
        private RibbonTabItem selected;

        public RibbonControl()
        {
            this.Items = new ItemList<BaseItem>(i => { i.ContainerControl = this; this.header?.Changed(); }, i => { i.ContainerControl = null; this.header.Changed(); });
            this.header = new ItemStrip(this.Items, eOrientation.Horizontal, false) { Dock = DockStyle.Top };
            this.Controls.Add(this.header);
            this.Dock = DockStyle.Top;
        }

        protected override Size DefaultSize => new Size(400, 130);

        public ItemList<BaseItem> Items { get; }
        /// <summary>
        /// This list has no change callbacks, and RibbonTabItem.Group is never read, so no group
        /// captions appear over the tabs as they do in DotNetBar's ribbon.
        /// </summary>
        public ItemList<RibbonTabItemGroup> TabGroups { get; } = new ItemList<RibbonTabItemGroup>(null, null);

        public event EventHandler SelectedRibbonTabChanged;

        public RibbonTabItem SelectedRibbonTabItem
        {
            get { return this.selected; }
            set
            {
                if (value == this.selected)
                {
                    return;
                }
                this.selected = value;
                foreach (BaseItem item in this.Items)
                {
                    if (item is RibbonTabItem tab)
                    {
                        tab.SetChecked(tab == value);
                    }
                }
                this.SelectedRibbonTabChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        ItemStrip ItemStrip.IHost.Strip => this.header;

        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            if (this.selected == null)
            {
                foreach (BaseItem item in this.Items)
                {
                    if (item is RibbonTabItem tab && item.Visible)
                    {
                        this.SelectedRibbonTabItem = tab;
                        break;
                    }
                }
            }
        }
    }

    /// <summary>A ribbon tab; selecting it shows its Panel.</summary>
    public class RibbonTabItem : BaseItem
    {
        private bool isChecked;
        private RibbonPanel panel;

        public RibbonPanel Panel
        {
            get { return this.panel; }
            set { this.panel = value; this.Sync(); }
        }

        public RibbonTabItemGroup Group { get; set; }

        internal void SetChecked(bool value)
        {
            this.isChecked = value;
            this.Sync();
        }

        protected override ToolStripItem CreateView()
        {
            ToolStripButton button = new ToolStripButton();
            button.Click += (s, e) =>
            {
                if (this.ContainerControl is RibbonControl ribbon)
                {
                    ribbon.SelectedRibbonTabItem = this;
                }
                else
                {
                    this.SetChecked(true);
                }
                this.RaiseClick();
            };
            return button;
        }

        protected override void Sync()
        {
            base.Sync();
            if (this.view is ToolStripButton button)
            {
                button.Checked = this.isChecked;
            }
            if (this.panel != null)
            {
                this.panel.Dock = DockStyle.Fill;
                this.panel.Visible = this.isChecked;
                if (this.isChecked)
                {
                    this.panel.BringToFront();
                }
            }
        }
    }

    /// <summary>A named group of ribbon tabs.</summary>
    public class RibbonTabItemGroup : Component
    {
        public string GroupTitle { get; set; }
    }

    /// <summary>The page of a ribbon tab; holds its ribbon bars.</summary>
    public class RibbonPanel : Panel
    {
    }

    /// <summary>A group of items on a ribbon page, with its caption (Text) below them.</summary>
    public class RibbonBar : Control, ItemStrip.IHost
    {
        private readonly ItemStrip strip;
        private readonly Label caption;

        public RibbonBar()
        {
            this.Items = new ItemList<BaseItem>(i => { i.ContainerControl = this; this.strip?.Changed(); }, i => { i.ContainerControl = null; this.strip.Changed(); });
            this.strip = new ItemStrip(this.Items, eOrientation.Horizontal, false) { Dock = DockStyle.Fill };
            this.caption = new Label { Dock = DockStyle.Bottom, TextAlign = ContentAlignment.MiddleCenter, AutoSize = false, Height = 16 };
            this.Controls.Add(this.strip);
            this.Controls.Add(this.caption);
            this.AutoSize = true;
            this.Dock = DockStyle.Left;
        }

        public ItemList<BaseItem> Items { get; }

        ItemStrip ItemStrip.IHost.Strip => this.strip;

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            this.caption.Text = this.Text;
        }

        public override Size GetPreferredSize(Size proposedSize)
        {
            Size items = this.strip.GetPreferredSize(Size.Empty);
            int textWidth = TextRenderer.MeasureText(this.Text ?? string.Empty, this.Font).Width;
            return new Size(Math.Max(items.Width, textWidth) + 4, items.Height + this.caption.Height);
        }
    }
}
