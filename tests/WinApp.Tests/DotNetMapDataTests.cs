using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using Zalnonor.DotNetMap.CS;
using Zalnonor.DotNetMap.CS.CoordinateOperations;
using Zalnonor.DotNetMap.Data.Expressions;
using Zalnonor.DotNetMap.Data.Features;
using Zalnonor.DotNetMap.Data.Filters;
using Zalnonor.DotNetMap.Data.Filters.SpatialOperators;
using Zalnonor.DotNetMap.Geometries;
using Zalnonor.DotNetMap.Map.Layers;
using Zalnonor.SpatialManager.Common.Utils;
using Zalnonor.SpatialManager.WinApp.Base.UI.Forms;
using Point = Zalnonor.DotNetMap.Geometries.Point;

public class DotNetMapDataTests
{
    private static FeatureTable PointTable(params double[] xy)
    {
        FieldList fields = new FieldList();
        fields.Add(new Field("Name", DataType.String, 20, null, false, true));
        fields.Add(new Field("Radius", DataType.Double, -1, 0.0, false, true));
        List<Feature> features = new List<Feature>();
        for (int i = 0; i < xy.Length; i += 2)
        {
            Feature feature = new Feature(fields);
            feature.Properties["Name"].Value = "p" + (i / 2);
            feature.Properties["Radius"].Value = 5.0 * (i / 2 + 1);
            feature.Geometry = new Point(xy[i], xy[i + 1]);
            features.Add(feature);
        }
        return new FeatureTable(features.AsReadOnly(), fields, FieldProccessingMode.Copy);
    }

    /// <summary>A buffer is a polygon of 32 sides per circle, a little smaller than the circle.</summary>
    private static void AssertCircles(double radius, int circles, Feature feature)
    {
        Assert.InRange(feature.Geometry.ToNts().Area / (circles * Math.PI * radius * radius), 0.99, 1.0);
    }

    [Fact]
    public void BufferOfTwoPointsGivesTwoCirclesOrOneWhenDissolved()
    {
        FeatureTable points = PointTable(0, 0, 100, 0);
        int events = 0;
        points.AnalysisFeatureProcessed += (s, e) => events++;

        FeatureTable buffers = points.Buffer(10, null, false, Geometry.BufferEndCapStyle.Round, Geometry.BufferJoinStyle.Round, 1);
        Assert.Equal(2, buffers.Count);
        Assert.All(buffers, f => Assert.Equal(GeometryTypeEnum.Polygon, f.Geometry.GeometryType));
        Assert.All(buffers, f => AssertCircles(10, 1, f));
        Assert.Equal("p1", buffers[1].Properties["Name"].Value);
        Assert.Equal(2, events);

        // Distance field times factor: radii 5 and 10, doubled.
        FeatureTable byField = points.Buffer(0, "Radius", false, Geometry.BufferEndCapStyle.Round, Geometry.BufferJoinStyle.Round, 2);
        AssertCircles(20, 1, byField[1]);

        FeatureTable dissolved = points.Buffer(10, null, true, Geometry.BufferEndCapStyle.Round, Geometry.BufferJoinStyle.Round, 1);
        Assert.Single(dissolved);
        AssertCircles(10, 2, dissolved[0]);
        FeatureTable overlapping = PointTable(0, 0, 5, 0).Buffer(10, null, true, Geometry.BufferEndCapStyle.Round, Geometry.BufferJoinStyle.Round, 1);
        Assert.Equal(GeometryTypeEnum.Polygon, Assert.Single(overlapping).Geometry.GeometryType);

        // A handler's Cancel stops the operation, which then gives no features.
        points.AnalysisFeatureProcessed += (s, e) => e.Cancel = true;
        Assert.Equal(0, points.Buffer(10, null, false, Geometry.BufferEndCapStyle.Round, Geometry.BufferJoinStyle.Round, 1).Count);
    }

    private static FeatureTable Squares(params double[] boxes)
    {
        FieldList fields = new FieldList();
        fields.Add(new Field("Kind", DataType.String, 10, null, false, true));
        fields.Add(new Field("Pop", DataType.Int32, -1, 0, false, true));
        FeatureTable table = new FeatureTable();
        table.AddFieldList(fields);
        for (int i = 0; i < boxes.Length; i += 4)
        {
            Feature feature = new Feature(fields);
            feature.Properties["Kind"].Value = i < 8 ? "x" : "y";
            feature.Properties["Pop"].Value = i + 1;
            feature.Geometry = new BoundingBox(boxes[i], boxes[i + 1], boxes[i + 2], boxes[i + 3]).ToPolygon();
            table.Add(feature, FieldProccessingMode.LoadedByReference);
        }
        return table;
    }

    private static double TotalArea(FeatureTable table)
    {
        return table.Sum(f => f.Geometry.ToNts().Area);
    }

    [Fact]
    public void GisToolsComputeTheirGeometries()
    {
        FeatureTable squares = Squares(0, 0, 2, 2, 1, 1, 3, 3);
        Assert.Equal(7, TotalArea(squares.Union()), 6);
        Assert.Equal(8, TotalArea(squares.ConvexHull()), 6);
        Assert.Equal(2, squares.Envelope().Count);
        Assert.Equal(10, squares.VertexExtraction().Count);
        Assert.Equal(8, squares.Segmentation().Count);
        Assert.Equal(3, squares.Polygonize().Count);
        Assert.Equal(new[] { 1.0, 2.0 }, squares.Centroids().Select(f => ((Point)f.Geometry).X));

        FeatureTable corners = PointTable(0, 0, 4, 0, 4, 4, 0, 4);
        Assert.Equal(2, corners.Triangulate(false).Count);
        Assert.Equal(16, TotalArea(corners.PointsToPolyline(null, true, true)), 6);
        // Nearest-point order goes round the square instead of across it as the table order does.
        FeatureTable crossed = PointTable(0, 0, 4, 4, 0, 4, 4, 0);
        Assert.Equal(12, Assert.Single(crossed.PointsToPolyline(null, false, false)).Geometry.ToNts().Length, 6);
        Assert.True(crossed.PointsToPolyline(null, true, false)[0].Geometry.ToNts().Length > 15);

        FeatureTable lines = new FeatureTable();
        foreach (double[] c in new[] { new double[] { 0, 0, 1, 0 }, new double[] { 1, 0, 2, 1 }, new double[] { 5, 5, 6, 5 } })
        {
            lines.Add(new Feature { Geometry = new LineString(new[] { new Point(c[0], c[1]), new Point(c[2], c[3]) }) });
        }
        Assert.Equal(2, lines.AggregateLine(false).Count);
        Assert.Single(lines.AggregateLine(true));

        FeatureTable zigzag = new FeatureTable();
        zigzag.Add(new Feature { Geometry = new LineString(new[] { new Point(0, 0), new Point(1, 0.01), new Point(2, 0), new Point(3, 0.01), new Point(4, 0) }) });
        Assert.Equal(2, ((LineString)zigzag.Simplify(0.1)[0].Geometry).Points.Count);
    }

    [Fact]
    public void OverlayDissolveAndSeparateGroupTheFeatures()
    {
        FeatureTable a = Squares(0, 0, 2, 2);
        FeatureTable b = Squares(1, 1, 3, 3);
        b[0].Properties["Kind"].Value = "b";
        FeatureTable intersection = a.Overlay(b, OverlayMode.Intersection);
        Assert.Equal(1, TotalArea(intersection), 6);
        Assert.Equal("x", intersection[0].Properties["Kind"].Value);
        Assert.Equal(3, TotalArea(a.Overlay(b, OverlayMode.Difference)), 6);
        Assert.Equal(6, TotalArea(a.Overlay(b, OverlayMode.SymmetricDifference)), 6);
        Assert.Equal(3, a.Overlay(b, OverlayMode.Union).Count);

        // Two touching "x" squares and one "y" far away.
        FeatureTable kinds = Squares(0, 0, 1, 1, 1, 0, 2, 1, 10, 10, 11, 11);
        FeatureTable dissolved = kinds.Dissolve("Kind", string.Empty, new List<string> { "Pop" }.AsReadOnly(), true);
        Assert.Equal(2, dissolved.Count);
        Assert.Equal(GeometryTypeEnum.Polygon, dissolved[0].Geometry.GeometryType);
        Assert.Equal(6, dissolved[0].Properties["Pop"].Value);
        Assert.Single(kinds.Dissolve(null, string.Empty, null, true));
        Assert.Equal(2, kinds.Dissolve(null, string.Empty, null, false).Count);

        kinds[2].Properties["Kind"].Value = string.Empty;
        SortedDictionary<string, FeatureTable> byKind = kinds.SeparateByFieldValue("Kind", string.Empty, new List<string>().AsReadOnly(), "(empty)", "(undefined)");
        Assert.Equal(new[] { "(empty)", "x" }, byKind.Keys);
        Assert.Equal(2, byKind["x"].Count);
        Assert.Single(kinds.SeparateByFieldValue("Kind", string.Empty, new List<string> { "x" }.AsReadOnly(), "(empty)", "(undefined)"));
        Assert.Equal(3, kinds.SeparateByGeometryType(new List<string> { "Polygon" }.AsReadOnly())["Polygon"].Count);
    }

    [Fact]
    public void VoronoiDiagramOfFourPointsGivesFourCellsAroundThem()
    {
        FeatureTable points = PointTable(0, 0, 10, 0, 0, 10, 10, 10);
        FeatureTable cells = points.VoronoiDiagram();
        Assert.Equal(4, cells.Count);
        foreach (Feature cell in cells)
        {
            Feature site = points.Single(p => (string)p.Properties["Name"].Value == (string)cell.Properties["Name"].Value);
            Assert.True(cell.Geometry.ToNts().Contains(site.Geometry.ToNts()));
        }
    }

    [Fact]
    public void SpatialSelectionPicksTheFeaturesThatIntersect()
    {
        FeatureTable layer = PointTable(1, 1, 5, 5, 20, 20);
        GeometryCollection selection = new GeometryCollection();
        selection.Add(new BoundingBox(0, 0, 2, 2).ToPolygon());
        selection.Add(new BoundingBox(4, 4, 6, 6).ToPolygon());
        int events = 0;
        layer.SelectFeatureProcessed += (s, e) => events++;

        Filter filter = SpatialOperatorBuilder.GetSpatialFilter(SpatialOperation.Intersects, selection);
        FeatureTable result = layer.Select(filter, false, false);
        Assert.Equal(new[] { "p0", "p1" }, result.Select(f => (string)f.Properties["Name"].Value));
        Assert.Same(layer[0], result.AsFeatureCol()[0]);
        Assert.Equal(3, events);

        // The direction of the relation: the layer's features within the selection, not the reverse.
        Assert.Equal(2, layer.Select(SpatialOperatorBuilder.GetSpatialFilter(SpatialOperation.Within, selection), false, false).Count);
        Assert.Equal(0, layer.Select(SpatialOperatorBuilder.GetSpatialFilter(SpatialOperation.Contains, selection), false, false).Count);
        Assert.Equal("p2", layer.Select(SpatialOperatorBuilder.GetSpatialFilter(SpatialOperation.Disjoint, selection), false, false)[0].Properties["Name"].Value);
    }

    private static T Member<T>(object form, string name)
    {
        return (T)form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
    }

    [Fact]
    public void FindReplaceFormReplacesAllAndReportsValuesOfTheWrongType()
    {
        FeatureTable table = PointTable(0, 0, 1, 1, 2, 2);
        table[2].Properties["Name"].Value = "other";
        VectorLayer layer = new VectorLayer("Towns", SelectableFeatureTable.GetAsSelectableFeatureTable(table));
        List<FeatureTablePropertyValidationCol> reports = new List<FeatureTablePropertyValidationCol>();
        Timer closer = new Timer { Interval = 50 };
        closer.Tick += (s, e) =>
        {
            foreach (ValidationResults results in Application.OpenForms.OfType<ValidationResults>().ToList())
            {
                reports.Add(Member<FeatureTablePropertyValidationCol>(results, "validationList"));
                results.Close();
            }
        };
        LicenseGuard.TestEdition = EditionEnum.Pro;
        try
        {
            FindReplaceForm form = new FindReplaceForm(layer, new List<FeatureLayer> { layer }.AsReadOnly());
            form.AddFieldsRequestedHandler(new EventHandler<FieldsRequestEventArgs>((s, e) => e.SetFields(e.Layer.FeatureTable.Fields.Select(f => f.Name).ToList().AsReadOnly())));
            form.Show();
            Application.DoEvents();
            closer.Start();
            Member<TextBox>(form, "txtOldValue").Text = "p";
            Member<TextBox>(form, "txtNewValue").Text = "q";
            Member<Button>(form, "btnReplaceAll").PerformClick();
            Assert.Equal(new[] { "q0", "q1", "other" }, table.Select(f => (string)f.Properties["Name"].Value));
            Assert.False(reports[0].HasValidationErrors());

            // A text in the number field: reported, nothing written, and the dialog comes back.
            form = new FindReplaceForm(layer, new List<FeatureLayer> { layer }.AsReadOnly());
            form.AddFieldsRequestedHandler(new EventHandler<FieldsRequestEventArgs>((s, e) => e.SetFields(e.Layer.FeatureTable.Fields.Select(f => f.Name).ToList().AsReadOnly())));
            form.Show();
            Application.DoEvents();
            ComboBox fields = Member<ComboBox>(form, "fieldsCombobox");
            fields.SelectedItem = table.Fields.GetFieldByName("Radius");
            Member<TextBox>(form, "txtOldValue").Text = "5";
            Member<TextBox>(form, "txtNewValue").Text = "x";
            Member<Button>(form, "btnReplaceAll").PerformClick();
            Assert.True(reports[1].HasValidationErrors());
            Assert.Equal(5.0, table[0].Properties["Radius"].Value);
            Assert.True(form.Visible);
            form.Close();
        }
        finally
        {
            closer.Dispose();
            LicenseGuard.TestEdition = null;
        }
    }

    [Fact]
    public void FindAndReplaceChangeMatchingValuesAndReportWrongTypes()
    {
        FeatureTable table = PointTable(0, 0, 1, 1, 2, 2);
        table[2].Properties["Name"].Value = "other";

        // Find walks (feature, field) from after the last match.
        KeyValuePair<int, string> next = table.FindNextPropertyValue("P", 0, null, FindOptions.None, false);
        Assert.Equal(new KeyValuePair<int, string>(0, "Name"), next);
        next = table.FindNextPropertyValue("P", next.Key, next.Value, FindOptions.None, false);
        Assert.Equal(1, next.Key);
        Assert.Equal(-1, table.FindNextPropertyValue("Name", "P", 0, FindOptions.MatchCase));

        List<string> processed = new List<string>();
        table.ReplaceAllPropertyValuesItemProcessed += (s, e) => processed.Add(e.Validation.FieldName);
        FeatureTablePropertyValidationCol done = table.ReplaceAllPropertyValues("Name", "p", "q", FindOptions.None, true);
        Assert.False(done.HasValidationErrors());
        Assert.Equal(2, done.GetValidationsByState(ValidationResultEnum.Group).Count);
        Assert.Equal(new[] { "q0", "q1", "other" }, table.Select(f => (string)f.Properties["Name"].Value));
        Assert.Equal(2, processed.Count);

        // One value: a text in the number field is reported with its reason and not written.
        FeaturePropertyValidation single = table[1].ReplacePropertyValue("Radius", "10", "ten", FindOptions.WholeValue);
        Assert.Equal(ValidationResultEnum.ValidationFailed, single.ValidationResult);
        Assert.NotNull(single.Reason);
        Assert.Equal(ValidationResultEnum.Valid, table[1].ReplacePropertyValue("Radius", "10", "12.5", FindOptions.WholeValue).ValidationResult);
        Assert.Equal(12.5, table[1].Properties["Radius"].Value);
    }

    [Fact]
    public void TransformationFrom4326To3857GivesWebMercatorCoordinates()
    {
        CoordinateReferenceSystem wgs84 = CoordinateReferenceSystemCollection.GetCrs(4326);
        CoordinateReferenceSystem mercator = CoordinateReferenceSystemCollection.GetCrs(3857);
        Assert.Equal(CoordinateReferenceSystemType.Projected, mercator.CrsType);
        CoordinateTransformation transformation = CoordinateTransformationCollection.GetTransformation(wgs84, mercator);

        Point projected = (Point)transformation.ApplyTransformationGeometry(new Point(10, 50), wgs84, mercator);
        Assert.Equal(1113194.908, projected.X, 2);
        Assert.Equal(6446275.841, projected.Y, 2);
        Point back = (Point)transformation.ApplyTransformationGeometry(projected, mercator, wgs84);
        Assert.Equal(10, back.X, 6);
        Assert.Equal(50, back.Y, 6);
        Assert.Null(CoordinateReferenceSystemCollection.GetCrs(123456));
    }

    [Fact]
    public void ExpressionEvaluatesOverTheFeatureFields()
    {
        Feature feature = PointTable(0, 0)[0];
        Assert.Equal(11.0, new Expression("[Radius] * 2 + 1").Evaluate(feature, null));
        Assert.Equal("p0-5", new Expression("[Name] + '-' + [Radius]").Evaluate(feature, null));
        Assert.Equal(true, new Expression("[Radius] >= 5 AND NOT [Name] = 'x'").Evaluate(feature, null));
        Assert.Equal(-1.0, new Expression("(1 - 2) * (3 % 2)").Evaluate(feature, null));
        Assert.Throws<KeyNotFoundException>(() => new Expression("[Missing] + 1").Evaluate(feature, null));
        Assert.Throws<FormatException>(() => new Expression("1 +"));
    }
}
