/*
 * Registers the OSM tile provider under a fixed key, name and GUID, and creates Connection
 * objects, which are read-only when a connection string is given.
 */
using System;
using Zalnonor.DotNetMap.Data.Providers;

namespace Zalnonor.DotNetMap.Data.Providers.OsmTiles
{
  /// <summary>
  /// http://wiki.openstreetmap.org/wiki/Main_Page
  /// </summary>
  public class Provider : TilesProvider
  {
    public static string ProviderId
    {
      get
      {
        return "8462A38A-F9C5-48d3-B2E4-B311960E2DE1";
      }
    }

    public Provider()
    {
      base.Key = "DOTNETMAPOSMTILES";
      base.Name = "OSM Tiles";
      base.Description = string.Empty;
      
      base.Id = new Guid(ProviderId);
    }

    public override Zalnonor.DotNetMap.Data.Providers.Connection CreateConnection()
    {
      return new Connection();
    }

    public override Zalnonor.DotNetMap.Data.Providers.Connection CreateConnection(string connectionString, ConnectionMode connectionMode)
    {
      // Any mode other than ReadOnly returns null, so callers must check the result.
      if (connectionMode == ConnectionMode.ReadOnly)
      {
        Connection connection = new Connection();
        connection.ConnectionString = connectionString;
        return connection;
      }
      return null;
    }
  }
}
