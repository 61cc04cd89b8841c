using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using Xunit;
using Zalnonor.Common;
using Zalnonor.DotNetMap.Data.Geolocation;
using Zalnonor.DotNetMap.Data.Providers;
using Zalnonor.DotNetMap.Geometries;
using Zalnonor.DotNetMap.Map.Layers;
using Zalnonor.DotNetMap.UI;
using ConnectionReferenceTypes = Zalnonor.SpatialManager.Common.ConnectionReferenceTypes;
using Zalnonor.SpatialManager.Common.Utils;
using OsmConnection = Zalnonor.DotNetMap.Data.Providers.OsmTiles.Connection;

/// <summary>
/// The web jobs answered by the local web server stand-in, set as the program's web proxy.
/// </summary>
public class LocalWebServerTests : IDisposable
{
    private readonly TcpListener server = LocalWebServer.Start(0);

    public LocalWebServerTests()
    {
        WebRequestProxy.ProxyHost = "127.0.0.1";
        WebRequestProxy.ProxyPort = ((IPEndPoint)this.server.LocalEndpoint).Port;
    }

    public void Dispose()
    {
        WebRequestProxy.ProxyHost = null;
        WebRequestProxy.ProxyPort = 0;
        this.server.Stop();
    }

    [Fact]
    public void AnOsmTileIsFetchedThroughTheProxyAndDrawnAtItsTileBounds()
    {
        LicenseGuard.TestEdition = EditionEnum.SpMap_Manager;
        try
        {
            Connection connection = new Manager().CreateConnection("Provider=DOTNETMAPOSMTILES;", ConnectionMode.ReadOnly);
            ConnectedLayer layer = new ConnectedLayer(null, "osm", ConnectionReferenceTypes.None, Guid.Empty, connection, OsmConnection.OpenCycleMapSchemaName, "Level02", Guid.Empty);
            Assert.True(layer.LoadLayer(null, false, null, 0, 0));
            using (Form form = new Form { ClientSize = new Size(256, 256) })
            {
                MapControl map = new MapControl { Dock = DockStyle.Fill };
                form.Controls.Add(map);
                form.Show();
                map.Layers.Add(layer.GetLayer());
                // Tile 2/1/1 of the web-mercator grid: a quarter of the world wide, west of 0 and north of the equator.
                double size = 20037508.342789244 / 2;
                map.ZoomToExtent(new BoundingBox(-size, 0, 0, size));
                using (Bitmap expected = new Bitmap(new MemoryStream(LocalWebServer.Tile(2, 1, 1))))
                using (Bitmap shot = new Bitmap(256, 256))
                {
                    map.DrawToBitmap(shot, new Rectangle(0, 0, 256, 256));
                    Assert.Equal(expected.GetPixel(200, 200).ToArgb(), shot.GetPixel(200, 200).ToArgb());
                }
            }
        }
        finally
        {
            LicenseGuard.TestEdition = null;
        }
    }

    [Fact]
    public void ReverseGeocodingGivesTheNearestPlacesOfTheShippedData()
    {
        GeolocationProviderManager provider = GeolocationProviderManager.Providers[0];
        Assert.Equal("Madrid", provider.ReverseGeocode(40.3, -3.9, null)["city"]);
        Dictionary<string, string> address = provider.ReverseGeocode(48.7, 2.5, new List<string> { "country" });
        Assert.Equal("France", address["country"]);
        Assert.Single(address);
    }
}
