/*
 * These tests run whole tool jobs through the main window, under the Enterprise edition, on
 * shapefiles the test writes with NetTopologySuite into its folder. Open builds and shows MainForm
 * and visits every ribbon tab. Run clicks a ribbon item, or runs an action, while a 50 ms timer
 * hands each modal dialog to the next answer. Map, Layer, Newest and Names read back the selected
 * map tab's layers or the file on disk, so comparing the two shows whether a save reached the
 * file. The web tests point the program's proxy at a local server.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using Zalnonor.Common;
using Zalnonor.DotNetMap.Data.Features;
using Zalnonor.DotNetMap.Data.Filters.SpatialOperators;
using Zalnonor.DotNetMap.Map.Layers;
using Zalnonor.DotNetMap.UI.Forms;
using Zalnonor.SpatialManager.Common.UI.Controls;
using Zalnonor.SpatialManager.Common.UI.Forms;
using Zalnonor.SpatialManager.Common.Utils;
using Zalnonor.SpatialManager.Tasks;
using Zalnonor.SpatialManager.WinApp.Base;
using AttributesTable = NetTopologySuite.Features.AttributesTable;
using Nts = NetTopologySuite.Geometries;
using BoundingBox = Zalnonor.DotNetMap.Geometries.BoundingBox;

/// <summary>
/// Each tool job run from its ribbon button of the main window, behind the licence check, on a
/// shapefile layer written by the test; the dialogs are answered by the test.
/// </summary>
public class ToolJobsTests : UserFolderTest
{
    /// <summary>
    /// One factory builds the test geometries and, in the vertices test, joins the output points
    /// into one MULTIPOINT for comparison.
    /// </summary>
    private static readonly Nts.GeometryFactory Factory = new Nts.GeometryFactory();

    /// <summary>
    /// Enterprise is the default edition here. The field calculator test switches
    /// LicenseGuard.TestEdition to Pro and back.
    /// </summary>
    public ToolJobsTests() : base(EditionEnum.Enterprise)
    {
    }

    /// <summary>A shapefile of the geometries, each with its NAME.</summary>
    private string Shapefile(string name, params object[] nameAndGeometry)
    {
        string path = Path.Combine(this.root, name + ".shp");
        List<NetTopologySuite.Features.Feature> features = new List<NetTopologySuite.Features.Feature>();
        for (int i = 0; i < nameAndGeometry.Length; i += 2)
        {
            // Arguments come in pairs, NAME then geometry, and NUM is the pair's index. For
            // example, Shapefile("p", "a", s0, "b", s1) writes a with NUM 0 and b with NUM 1.
            features.Add(new NetTopologySuite.Features.Feature((Nts.Geometry)nameAndGeometry[i + 1], new AttributesTable { { "NAME", nameAndGeometry[i] }, { "NUM", i / 2 } }));
        }
        NetTopologySuite.IO.Esri.Shapefile.WriteAllFeatures(features, path);
        return path;
    }

    private static Nts.Geometry Square(double x, double y, double size)
    {
        // The envelope takes x1, x2, y1, y2, so Square(5, 0, 10) becomes the rectangle polygon
        // from (5, 0) to (15, 10).
        return Factory.ToGeometry(new Nts.Envelope(x, x + size, y, y + size));
    }

    private static Nts.Geometry Point(double x, double y)
    {
        return Factory.CreatePoint(new Nts.Coordinate(x, y));
    }

    /// <summary>The main window made as SplashForm makes it, with the files opened.</summary>
    private static MainForm Create(params string[] files)
    {
        return new MainForm(files, CreateAppControl());
    }

    internal static MainForm Open(params string[] files)
    {
        MainForm form = Create(files);
        // Showing the window and pumping once lets it finish loading the files before the ribbon
        // is touched.
        form.Show();
        Application.DoEvents();
        // Each ribbon page is shown once, so its buttons are built.
        DevComponents.DotNetBar.RibbonControl ribbon = (DevComponents.DotNetBar.RibbonControl)typeof(MainForm).GetField("ribbonControl1", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(form);
        foreach (DevComponents.DotNetBar.RibbonTabItem tab in ribbon.Items.OfType<DevComponents.DotNetBar.RibbonTabItem>().ToArray())
        {
            ribbon.SelectedRibbonTabItem = tab;
            Application.DoEvents();
        }
        return form;
    }

    private static T Find<T>(Control form, string name) where T : Control
    {
        // Unlike Single, First tolerates a name found more than once and takes the first match in
        // search order.
        return (T)form.Controls.Find(name, true).First();
    }

    internal static IEnumerable<Control> Descendants(Control control)
    {
        // Walks depth first, yielding each control before its own children, over the whole tree
        // below the given control.
        return control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Descendants(c)));
    }

    /// <summary>The OK (or accept) button of a dialog is clicked.</summary>
    private static void Ok(Form dialog)
    {
        // The first visible button whose DialogResult is OK wins, with the AcceptButton as
        // fallback. A dialog with neither is simply closed.
        Button ok = Descendants(dialog).OfType<Button>().FirstOrDefault(b => b.DialogResult == DialogResult.OK && b.Visible) ?? dialog.AcceptButton as Button;
        if (ok == null)
        {
            dialog.Close();
            return;
        }
        ok.PerformClick();
    }

    /// <summary>
    /// Clicks the ribbon button; each modal dialog it opens is handed in turn to the answers (the
    /// last answers the rest; none: OK).
    /// </summary>
    internal static void Run(MainForm form, string button, params Action<Form>[] answers)
    {
        Run(form, () =>
        {
            // The assertion carries the button name as its message, so a missing or disabled item
            // names itself in the failure.
            ToolStripItem item = MainFormTests.FindItem(form, button);
            Assert.True(item != null && item.Enabled, button);
            item.PerformClick();
        }, answers);
    }

    /// <summary>Runs the action; each modal dialog it opens is handed in turn to the answers.</summary>
    internal static void Run(MainForm form, Action action, params Action<Form>[] answers)
    {
        // seen holds each dialog already answered, with the time it was first seen. next counts
        // the dialogs answered so far and picks the answer for the next one.
        Dictionary<Form, DateTime> seen = new Dictionary<Form, DateTime>();
        List<string> stuck = new List<string>();
        int next = 0;
        // Ticks come through whatever message loop is running, including a modal dialog's own.
        // That is how dialogs get answered while the action is still inside its click.
        using (Timer timer = new Timer { Interval = 50 })
        {
            timer.Tick += (s, e) =>
            {
                // A dialog is answered once its Load has ended: a Load handler may pump messages
                // (DoEvents), and an answer run from there would act on a half-loaded dialog.
                if (new System.Diagnostics.StackTrace().GetFrames().Any(f => f.GetMethod().Name == "OnLoad" && typeof(Form).IsAssignableFrom(f.GetMethod().DeclaringType)))
                {
                    return;
                }
                // Only visible modal forms are answered. The list is copied because answering may
                // close forms and change OpenForms.
                foreach (Form modal in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible).ToArray())
                {
                    if (!seen.ContainsKey(modal))
                    {
                        seen[modal] = DateTime.Now;
                        // With no answers, every dialog gets Ok; otherwise dialogs take the
                        // answers in order and the last one repeats. With answers (A, Ok), the
                        // first dialog gets A and every later dialog gets Ok.
                        Action<Form> answer = answers.Length == 0 ? Ok : answers[Math.Min(next++, answers.Length - 1)];
                        // BeginInvoke queues the answer on the dialog, so it runs after this tick
                        // returns rather than inside the timer handler.
                        modal.BeginInvoke(new Action(() => answer(modal)));
                    }
                    else if (DateTime.Now - seen[modal] > TimeSpan.FromSeconds(10))
                    {
                        // A dialog the answers left open fails the test instead of hanging it.
                        stuck.Add(modal.GetType().Name);
                        modal.Close();
                    }
                }
            };
            timer.Start();
            // The action runs to its end on this thread, while the timer answers any dialogs it
            // opens.
            action();
        }
        // A last DoEvents lets queued answers and closes finish before stuck is checked.
        Application.DoEvents();
        // A non-empty list names the types of dialogs that were closed by force after ten seconds.
        Assert.Empty(stuck);
    }

    private static MapWorkspaceControl Map(MainForm form)
    {
        return form.MapView.SelectedMapTab;
    }

    private static FeatureLayer Layer(MainForm form, string name)
    {
        // Single requires the layer name to be unique within the map.
        return Map(form).GetFeatureLayersByPriority().Single(l => l.Name == name);
    }

    /// <summary>The layer a job added last.</summary>
    private static FeatureLayer Newest(MainForm form)
    {
        return Map(form).GetFeatureLayersByPriority().Last();
    }

    private static void SelectAll(MainForm form, string layer)
    {
        // SelectModes.New replaces any earlier selection with every feature of the layer.
        Map(form).SelectFeaturesMode(Layer(form, layer).FeatureTable.ToList().AsReadOnly(), SelectModes.New);
        Application.DoEvents();
    }

    private static object[] Names(FeatureLayer layer)
    {
        return layer.FeatureTable.Select(f => f.Properties["NAME"].Value).ToArray();
    }

    private static object[] Names(string path)
    {
        // Reads NAME back from the file, so a change shows here only after it has been saved.
        return NetTopologySuite.IO.Esri.Shapefile.ReadAllFeatures(path).Select(f => f.Attributes["NAME"]).ToArray();
    }

    [Fact]
    public void SelectionAndAttributeJobsActOnTheLayer()
    {
        // Along x the parcels are a at 0..10, b at 5..15 and a at 100..110, all 10 high. The first
        // two overlap, and the third stands apart.
        string path = this.Shapefile("parcels", "a", Square(0, 0, 10), "b", Square(5, 0, 10), "a", Square(100, 0, 10));
        using (MainForm form = Open(path))
        {
            FeatureLayer parcels = Layer(form, "parcels");
            Map(form).SelectFeaturesMode(new List<Feature> { parcels.FeatureTable[0] }.AsReadOnly(), SelectModes.New);
            // With the first parcel selected, Intersects selects the features touching it: the
            // parcel itself and b, but not the far a.
            Run(form, "buttonItem29", dialog =>
            {
                Find<SpatialQuerySelector>(dialog, "sparialQuerySelector").SelectedSpatialOperation = SpatialOperation.Intersects;
                Find<Button>(dialog, "btnOk").PerformClick();
            });
            Assert.Equal(new object[] { "a", "b" }, Map(form).GetSelectedFeatures().Select(f => f.Properties["NAME"].Value).OrderBy(v => v));

            // Every a becomes z. The trailing Ok answers any later dialog.
            Run(form, "buttonItem33", dialog =>
            {
                Find<TextBox>(dialog, "txtOldValue").Text = "a";
                Find<TextBox>(dialog, "txtNewValue").Text = "z";
                Find<Button>(dialog, "btnReplaceAll").PerformClick();
            }, Ok);
            Assert.Equal(new object[] { "z", "b", "z" }, Names(parcels));

            // In one field, replace next replaces the match found and finds the next one.
            Run(form, "buttonItem33", dialog =>
            {
                // Restricted to the field at index 1, the two z rows give one replacement only:
                // the first becomes y, and the third stays z.
                Find<FieldSelector>(dialog, "fieldsCombobox").SelectedIndex = 1;
                Find<TextBox>(dialog, "txtOldValue").Text = "z";
                Find<TextBox>(dialog, "txtNewValue").Text = "y";
                Find<Button>(dialog, "btnReplace").PerformClick();
                Find<Button>(dialog, "btnReplaceNext").PerformClick();
                dialog.Close();
            });
            Assert.Equal(new object[] { "y", "b", "z" }, Names(parcels));

            Run(form, "buttonItem42", dialog =>
            {
                // Checking every value of the field at index 1 makes one new layer per value,
                // named parcels_ plus the value (b, y and z). parcels_z holds only the third
                // parcel.
                Find<FieldSelector>(dialog, "_fieldCombobox").SelectedIndex = 1;
                Find<Button>(dialog, "_checkAllButton").PerformClick();
                Find<Button>(dialog, "_okButton").PerformClick();
            }, Ok);
            Assert.Equal(new[] { "parcels", "parcels_b", "parcels_y", "parcels_z" }, Map(form).GetFeatureLayersByPriority().Select(l => l.Name).OrderBy(n => n));
            Assert.Equal(new object[] { "z" }, Names(Layer(form, "parcels_z")));

            Map(form).SetActiveLayer(parcels);
            // A run with no answers presses OK on any dialog.
            Run(form, "buttonItem3");
            Map(form).SelectFeaturesMode(new List<Feature> { parcels.FeatureTable[0], parcels.FeatureTable[2] }.AsReadOnly(), SelectModes.New);
            // fieldEditor sets the value editor, pushes the value into the selected features and
            // closes the dialog.
            Action<string> fieldEditor = value => Run(form, "buttonItem34", dialog =>
            {
                Find<ValueEditor>(dialog, "_popEditValue").Value = value;
                Find<Button>(dialog, "_buttonPopuate").PerformClick();
                dialog.Close();
            });
            // Rows 0 and 2 are selected, so they become q and b is left alone.
            fieldEditor("q");
            // The field editor writes the selection, and Save writes it to the file.
            Assert.Equal(new object[] { "q", "b", "q" }, Names(parcels));
            Run(form, "buttonItem3");
            Assert.Equal(new object[] { "q", "b", "q" }, Names(path));

            // The grid shows the map's selection as its rows, and a row picked in the grid is the map's selection.
            parcels.FeatureTable[0].Properties["NUM"].Value = null;
            Run(form, "buttonItem20");
            LayerDataGrid grid = form.MapView.LayerGrid;
            Map(form).SelectFeaturesMode(new List<Feature> { parcels.FeatureTable[1] }.AsReadOnly(), SelectModes.New);
            Assert.Equal(new[] { parcels.FeatureTable[1] }, grid.SelectedFeatures);
            // A click 5 pixels inside row 2 of the grid picks that row, and with it the third
            // parcel.
            MainFormTests.Click(grid, new System.Drawing.PointF(5, grid.GetRowDisplayRectangle(2, true).Y + 5));
            Assert.Equal(new[] { parcels.FeatureTable[2] }, Map(form).GetSelectedFeatures());
            Assert.Equal(new[] { parcels.FeatureTable[2] }, grid.SelectedFeatures);

            // In the grid, text in an empty number cell and a value left as it was leave the layer unmodified; the names typed are saved.
            Action<int, int, string> type = (column, row, text) =>
            {
                grid.CurrentCell = grid[column, row];
                grid.BeginEdit(true);
                grid.EditingControl.Text = text;
                grid.EndEdit();
            };
            // x cannot be stored in the empty NUM cell, and q is what row 2 already holds. Neither
            // edit marks the source modified.
            type(1, 0, "x");
            type(0, 2, "q");
            Assert.False(Map(form).CopySources()[parcels.Id].IsModified());
            // g and h do change the first two names, while NUM of the first row stays empty.
            type(0, 0, "g");
            type(0, 1, "h");
            Assert.Null(parcels.FeatureTable[0].Properties["NUM"].Value);
            Run(form, "buttonItem3");
            Assert.Equal(new object[] { "g", "h", "q" }, Names(path));

            // Paste adds copies of the selected features to the active layer.
            Map(form).SelectFeaturesMode(new List<Feature> { parcels.FeatureTable[1], parcels.FeatureTable[2] }.AsReadOnly(), SelectModes.New);
            // Rows 1 and 2 (h and q) are added again, so the file ends with five names.
            Run(form, "buttonItem9");
            Run(form, "buttonItem3");
            Assert.Equal(new object[] { "g", "h", "q", "h", "q" }, Names(path));

            // A layer from the selection holds copies: editing it leaves the source, and Save as writes it.
            Map(form).SelectFeaturesMode(new List<Feature> { parcels.FeatureTable[0], parcels.FeatureTable[1] }.AsReadOnly(), SelectModes.New);
            // The dialog's only text box names the new layer sel, made from the first two parcels.
            Run(form, "buttonItem10", dialog =>
            {
                Descendants(dialog).OfType<TextBox>().Single().Text = "sel";
                Ok(dialog);
            });
            Map(form).SetActiveLayer(Layer(form, "sel"));
            // n is written into the copies in sel, and the names in parcels stay unchanged.
            fieldEditor("n");
            Assert.Equal(new object[] { "g", "h", "q", "h", "q" }, Names(parcels));
            Run(form, "buttonItem4", dialog =>
            {
                // The combo box showing sel is given the full path without an extension, and
                // sel.shp is the file written.
                Descendants(dialog).OfType<ComboBox>().Single(c => c.Text == "sel").Text = Path.Combine(this.root, "sel");
                ((Button)dialog.AcceptButton).PerformClick();
            });
            Assert.Equal(new object[] { "n", "n" }, Names(Path.Combine(this.root, "sel.shp")));

            // Delete in the grid asks before the selected rows' features leave the layer: No keeps them, Yes removes them, and Save writes the rest.
            Map(form).SelectFeaturesMode(new List<Feature> { parcels.FeatureTable[0], parcels.FeatureTable[1] }.AsReadOnly(), SelectModes.New);
            Map(form).SetActiveLayer(parcels);
            Run(form, "buttonItem20");
            // The Delete key reaches the grid through its protected OnKeyDown, raised by
            // reflection. The answer sets the question's DialogResult, which closes it.
            Action<DialogResult> delete = answer => Run(form, () => typeof(Control).GetMethod("OnKeyDown", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(grid, new object[] { new KeyEventArgs(Keys.Delete) }), dialog => dialog.DialogResult = answer);
            delete(DialogResult.No);
            // No keeps all five rows. Yes removes the two selected rows (g and h), leaving q, h
            // and q, which Save then writes.
            Assert.Equal(5, grid.RowCount);
            delete(DialogResult.Yes);
            Assert.Equal(3, grid.RowCount);
            Run(form, "buttonItem3");
            Assert.Equal(new object[] { "q", "h", "q" }, Names(path));

            // Closing the map while a cell holds text its field refuses closes it with no error.
            grid.CurrentCell = grid[1, 1];
            grid.BeginEdit(true);
            grid.EditingControl.Text = "abc";
            Run(form, "buttonItem6", dialog => Find<Button>(dialog, "buttonNo").PerformClick());
            Assert.Empty(form.MapView.MapTabs);
            form.Close();
            // After Close, the window is either disposed or hidden.
            Assert.True(form.IsDisposed || !form.Visible);
        }
    }

    [Fact]
    public void AnalysisJobsAddTheirResultLayers()
    {
        // Along x the parcels are a at 0..10, a at 10..20 and b at 50..60, all 10 high. The two a
        // squares share an edge.
        using (MainForm form = Open(this.Shapefile("parcels", "a", Square(0, 0, 10), "a", Square(10, 0, 10), "b", Square(50, 0, 10))))
        {
            SelectAll(form, "parcels");
            Run(form, "buttonItem39");
            // The job gives one point per parcel, at the centre of its square: 0..10 by 0..10
            // gives 5 5.
            Assert.Equal(new[] { "5 5", "15 5", "55 5" }, Newest(form).FeatureTable.Select(f => f.Geometry.ToNts().Coordinate).Select(c => c.X + " " + c.Y));

            SelectAll(form, "parcels");
            Run(form, "buttonItem38");
            FeatureLayer cells = Newest(form);
            // A cell per distinct vertex of the parcels (the two first share two).
            Assert.Equal(10, cells.FeatureTable.Count);
            // Exactly one cell contains a point just inside b's corner at (50, 0).
            Assert.Single(cells.FeatureTable, f => f.Geometry.ToNts().Contains(Point(50.1, 0.1)));

            SelectAll(form, "parcels");
            Run(form, "buttonItem37", dialog =>
            {
                // Of the parcels' fields, NAME is text: only NUM is offered as distance field, shown by its name.
                FieldSelector distanceFields = Descendants(dialog).OfType<FieldSelector>().Single();
                Assert.Equal(new[] { "NUM" }, distanceFields.Items.Cast<object>().Select(distanceFields.GetItemText));
                Descendants(dialog).OfType<BufferOptions>().Single().Distance = 1;
                Ok(dialog);
            }, Ok);
            FeatureLayer buffers = Newest(form);
            Assert.Equal(3, buffers.FeatureTable.Count);
            // A 10 by 10 square buffered by 1 has area 100 + 4 × 10 × 1 + π × 1² ≈ 143.14. The
            // range allows for the rounded corners being approximated by straight segments.
            Assert.All(buffers.FeatureTable, f => Assert.InRange(f.Geometry.ToNts().Area, 143, 144));

            Run(form, "buttonItem40", dialog =>
            {
                FieldSelector2[] sources = Descendants(dialog).OfType<FieldSelector2>().ToArray();
                sources[0].SelectedLayerName = buffers.Name;
                sources[1].SelectedLayerName = "parcels";
                Ok(dialog);
            }, Ok);
            // Trace of 320: each buffer holds its own parcel, giving 3 × 100. The buffers of the
            // two touching a squares also reach 1 into each other's parcel, adding two strips of 1
            // × 10.
            Assert.Equal(300 + 2 * 10, Newest(form).FeatureTable.Sum(f => f.Geometry.ToNts().Area), 6);

            Run(form, "buttonItem41", dialog =>
            {
                Descendants(dialog).OfType<FieldsGroupsByNameSelector>().Single().SelectedItem = Descendants(dialog).OfType<FieldsGroupsByNameSelector>().Single().Items.Cast<KeyValuePair<string, FieldList>>().Single(i => i.Key == "parcels");
                Descendants(dialog).OfType<FieldSelector>().Single().SelectedIndex = 1;
                Ok(dialog);
            }, Ok);
            // The areas 200 and 100 match the parcels merged by the field at index 1: the two a
            // squares together, then b alone.
            Assert.Equal(new[] { 200.0, 100.0 }, Newest(form).FeatureTable.Select(f => Math.Round(f.Geometry.ToNts().Area, 6)));
            form.Close();
        }
    }

    [Fact]
    public void EachGisToolAddsItsOutputLayer()
    {
        // The four points sit at the corners of a 10 by 10 square, in the order (0,0), (10,0),
        // (10,10), (0,10).
        using (MainForm form = Open(this.Shapefile("points", "a", Point(0, 0), "a", Point(10, 0), "b", Point(10, 10), "b", Point(0, 10))))
        {
            Dictionary<string, string> outputs = new Dictionary<string, string>();
            // tool selects every feature of the input layer and runs the button. It then asserts
            // that exactly one layer was added and stores that layer's name under the given key,
            // which later calls use as input.
            Action<string, string, string> tool = (button, layer, name) =>
            {
                SelectAll(form, layer);
                int count = Map(form).GetFeatureLayersByPriority().Count;
                Run(form, button);
                Assert.Equal(count + 1, Map(form).GetFeatureLayersByPriority().Count);
                outputs[name] = Newest(form).Name;
            };
            Func<string, Nts.Geometry[]> geometries = name => Layer(form, outputs[name]).FeatureTable.Select(f => f.Geometry.ToNts()).ToArray();

            tool("buttonItem44", "points", "line");
            // The line joins the points in their given order and is not closed.
            Assert.Equal("LINESTRING (0 0, 10 0, 10 10, 0 10)", Assert.Single(geometries("line")).AsText());
            tool("buttonItem46", "points", "edge");
            Assert.Equal(100, Assert.Single(geometries("edge")).Area, 6);
            tool("buttonItem47", "points", "hull");
            Assert.Equal(100, Assert.Single(geometries("hull")).Area, 6);
            tool("buttonItem50", "points", "triangles");
            // The square is split into two triangles of 50 each.
            Assert.Equal(new[] { 50.0, 50.0 }, geometries("triangles").Select(g => Math.Round(g.Area, 6)));
            tool("buttonItem53", outputs["triangles"], "envelopes");
            // Each triangle's envelope is the whole 10 by 10 square, area 100.
            Assert.All(geometries("envelopes"), g => Assert.Equal(100, g.Area, 6));
            tool("buttonItem49", outputs["triangles"], "union");
            Assert.Equal(100, Assert.Single(geometries("union")).Area, 6);
            // Each vertex of the polygon once, its ring's closing one not again.
            tool("buttonItem48", outputs["edge"], "vertices");
            Assert.Equal("MULTIPOINT ((0 0), (10 0), (10 10), (0 10))", Factory.BuildGeometry(geometries("vertices")).AsText());
            tool("buttonItem51", outputs["line"], "segments");
            // Three segments of 10 each, one per pair of consecutive points of the line.
            Assert.Equal(new[] { 10.0, 10.0, 10.0 }, geometries("segments").Select(g => g.Length));
            tool("buttonItem45", outputs["segments"], "aggregate");
            // Aggregating the segments gives back one geometry of length 30.
            Assert.Equal(30, Assert.Single(geometries("aggregate")).Length, 6);
            tool("buttonItem52", outputs["edge"], "polygons");
            Assert.Equal(100, Assert.Single(geometries("polygons")).Area, 6);
            tool("buttonItem43", outputs["line"], "simplified");
            // All of the line's corners are kept, so its length stays 30.
            Assert.Equal(30, Assert.Single(geometries("simplified")).Length, 6);
            form.Close();
        }
    }

    [Fact]
    public void PrintPreviewPlacesTheMapByTheChosenAlignmentWithinTheMargins()
    {
        using (MainForm form = Open(this.Shapefile("parcels", "a", Square(0, 0, 10))))
        {
            Zalnonor.DotNetMap.UI.Print.Document document = null;
            // The dialog's topButton is pressed, its document taken and the dialog closed; the
            // document is printed afterwards.
            Run(form, "buttonItem7", dialog =>
            {
                Find<DevComponents.DotNetBar.ButtonX>(dialog, "topButton").PerformClick();
                document = ((Zalnonor.SpatialManager.WinApp.PrintPreviewForm)dialog).GetDocument();
                dialog.Close();
            });
            System.Drawing.Printing.PreviewPrintController pages = new System.Drawing.Printing.PreviewPrintController();
            // A PreviewPrintController renders the pages into images instead of sending them to a
            // printer.
            document.PrintController = pages;
            document.Print();
            System.Drawing.Printing.PageSettings page = document.DefaultPageSettings;
            // This is the area inside the margins, in page units: the paper width less the left
            // and right margins, and the height less the top and bottom margins.
            System.Drawing.Rectangle margins = new System.Drawing.Rectangle(page.Margins.Left, page.Margins.Top, page.PaperSize.Width - page.Margins.Left - page.Margins.Right, page.PaperSize.Height - page.Margins.Top - page.Margins.Bottom);
            using (System.Drawing.Bitmap image = new System.Drawing.Bitmap(pages.GetPreviewPageInfo()[0].Image))
            {
                // The drawn map (all that is not white) spans the margins' width from their top, and not their height.
                double scale = image.Width / (double)page.PaperSize.Width;
                List<System.Drawing.Point> drawn = new List<System.Drawing.Point>();
                // Every second pixel is sampled in both directions. The ±3 pixel tolerance below
                // covers that step and rounding.
                for (int y = 0; y < image.Height; y += 2)
                {
                    for (int x = 0; x < image.Width; x += 2)
                    {
                        if (image.GetPixel(x, y).ToArgb() != System.Drawing.Color.White.ToArgb())
                        {
                            drawn.Add(new System.Drawing.Point(x, y));
                        }
                    }
                }
                Assert.InRange(drawn.Min(p => p.Y), margins.Top * scale - 3, margins.Top * scale + 3);
                Assert.InRange(drawn.Min(p => p.X), margins.Left * scale - 3, margins.Left * scale + 3);
                Assert.InRange(drawn.Max(p => p.X), margins.Right * scale - 3, margins.Right * scale + 3);
                // The lowest drawn pixel lies above three quarters of the margins' height, so the
                // map does not fill them downward.
                Assert.True(drawn.Max(p => p.Y) < margins.Top * scale + margins.Height * scale * 0.75);
            }
            form.Close();
        }
    }

    /// <summary>Runs the test with the local web server set as the program's web proxy.</summary>
    private static void WithLocalWebServerAsProxy(Action test)
    {
        // Port 0 lets the system pick a free port. The port actually bound is read from
        // LocalEndpoint.
        System.Net.Sockets.TcpListener server = LocalWebServer.Start(0);
        try
        {
            WebRequestProxy.ProxyHost = "127.0.0.1";
            WebRequestProxy.ProxyPort = ((System.Net.IPEndPoint)server.LocalEndpoint).Port;
            test();
        }
        finally
        {
            // The proxy is reset and the server stopped even when the test fails, so later tests
            // do not send through a stopped proxy.
            WebRequestProxy.ProxyHost = null;
            WebRequestProxy.ProxyPort = 0;
            server.Stop();
        }
    }

    [Fact]
    public void ReverseGeocodingWritesTheChosenAddressPartsOfEachPointIntoNewFields()
    {
        WithLocalWebServerAsProxy(() =>
        {
            using (MainForm form = Open(this.Shapefile("places", "m", Point(-3.9, 40.3), "p", Point(2.5, 48.7))))
            {
                Run(form, "buttonItem54", dialog =>
                {
                    // The first provider is chosen, and only the city and country parts are asked
                    // for.
                    Find<ComboBox>(dialog, "_cmbGeoService").SelectedItem = Zalnonor.DotNetMap.Data.Geolocation.GeolocationProviderManager.Providers[0];
                    ((GeocodeForm)dialog).SetSelectedTypes(new List<string> { "city", "country" });
                    Find<Button>(dialog, "_cmdOK").PerformClick();
                });
                FeatureTable places = Layer(form, "places").FeatureTable;
                // The two parts become new fields named city and country, placed after NAME and
                // NUM.
                Assert.Equal(new[] { "NAME", "NUM", "city", "country" }, places.Fields.Select(f => f.Name));
                Assert.Equal(new object[] { "Madrid", "France" }, new[] { places[0].Properties["city"].Value, places[1].Properties["country"].Value });
                // Closing the window asks whether to save the changed layer, and No closes it
                // without saving.
                Run(form, () => form.Close(), dialog => Find<Button>(dialog, "buttonNo").PerformClick());
            }
        });
    }

    [Fact]
    public void ABackgroundMapGoesUnderTheLayersAndShowsTheTilesOfTheProxyForTheMapScale()
    {
        WithLocalWebServerAsProxy(() =>
        {
            using (MainForm form = Open(this.Shapefile("parcels", "a", Square(1000000, 1000000, 100000))))
            {
                // The background map goes into the open map: 18 tile layers under parcels make 19
                // render layers, with parcels at index 0.
                Run(form, "buttonItem70");
                MapWorkspaceControl map = Map(form);
                Assert.Equal(19, map.GetRenderLayerCount());
                Assert.Equal("parcels", map.GetRenderLayer(0).Name);
                Zalnonor.DotNetMap.UI.MapControl control = map.GetMapControl();
                // Of the 18 tile layers exactly one is visible at the current scale, and its level
                // sets the tile size.
                TilesLayer shown = (TilesLayer)Assert.Single(Enumerable.Range(1, 18).Select(map.GetRenderLayer), l => l.IsVisibleAtScale(control.Scale));
                // The view is centred three quarters into a tile of the level shown, away from its label and border.
                double half = 20037508.342789244, size = 2 * half / (1 << shown.Level);
                // Trace at level 2: size = 2 × half / 4 ≈ 10018754. Then x = floor((half +
                // 2000000) / size) = 2 and y = floor((half − 2000000) / size) = 1, the tile
                // holding the point 2000000 right of the centre and 2000000 above it.
                int x = (int)Math.Floor((half + 2000000) / size), y = (int)Math.Floor((half - 2000000) / size);
                // cx and cy lie three quarters of the way across tile x and three quarters of the
                // way down tile y.
                double cx = -half + (x + 0.75) * size, cy = half - (y + 0.75) * size;
                BoundingBox extent = control.Extent;
                // The extent keeps its width and height, so the scale, and with it the visible
                // level, stays the same; only the centre moves to (cx, cy).
                control.ZoomToExtent(new BoundingBox(cx - (extent.XMax - extent.XMin) / 2, cy - (extent.YMax - extent.YMin) / 2, cx + (extent.XMax - extent.XMin) / 2, cy + (extent.YMax - extent.YMin) / 2));
                using (System.Drawing.Bitmap expected = new System.Drawing.Bitmap(new MemoryStream(LocalWebServer.Tile(shown.Level, x, y))))
                using (System.Drawing.Bitmap shot = new System.Drawing.Bitmap(control.Width, control.Height))
                {
                    control.DrawToBitmap(shot, new System.Drawing.Rectangle(0, 0, control.Width, control.Height));
                    // The pixel at the view's centre must equal pixel (192, 192) of the tile the
                    // local server returns for that level, x and y.
                    Assert.Equal(expected.GetPixel(192, 192).ToArgb(), shot.GetPixel(control.Width / 2, control.Height / 2).ToArgb());
                }
                Run(form, () => form.Close(), dialog => Find<Button>(dialog, "buttonNo").PerformClick());
            }
        });
    }

    [Fact]
    public void ABackgroundMapWithNoMapOpenIsANewMapOfItsLevels()
    {
        WithLocalWebServerAsProxy(() =>
        {
            using (MainForm form = Open())
            {
                // With no map open, the background map opens a new map tab holding only its 18
                // tile layers.
                Run(form, "buttonItem70");
                Assert.Single(form.MapView.MapTabs);
                Assert.Equal(18, Map(form).GetRenderLayerCount());
                Run(form, () => form.Close(), dialog => Find<Button>(dialog, "buttonNo").PerformClick());
            }
        });
    }

    [Fact]
    public void EscapeWhileAMapLoadsAsksWhetherTheLoadingStops()
    {
        string path = this.Shapefile("parcels", "a", Square(0, 0, 10), "b", Square(20, 0, 10));
        // Create is used, not Open, so the window is not yet shown and the file is still to be
        // loaded when the key arrives.
        using (MainForm form = Create(path))
        {
            // The key reaches the window while it loads the file given to it (at its first progress).
            Run(form, () =>
            {
                // Reading Handle creates the window handle, which BeginInvoke needs before the
                // form is shown.
                Assert.NotEqual(IntPtr.Zero, form.Handle);
                // The key is queued before Show. OnKeyDown is protected, so it is raised by
                // reflection.
                form.BeginInvoke(new Action(() => typeof(Control).GetMethod("OnKeyDown", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(form, new object[] { new KeyEventArgs(Keys.Escape) })));
                form.Show();
                Application.DoEvents();
            }, dialog => Find<Button>(dialog, "#-2106692812").PerformClick(), Ok);
            Assert.Empty(Map(form).GetFeatureLayersByPriority());
            form.Close();
        }
    }

    [Fact]
    public void FieldCalculatorNeedsItsEditionAndSavedLayersReachTheFile()
    {
        string path = this.Shapefile("parcels", "a", Square(0, 0, 10), "b", Square(20, 0, 10));
        using (MainForm form = Open(path))
        {
            FeatureLayer parcels = Layer(form, "parcels");
            // Under Pro, pressing the button leaves the names as they were.
            LicenseGuard.TestEdition = EditionEnum.Pro;
            Run(form, "buttonItem32");
            Assert.Equal(new object[] { "a", "b" }, Names(parcels));

            LicenseGuard.TestEdition = EditionEnum.Enterprise;
            Run(form, "buttonItem32", dialog =>
            {
                ((FieldCalculator)dialog).TargetFieldName = "NAME";
                ((FieldCalculator)dialog).ExpressionLiteral = "[NAME] & '-x'";
                // The target is the existing NAME field, so the result overwrites the names. Both
                // the layer and the file then show a-x and b-x.
                Ok(dialog);
            }, Ok);
            Assert.Equal(new object[] { "a-x", "b-x" }, Names(parcels));
            Assert.Equal(new object[] { "a-x", "b-x" }, Names(path));

            // A replacement makes the layer modified; the save question writes the checked layer.
            Run(form, "buttonItem33", dialog =>
            {
                Find<TextBox>(dialog, "txtOldValue").Text = "b-x";
                Find<TextBox>(dialog, "txtNewValue").Text = "saved";
                Find<Button>(dialog, "btnReplaceAll").PerformClick();
            }, Ok);
            Run(form, "buttonItem5", dialog =>
            {
                // The save dialog's list shows parcels as the only checked layer, and Ok saves it.
                ListView layers = Descendants(dialog).OfType<ListView>().Single();
                Assert.Equal(new[] { "parcels" }, layers.Items.Cast<ListViewItem>().Where(i => i.Checked).Select(i => i.Text));
                Ok(dialog);
            });

            // Closing the map asks again for a layer modified since: Cancel keeps the map, No closes it unsaved.
            Run(form, "buttonItem33", dialog =>
            {
                Find<TextBox>(dialog, "txtOldValue").Text = "a-x";
                Find<TextBox>(dialog, "txtNewValue").Text = "lost";
                Find<Button>(dialog, "btnReplaceAll").PerformClick();
            }, Ok);
            // Cancel at the close question keeps the map and the very same layer object.
            Run(form, "buttonItem6", dialog => Find<Button>(dialog, "buttonCancel").PerformClick());
            Assert.Same(parcels, Layer(form, "parcels"));
            // No closes the map without saving.
            Run(form, "buttonItem6", dialog => Find<Button>(dialog, "buttonNo").PerformClick());
            Assert.Empty(form.MapView.MapTabs);
            form.Close();
        }
        // The file has a-x from the calculator and saved from the checked save. lost never reached
        // it.
        Assert.Equal(new object[] { "a-x", "saved" }, Names(path));
    }
}
