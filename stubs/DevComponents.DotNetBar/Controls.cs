// Stand-in for the commercial DevComponents DotNetBar library: buttons, labels, the tab control, the colour picker and localization.
namespace DevComponents.DotNetBar
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    public delegate void LocalizeStringEventHandler(object sender, LocalizeEventArgs e);

    public class LocalizeEventArgs : EventArgs
    {
        public string Key { get; internal set; }
        public string LocalizedValue { get; set; }
        public bool Handled { get; set; }
    }

    /// <summary>The keys of the library's own texts; LocalizeString lets the program give them.</summary>
    public static class LocalizationKeys
    {
        public const string BarCloseTooltip = "barsys_close_tooltip";
        public const string ColorPickerMoreColors = "colorpicker_morecolors";
        public const string ColorPickerStandardColorsLabel = "colorpicker_standardcolorslabel";

        public static event LocalizeStringEventHandler LocalizeString;

        /// <summary>The text for a key: the program's answer, else the key itself.</summary>
        internal static string Get(string key)
        {
            LocalizeEventArgs e = new LocalizeEventArgs { Key = key };
            LocalizeString?.Invoke(null, e);
            // In this stub, an unhandled key comes back as the key string itself. DotNetBar
            // instead falls back to its own built-in text.
            return e.Handled ? e.LocalizedValue : key;
        }
    }

    /// <summary>A button that can show a checked (pressed) state.</summary>
    public class ButtonX : Button
    {
        private bool isChecked;

        public eButtonColor ColorTable { get; set; }
        public eDotNetBarStyle Style { get; set; }

        public bool Checked
        {
            get { return this.isChecked; }
            set
            {
                this.isChecked = value;
                this.FlatStyle = value ? FlatStyle.Flat : FlatStyle.Standard;
                this.BackColor = value ? SystemColors.ControlDark : SystemColors.Control;
                this.UseVisualStyleBackColor = !value;
            }
        }
    }

    /// <summary>A label with a vertical text alignment.</summary>
    public class LabelX : Label
    {
        public ElementStyle BackgroundStyle { get; } = new ElementStyle();
        public bool WordWrap { get; set; }

        public StringAlignment TextLineAlignment
        {
            get { return ((int)this.TextAlign & 0x007) != 0 ? StringAlignment.Near : ((int)this.TextAlign & 0x070) != 0 ? StringAlignment.Center : StringAlignment.Far; }
            set
            {
                int column = (int)this.TextAlign;
                column = (column | column >> 4 | column >> 8) & 0x7;
                this.TextAlign = (ContentAlignment)(column << (value == StringAlignment.Near ? 0 : value == StringAlignment.Center ? 4 : 8));
            }
        }
    }

    /// <summary>The control box of a SuperTabControl.</summary>
    public class SuperTabControlBox : BaseItem
    {
        public BaseItem MenuBox { get; } = new BaseItem();
        public BaseItem CloseBox { get; } = new BaseItem();
    }

    /// <summary>A tab of a SuperTabControl; selecting it shows its AttachedControl.</summary>
    public class SuperTabItem : BaseItem
    {
        private Image image;

        public Control AttachedControl { get; set; }
        public bool GlobalItem { get; set; }
        public eItemAlignment TextAlignment { get; set; }
        public Image Image { get { return this.image; } set { this.image = value; this.Sync(); } }

        protected override void Sync()
        {
            (this.ContainerControl as SuperTabControl)?.RecalcLayout();
        }
    }

    /// <summary>The page of a SuperTabItem.</summary>
    public class SuperTabControlPanel : Panel
    {
        public SuperTabItem TabItem { get; set; }
    }

    /// <summary>Tabs along one side; the selected tab's panel fills the rest.</summary>
    public class SuperTabControl : Control, System.ComponentModel.ISupportInitialize
    {
        public void BeginInit() { }
        public void EndInit() { }

        private readonly TabStrip strip = new TabStrip();
        private int selectedTabIndex = -1;

        public SuperTabControl()
        {
            this.Tabs = new ItemList<BaseItem>(i => { i.ContainerControl = this; this.RecalcLayout(); }, i => { i.ContainerControl = null; this.RecalcLayout(); });
            this.strip.TabClicked += t => this.SelectedTabIndex = this.Tabs.IndexOf(t.Item);
            this.Controls.Add(this.strip);
        }

        public ItemList<BaseItem> Tabs { get; }
        public SuperTabControlBox ControlBox { get; } = new SuperTabControlBox();
        public Size FixedTabSize { get; set; }
        public bool ReorderTabsEnabled { get; set; }
        public eTabStripAlignment TabAlignment { get; set; }

        public int SelectedTabIndex
        {
            get { return this.selectedTabIndex; }
            set
            {
                if (value != this.selectedTabIndex)
                {
                    this.selectedTabIndex = value;
                    this.RecalcLayout();
                }
            }
        }

        public SuperTabItem SelectedTab => this.selectedTabIndex >= 0 && this.selectedTabIndex < this.Tabs.Count ? this.Tabs[this.selectedTabIndex] as SuperTabItem : null;

        internal void RecalcLayout()
        {
            bool vertical = this.TabAlignment == eTabStripAlignment.Left;
            this.strip.Vertical = vertical;
            this.strip.TabHeight = this.FixedTabSize.Height;
            this.strip.Dock = vertical ? DockStyle.Left : this.TabAlignment == eTabStripAlignment.Bottom ? DockStyle.Bottom : DockStyle.Top;
            if (vertical)
            {
                this.strip.Width = this.FixedTabSize.Width > 0 ? this.FixedTabSize.Width : 120;
            }
            System.Collections.Generic.List<TabItem> tabs = new System.Collections.Generic.List<TabItem>();
            TabItem selected = null;
            foreach (BaseItem item in this.Tabs)
            {
                SuperTabItem tab = item as SuperTabItem;
                if (tab?.AttachedControl != null)
                {
                    tab.AttachedControl.Visible = tab == this.SelectedTab;
                    if (tab == this.SelectedTab)
                    {
                        tab.AttachedControl.Dock = DockStyle.Fill;
                        tab.AttachedControl.BringToFront();
                    }
                }
                if (item.Visible)
                {
                    TabItem t = new TabItem { Text = item.Text, Image = tab?.Image, Item = item };
                    tabs.Add(t);
                    if (item == this.SelectedTab)
                    {
                        selected = t;
                    }
                }
            }
            this.strip.SetTabs(tabs, selected);
        }

        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            this.RecalcLayout();
        }
    }

    /// <summary>
    /// A button that drops down a choice of colours (standard colours and more colours through the
    /// colour dialog); the chosen colour is painted into SelectedColorImageRectangle of its image.
    /// </summary>
    public class ColorPickerDropDown : ButtonItem
    {
        private static readonly Color[] StandardColors = { Color.Black, Color.White, Color.Gray, Color.Red, Color.Orange, Color.Yellow, Color.Green, Color.Cyan, Color.Blue, Color.Purple, Color.Brown, Color.Transparent };
        private Color selectedColor;
        private Rectangle selectedColorImageRectangle;

        public Color SelectedColor
        {
            get { return this.selectedColor; }
            set
            {
                if (value != this.selectedColor)
                {
                    this.selectedColor = value;
                    this.Sync();
                    this.SelectedColorChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public Rectangle SelectedColorImageRectangle
        {
            get { return this.selectedColorImageRectangle; }
            set { this.selectedColorImageRectangle = value; this.Sync(); }
        }

        public event EventHandler SelectedColorChanged;

        protected override ToolStripItem CreateView()
        {
            ToolStripMenuItem view = new ToolStripMenuItem();
            view.DropDownOpening += (s, e) => this.FillDropDown(view);
            view.DropDownItems.Add(new ToolStripSeparator());
            view.Click += (s, e) => this.RaiseClick();
            return view;
        }

        protected override void OnSubItemsChanged()
        {
        }

        private void FillDropDown(ToolStripMenuItem view)
        {
            view.DropDownItems.Clear();
            view.DropDownItems.Add(new ToolStripLabel(LocalizationKeys.Get(LocalizationKeys.ColorPickerStandardColorsLabel)));
            foreach (Color color in StandardColors)
            {
                Color c = color;
                ToolStripMenuItem item = new ToolStripMenuItem(c.Name, Swatch(c, new Size(16, 16)), (s, e) => this.SelectedColor = c);
                item.Checked = c == this.selectedColor;
                view.DropDownItems.Add(item);
            }
            view.DropDownItems.Add(new ToolStripSeparator());
            view.DropDownItems.Add(new ToolStripMenuItem(LocalizationKeys.Get(LocalizationKeys.ColorPickerMoreColors), null, (s, e) => this.PickMoreColors()));
        }

        private void PickMoreColors()
        {
            using (ColorDialog dialog = new ColorDialog { Color = this.selectedColor, FullOpen = true })
            {
                if (dialog.ShowDialog(this.ContainerControl?.FindForm()) == DialogResult.OK)
                {
                    this.SelectedColor = dialog.Color;
                }
            }
        }

        private static Bitmap Swatch(Color color, Size size)
        {
            Bitmap bmp = new Bitmap(size.Width, size.Height);
            using (Graphics g = Graphics.FromImage(bmp))
            using (SolidBrush brush = new SolidBrush(color))
            {
                g.FillRectangle(brush, 0, 0, size.Width, size.Height);
                g.DrawRectangle(Pens.Gray, 0, 0, size.Width - 1, size.Height - 1);
            }
            return bmp;
        }

        protected override Image ShownImage()
        {
            if (this.Image == null || this.selectedColorImageRectangle.IsEmpty)
            {
                return this.Image;
            }
            Bitmap bmp = new Bitmap(this.Image);
            using (Graphics g = Graphics.FromImage(bmp))
            using (SolidBrush brush = new SolidBrush(this.selectedColor))
            {
                g.FillRectangle(brush, this.selectedColorImageRectangle);
            }
            return bmp;
        }
    }
}
