/*
 * Form that lives inside a host panel and can float as a top-level window at the same screen spot,
 * re-docking when it loses activation. It shows a LayerInfoPanel and tracks whether that panel's
 * nodes are taller than its visible area, raising the state-changed handlers only when that flag
 * flips. CreateHostPanel builds the first panel. Undock remembers whichever panel currently holds
 * the form, and ReturnToPanel puts the form back into it. Handlers are added and removed without
 * locks, through compare-and-swap loops.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Zalnonor.Common.UI.Forms;

sealed class DockableForm : OcForm
{
    private bool hasOverflow;
    private Panel ownerPanel;
    private EventHandler stateChangedHandler;
    private IContainer components;
    private Panel pnlContent;
    private LayerInfoPanel balloonWin;
    /// <summary>
    /// Starts true because the form begins embedded. ReturnToPanel acts only after Undock has
    /// cleared it.
    /// </summary>
    private bool docked = true;

    internal DockableForm()
    {
        InitializeComponent();
        // The check runs after the controls are built, and a failing check throws out of the
        // constructor.
        if (!LicenseGuard.IsLicensed())
            throw LicenseGuard.CreateLicenseException();
    }

    internal bool IsDocked()
    {
        return docked;
    }

    protected override CreateParams CreateParams
    {
        get
        {
            var cp = base.CreateParams;
            cp.ClassStyle = cp.ClassStyle | 0x00020000;
            return cp;
        }
    }

    internal bool HasOverflow()
    {
        return hasOverflow;
    }

    private void SetHasOverflow(bool value)
    {
        // Fires only on an actual change, so repeated measurements with the same result raise
        // nothing.
        if (hasOverflow != value)
        {
            hasOverflow = value;
            OnStateChanged();
        }
    }

    internal LayerInfoPanel ContentView()
    {
        return balloonWin;
    }

    /// <summary>
    /// Reverses Undock: re-parents into the saved panel and fills it, and measures the overflow
    /// there again; does nothing when already docked.
    /// </summary>
    internal void ReturnToPanel()
    {
        if (!docked)
        {
            Hide();
            TopLevel = false;
            ownerPanel.Controls.Add(this);
            Dock = DockStyle.Fill;
            Location = new Point(0, 0);
            Show();
            balloonWin.EnsureSelectedNodeVisible();
            Refresh();
            docked = true;
            OnTreeStructureChanged(this, EventArgs.Empty);
        }
    }

    internal Panel CreateHostPanel(int width, int height)
    {
        ownerPanel = new Panel { Width = width, Height = height, BorderStyle = BorderStyle.None };
        TopLevel = false;
        FormBorderStyle = FormBorderStyle.None;
        ownerPanel.Controls.Add(this);
        Show();
        Dock = DockStyle.Fill;
        return ownerPanel;
    }

    internal void Undock()
    {
        if (docked)
        {
            // The screen position is captured while still embedded so the floating window
            // reappears over the same spot.
            var location = PointToScreen(new Point(0, 0));
            // The current parent becomes the panel that ReturnToPanel re-enters.
            ownerPanel = Parent as Panel;
            Hide();
            ownerPanel.Controls.Remove(this);
            TopLevel = true;
            // Mono leaves the window in its old parent: a new handle makes it a top-level one.
            RecreateHandle();
            Dock = DockStyle.None;
            // Node height plus 4, capped at workspace height plus the current height. For example,
            // nodes 300, workspace 100 and height 254 give min(304, 354) = 304.
            Height = Math.Min(balloonWin.NodesHeight + 4, balloonWin.Workspace.Height + Height);
            docked = false;
            Location = location;
            Show(Owner);
            Activate();
        }
    }

    private void OnClick(object sender, EventArgs e)
    {
        OnClick(e);
    }

    private void OnTreeStructureChanged(object sender, EventArgs e)
    {
        // Overflow means the nodes need more height than the panel shows.
        if (balloonWin.NodesHeight > balloonWin.Height)
            SetHasOverflow(true);
        else
            SetHasOverflow(false);
    }

    private void OnDeactivate(object sender, EventArgs e)
    {
        // Losing activation while floating re-docks the form. When it is already docked,
        // ReturnToPanel does nothing.
        ReturnToPanel();
    }

    internal void AddStateChangedHandler(EventHandler value)
    {
        EventHandler previous;
        // Combines with the value last seen and retries whenever another thread changed the field
        // between the read and CompareExchange, so no concurrent add is lost.
        EventHandler current = this.stateChangedHandler;
        do
        {
            previous = current;
            EventHandler combined = (EventHandler)Delegate.Combine(previous, value);
            current = Interlocked.CompareExchange(ref this.stateChangedHandler, combined, previous);
        }
        while (current != previous);
    }

    internal void RemoveStateChangedHandler(EventHandler value)
    {
        EventHandler previous;
        // Same retry loop as the add, using Delegate.Remove.
        EventHandler current = this.stateChangedHandler;
        do
        {
            previous = current;
            EventHandler removed = (EventHandler)Delegate.Remove(previous, value);
            current = Interlocked.CompareExchange(ref this.stateChangedHandler, removed, previous);
        }
        while (current != previous);
    }

    private void OnStateChanged()
    {
        if (stateChangedHandler != null)
            stateChangedHandler(this, EventArgs.Empty);
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
            components.Dispose();
        base.Dispose(disposing);
    }

    /// <summary>
    /// Wires tree-structure changes to the overflow check and deactivation to re-docking.
    /// </summary>
    private void InitializeComponent()
    {
        pnlContent = new Panel();
        balloonWin = new LayerInfoPanel();
        pnlContent.SuspendLayout();
        SuspendLayout();
        pnlContent.BackColor = Color.White;
        pnlContent.Controls.Add(balloonWin);
        pnlContent.Dock = DockStyle.Fill;
        pnlContent.Location = new Point(0, 0);
        pnlContent.Name = "pnlContent";
        pnlContent.Size = new Size(235, 254);
        pnlContent.TabIndex = 1;
        balloonWin.BorderStyle = BorderStyle.FixedSingle;
        balloonWin.Dock = DockStyle.Fill;
        balloonWin.Location = new Point(0, 0);
        balloonWin.Margin = new Padding(0);
        balloonWin.Name = "balloonWindow";
        balloonWin.Size = new Size(235, 254);
        balloonWin.TabIndex = 1;
        balloonWin.AddTreeStructureChangedHandler(OnTreeStructureChanged);
        balloonWin.Click += OnClick;
        AutoScaleDimensions = new SizeF(6F, 13F);
        AutoScaleMode = AutoScaleMode.Font;
        ClientSize = new Size(235, 254);
        ControlBox = false;
        Controls.Add(pnlContent);
        Name = "BalloonWindow";
        ShowInTaskbar = false;
        Text = "BalloonWindow";
        Deactivate += OnDeactivate;
        pnlContent.ResumeLayout(false);
        ResumeLayout(false);
    }
}
