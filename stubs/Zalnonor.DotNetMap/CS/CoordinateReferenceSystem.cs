// Stand-in for the vendor's GIS library (Zalnonor.DotNetMap): coordinate reference systems, defined by ProjNET.
using System;
using System.Collections.Generic;
using Zalnonor.DotNetMap.Geometries.Measurement;
using PCS = ProjNet.CoordinateSystems;

namespace Zalnonor.DotNetMap.CS
{
    public enum CoordinateReferenceSystemType
    {
        Geographic = 0,
        Projected = 1
    }

    /// <summary>The coordinate system part of a CRS: its unit of length.</summary>
    public class CoordinateSystem
    {
        internal CoordinateSystem(LengthUnitsEnum lengthUnits)
        {
            this.LengthUnits = lengthUnits;
        }

        public LengthUnitsEnum LengthUnits { get; }
    }

    public class CoordinateReferenceSystem
    {
        public CoordinateReferenceSystem(int code, PCS.CoordinateSystem system)
        {
            this.Code = code;
            this.ProjNetSystem = system;
            PCS.ProjectedCoordinateSystem projected = system as PCS.ProjectedCoordinateSystem;
            this.CrsType = projected != null ? CoordinateReferenceSystemType.Projected : CoordinateReferenceSystemType.Geographic;
            this.CoordinateSystem = new CoordinateSystem(projected == null ? LengthUnitsEnum.Degrees : Units(projected.LinearUnit.MetersPerUnit));
        }

        public int Code { get; }

        public string Name => this.ProjNetSystem.Name;

        public CoordinateReferenceSystemType CrsType { get; }

        public CoordinateSystem CoordinateSystem { get; }

        /// <summary>The ProjNET system that the transformations use.</summary>
        public PCS.CoordinateSystem ProjNetSystem { get; }

        private static LengthUnitsEnum Units(double metersPerUnit)
        {
            if (Math.Abs(metersPerUnit - 1.0) < 1e-9)
            {
                return LengthUnitsEnum.Meters;
            }
            if (Math.Abs(metersPerUnit - 0.3048) < 1e-9)
            {
                return LengthUnitsEnum.Feet;
            }
            if (Math.Abs(metersPerUnit - 1200.0 / 3937.0) < 1e-9)
            {
                return LengthUnitsEnum.UsSurveyFeet;
            }
            return LengthUnitsEnum.Unknown;
        }
    }

    /// <summary>
    /// The known systems by EPSG code: 4326 (WGS 84), 3857 (Web Mercator) and the WGS 84 UTM zones
    /// (326xx north, 327xx south).
    /// </summary>
    public class CoordinateReferenceSystemCollection
    {
        private static readonly Dictionary<int, CoordinateReferenceSystem> Known = new Dictionary<int, CoordinateReferenceSystem>();

        public CoordinateReferenceSystemCollection(bool loadAll)
        {
        }

        /// <summary>The system of that code, or null when it isn't known.</summary>
        public CoordinateReferenceSystem this[int code] => GetCrs(code);

        public static CoordinateReferenceSystem GetCrs(int code)
        {
            lock (Known)
            {
                CoordinateReferenceSystem crs;
                if (!Known.TryGetValue(code, out crs))
                {
                    PCS.CoordinateSystem system = Create(code);
                    crs = system == null ? null : new CoordinateReferenceSystem(code, system);
                    if (crs != null)
                    {
                        Known[code] = crs;
                    }
                }
                return crs;
            }
        }

        private static PCS.CoordinateSystem Create(int code)
        {
            if (code == 4326)
            {
                return PCS.GeographicCoordinateSystem.WGS84;
            }
            if (code == 3857 || code == 900913)
            {
                return PCS.ProjectedCoordinateSystem.WebMercator;
            }
            if ((code > 32600 && code <= 32660) || (code > 32700 && code <= 32760))
            {
                return PCS.ProjectedCoordinateSystem.WGS84_UTM(code % 100, code < 32700);
            }
            return null;
        }
    }

    /// <summary>The local store of the coordinate systems (a folder of the user).</summary>
    public static class SQLiteAdapter
    {
        public static string UserFolder { get; set; }
    }
}
