// Stand-in for the vendor's GIS library (Zalnonor.DotNetMap): the tile map service provider (user background maps).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using Zalnonor.DotNetMap.Data.Features;
using Zalnonor.DotNetMap.Data.Providers.Utils;

namespace Zalnonor.DotNetMap.Data.Providers
{
    /// <summary>The tile map service: its provider and connections.</summary>
    public static class TileMapService
    {
        /// <summary>
        /// The background maps added with <see cref="AddMap"/> (except those named in
        /// <see cref="MapNamesToSkip"/>): one schema per map, one feature class per tile level.
        /// </summary>
        public class Provider : TilesProvider
        {
            private static readonly List<TileMapDefinition> maps = new List<TileMapDefinition>();

            public Provider()
            {
                this.Key = "DOTNETMAPTILEMAPSERVICE";
                this.Name = "Tile Map Service";
                this.Description = string.Empty;
                this.Id = new Guid("0E6B2D1A-7C4F-4B8E-A3D5-9F1C6E2B7A40");
            }

            /// <summary>Names of maps that are not offered even when added.</summary>
            public static List<string> MapNamesToSkip { get; } = new List<string>();

            public static void AddMap(TileMapDefinition map)
            {
                maps.Add(map);
            }

            internal static IEnumerable<TileMapDefinition> Maps
            {
                get { return maps.Where(m => !MapNamesToSkip.Contains(m.Name)); }
            }

            public override Providers.Connection CreateConnection()
            {
                return new Connection(this);
            }

            public override Providers.Connection CreateConnection(string connectionString, ConnectionMode connectionMode)
            {
                Connection connection = new Connection(this);
                connection.ConnectionString = connectionString;
                return connection;
            }
        }

        public class Connection : TilesConnection
        {
            internal Connection(Provider provider)
            {
                this.Provider = provider;
            }

            private static TileMapDefinition Map(string schemaName)
            {
                return TileMapService.Provider.Maps.First(m => m.Name == schemaName);
            }

            public override ReadOnlyCollection<FeatureSchema> GetSchemas()
            {
                return TileMapService.Provider.Maps.Select(m => new FeatureSchema(m.Name)).ToList().AsReadOnly();
            }

            /// <summary>"Level00" ... one class per level, each drawn between the scales of its level and the next.</summary>
            public override ReadOnlyCollection<FeatureClass> GetFeatureClasses(string schemaName)
            {
                TileMapDefinition map = Map(schemaName);
                List<FeatureClass> list = new List<FeatureClass>();
                for (int level = map.MinLevel; level <= map.MaxLevel; level++)
                {
                    ImageryFeatureClass featureClass = new ImageryFeatureClass("Level" + level.ToString("00", CultureInfo.InvariantCulture), string.Empty);
                    featureClass.ImageryUriPattern = map.UriPattern;
                    featureClass.ImageryHeightField = "TileHeight";
                    featureClass.ImageryWidthField = "TileHeight";
                    featureClass.MaxDisplayScale = level == map.MinLevel ? double.MaxValue : TileSystem.MapScale(0.0, level, 96);
                    featureClass.MinDisplayScale = level == map.MaxLevel ? 0.0 : TileSystem.MapScale(0.0, level + 1, 96);
                    list.Add(featureClass);
                }
                return list.AsReadOnly();
            }

            public override ReadOnlyCollection<Field> GetFeatureClassFields(string schemaName, string featureClassName)
            {
                int level = int.Parse(featureClassName.Substring("Level".Length), CultureInfo.InvariantCulture);
                List<Field> list = new List<Field>();
                list.Add(new Field("TileLevel", DataType.String, 25, null, true, true));
                list.Add(new Field("TileX", DataType.String, 25, null, true, true));
                list.Add(new Field("TileY", DataType.String, 25, null, true, true));
                list.Add(new Field("TileYTms", DataType.String, 25, null, true, true));
                list.Add(new Field("TileHeight", DataType.Double, -1, TileSystem.GroundResolution(0, level) * 256.0, false, false));
                return list.AsReadOnly();
            }

            public override void SetQuadValues(Feature feature, int level, int x, int y)
            {
                feature.Properties["TileLevel"].Value = level;
                feature.Properties["TileX"].Value = x;
                feature.Properties["TileY"].Value = y;
                feature.Properties["TileYTms"].Value = (1 << level) - 1 - y;
            }
        }
    }

    /// <summary>
    /// A background map: a tile address pattern ({TileLevel}, {TileX}, {TileY} or {TileYTms}) and its levels, or
    /// the address of its TMS TileMap document, which <see cref="LoadConfiguration"/> reads.
    /// </summary>
    public class TileMapDefinition
    {
        public string Name { get; set; }

        public string UriPattern { get; set; }

        public string TileMapUrl { get; set; }

        public int MinLevel { get; set; }

        public int MaxLevel { get; set; } = 18;

        /// <summary>
        /// With a TileMap address: takes the levels and the address of the tiles from its TileSets
        /// (TMS rows count from the south: the pattern takes {TileYTms}).
        /// </summary>
        public void LoadConfiguration()
        {
            if (string.IsNullOrEmpty(this.TileMapUrl))
            {
                return;
            }
            XDocument document = XDocument.Parse(Zalnonor.Common.WebRequestProxy.DownloadString(new Uri(this.TileMapUrl)));
            List<XElement> sets = document.Descendants("TileSet").ToList();
            XElement format = document.Descendants("TileFormat").FirstOrDefault();
            if (sets.Count == 0 || format == null)
            {
                return;
            }
            List<int> orders = sets.Select(s => int.Parse((string)s.Attribute("order"), CultureInfo.InvariantCulture)).ToList();
            this.MinLevel = orders.Min();
            this.MaxLevel = orders.Max();
            string href = (string)sets[0].Attribute("href");
            this.UriPattern = href.Substring(0, href.LastIndexOf('/') + 1) + "{TileLevel}/{TileX}/{TileYTms}." + (string)format.Attribute("extension");
        }
    }

    /// <summary>The user's background maps, kept in an XML file.</summary>
    public class TileMapDefinitionCollection : Collection<TileMapDefinition>
    {
        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(List<TileMapDefinition>));

        public void LoadFromFile(string folder, string fileName)
        {
            this.Clear();
            using (Stream stream = File.OpenRead(Path.Combine(folder, fileName)))
            {
                foreach (TileMapDefinition map in (List<TileMapDefinition>)Serializer.Deserialize(stream))
                {
                    this.Add(map);
                }
            }
        }

        public void SaveToFile(string folder, string fileName, bool overwrite)
        {
            string path = Path.Combine(folder, fileName);
            using (Stream stream = new FileStream(path, overwrite ? FileMode.Create : FileMode.CreateNew))
            {
                Serializer.Serialize(stream, new List<TileMapDefinition>(this));
            }
        }
    }

    /// <summary>A group of background maps.</summary>
    public class TilesGroup
    {
    }

    public class TilesGroupCollection : Collection<TilesGroup>
    {
    }
}
