// Stand-in for the vendor's GIS library (Zalnonor.DotNetMap): display names of geometry types.
namespace Zalnonor.DotNetMap.Geometries.Utilities
{
    public static class Localization
    {
        /// <summary>
        /// The name shown for a geometry type; FeatureTable.SeparateByGeometryType keys its tables by it.
        /// </summary>
        public static string GeometryTypeEnumLocalization(GeometryTypeEnum geometryType)
        {
            return geometryType.ToString();
        }
    }
}
