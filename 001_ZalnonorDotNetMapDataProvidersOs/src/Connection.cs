/*
 * Describes a fixed set of web tile services as feature schemas for the mapping framework. Twelve
 * schema names key parallel dictionaries that give each schema its credit name, text color, tile
 * size, URI pattern, host prefixes and cache-selector prefix. GetSchemas lists the names.
 * GetFeatureClasses turns one schema into eighteen zoom-level imagery classes that share one
 * credit table. GetFeatureClassFields rebuilds a level's tile fields from the class name, and
 * SetQuadValues fills the level and tile coordinates of a feature. Lookups index the dictionaries
 * directly by schema name, so a name missing from a dictionary throws KeyNotFoundException.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using Zalnonor.DotNetMap.CS;
using Zalnonor.DotNetMap.CS.CoordinateOperations;
using Zalnonor.DotNetMap.Data.Features;
using Zalnonor.DotNetMap.Data.Providers.Utils;
using Zalnonor.DotNetMap.Geometries;

namespace Zalnonor.DotNetMap.Data.Providers.OsmTiles
{
  /// <summary>
  /// Represents a connection to the OSM Tile Service
  /// </summary>
  public class Connection : TilesConnection
  {
    
    /// <summary>
    /// Each constant is both a schema name returned by GetSchemas and the key into every per-schema
    /// dictionary below, so renaming one changes both at once.
    /// </summary>
    public const string MapQuestSchemaName = "Map Quest";
    public const string MapQuestAerialSchemaName = "Map Quest Aerial";
    public const string OpenCycleMapSchemaName = "OpenCycleMap";
    public const string TransportSchemaName = "Transport";
    public const string LandScapeSchemaName = "Landscape";
    public const string OutdoorsSchemaName = "Outdoors";
    public const string TonerSchemaName = "Toner";
    public const string TonerLiteSchemaName = "Toner-lite";
    public const string TonerBackgroundSchemaName = "Toner-background";
    public const string TerrainSchemaName = "Terrain";
    public const string TerrainBackgroundSchemaName = "Terrain-background";
    public const string WatercolorSchemaName = "Watercolor";
    
    /// <summary>
    /// Maps a schema to the collection name written into its credit row, and several schemas share
    /// one: Transport, Landscape and Outdoors all give "OpenCycleMap", while Toner-lite and
    /// Toner-background give "Toner" and Watercolor gives "Terrain".
    /// </summary>
    Dictionary<string, string> collectionNames = new Dictionary<string, string>()
                                            {
                                                {MapQuestSchemaName,MapQuestCollectionName},
                                                {MapQuestAerialSchemaName,MapQuestAerialCollectionName},
                                                {OpenCycleMapSchemaName,OpenCycleMapCollectionName},
                                                {TransportSchemaName,OpenCycleMapCollectionName},
                                                {LandScapeSchemaName,OpenCycleMapCollectionName},
                                                {OutdoorsSchemaName,OpenCycleMapCollectionName},
                                                {TonerSchemaName,TonerCollectionName},
                                                {TonerLiteSchemaName,TonerCollectionName},
                                                {TonerBackgroundSchemaName,TonerCollectionName},
                                                {TerrainSchemaName,TerrainCollectionName},
                                                {TerrainBackgroundSchemaName,TerrainCollectionName},
                                                {WatercolorSchemaName,TerrainCollectionName},
                                            };

    /// <summary>
    /// These static fields are initialized when the type is initialized, before any instance field
    /// initializer runs, so the dictionary above sees their values even though they are declared
    /// after it.
    /// </summary>
    private static string MapQuestCollectionName = "Map Quest";
    private static string MapQuestAerialCollectionName = "Map Quest Aerial";
    private static string OpenCycleMapCollectionName = "OpenCycleMap";
    
    /// <summary>
    /// Supplies the Color value of the credit row. MapQuestAerial is the only schema given
    /// SpecialTextColorName, the three Toner schemas get TonerTextColorName, and all others get
    /// NormalTextColorName.
    /// </summary>
    Dictionary<string, string> defaultTextColor  = new Dictionary<string, string>()
                                                  {
                                                {MapQuestSchemaName, NormalTextColorName},
                                                {MapQuestAerialSchemaName, SpecialTextColorName},
                                                {OpenCycleMapSchemaName, NormalTextColorName},
                                                {TransportSchemaName, NormalTextColorName},
                                                {LandScapeSchemaName,NormalTextColorName},
                                                      {OutdoorsSchemaName,NormalTextColorName},
                                                {TonerSchemaName,TonerTextColorName},
                                                {TonerLiteSchemaName,TonerTextColorName},
                                                {TonerBackgroundSchemaName,TonerTextColorName},
                                                {TerrainSchemaName,NormalTextColorName},
                                                {TerrainBackgroundSchemaName,NormalTextColorName},
                                                {WatercolorSchemaName,NormalTextColorName},
                                            };
    
    private const string NormalTextColorName = "#000000";
    private const string SpecialTextColorName = "#AAAACC";
    private const string TonerTextColorName = "<toner-text-color>";
    
    /// <summary>
    /// Tile pixel height per schema, 256 for every entry; imageWidths below holds the same values.
    /// </summary>
    private Dictionary<string, int> imageHeights     = new Dictionary<string, int>()
                                      {
                                         {MapQuestSchemaName, 256},
                                         {MapQuestAerialSchemaName, 256},
                                         {OpenCycleMapSchemaName, 256},
                                         {TransportSchemaName, 256},
                                         {LandScapeSchemaName,256},
                                               {OutdoorsSchemaName,256},
                                         {TonerSchemaName,256},
                                         {TonerLiteSchemaName,256},
                                         {TonerBackgroundSchemaName,256},
                                         {TerrainSchemaName,256},
                                         {TerrainBackgroundSchemaName,256},
                                         {WatercolorSchemaName,256},
                                       };
    
    private Dictionary<string, int> imageWidths     = new Dictionary<string, int>()
                                      {
                                         {MapQuestSchemaName, 256},
                                         {MapQuestAerialSchemaName, 256},
                                         {OpenCycleMapSchemaName, 256},
                                         {TransportSchemaName, 256},
                                         {LandScapeSchemaName,256},
                                               {OutdoorsSchemaName,256},
                                         {TonerSchemaName,256},
                                         {TonerLiteSchemaName,256},
                                         {TonerBackgroundSchemaName,256},
                                         {TerrainSchemaName,256},
                                         {TerrainBackgroundSchemaName,256},
                                         {WatercolorSchemaName,256},
                                       };
    /// <summary>
    /// In each pattern, {0} is the position for a host prefix, and the doubled braces are
    /// string.Format escapes, so formatting yields literal tokens such as {TileLevel} for the tile
    /// fields to fill.
    /// </summary>
    private const string MapQuestUrlFormat = "http://otile{0}.mqcdn.com/tiles/1.0.0/osm/{{CacheSelector}}/{{TileLevel}}/{{TileX}}/{{TileY}}.png";
    private const string MapQuestAerialUrlFormat = "http://otile{0}.mqcdn.com/tiles/1.0.0/sat/{{CacheSelector}}/{{TileLevel}}/{{TileX}}/{{TileY}}.png";
    private const string OpenCycleMapUrlFormat = "http://{0}.tile.opencyclemap.org/cycle/{{CacheSelector}}/{{TileLevel}}/{{TileX}}/{{TileY}}.png";
    private const string TransportUrlFormat = "http://{0}.tile2.opencyclemap.org/transport/{{CacheSelector}}/{{TileLevel}}/{{TileX}}/{{TileY}}.png";
    private const string LandScapeUrlFormat = "http://{0}.tile3.opencyclemap.org/landscape/{{CacheSelector}}/{{TileLevel}}/{{TileX}}/{{TileY}}.png";
    
    /// <summary>
    /// Set during type initialization like the names above, so collectionNames can read them even
    /// though they are declared later.
    /// </summary>
    private static string TonerCollectionName = "Toner";
    private static string TerrainCollectionName = "Terrain";
    
    /// <summary>
    /// Holds the pattern that GetFeatureClasses assigns as ImageryUriPattern to every level of a
    /// schema; that lookup is the first one to fail for an unknown schema name.
    /// </summary>
    Dictionary<string, string> imageUrls   = new Dictionary<string, string>()
                                      {
                                         {MapQuestSchemaName, MapQuestUrlFormat},
                                         {MapQuestAerialSchemaName, MapQuestAerialUrlFormat},
                                         {OpenCycleMapSchemaName, OpenCycleMapUrlFormat},
                                         {TransportSchemaName, TransportUrlFormat},
                                         {LandScapeSchemaName,LandScapeUrlFormat},
                                               {OutdoorsSchemaName,OutdoorsUrlFormat},
                                         {TonerSchemaName,TonerUrlFormat},
                                         {TonerLiteSchemaName,TonerLiteUrlFormat},
                                         {TonerBackgroundSchemaName,TonerBackgroundUrlFormat},
                                         {TerrainSchemaName,TerrainUrlFormat},
                                         {TerrainBackgroundSchemaName,TerrainBackgroundUrlFormat},
                                         {WatercolorSchemaName,WatercolorUrlFormat},
                                       };
    
    private const string OutdoorsUrlFormat = "http://{0}.tile3.opencyclemap.org/outdoors/{{CacheSelector}}/{{TileLevel}}/{{TileX}}/{{TileY}}.png";
    /// <summary>
    /// Unlike the MapQuest and OpenCycleMap patterns, these tile.stamen.com patterns have no
    /// {CacheSelector} path segment, only level, x and y.
    /// </summary>
    private const string TonerUrlFormat = "http://{0}.tile.stamen.com/toner/{{TileLevel}}/{{TileX}}/{{TileY}}.png";
    private const string TonerLiteUrlFormat = "http://{0}.tile.stamen.com/toner-lite/{{TileLevel}}/{{TileX}}/{{TileY}}.png";
    private const string TonerBackgroundUrlFormat = "<toner-background-url-format>";
    private const string TerrainUrlFormat = "http://{0}.tile.stamen.com/terrain/{{TileLevel}}/{{TileX}}/{{TileY}}.png";
    private const string TerrainBackgroundUrlFormat = "http://{0}.tile.stamen.com/terrain-background/{{TileLevel}}/{{TileX}}/{{TileY}}.png";
    private const string WatercolorUrlFormat = "http://{0}.tile.stamen.com/watercolor/{{TileLevel}}/{{TileX}}/{{TileY}}.png";
    
    /// <summary>
    /// Host prefixes: the two MapQuest schemas use all four MapQuestSubDomains, and every other
    /// schema uses the three TileSubDomains.
    /// </summary>
    private static readonly string[] MapQuestSubDomains = new string[] { "<map-quest-subdomain-1>", "<map-quest-subdomain-2>", "<map-quest-subdomain-3>", "<map-quest-subdomain-4>" };
    private static readonly string[] TileSubDomains = new string[] { "<tile-subdomain-1>", "<tile-subdomain-2>", "<tile-subdomain-3>" };
    
    /// <summary>
    /// Each schema gets its own new List instance, so changing one schema's list leaves the others
    /// unchanged even where their contents match.
    /// </summary>
    private Dictionary<string, List<string>> subdomains    = new Dictionary<string, List<string>>()
                                            {
                                                 {MapQuestSchemaName, new List<string>(){MapQuestSubDomains[0],MapQuestSubDomains[1],MapQuestSubDomains[2],MapQuestSubDomains[3]}},
                                                 {MapQuestAerialSchemaName, new List<string>(){MapQuestSubDomains[0],MapQuestSubDomains[1],MapQuestSubDomains[2],MapQuestSubDomains[3]}},
                                                 {OpenCycleMapSchemaName, new List<string>(){TileSubDomains[0],TileSubDomains[1],TileSubDomains[2]}},
                                                 {TransportSchemaName, new List<string>(){TileSubDomains[0],TileSubDomains[1],TileSubDomains[2]}},
                                                 {LandScapeSchemaName,new List<string>(){TileSubDomains[0],TileSubDomains[1],TileSubDomains[2]}},
                                                 {OutdoorsSchemaName,new List<string>(){TileSubDomains[0],TileSubDomains[1],TileSubDomains[2]}},
                                                 {TonerSchemaName,new List<string>(){TileSubDomains[0],TileSubDomains[1],TileSubDomains[2]}},
                                                 {TonerLiteSchemaName,new List<string>(){TileSubDomains[0],TileSubDomains[1],TileSubDomains[2]}},
                                                 {TonerBackgroundSchemaName,new List<string>(){TileSubDomains[0],TileSubDomains[1],TileSubDomains[2]}},
                                                 {TerrainSchemaName,new List<string>(){TileSubDomains[0],TileSubDomains[1],TileSubDomains[2]}},
                                                 {TerrainBackgroundSchemaName,new List<string>(){TileSubDomains[0],TileSubDomains[1],TileSubDomains[2]}},
                                                 {WatercolorSchemaName,new List<string>(){TileSubDomains[0],TileSubDomains[1],TileSubDomains[2]}},
                                            };
    
    private const string MapQuestUrlVariants = "<map-quest-url-variant>";
    private const string MapQuestAerialUrlVariants = "<map-quest-aerial-url-variant>";
    private const string OpenCycleMapUrlVariants = "<open-cycle-map-url-variant>";
    private const string TransportUrlVariants = "<transport-url-variant>";
    private const string LandScapeUrlVariants = "<landscape-url-variant>";
    private const string OutdoorsUrlVariants = "<outdoors-url-variant>";
    private const string TonerUrlVariants = "<toner-url-variant>";
    private const string TonerLiteUrlVariants = "<toner-lite-url-variant>";
    private const string TonerBackgroundUrlVariants = "<toner-background-url-variant>";
    private const string TerrainUrlVariants = "<terrain-url-variant>";
    private const string TerrainBackgroundUrlVariants = "<terrain-background-url-variant>";
    private const string WatercolorUrlVariants = "<watercolor-url-variant>";
    
    /// <summary>
    /// Prefix that GetFeatureClasses joins with "TileCacheSelector" to name a class's
    /// cache-selector field; for example, the Terrain schema gives TerrainUrlVariants followed by
    /// "TileCacheSelector".
    /// </summary>
    Dictionary<string,string> urlVariants = new Dictionary<string, string>()
                                            {
                                                 {MapQuestSchemaName, MapQuestUrlVariants},
                                                 {MapQuestAerialSchemaName, MapQuestAerialUrlVariants},
                                                 {OpenCycleMapSchemaName, OpenCycleMapUrlVariants},
                                                 {TransportSchemaName, TransportUrlVariants},
                                                 {LandScapeSchemaName,LandScapeUrlVariants},
                                                {OutdoorsSchemaName,OutdoorsUrlVariants},
                                                 {TonerSchemaName,TonerUrlVariants},
                                                 {TonerLiteSchemaName,TonerLiteUrlVariants},
                                                 {TonerBackgroundSchemaName,TonerBackgroundUrlVariants},
                                                 {TerrainSchemaName,TerrainUrlVariants},
                                                 {TerrainBackgroundSchemaName,TerrainBackgroundUrlVariants},
                                                 {WatercolorSchemaName,WatercolorUrlVariants},
                                            };
 

    
    /// <summary>
    /// Internal, so connections are made through Provider.CreateConnection; each one gets a new
    /// Provider instance as its owning provider.
    /// </summary>
    internal Connection()
    {
      base.Provider = new Provider();
    }

    public override void Close()
    {
      // Only an open connection is passed to base.Close, so calling Close on a connection that is
      // not open does nothing.
      if (State == ConnectionState.Open)
      {
        base.Close();
      }
    }

    public override void Open()
    {
      base.Open();
    }

    /// <summary>
    /// Builds the imagery classes for one schema, reading its URI pattern, cache-selector prefix
    /// and credit table, and giving each class a display-scale band for its zoom level.
    /// </summary>
    public override ReadOnlyCollection<FeatureClass> GetFeatureClasses(string schemaName)
    {
      // When an entry for this schema is already present, it is returned as is and no new classes
      // or credit table are built.
      if (preloadedFeatureClasses.ContainsKey(schemaName))
      {
        return preloadedFeatureClasses[schemaName];
      } 
      
     
      System.Drawing.Image logo = null;
      // Together with the loop bound, these give zoom levels 1 to 18; raising maxTileLevel adds
      // classes at the detailed end.
      int minTileLevel = 1;
      int maxTileLevel = 19;
      

      List<FeatureClass> list = new List<FeatureClass>();

      string imageUrl = imageUrls[schemaName];
      // One credit table is built per call and shared by every class in the returned list.
      FeatureTable credit = this.GetCreditTable(schemaName);
      

      // Runs tileLevel from minTileLevel up to maxTileLevel - 1, i.e. 1 to 18, producing 18
      // classes.
      for (int tileLevel = minTileLevel; tileLevel < maxTileLevel; tileLevel++)
      {
        // Names are offset by one and padded to two digits. For example, tileLevel 5 gives
        // "Level06". GetFeatureClassFields parses this number back out of the name.
        ImageryFeatureClass featureClass = new ImageryFeatureClass("Level" + (tileLevel + 1).ToString().PadLeft(2, '0'), string.Empty);
        featureClass.ImageryUriPattern = imageUrl;
        featureClass.ImageryHeightField = "TileHeight";
        featureClass.ImageryWidthField = "TileHeight";
        featureClass.ImageryCacheSelectorField = urlVariants[schemaName] + "TileCacheSelector";
        featureClass.TermsLogo = logo;
        featureClass.TermsTable = credit;
        
        // The last class (tileLevel 18, named "Level19") gets a lower bound of 0, so it stays
        // visible however far the map zooms in.
        if (tileLevel == (maxTileLevel - 1))
        {
          featureClass.MinDisplayScale = 0.0;
        }
        else
        {
          // The lower bound is the scale of the next level, which is also the upper bound of the
          // next class, so adjacent bands meet without gaps; for example, tileLevel 5 ("Level06")
          // covers MapScale(0.0, 6, 96) up to MapScale(0.0, 5, 96).
          featureClass.MinDisplayScale = TileSystem.MapScale(0.0, tileLevel + 1, 96);
        }
        
        if (tileLevel == minTileLevel)
        {
          // The first class (tileLevel 1, named "Level02") has no upper limit, so it is the one
          // drawn at every zoomed-out scale.
          featureClass.MaxDisplayScale = double.MaxValue;
        }
        else
        {
          featureClass.MaxDisplayScale = TileSystem.MapScale(0.0, tileLevel, 96);
        }
          
        list.Add(featureClass);
      }

      return list.AsReadOnly();
    }

    /// <summary>
    /// Creates the credit field list once and uses that same instance for both the feature and the
    /// table, so the Name and Color properties set in GetCredits match the table's fields.
    /// </summary>
    private FeatureTable GetCreditTable(string schemaName)
    {
      FieldList fields = GetCreditSchema();
      return new FeatureTable(GetCredits(schemaName, fields).AsReadOnly(), fields, FieldProccessingMode.Copy);
    }
    
    /// <summary>
    /// Returns exactly one credit row per schema; its name and color come from the lookup
    /// dictionaries, so an unknown schema throws KeyNotFoundException here.
    /// </summary>
    private List<Feature> GetCredits(string schemaName, FieldList fields)
    {
      List<Feature> list = new List<Feature>();
      Feature feature = new Feature(fields);
      feature.Properties["Name"].Value = collectionNames[schemaName];
      feature.Properties["Color"].Value = defaultTextColor[schemaName];
      // The row's geometry spans the whole web-mercator world (latitudes up to 85.0511 degrees, the
      // tiles' limit), so it covers any extent of the tiles.
      feature.Geometry = CreateGeometry(-180.0, -85.05112878, 180.0, 85.05112878);
      list.Add(feature);
      return list;
    }
    
    /// <summary>
    /// Takes corners in EPSG:4326 degrees, projects each one into EPSG:3857 through a single
    /// looked-up transformation, and builds a one-ring polygon from them.
    /// </summary>
    private Geometry CreateGeometry(double xmin, double ymin, double xmax, double ymax)
    {
      // Create Coordinate Transformation
      CoordinateReferenceSystem sourceCS = CoordinateReferenceSystemCollection.GetCrs(4326);
      CoordinateReferenceSystem targetCS = CoordinateReferenceSystemCollection.GetCrs(3857);
      CoordinateTransformation xform = CoordinateTransformationCollection.GetTransformation(sourceCS, targetCS);

      Point[] points = new Point[6];

      points[0] = xform.ApplyTransformationGeometry(new Point(xmin, ymin), sourceCS, targetCS) as Point;
      points[1] = xform.ApplyTransformationGeometry(new Point(xmin, ymin), sourceCS, targetCS) as Point;
      points[2] = xform.ApplyTransformationGeometry(new Point(xmax, ymin), sourceCS, targetCS) as Point;
      points[3] = xform.ApplyTransformationGeometry(new Point(xmax, ymax), sourceCS, targetCS) as Point;
      points[4] = xform.ApplyTransformationGeometry(new Point(xmin, ymax), sourceCS, targetCS) as Point;
      // The final point repeats the (xmin, ymin) start, which closes the linear ring.
      points[5] = xform.ApplyTransformationGeometry(new Point(xmin, ymin), sourceCS, targetCS) as Point;

      LinearRing extRing = new LinearRing(points);
      return new Polygon(extRing);
    }
    
    /// <summary>
    /// Builds a new list on each call, with four fields: Name, Latitude, Longitude and Color, where
    /// Color is given NormalTextColorName as its value argument.
    /// </summary>
    private FieldList GetCreditSchema()
    {
      FieldList fields = new FieldList();
      fields.Add(new Field("Name", DataType.String, 125, null, false, true));
      fields.Add(new Field("Latitude", DataType.Double, -1, double.MinValue, false, true));
      fields.Add(new Field("Longitude", DataType.Double, -1, double.MaxValue, false, true));
      fields.Add(new Field("Color", DataType.String, 25, NormalTextColorName, false, true));
      return fields;
    }
    
    public override ReadOnlyCollection<Field> GetFeatureClassFields(string schemaName, string featureClassName)
    {
      // Parses the zoom level back out of the class name, which must be "Level" followed by
      // digits: "Level06" becomes "06" and then 6. Any other remainder makes Convert.ToInt32 throw
      // FormatException, and a null name throws on Replace.
      double resolution = TileSystem.GroundResolution(0, Convert.ToInt32(featureClassName.Replace("Level", string.Empty)));

      List<Field> list = new List<Field>();
      // TileLevel, TileX and TileY are the three fields that SetQuadValues writes for each tile.
      list.Add(new Field("TileLevel", DataType.String, 25, null, true, true));
      list.Add(new Field("TileX", DataType.String, 25, null, true, true));
      list.Add(new Field("TileY", DataType.String, 25, null, true, true));
      // The value argument is the ground resolution for this level multiplied by 256 tile pixels,
      // so it is the ground length of one tile side, and it halves with each deeper level.
      list.Add(new Field("TileHeight", DataType.Double, -1, resolution * 256.0, false, false));
      list.Add(new Field("TileWidth", DataType.String, 15, "{uri}", false, false));
      list.Add(new Field("DefaultTextColor", DataType.String, 5, CultureInfo.CurrentUICulture.Name, true, true));

      return list.AsReadOnly();
    }

    /// <summary>
    /// Returns the twelve schema names in a fixed order, with the aerial MapQuest schema first;
    /// each name is a key in every per-schema dictionary, so any of them can be passed to
    /// GetFeatureClasses.
    /// </summary>
    public override ReadOnlyCollection<FeatureSchema> GetSchemas()
    {
      List<FeatureSchema> list = new List<FeatureSchema>();
      list.Add(new FeatureSchema(MapQuestAerialSchemaName));
      list.Add(new FeatureSchema(MapQuestSchemaName));
      list.Add(new FeatureSchema(OpenCycleMapSchemaName));
      list.Add(new FeatureSchema(TransportSchemaName));
      list.Add(new FeatureSchema(LandScapeSchemaName));
      list.Add(new FeatureSchema(OutdoorsSchemaName));
      list.Add(new FeatureSchema(TonerSchemaName));
      list.Add(new FeatureSchema(TonerLiteSchemaName));
      list.Add(new FeatureSchema(TonerBackgroundSchemaName));
      list.Add(new FeatureSchema(TerrainSchemaName));
      list.Add(new FeatureSchema(TerrainBackgroundSchemaName));
      list.Add(new FeatureSchema(WatercolorSchemaName));
      return list.AsReadOnly();
    }

    /// <summary>
    /// Writes a tile's zoom level and x, y indices into the feature's TileLevel, TileX and TileY
    /// properties; the feature must already have those properties.
    /// </summary>
    public override void SetQuadValues(Feature feature, int level, int x, int y)
    {
      feature.Properties["TileLevel"].Value = level;
      feature.Properties["TileX"].Value = x;
      feature.Properties["TileY"].Value = y;
    }
  }
}
