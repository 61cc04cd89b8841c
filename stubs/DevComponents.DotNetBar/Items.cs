// Stand-in for the commercial DevComponents DotNetBar library: items (light objects shown as ToolStrip items by their host).
namespace DevComponents.DotNetBar
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>A collection that tells its owner of every change.</summary>
    public class ItemList<T> : Collection<T>
    {
        private readonly Action<T> added;
        private readonly Action<T> removed;

        internal ItemList(Action<T> added, Action<T> removed)
        {
            this.added = added;
            this.removed = removed;
        }

        public void AddRange(T[] items)
        {
            foreach (T item in items)
            {
                this.Add(item);
            }
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            this.added?.Invoke(item);
        }

        protected override void SetItem(int index, T item)
        {
            this.RemoveItem(index);
            this.InsertItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            T item = this[index];
            base.RemoveItem(index);
            this.removed?.Invoke(item);
        }

        protected override void ClearItems()
        {
            List<T> old = new List<T>(this);
            base.ClearItems();
            foreach (T item in old)
            {
                this.removed?.Invoke(item);
            }
        }
    }

    /// <summary>
    /// Base of every item. An item is shown through one ToolStripItem (its view), made when its host
    /// builds; property changes are copied onto the view.
    /// </summary>
    public class BaseItem : Component
    {
        private string name;
        private string text;
        private bool enabled = true;
        private bool visible = true;
        private Control containerControl;
        internal ToolStripItem view;

        public BaseItem()
        {
            this.SubItems = new ItemList<BaseItem>(i => { i.Parent = this; this.OnSubItemsChanged(); }, i => { if (i.Parent == this) i.Parent = null; this.OnSubItemsChanged(); });
        }

        public string Name { get { return this.name; } set { this.name = value; this.Sync(); } }
        public virtual string Text { get { return this.text; } set { this.text = value; this.Sync(); } }
        public bool Enabled { get { return this.enabled; } set { this.enabled = value; this.Sync(); } }
        public bool Visible { get { return this.visible; } set { this.visible = value; this.Sync(); } }
        public object Tag { get; set; }
        public string Category { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Category and Description are only stored, and Stretch is never read, so an item never
        /// widens to fill its container here as it can in DotNetBar.
        /// </summary>
        public bool Stretch { get; set; }
        public ItemList<BaseItem> SubItems { get; }
        public BaseItem Parent { get; internal set; }

        /// <summary>The control that shows this item (directly or through its parents).</summary>
        public Control ContainerControl
        {
            get { return this.containerControl ?? this.Parent?.ContainerControl; }
            internal set { this.containerControl = value; }
        }

        public event EventHandler Click;

        public virtual void RaiseClick()
        {
            this.Click?.Invoke(this, EventArgs.Empty);
        }

        internal ToolStripItem GetView()
        {
            if (this.view == null)
            {
                this.view = this.CreateView();
                this.OnSubItemsChanged();
            }
            this.Sync();
            return this.view;
        }

        protected virtual ToolStripItem CreateView()
        {
            return new ToolStripLabel();
        }

        /// <summary>Drops the view so that the host makes a new one.</summary>
        internal void ResetView()
        {
            this.view = null;
            if (this.Parent != null)
            {
                this.Parent.OnSubItemsChanged();
            }
            else
            {
                (this.ContainerControl as ItemStrip.IHost)?.Strip?.Rebuild();
            }
        }

        protected virtual void Sync()
        {
            if (this.view == null)
            {
                return;
            }
            this.view.Name = this.name;
            if (!(this.view is ToolStripControlHost))
            {
                this.view.Text = this.text;
            }
            this.view.Enabled = this.enabled;
            this.view.Visible = this.visible;
        }

        protected virtual void OnSubItemsChanged()
        {
            if (this.view is ToolStripDropDownItem menu)
            {
                ItemStrip.Fill(menu.DropDownItems, this.SubItems);
            }
        }

        /// <summary>Closes the drop-downs this item was picked from.</summary>
        internal void CollapseParents()
        {
            for (BaseItem p = this.Parent; p != null; p = p.Parent)
            {
                if (p.view is ToolStripDropDownItem menu && menu.DropDown.Visible)
                {
                    menu.HideDropDown();
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.view != null)
            {
                this.view.Dispose();
            }
            base.Dispose(disposing);
        }
    }

    /// <summary>A button; with sub items it opens them as a menu.</summary>
    public class ButtonItem : BaseItem
    {
        private Image image;
        private bool isChecked;

        public Image Image { get { return this.image; } set { this.image = value; this.Sync(); } }
        public bool Checked { get { return this.isChecked; } set { this.isChecked = value; this.Sync(); } }
        public bool AutoCheckOnClick { get; set; }
        public bool AutoCollapseOnClick { get; set; } = true;
        /// <summary>
        /// AutoExpandOnClick and ButtonStyle are only stored in this stub. DotNetBar uses
        /// ButtonStyle to choose whether text, image or both are shown; here the view always gets
        /// both Text and Image.
        /// </summary>
        public bool AutoExpandOnClick { get; set; }
        public eButtonStyle ButtonStyle { get; set; }
        public Size FixedSize { get; set; }

        protected override ToolStripItem CreateView()
        {
            ToolStripItem item = (this.SubItems.Count > 0 || this.Parent is ButtonItem) ? (ToolStripItem)new ToolStripMenuItem() : new ToolStripButton();
            item.Click += (s, e) => this.OnViewClick();
            return item;
        }

        protected virtual void OnViewClick()
        {
            if (!this.Enabled)
            {
                return;
            }
            if (this.AutoCheckOnClick)
            {
                this.Checked = !this.Checked;
            }
            this.RaiseClick();
            if (this.AutoCollapseOnClick)
            {
                this.CollapseParents();
            }
        }

        protected virtual Image ShownImage()
        {
            return this.image;
        }

        protected override void Sync()
        {
            base.Sync();
            if (this.view == null)
            {
                return;
            }
            this.view.Image = this.ShownImage();
            if (!this.FixedSize.IsEmpty)
            {
                this.view.AutoSize = false;
                this.view.Size = this.FixedSize;
            }
            if (this.view is ToolStripButton button)
            {
                button.Checked = this.isChecked;
            }
            else if (this.view is ToolStripMenuItem menu)
            {
                menu.Checked = this.isChecked;
            }
        }

        protected override void OnSubItemsChanged()
        {
            if (this.view is ToolStripButton && this.SubItems.Count > 0)
            {
                this.ResetView();
                return;
            }
            base.OnSubItemsChanged();
        }
    }

    /// <summary>A text label.</summary>
    public class LabelItem : BaseItem
    {
        public Color ForeColor { get; set; }
        public Color BackColor { get; set; }
        public Font Font { get; set; }
        /// <summary>
        /// Width, WordWrap, BorderSide, BorderType and SingleLineColor are stored but never copied
        /// onto the view. So the label takes its text's own size and draws no border line, while
        /// DotNetBar's LabelItem uses them for its width, wrapping and border.
        /// </summary>
        public int Width { get; set; }
        public int PaddingBottom { get; set; }
        public int PaddingLeft { get; set; }
        public int PaddingRight { get; set; }
        public int PaddingTop { get; set; }
        public bool WordWrap { get; set; }
        public eBorderSide BorderSide { get; set; }
        public eBorderType BorderType { get; set; }
        public Color SingleLineColor { get; set; }

        protected override void Sync()
        {
            base.Sync();
            if (this.view == null)
            {
                return;
            }
            if (!this.ForeColor.IsEmpty)
            {
                this.view.ForeColor = this.ForeColor;
            }
            if (!this.BackColor.IsEmpty)
            {
                this.view.BackColor = this.BackColor;
            }
            if (this.Font != null)
            {
                this.view.Font = this.Font;
            }
            this.view.Padding = new Padding(this.PaddingLeft, this.PaddingTop, this.PaddingRight, this.PaddingBottom);
        }
    }

    /// <summary>A check box or radio button.</summary>
    public class CheckBoxItem : BaseItem
    {
        private bool isChecked;

        public bool Checked
        {
            get { return this.isChecked; }
            set
            {
                if (this.isChecked != value)
                {
                    this.isChecked = value;
                    this.Sync();
                }
            }
        }

        public eCheckBoxStyle CheckBoxStyle { get; set; }

        protected override ToolStripItem CreateView()
        {
            ButtonBase box = this.CheckBoxStyle == eCheckBoxStyle.RadioButton ? (ButtonBase)new RadioButton { AutoCheck = false } : new CheckBox { AutoCheck = false };
            box.AutoSize = true;
            box.Click += (s, e) =>
            {
                this.Checked = this.CheckBoxStyle == eCheckBoxStyle.RadioButton || !this.Checked;
                this.RaiseClick();
            };
            return new ToolStripControlHost(box);
        }

        protected override void Sync()
        {
            base.Sync();
            if (this.view is ToolStripControlHost host)
            {
                host.Control.Text = this.Text;
                if (host.Control is CheckBox box)
                {
                    box.Checked = this.isChecked;
                }
                else
                {
                    ((RadioButton)host.Control).Checked = this.isChecked;
                }
            }
        }
    }

    /// <summary>A drop-down list.</summary>
    public class ComboBoxItem : BaseItem
    {
        private int selectedIndex = -1;
        private bool filling;

        public ComboBoxItem()
        {
            this.Items = new ItemList<object>(i => this.FillView(), i => this.FillView());
        }

        public ItemList<object> Items { get; }
        public int ComboWidth { get; set; } = 64;
        public int DropDownHeight { get; set; }
        public int DropDownWidth { get; set; }

        public int SelectedIndex
        {
            get { return this.selectedIndex < this.Items.Count ? this.selectedIndex : -1; }
            set
            {
                if (value != this.selectedIndex)
                {
                    this.selectedIndex = value;
                    this.Sync();
                    this.SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public object SelectedItem
        {
            get { return this.SelectedIndex >= 0 ? this.Items[this.SelectedIndex] : null; }
            set { this.SelectedIndex = this.Items.IndexOf(value); }
        }

        public event EventHandler SelectedIndexChanged;

        protected override ToolStripItem CreateView()
        {
            ToolStripComboBox combo = new ToolStripComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
            combo.SelectedIndexChanged += (s, e) =>
            {
                if (!this.filling)
                {
                    this.SelectedIndex = combo.SelectedIndex;
                }
            };
            this.view = combo;
            this.FillView();
            return combo;
        }

        private void FillView()
        {
            if (this.view is ToolStripComboBox combo)
            {
                this.filling = true;
                combo.Items.Clear();
                foreach (object item in this.Items)
                {
                    combo.Items.Add(item);
                }
                this.filling = false;
                this.Sync();
            }
        }

        protected override void Sync()
        {
            base.Sync();
            if (this.view is ToolStripComboBox combo)
            {
                combo.Width = this.ComboWidth;
                if (this.DropDownHeight > 0)
                {
                    combo.DropDownHeight = this.DropDownHeight;
                }
                if (this.DropDownWidth > 0)
                {
                    combo.DropDownWidth = this.DropDownWidth;
                }
                if (combo.SelectedIndex != this.SelectedIndex && this.SelectedIndex < combo.Items.Count)
                {
                    combo.SelectedIndex = this.SelectedIndex;
                }
            }
        }
    }

    /// <summary>A slider.</summary>
    public class SliderItem : BaseItem
    {
    }

    /// <summary>A progress bar.</summary>
    public class ProgressBarItem : BaseItem
    {
        private int value;

        public int Minimum { get; set; }
        public int Maximum { get; set; } = 100;
        public int Value { get { return this.value; } set { this.value = Math.Max(this.Minimum, Math.Min(this.Maximum, value)); this.Sync(); } }

        protected override ToolStripItem CreateView()
        {
            return new ToolStripProgressBar();
        }

        protected override void Sync()
        {
            base.Sync();
            if (this.view is ToolStripProgressBar bar)
            {
                bar.Minimum = this.Minimum;
                bar.Maximum = this.Maximum;
                bar.Value = this.value;
            }
        }
    }

    /// <summary>Hosts any control among the items.</summary>
    public class ControlContainerItem : BaseItem
    {
        private Control control;

        public Control Control
        {
            get { return this.control; }
            set
            {
                this.control = value;
                if (this.view != null)
                {
                    this.ResetView();
                }
            }
        }

        public bool AllowItemResize { get; set; }
        public eMenuVisibility MenuVisibility { get; set; }

        protected override ToolStripItem CreateView()
        {
            return this.control != null ? new Host(this.control) : (ToolStripItem)new ToolStripLabel();
        }

        /// <summary>Keeps the control's size: a strip lays its items out at their preferred size.</summary>
        private sealed class Host : ToolStripControlHost
        {
            public Host(Control control) : base(control)
            {
            }

            public override Size GetPreferredSize(Size constrainingSize) => this.Control.Size;
        }
    }

    /// <summary>Lays its sub items out in a row or a column.</summary>
    public class ItemContainer : BaseItem
    {
        public eOrientation LayoutOrientation { get; set; }
        public Size MinimumSize { get; set; }
        public bool MultiLine { get; set; }
        /// <summary>
        /// ResizeItemsToFit and VerticalItemAlignment are never read, and only the left and right
        /// margins of BackgroundStyle reach the strip. So this container paints no background or
        /// border, unlike DotNetBar's ItemContainer, which draws them from this style.
        /// </summary>
        public bool ResizeItemsToFit { get; set; }
        public eVerticalItemsAlignment VerticalItemAlignment { get; set; }
        public ElementStyle BackgroundStyle { get; } = new ElementStyle();

        protected override ToolStripItem CreateView()
        {
            ItemStrip strip = new ItemStrip(this.SubItems, this.LayoutOrientation, this.MultiLine);
            strip.MinimumSize = this.MinimumSize;
            strip.Padding = new Padding(this.BackgroundStyle.MarginLeft, 0, this.BackgroundStyle.MarginRight, 0);
            ToolStripControlHost host = new ToolStripControlHost(strip) { AutoSize = true };
            // Mono's host leaves its control undisposed once the handle is gone (a closed dialog),
            // and its finalizer then disposes the strip's items at exit: the strip goes with its host.
            host.Disposed += (s, e) => strip.Dispose();
            return host;
        }

        protected override void OnSubItemsChanged()
        {
            if (this.view is ToolStripControlHost host)
            {
                ((ItemStrip)host.Control).Rebuild();
                host.Size = host.Control.Size;
            }
        }
    }

    /// <summary>A gallery of buttons.</summary>
    public class GalleryContainer : ItemContainer
    {
        /// <summary>
        /// EnableGalleryPopup is never read. This gallery is only a multi-line container, without
        /// the scrolling and popup of DotNetBar's GalleryContainer.
        /// </summary>
        public bool EnableGalleryPopup { get; set; }

        public GalleryContainer()
        {
            this.MultiLine = true;
        }
    }
}

namespace DevComponents.Editors
{
    using System.ComponentModel;

    /// <summary>An entry of a ComboBoxItem; shows its Text.</summary>
    public class ComboItem : Component
    {
        public string Text { get; set; }
        public object Tag { get; set; }

        public override string ToString()
        {
            return this.Text ?? string.Empty;
        }
    }
}
