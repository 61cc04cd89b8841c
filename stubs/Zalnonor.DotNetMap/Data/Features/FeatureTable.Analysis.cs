// Stand-in for the vendor's GIS library (Zalnonor.DotNetMap): feature table GIS operations, computed by NetTopologySuite.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using NetTopologySuite.Operation.Buffer;
using NetTopologySuite.Operation.Linemerge;
using NetTopologySuite.Operation.Polygonize;
using NetTopologySuite.Operation.Union;
using NetTopologySuite.Simplify;
using NetTopologySuite.Triangulate;
using Zalnonor.DotNetMap.Geometries;
using Zalnonor.DotNetMap.Geometries.Utilities;
using Nts = NetTopologySuite.Geometries;

namespace Zalnonor.DotNetMap.Data.Features
{
    /// <summary>
    /// The operations make new tables and leave this one as it is. Each raises AnalysisFeatureProcessed once
    /// per feature of this table; a handler's Cancel stops the operation, which then gives an empty table.
    /// </summary>
    public partial class FeatureTable
    {
        private static readonly Nts.GeometryFactory Gf = new Nts.GeometryFactory();

        /// <summary>
        /// Buffers each feature by (the distance, or the value of distanceField when one is named) times
        /// distanceFactor; with dissolve, all the buffers are merged into one feature without fields.
        /// </summary>
        public FeatureTable Buffer(double distance, string distanceField, bool dissolve, Geometry.BufferEndCapStyle endCapStyle, Geometry.BufferJoinStyle joinStyle, double distanceFactor)
        {
            BufferParameters parameters = new BufferParameters { EndCapStyle = (EndCapStyle)(int)endCapStyle, JoinStyle = (JoinStyle)(int)joinStyle };
            FeatureTable result = this.PerFeature(f =>
            {
                double d = string.IsNullOrEmpty(distanceField) ? distance : Convert.ToDouble(f.Properties[distanceField].Value, CultureInfo.InvariantCulture);
                return new[] { BufferOp.Buffer(f.Geometry.ToNts(), d * distanceFactor, parameters) };
            });
            return dissolve && result.Count > 0 ? this.Single(UnaryUnionOp.Union(result.Select(f => f.Geometry.ToNts()).ToList())) : result;
        }

        /// <summary>The Voronoi cells of the features' vertices, each with the fields of the feature it belongs to.</summary>
        public FeatureTable VoronoiDiagram()
        {
            Dictionary<Nts.Coordinate, Feature> sites = new Dictionary<Nts.Coordinate, Feature>();
            if (!this.ForEach(f =>
            {
                foreach (Nts.Coordinate c in f.Geometry.ToNts().Coordinates)
                {
                    if (!sites.ContainsKey(c))
                    {
                        sites.Add(c.Copy(), f);
                    }
                }
            }))
            {
                return this.CreateEmptyCopy();
            }
            FeatureTable result = this.CreateEmptyCopy();
            if (sites.Count == 0)
            {
                return result;
            }
            VoronoiDiagramBuilder builder = new VoronoiDiagramBuilder();
            builder.SetSites(sites.Keys.ToList());
            Nts.Geometry diagram = builder.GetDiagram(Gf);
            for (int i = 0; i < diagram.NumGeometries; i++)
            {
                Nts.Geometry cell = diagram.GetGeometryN(i);
                Feature feature = sites[(Nts.Coordinate)cell.UserData].Clone();
                feature.Geometry = Geometry.FromNts(cell);
                result.Add(feature, FieldProccessingMode.LoadedByReference);
            }
            result.ChangesCount = 0;
            return result;
        }

        public FeatureTable Centroids()
        {
            return this.PerFeature(f => new[] { f.Geometry.ToNts().Centroid });
        }

        public FeatureTable Simplify(double tolerance)
        {
            return this.PerFeature(f => new[] { DouglasPeuckerSimplifier.Simplify(f.Geometry.ToNts(), tolerance) });
        }

        /// <summary>Each vertex of each feature once (not a ring's closing one again) as a point with the feature's fields.</summary>
        public FeatureTable VertexExtraction()
        {
            return this.PerFeature(f => f.Geometry.ToNts().Coordinates.Distinct().Select(c => (Nts.Geometry)Gf.CreatePoint(c)));
        }

        /// <summary>
        /// One line through the points of the features (through all vertices of other geometries): in table
        /// order when ordered, else each time to the nearest point not yet taken; closed into a polygon when
        /// close is set. With a group field, one line per value of that field.
        /// </summary>
        public FeatureTable PointsToPolyline(string groupField, bool ordered, bool close)
        {
            List<KeyValuePair<string, List<Nts.Coordinate>>> groups = new List<KeyValuePair<string, List<Nts.Coordinate>>>();
            if (!this.ForEach(f =>
            {
                string key = string.IsNullOrEmpty(groupField) ? string.Empty : f.Properties[groupField].ToString();
                int index = groups.FindIndex(g => g.Key == key);
                if (index < 0)
                {
                    groups.Add(new KeyValuePair<string, List<Nts.Coordinate>>(key, new List<Nts.Coordinate>()));
                    index = groups.Count - 1;
                }
                groups[index].Value.AddRange(f.Geometry.ToNts().Coordinates);
            }))
            {
                return this.CreateEmptyCopy();
            }
            FeatureTable result = new FeatureTable { Srid = this.Srid };
            Field field = string.IsNullOrEmpty(groupField) ? null : this.Fields.GetFieldByName(groupField);
            if (field != null)
            {
                result.AddField(field);
            }
            foreach (KeyValuePair<string, List<Nts.Coordinate>> group in groups)
            {
                List<Nts.Coordinate> points = ordered ? group.Value : NearestPath(group.Value);
                if (close && points.Count >= 3)
                {
                    points = new List<Nts.Coordinate>(points) { points[0] };
                    result.AddGeometry(Gf.CreatePolygon(points.ToArray()), field, group.Key);
                }
                else if (points.Count >= 2)
                {
                    result.AddGeometry(Gf.CreateLineString(points.ToArray()), field, group.Key);
                }
            }
            result.ChangesCount = 0;
            return result;
        }

        private static List<Nts.Coordinate> NearestPath(List<Nts.Coordinate> points)
        {
            List<Nts.Coordinate> left = new List<Nts.Coordinate>(points);
            List<Nts.Coordinate> path = new List<Nts.Coordinate>();
            if (left.Count == 0)
            {
                return path;
            }
            Nts.Coordinate current = left[0];
            left.RemoveAt(0);
            path.Add(current);
            while (left.Count > 0)
            {
                Nts.Coordinate from = current;
                int next = Enumerable.Range(0, left.Count).OrderBy(i => left[i].Distance(from)).First();
                current = left[next];
                left.RemoveAt(next);
                path.Add(current);
            }
            return path;
        }

        /// <summary>
        /// The lines of the features merged where their ends meet; with addSegments, the merged lines are
        /// joined into one by segments from each end to the nearest start of the next.
        /// </summary>
        public FeatureTable AggregateLine(bool addSegments)
        {
            LineMerger merger = new LineMerger();
            if (!this.ForEach(f => merger.Add(f.Geometry.ToNts())))
            {
                return this.CreateEmptyCopy();
            }
            List<Nts.Geometry> lines = merger.GetMergedLineStrings().Cast<Nts.Geometry>().ToList();
            if (addSegments && lines.Count > 1)
            {
                List<Nts.Coordinate> joined = new List<Nts.Coordinate>(lines[0].Coordinates);
                List<Nts.Geometry> left = lines.Skip(1).ToList();
                while (left.Count > 0)
                {
                    Nts.Coordinate end = joined[joined.Count - 1];
                    Nts.Geometry next = left.OrderBy(l => Math.Min(l.Coordinates[0].Distance(end), l.Coordinates[l.NumPoints - 1].Distance(end))).First();
                    left.Remove(next);
                    IEnumerable<Nts.Coordinate> coordinates = next.Coordinates[0].Distance(end) <= next.Coordinates[next.NumPoints - 1].Distance(end) ? next.Coordinates : Enumerable.Reverse(next.Coordinates);
                    joined.AddRange(coordinates);
                }
                lines = new List<Nts.Geometry> { Gf.CreateLineString(joined.ToArray()) };
            }
            FeatureTable result = new FeatureTable { Srid = this.Srid };
            foreach (Nts.Geometry line in lines)
            {
                result.AddGeometry(line, null, null);
            }
            result.ChangesCount = 0;
            return result;
        }

        /// <summary>The convex hull of all the geometries, as one feature without fields.</summary>
        public FeatureTable ConvexHull()
        {
            List<Nts.Geometry> all = this.AllGeometries();
            return all == null ? this.CreateEmptyCopy() : this.Single(Gf.BuildGeometry(all).ConvexHull());
        }

        /// <summary>The union of all the geometries, as one feature without fields.</summary>
        public FeatureTable Union()
        {
            List<Nts.Geometry> all = this.AllGeometries();
            return all == null ? this.CreateEmptyCopy() : this.Single(UnaryUnionOp.Union(all));
        }

        /// <summary>The Delaunay triangles (their edges, with edgesOnly) of all the vertices, one feature each.</summary>
        public FeatureTable Triangulate(bool edgesOnly)
        {
            List<Nts.Geometry> all = this.AllGeometries();
            if (all == null)
            {
                return this.CreateEmptyCopy();
            }
            DelaunayTriangulationBuilder builder = new DelaunayTriangulationBuilder();
            builder.SetSites(Gf.BuildGeometry(all));
            return this.Parts(edgesOnly ? builder.GetEdges(Gf) : builder.GetTriangles(Gf));
        }

        /// <summary>Each segment of the features' lines and polygon rings, with the feature's fields.</summary>
        public FeatureTable Segmentation()
        {
            return this.PerFeature(f =>
            {
                List<Nts.Geometry> segments = new List<Nts.Geometry>();
                foreach (Nts.Geometry line in NetTopologySuite.Geometries.Utilities.LinearComponentExtracter.GetLines(f.Geometry.ToNts()))
                {
                    Nts.Coordinate[] c = line.Coordinates;
                    for (int i = 1; i < c.Length; i++)
                    {
                        segments.Add(Gf.CreateLineString(new[] { c[i - 1], c[i] }));
                    }
                }
                return segments;
            });
        }

        /// <summary>The polygons that the features' lines enclose (the lines are noded first), one feature each.</summary>
        public FeatureTable Polygonize()
        {
            List<Nts.Geometry> all = this.AllGeometries();
            if (all == null)
            {
                return this.CreateEmptyCopy();
            }
            Polygonizer polygonizer = new Polygonizer();
            polygonizer.Add(UnaryUnionOp.Union(all.Select(g => g is Nts.IPolygonal ? g.Boundary : g).ToList()));
            return this.Parts(Gf.BuildGeometry(polygonizer.GetPolygons()));
        }

        /// <summary>The envelope of each feature, with the feature's fields.</summary>
        public FeatureTable Envelope()
        {
            return this.PerFeature(f => new[] { f.Geometry.ToNts().Envelope });
        }

        /// <summary>
        /// Overlays this table (A) with another (B): Intersection gives each A∩B with the fields of both,
        /// Difference each A less all of B, SymmetricDifference also each B less all of A, Identity the
        /// intersections and the differences of A, Union all of these.
        /// </summary>
        public FeatureTable Overlay(FeatureTable other, OverlayMode mode)
        {
            FeatureTable result = this.CreateEmptyCopy();
            result.AddFieldList(other.Fields.Where(f => this.Fields.GetFieldByName(f.Name) == null).ToList());
            List<Nts.Geometry> others = other.AllGeometries() ?? new List<Nts.Geometry>();
            Nts.Geometry otherUnion = others.Count == 0 ? Gf.CreateGeometryCollection() : UnaryUnionOp.Union(others);
            bool intersections = mode == OverlayMode.Intersection || mode == OverlayMode.Identity || mode == OverlayMode.Union;
            bool differenceA = mode != OverlayMode.Intersection;
            bool differenceB = mode == OverlayMode.SymmetricDifference || mode == OverlayMode.Union;
            if (!this.ForEach(a =>
            {
                Nts.Geometry ga = a.Geometry.ToNts();
                if (intersections)
                {
                    foreach (Feature b in other.Where(b => b.Geometry != null))
                    {
                        Nts.Geometry gb = b.Geometry.ToNts();
                        if (ga.Intersects(gb))
                        {
                            result.AddOverlayPart(ga.Intersection(gb), a, b);
                        }
                    }
                }
                if (differenceA)
                {
                    result.AddOverlayPart(ga.Difference(otherUnion), a, null);
                }
            }))
            {
                return this.CreateEmptyCopy();
            }
            if (differenceB)
            {
                List<Nts.Geometry> mine = this.AllGeometries() ?? new List<Nts.Geometry>();
                Nts.Geometry union = mine.Count == 0 ? Gf.CreateGeometryCollection() : UnaryUnionOp.Union(mine);
                foreach (Feature b in other.Where(b => b.Geometry != null))
                {
                    result.AddOverlayPart(b.Geometry.ToNts().Difference(union), null, b);
                }
            }
            result.ChangesCount = 0;
            return result;
        }

        private void AddOverlayPart(Nts.Geometry geometry, Feature a, Feature b)
        {
            if (geometry.IsEmpty)
            {
                return;
            }
            Feature feature = new Feature(this.Fields);
            foreach (FeatureProperty property in feature.Properties)
            {
                FeatureProperty source = (a == null ? null : a.Properties.Find(property.Name, true)) ?? (b == null ? null : b.Properties.Find(property.Name, true));
                if (source != null)
                {
                    property.Value = source.Value;
                }
            }
            feature.Geometry = Geometry.FromNts(geometry);
            this.Add(feature, FieldProccessingMode.LoadedByReference);
        }

        /// <summary>
        /// Merges the geometries of the features that share a value of the field (all of them when no field
        /// is named) into one feature per value, with that field and the sums of the summary fields; with
        /// multipart false, each part of a merged geometry becomes a feature of its own.
        /// </summary>
        public FeatureTable Dissolve(string fieldName, string tableName, ReadOnlyCollection<string> summaryFields, bool multipart)
        {
            Field field = string.IsNullOrEmpty(fieldName) ? null : this.Fields.GetFieldByName(fieldName);
            List<Field> sums = (summaryFields ?? new List<string>().AsReadOnly()).Select(n => this.Fields.GetFieldByName(n)).Where(f => f != null && f != field).ToList();
            List<KeyValuePair<string, List<Feature>>> groups = new List<KeyValuePair<string, List<Feature>>>();
            if (!this.ForEach(f =>
            {
                string key = field == null ? string.Empty : f.Properties[field.Name].ToString();
                int index = groups.FindIndex(g => g.Key == key);
                if (index < 0)
                {
                    groups.Add(new KeyValuePair<string, List<Feature>>(key, new List<Feature>()));
                    index = groups.Count - 1;
                }
                groups[index].Value.Add(f);
            }))
            {
                return this.CreateEmptyCopy();
            }
            FeatureTable result = new FeatureTable { Srid = this.Srid };
            if (field != null)
            {
                result.AddField(field);
            }
            result.AddFieldList(sums);
            foreach (KeyValuePair<string, List<Feature>> group in groups)
            {
                Nts.Geometry merged = UnaryUnionOp.Union(group.Value.Select(f => f.Geometry.ToNts()).ToList());
                IEnumerable<Nts.Geometry> parts = multipart ? new[] { merged } : Enumerable.Range(0, merged.NumGeometries).Select(merged.GetGeometryN);
                foreach (Nts.Geometry part in parts)
                {
                    Feature feature = new Feature(result.Fields);
                    if (field != null)
                    {
                        feature.Properties[field.Name].Value = group.Value[0].Properties[field.Name].Value;
                    }
                    foreach (Field sum in sums)
                    {
                        feature.Properties[sum.Name].Value = group.Value.Sum(f => Convert.ToDouble(f.Properties[sum.Name].Value ?? 0, CultureInfo.InvariantCulture));
                    }
                    feature.Geometry = Geometry.FromNts(part);
                    result.Add(feature, FieldProccessingMode.LoadedByReference);
                }
            }
            result.ChangesCount = 0;
            return result;
        }

        /// <summary>
        /// The features split into tables (holding the features themselves) by the text of a field's value;
        /// an empty value is keyed emptyValue and a missing field undefinedValue. Only the keys in values
        /// are kept, all of them when values is empty.
        /// </summary>
        public SortedDictionary<string, FeatureTable> SeparateByFieldValue(string fieldName, string tableName, ReadOnlyCollection<string> values, string emptyValue, string undefinedValue)
        {
            return this.Separate(f =>
            {
                FeatureProperty property = f.Properties.Find(fieldName, true);
                string text = property == null ? undefinedValue : property.ToString();
                return string.IsNullOrEmpty(text) ? emptyValue : text;
            }, values);
        }

        /// <summary>The features split into tables by geometry type, keyed by the type's display name (Localization).</summary>
        public SortedDictionary<string, FeatureTable> SeparateByGeometryType(ReadOnlyCollection<string> geometryTypes)
        {
            return this.Separate(f => f.Geometry == null ? null : Localization.GeometryTypeEnumLocalization(f.Geometry.GeometryType), geometryTypes);
        }

        private SortedDictionary<string, FeatureTable> Separate(Func<Feature, string> keyOf, ReadOnlyCollection<string> keys)
        {
            SortedDictionary<string, FeatureTable> tables = new SortedDictionary<string, FeatureTable>(StringComparer.CurrentCulture);
            for (int i = 0; i < this.features.Count; i++)
            {
                if (this.Raise(this.AnalysisFeatureProcessed, i))
                {
                    return new SortedDictionary<string, FeatureTable>();
                }
                string key = keyOf(this.features[i]);
                if (key == null || (keys.Count > 0 && !keys.Contains(key)))
                {
                    continue;
                }
                FeatureTable table;
                if (!tables.TryGetValue(key, out table))
                {
                    tables.Add(key, table = this.CreateEmptyCopy());
                }
                table.Add(this.features[i], FieldProccessingMode.LoadedByReference);
                table.ChangesCount = 0;
            }
            return tables;
        }

        /// <summary>Runs the action on each feature with a geometry; false when a handler cancelled.</summary>
        private bool ForEach(Action<Feature> action)
        {
            for (int i = 0; i < this.features.Count; i++)
            {
                if (this.Raise(this.AnalysisFeatureProcessed, i))
                {
                    return false;
                }
                if (this.features[i].Geometry != null)
                {
                    action(this.features[i]);
                }
            }
            return true;
        }

        /// <summary>The NetTopologySuite geometries of all features, or null when cancelled.</summary>
        private List<Nts.Geometry> AllGeometries()
        {
            List<Nts.Geometry> all = new List<Nts.Geometry>();
            return this.ForEach(f => all.Add(f.Geometry.ToNts())) ? all : null;
        }

        /// <summary>A table of copies of the features, each with the geometries the function makes of it.</summary>
        private FeatureTable PerFeature(Func<Feature, IEnumerable<Nts.Geometry>> operation)
        {
            FeatureTable result = this.CreateEmptyCopy();
            if (!this.ForEach(f =>
            {
                foreach (Nts.Geometry g in operation(f))
                {
                    if (g != null && !g.IsEmpty)
                    {
                        Feature copy = f.Clone();
                        copy.Geometry = Geometry.FromNts(g);
                        result.Add(copy, FieldProccessingMode.LoadedByReference);
                    }
                }
            }))
            {
                return this.CreateEmptyCopy();
            }
            result.ChangesCount = 0;
            return result;
        }

        private FeatureTable Single(Nts.Geometry geometry)
        {
            FeatureTable result = new FeatureTable { Srid = this.Srid };
            if (geometry != null && !geometry.IsEmpty)
            {
                result.AddGeometry(geometry, null, null);
            }
            result.ChangesCount = 0;
            return result;
        }

        private FeatureTable Parts(Nts.Geometry geometry)
        {
            FeatureTable result = new FeatureTable { Srid = this.Srid };
            for (int i = 0; i < geometry.NumGeometries; i++)
            {
                result.AddGeometry(geometry.GetGeometryN(i), null, null);
            }
            result.ChangesCount = 0;
            return result;
        }

        private void AddGeometry(Nts.Geometry geometry, Field field, object value)
        {
            Feature feature = new Feature(this.Fields);
            if (field != null)
            {
                feature.Properties[field.Name].Value = value;
            }
            feature.Geometry = Geometry.FromNts(geometry);
            this.Add(feature, FieldProccessingMode.LoadedByReference);
        }
    }
}
