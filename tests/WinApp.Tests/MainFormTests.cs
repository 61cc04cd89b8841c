using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using Zalnonor.DotNetMap.Map.Layers;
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

    [Fact]
    public void TheFileGivenAsArgumentIsALayerOfTheMapAndOfTheLayersPanelAndARibbonButtonReachesItsCommand()
    {
        string path = Path.Combine(this.root, "parcels.shp");
        Nts.GeometryFactory factory = new Nts.GeometryFactory();
        NetTopologySuite.IO.Esri.Shapefile.WriteAllFeatures(new[]
        {
            new NetTopologySuite.Features.Feature(factory.ToGeometry(new Nts.Envelope(1000, 1100, 2000, 2100)), new AttributesTable { { "NAME", "west" } })
        }, path);
        AppControl appControl = CreateAppControl();
        using (MainForm form = new MainForm(new[] { path }, appControl))
        {
            form.Show();
            Application.DoEvents();

            FeatureLayer layer = Assert.Single(Assert.Single(form.MapView.MapTabs).GetFeatureLayersByPriority());
            Assert.Equal("parcels", layer.Name);
            LayerInfoPanel layers = Field<LayerInfoPanel>(form, "layerInfoPanel");
            Assert.Same(form.MapView.SelectedMapTab.GetMapControl(), layers.CurrentMap);
            TreeView tree = (TreeView)layers.Controls[0];
            Assert.Equal("parcels", Assert.Single(tree.Nodes.Cast<TreeNode>()).Text);

            // The zoom in button (off until a map is open) puts the map in zoom in mode.
            ToolStripItem zoomIn = FindItem(form, "buttonItem11");
            Assert.True(zoomIn.Enabled);
            zoomIn.PerformClick();
            Assert.Equal(MapControlModes.ZoomIn, form.MapView.SelectedMapTab.GetMapControl().Mode);

            // The new map button adds an empty map tab and selects it.
            FindItem(form, "buttonItem55").PerformClick();
            Assert.Equal(2, form.MapView.MapTabs.Count);
            Assert.Empty(form.MapView.SelectedMapTab.GetFeatureLayersByPriority());

            form.Close();
        }
        Assert.True(File.Exists(appControl.AppLayoutFile.FullName));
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
