// Stand-in for the vendor's GIS library (Zalnonor.DotNetMap): coordinate transformations, computed by ProjNET.
using System.Collections.ObjectModel;
using System.Linq;
using ProjNet.CoordinateSystems.Transformations;
using Zalnonor.DotNetMap.Geometries;
using Nts = NetTopologySuite.Geometries;

namespace Zalnonor.DotNetMap.CS.CoordinateOperations
{
    public class CoordinateTransformation
    {
        private static readonly CoordinateTransformationFactory Factory = new CoordinateTransformationFactory();
        private readonly MathTransform transform;

        public CoordinateTransformation(CoordinateReferenceSystem source, CoordinateReferenceSystem target)
        {
            this.Source = source;
            this.Target = target;
            this.transform = Factory.CreateFromCoordinateSystems(source.ProjNetSystem, target.ProjNetSystem).MathTransform;
        }

        public CoordinateReferenceSystem Source { get; }

        public CoordinateReferenceSystem Target { get; }

        public double[] Apply(double x, double y)
        {
            return this.transform.Transform(new[] { x, y });
        }

        /// <summary>
        /// A transformed copy of the geometry, from source to target (or back, when the systems are given the
        /// other way round).
        /// </summary>
        public Geometry ApplyTransformationGeometry(Geometry geometry, CoordinateReferenceSystem source, CoordinateReferenceSystem target)
        {
            if (geometry == null)
            {
                return null;
            }
            MathTransform math = source != null && source.Code == this.Target.Code && target != null && target.Code == this.Source.Code ? this.transform.Inverse() : this.transform;
            return Geometry.FromNts(Transform(geometry.ToNts(), math));
        }

        /// <summary>A transformed copy of the NetTopologySuite geometry, from source to target.</summary>
        internal Nts.Geometry Transform(Nts.Geometry geometry)
        {
            return Transform(geometry, this.transform);
        }

        private static Nts.Geometry Transform(Nts.Geometry geometry, MathTransform math)
        {
            Nts.Geometry nts = geometry.Copy();
            nts.Apply(new TransformFilter(math));
            return nts;
        }

        private sealed class TransformFilter : Nts.ICoordinateSequenceFilter
        {
            private readonly MathTransform math;

            public TransformFilter(MathTransform math)
            {
                this.math = math;
            }

            public bool Done => false;

            public bool GeometryChanged => true;

            public void Filter(Nts.CoordinateSequence seq, int i)
            {
                double[] p = this.math.Transform(new[] { seq.GetX(i), seq.GetY(i) });
                seq.SetX(i, p[0]);
                seq.SetY(i, p[1]);
            }
        }
    }

    public class CoordinateTransformationCollection : Collection<CoordinateTransformation>
    {
        public static CoordinateTransformation GetTransformation(CoordinateReferenceSystem source, CoordinateReferenceSystem target)
        {
            return GetAvailableTransformationsFor(source, target).GetDefaultTransformation(source, target);
        }

        /// <summary>The transformations between the two systems (ProjNET gives one); none when a system is missing.</summary>
        public static CoordinateTransformationCollection GetAvailableTransformationsFor(CoordinateReferenceSystem source, CoordinateReferenceSystem target)
        {
            CoordinateTransformationCollection collection = new CoordinateTransformationCollection();
            if (source != null && target != null)
            {
                collection.Add(new CoordinateTransformation(source, target));
            }
            return collection;
        }

        public CoordinateTransformation GetDefaultTransformation(CoordinateReferenceSystem source, CoordinateReferenceSystem target)
        {
            return this.FirstOrDefault(t => t.Source.Code == source.Code && t.Target.Code == target.Code);
        }
    }
}
