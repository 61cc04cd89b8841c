/*
 * These tests drive single tool forms outside the main window, under the Pro edition handed to the
 * base. Each test builds a small in-memory layer whose features share one FieldList with a single
 * text field, Name. It then shows or hosts the form, answers the events through which the form
 * asks its host for data, and presses buttons or raises protected handlers by reflection. The
 * DoEvents after Show lets the form load and lay out before its controls are touched.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using Zalnonor.DotNetMap.Data.Features;
using Zalnonor.DotNetMap.Data.Providers;
using Zalnonor.DotNetMap.Data.Filters.SpatialOperators;
using Zalnonor.DotNetMap.Geometries;
using Zalnonor.DotNetMap.Map.Layers;
using Zalnonor.DotNetMap.UI.Forms;
using Zalnonor.SpatialManager.Common.Information;
using Zalnonor.SpatialManager.Common.UI.Controls;
using Zalnonor.SpatialManager.Common.Utils;
using Zalnonor.SpatialManager.Common.UI.Forms;
using Zalnonor.SpatialManager.Common.UI.Forms.Geocoding.Reverse;
using Zalnonor.SpatialManager.WinApp.Base;
using Zalnonor.SpatialManager.WinApp.Base.UI.Forms;
using Point = Zalnonor.DotNetMap.Geometries.Point;

/// <summary>
/// The tool forms, behind the licence check: each is filled on a shown form and what it hands its
/// caller is read back.
/// </summary>
public class ToolFormsTests : UserFolderTest
{
    public ToolFormsTests() : base(EditionEnum.Pro)
    {
    }

    private static T Find<T>(Control form, string name) where T : Control
    {
        // Controls.Find with true also searches nested controls. Single throws when the name is
        // missing or found twice, so a renamed or duplicated control fails the test at once
        // instead of the wrong one being used.
        return (T)form.Controls.Find(name, true).Single();
    }

    /// <summary>
    /// The arguments come in pairs, name then geometry: Layer("l", "a", p0, "b", p1) gives two
    /// features, a at p0 and b at p1. The count must be even, since the last pair's geometry is
    /// read at i + 1.
    /// </summary>
    private static VectorLayer Layer(string name, params object[] nameAndGeometry)
    {
        FieldList fields = new FieldList();
        fields.Add(new Field("Name", DataType.String, 20, null, false, true));
        SelectableFeatureTable table = new SelectableFeatureTable();
        table.AddFieldList(fields);
        for (int i = 0; i < nameAndGeometry.Length; i += 2)
        {
            Feature feature = new Feature(fields);
            feature.Properties["Name"].Value = nameAndGeometry[i];
            feature.Geometry = (Geometry)nameAndGeometry[i + 1];
            table.Add(feature);
        }
        return new VectorLayer(name, table) { Srid = 25830 };
    }

    [Fact]
    public void CancelWhileTheCheckedLayersAreHandedOnStopsAfterTheLayerInHandAndKeepsTheQuestionOpen()
    {
        // Both items are ConnectedLayer objects over one read-write connection to a.shp in the
        // test's folder. Only their names, a and b, differ, and handed records those names in the
        // order the form passes them on.
        AppControl appControl = CreateAppControl();
        Connection connection = new Manager().CreateConnection(System.IO.Path.Combine(this.root, "a.shp"), ConnectionMode.ReadWrite);
        List<string> handed = new List<string>();
        DialogResult afterYes = DialogResult.OK;
        DialogResult result = DialogResult.None;
        using (LayerSelectionForm form = new LayerSelectionForm(true))
        {
            Guid map = Guid.NewGuid();
            form.AddGroup(map, "map");
            foreach (string name in new[] { "a", "b" })
            {
                form.AddItem(map, new ConnectedLayer(appControl, name, Zalnonor.SpatialManager.Common.ConnectionReferenceTypes.FilePath, Guid.Empty, connection, "a", "a", Guid.Empty));
            }
            Button cancel = Find<Button>(form, "buttonCancel");
            // The user presses Cancel while the first layer is handed on.
            form.AddItemCheckedHandler((s, e) =>
            {
                // The name is recorded before Cancel is pressed, so any layer reached after the
                // cancel would still show up in handed.
                handed.Add(e.GetLayer().GetLayerName());
                cancel.PerformClick();
            });
            DialogsTests.WhileModal(() => result = form.ShowDialog(), shown =>
            {
                // Yes starts passing the checked layers on, and the handler cancels during the
                // first one. Reading DialogResult straight after shows whether Yes still closed
                // the form.
                Find<Button>(shown, "buttonYes").PerformClick();
                afterYes = shown.DialogResult;
                cancel.PerformClick();
            });
        }
        // Only a is handed, because the cancel inside the first call stops b from being reached.
        // afterYes staying None shows the question stayed open, and the later Cancel is what
        // closed it.
        Assert.Equal(new[] { "a" }, handed);
        Assert.Equal(DialogResult.None, afterYes);
        Assert.Equal(DialogResult.Cancel, result);
    }

    [Fact]
    public void AttributeGridExportsTheSelectedRowsToTheFileTheHostNames()
    {
        // There are three rows, and only the second and third are passed below as selected. The
        // name b,c holds a comma, which the export has to quote.
        VectorLayer layer = Layer("l", "a", new Point(0, 0), "b,c", new Point(1, 1), "d", new Point(2, 2));
        string file = System.IO.Path.GetTempFileName();
        List<string> seen = new List<string>();
        using (Form form = new Form())
        {
            DataGridWithNavigation grid = new DataGridWithNavigation { Dock = DockStyle.Fill };
            form.Controls.Add(grid);
            form.Show();
            // The last list names the features shown as selected, rows 1 and 2, so row a is left
            // out of the export.
            grid.DataGrid.SetActiveTable(layer.Id, "l", layer.FeatureTable, new List<Feature> { layer.FeatureTable[1], layer.FeatureTable[2] }, TableDesignMode.ReadOnly);
            Application.DoEvents();
            // These handlers act as the host. The first gives the start folder, the second
            // receives it as InitialDirectory and names the file, and the third is told the folder
            // of the chosen file. seen keeps their values in the order they are raised.
            grid.DirectoryPathRequested += (s, e) => e.DirectoryPath = "start";
            grid.ExportDataFileRequested += (s, e) =>
            {
                seen.Add(e.InitialDirectory);
                e.Filename = file;
            };
            grid.DirectoryPathUpdated += (s, e) => seen.Add(e.DirectoryPath);
            grid.Export();
        }
        Assert.Equal(new[] { "start", System.IO.Path.GetDirectoryName(file) }, seen);
        // Trace: the header Name, then b,c written inside quotes because of its comma, then d. The
        // unselected a is absent.
        Assert.Equal(new[] { "Name", "\"b,c\"", "d" }, System.IO.File.ReadAllLines(file));
        System.IO.File.Delete(file);
    }

    [Fact]
    public void FieldCalculatorBuildsTheExpressionPreviewsItAndNamesANewTargetField()
    {
        VectorLayer layer = Layer("l", "a", new Point(0, 0), "b", new Point(1, 1));
        using (FieldCalculator calculator = new FieldCalculator { SourceTable = "l", TargetTable = "l", TargetFieldName = "Label" })
        {
            calculator.Tables = new SortedDictionary<string, FieldList> { { "l", layer.FeatureTable.Fields } };
            calculator.FieldValuesRequested += (s, e) => e.Values = new List<object> { "b" }.AsReadOnly();
            calculator.PreviewTableRequested += (s, e) => e.FeatureTable = layer.FeatureTable;
            calculator.Show();
            Application.DoEvents();
            ListBox fields = calculator.Controls.OfType<ListBox>().First(l => l.Items.Count == 1 && l.Items[0] is Field);
            fields.SelectedIndex = 0;
            // OnDoubleClick is protected, so it is raised by reflection. Double-clicking the
            // selected field is what writes [Name] into the expression, as the first assertion
            // shows.
            typeof(Control).GetMethod("OnDoubleClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(fields, new object[] { EventArgs.Empty });
            calculator.ExpressionLiteral += " & '-x'";
            Find<Button>(calculator, "previewButton").PerformClick();
            Assert.Equal("[Name] & '-x'", calculator.ExpressionLiteral);
            // Each preview value is the row's Name followed by -x, so a gives a-x and b gives b-x.
            // Naming Label as the target does not add it to the table.
            Assert.Equal(new[] { "a-x", "b-x" }, calculator.PreviewValues);
            Assert.Equal("l", calculator.SourceTable);
            Assert.Equal("Label", calculator.TargetField.Name);
            Assert.Null(layer.FeatureTable.Fields.GetFieldByName("Label"));
            Assert.False(calculator.ApplyToSelection);
        }
    }

    /// <summary>A map view holding the layer, its sources made with a program control over the temporary user folder.</summary>
    private static MapWorkspaceControl Workspace(params VectorLayer[] layers)
    {
        Zalnonor.SpatialManager.WinApp.Base.AppControl control = CreateAppControl();
        MapWorkspaceControl workspace = new MapWorkspaceControl();
        foreach (VectorLayer layer in layers)
        {
            workspace.AddFeatureTableSource(control, layer.FeatureTable, layer.Name);
        }
        return workspace;
    }

    [Fact]
    public void GisToolsDialogGivesThePointsToLineOptionsTheFieldsOfTheChosenLayer()
    {
        // The four points fall into two groups by Name: a at (0,0) and (1,0), b at (5,5) and
        // (6,5).
        MapWorkspaceControl workspace = Workspace(Layer("points", "a", new Point(0, 0), "a", new Point(1, 0), "b", new Point(5, 5), "b", new Point(6, 5)));
        using (GisToolsDialog form = new GisToolsDialog(workspace, GisToolOperationEnum.PointsToLine))
        {
            GisToolsPointsToLineOptions options = new GisToolsPointsToLineOptions { ClosePolylines = false, ShowClosePolylines = false };
            form.SetCustomOptions(options);
            form.SetLayers(workspace.GetFeatureLayersByName());
            // With selection unavailable, the dialog hands back the whole layer, which
            // GetSelectionMode reports as FeatureSource.Layer.
            form.SetSelectionAvailable(false);
            form.Show();
            Application.DoEvents();
            FieldSelector groupBy = options.Controls.OfType<FieldSelector>().Last();
            groupBy.SelectedIndex = 1;
            Find<Button>(form, "m_okButton").PerformClick();

            Assert.Equal(DialogResult.OK, form.DialogResult);
            Assert.Equal(FieldSelector2.FeatureSource.Layer, form.GetSelectionMode());
            Assert.Equal("points", form.GetSelectedLayerName());
            GisToolsPointsToLineOptions chosen = Assert.IsType<GisToolsPointsToLineOptions>(form.GetCustomOptions());
            Assert.Equal("Name", chosen.GroupByField.Name);
            FeatureTable source = workspace.FindSourceByName(form.GetSelectedLayerName()).GetLayer().FeatureTable;
            // Grouping the source table by the chosen field gives the keys a and b, the two groups
            // the points are split into.
            Assert.Equal(new[] { "a", "b" }, source.SeparateByFieldValue(chosen.GroupByField.Name, chosen.GroupByField.TableName, new List<string>().AsReadOnly(), string.Empty, string.Empty).Keys);
        }
    }

    /// <summary>
    /// A minimal object information for the dock: the test sets Info and Title. PreloadInfo raises
    /// ShowMyInfo and then UpdateMyInfo, each only when it has a handler.
    /// </summary>
    private sealed class Selected : IObjectInformation
    {
        public Dictionary<string, PropertyElement> Info { get; set; }

        public string Title { get; set; }

        public event EventHandler ShowMyInfo;

        public event EventHandler UpdateMyInfo;

        public void PreloadInfo()
        {
            this.ShowMyInfo?.Invoke(this, EventArgs.Empty);
            this.UpdateMyInfo?.Invoke(this, EventArgs.Empty);
        }
    }

    [Fact]
    public void PropertiesDockShowsAFeatureFieldsAndTheNameOfItsLayer()
    {
        VectorLayer layer = Layer("roads", "a1", new Point(0, 0));
        Feature feature = layer.FeatureTable[0];
        // The layer id is stored on the feature under the field name that is also given as
        // LayerIdField, and LayerIdNameTable turns that id into roads, the value the General/Layer
        // row must show.
        feature.ExtendedProperties.Add(new FeatureProperty(new Field(Texts.P_IM_MAP_ID, DataType.String, 40, null, false, true), layer.Id.ToString()));
        FeatureInformation information = new FeatureInformation(feature) { LayerIdField = Texts.P_IM_MAP_ID, IncludeType = true, IncludeExtendedProperties = true };
        information.LayerIdNameTable = new Dictionary<string, string> { { layer.Id.ToString(), "roads" } };
        using (Form form = new Form())
        {
            ObjectProperties dock = new ObjectProperties { Dock = DockStyle.Fill };
            form.Controls.Add(dock);
            form.Show();
            dock.Information = new Selected { Title = "t", Info = information.SelectionInfo };
            Application.DoEvents();
            ListView rows = dock.Controls.OfType<ListView>().Single();
            // Rows are keyed by group header and row text joined with a slash, with the second
            // column as the value. ToDictionary throws if a key appears twice.
            Dictionary<string, string> shown = rows.Items.Cast<ListViewItem>().ToDictionary(i => i.Group.Header + "/" + i.Text, i => i.SubItems[1].Text);
            Assert.Equal("roads", shown[Zalnonor.SpatialManager.WinApp.Properties.Resources.strGeneral + "/" + Zalnonor.SpatialManager.WinApp.Properties.Resources.strLayer]);
            Assert.Equal("a1", shown[Zalnonor.SpatialManager.WinApp.Properties.Resources.strFields + "/Name"]);
            Assert.Equal(3, shown.Count);
        }
    }

    [Fact]
    public void FindReplaceFormReportsATextForANumberFieldWritesNothingAndStaysOpen()
    {
        FieldList fields = new FieldList();
        fields.Add(new Field("Radius", DataType.Double, -1, 0.0, false, true));
        SelectableFeatureTable table = new SelectableFeatureTable();
        table.AddFieldList(fields);
        Feature feature = new Feature(fields) { Geometry = new Point(0, 0) };
        feature.Properties["Radius"].Value = 5.0;
        table.Add(feature);
        VectorLayer layer = new VectorLayer("Towns", table);
        List<FeatureTablePropertyValidationCol> reports = new List<FeatureTablePropertyValidationCol>();
        // Every 50 ms the timer reads the private validationList of any open ValidationResults
        // window by reflection and then closes that window. Ticks only run while messages are
        // pumped, so the report is caught during the click that opens it.
        using (Timer closer = new Timer { Interval = 50 })
        using (FindReplaceForm form = new FindReplaceForm(layer, new List<FeatureLayer> { layer }.AsReadOnly()))
        {
            closer.Tick += (s, e) =>
            {
                foreach (ValidationResults results in Application.OpenForms.OfType<ValidationResults>().ToList())
                {
                    reports.Add((FeatureTablePropertyValidationCol)results.GetType().GetField("validationList", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(results));
                    results.Close();
                }
            };
            form.AddFieldsRequestedHandler(new EventHandler<FieldsRequestEventArgs>((s, e) => e.SetFields(e.Layer.FeatureTable.Fields.Select(f => f.Name).ToList().AsReadOnly())));
            form.Show();
            Application.DoEvents();
            closer.Start();
            Find<ComboBox>(form, "fieldsCombobox").SelectedItem = fields.GetFieldByName("Radius");
            Find<TextBox>(form, "txtOldValue").Text = "5";
            Find<TextBox>(form, "txtNewValue").Text = "x";
            Find<Button>(form, "btnReplaceAll").PerformClick();
            // Exactly one report is produced, and it holds errors, because x does not fit the
            // Double field. Radius staying 5.0 and the form staying visible show that nothing was
            // written and the form did not close.
            Assert.True(Assert.Single(reports).HasValidationErrors());
            Assert.Equal(5.0, feature.Properties["Radius"].Value);
            Assert.True(form.Visible);
        }
    }
}
