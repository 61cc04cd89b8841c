// Stand-in for the vendor's GIS library (Zalnonor.DotNetMap): bounding box and spatial reference id.
using System;

namespace Zalnonor.DotNetMap.Geometries
{
    public class BoundingBox
    {
        public BoundingBox(double xMin, double yMin, double xMax, double yMax)
        {
            this.XMin = xMin;
            this.YMin = yMin;
            this.XMax = xMax;
            this.YMax = yMax;
        }

        public double XMin { get; set; }

        public double YMin { get; set; }

        public double XMax { get; set; }

        public double YMax { get; set; }

        public double Width => this.XMax - this.XMin;

        public double Height => this.YMax - this.YMin;

        public BoundingBox Clone()
        {
            return new BoundingBox(this.XMin, this.YMin, this.XMax, this.YMax);
        }

        /// <summary>
        /// The smallest box holding this box and the other one (a null other gives a copy of this one).
        /// </summary>
        public BoundingBox Join(BoundingBox other)
        {
            if (other == null)
            {
                return this.Clone();
            }
            return new BoundingBox(Math.Min(this.XMin, other.XMin), Math.Min(this.YMin, other.YMin), Math.Max(this.XMax, other.XMax), Math.Max(this.YMax, other.YMax));
        }

        public Polygon ToPolygon()
        {
            return new Polygon(new LinearRing(new[] { new Point(this.XMin, this.YMin), new Point(this.XMax, this.YMin), new Point(this.XMax, this.YMax), new Point(this.XMin, this.YMax), new Point(this.XMin, this.YMin) }));
        }
    }

    public enum SpatialReferenceIdType
    {
        Defined = 0,
        NonDefined = 1,
        Various = 2
    }

    /// <summary>
    /// The SRID of a table: one defined EPSG code, a system without a code (named only), or several.
    /// </summary>
    public struct SpatialReferenceId
    {
        public SpatialReferenceId(int value)
        {
            this.Value = value;
            this.SridType = SpatialReferenceIdType.Defined;
            this.NonDefinedName = null;
        }

        public SpatialReferenceId(SpatialReferenceIdType sridType, int value, string nonDefinedName)
        {
            this.Value = value;
            this.SridType = sridType;
            this.NonDefinedName = nonDefinedName;
        }

        public int Value { get; }

        public SpatialReferenceIdType SridType { get; }

        public string NonDefinedName { get; }

        public static implicit operator SpatialReferenceId(int value)
        {
            return new SpatialReferenceId(value);
        }
    }
}
