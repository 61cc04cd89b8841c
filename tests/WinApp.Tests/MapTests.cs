using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;
using Zalnonor.DotNetMap.Data.ApiKey;
using Zalnonor.DotNetMap.Data.Geolocation;

public class MapTests
{
    private static int FreePort()
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    [Fact]
    public void ReverseGeocodingAsksTheServiceAndReadsTheAddressValues()
    {
        int port = FreePort();
        using (HttpListener listener = new HttpListener())
        {
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            string asked = null;
            Thread server = new Thread(() =>
            {
                HttpListenerContext context = listener.GetContext();
                asked = context.Request.Url.Query;
                byte[] body = Encoding.UTF8.GetBytes("<reversegeocode><result>x</result><addressparts><road>Calle Mayor</road><city>Madrid</city><country>Spain</country></addressparts></reversegeocode>");
                context.Response.ContentType = "text/xml";
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            });
            server.Start();
            GeolocationProviderManager provider = null;
            foreach (GeolocationProviderManager p in GeolocationProviderManager.Providers)
            {
                if (p.ApiKeyProviderName == null)
                {
                    provider = p;
                }
            }
            Assert.True(ApiKeyManager.IsProviderCapabilityEnabled(provider.ApiKeyProviderName, ApiKeyCapabilityTypeEnum.ReverseGeocoding));
            string pattern = provider.ReverseUrlPattern;
            provider.ReverseUrlPattern = "http://127.0.0.1:" + port + "/reverse?format=xml&lat={0}&lon={1}";
            try
            {
                Dictionary<string, string> address = provider.ReverseGeocode(40.4168, -3.7038, new List<string> { "road", "city" });
                server.Join(5000);
                Assert.Equal("?format=xml&lat=40.4168&lon=-3.7038", asked);
                Assert.Equal(2, address.Count);
                Assert.Equal("Calle Mayor", address["road"]);
                Assert.Equal("Madrid", address["city"]);
            }
            finally
            {
                provider.ReverseUrlPattern = pattern;
            }
        }
    }

    [Fact]
    public void A_keyed_provider_is_enabled_only_once_its_key_is_set()
    {
        ApiKeyManager.RegisterProvider("TestKeyed", ApiKeyCapabilityTypeEnum.ReverseGeocoding);
        Assert.False(ApiKeyManager.IsProviderCapabilityEnabled("TestKeyed", ApiKeyCapabilityTypeEnum.ReverseGeocoding));
        Assert.True(ApiKeyManager.IsProviderCapabilityEnabled("TestKeyed", ApiKeyCapabilityTypeEnum.Tiles));
        ApiKeyManager.SetProviderApiKey("TestKeyed", new ApiKeyProviderSerializable { Name = "TestKeyed", UserApiKey = " k1 " }.CleanUserApiKey);
        Assert.True(ApiKeyManager.IsProviderCapabilityEnabled("TestKeyed", ApiKeyCapabilityTypeEnum.ReverseGeocoding));
        Assert.Equal("k1", ApiKeyManager.GetProviderApiKey("TestKeyed"));
    }
}
