// Stand-in for the vendor's GIS library (Zalnonor.DotNetMap): reading the keys of a connection's information.
namespace Zalnonor.DotNetMap.Data
{
    /// <summary>The groups of the information keys.</summary>
    public static class PublicResources
    {
        public static string General => nameof(General);

        public static string ConnectionProperties => nameof(ConnectionProperties);
    }

    /// <summary>
    /// An information key is "group|name"; a key without a group belongs to the general group.
    /// </summary>
    public static class Utils
    {
        public static string GetPropertyGroup(string key)
        {
            int bar = key.IndexOf('|');
            return bar < 0 ? PublicResources.General : key.Substring(0, bar);
        }

        public static string GetPropertyName(string key)
        {
            return key.Substring(key.IndexOf('|') + 1);
        }
    }
}
