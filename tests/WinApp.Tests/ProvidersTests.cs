using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NetTopologySuite.Features;
using Xunit;
using Zalnonor.Common;
using Zalnonor.DotNetMap.Data.Features;
using Zalnonor.DotNetMap.Data.Providers;
using Zalnonor.DotNetMap.Data.Providers.Utils;
using Zalnonor.DotNetMap.Map.Layers;
using ConnectionReferenceTypes = Zalnonor.SpatialManager.Common.ConnectionReferenceTypes;
using Zalnonor.SpatialManager.Common.Utils;
using Nts = NetTopologySuite.Geometries;
using OsmConnection = Zalnonor.DotNetMap.Data.Providers.OsmTiles.Connection;
using Point = Zalnonor.DotNetMap.Geometries.Point;

public class ProvidersTests
{
    private static FeatureTable Fill(Connection connection)
    {
        FeatureSchema schema = connection.Schemas[0];
        FeatureTableAdapter adapter = connection.CreateFeatureTableAdapter(schema.Name, schema.FeatureClasses[0].Name);
        FeatureTable table = new FeatureTable();
        adapter.Fill(table);
        return table;
    }

    [Fact]
    public void AShapefileIsOpenedAsALayerThroughTheManagerAndSavedBack()
    {
        string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        string path = Path.Combine(folder, "towns.shp");
        Nts.GeometryFactory factory = new Nts.GeometryFactory();
        NetTopologySuite.IO.Esri.Shapefile.WriteAllFeatures(new[]
        {
            new NetTopologySuite.Features.Feature(factory.CreatePoint(new Nts.Coordinate(1, 2)), new AttributesTable { { "NAME", "Avila" }, { "POP", 58000 } }),
            new NetTopologySuite.Features.Feature(factory.CreatePoint(new Nts.Coordinate(3, 4)), new AttributesTable { { "NAME", "Soria" }, { "POP", 39000 } })
        }, path);
        // The last AUTHORITY of the .prj (the projected system's) gives the class's SRID.
        File.WriteAllText(Path.ChangeExtension(path, ".prj"), "PROJCS[\"ETRS89 / UTM zone 30N\",GEOGCS[\"ETRS89\",AUTHORITY[\"EPSG\",\"4258\"]],AUTHORITY[\"EPSG\",\"25830\"]]");
        LicenseGuard.TestEdition = EditionEnum.SpMap_Manager;
        try
        {
            Manager manager = new Manager();
            Connection connection = manager.CreateConnection(new FileAdapter(path), ConnectionMode.ReadWrite);
            Assert.Equal(path, ((FileConnection)connection).ConnectionFileName);
            ConnectedLayer layer = new ConnectedLayer(null, "towns", ConnectionReferenceTypes.FilePath, Guid.Empty, connection, "towns", "towns", Guid.Empty);
            Assert.True(layer.LoadLayer(null, false, null, 0, 0));
            FeatureTable table = layer.GetLayer().FeatureTable;
            Assert.Equal(new[] { "NAME", "POP" }, table.Fields.Select(f => f.Name));
            Assert.Equal(2, table.Count);
            Assert.Equal("Soria", table[1].Properties["NAME"].Value);
            Assert.Equal(39000, Convert.ToInt32(table[1].Properties["POP"].Value));
            Assert.Equal(3.0, ((Point)table[1].Geometry).ToNts().Coordinate.X);
            Assert.Equal(ConnectionState.Closed, connection.State);
            Assert.Equal(25830, table.SourceSrid.Value);

            table[1].Properties["NAME"].Value = "Segovia";
            table[1].Geometry = new Point(5, 6);
            Assert.False(layer.UpdateTable());

            // Opened again from the layer's connection string, as a saved map does.
            using (Connection again = manager.CreateConnection(((RenderLayer)layer.GetLayer()).ConnectionString, ConnectionMode.ReadOnly))
            {
                FeatureTable read = Fill(again);
                Assert.Equal(new[] { "Avila", "Segovia" }, read.Select(f => (string)f.Properties["NAME"].Value));
                Assert.Equal(6.0, read[1].Geometry.ToNts().Coordinate.Y);
                Assert.Equal(58000, Convert.ToInt32(read[0].Properties["POP"].Value));
            }
        }
        finally
        {
            LicenseGuard.TestEdition = null;
            Directory.Delete(folder, true);
        }
    }

    [Fact]
    public void TheOsmTilesProviderIsFoundAndListsItsMapsAndLevels()
    {
        Manager manager = new Manager();
        Provider provider = manager.Providers["DOTNETMAPOSMTILES"];
        Assert.IsType<Zalnonor.DotNetMap.Data.Providers.OsmTiles.Provider>(provider);
        Assert.Null(manager.CreateConnection("Provider=DOTNETMAPOSMTILES;", ConnectionMode.ReadWrite));

        Connection connection = manager.CreateConnection("Provider=DOTNETMAPOSMTILES;", ConnectionMode.ReadOnly);
        connection.Open();
        Assert.Equal(12, connection.Schemas.Count);
        Assert.Equal(OsmConnection.MapQuestAerialSchemaName, connection.Schemas[0].Name);
        FeatureClassCollection levels = connection.Schemas[OsmConnection.OpenCycleMapSchemaName].FeatureClasses;
        Assert.Equal(18, levels.Count);
        Assert.Equal("Level02", levels[0].Name);
        Assert.Equal("Level19", levels[17].Name);
        ImageryFeatureClass first = (ImageryFeatureClass)levels[0];
        Assert.Equal("http://{0}.tile.opencyclemap.org/cycle/{{CacheSelector}}/{{TileLevel}}/{{TileX}}/{{TileY}}.png", first.ImageryUriPattern);
        Assert.Equal(double.MaxValue, first.MaxDisplayScale);
        // Level 2 at the equator, 96 dpi: (2 pi 6378137 / 1024) m per pixel * 96 / 0.0254 m per inch; neighbouring levels meet.
        Assert.Equal(147914678, first.MinDisplayScale, 0);
        Assert.Equal(first.MinDisplayScale, levels[1].MaxDisplayScale);
        Assert.Equal(0.0, levels[17].MinDisplayScale);
        Assert.Equal(3857, levels[17].FeatureClassSrid.Value);
        Assert.Equal(OsmConnection.OpenCycleMapSchemaName, ((ImageryFeatureClass)levels[5]).TermsTable[0].Properties["Name"].Value);

        Field height = levels[4].Fields.Single(f => f.Name == "TileHeight");
        Assert.Equal(TileSystem.GroundResolution(0, 6) * 256.0, (double)height.DefaultValue);
        Assert.Equal(40075016.686 / 64, (double)height.DefaultValue, 3);
        connection.Close();
        Assert.Equal(ConnectionState.Closed, connection.State);
    }
}
