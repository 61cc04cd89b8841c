// Stand-in for the commercial DevComponents DotNetBar library: the tab strip of dock bars and tab controls.
namespace DevComponents.DotNetBar
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>A tab of a TabStrip; DisplayRectangle is its place in the strip.</summary>
    public class TabItem
    {
        public string Text { get; set; }
        public Image Image { get; set; }
        public Rectangle DisplayRectangle { get; internal set; }
        internal BaseItem Item { get; set; }
    }

    /// <summary>Draws a row (or column) of tabs; a click selects a tab or presses its close box.</summary>
    public class TabStrip : Control
    {
        private const int CloseSize = 12;
        private readonly ToolTip toolTip = new ToolTip();

        public TabStrip()
        {
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
            this.Height = this.Font.Height + 10;
        }

        /// <summary>
        /// Adding to this list neither places nor repaints a tab; only SetTabs or a resize does
        /// that. DotNetBar's TabStrip shows tabs as soon as they are added to its collection.
        /// </summary>
        public List<TabItem> Tabs { get; } = new List<TabItem>();
        /// <summary>
        /// Here only this assembly can set the selection, while DotNetBar's TabStrip lets callers
        /// set SelectedTab to select a tab.
        /// </summary>
        public TabItem SelectedTab { get; internal set; }
        internal bool Vertical { get; set; }
        internal bool CloseButtons { get; set; }
        internal int TabHeight { get; set; }
        internal event Action<TabItem> TabClicked;
        internal event Action<TabItem> CloseClicked;

        /// <summary>Sets the tabs and places them.</summary>
        internal void SetTabs(IEnumerable<TabItem> tabs, TabItem selected)
        {
            this.Tabs.Clear();
            this.Tabs.AddRange(tabs);
            this.SelectedTab = selected;
            this.Arrange();
            this.toolTip.SetToolTip(this, this.CloseButtons ? LocalizationKeys.Get(LocalizationKeys.BarCloseTooltip) : null);
        }

        private void Arrange()
        {
            int pos = 0;
            foreach (TabItem tab in this.Tabs)
            {
                if (this.Vertical)
                {
                    int h = this.TabHeight > 0 ? this.TabHeight : this.Font.Height + 12;
                    tab.DisplayRectangle = new Rectangle(0, pos, this.Width, h);
                    pos += h;
                }
                else
                {
                    int w = TextRenderer.MeasureText(tab.Text ?? string.Empty, this.Font).Width + 12 + (tab.Image != null ? 18 : 0) + (this.CloseButtons ? CloseSize + 4 : 0);
                    tab.DisplayRectangle = new Rectangle(pos, 0, w, this.Height);
                    pos += w;
                }
            }
            this.Invalidate();
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            this.Arrange();
        }

        private Rectangle CloseBox(TabItem tab)
        {
            Rectangle r = tab.DisplayRectangle;
            return new Rectangle(r.Right - CloseSize - 4, r.Top + (r.Height - CloseSize) / 2, CloseSize, CloseSize);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            foreach (TabItem tab in this.Tabs)
            {
                Rectangle r = tab.DisplayRectangle;
                e.Graphics.FillRectangle(tab == this.SelectedTab ? SystemBrushes.Window : SystemBrushes.Control, r);
                e.Graphics.DrawRectangle(SystemPens.ControlDark, r.X, r.Y, r.Width - 1, r.Height - 1);
                Rectangle textRect = new Rectangle(r.X + 6, r.Y, r.Width - 6, r.Height);
                if (tab.Image != null)
                {
                    e.Graphics.DrawImage(tab.Image, new Rectangle(r.X + 4, r.Y + (r.Height - 16) / 2, 16, 16));
                    textRect.X += 18;
                    textRect.Width -= 18;
                }
                if (this.CloseButtons)
                {
                    textRect.Width -= CloseSize + 4;
                    Rectangle c = this.CloseBox(tab);
                    e.Graphics.DrawLine(SystemPens.ControlText, c.Left + 2, c.Top + 2, c.Right - 2, c.Bottom - 2);
                    e.Graphics.DrawLine(SystemPens.ControlText, c.Right - 2, c.Top + 2, c.Left + 2, c.Bottom - 2);
                }
                TextRenderer.DrawText(e.Graphics, tab.Text ?? string.Empty, this.Font, textRect, this.ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.EndEllipsis);
            }
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            foreach (TabItem tab in this.Tabs.ToArray())
            {
                if (tab.DisplayRectangle.Contains(e.Location))
                {
                    if (this.CloseButtons && this.CloseBox(tab).Contains(e.Location))
                    {
                        this.CloseClicked?.Invoke(tab);
                    }
                    else
                    {
                        this.TabClicked?.Invoke(tab);
                    }
                    return;
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.toolTip.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
