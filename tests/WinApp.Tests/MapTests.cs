using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xunit;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Zalnonor.DotNetMap.Data.ApiKey;
using Zalnonor.DotNetMap.Data.Features;
using Zalnonor.DotNetMap.Data.Providers;
using Zalnonor.DotNetMap.Geometries;
using Zalnonor.DotNetMap.Map.Layers;
using Zalnonor.DotNetMap.Map.Selection;
using Zalnonor.DotNetMap.UI;
using Zalnonor.DotNetMap.UI.Print;
using Point = Zalnonor.DotNetMap.Geometries.Point;

public class MapTests
{
    [Fact]
    public void A_keyed_provider_is_enabled_only_once_its_key_is_set()
    {
        ApiKeyManager.RegisterProvider("TestKeyed", ApiKeyCapabilityTypeEnum.ReverseGeocoding);
        Assert.False(ApiKeyManager.IsProviderCapabilityEnabled("TestKeyed", ApiKeyCapabilityTypeEnum.ReverseGeocoding));
        Assert.True(ApiKeyManager.IsProviderCapabilityEnabled("TestKeyed", ApiKeyCapabilityTypeEnum.Tiles));
        ApiKeyManager.SetProviderApiKey("TestKeyed", new ApiKeyProviderSerializable { Name = "TestKeyed", UserApiKey = " k1 " }.CleanUserApiKey);
        Assert.True(ApiKeyManager.IsProviderCapabilityEnabled("TestKeyed", ApiKeyCapabilityTypeEnum.ReverseGeocoding));
        Assert.Equal("k1", ApiKeyManager.GetProviderApiKey("TestKeyed"));
    }

    private static Feature Square(double x, double y, double size)
    {
        Feature feature = new Feature();
        feature.Geometry = new Polygon(new LinearRing(new[] { new Point(x, y), new Point(x + size, y), new Point(x + size, y + size), new Point(x, y + size), new Point(x, y) }));
        return feature;
    }

    private static void Mouse(MapControl map, string name, System.Drawing.Point at)
    {
        typeof(Control).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(map, new object[] { new MouseEventArgs(MouseButtons.Left, 1, at.X, at.Y, 0) });
    }

    private static System.Drawing.Point Screen(MapControl map, double x, double y)
    {
        PointF p = map.ToScreen(x, y);
        return new System.Drawing.Point((int)Math.Round(p.X), (int)Math.Round(p.Y));
    }

    [Fact]
    public void MapControlZoomsToTheLayerAndAPointClickSelectsTheFeatureUnderIt()
    {
        SelectableFeatureTable table = new SelectableFeatureTable();
        Feature west = Square(1000, 2000, 100);
        Feature east = Square(1400, 2100, 100);
        table.Add(west);
        table.Add(east);
        VectorLayer layer = new VectorLayer("squares", table) { Selectable = true };
        using (Form form = new Form { ClientSize = new Size(400, 300) })
        {
            MapControl map = new MapControl { Dock = DockStyle.Fill };
            form.Controls.Add(map);
            form.Show();
            Application.DoEvents();
            map.Layers.Add(layer);
            map.ZoomToLayer(layer);
            BoundingBox extent = map.Extent;
            Assert.True(extent.XMin <= 1000 && extent.XMax >= 1500 && extent.YMin <= 2000 && extent.YMax >= 2200);
            Assert.Equal(500, extent.Width, 6);
            SelectionChangedEventArgs raised = null;
            map.SelectionChanged += (s, e) => raised = e;
            System.Drawing.Point inEast = Screen(map, 1450, 2150);
            Mouse(map, "OnMouseDown", inEast);
            Mouse(map, "OnMouseUp", inEast);
            Assert.Equal(new[] { east }, map.SelectedFeatures);
            Assert.False(raised.ControlSelection);
            Assert.Equal(layer.Id, UIEngine.GetFeatureLayerId(raised.ExplicitlySelectedFeatures[0]));
            Application.DoEvents();
        }
    }

    [Fact]
    public void A_dragged_rectangle_selects_only_in_selectable_visible_layers()
    {
        SelectableFeatureTable table = new SelectableFeatureTable();
        Feature a = Square(0, 0, 10);
        Feature b = Square(50, 0, 10);
        table.Add(a);
        table.Add(b);
        SelectableFeatureTable lockedTable = new SelectableFeatureTable();
        lockedTable.Add(Square(5, 5, 10));
        using (Form form = new Form { ClientSize = new Size(400, 300) })
        {
            MapControl map = new MapControl { Dock = DockStyle.Fill };
            form.Controls.Add(map);
            form.Show();
            map.Layers.Add(new VectorLayer("open", table) { Selectable = true });
            map.Layers.Add(new VectorLayer("locked", lockedTable) { Selectable = false });
            map.ZoomAll();
            Mouse(map, "OnMouseDown", Screen(map, -1, 30));
            Mouse(map, "OnMouseUp", Screen(map, 20, -1));
            Assert.Equal(new[] { a }, map.SelectedFeatures);
            map.InvertSelection();
            Assert.Equal(new[] { b }, map.SelectedFeatures);
        }
    }

    [Fact]
    public void A_cancelled_visibility_change_keeps_the_layer_visible()
    {
        VectorLayer layer = new VectorLayer("l", Guid.NewGuid());
        int changed = 0;
        layer.VisibilityChanging += (s, e) => ((System.ComponentModel.CancelEventArgs)e).Cancel = true;
        layer.VisibilityChanged += (s, e) => changed++;
        layer.Visible = false;
        Assert.True(layer.Visible);
        Assert.Equal(0, changed);
    }

    [Fact]
    public void The_layer_tree_lists_the_top_layer_first_and_its_check_boxes_show_and_hide_layers()
    {
        VectorLayer bottom = new VectorLayer("bottom", Guid.NewGuid()) { Priority = 1 };
        VectorLayer top = new VectorLayer("top", Guid.NewGuid()) { Priority = 2 };
        using (Form form = new Form())
        {
            MapControl map = new MapControl();
            Zalnonor.DotNetMap.UI.Forms.LayerControl tree = new Zalnonor.DotNetMap.UI.Forms.LayerControl { Dock = DockStyle.Fill };
            form.Controls.Add(tree);
            form.Show();
            map.Layers.Add(top);
            map.Layers.Add(bottom);
            tree.CurrentMapControl = map;
            Assert.Equal(new[] { "top", "bottom" }, new[] { tree.Nodes[0].Text, tree.Nodes[1].Text });
            bottom.Priority = 3;
            Assert.Equal("bottom", tree.Nodes[0].Text);
            tree.Nodes[1].Checked = false;
            Assert.False(top.Visible);
            tree.SelectedLayer = top;
            Assert.Same(top, tree.SelectedLayer);
        }
    }

    [Fact]
    public void The_print_document_fits_and_aligns_the_map_extent_within_the_margins()
    {
        SelectableFeatureTable table = new SelectableFeatureTable();
        table.Add(Square(0, 0, 400));
        VectorLayer layer = new VectorLayer("wide", table);
        layer.Style.Fill.Opacity = 100;
        MapControl map = new MapControl { Size = new Size(400, 100) };
        map.Layers.Add(layer);
        map.ZoomToExtent(new BoundingBox(0, 0, 400, 100));
        Document document = new Document(map) { MapAlignment = ContentAlignment.TopCenter };
        Rectangle bounds = document.GetMapBounds(new Rectangle(50, 50, 400, 400), map.Extent);
        Assert.Equal(new Rectangle(50, 50, 400, 100), bounds);
        using (Bitmap page = new Bitmap(500, 500))
        using (Graphics g = Graphics.FromImage(page))
        {
            g.Clear(Color.White);
            typeof(Document).GetMethod("OnPrintPage", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(document, new object[] { new System.Drawing.Printing.PrintPageEventArgs(g, new Rectangle(50, 50, 400, 400), new Rectangle(0, 0, 500, 500), new System.Drawing.Printing.PageSettings()) });
            Assert.Equal(layer.Style.Fill.BackColor.ToColor(255).ToArgb(), page.GetPixel(250, 100).ToArgb());
            Assert.Equal(Color.White.ToArgb(), page.GetPixel(250, 300).ToArgb());
        }
    }
}
