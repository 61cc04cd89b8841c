// Stand-in for the commercial DevComponents DotNetBar library: dock manager, dock sites, bars and dock tabs.
namespace DevComponents.DotNetBar
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Globalization;
    using System.Windows.Forms;
    using System.Xml;

    public delegate void DockTabClosingEventHandler(object sender, DockTabClosingEventArgs e);

    public class DockTabClosingEventArgs : EventArgs
    {
        public DockTabClosingEventArgs(DockContainerItem item)
        {
            this.DockContainerItem = item;
        }

        public DockContainerItem DockContainerItem { get; }
        public bool Cancel { get; set; }
        public bool RemoveDockTab { get; set; }
    }

    public class DockTabChangeEventArgs : EventArgs
    {
        public DockTabChangeEventArgs(BaseItem newTab)
        {
            this.NewTab = newTab;
        }

        public BaseItem NewTab { get; }
    }

    /// <summary>
    /// Owns the dock sites of a form or user control: each site docks to its side, bars can be
    /// undocked, and the layout of the bars is saved to and loaded from a file.
    /// </summary>
    public class DotNetBarManager : Component
    {
        public delegate void DockTabChangeEventHandler(object sender, DockTabChangeEventArgs e);

        private readonly DockSite[] sites = new DockSite[9];

        public DotNetBarManager(IContainer container)
        {
            container.Add(this);
        }

        public List<eShortcut> AutoDispatchShortcuts { get; } = new List<eShortcut>();
        public bool EnableFullSizeDock { get; set; }
        /// <summary>
        /// LicenseKey is only stored and never checked in this stub, whereas DotNetBar uses it to
        /// register its license.
        /// </summary>
        public string LicenseKey { get; set; }
        public Form ParentForm { get; set; }
        public UserControl ParentUserControl { get; set; }
        /// <summary>
        /// Style is only stored and never read here, so bars are drawn with plain Windows Forms
        /// controls. In DotNetBar it selects the visual style that the bars are painted in.
        /// </summary>
        public eDotNetBarStyle Style { get; set; }
        public DockSite LeftDockSite { get { return this.sites[0]; } set { this.SetSite(0, value, DockStyle.Left); } }
        public DockSite RightDockSite { get { return this.sites[1]; } set { this.SetSite(1, value, DockStyle.Right); } }
        public DockSite TopDockSite { get { return this.sites[2]; } set { this.SetSite(2, value, DockStyle.Top); } }
        public DockSite BottomDockSite { get { return this.sites[3]; } set { this.SetSite(3, value, DockStyle.Bottom); } }
        public DockSite FillDockSite { get { return this.sites[4]; } set { this.SetSite(4, value, DockStyle.Fill); } }
        public DockSite ToolbarLeftDockSite { get { return this.sites[5]; } set { this.SetSite(5, value, DockStyle.Left); } }
        public DockSite ToolbarRightDockSite { get { return this.sites[6]; } set { this.SetSite(6, value, DockStyle.Right); } }
        public DockSite ToolbarTopDockSite { get { return this.sites[7]; } set { this.SetSite(7, value, DockStyle.Top); } }
        public DockSite ToolbarBottomDockSite { get { return this.sites[8]; } set { this.SetSite(8, value, DockStyle.Bottom); } }

        /// <summary>Raised when a bar leaves its dock site to float in its own window.</summary>
        public event EventHandler BarUndock;

        private void SetSite(int index, DockSite site, DockStyle dock)
        {
            this.sites[index] = site;
            if (site != null)
            {
                site.Manager = this;
                site.Dock = dock;
            }
        }

        internal void OnBarUndock(Bar bar)
        {
            this.BarUndock?.Invoke(bar, EventArgs.Empty);
        }

        private IEnumerable<Bar> Bars()
        {
            foreach (DockSite site in this.sites)
            {
                if (site != null)
                {
                    foreach (Control c in site.Controls)
                    {
                        if (c is Bar bar)
                        {
                            yield return bar;
                        }
                    }
                }
            }
        }

        /// <summary>Writes the sizes of the sites and the visibility and selected tab of each named bar that saves its layout changes.</summary>
        public void SaveLayout(string fileName)
        {
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("layout");
            doc.AppendChild(root);
            foreach (DockSite site in this.sites)
            {
                if (site != null && !string.IsNullOrEmpty(site.Name))
                {
                    XmlElement e = doc.CreateElement("site");
                    e.SetAttribute("name", site.Name);
                    e.SetAttribute("extent", site.Extent.ToString(CultureInfo.InvariantCulture));
                    root.AppendChild(e);
                }
            }
            foreach (Bar bar in this.Bars())
            {
                if (string.IsNullOrEmpty(bar.Name) || !bar.SaveLayoutChanges)
                {
                    continue;
                }
                XmlElement e = doc.CreateElement("bar");
                e.SetAttribute("name", bar.Name);
                e.SetAttribute("visible", bar.Shown.ToString());
                e.SetAttribute("selected", bar.SelectedDockContainerItem?.Name ?? string.Empty);
                foreach (BaseItem item in bar.Items)
                {
                    if (!string.IsNullOrEmpty(item.Name))
                    {
                        XmlElement i = doc.CreateElement("item");
                        i.SetAttribute("name", item.Name);
                        i.SetAttribute("visible", item.Visible.ToString());
                        e.AppendChild(i);
                    }
                }
                root.AppendChild(e);
            }
            doc.Save(fileName);
        }

        /// <summary>Applies a layout written by SaveLayout to the sites and bars of the same names.</summary>
        public void LoadLayout(string fileName)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(fileName);
            foreach (XmlElement e in doc.DocumentElement.SelectNodes("site"))
            {
                foreach (DockSite site in this.sites)
                {
                    if (site != null && site.Name == e.GetAttribute("name"))
                    {
                        site.Extent = int.Parse(e.GetAttribute("extent"), CultureInfo.InvariantCulture);
                    }
                }
            }
            foreach (XmlElement e in doc.DocumentElement.SelectNodes("bar"))
            {
                foreach (Bar bar in this.Bars())
                {
                    if (bar.Name != e.GetAttribute("name") || !bar.SaveLayoutChanges)
                    {
                        continue;
                    }
                    foreach (XmlElement i in e.SelectNodes("item"))
                    {
                        foreach (BaseItem item in bar.Items)
                        {
                            if (item.Name == i.GetAttribute("name"))
                            {
                                item.Visible = bool.Parse(i.GetAttribute("visible"));
                            }
                        }
                    }
                    foreach (BaseItem item in bar.Items)
                    {
                        if (item is DockContainerItem dock && item.Name == e.GetAttribute("selected") && item.Visible)
                        {
                            bar.SelectedDockContainerItem = dock;
                        }
                    }
                    bar.Visible = bool.Parse(e.GetAttribute("visible"));
                    bar.RecalcLayout();
                }
            }
        }
    }

    public abstract class DocumentBaseContainer
    {
    }

    /// <summary>A bar and its size inside a dock site.</summary>
    public class DocumentBarContainer : DocumentBaseContainer
    {
        public DocumentBarContainer(Bar bar, int width, int height)
        {
            this.Bar = bar;
            this.Size = new Size(width, height);
        }

        public Bar Bar { get; }
        public Size Size { get; }
    }

    /// <summary>The bars of a dock site and the direction they are stacked in.</summary>
    public class DocumentDockContainer : DocumentBaseContainer
    {
        public DocumentDockContainer()
        {
        }

        public DocumentDockContainer(DocumentBaseContainer[] documents, eOrientation orientation)
        {
            this.Documents.AddRange(documents);
            this.Orientation = orientation;
        }

        public List<DocumentBaseContainer> Documents { get; } = new List<DocumentBaseContainer>();
        public eOrientation Orientation { get; }
    }

    /// <summary>
    /// An area at one side of its form (or filling it) that holds bars. A side site takes the size
    /// of its bars and shrinks away when none of them is shown.
    /// </summary>
    public class DockSite : Control
    {
        private DocumentDockContainer documentDockContainer;
        private int extent;

        internal DotNetBarManager Manager { get; set; }

        protected override Size DefaultSize => Size.Empty;

        public DocumentDockContainer DocumentDockContainer
        {
            get { return this.documentDockContainer; }
            set
            {
                this.documentDockContainer = value;
                if (value == null)
                {
                    return;
                }
                foreach (DocumentBaseContainer d in value.Documents)
                {
                    if (d is DocumentBarContainer b)
                    {
                        b.Bar.Size = b.Size;
                        this.extent = Math.Max(this.extent, this.Horizontal ? b.Size.Height : b.Size.Width);
                    }
                }
                this.PerformLayout();
            }
        }

        private bool Horizontal => this.Dock == DockStyle.Top || this.Dock == DockStyle.Bottom;
        private bool Side => this.Dock != DockStyle.Fill && this.Dock != DockStyle.None;

        /// <summary>The depth of a side site when it shows bars.</summary>
        internal int Extent
        {
            get { return this.extent; }
            set { this.extent = value; this.PerformLayout(); }
        }

        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            if (e.Control is Bar && this.extent == 0)
            {
                this.extent = this.Horizontal ? e.Control.Height : e.Control.Width;
            }
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            List<Control> shown = new List<Control>();
            foreach (Control c in this.Controls)
            {
                if (c is Bar bar ? bar.Shown : c.Visible)
                {
                    shown.Add(c);
                }
            }
            bool stacked = this.documentDockContainer != null ? this.documentDockContainer.Orientation == eOrientation.Vertical : this.Horizontal;
            for (int i = 0; i < shown.Count; i++)
            {
                shown[i].Dock = i == 0 ? DockStyle.Fill : (stacked ? DockStyle.Top : DockStyle.Left);
            }
            if (this.Side)
            {
                if (this.Horizontal && this.extent > 0 && this.Height > 0 && shown.Count > 0)
                {
                    this.extent = this.Height;
                }
                else if (!this.Horizontal && this.extent > 0 && this.Width > 0 && shown.Count > 0)
                {
                    this.extent = this.Width;
                }
                int want = 0;
                foreach (Control c in shown)
                {
                    // A bar with no size of its own (a toolbar) takes the size its items need.
                    Size preferred = c.GetPreferredSize(Size.Empty);
                    want = Math.Max(want, this.extent > 0 ? this.extent : this.Horizontal ? preferred.Height : preferred.Width);
                }
                if (this.Horizontal && this.Height != want)
                {
                    this.Height = want;
                }
                else if (!this.Horizontal && this.Width != want)
                {
                    this.Width = want;
                }
            }
            base.OnLayout(levent);
        }
    }

    /// <summary>A panel shown by a DockContainerItem.</summary>
    public class PanelDockContainer : Panel
    {
        public DockContainerItem DockContainerItem { get; internal set; }
        public eDotNetBarStyle ColorSchemeStyle { get; set; }
        public ItemStyle Style { get; } = new ItemStyle();
    }

    /// <summary>A dock tab: shows its Control in the bar that holds it.</summary>
    public class DockContainerItem : BaseItem
    {
        private Control control;
        private Image image;

        public Control Control
        {
            get { return this.control; }
            set
            {
                if (this.control is PanelDockContainer old && old.DockContainerItem == this)
                {
                    old.DockContainerItem = null;
                }
                this.control = value;
                if (value is PanelDockContainer panel)
                {
                    panel.DockContainerItem = this;
                }
                (this.ContainerControl as Bar)?.Attach(this);
            }
        }

        public Image Image { get { return this.image; } set { this.image = value; this.Sync(); } }

        public bool Focus()
        {
            return this.control?.Focus() ?? false;
        }

        protected override void Sync()
        {
            (this.ContainerControl as Bar)?.RecalcLayout();
        }
    }

    /// <summary>
    /// A bar. As a dock window (LayoutType DockContainer) it shows the Control of its selected dock
    /// tab, a tab strip to switch tabs and a caption; as a toolbar or status bar it shows its items.
    /// </summary>
    public class Bar : Control, ISupportInitialize, ItemStrip.IHost
    {
        private readonly TabStrip tabStrip = new TabStrip();
        private readonly ToolStrip caption = new ToolStrip { GripStyle = ToolStripGripStyle.Hidden, Dock = DockStyle.Top, CanOverflow = false };
        private readonly ToolStripLabel captionLabel = new ToolStripLabel();
        private readonly ToolStripButton captionClose = new ToolStripButton { Alignment = ToolStripItemAlignment.Right, DisplayStyle = ToolStripItemDisplayStyle.Image };
        private ItemStrip strip;
        private DockContainerItem selected;
        private Control home;
        private Form floatingForm;

        public Bar()
        {
            this.Items = new ItemList<BaseItem>(this.OnItemAdded, this.OnItemRemoved);
            this.tabStrip.TabClicked += t => this.SelectedDockContainerItem = t.Item as DockContainerItem;
            this.tabStrip.CloseClicked += t => this.CloseDockTab(t.Item as DockContainerItem);
            this.tabStrip.DoubleClick += (s, e) => this.ToggleFloating();
            this.caption.Items.Add(this.captionLabel);
            this.caption.Items.Add(this.captionClose);
            this.captionLabel.DoubleClick += (s, e) => this.ToggleFloating();
            this.caption.DoubleClick += (s, e) => this.ToggleFloating();
            this.captionClose.Image = CloseGlyph();
            this.captionClose.Click += (s, e) => this.Hide();
            this.Controls.Add(this.tabStrip);
            this.Controls.Add(this.caption);
        }

        public ItemList<BaseItem> Items { get; }
        public bool AlwaysDisplayDockTab { get; set; }
        public bool AutoSyncBarCaption { get; set; }
        public eBarType BarType { get; set; }
        public bool CanCustomize { get; set; }
        /// <summary>
        /// The CanDock flags are only stored in this stub, which has no dragging of bars between
        /// sites; bars can only float and return when their caption or tab strip is double-clicked.
        /// DotNetBar lets users drag bars to the sides these flags allow.
        /// </summary>
        public bool CanDockBottom { get; set; } = true;
        public bool CanDockDocument { get; set; }
        public bool CanDockLeft { get; set; } = true;
        public bool CanDockRight { get; set; } = true;
        public bool CanDockTop { get; set; } = true;
        public bool CanHide { get; set; }
        public bool CanTearOffTabs { get; set; } = true;
        public bool CanUndock { get; set; } = true;
        public bool CloseSingleTab { get; set; }
        public eTabStripAlignment DockTabAlignment { get; set; } = eTabStripAlignment.Bottom;
        public bool DockTabCloseButtonVisible { get; set; }
        public eGrabHandleStyle GrabHandleStyle { get; set; }
        public bool HideFloatingInactive { get; set; }
        public eLayoutType LayoutType { get; set; }
        public int PaddingBottom { get; set; }
        public int PaddingLeft { get; set; }
        public int PaddingRight { get; set; }
        public int PaddingTop { get; set; }
        public bool SaveLayoutChanges { get; set; } = true;
        public bool Stretch { get; set; }
        public eDotNetBarStyle Style { get; set; }
        public bool TabNavigation { get; set; }

        public event DotNetBarManager.DockTabChangeEventHandler DockTabChange;
        public event DockTabClosingEventHandler DockTabClosing;
        public event DockTabClosingEventHandler DockTabClosed;

        /// <summary>Whether the bar is meant to be shown (Visible also needs its parents shown).</summary>
        internal bool Shown { get; private set; } = true;

        ItemStrip ItemStrip.IHost.Strip => this.strip;

        /// <summary>Index in Items of the selected dock tab, -1 when none.</summary>
        public int SelectedDockTab
        {
            get { return this.selected == null ? -1 : this.Items.IndexOf(this.selected); }
            set { this.SelectedDockContainerItem = value >= 0 && value < this.Items.Count ? this.Items[value] as DockContainerItem : null; }
        }

        public DockContainerItem SelectedDockContainerItem
        {
            get { return this.selected; }
            set
            {
                if (value == this.selected)
                {
                    return;
                }
                this.selected = value;
                this.RecalcLayout();
                this.DockTabChange?.Invoke(this, new DockTabChangeEventArgs(value));
            }
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        /// <summary>Closes a dock tab unless a DockTabClosing handler cancels; the tab is hidden, or removed when asked.</summary>
        public void CloseDockTab(DockContainerItem item)
        {
            if (item == null)
            {
                return;
            }
            DockTabClosingEventArgs e = new DockTabClosingEventArgs(item);
            this.DockTabClosing?.Invoke(this, e);
            if (e.Cancel)
            {
                return;
            }
            item.Visible = false;
            if (this.selected == item)
            {
                int index = this.Items.IndexOf(item);
                DockContainerItem next = null;
                for (int i = 0; i < this.Items.Count && next == null; i++)
                {
                    // Looks at the tabs before the closed one first, nearest first, then after it.
                    int j = i < index ? index - 1 - i : i;
                    if (j != index && this.Items[j] is DockContainerItem d && d.Visible)
                    {
                        next = d;
                    }
                }
                this.SelectedDockContainerItem = next;
            }
            this.DockTabClosed?.Invoke(this, e);
            if (e.RemoveDockTab && this.Items.Contains(item))
            {
                this.Items.Remove(item);
            }
            if (!this.HasVisibleTabs())
            {
                this.Hide();
            }
            this.RecalcLayout();
        }

        private bool HasVisibleTabs()
        {
            foreach (BaseItem item in this.Items)
            {
                if (item.Visible)
                {
                    return true;
                }
            }
            return false;
        }

        private void OnItemAdded(BaseItem item)
        {
            item.ContainerControl = this;
            if (item is DockContainerItem dock)
            {
                this.Attach(dock);
                // A tab added to a shown bar that shows no tab becomes the selected one.
                if (this.Created && dock.Visible && (this.selected == null || !this.selected.Visible))
                {
                    this.SelectedDockContainerItem = dock;
                }
            }
            this.strip?.Changed();
        }

        private void OnItemRemoved(BaseItem item)
        {
            item.ContainerControl = null;
            if (item is DockContainerItem dock && dock.Control != null && dock.Control.Parent == this)
            {
                this.Controls.Remove(dock.Control);
            }
            if (item == this.selected)
            {
                this.selected = null;
            }
            this.strip?.Changed();
            this.RecalcLayout();
        }

        internal void Attach(DockContainerItem item)
        {
            if (item.Control != null && item.Control.Parent != this)
            {
                this.Controls.Add(item.Control);
            }
            this.RecalcLayout();
        }

        /// <summary>Shows the selected tab's control, the tab strip and the caption.</summary>
        public void RecalcLayout()
        {
            if (this.LayoutType != eLayoutType.DockContainer)
            {
                this.tabStrip.Visible = false;
                this.caption.Visible = false;
                if (this.strip == null)
                {
                    this.strip = new ItemStrip(this.Items, eOrientation.Horizontal, false) { Dock = DockStyle.Fill };
                    this.Controls.Add(this.strip);
                }
                return;
            }
            List<TabItem> tabs = new List<TabItem>();
            TabItem selectedTab = null;
            foreach (BaseItem item in this.Items)
            {
                DockContainerItem dock = item as DockContainerItem;
                if (dock?.Control != null)
                {
                    dock.Control.Visible = dock == this.selected;
                    if (dock == this.selected)
                    {
                        dock.Control.Dock = DockStyle.Fill;
                        dock.Control.BringToFront();
                    }
                }
                if (dock != null && dock.Visible)
                {
                    TabItem tab = new TabItem { Text = dock.Text, Image = dock.Image, Item = dock };
                    tabs.Add(tab);
                    if (dock == this.selected)
                    {
                        selectedTab = tab;
                    }
                }
            }
            this.tabStrip.Dock = this.DockTabAlignment == eTabStripAlignment.Top ? DockStyle.Top : DockStyle.Bottom;
            this.tabStrip.CloseButtons = this.DockTabCloseButtonVisible;
            this.tabStrip.Visible = tabs.Count > 1 || (tabs.Count == 1 && (this.AlwaysDisplayDockTab || this.CloseSingleTab && this.DockTabCloseButtonVisible));
            this.tabStrip.SetTabs(tabs, selectedTab);
            this.caption.Visible = this.GrabHandleStyle == eGrabHandleStyle.Caption;
            this.captionClose.Visible = this.CanHide;
            this.captionClose.ToolTipText = LocalizationKeys.Get(LocalizationKeys.BarCloseTooltip);
            this.captionLabel.Text = this.AutoSyncBarCaption && this.selected != null ? this.selected.Text : this.Text;
            this.PerformLayout();
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            this.RecalcLayout();
        }

        protected override void OnContextMenuStripChanged(EventArgs e)
        {
            base.OnContextMenuStripChanged(e);
            this.tabStrip.ContextMenuStrip = this.ContextMenuStrip;
        }

        public override Size GetPreferredSize(Size proposedSize)
        {
            return this.strip != null ? this.strip.GetPreferredSize(proposedSize) : base.GetPreferredSize(proposedSize);
        }

        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            // A bar first shown with no tab selected shows its first visible tab.
            for (int i = 0; i < this.Items.Count && this.selected == null; i++)
            {
                if (this.Items[i] is DockContainerItem dock && dock.Visible)
                {
                    this.selected = dock;
                }
            }
            this.RecalcLayout();
        }

        protected override void SetVisibleCore(bool value)
        {
            this.Shown = value;
            base.SetVisibleCore(value);
            this.Parent?.PerformLayout();
        }

        /// <summary>Moves the bar into a window of its own, or back to its dock site.</summary>
        private void ToggleFloating()
        {
            if (this.floatingForm != null)
            {
                this.floatingForm.Close();
                return;
            }
            if (!this.CanUndock || !(this.Parent is DockSite site))
            {
                return;
            }
            this.home = site;
            Point location = this.PointToScreen(Point.Empty);
            Size size = this.Size;
            Form form = new Form { FormBorderStyle = FormBorderStyle.SizableToolWindow, ShowInTaskbar = false, StartPosition = FormStartPosition.Manual, Location = location, ClientSize = size, Text = this.captionLabel.Text, Owner = site.FindForm() };
            site.Controls.Remove(this);
            this.Dock = DockStyle.Fill;
            form.Controls.Add(this);
            form.FormClosing += (s, e) =>
            {
                form.Controls.Remove(this);
                this.home.Controls.Add(this);
                this.floatingForm = null;
            };
            this.floatingForm = form;
            form.Show();
            site.Manager?.OnBarUndock(this);
        }

        private static Image CloseGlyph()
        {
            Bitmap bmp = new Bitmap(12, 12);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.DrawLine(SystemPens.ControlText, 2, 2, 9, 9);
                g.DrawLine(SystemPens.ControlText, 9, 2, 2, 9);
            }
            return bmp;
        }
    }
}
