// Stand-in for the vendor's GIS library (Zalnonor.DotNetMap): API keys of the web service providers.
using System;
using System.Collections.Generic;

namespace Zalnonor.DotNetMap.Data.ApiKey
{
    public enum ApiKeyCapabilityTypeEnum
    {
        Geocoding,
        ReverseGeocoding,
        Tiles
    }

    /// <summary>A provider's key and the capabilities that need one.</summary>
    public sealed class ApiKeyProvider
    {
        internal ApiKeyProvider(string name, ApiKeyCapabilityTypeEnum[] keyedCapabilities)
        {
            this.Name = name;
            this.KeyedCapabilities = new List<ApiKeyCapabilityTypeEnum>(keyedCapabilities);
        }

        public string Name { get; private set; }

        public List<ApiKeyCapabilityTypeEnum> KeyedCapabilities { get; private set; }

        public string ApiKey { get; set; }
    }

    public static class ApiKeyManager
    {
        private static readonly Dictionary<string, ApiKeyProvider> providers = new Dictionary<string, ApiKeyProvider>(StringComparer.OrdinalIgnoreCase);

        /// <summary>The registered providers, the library's keyed web services (geolocation) among them from the start.</summary>
        public static IEnumerable<ApiKeyProvider> Providers
        {
            get
            {
                System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Geolocation.GeolocationProviderManager).TypeHandle);
                return providers.Values;
            }
        }

        /// <summary>Registers a provider; the capabilities given are usable only once it has a key.</summary>
        public static ApiKeyProvider RegisterProvider(string name, params ApiKeyCapabilityTypeEnum[] keyedCapabilities)
        {
            ApiKeyProvider provider;
            if (!providers.TryGetValue(name, out provider))
            {
                provider = new ApiKeyProvider(name, keyedCapabilities);
                providers.Add(name, provider);
            }
            return provider;
        }

        public static void SetProviderApiKey(string providerName, string apiKey)
        {
            RegisterProvider(providerName).ApiKey = apiKey;
        }

        public static string GetProviderApiKey(string providerName)
        {
            ApiKeyProvider provider;
            return providers.TryGetValue(providerName, out provider) ? provider.ApiKey : null;
        }

        public static bool IsProviderCapabilityEnabled(string providerName, ApiKeyCapabilityTypeEnum capability)
        {
            ApiKeyProvider provider;
            if (string.IsNullOrEmpty(providerName) || !providers.TryGetValue(providerName, out provider))
            {
                return true;
            }
            return !provider.KeyedCapabilities.Contains(capability) || !string.IsNullOrEmpty(provider.ApiKey);
        }
    }

    /// <summary>A provider's key as kept in the user settings.</summary>
    [Serializable]
    public class ApiKeyProviderSerializable
    {
        public string Name { get; set; }

        public string UserApiKey { get; set; }

        [System.Xml.Serialization.XmlIgnore]
        public string CleanUserApiKey
        {
            get { return this.UserApiKey == null ? string.Empty : this.UserApiKey.Trim(); }
        }
    }
}
