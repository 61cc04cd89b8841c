// Stand-in for the vendor's GIS library (Zalnonor.DotNetMap): providers and connections of map tiles.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Zalnonor.DotNetMap.Data.Features;

namespace Zalnonor.DotNetMap.Data.Providers
{
    /// <summary>A provider of map tiles; its connections are read only and need no parameters.</summary>
    public abstract class TilesProvider : Provider
    {
        protected TilesProvider()
        {
            this.Capabilites.SupportsSchemas = true;
            this.Capabilites.SupportsFeatureClasses = true;
        }
    }

    /// <summary>
    /// A connection of map tiles: each schema is a map, each feature class a tile level
    /// (an <see cref="ImageryFeatureClass"/>), and a tile is a feature whose fields fill the
    /// class's address pattern.
    /// </summary>
    public abstract class TilesConnection : Connection, IConnectionReadByView
    {
        /// <summary>Feature classes already built for a schema, returned instead of building them again.</summary>
        protected Dictionary<string, ReadOnlyCollection<FeatureClass>> preloadedFeatureClasses = new Dictionary<string, ReadOnlyCollection<FeatureClass>>();

        /// <summary>Writes the tile level and column/row of a tile into its feature.</summary>
        public abstract void SetQuadValues(Feature feature, int level, int x, int y);
    }
}
