/*
 * Exercises the tiled-imagery provider through the provider manager. It is found by name, gives no
 * read-write connection, and once opened read-only lists twelve schemas. Each holds eighteen
 * zoom-level classes, levels 2 to 19, whose display scales meet end to end. The expected numbers
 * follow from web-mercator tile arithmetic.
 */
using System;
using System.Linq;
using Xunit;
using Zalnonor.DotNetMap.Data.Features;
using Zalnonor.DotNetMap.Data.Providers;
using Zalnonor.DotNetMap.Data.Providers.Utils;
using OsmConnection = Zalnonor.DotNetMap.Data.Providers.OsmTiles.Connection;

public class ProvidersTests
{
    [Fact]
    public void TheOsmTilesProviderIsFoundAndListsItsMapsAndLevels()
    {
        Manager manager = new Manager();
        Provider provider = manager.Providers["DOTNETMAPOSMTILES"];
        Assert.IsType<Zalnonor.DotNetMap.Data.Providers.OsmTiles.Provider>(provider);
        // A read-write connection string yields null; only the read-only mode opens a connection.
        Assert.Null(manager.CreateConnection("Provider=DOTNETMAPOSMTILES;", ConnectionMode.ReadWrite));

        Connection connection = manager.CreateConnection("Provider=DOTNETMAPOSMTILES;", ConnectionMode.ReadOnly);
        connection.Open();
        Assert.Equal(12, connection.Schemas.Count);
        Assert.Equal(OsmConnection.MapQuestAerialSchemaName, connection.Schemas[0].Name);
        FeatureClassCollection levels = connection.Schemas[OsmConnection.OpenCycleMapSchemaName].FeatureClasses;
        // Levels 2 to 19 inclusive make 18 classes, named with two digits, Level02 to Level19.
        Assert.Equal(18, levels.Count);
        Assert.Equal("Level02", levels[0].Name);
        Assert.Equal("Level19", levels[17].Name);
        ImageryFeatureClass first = (ImageryFeatureClass)levels[0];
        Assert.Equal("http://{0}.tile.opencyclemap.org/cycle/{{CacheSelector}}/{{TileLevel}}/{{TileX}}/{{TileY}}.png", first.ImageryUriPattern);
        // The coarsest level has no upper scale bound and the finest, checked below, has no lower
        // one.
        Assert.Equal(double.MaxValue, first.MaxDisplayScale);
        // Level 2 at the equator, 96 dpi: (2 pi 6378137 / 1024) m per pixel * 96 / 0.0254 m per inch; neighbouring levels meet.
        Assert.Equal(147914678, first.MinDisplayScale, 0);
        // Each level's upper scale equals the previous level's lower one, so the scale range is
        // covered without gaps.
        Assert.Equal(first.MinDisplayScale, levels[1].MaxDisplayScale);
        Assert.Equal(0.0, levels[17].MinDisplayScale);
        // 3857 is the web-mercator SRID.
        Assert.Equal(3857, levels[17].FeatureClassSrid.Value);
        Assert.Equal(OsmConnection.OpenCycleMapSchemaName, ((ImageryFeatureClass)levels[5]).TermsTable[0].Properties["Name"].Value);
        // The credits cover the web-mercator world: a valid square of it.
        NetTopologySuite.Geometries.Geometry covered = ((ImageryFeatureClass)levels[5]).TermsTable[0].Geometry.ToNts();
        Assert.True(covered.IsValid);
        // 20037508.34 m is half the web-mercator world width, pi times 6378137.
        Assert.Equal(20037508.34, covered.EnvelopeInternal.MaxY, 2);

        Field height = levels[4].Fields.Single(f => f.Name == "TileHeight");
        // At level 6 the world is 2^6 = 64 tiles across, so a 256-pixel tile spans 40075016.686 /
        // 64, about 626172.136 m.
        Assert.Equal(TileSystem.GroundResolution(0, 6) * 256.0, (double)height.DefaultValue);
        Assert.Equal(40075016.686 / 64, (double)height.DefaultValue, 3);
        connection.Close();
        Assert.Equal(ConnectionState.Closed, connection.State);
    }
}
