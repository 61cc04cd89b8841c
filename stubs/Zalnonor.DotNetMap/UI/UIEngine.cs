// Stand-in for the vendor's GIS library (Zalnonor.DotNetMap): helpers of the map user interface.
using System;
using Zalnonor.DotNetMap.Data.Features;
using Zalnonor.DotNetMap.Map.Layers;

namespace Zalnonor.DotNetMap.UI
{
    public static class UIEngine
    {
        /// <summary>The id of the (live) feature layer whose table holds the feature; Guid.Empty when none does.</summary>
        public static Guid GetFeatureLayerId(Feature feature)
        {
            FeatureLayer layer = FeatureLayer.FindLayerOf(feature);
            return layer == null ? Guid.Empty : layer.Id;
        }
    }
}
