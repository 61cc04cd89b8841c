// Stand-in for the vendor's GIS library (Zalnonor.DotNetMap): spatial filters, predicates by NetTopologySuite.
using System;
using Zalnonor.DotNetMap.Data.Features;
using Zalnonor.DotNetMap.Geometries;
using Nts = NetTopologySuite.Geometries;

namespace Zalnonor.DotNetMap.Data.Filters.SpatialOperators
{
    /// <summary>The spatial relations a feature's geometry can have with the filter geometry.</summary>
    public enum SpatialOperation
    {
        Intersects = 0,
        Contains = 1,
        Within = 2,
        Touches = 3,
        Crosses = 4,
        Overlaps = 5,
        Disjoint = 6,
        Equals = 7,
        Covers = 8,
        CoveredBy = 9,
        EnvelopeIntersects = 10
    }

    /// <summary>Keeps the features whose geometry has the relation with the filter geometry (feature Within filter, ...).</summary>
    public class SpatialFilter : Filter
    {
        private readonly Nts.Geometry filterGeometry;
        private readonly Nts.Prepared.IPreparedGeometry prepared;

        public SpatialFilter(SpatialOperation operation, Geometry geometry)
        {
            this.Operation = operation;
            Nts.Geometry nts = geometry.ToNts();
            // The parts of a collection are merged into one geometry, which every predicate accepts.
            this.filterGeometry = nts is Nts.GeometryCollection && !nts.IsEmpty ? NetTopologySuite.Operation.Union.UnaryUnionOp.Union(nts) : nts;
            this.prepared = Nts.Prepared.PreparedGeometryFactory.Prepare(this.filterGeometry);
        }

        public SpatialOperation Operation { get; }

        /// <summary>Whether the feature's geometry stands in the relation with the filter geometry (a feature without geometry never does).</summary>
        public override bool Evaluate(Feature feature)
        {
            if (feature.Geometry == null)
            {
                return false;
            }
            Nts.Geometry g = feature.Geometry.ToNts();
            switch (this.Operation)
            {
                case SpatialOperation.Intersects: return this.prepared.Intersects(g);
                case SpatialOperation.Contains: return this.prepared.Within(g);
                case SpatialOperation.Within: return this.prepared.Contains(g);
                case SpatialOperation.Touches: return this.prepared.Touches(g);
                case SpatialOperation.Crosses: return this.prepared.Crosses(g);
                case SpatialOperation.Overlaps: return this.prepared.Overlaps(g);
                case SpatialOperation.Disjoint: return this.prepared.Disjoint(g);
                case SpatialOperation.Equals: return g.EqualsTopologically(this.filterGeometry);
                case SpatialOperation.Covers: return this.prepared.CoveredBy(g);
                case SpatialOperation.CoveredBy: return this.prepared.Covers(g);
                case SpatialOperation.EnvelopeIntersects: return this.filterGeometry.EnvelopeInternal.Intersects(g.EnvelopeInternal);
            }
            throw new ArgumentOutOfRangeException(nameof(this.Operation));
        }
    }

    public static class SpatialOperatorBuilder
    {
        /// <summary>The filter keeping the features whose geometry stands in the relation with the geometry.</summary>
        public static Filter GetSpatialFilter(SpatialOperation operation, Geometry geometry)
        {
            return new SpatialFilter(operation, geometry);
        }
    }
}
