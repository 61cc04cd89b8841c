using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using Zalnonor.DotNetMap.Data.Features;
using Zalnonor.DotNetMap.Data.Filters.SpatialOperators;
using Zalnonor.DotNetMap.Geometries;
using Zalnonor.DotNetMap.Map.Layers;
using Zalnonor.DotNetMap.UI.Forms;
using Zalnonor.SpatialManager.Common.Information;
using Zalnonor.SpatialManager.Common.UI.Controls;
using Zalnonor.SpatialManager.Common.Utils;
using Zalnonor.SpatialManager.Common.UI.Forms;
using Zalnonor.SpatialManager.Common.UI.Forms.Geocoding.Reverse;
using Point = Zalnonor.DotNetMap.Geometries.Point;

/// <summary>
/// The tool forms, behind the licence check: each is filled on a shown form and what it hands its
/// caller is read back.
/// </summary>
public class ToolFormsTests : IDisposable
{
    private readonly Timer answer = new Timer { Interval = 100 };

    public ToolFormsTests()
    {
        LicenseGuard.TestEdition = EditionEnum.Pro;
    }

    public void Dispose()
    {
        this.answer.Dispose();
        LicenseGuard.TestEdition = null;
    }

    /// <summary>While a form runs, each modal dialog of the given type name is handed to act.</summary>
    private void Answer(string typeName, Action<Form> act)
    {
        this.answer.Tick += (s, e) =>
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == typeName && f.Visible).ToArray())
            {
                act(form);
            }
        };
        this.answer.Start();
    }

    private static void Yes(Form box)
    {
        ((Button)box.AcceptButton).PerformClick();
    }

    private static T Find<T>(Control form, string name) where T : Control
    {
        return (T)form.Controls.Find(name, true).Single();
    }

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

    private static Polygon Square(double x, double y, double size)
    {
        return new Polygon(new LinearRing(new[] { new Point(x, y), new Point(x + size, y), new Point(x + size, y + size), new Point(x, y + size), new Point(x, y) }));
    }

    [Fact]
    public void SeparateLayerFormSplitsTheTableByTheCheckedValuesOfAField()
    {
        VectorLayer layer = Layer("l", "a", new Point(0, 0), "b", new Point(1, 1), "a", new Point(2, 2));
        using (SeparateLayerForm form = new SeparateLayerForm())
        {
            form.SetSourceTable(layer.FeatureTable);
            form.Show();
            Application.DoEvents();
            Find<FieldSelector>(form, "_fieldCombobox").SelectedIndex = 1;
            Assert.Equal(new[] { "a", "b" }, Find<CheckedListBox>(form, "_fieldValuesCheckedListBox").Items.Cast<string>());
            Find<Button>(form, "_checkAllButton").PerformClick();
            this.Answer("MessageForm", Yes);
            Find<Button>(form, "_okButton").PerformClick();

            Assert.Equal(DialogResult.OK, form.DialogResult);
            Assert.Equal("Name", form.GetSelectedFieldName());
            Assert.Equal(SeparationMode.FieldValue, form.GetSelectedMode());
            SortedDictionary<string, FeatureTable> tables = form.GetSeparatedTables();
            Assert.Equal(new[] { "a", "b" }, tables.Keys);
            Assert.Equal(2, tables["a"].Count);
            Assert.Equal(1, tables["b"].Count);
        }
    }

    [Fact]
    public void SpatialSelectionFormSelectsTheFeaturesRelatedToTheGivenOnes()
    {
        VectorLayer layer = Layer("squares", "west", Square(0, 0, 10), "east", Square(100, 0, 10));
        List<SelectionCalculatedEventArgs> results = new List<SelectionCalculatedEventArgs>();
        using (SpatialSelectionForm form = new SpatialSelectionForm(layer, new List<FeatureLayer> { layer }.AsReadOnly()))
        {
            form.AddFeaturesRequested((s, e) =>
            {
                Feature probe = new Feature();
                probe.Geometry = Square(5, 5, 2);
                e.SetSelected(new List<Feature> { probe }.AsReadOnly());
            });
            form.AddSelectionCalculated((s, e) => results.Add(e));
            form.Show();
            Application.DoEvents();
            Find<SpatialQuerySelector>(form, "sparialQuerySelector").SelectedSpatialOperation = SpatialOperation.Intersects;
            Find<CheckBox>(form, "chkAddToSelection").Checked = true;
            Find<Button>(form, "btnOk").PerformClick();
        }
        SelectionCalculatedEventArgs result = Assert.Single(results);
        Assert.Same(layer, result.Layer);
        Assert.Equal(Zalnonor.Common.SelectModes.Add, result.SelectMode);
        Assert.Equal("west", Assert.Single(result.Features).Properties["Name"].Value);
    }

    [Fact]
    public void FindReplaceFormReplacesTheMatchItFoundAndMovesToTheNext()
    {
        VectorLayer layer = Layer("l", "ab", new Point(0, 0), "cd", new Point(1, 1), "ab", new Point(2, 2));
        List<PropertyValueFoundEventArgs> found = new List<PropertyValueFoundEventArgs>();
        using (FindReplaceForm form = new FindReplaceForm(layer, new List<FeatureLayer> { layer }.AsReadOnly()))
        {
            form.AddFieldsRequestedHandler((object s, FieldsRequestEventArgs e) => e.SetFields(new List<string> { "Name" }.AsReadOnly()));
            form.AddFieldsRequestedHandler((object s, LayerVisibilityEventArgs e) => e.IsVisible(true));
            form.AddFieldsRequestedHandler((object s, PropertyValueFoundEventArgs e) => found.Add(e));
            form.AddFieldsRequestedHandler((object s, KeyValueEventArgs e) => e.SetPair(new KeyValuePair<int, string>(found.Last().Index, found.Last().FieldName)));
            form.Show();
            Application.DoEvents();
            Find<FieldSelector>(form, "fieldsCombobox").SelectedIndex = 0;
            Find<TextBox>(form, "txtOldValue").Text = "ab";
            Find<TextBox>(form, "txtNewValue").Text = "xy";
            Find<Button>(form, "btnReplace").PerformClick();
            Find<Button>(form, "btnReplaceNext").PerformClick();
        }
        Assert.Equal(new[] { 0, 2 }, found.Select(f => f.Index));
        Assert.Equal(new object[] { "xy", "cd", "ab" }, layer.FeatureTable.Select(f => f.Properties["Name"].Value));
    }

    [Fact]
    public void LayerFieldEditorFormWritesTheValueIntoTheFieldOfAllFeatures()
    {
        VectorLayer layer = Layer("l", "a", new Point(0, 0), "b", new Point(1, 1));
        List<FeatureTable> applied = new List<FeatureTable>();
        using (LayerFieldEditorForm form = new LayerFieldEditorForm(layer, new List<FeatureLayer> { layer }.AsReadOnly()))
        {
            form.AddApplied((object s, FeaturesLoadedEventArgs e) => e.SetSelected(new List<Feature>().AsReadOnly()));
            form.AddApplied((object s, FeatureTableEventArgs e) => applied.Add(e.Table()));
            form.Show();
            Application.DoEvents();
            Assert.True(Find<RadioButton>(form, "_radioAll").Checked);
            Assert.Equal("Name", Find<FieldSelector>(form, "_fieldSelectPopulate").SelectedField.Name);
            Find<ValueEditor>(form, "_popEditValue").Value = "zz";
            Find<Button>(form, "_buttonPopuate").PerformClick();
        }
        Assert.Same(layer.FeatureTable, Assert.Single(applied));
        Assert.Equal(new object[] { "zz", "zz" }, layer.FeatureTable.Select(f => f.Properties["Name"].Value));
    }

    [Fact]
    public void GeocodeFormHandsBackTheLayerAndTheAddressPartsChosenInItsOptions()
    {
        VectorLayer first = Layer("first", "a", new Point(0, 0));
        VectorLayer second = Layer("second", "b", new Point(1, 1));
        using (GeocodeForm form = new GeocodeForm(second, new List<FeatureLayer> { first, second }.AsReadOnly()))
        {
            form.Show();
            Application.DoEvents();
            Assert.NotNull(form.GetSelectedProvider());
            this.Answer("ProviderOptions", options =>
            {
                CheckedListBox types = options.Controls.OfType<CheckedListBox>().Single();
                types.SetItemChecked(types.Items.IndexOf("road"), true);
                types.SetItemChecked(types.Items.IndexOf("city"), true);
                Yes(options);
            });
            Find<Button>(form, "_cmdOptions").PerformClick();
            Assert.Same(second, form.FindLayerByName());
            Assert.Equal(new[] { "road", "city" }, form.GetSelectedTypes());
        }
    }

    [Fact]
    public void InfluenceAreasFormHandsBackTheChosenSource()
    {
        VectorLayer first = Layer("first", "a", new Point(0, 0));
        VectorLayer second = Layer("second", "b", new Point(1, 1));
        using (InfluenceAreasForm form = new InfluenceAreasForm())
        {
            form.SetLayers(new List<FeatureLayer> { first, second }.AsReadOnly());
            form.SetAutoRefresh(true);
            form.Show();
            Application.DoEvents();
            Assert.Equal(FieldSelector2.FeatureSource.SelectedFeatures, form.GetLayerKind());
            FieldSelector2 source = form.Controls.OfType<FieldSelector2>().Single();
            source.Controls.OfType<RadioButton>().Single(r => r.Enabled && !r.Checked).Checked = true;
            source.SelectedLayerName = "second";
            form.Controls.OfType<Button>().Single(b => b.DialogResult == DialogResult.OK).PerformClick();
            Assert.Equal(DialogResult.OK, form.DialogResult);
            Assert.Equal(FieldSelector2.FeatureSource.Layer, form.GetLayerKind());
            Assert.Equal("second", form.GetLayerName());
        }
    }

    [Fact]
    public void AttributeGridExportsTheSelectedRowsToTheFileTheHostNames()
    {
        VectorLayer layer = Layer("l", "a", new Point(0, 0), "b,c", new Point(1, 1), "d", new Point(2, 2));
        string file = System.IO.Path.GetTempFileName();
        List<string> seen = new List<string>();
        using (Form form = new Form())
        {
            DataGridWithNavigation grid = new DataGridWithNavigation { Dock = DockStyle.Fill };
            form.Controls.Add(grid);
            form.Show();
            grid.DataGrid.SetActiveTable(layer.Id, "l", layer.FeatureTable, new List<Feature> { layer.FeatureTable[1], layer.FeatureTable[2] }, TableDesignMode.ReadOnly);
            Application.DoEvents();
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
            typeof(Control).GetMethod("OnDoubleClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(fields, new object[] { EventArgs.Empty });
            calculator.ExpressionLiteral += " & '-x'";
            Find<Button>(calculator, "previewButton").PerformClick();
            Assert.Equal("[Name] & '-x'", calculator.ExpressionLiteral);
            Assert.Equal(new[] { "a-x", "b-x" }, calculator.PreviewValues);
            Assert.Equal("l", calculator.SourceTable);
            Assert.Equal("Label", calculator.TargetField.Name);
            Assert.Null(layer.FeatureTable.Fields.GetFieldByName("Label"));
            Assert.False(calculator.ApplyToSelection);
        }
    }

    /// <summary>A map view holding the layer, its sources made with a program control over a temporary user folder.</summary>
    private static MapWorkspaceControl Workspace(string root, params VectorLayer[] layers)
    {
        System.IO.Directory.CreateDirectory(root);
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", System.IO.Path.Combine(root, "config"));
        AppUserSettings settings = new AppUserSettings();
        settings.LoadStep1();
        settings.LoadStep2();
        Zalnonor.SpatialManager.WinApp.Base.AppControl control = new Zalnonor.SpatialManager.WinApp.Base.AppControl(settings, new Zalnonor.SpatialManager.DataSources.UserDataSourceCollection(), new Zalnonor.DotNetMap.Data.Providers.Manager(), new Zalnonor.SpatialManager.DataSources.ShortcutCollection(), new Zalnonor.SpatialManager.Tasks.TaskCollection());
        MapWorkspaceControl workspace = new MapWorkspaceControl();
        foreach (VectorLayer layer in layers)
        {
            workspace.AddFeatureTableSource(control, layer.FeatureTable, layer.Name);
        }
        return workspace;
    }

    [Fact]
    public void BufferFormHandsBackTheOptionsThatBufferTheChosenLayer()
    {
        string root = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "toolforms-" + Guid.NewGuid().ToString("N"));
        string savedConfigHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
        try
        {
            MapWorkspaceControl workspace = Workspace(root, Layer("points", "a", new Point(0, 0), "b", new Point(10000, 0)));
            using (BufferForm form = new BufferForm(workspace))
            {
                form.SetLayers(workspace.GetFeatureLayersByName());
                form.SetAutoRefresh(false);
                form.SetSourceUnits(Zalnonor.DotNetMap.Geometries.Measurement.LengthUnitsEnum.Meters);
                form.Show();
                Application.DoEvents();
                BufferOptions options = form.Controls.Find("#-2106692856", true).OfType<BufferOptions>().Single();
                options.Distance = 2;
                options.Units = Zalnonor.DotNetMap.Geometries.Measurement.LengthUnitsEnum.Kilometers;
                options.Dissolve = true;
                form.Controls.OfType<Button>().Single(b => b.DialogResult == DialogResult.OK).PerformClick();

                Assert.Equal(FieldSelector2.FeatureSource.Layer, form.GetLayerKind());
                Assert.Equal("points", form.GetLayerName());
                Assert.Equal(1000, form.GetDistanceFactor());
                Assert.Null(form.GetFieldForDistance());
                FeatureTable source = workspace.FindSourceByName(form.GetLayerName()).GetLayer().FeatureTable;
                FeatureTable buffers = source.Buffer(form.GetDistance(), form.GetFieldForDistance(), form.GetDissolve(), form.GetEndCapStyle(), form.GetJoinStyle(), form.GetDistanceFactor());
                Feature merged = Assert.Single(buffers);
                Assert.InRange(merged.Geometry.ToNts().Area / (2 * Math.PI * 2000 * 2000), 0.99, 1.0);
            }
        }
        finally
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", savedConfigHome);
            System.IO.Directory.Delete(root, true);
        }
    }

    [Fact]
    public void GisToolsDialogGivesThePointsToLineOptionsTheFieldsOfTheChosenLayer()
    {
        string root = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "toolforms-" + Guid.NewGuid().ToString("N"));
        string savedConfigHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
        try
        {
            MapWorkspaceControl workspace = Workspace(root, Layer("points", "a", new Point(0, 0), "a", new Point(1, 0), "b", new Point(5, 5), "b", new Point(6, 5)));
            using (GisToolsDialog form = new GisToolsDialog(workspace, GisToolOperationEnum.PointsToLine))
            {
                GisToolsPointsToLineOptions options = new GisToolsPointsToLineOptions { ClosePolylines = false, ShowClosePolylines = false };
                form.SetCustomOptions(options);
                form.SetLayers(workspace.GetFeatureLayersByName());
                form.SetAutoSelect(false);
                form.Show();
                Application.DoEvents();
                FieldSelector groupBy = options.Controls.OfType<FieldSelector>().Last();
                groupBy.SelectedIndex = 1;
                Find<Button>(form, "m_okButton").PerformClick();

                Assert.Equal(DialogResult.OK, form.DialogResult);
                Assert.Equal(FieldSelector2.FeatureSource.Layer, form.GetSelectionMode());
                Assert.Equal("points", form.GetSelectedFieldName());
                GisToolsPointsToLineOptions chosen = Assert.IsType<GisToolsPointsToLineOptions>(form.GetCustomOptions());
                Assert.Equal("Name", chosen.GroupByField.Name);
                FeatureTable source = workspace.FindSourceByName(form.GetSelectedFieldName()).GetLayer().FeatureTable;
                Assert.Equal(new[] { "a", "b" }, source.SeparateByFieldValue(chosen.GroupByField.Name, chosen.GroupByField.TableName, new List<string>().AsReadOnly(), string.Empty, string.Empty).Keys);
            }
        }
        finally
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", savedConfigHome);
            System.IO.Directory.Delete(root, true);
        }
    }

    [Fact]
    public void DissolveOptionsDialogHandsBackTheLayerGroupFieldAndSummedFields()
    {
        VectorLayer parcels = Layer("parcels", "a", Square(0, 0, 10), "a", Square(10, 0, 10), "b", Square(50, 0, 10));
        parcels.FeatureTable.AddField(new Field("Area", DataType.Double, -1, 0.0, false, true));
        foreach (Feature feature in parcels.FeatureTable)
        {
            feature.Properties["Area"].Value = 100.0;
        }
        using (DissolveOptionsDialog dialog = new DissolveOptionsDialog())
        {
            dialog.SetFieldLists(FeatureLayer.LayerNamesAndFields(new[] { Layer("other"), parcels }));
            dialog.Show();
            Application.DoEvents();
            dialog.Controls.OfType<FieldsGroupsByNameSelector>().Single().SelectedIndex = 1;
            dialog.Controls.OfType<FieldSelector>().Single().SelectedIndex = 1;
            dialog.Controls.OfType<CheckedListBox>().Single().SetItemChecked(1, true);
            Assert.Equal("parcels", dialog.GetLayerName());
            Assert.Equal("Name", dialog.GetDissolveField());
            Assert.Equal(new[] { "Area" }, dialog.GetSummaryFields());
            FeatureTable dissolved = parcels.FeatureTable.Dissolve(dialog.GetDissolveField(), string.Empty, dialog.GetSummaryFields(), dialog.GetMultipartMode());
            Assert.Equal(new object[] { 200.0, 100.0 }, dissolved.Select(f => f.Properties["Area"].Value));
        }
    }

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
            Dictionary<string, string> shown = rows.Items.Cast<ListViewItem>().ToDictionary(i => i.Group.Header + "/" + i.Text, i => i.SubItems[1].Text);
            Assert.Equal("roads", shown[Zalnonor.SpatialManager.WinApp.Properties.Resources.strGeneral + "/" + Zalnonor.SpatialManager.WinApp.Properties.Resources.strLayer]);
            Assert.Equal("a1", shown[Zalnonor.SpatialManager.WinApp.Properties.Resources.strFields + "/Name"]);
            Assert.Equal(3, shown.Count);
        }
    }
}
