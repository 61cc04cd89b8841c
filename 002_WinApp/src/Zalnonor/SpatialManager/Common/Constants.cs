/*
 * Gives the names of the program's configuration XML files and sample folders as constants, so
 * every user of them reads the same spelling.
 */
namespace Zalnonor.SpatialManager.Common
{
    /// <summary>
    /// File and folder names of the program's configuration.
    /// </summary>
    public static class Constants
    {
        public const string AppLayoutXmlFile = "AppLayout.xml";
        public const string ShortcutsXmlFile = "Shortcuts.xml";
        public const string TasksXmlFile = "Tasks.xml";
        public const string DataSourcesXmlFile = "DataSources.xml";
        public const string BackgroundMapsXmlFile = "BackgroundMaps.xml";
        /// <summary>
        /// These two are bare folder names with no path part.
        /// </summary>
        public const string DefaultSamplesDir = "Samples";
        public const string GeocodingSamplesDir = "Geocoding";
    }
}
