// Stand-in for the vendor's GIS library (Zalnonor.DotNetMap): sizes of the web-mercator tile levels.
using System;

namespace Zalnonor.DotNetMap.Data.Providers.Utils
{
    /// <summary>The web-mercator (EPSG:3857) tile pyramid of 256-pixel tiles.</summary>
    public static class TileSystem
    {
        private const double EarthRadius = 6378137.0;
        private const double MetersPerInch = 0.0254;

        /// <summary>Metres on the ground per pixel at the latitude (degrees) and level.</summary>
        public static double GroundResolution(double latitude, int levelOfDetail)
        {
            return Math.Cos(latitude * Math.PI / 180.0) * 2.0 * Math.PI * EarthRadius / (256.0 * Math.Pow(2.0, levelOfDetail));
        }

        /// <summary>The scale denominator at the latitude and level for a screen of the given dots per inch.</summary>
        public static double MapScale(double latitude, int levelOfDetail, int screenDpi)
        {
            return GroundResolution(latitude, levelOfDetail) * screenDpi / MetersPerInch;
        }
    }
}
