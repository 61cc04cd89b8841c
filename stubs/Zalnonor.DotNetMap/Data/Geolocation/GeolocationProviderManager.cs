// Stand-in for the vendor's GIS library (Zalnonor.DotNetMap): geolocation providers and reverse geocoding over HTTP.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Xml;
using Zalnonor.DotNetMap.Data.ApiKey;

namespace Zalnonor.DotNetMap.Data.Geolocation
{
    /// <summary>
    /// A reverse geocoding web service. The request is an HTTP GET of ReverseUrlPattern
    /// ({0} latitude, {1} longitude, {2} API key, invariant culture) made through the proxy set in
    /// Zalnonor.Common.WebRequestProxy; the answer is XML whose element "addressparts" holds one
    /// child element per address value (its name is the address type, its text the value).
    /// </summary>
    public sealed class GeolocationProviderManager
    {
        private static readonly List<GeolocationProviderManager> providers = new List<GeolocationProviderManager>
        {
            new GeolocationProviderManager(Properties.GeocodingProviders.strOpenStreetMap, null,
                "http://nominatim.openstreetmap.org/reverse?format=xml&lat={0}&lon={1}"),
            new GeolocationProviderManager(Properties.GeocodingProviders.strYahooJapan, Properties.GeocodingProviders.strYahooJapan,
                "http://map.yahooapis.jp/geoapi/V1/reverseGeoCoder?output=xml&lat={0}&lon={1}&appid={2}")
        };

        private GeolocationProviderManager(string providerName, string apiKeyProviderName, string reverseUrlPattern)
        {
            this.ProviderName = providerName;
            this.ApiKeyProviderName = apiKeyProviderName;
            this.ReverseUrlPattern = reverseUrlPattern;
            this.ReverseOptions = new List<string> { "house_number", "road", "suburb", "city", "county", "state", "postcode", "country", "country_code" };
            if (apiKeyProviderName != null)
            {
                ApiKeyManager.RegisterProvider(apiKeyProviderName, ApiKeyCapabilityTypeEnum.Geocoding, ApiKeyCapabilityTypeEnum.ReverseGeocoding);
            }
        }

        public static ReadOnlyCollection<GeolocationProviderManager> Providers
        {
            get { return providers.AsReadOnly(); }
        }

        public string ProviderName { get; private set; }

        public string ApiKeyProviderName { get; private set; }

        public string ReverseUrlPattern { get; private set; }

        /// <summary>The address types the provider can give back.</summary>
        public List<string> ReverseOptions { get; private set; }

        public override string ToString()
        {
            return this.ProviderName;
        }

        /// <summary>
        /// Asks the service for the address at a point (WGS84). Returns the address values by type,
        /// only those of the given types (all when types is null or empty).
        /// </summary>
        public Dictionary<string, string> ReverseGeocode(double latitude, double longitude, IList<string> types)
        {
            string key = this.ApiKeyProviderName == null ? string.Empty : ApiKeyManager.GetProviderApiKey(this.ApiKeyProviderName) ?? string.Empty;
            string url = string.Format(CultureInfo.InvariantCulture, this.ReverseUrlPattern, latitude, longitude, Uri.EscapeDataString(key));
            XmlDocument document = new XmlDocument();
            document.LoadXml(Zalnonor.Common.WebRequestProxy.DownloadString(new Uri(url)));
            Dictionary<string, string> result = new Dictionary<string, string>();
            XmlNodeList parts = document.GetElementsByTagName("addressparts");
            if (parts.Count > 0)
            {
                foreach (XmlNode node in parts[0].ChildNodes)
                {
                    if (node.NodeType == XmlNodeType.Element && (types == null || types.Count == 0 || types.Contains(node.Name)))
                    {
                        result[node.Name] = node.InnerText;
                    }
                }
            }
            return result;
        }
    }
}

namespace Zalnonor.DotNetMap.Properties
{
    /// <summary>Names of the geolocation providers.</summary>
    public static class GeocodingProviders
    {
        public const string strOpenStreetMap = "OpenStreetMap";

        public const string strYahooJapan = "YahooJapan";
    }

    public static class Resources
    {
        /// <summary>The member a provider list shows.</summary>
        public const string strName = "ProviderName";
    }
}
