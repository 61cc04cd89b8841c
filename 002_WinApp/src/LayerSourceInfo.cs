using System;
using System.IO;
using System.Collections.Generic;
using System.Globalization;
using Zalnonor.Common;
using Zalnonor.Common.UI;
using Zalnonor.Common.Objects;
using Zalnonor.SpatialManager.Common;
using Zalnonor.SpatialManager.WinApp.Base;
using Zalnonor.SpatialManager.WinApp.Properties;

using Zalnonor.DotNetMap.Geometries;
using Zalnonor.DotNetMap.UI;
using Zalnonor.DotNetMap.UI.DataSources;
using Zalnonor.SpatialManager.DataSources;
using Zalnonor.DotNetMap.Data;
using Zalnonor.DotNetMap.Data.Providers;
using ConnectionMode = Zalnonor.SpatialManager.Common.ConnectionMode;

/// <summary>
/// Describes where the data of a layer is stored.
/// </summary>
internal sealed class LayerSourceInfo : ICloneable
{
	#region Private Fields

	/// <summary>The AppControl.</summary>
	private AppControl appControl = null;
	/// <summary>The name of the layer.</summary>
	private string name = null;
	/// <summary>Connection to the DataSource.</summary>
	private Connection dsConnection = null;
	/// <summary>The string used to connect to a DataSource.</summary>
	private string dsConnectionString = null;
	/// <summary>SchemaName in the Connection to the DataSource.</summary>
	private string schemaName = null;
	/// <summary>Feature class name in the Connection to the DataSource.</summary>
	private string dsTableName = null;
	/// <summary>Key for the Provider used by the DataSource.</summary>
	private string providerKey = null;
	/// <summary>The path to the directory of the file.</summary>
	private string path = null;
	/// <summary>The data file's name.</summary>
	private string datafile = null;
	/// <summary>The connection reference type.</summary>
	private ConnectionReferenceTypes connectionReferenceType = ConnectionReferenceTypes.None;
	/// <summary>Name of the Shortcut Element in the AppControl.</summary>
	private string shortCutName = null;
	/// <summary>Id of the Shortcut Element in the AppControl.</summary>
	private Guid shortCutId;
	/// <summary>Name of the UserDataSource in the AppControl.</summary>
	private string dsUserName = null;
	/// <summary>Id of the UserDataSource in the AppControl.</summary>
	private Guid dsUserId;
	/// <summary>The text of the Connection's parameters.</summary>
	private string parametersText = null;
	/// <summary>Invoked when the connection could not be found.</summary>
	private EventHandler<ProgressEventArgs> connectionValidating;
	/// <summary>Invoked when a new location for the data has to be selected.</summary>
	private EventHandler<ItemEventArgs2> connectionEstablishing;
	/// <summary>Invoked after the connection has been initialized.</summary>
	private EventHandler connectionEstablished;
	/// <summary>Invoked when the DataSource is being validated.</summary>
	private EventHandler<DataSourceValidatingEventArgs> dataSourceValidating;
	#endregion Private Fields

	/// <summary>
	/// Initializes a new instance of the LayerSourceInfo class. Neither the Shortcut nor the UserDataSource
	/// in the AppControl is known at this point.
	/// </summary>
	internal LayerSourceInfo()
	{
	}

	/// <summary>
	/// Initializes a new instance of the LayerSourceInfo class, with the UserDataSource or the Shortcut
	/// in the AppControl known.
	/// </summary>
	/// <param name="AppControl">AppControl.</param>
	/// <param name="ConnectionReferenceType">The DataSource's connection's reference type.</param>
	/// <param name="UserDataSourceId">The UserDataSource's or the Shortcut's Id.</param>
	/// <param name="SchemaName">The schema's name.</param>
	/// <param name="FeatureClassName">The feature class's name.</param>
	internal LayerSourceInfo(AppControl AppControl, ConnectionReferenceTypes ConnectionReferenceType, Guid UserDataSourceId, string SchemaName, string FeatureClassName)
		: this()
	{
		// The license is checked before any field is set.
		if (!LicenseGuard.IsLicensed())
			throw LicenseGuard.CreateLicenseException();

		appControl = AppControl;
		connectionReferenceType = ConnectionReferenceType;
		// The id must name an existing entry in AppControl, since the looked-up item's Name is
		// read directly. Only the id field of the matching type is set; the other keeps its
		// default.
		if (connectionReferenceType == ConnectionReferenceTypes.UserDataSource)
		{
			// Assigned before the lookup because GetDataSourceId reads this field.
			dsUserId = UserDataSourceId;
			dsUserName = AppControl.DataSources[GetDataSourceId()].Name;
		}
		else if (connectionReferenceType == ConnectionReferenceTypes.Shortcut)
		{
			// Assigned before the lookups because GetShortcutId reads this field. The directory
			// path comes from the shortcut, but the file name is left unset.
			shortCutId = UserDataSourceId;
			shortCutName = AppControl.ShortCuts[GetShortcutId()].Name;
			path = AppControl.ShortCuts[GetShortcutId()].Path;
		}

		schemaName = SchemaName;
		dsTableName = FeatureClassName;
	}

	/// <summary>
	/// Gets the AppControl.
	/// </summary>
	/// <returns>The AppControl.</returns>
	internal AppControl GetAppControl()
	{
		return appControl;
	}

	/// <summary>
	/// Sets the AppControl.
	/// </summary>
	/// <param name="value">The AppControl.</param>
	internal void SetAppControl(AppControl value)
	{
		appControl = value;
	}

	/// <summary>
	/// Gets the layer's name.
	/// </summary>
	/// <returns>The layer's name.</returns>
	internal string GetLayerName()
	{
		return name;
	}

	/// <summary>
	/// Sets the layer's name.
	/// </summary>
	/// <param name="value">The layer's name.</param>
	internal void SetLayerName(string value)
	{
		name = value;
	}

	/// <summary>
	/// Gets the text of the Connection's parameters.
	/// </summary>
	/// <returns>The parameters' text.</returns>
	internal string GetParametersText()
	{
		return parametersText;
	}

	/// <summary>
	/// Sets the text of the Connection's parameters.
	/// </summary>
	/// <param name="value">The parameters' text.</param>
	internal void SetParametersText(string value)
	{
		parametersText = value;
	}

	/// <summary>
	/// Gets the DataSource's Connection.
	/// </summary>
	/// <returns>The Connection.</returns>
	internal Connection GetConnection()
	{
		return dsConnection;
	}

	/// <summary>
	/// Sets the DataSource's Connection.
	/// </summary>
	/// <param name="value">The Connection.</param>
	internal void SetConnection(Connection value)
	{
		dsConnection = value;

		if (dsConnection != null)
		{
			// The connection's provider key is stored for every reference type.
			providerKey = GetConnection().Provider.Key;

			// The reference type must be set before the connection for these fields to be filled.
			// For example, a file connection to C:\maps\roads.shp gives datafile "roads.shp" and
			// path "C:\maps".
			switch (GetReferenceType())
			{
				case ConnectionReferenceTypes.FilePath:
					FileConnection fileConnection = dsConnection as FileConnection;
					if (fileConnection != null)
					{
						datafile = Path.GetFileName(((FileSystemConnection)fileConnection).ConnectionFileName);
						path = Path.GetDirectoryName(((FileSystemConnection)fileConnection).ConnectionFileName);
					}

					break;

				case ConnectionReferenceTypes.Shortcut:
					if (appControl != null)
					{
						// For a shortcut the file name is stored relative to the shortcut, and
						// GetConfigFile joins it with the shortcut's current path.
						Shortcut shortcut = FindShortcut();
						if (shortcut != null)
							datafile = shortcut.GetRelativePath(dsConnection);
					}

					break;

				case ConnectionReferenceTypes.UserDataSource:
					dsConnectionString = dsConnection.ConnectionString;

					break;
			}

			// A null connection leaves every derived field, including provider key and this text,
			// unchanged.
			parametersText = dsConnection.Parameters.ToString();
		}
	}

	/// <summary>
	/// Gets the DataSource's Connection String.
	/// </summary>
	/// <returns>The DataSource's Connection String.</returns>
	internal string GetConnectionString()
	{
		return dsConnectionString;
	}

	/// <summary>
	/// Sets the DataSource's Connection String.
	/// </summary>
	/// <param name="value">The DataSource's Connection String.</param>
	internal void SetConnectionString(string value)
	{
		dsConnectionString = value;
	}

	/// <summary>
	/// Gets the connection source.
	/// </summary>
	/// <returns>FileInfo.</returns>
	internal FileInfo GetConfigFile()
	{
		if (GetReferenceType() == ConnectionReferenceTypes.Shortcut)
		{
			Shortcut shortcut = FindShortcut();
			// A found shortcut's current path wins over the stored directory path. For example,
			// shortcut path D:\data and file roads.shp give D:\data\roads.shp.
			if (shortcut != null)
			    return new FileInfo(shortcut.Path + Path.DirectorySeparatorChar + GetFileName());
		}

		// Used for file paths and whenever the shortcut cannot be found.
		return new FileInfo(path + Path.DirectorySeparatorChar + GetFileName());
	}

	/// <summary>
	/// Describes the source of the data.
	/// </summary>
	/// <returns>System.String.</returns>
	internal string DescribeSource()
	{
		string description;

		switch (GetReferenceType())
		{
			// appControl must be set. Schema and table lines are added only when the provider
			// supports them, and an unknown provider key leaves just the name line.
			case ConnectionReferenceTypes.UserDataSource:
				description = Resources.strUserDataSource+ ": " + GetDataSourceName();
				Provider provider = appControl.CnnManager.Providers[GetProviderKey()];
				if (provider != null)
				{
					if (provider.Capabilites.SupportsSchemas)
						description = description + Environment.NewLine + "Schema: " + schemaName;

					if (provider.Capabilites.SupportsFeatureClasses)
						description = description + Environment.NewLine + "Table: " + dsTableName;
				}

				break;

			case ConnectionReferenceTypes.Shortcut:
				// Uses the shortcut's name, not its path. For example, "Data" and "roads.shp" give
				// the shortcut label followed by Data\roads.shp.
				description = Resources.strShorcut+ ": " + GetShortcutName() + Path.DirectorySeparatorChar + GetFileName();
				break;

			default:
				// FilePath and None both describe the full file path.
				description = GetConfigFile().ToString();
				break;
		}

		return description;
	}

	/// <summary>
	/// Gets the feature class's name.
	/// </summary>
	/// <returns>The feature class's name.</returns>
	internal string GetFeatureClassName()
	{
		return dsTableName;
	}

	/// <summary>
	/// Sets the feature class's name.
	/// </summary>
	/// <param name="value">The feature class's name.</param>
	internal void SetFeatureClassName(string value)
	{
		dsTableName = value;
	}

	/// <summary>
	/// Gets the directory path.
	/// </summary>
	/// <returns>The directory path.</returns>
	internal string GetDirectoryPath()
	{
		// Filled from the shortcut only while empty. Once set, later changes to the shortcut's
		// path are not picked up here.
		if (string.IsNullOrEmpty(path) && GetReferenceType() == ConnectionReferenceTypes.Shortcut)
		{
			Shortcut shortcut = FindShortcut();
			if (shortcut != null)
				path = shortcut.Path;
		}

		return path;
	}

	/// <summary>
	/// Sets the directory path.
	/// </summary>
	/// <param name="value">The directory path.</param>
	internal void SetDirectoryPath(string value)
	{
		path = value;
	}

	/// <summary>
	/// Gets the providerKey.
	/// </summary>
	/// <returns>The ProviderKey.</returns>
	internal string GetProviderKey()
	{
		return providerKey;
	}

	/// <summary>
	/// Sets the providerKey.
	/// </summary>
	/// <param name="value">The ProviderKey.</param>
	internal void SetProviderKey(string value)
	{
		providerKey = value;
	}

	/// <summary>
	/// Gets the connectionReferenceType.
	/// </summary>
	/// <returns>The ConnectionReferenceType.</returns>
	internal ConnectionReferenceTypes GetReferenceType()
	{
		return connectionReferenceType;
	}

	/// <summary>
	/// Sets the connectionReferenceType.
	/// </summary>
	/// <param name="value">The ConnectionReferenceType.</param>
	internal void SetReferenceType(ConnectionReferenceTypes value)
	{
		connectionReferenceType = value;
		if (value == ConnectionReferenceTypes.None)
		{
			// SetConnection(null) clears only the connection itself. Provider key, parameter text,
			// path and file name stay.
			SetConnection(null);
			SetConnectionString(string.Empty);
		}
	}

	/// <summary>
	/// Gets the name of the DataSource's Data File.
	/// </summary>
	/// <returns>The DataSource's Data File.</returns>
	internal string GetFileName()
	{
		return datafile;
	}

	/// <summary>
	/// Sets the name of the DataSource's Data File.
	/// </summary>
	/// <param name="value">The DataSource's Data File.</param>
	internal void SetFileName(string value)
	{
		datafile = value;
	}

	/// <summary>
	/// Gets the schema's name.
	/// </summary>
	/// <returns>The schema's name.</returns>
	internal string GetSchemaName()
	{
		return schemaName;
	}

	/// <summary>
	/// Sets the schema's name.
	/// </summary>
	/// <param name="value">The schema's name.</param>
	internal void SetSchemaName(string value)
	{
		schemaName = value;
	}

	/// <summary>
	/// Gets the Id of the Shortcut.
	/// </summary>
	/// <returns>The id of the Shortcut.</returns>
	internal Guid GetShortcutId()
	{
		return shortCutId;
	}

	/// <summary>
	/// Sets the Id of the Shortcut.
	/// </summary>
	/// <param name="value">The id of the Shortcut.</param>
	internal void SetShortcutId(Guid value)
	{
		shortCutId = new Guid(value.ToString());
	}

	/// <summary>
	/// Gets the Name of the Shortcut.
	/// </summary>
	/// <returns>The name of the Shortcut.</returns>
	internal string GetShortcutName()
	{
		return shortCutName;
	}

	/// <summary>
	/// Sets the Name of the Shortcut.
	/// </summary>
	/// <param name="value">The name of the Shortcut.</param>
	internal void SetShortcutName(string value)
	{
		shortCutName = value;
	}

	/// <summary>
	/// Gets the ID of the UserDataSource.
	/// </summary>
	/// <returns>The Id of the UserDataSource.</returns>
	internal Guid GetDataSourceId()
	{
		return dsUserId;
	}

	/// <summary>
	/// Sets the ID of the UserDataSource.
	/// </summary>
	/// <param name="value">The Id of the UserDataSource.</param>
	internal void SetDataSourceId(Guid value)
	{
		dsUserId = new Guid(value.ToString());
	}

	/// <summary>
	/// Gets the Name of the UserDataSource.
	/// </summary>
	/// <returns>The name of the UserDataSource.</returns>
	internal string GetDataSourceName()
	{
		return dsUserName;
	}

	/// <summary>
	/// Sets the Name of the UserDataSource.
	/// </summary>
	/// <param name="value">The name of the UserDataSource.</param>
	internal void SetDataSourceName(string value)
	{
		dsUserName = value;
	}

	/// <summary>
	/// Gets the shortcut provided by the application for getting absolute path for the connection reference.
	/// </summary>
	/// <returns>Zalnonor.SpatialManager.DataSources.Shortcut.</returns>
	internal Shortcut FindShortcut()
	{
		// Looks up by id first, then by name; a match by name stores its id so later lookups go by
		// id. Returns null when neither matches. appControl must be set.
		Shortcut shortcut = appControl.ShortCuts[shortCutId];
		if (shortcut == null)
		{
			shortcut = appControl.ShortCuts[shortCutName];
			if (shortcut != null)
				shortCutId = shortcut.Id;
		}

		return shortcut;
	}

	/// <summary>
	/// Gets the provided user data source.
	/// </summary>
	/// <returns>Zalnonor.SpatialManager.DataSources.UserDataSource.</returns>
	internal UserDataSource FindDataSource()
	{
		// Same id-then-name lookup as FindShortcut, updating dsUserId on a match by name.
		UserDataSource userDataSource = GetAppControl().DataSources[dsUserId];
		if (userDataSource == null)
		{
			userDataSource = GetAppControl().DataSources[dsUserName];
			if (userDataSource != null)
				dsUserId = userDataSource.Id;
		}

		return userDataSource;
	}

	/// <summary>
	/// Sets the DataSource based on its Id.
	/// </summary>
	/// <param name="id">The DataSource's Id.</param>
	internal void LoadDataSource(Guid id)
	{
		// An unknown id leaves every field unchanged. The reference type is never touched here.
		UserDataSource dataSource = appControl.DataSources[id];
		if (dataSource != null)
		{
			dsUserId = id;
			dsUserName = dataSource.Name;
			providerKey = dataSource.Connection.Provider.Key;
		}
	}

	/// <summary>
	/// Initializes the parameters.
	/// </summary>
	/// <param name="userParameters">The user parameters.</param>
	/// <returns>True if successful; otherwise False</returns>
	internal bool ApplyParameters(string userParameters)
	{
		// Expects key=value pairs separated by ';'. For example, "Host=a;Port=5;" sets two
		// parameters, and the empty piece after the trailing ';' is skipped. A connection must be
		// set.
		string[] pairs = userParameters.Split(';');
		foreach (string pair in pairs)
		{
			if (string.IsNullOrEmpty(pair))
				continue;

			string[] parts = pair.Split('=');
			// A piece with no '=' is no parameter.
			if (parts.Length < 2)
				return false;
			string key = parts[0];
			// Only the text between the first and second '=' becomes the value, so "K=a=b" gives
			// "a".
			string value = parts[1];

			// The first unknown key returns false at once, and the pairs before it stay applied.
			if (dsConnection.Parameters.ContainsKey(key))
				GetConnection().Parameters[key].Value = value;
			else
				return false;
		}

		return true;
	}

	/// <summary>
	/// Determines if the layer's connection is valid.
	/// </summary>
	/// <param name="connect">If set to <c>true</c> look for a new location of the data.</param>
	/// <returns>The settings of the connection.</returns>
	internal ConnectionSettings PrepareLayerSource(bool connect)
	{
		RaiseDataSourceValidating(string.Format(CultureInfo.CurrentCulture, Resources.strCheckingLayerDataSource, name));

		ConnectionSettings results = InitializeConnection();
		RaiseConnectionEstablished();
		// ConnectionEstablished fires before the result is examined, so it also runs when the
		// check failed. Valid options are set only when InitializeConnection did not report
		// Invalid.
		if (results.GetMode() == ConnectionMode.Invalid)
		{
			results = FindConnection(connect);
		}
		else
		{
			results.SetOptions(ParameterSet.Valid);
		}

		// Every result carries the layer name as its description, replacing any description the
		// handlers set.
		results.SetDescription(name);
		return results;
	}

	/// <summary>
	/// Determines if the specified layer exists within the specified connection.
	/// </summary>
	/// <returns>True if the layer exists; otherwise False.</returns>
	private bool LayerExists()
	{
		Connection connection = null;
		UserDataSource userDataSource;
		bool returnValue = false;

		try
		{
			// Shortcut and FilePath layers pass the file path as the connection string. Every
			// connection here is opened read-only.
			switch (GetReferenceType())
			{
				case ConnectionReferenceTypes.UserDataSource:

					userDataSource = FindDataSource();
					// A registered data source's connection is preferred, and its connection
					// string is stored back. Otherwise the stored string is used.
					if (userDataSource != null && userDataSource.Connection != null)
					{
						connection = userDataSource.Connection;
						dsConnectionString = connection.ConnectionString;
					}
					else
					{
						connection = appControl.CnnManager.CreateConnection(GetConnectionString(), Zalnonor.DotNetMap.Data.Providers.ConnectionMode.ReadOnly);
					}

					break;

				case ConnectionReferenceTypes.None:
					connection = appControl.CnnManager.CreateConnection(GetConnectionString(), Zalnonor.DotNetMap.Data.Providers.ConnectionMode.ReadOnly);
					break;

				default:
					connection = appControl.CnnManager.CreateConnection(GetConfigFile().ToString(), Zalnonor.DotNetMap.Data.Providers.ConnectionMode.ReadOnly);
					break;
			}

			connection.Open();
			// Both the schema and the feature class inside that schema must exist.
			if (connection.Schemas.SchemaExists(schemaName) && connection.Schemas[schemaName].FeatureClasses.FeatureClassExists(dsTableName))
				returnValue = true;
		}
		catch
		{
			returnValue = false;
		}
		finally
		{
			if (connection != null)
				connection.Close();
		}

		return returnValue;
	}

	/// <summary>
	/// Finds the connection.
	/// </summary>
	/// <param name="connect">if set to <c>true</c> [connect].</param>
	/// <returns>ConnectionSettings.</returns>
	private ConnectionSettings FindConnection(bool connect)
	{
		ConnectionSettings results = new ConnectionSettings();
		// Without connect, no prompt is built and no event is raised; the result is simply
		// Invalid.
		if (!connect)
		{
			results.SetMode(ConnectionMode.Invalid);
			return results;
		}

		string locationPrompt = string.Empty;
		string selectPrompt = string.Empty;

		// For ConnectionReferenceTypes.None both prompts stay empty, and the events are still
		// raised.
		switch (GetReferenceType())
		{
			case ConnectionReferenceTypes.Shortcut:
				locationPrompt = string.Format(CultureInfo.CurrentCulture, Resources.strCannotAccessFileUsingShortcut, GetDirectoryPath(), GetFileName(), GetShortcutName());
				selectPrompt = string.Format(CultureInfo.CurrentCulture, Resources.strSelectNewLocationOfFileReferencedByShortCut, GetDirectoryPath(), GetFileName(), GetShortcutName());
				break;

			case ConnectionReferenceTypes.FilePath:
				locationPrompt = string.Format(CultureInfo.CurrentCulture, Resources.strCannotAcessToTheFile, GetConfigFile().ToString());
				selectPrompt = string.Format(CultureInfo.CurrentCulture, Resources.strSelectNewLocationOfFile, GetConfigFile().ToString());
				break;

			case ConnectionReferenceTypes.UserDataSource:
				// The provider must be registered under the stored key, because its capabilities
				// and name are read without a null check.
				Provider provider = appControl.CnnManager.Providers[GetProviderKey()];
				locationPrompt = string.Format(CultureInfo.CurrentCulture, Resources.strCannotAccessUserDataSource, GetDataSourceName());
				selectPrompt = string.Format(CultureInfo.CurrentCulture, Resources.strSelectNewLocationForDataInDataSource, GetDataSourceName());
				if (provider.Capabilites.SupportsSchemas)
				{
					locationPrompt += string.Format(CultureInfo.CurrentCulture, Resources.strSelectNewLocationForDataInDataSourceSchema, GetSchemaName());
					selectPrompt += string.Format(CultureInfo.CurrentCulture, Resources.strSelectNewLocationForDataInDataSourceSchema, GetSchemaName());
				}

				if (provider.Capabilites.SupportsFeatureClasses)
				{
					locationPrompt += string.Format(CultureInfo.CurrentCulture, Resources.strSelectNewLocationForDataInDataSourceTable, GetFeatureClassName());
					selectPrompt += string.Format(CultureInfo.CurrentCulture, Resources.strSelectNewLocationForDataInDataSourceTable, GetFeatureClassName());
				}

				locationPrompt = locationPrompt + ", " + Resources.strProvider + ": " + appControl.CnnManager.Providers[providerKey].Name + ".";

				break;
		}

		ProgressEventArgs validatingArgs = new ProgressEventArgs(locationPrompt);
		validatingArgs.GetContext().SetDescription(GetLayerName());
		RaiseConnectionValidating(this, validatingArgs);
		// Handlers decide the outcome through the context's mode. While it is Invalid, the
		// ConnectionEstablishing handlers are asked for a new location, with the read-only flag
		// the validating handlers left in the context.
		if (validatingArgs.GetContext().GetMode() == ConnectionMode.Invalid)
		{
			ItemEventArgs2 establishingArgs = new ItemEventArgs2(this, selectPrompt, validatingArgs.GetContext().GetIsReadOnly());
			RaiseConnectionEstablishing(this, establishingArgs);
			if (establishingArgs.IsModified())
			{
				// The ConnectionEstablishing handler reported a changed location, so the prompts
				// are rebuilt from the new fields and the handlers are asked again. This repeats
				// for as long as the ConnectionValidating handlers leave the mode Invalid and the
				// ConnectionEstablishing handlers report a change.
				return FindConnection(connect);
			}

			// Even after a location is taken over from the handler, the result keeps mode and
			// options Invalid.
			results.SetOriginalSource(establishingArgs.Item().DescribeSource());
			results.SetReferenceType(establishingArgs.Item().GetReferenceType());
			results.SetLoadedFrom(establishingArgs.Parent().DescribeSource());
			results.SetMode(ConnectionMode.Invalid);
			results.SetOptions(ParameterSet.Invalid);
			// The reference type is taken over first because SetConnection below picks the fields
			// it derives by the current type. The setters after it then overwrite those fields
			// with the Parent's stored values. Provider key and parameter text come only from
			// SetConnection, and only when the Parent's connection is not null.
			SetReferenceType(establishingArgs.Parent().GetReferenceType());
			SetFeatureClassName(establishingArgs.Parent().GetFeatureClassName());
			SetConnection(establishingArgs.Parent().dsConnection);
			SetDirectoryPath(establishingArgs.Parent().path);
			SetFileName(establishingArgs.Parent().datafile);
			SetConnectionString(establishingArgs.Parent().GetConnectionString());
			SetShortcutId(establishingArgs.Parent().GetShortcutId());
			SetShortcutName(establishingArgs.Parent().shortCutName);
			SetDataSourceId(establishingArgs.Parent().GetDataSourceId());
			SetDataSourceName(establishingArgs.Parent().GetDataSourceName());
			SetSchemaName(establishingArgs.Parent().GetSchemaName());
		}
		else
		{
			// Any other mode is returned as the handlers set it.
			results = validatingArgs.GetContext();
		}

		return results;
	}

	/// <summary>
	/// Initializes the connection.
	/// </summary>
	/// <returns>ConnectionSettings.</returns>
	private ConnectionSettings InitializeConnection()
	{
		ConnectionSettings results = new ConnectionSettings();
		// Starts Invalid, and each case only changes that when the data is found. Reference types
		// without a case stay Invalid.
		results.SetMode(ConnectionMode.Invalid);

		switch (GetReferenceType())
		{
			case ConnectionReferenceTypes.FilePath:
				if (GetConfigFile().Exists)
					results.SetMode(ConnectionMode.SourceExists);

				break;

			case ConnectionReferenceTypes.Shortcut:
				// With the shortcut gone, GetConfigFile falls back to the stored directory path.
				// If the file is still there, the mode is SetConnection with reference type,
				// description and file path, not SourceExists.
				if (FindShortcut() == null)
				{
					if (GetConfigFile().Exists)
					{
						results.SetMode(ConnectionMode.SetConnection);
						results.SetReferenceType(GetReferenceType());
						results.SetOriginalSource(DescribeSource());
						results.SetLoadedFrom(GetConfigFile().ToString());
					}
				}
				else if (GetConfigFile().Exists)
				{
					results.SetMode(ConnectionMode.SourceExists);
				}

				break;

			case ConnectionReferenceTypes.UserDataSource:
				// Same rule as for shortcuts: an unregistered data source whose layer is still
				// reachable through the stored connection string gives SetConnection, loaded
				// from that string.
				if (FindDataSource() == null)
				{
					if (LayerExists())
					{
						results.SetMode(ConnectionMode.SetConnection);
						results.SetOriginalSource(DescribeSource());
						results.SetReferenceType(GetReferenceType());
						results.SetLoadedFrom(GetConnectionString());
					}
				}
				else if (LayerExists())
				{
					results.SetMode(ConnectionMode.SourceExists);
				}

				break;

			case ConnectionReferenceTypes.None:
				if (LayerExists())
					results.SetMode(ConnectionMode.SourceExists);

				break;
			default:
				break;
		}

		return results;
	}

	/// <summary>
	/// Adds a handler for [DataSourceValidating].
	/// </summary>
	internal void AddDataSourceValidatingEventHandler(EventHandler<DataSourceValidatingEventArgs> value)
	{
		EventHandler<DataSourceValidatingEventArgs> handler = dataSourceValidating;
		EventHandler<DataSourceValidatingEventArgs> assumed;
		// The compare-exchange loop retries whenever another thread replaced the delegate between
		// the read and the swap, so concurrent adds are not lost. The other add and remove methods
		// follow the same pattern.
		do
		{
			assumed = handler;
			EventHandler<DataSourceValidatingEventArgs> combined = (EventHandler<DataSourceValidatingEventArgs>)Delegate.Combine(assumed, value);
			handler = System.Threading.Interlocked.CompareExchange(ref dataSourceValidating, combined, assumed);
		}
		while ((object)handler != (object)assumed);
	}

	/// <summary>
	/// Removes a handler for [DataSourceValidating].
	/// </summary>
	internal void RemoveDataSourceValidatingEventHandler(EventHandler<DataSourceValidatingEventArgs> value)
	{
		EventHandler<DataSourceValidatingEventArgs> handler = dataSourceValidating;
		EventHandler<DataSourceValidatingEventArgs> assumed;
		// Same retry loop as the add method, so concurrent removes are not lost.
		do
		{
			assumed = handler;
			EventHandler<DataSourceValidatingEventArgs> removed = (EventHandler<DataSourceValidatingEventArgs>)Delegate.Remove(assumed, value);
			handler = System.Threading.Interlocked.CompareExchange(ref dataSourceValidating, removed, assumed);
		}
		while ((object)handler != (object)assumed);
	}

	/// <summary>
	/// Raises the DataSourceValidating event.
	/// </summary>
	private void RaiseDataSourceValidating(string message)
	{
		if (this.dataSourceValidating != null)
		{
			this.dataSourceValidating(this, new DataSourceValidatingEventArgs(message));
		}
	}

	/// <summary>
	/// Adds a handler for [ConnectionValidating].
	/// </summary>
	internal void AddConnectionValidatingEventHandler(EventHandler<ProgressEventArgs> value)
	{
		EventHandler<ProgressEventArgs> handler = connectionValidating;
		EventHandler<ProgressEventArgs> assumed;
		do
		{
			assumed = handler;
			EventHandler<ProgressEventArgs> combined = (EventHandler<ProgressEventArgs>)Delegate.Combine(assumed, value);
			handler = System.Threading.Interlocked.CompareExchange(ref connectionValidating, combined, assumed);
		}
		while ((object)handler != (object)assumed);
	}

	/// <summary>
	/// Removes a handler for [ConnectionValidating].
	/// </summary>
	internal void RemoveConnectionValidatingEventHandler(EventHandler<ProgressEventArgs> value)
	{
		EventHandler<ProgressEventArgs> handler = connectionValidating;
		EventHandler<ProgressEventArgs> assumed;
		do
		{
			assumed = handler;
			EventHandler<ProgressEventArgs> removed = (EventHandler<ProgressEventArgs>)Delegate.Remove(assumed, value);
			handler = System.Threading.Interlocked.CompareExchange(ref connectionValidating, removed, assumed);
		}
		while ((object)handler != (object)assumed);
	}

	/// <summary>
	/// Raises the ConnectionValidating event.
	/// </summary>
	private void RaiseConnectionValidating(object sender, ProgressEventArgs e)
	{
		if (connectionValidating != null)
			connectionValidating(sender, e);
	}

	/// <summary>
	/// Raises the ConnectionEstablishing event.
	/// </summary>
	private void RaiseConnectionEstablishing(object sender, ItemEventArgs2 e)
	{
		if (connectionEstablishing != null)
			connectionEstablishing(sender, e);
	}

	/// <summary>
	/// Adds a handler for [ConnectionEstablishing].
	/// </summary>
	internal void AddConnectionEstablishingEventHandler(EventHandler<ItemEventArgs2> value)
	{
		EventHandler<ItemEventArgs2> handler = connectionEstablishing;
		EventHandler<ItemEventArgs2> assumed;
		do
		{
			assumed = handler;
			EventHandler<ItemEventArgs2> combined = (EventHandler<ItemEventArgs2>)Delegate.Combine(assumed, value);
			handler = System.Threading.Interlocked.CompareExchange(ref connectionEstablishing, combined, assumed);
		}
		while ((object)handler != (object)assumed);
	}

	/// <summary>
	/// Removes a handler for [ConnectionEstablishing].
	/// </summary>
	internal void RemoveConnectionEstablishingEventHandler(EventHandler<ItemEventArgs2> value)
	{
		EventHandler<ItemEventArgs2> handler = connectionEstablishing;
		EventHandler<ItemEventArgs2> assumed;
		do
		{
			assumed = handler;
			EventHandler<ItemEventArgs2> removed = (EventHandler<ItemEventArgs2>)Delegate.Remove(assumed, value);
			handler = System.Threading.Interlocked.CompareExchange(ref connectionEstablishing, removed, assumed);
		}
		while ((object)handler != (object)assumed);
	}

	/// <summary>
	/// Adds a handler that is invoked after the connection has been initialized.
	/// </summary>
	internal void AddConnectionEstablishedHandler(EventHandler value)
	{
		EventHandler handler = connectionEstablished;
		EventHandler assumed;
		do
		{
			assumed = handler;
			EventHandler combined = (EventHandler)Delegate.Combine(assumed, value);
			handler = System.Threading.Interlocked.CompareExchange(ref connectionEstablished, combined, assumed);
		}
		while ((object)handler != (object)assumed);
	}

	/// <summary>
	/// Removes a handler that is invoked after the connection has been initialized.
	/// </summary>
	internal void RemoveConnectionEstablishedHandler(EventHandler value)
	{
		EventHandler handler = connectionEstablished;
		EventHandler assumed;
		do
		{
			assumed = handler;
			EventHandler removed = (EventHandler)Delegate.Remove(assumed, value);
			handler = System.Threading.Interlocked.CompareExchange(ref connectionEstablished, removed, assumed);
		}
		while ((object)handler != (object)assumed);
	}

	/// <summary>
	/// Invokes the handlers added by AddConnectionEstablishedHandler.
	/// </summary>
	private void RaiseConnectionEstablished()
	{
		if (connectionEstablished != null)
			connectionEstablished(this, EventArgs.Empty);
	}
	#region ICloneable Members

	/// <summary>
	/// Clones this instance.
	/// </summary>
	/// <returns>System.Object.</returns>
	public object Clone()
	{
		// The clone shares the AppControl and Connection objects, and no event handlers are
		// carried over.
		LayerSourceInfo returnValue = new LayerSourceInfo();
		returnValue.SetAppControl(GetAppControl());
		returnValue.SetFeatureClassName(GetFeatureClassName());
		// The clone's reference type is still None here, so SetConnection derives only provider
		// key and parameter text. The setters that follow supply the rest.
		returnValue.SetConnection(GetConnection());
		returnValue.SetConnectionString(GetConnectionString());
		returnValue.SetLayerName(GetLayerName());
		returnValue.SetParametersText(GetParametersText());
		returnValue.SetDirectoryPath(GetDirectoryPath());
		returnValue.SetProviderKey(GetProviderKey());
		// When the source's type is None, this clears the connection and connection string copied
		// above.
		returnValue.SetReferenceType(GetReferenceType());
		returnValue.SetFileName(GetFileName());
		returnValue.SetSchemaName(GetSchemaName());
		returnValue.SetShortcutId(GetShortcutId());
		returnValue.SetShortcutName(GetShortcutName());
		returnValue.SetDataSourceId(GetDataSourceId());
		returnValue.SetDataSourceName(GetDataSourceName());
		return returnValue;
	}

	#endregion
}
