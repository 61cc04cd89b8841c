using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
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
using Feature = Zalnonor.DotNetMap.Data.Features.Feature;
using OsmConnection = Zalnonor.DotNetMap.Data.Providers.OsmTiles.Connection;
using Point = Zalnonor.DotNetMap.Geometries.Point;
using TmsProvider = Zalnonor.DotNetMap.Data.Providers.TileMapService.Provider;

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

    [Fact]
    public void TheManagerTakesNoConnectionThatNoProviderKnows()
    {
        Manager manager = new Manager();
        Assert.Null(manager.CreateConnection("Provider=NOSUCHPROVIDER;", ConnectionMode.ReadOnly));
        Assert.Null(manager.CreateConnection(new FileAdapter("roads.dxf"), ConnectionMode.ReadOnly));
        Connection missing = manager.CreateConnection("/no/such/folder/roads.shp", ConnectionMode.ReadOnly);
        Assert.Throws<FileNotFoundException>(() => missing.Open());
    }

    [Fact]
    public void ABackgroundMapReadsItsTileMapAndIsOfferedUnlessSkipped()
    {
        string root = "http://127.0.0.1:" + CommonTests.FreePort() + "/";
        TileMapDefinition map = new TileMapDefinition { Name = "tms-" + Guid.NewGuid(), TileMapUrl = root + "1.0.0/streets/" };
        using (HttpListener listener = new HttpListener())
        {
            listener.Prefixes.Add(root);
            listener.Start();
            Thread server = new Thread(() =>
            {
                HttpListenerContext context = listener.GetContext();
                byte[] body = Encoding.UTF8.GetBytes("<TileMap version=\"1.0.0\"><SRS>EPSG:3857</SRS><TileFormat width=\"256\" height=\"256\" extension=\"png\"/><TileSets profile=\"global-mercator\">"
                    + "<TileSet href=\"" + root + "1.0.0/streets/3\" units-per-pixel=\"19567.88\" order=\"3\"/><TileSet href=\"" + root + "1.0.0/streets/4\" units-per-pixel=\"9783.94\" order=\"4\"/></TileSets></TileMap>");
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            });
            server.Start();
            WebRequestProxy.ProxyHost = null;
            map.LoadConfiguration();
            server.Join(5000);
        }
        Assert.Equal(3, map.MinLevel);
        Assert.Equal(4, map.MaxLevel);
        Assert.Equal(root + "1.0.0/streets/{TileLevel}/{TileX}/{TileYTms}.png", map.UriPattern);

        TileMapDefinition skipped = new TileMapDefinition { Name = "skip-" + Guid.NewGuid(), UriPattern = root + "{TileLevel}/{TileX}/{TileY}.png" };
        TmsProvider.MapNamesToSkip.Add(skipped.Name);
        TmsProvider.AddMap(map);
        TmsProvider.AddMap(skipped);
        Connection connection = new Manager().CreateConnection("Provider=DOTNETMAPTILEMAPSERVICE;", ConnectionMode.ReadOnly);
        Assert.False(connection.Schemas.SchemaExists(skipped.Name));
        FeatureClassCollection levels = connection.Schemas[map.Name].FeatureClasses;
        Assert.Equal(new[] { "Level03", "Level04" }, levels.Select(c => c.Name));
        Assert.Equal(map.UriPattern, ((ImageryFeatureClass)levels[1]).ImageryUriPattern);
        Feature tile = new Feature(new FieldList(levels[0].Fields));
        ((TilesConnection)connection).SetQuadValues(tile, 3, 1, 2);
        Assert.Equal("2", tile.Properties["TileY"].Value);
        Assert.Equal("5", tile.Properties["TileYTms"].Value);
    }
}
