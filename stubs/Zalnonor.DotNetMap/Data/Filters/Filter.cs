// Stand-in for the vendor's GIS library (Zalnonor.DotNetMap): feature filters.
using Zalnonor.DotNetMap.Data.Features;

namespace Zalnonor.DotNetMap.Data.Filters
{
    /// <summary>Decides which features a selection keeps.</summary>
    public abstract class Filter
    {
        public abstract bool Evaluate(Feature feature);
    }
}
