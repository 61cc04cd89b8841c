/*
 * Tests a FeatureGridPanel hosted in a real, shown form, with a LayerInfoPanel bound to it as its
 * workspace. Most tests write a two-square shapefile into the temporary root, open it as a new map
 * tab, and then check tabs, the layer list, drawing, selection order and the dialogs. Modal
 * dialogs are answered by a Windows Forms Timer that polls Application.OpenForms and reaches
 * private fields by reflection, because it ticks on the UI thread and keeps running inside any
 * dialog's message loop. Application.DoEvents after each step lets queued layout and tab-change
 * messages run before the asserts.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using AttributesTable = NetTopologySuite.Features.AttributesTable;
using Xunit;
using Zalnonor.Common;
using Zalnonor.Common.UI.Dialogs;
using Zalnonor.DotNetMap.Data.Features;
using Zalnonor.DotNetMap.Map.Layers;
using Zalnonor.DotNetMap.UI;
using Zalnonor.DotNetMap.UI.Forms;
using Zalnonor.SpatialManager.Common.UI.Controls;
using Zalnonor.SpatialManager.Common.Utils;
using Zalnonor.SpatialManager.WinApp.Base;
using Nts = NetTopologySuite.Geometries;

/// <summary>
/// The map view (FeatureGridPanel) shown in a form, with its layers panel, behind the licence
/// check; the user folder is moved to a temporary one.
/// </summary>
public class WorkspaceTests : UserFolderTest
{
    /// <summary>
    /// A fixed client size gives the map control a known, usable area; the drawing test requires it
    /// to be over 100 pixels each way.
    /// </summary>
    private readonly Form form = new Form { ClientSize = new Size(900, 640) };
    private readonly FeatureGridPanel panel;
    private readonly LayerInfoPanel layers;
    private readonly AppControl appControl;

    public WorkspaceTests() : base(EditionEnum.SpMap_Manager)
    {
        this.appControl = CreateAppControl();
        // Set as the main window sets them from the settings: black lines, orange fill.
        this.panel = new FeatureGridPanel { Dock = DockStyle.Fill, HostAppControl = this.appControl, FeatureLineColor = Color.Black, FeatureFillEnabled = true, FeatureFillColor = Color.Orange };
        this.layers = new LayerInfoPanel { Dock = DockStyle.Left };
        this.form.Controls.Add(this.panel);
        this.form.Controls.Add(this.layers);
        // Set after both panels are in the form, so the layers panel follows the panel's selected
        // tab; the tests check that its CurrentMap is that tab's map control.
        this.layers.Workspace = this.panel;
        // Showing the form and pumping messages once creates the window handles and runs the first
        // layout before any test acts.
        this.form.Show();
        Application.DoEvents();
    }

    public override void Dispose()
    {
        // Disposing the form also disposes its child controls, including a panel a test adds to
        // it.
        this.form.Dispose();
        base.Dispose();
    }

    /// <summary>Two 100 m squares, side by side.</summary>
    private string WriteSquares()
    {
        // Every call writes the same path, so opening the squares twice gives two tabs on one
        // file.
        string path = Path.Combine(this.root, "parcels.shp");
        Nts.GeometryFactory factory = new Nts.GeometryFactory();
        // An Envelope takes minX, maxX, minY, maxY: west spans x 1000–1100 and east spans
        // 1300–1400, both at y 2000–2100, leaving an empty 200 m gap at x 1100–1300.
        NetTopologySuite.IO.Esri.Shapefile.WriteAllFeatures(new[]
        {
            new NetTopologySuite.Features.Feature(factory.ToGeometry(new Nts.Envelope(1000, 1100, 2000, 2100)), new AttributesTable { { "NAME", "west" } }),
            new NetTopologySuite.Features.Feature(factory.ToGeometry(new Nts.Envelope(1300, 1400, 2000, 2100)), new AttributesTable { { "NAME", "east" } })
        }, path);
        return path;
    }

    private MapWorkspaceControl OpenSquares()
    {
        // OpenMapFile reports success as true; the new tab is selected, and it is read back after
        // the pending messages have run.
        Assert.True(this.panel.OpenMapFile(this.appControl, new FileAdapter(this.WriteSquares())));
        Application.DoEvents();
        return this.panel.SelectedMapTab;
    }

    [Fact]
    public void AShapefileOpenedInANewMapTabIsListedInTheLayersPanelAndDrawn()
    {
        MapWorkspaceControl tab = this.OpenSquares();
        Assert.Single(this.panel.MapTabs);
        Assert.Same(tab, this.panel.MapTabs[0]);
        MapControl map = tab.GetMapControl();
        Assert.Same(map, this.layers.CurrentMap);
        TreeView tree = (TreeView)this.layers.Controls[0];
        // The layer's node is named after the file without its extension.
        Assert.Equal(new[] { "parcels" }, new List<string> { tree.Nodes[0].Text }.ToArray());
        Assert.Single(tree.Nodes);
        Assert.True(map.Width > 100 && map.Height > 100);
        using (Bitmap bitmap = new Bitmap(map.Width, map.Height))
        {
            map.DrawToBitmap(bitmap, new Rectangle(0, 0, map.Width, map.Height));
            // World point (1050, 2050) is the centre of the west square, and (1200, 2050) is the
            // centre of the gap.
            PointF inside = map.ToScreen(1050, 2050);
            PointF between = map.ToScreen(1200, 2050);
            Color fill = bitmap.GetPixel((int)inside.X, (int)inside.Y);
            // Orange has high red and almost no blue, so red beating blue by 60 shows the fill was
            // drawn; the colour is printed if this fails.
            Assert.True(fill.R > fill.B + 60, fill.ToString());
            // The gap must show exactly the back colour, so nothing is drawn outside the squares.
            Assert.Equal(map.BackColor.ToArgb(), bitmap.GetPixel((int)between.X, (int)between.Y).ToArgb());
        }
    }

    [Fact]
    public void AFileNoProviderOpensIsNotOpenedAndLeavesAnEmptyTab()
    {
        string path = Path.Combine(this.root, "roads.dxf");
        // A .dxf holding only "0": the open fails, yet a tab is still created and left with no
        // sources and no current file.
        File.WriteAllText(path, "0");
        Assert.False(this.panel.OpenMapFile(this.appControl, new FileAdapter(path)));
        MapWorkspaceControl tab = this.panel.SelectedMapTab;
        Assert.Single(this.panel.MapTabs);
        Assert.False(tab.HasSources());
        Assert.Null(tab.GetCurrentFile());
    }

    [Fact]
    public void TheNextSelectedFeatureComesFirstAfterARotationOrARemoval()
    {
        MapWorkspaceControl tab = this.OpenSquares();
        SelectableFeatureTable table = tab.GetFeatureLayersByPriority()[0].FeatureTable;
        tab.SelectFeaturesMode(new List<Feature>(table).AsReadOnly(), SelectModes.New);
        this.panel.RotateNextSelectedFeature();
        // Rotation moves the first selected feature to the end: [west, east] becomes [east, west].
        Assert.Equal(new[] { table[1], table[0] }, tab.GetSelectedFeatures());
        this.panel.RemoveNextSelectedFeature();
        // Removal drops the first of the rotated list (east), while the table still holds both
        // features, so only the selection changes.
        Assert.Equal(new[] { table[0] }, tab.GetSelectedFeatures());
        Assert.Equal(2, table.Count);
    }

    [Fact]
    public void TheConnectionReportListsEachLayerOfTheTab()
    {
        MapWorkspaceControl tab = this.OpenSquares();
        List<string> listed = new List<string>();
        // The listed.Count guard reads the grid only once, even if later ticks still find the
        // form.
        Timer timer = new Timer { Interval = 50 };
        timer.Tick += (s, e) =>
        {
            foreach (Form open in Application.OpenForms)
            {
                if (open is ItemListForm && open.Visible && listed.Count == 0)
                {
                    // bondsGrid is private; its second column holds the layer name.
                    DataGridView grid = (DataGridView)typeof(ItemListForm).GetField("bondsGrid", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(open);
                    foreach (DataGridViewRow row in grid.Rows)
                    {
                        listed.Add((string)row.Cells[1].Value);
                    }
                    // Closing the list form lets ShowTableInformation return; otherwise the test
                    // would wait forever.
                    open.Close();
                    return;
                }
            }
        };
        timer.Start();
        try
        {
            tab.ShowTableInformation();
        }
        finally
        {
            // Disposing in finally stops the timer even when the call throws, so it cannot fire
            // during later tests.
            timer.Dispose();
        }
        Assert.Equal(new[] { "parcels" }, listed.ToArray());
    }

    [Fact]
    public void ClosingTheActiveTabShowsTheOtherTabAndClosingTheLastLeavesNoneWhichTheNextStartDoesNotKeepFromShowingItsMap()
    {
        // SaveDockLayout writes this file and the second panel reads it back.
        string layout = Path.Combine(this.root, "layout.sml");
        this.panel.LayoutFile = new FileInfo(layout);
        MapWorkspaceControl first = this.OpenSquares();
        MapWorkspaceControl second = this.OpenSquares();
        Assert.Equal(2, this.panel.MapTabs.Count);
        Assert.Same(second, this.panel.SelectedMapTab);

        // Closing the selected second tab disposes it and brings the first tab back into view.
        this.panel.CloseActiveTab();
        Application.DoEvents();
        Assert.True(second.IsDisposed);
        Assert.Same(first, this.panel.SelectedMapTab);
        Assert.Same(first, this.panel.MapTabs[0]);
        Assert.Single(this.panel.MapTabs);
        Assert.Same(first.GetMapControl(), this.layers.CurrentMap);

        this.panel.CloseActiveTab();
        Application.DoEvents();
        Assert.Empty(this.panel.MapTabs);
        Assert.Null(this.panel.SelectedMapTab);

        // The layout saved now is restored by the next start's panel when it opens a file.
        this.panel.SaveDockLayout();
        // A second panel with the same layout file plays the next start: after it opens a file,
        // its map must be visible even though the saved layout had no tabs.
        FeatureGridPanel next = new FeatureGridPanel { Dock = DockStyle.Fill, HostAppControl = this.appControl, LayoutFile = new FileInfo(layout) };
        this.form.Controls.Add(next);
        Assert.True(next.OpenMapFile(this.appControl, new FileAdapter(this.WriteSquares())));
        Assert.True(next.SelectedMapTab.GetMapControl().Visible);
    }

    [Fact]
    public void CloseOthersShowsTheClickedTabFirstAndLeavesItSelected()
    {
        // Private members: the tab strip's context menu, its Close Others item, and the dock bar
        // whose DockTabChange event records the selected tab each time the shown tab changes.
        ContextMenuStrip menu = (ContextMenuStrip)typeof(FeatureGridPanel).GetField("tabStripMenu", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(this.panel);
        ToolStripItem closeOthers = (ToolStripItem)typeof(FeatureGridPanel).GetField("closeOthersMenuItem", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(this.panel);
        DevComponents.DotNetBar.Bar bar = (DevComponents.DotNetBar.Bar)typeof(FeatureGridPanel).GetField("dockBar", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(this.panel);
        List<MapWorkspaceControl> shown = new List<MapWorkspaceControl>();
        bar.DockTabChange += (s, e) => shown.Add(this.panel.SelectedMapTab);
        // Clicking 0 and then 2 tries a tab on each side of the selected middle tab.
        foreach (int clicked in new[] { 0, 2 })
        {
            MapWorkspaceControl[] tabs = { this.OpenSquares(), this.OpenSquares(), this.OpenSquares() };
            // The middle tab is in front when the menu of another is opened.
            this.panel.SelectedMapTab = tabs[1];
            shown.Clear();
            // The menu's Tag holds the tab whose menu was opened, and Close Others acts on that
            // tab.
            menu.Tag = tabs[clicked];
            closeOthers.PerformClick();
            Application.DoEvents();
            Assert.Same(tabs[clicked], Assert.Single(this.panel.MapTabs));
            Assert.Same(tabs[clicked], this.panel.SelectedMapTab);
            // shown[0] is the first tab change after the click, so the clicked tab must come to
            // the front before the others close.
            Assert.Same(tabs[clicked], shown[0]);
            // Closing the last tab left makes the next pass start with no tabs.
            this.panel.CloseActiveTab();
        }
    }

    [Fact]
    public void BufferingTheSelectedFeaturesAddsALayerOfTheBuffers()
    {
        MapWorkspaceControl tab = this.OpenSquares();
        FeatureLayer parcels = tab.GetFeatureLayersByPriority()[0];
        tab.SelectFeaturesMode(new List<Feature>(parcels.FeatureTable).AsReadOnly(), SelectModes.New);
        Assert.Equal(2, tab.GetSelectedFeatures().Count);

        List<string> pressed = new List<string>();
        // The timer answers two dialogs in turn, the buffer form and then the SetString name
        // prompt; the pressed list makes it press each one only once.
        Timer timer = new Timer { Interval = 50 };
        timer.Tick += (s, e) =>
        {
            foreach (Form open in Application.OpenForms)
            {
                if (open is BufferForm && open.Visible && !pressed.Contains("buffer"))
                {
                    pressed.Add("buffer");
                    BufferOptions options = (BufferOptions)typeof(BufferForm).GetField("bufferOptions", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(open);
                    // A distance of 10 map units, which is metres for these squares.
                    options.Distance = 10;
                    ((Button)typeof(BufferForm).GetField("okButton", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(open)).PerformClick();
                    return;
                }
                if (open is SetString && open.Visible && !pressed.Contains("name"))
                {
                    pressed.Add("name");
                    ((Button)typeof(SetString).GetField("okButton", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(open)).PerformClick();
                    return;
                }
            }
        };
        timer.Start();
        try
        {
            this.panel.BufferSelectedFeatures();
        }
        finally
        {
            timer.Dispose();
        }

        Assert.Equal(new[] { "buffer", "name" }, pressed.ToArray());
        // The buffer layer is added after the parcels layer, as a second entry.
        Assert.Equal(2, tab.GetFeatureLayersByPriority().Count);
        FeatureLayer buffers = tab.GetFeatureLayersByPriority()[1];
        Assert.NotEqual(parcels.Name, buffers.Name);
        Assert.Equal(2, buffers.FeatureTable.Count);
        foreach (Feature buffer in buffers.FeatureTable)
        {
            Nts.Geometry geometry = buffer.Geometry.ToNts();
            // A 100 m square grown by 10 m: 120 x 120 less the rounded corners.
            Assert.InRange(geometry.Area, 14000, 14400);
        }
        // Buffering clears the selection, and the layers panel now lists two nodes.
        Assert.Empty(tab.GetSelectedFeatures());
        Assert.Equal(2, ((TreeView)this.layers.Controls[0]).Nodes.Count);
    }
}
