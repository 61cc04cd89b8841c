using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using DevComponents.DotNetBar;
using Xunit;
using Zalnonor.DotNetMap.Map.Layers;
using Zalnonor.DotNetMap.UI;
using Zalnonor.DotNetMap.UI.Forms;
using Zalnonor.SpatialManager.Common.Utils;
using Zalnonor.SpatialManager.WinApp.Base;
using AttributesTable = NetTopologySuite.Features.AttributesTable;
using Nts = NetTopologySuite.Geometries;

/// <summary>
/// The main window made the way SplashForm makes it, behind the licence check, with the user
/// folder moved to a temporary one.
/// </summary>
public class MainFormTests : UserFolderTest
{
    public MainFormTests() : base(EditionEnum.SpMap_Manager)
    {
    }

    private static T Field<T>(object owner, string name)
    {
        return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
    }

    internal static ToolStripItem FindItem(Control parent, string name)
    {
        foreach (Control control in parent.Controls)
        {
            ToolStrip strip = control as ToolStrip;
            ToolStripItem[] found = strip == null ? new ToolStripItem[0] : strip.Items.Find(name, true);
            if (found.Length > 0)
            {
                return found[0];
            }
            ToolStripItem inner = FindItem(control, name);
            if (inner != null)
            {
                return inner;
            }
        }
        return null;
    }

    /// <summary>
    /// A left click on the control, as its window gets it: pressed at the first point and released
    /// at the last (a rectangle on the map).
    /// </summary>
    internal static void Click(Control control, params System.Drawing.PointF[] at)
    {
        foreach (int message in new[] { 0x201, 0x202 }) // WM_LBUTTONDOWN, WM_LBUTTONUP
        {
            System.Drawing.PointF point = message == 0x201 ? at[0] : at[at.Length - 1];
            typeof(Control).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { Message.Create(control.Handle, message, (IntPtr)(0x202 - message), (IntPtr)(((int)point.Y << 16) | (int)point.X)) });
        }
    }

    [DllImport("libX11")] private static extern IntPtr XOpenDisplay(IntPtr name);
    [DllImport("libX11")] private static extern IntPtr XDefaultRootWindow(IntPtr display);
    [DllImport("libX11")] private static extern int XSelectInput(IntPtr display, IntPtr window, IntPtr mask);
    [DllImport("libX11")] private static extern IntPtr XInternAtom(IntPtr display, string name, bool onlyIfExists);
    [DllImport("libX11")] private static extern int XSync(IntPtr display, bool discard);
    [DllImport("libX11")] private static extern int XPending(IntPtr display);
    [DllImport("libX11")] private static extern int XNextEvent(IntPtr display, long[] e);
    [DllImport("libX11")] private static extern int XCloseDisplay(IntPtr display);

    /// <summary>
    /// Whether the action asks the window manager to activate a window (CI runs none): a second
    /// connection to the display watches the root window for the request.
    /// </summary>
    private static bool AsksActivation(Action action)
    {
        IntPtr display = XOpenDisplay(IntPtr.Zero);
        XSelectInput(display, XDefaultRootWindow(display), (IntPtr)(1 << 19)); // SubstructureNotifyMask
        XSync(display, false);
        action();
        long[] e = new long[24];
        bool asked = false;
        for (int i = 0; i < 20 && !asked; i++)
        {
            System.Threading.Thread.Sleep(10);
            Application.DoEvents();
            XSync(display, false);
            while (XPending(display) > 0)
            {
                XNextEvent(display, e);
                asked |= (int)e[0] == 33 && e[5] == (long)XInternAtom(display, "_NET_ACTIVE_WINDOW", false); // a ClientMessage
            }
        }
        XCloseDisplay(display);
        return asked;
    }

    [Fact]
    public void TheFileGivenAsArgumentIsAMapWhoseLayersTheLayersPanelListsOrdersAndShowsAndTheRibbonButtonsReachTheirCommands()
    {
        string path = Path.Combine(this.root, "parcels.shp");
        Nts.GeometryFactory factory = new Nts.GeometryFactory();
        NetTopologySuite.IO.Esri.Shapefile.WriteAllFeatures(new[]
        {
            new NetTopologySuite.Features.Feature(factory.ToGeometry(new Nts.Envelope(1000, 1100, 2000, 2100)), new AttributesTable { { "NAME", "west" } }),
            new NetTopologySuite.Features.Feature(factory.ToGeometry(new Nts.Envelope(1300, 1400, 2000, 2100)), new AttributesTable { { "NAME", "east" } })
        }, path);
        using (MainForm form = ToolJobsTests.Open(path))
        {
            FeatureLayer layer = Assert.Single(Assert.Single(form.MapView.MapTabs).GetFeatureLayersByPriority());
            Assert.Equal("parcels", layer.Name);
            LayerInfoPanel layers = Field<LayerInfoPanel>(form, "layerInfoPanel");
            MapControl map = form.MapView.SelectedMapTab.GetMapControl();
            Assert.Same(map, layers.CurrentMap);
            TreeView tree = (TreeView)layers.Controls[0];
            Assert.Equal("parcels", Assert.Single(tree.Nodes.Cast<TreeNode>()).Text);
            // The layers panel is on screen in the Layers ribbon tab (shown last).
            Assert.True(layers.Visible && layers.Width > 100, layers.Width.ToString());

            // A left click selects the feature under it; its centroid is a new layer, the active one, listed on top.
            Click(map, map.ToScreen(1050, 2050));
            Assert.Equal(new[] { layer.FeatureTable[0] }, map.SelectedFeatures);
            ToolJobsTests.Run(form, "buttonItem39");
            FeatureLayer centroids = form.MapView.SelectedMapTab.GetFeatureLayersByPriority()[1];
            Func<string[]> listed = () => tree.Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray();
            Assert.Equal(new[] { centroids.Name, "parcels" }, listed());
            FindItem(form, "buttonItem15").PerformClick(); // the whole map

            // The outline and text colours and the fill button restyle the open map's layers.
            Field<ColorPickerDropDown>(form, "colorPickerDropDown1").SelectedColor = System.Drawing.Color.Blue;
            Field<ColorPickerDropDown>(form, "colorPickerDropDown2").SelectedColor = System.Drawing.Color.Red;
            FindItem(form, "buttonItem59").PerformClick();
            Assert.Equal(System.Drawing.Color.Red.ToArgb(), ((VectorLayer)layer).Style.Line.Color.ToColor(255).ToArgb());
            using (System.Drawing.Bitmap shot = new System.Drawing.Bitmap(map.Width, map.Height))
            {
                map.DrawToBitmap(shot, new System.Drawing.Rectangle(0, 0, map.Width, map.Height));
                System.Drawing.PointF inside = map.ToScreen(1350, 2050);
                System.Drawing.Color fill = shot.GetPixel((int)inside.X, (int)inside.Y);
                Assert.True(fill.B > fill.R + 60, fill.ToString());
            }

            // A click in Identify mode shows the feature's fields in the properties dock.
            FindItem(form, "buttonItem14").PerformClick();
            Assert.Equal(MapControlModes.Identify, map.Mode);
            Click(map, map.ToScreen(1350, 2050));
            ListView properties = Field<Control>(form, "objectProperties").Controls.OfType<ListView>().Single();
            Assert.Contains("east", properties.Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text));

            // Move up and down move the active layer (the one identified) in the drawing order and in the panel.
            FindItem(form, "buttonItem56").PerformClick();
            Assert.Equal(new[] { "parcels", centroids.Name }, listed());
            Assert.Same(layer, map.RenderLayers[1]);

            // The new map button adds an empty map tab and selects it; the other tab shows its layers again.
            FindItem(form, "buttonItem55").PerformClick();
            Assert.Equal(2, form.MapView.MapTabs.Count);
            Assert.Empty(form.MapView.SelectedMapTab.GetFeatureLayersByPriority());
            Assert.Empty(tree.Nodes);
            Field<Bar>(form.MapView, "dockBar").SelectedDockContainerItem = ((PanelDockContainer)form.MapView.MapTabs[0].Parent).DockContainerItem;
            Assert.Same(map, layers.CurrentMap);
            Assert.Equal(new[] { "parcels", centroids.Name }, listed());
            FindItem(form, "buttonItem57").PerformClick();
            Assert.Equal(new[] { centroids.Name, "parcels" }, listed());

            // With the current-layer scope a rectangle selects the features of the layer picked in the
            // panel only, and leaves the view where it was; clicks on the panel, the map and the panel
            // again leave the program running.
            Field<ComboBoxItem>(form, "comboBoxItem2").SelectedIndex = 1;
            FindItem(form, "buttonItem24").PerformClick();
            FindItem(form, "buttonItem15").PerformClick();
            System.Drawing.PointF corner = map.ToScreen(1000, 2000);
            System.Drawing.PointF[] all = { new System.Drawing.PointF(1, 1), new System.Drawing.PointF(map.Width - 2, map.Height - 2) };
            Action<int> pick = i => Click(tree, new System.Drawing.PointF(tree.Nodes[i].Bounds.X + 2, tree.Nodes[i].Bounds.Y + 2));
            pick(1);
            Click(map, all);
            Assert.Equal(2, map.SelectedFeatures.Count);
            pick(0);
            Click(map, all);
            Assert.Equal(new[] { centroids.FeatureTable[0] }, map.SelectedFeatures);
            Assert.Equal(corner, map.ToScreen(1000, 2000));

            // Undocked, the panel shows on screen (the picked layer highlighted) and asks to be the
            // active window; losing the focus puts it back in the ribbon, where a click on a layer
            // leaves it, though a layer added while it floated overflowed the floating panel.
            Assert.True(AsksActivation(() => FindItem(form, "buttonItem58").PerformClick()));
            Form floating = layers.FindForm();
            Assert.True(floating.TopLevel && layers.SelectedLayer == centroids);
            Func<bool> highlighted = () =>
            {
                using (System.Drawing.Bitmap pixel = new System.Drawing.Bitmap(1, 1))
                using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(pixel))
                {
                    for (int i = 0; i < 20; i++)
                    {
                        Application.DoEvents();
                        g.CopyFromScreen(tree.PointToScreen(tree.Nodes[0].Bounds.Location + new System.Drawing.Size(3, 3)), System.Drawing.Point.Empty, pixel.Size);
                        if (pixel.GetPixel(0, 0).ToArgb() == System.Drawing.SystemColors.Highlight.ToArgb())
                        {
                            return true;
                        }
                        System.Threading.Thread.Sleep(50);
                    }
                    return false;
                }
            };
            Assert.True(highlighted());
            ToolJobsTests.Run(form, "buttonItem39");
            typeof(Form).GetMethod("OnDeactivate", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(floating, new object[] { EventArgs.Empty });
            Assert.Same(Field<ControlContainerItem>(form, "controlContainerItem1").Control, floating.Parent);
            Assert.True(highlighted());
            pick(0);
            Assert.Same(Field<ControlContainerItem>(form, "controlContainerItem1").Control, floating.Parent);

            // Unchecking a layer in the panel hides it.
            tree.Nodes[1].Checked = false;
            Assert.False(centroids.Visible);

            // A dock button is checked when a press would hide its tab (in front and shown): the tasks
            // button brings the Tasks tab, behind the browser's at the start, to the front; a click on
            // the browser's tab brings that back; twice more, the tasks button hides the Tasks tab; the
            // properties bar's own close button hides it.
            Bar bar1 = Field<Bar>(form, "bar1");
            Func<string> docks = () => string.Concat(new[] { 21, 22, 23 }.Select(i => Field<ButtonItem>(form, "buttonItem" + i).Checked ? "x" : "-"));
            Assert.Equal("x-x", docks());
            FindItem(form, "buttonItem22").PerformClick();
            Assert.Same(Field<DockContainerItem>(form, "dockContainerItem2"), bar1.SelectedDockContainerItem);
            Assert.Equal("-xx", docks());
            TabStrip tabs = bar1.Controls.OfType<TabStrip>().Single();
            Click(tabs, tabs.Tabs[0].DisplayRectangle.Location + new System.Drawing.Size(3, 3));
            Assert.Equal("x-x", docks());
            FindItem(form, "buttonItem22").PerformClick();
            FindItem(form, "buttonItem22").PerformClick();
            Assert.False(Field<DockContainerItem>(form, "dockContainerItem2").Visible);
            Field<Bar>(form, "bar2").Controls.OfType<ToolStrip>().Single().Items.OfType<ToolStripButton>().Single().PerformClick();
            Assert.Equal("x--", docks());

            AppControl appControl = Field<AppControl>(form, "appControl");
            form.Close();
            Assert.True(File.Exists(appControl.AppLayoutFile.FullName));
        }
    }

    [Fact]
    public void TheWindowBoundsSavedOnClosingAreThoseOfTheNextStart()
    {
        using (MainForm form = new MainForm(new string[0], CreateAppControl()))
        {
            form.Show();
            Application.DoEvents();
            form.Bounds = new System.Drawing.Rectangle(30, 40, 900, 600);
            Application.DoEvents();
            form.Close();
        }
        using (MainForm form = new MainForm(new string[0], CreateAppControl()))
        {
            form.Show();
            Application.DoEvents();
            Assert.Equal(new System.Drawing.Rectangle(30, 40, 900, 600), form.Bounds);
            form.Close();
        }
    }
}
