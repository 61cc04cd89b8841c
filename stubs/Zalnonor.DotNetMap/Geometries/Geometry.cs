// Stand-in for the vendor's GIS library (Zalnonor.DotNetMap): geometries, kept as NetTopologySuite geometries.
using System;
using System.Collections.Generic;
using System.Linq;
using Nts = NetTopologySuite.Geometries;

namespace Zalnonor.DotNetMap.Geometries
{
    public enum GeometryTypeEnum
    {
        Unknown = 0,
        Point = 1,
        LineString = 2,
        Polygon = 3,
        MultiPoint = 4,
        MultiLineString = 5,
        MultiPolygon = 6,
        GeometryCollection = 7
    }

    /// <summary>
    /// A geometry of any kind. The kinds convert to and from NetTopologySuite geometries, which do the work.
    /// </summary>
    public abstract class Geometry
    {
        public enum BufferEndCapStyle
        {
            Round = 1,
            Flat = 2,
            Square = 3
        }

        public enum BufferJoinStyle
        {
            Round = 1,
            Mitre = 2,
            Bevel = 3
        }

        internal static readonly Nts.GeometryFactory Factory = new Nts.GeometryFactory();

        public abstract GeometryTypeEnum GeometryType { get; }

        /// <summary>
        /// The NetTopologySuite form of this geometry (a new object on every call).
        /// </summary>
        public abstract Nts.Geometry ToNts();

        public BoundingBox BoundingBox
        {
            get
            {
                Nts.Envelope envelope = this.ToNts().EnvelopeInternal;
                return envelope.IsNull ? null : new BoundingBox(envelope.MinX, envelope.MinY, envelope.MaxX, envelope.MaxY);
            }
        }

        public Geometry Clone()
        {
            return FromNts(this.ToNts());
        }

        public override string ToString()
        {
            return this.ToNts().AsText();
        }

        /// <summary>
        /// Wraps a NetTopologySuite geometry in the kind that matches it; null stays null.
        /// </summary>
        public static Geometry FromNts(Nts.Geometry geometry)
        {
            switch (geometry)
            {
                case null:
                    return null;
                case Nts.Point p:
                    return new Point(p.X, p.Y);
                case Nts.LinearRing r:
                    return new LinearRing(ToPoints(r.Coordinates));
                case Nts.LineString l:
                    return new LineString(ToPoints(l.Coordinates));
                case Nts.Polygon pg:
                    return new Polygon(new LinearRing(ToPoints(pg.ExteriorRing.Coordinates)), pg.InteriorRings.Select(h => new LinearRing(ToPoints(h.Coordinates))));
                case Nts.MultiPoint mp:
                    return Fill(new MultiPoint(), mp);
                case Nts.MultiLineString ml:
                    return Fill(new MultiLineString(), ml);
                case Nts.MultiPolygon mpg:
                    return Fill(new MultiPolygon(), mpg);
                case Nts.GeometryCollection gc:
                    return Fill(new GeometryCollection(), gc);
            }
            throw new NotSupportedException(geometry.GeometryType);
        }

        private static GeometryCollection Fill(GeometryCollection target, Nts.GeometryCollection source)
        {
            for (int i = 0; i < source.NumGeometries; i++)
            {
                target.Add(FromNts(source.GetGeometryN(i)));
            }
            return target;
        }

        private static IEnumerable<Point> ToPoints(Nts.Coordinate[] coordinates)
        {
            return coordinates.Select(c => new Point(c.X, c.Y));
        }
    }

    public class Point : Geometry
    {
        public Point(double x, double y)
        {
            this.X = x;
            this.Y = y;
        }

        public double X { get; set; }

        public double Y { get; set; }

        public override GeometryTypeEnum GeometryType => GeometryTypeEnum.Point;

        public override Nts.Geometry ToNts()
        {
            return Factory.CreatePoint(new Nts.Coordinate(this.X, this.Y));
        }
    }

    public class LineString : Geometry
    {
        public LineString(IEnumerable<Point> points)
        {
            this.Points = new List<Point>(points);
        }

        public List<Point> Points { get; }

        public override GeometryTypeEnum GeometryType => GeometryTypeEnum.LineString;

        internal Nts.Coordinate[] Coordinates()
        {
            return this.Points.Select(p => new Nts.Coordinate(p.X, p.Y)).ToArray();
        }

        public override Nts.Geometry ToNts()
        {
            return Factory.CreateLineString(this.Coordinates());
        }
    }

    public class LinearRing : LineString
    {
        public LinearRing(IEnumerable<Point> points) : base(points)
        {
        }

        public override Nts.Geometry ToNts()
        {
            return Factory.CreateLinearRing(this.Coordinates());
        }
    }

    public class Polygon : Geometry
    {
        public Polygon(LinearRing exteriorRing) : this(exteriorRing, Enumerable.Empty<LinearRing>())
        {
        }

        public Polygon(LinearRing exteriorRing, IEnumerable<LinearRing> interiorRings)
        {
            this.ExteriorRing = exteriorRing;
            this.InteriorRings = new List<LinearRing>(interiorRings);
        }

        public LinearRing ExteriorRing { get; set; }

        public List<LinearRing> InteriorRings { get; }

        public override GeometryTypeEnum GeometryType => GeometryTypeEnum.Polygon;

        public override Nts.Geometry ToNts()
        {
            return Factory.CreatePolygon((Nts.LinearRing)this.ExteriorRing.ToNts(), this.InteriorRings.Select(r => (Nts.LinearRing)r.ToNts()).ToArray());
        }
    }

    public class GeometryCollection : Geometry
    {
        public List<Geometry> Geometries { get; } = new List<Geometry>();

        public void Add(Geometry geometry)
        {
            this.Geometries.Add(geometry);
        }

        public override GeometryTypeEnum GeometryType => GeometryTypeEnum.GeometryCollection;

        public override Nts.Geometry ToNts()
        {
            return Factory.CreateGeometryCollection(this.Geometries.Where(g => g != null).Select(g => g.ToNts()).ToArray());
        }
    }

    public class MultiPoint : GeometryCollection
    {
        public override GeometryTypeEnum GeometryType => GeometryTypeEnum.MultiPoint;

        public override Nts.Geometry ToNts()
        {
            return Factory.CreateMultiPoint(this.Geometries.Select(g => (Nts.Point)g.ToNts()).ToArray());
        }
    }

    public class MultiLineString : GeometryCollection
    {
        public override GeometryTypeEnum GeometryType => GeometryTypeEnum.MultiLineString;

        public override Nts.Geometry ToNts()
        {
            return Factory.CreateMultiLineString(this.Geometries.Select(g => (Nts.LineString)g.ToNts()).ToArray());
        }
    }

    public class MultiPolygon : GeometryCollection
    {
        public override GeometryTypeEnum GeometryType => GeometryTypeEnum.MultiPolygon;

        public override Nts.Geometry ToNts()
        {
            return Factory.CreateMultiPolygon(this.Geometries.Select(g => (Nts.Polygon)g.ToNts()).ToArray());
        }
    }
}
