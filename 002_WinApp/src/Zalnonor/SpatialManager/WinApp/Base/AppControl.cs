/*
 * Persists the user's configuration (shortcuts, tasks, user data sources and background tile maps)
 * as XML files in the user folder, and pushes API keys and tile maps into shared services. The
 * constructor rejects a null task collection or an unlicensed run, then subscribes to every task
 * change event so each change rewrites the whole tasks file at once. Each load method does nothing
 * when its file is absent, except shortcuts, which are seeded with a samples entry. LoadTasks
 * passes the current data source and shortcut collections to the task loader, so tasks see
 * whatever those collections hold at that moment.
 */
using System;
using System.IO;
using System.Reflection;

using Microsoft.Win32;

using Zalnonor.Common.Objects;
using Zalnonor.DotNetMap.Data.ApiKey;
using Zalnonor.DotNetMap.Data.Providers;
using Zalnonor.SpatialManager.Common;
using Zalnonor.SpatialManager.DataSources;
using Zalnonor.SpatialManager.Tasks;
using Zalnonor.SpatialManager.WinApp.Properties;

namespace Zalnonor.SpatialManager.WinApp.Base {
	/// <summary>
	/// An instance of this class manage the persistence of configurations, like settings, default shortcuts, tasks.
	/// </summary>
	internal class AppControl : ObjectsReferences {
		#region Fields

		const string samplesDir = "Samples";
		const string geocodingSamplesDir = "Geocoding";

		/// <summary>
		/// Built once in the constructor and set to null by ClearAppLayoutFile.
		/// </summary>
		FileInfo appLayoutFile;
		/// <summary>
		/// Captured once at construction and used by the load methods; the save methods read
		/// userSettings.UserFolder on each call instead.
		/// </summary>
		string userFolder;
		AppUserSettings userSettings;

		/// <summary>
		/// Starts empty; filled by LoadBackgroundMaps or replaced wholesale through the setter.
		/// </summary>
		TileMapDefinitionCollection backgroundMaps = new TileMapDefinitionCollection();
		TilesGroupCollection backgroundMapGroups = new TilesGroupCollection();

		#endregion

		#region Public & Internal Methods

		internal AppControl(
			AppUserSettings settings,
			UserDataSourceCollection userDataSources,
			Manager cnnManager,
			ShortcutCollection shortcuts,
			TaskCollection tasks)
			: base(userDataSources, cnnManager, shortcuts, tasks) {

			// The null check on tasks must come before the event subscriptions below, which use
			// base.Tasks and would otherwise fail with a null reference instead of this message.
			if (tasks == null) {
				throw new Zalnonor.Common.AppException(
					Resources.ErrAppControlNullArgument,
					(new ArgumentNullException("tasks")).Message);
			}
			// Runs after the argument check, so a missing task collection is reported before a
			// licensing failure.
			if (!LicenseGuard.IsLicensed()) {
				throw LicenseGuard.CreateLicenseException();
			}
			this.userFolder = settings.UserFolder;

			// All five task events feed one handler, so every add, remove, rename, replace or edit
			// saves the full tasks file immediately.
			base.Tasks.ItemAdded += new EventHandler<ItemEventArgs>
				(_tasks_SaveRequired);

			base.Tasks.ItemRemoved += new EventHandler<ItemEventArgs>
				(_tasks_SaveRequired);

			base.Tasks.ItemRenamed += new EventHandler<ItemRenamedEventArgs>
				(_tasks_SaveRequired);

			base.Tasks.ItemReplaced += new EventHandler<ItemReplacedEventArgs<Task>>
				(_tasks_SaveRequired);

			base.Tasks.ItemEdited += new EventHandler<EventArgs>
				(_tasks_SaveRequired);

			// With a user folder of "U" on Windows, this yields "U\" followed by the layout file
			// name.
			appLayoutFile = new FileInfo(userFolder + Path.DirectorySeparatorChar + Constants.AppLayoutXmlFile);
			this.userSettings = settings;
		}

		internal FileInfo AppLayoutFile {
			get {
				return appLayoutFile;
			}
		}

		/// <summary>
		/// User settings.
		/// </summary>
		internal AppUserSettings UserSettings {
			get {
				return userSettings;
			}
		}

		/// <summary>
		/// A collection of <see cref="T:Zalnonor.DotNetMap.Data.Providers.TileMapDefinition"/>
		/// </summary>
		public TileMapDefinitionCollection BackgroundMaps {
			get { return backgroundMaps; }
			set { backgroundMaps = value; }
		}

		/// <summary>
		/// A collection of <see cref="T:Zalnonor.DotNetMap.Data.Providers.TilesGroup"/>
		/// </summary>
		public TilesGroupCollection BackgroundMapGroups {
			get { return backgroundMapGroups; }
			set { backgroundMapGroups = value; }
		}


		/// <summary>
		/// After this call, AppLayoutFile returns null to any caller.
		/// </summary>
		internal void ClearAppLayoutFile() {
			appLayoutFile = null;
		}

		#region Object Load & Save

		internal void LoadShortcuts() {
			// The samples shortcut is only added on a first run, when the file is absent. Saving
			// it right away creates the file, so later runs load it and don't add a duplicate.
			if (File.Exists(userFolder + Path.DirectorySeparatorChar + Constants.ShortcutsXmlFile)) {
				base.ShortCuts.LoadFromFile(userFolder, Constants.ShortcutsXmlFile);
			}
			else {
				string samplesPath = GetSamplesPath();
				if (Directory.Exists(samplesPath)) {
					base.ShortCuts.Add(
						new Shortcut(Resources.strSamples, samplesPath));
					SaveShortcuts();
				}
			}
		}

		/// <summary>
		/// Resolved against the folder of the running assembly, so it doesn't depend on the current
		/// working directory.
		/// </summary>
		internal string GetSamplesPath() {
			return Path.Combine(
				Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
				Constants.DefaultSamplesDir);
		}

		internal string GetGeocodingSamplesPath() {
			return Path.Combine(
				GetSamplesPath(),
				Constants.GeocodingSamplesDir);
		}


		internal void LoadTasks() {
			if (File.Exists(userFolder + Path.DirectorySeparatorChar + Constants.TasksXmlFile)) {
				this.Tasks.LoadFromFile(userFolder, Constants.TasksXmlFile, DataSources, ShortCuts);
			}
		}

		internal void LoadUserDataSources() {
			if (File.Exists(userFolder + Path.DirectorySeparatorChar + Constants.DataSourcesXmlFile)) {
				base.DataSources.LoadFromFile(userFolder, Constants.DataSourcesXmlFile);
			}
		}

		internal void LoadTilesConfiguration() {
			LoadBackgroundMaps();
			// Each definition is registered with the tile provider before its own
			// LoadConfiguration runs. Maps already in BackgroundMaps are registered too, even when
			// the file is absent.
			foreach (TileMapDefinition tileMapDefinition in this.BackgroundMaps) {
				TileMapService.Provider.AddMap(tileMapDefinition);
				tileMapDefinition.LoadConfiguration();
			}
		}

		void LoadBackgroundMaps() {
			if (File.Exists(userFolder + Path.DirectorySeparatorChar + Constants.BackgroundMapsXmlFile))
				BackgroundMaps.LoadFromFile(userFolder, Constants.BackgroundMapsXmlFile);
		}

		internal void LoadApiKeyConfiguration() {
			// Each stored key is handed to ApiKeyManager by provider name; a later entry with the
			// same name is set after an earlier one.
			foreach (ApiKeyProviderSerializable apiKeySerial in userSettings.GetApiKeys()) {
				ApiKeyManager.SetProviderApiKey(apiKeySerial.Name, apiKeySerial.CleanUserApiKey);
			}
		}

		#endregion

		/// <summary>
		/// These overloads match the event handler signature so they can be wired to events; sender
		/// and e are ignored.
		/// </summary>
		internal void SaveShortcuts(object sender, EventArgs e) {
			this.SaveShortcuts();
		}
		internal void SaveUserDataSources(object sender, EventArgs e) {
			this.SaveUserDataSources();
		}

		void SaveShortcuts() {
			base.ShortCuts.SaveToFile(
				this.userSettings.UserFolder,
				Constants.ShortcutsXmlFile, true);
		}

		void SaveTasks() {
			this.Tasks.SaveToFile(
				this.userSettings.UserFolder,
				Constants.TasksXmlFile, true);
		}

		internal void SaveBackgroundMaps() {
			this.BackgroundMaps.SaveToFile(
				this.userSettings.UserFolder,
				Constants.BackgroundMapsXmlFile, true);
		}

		void SaveUserDataSources() {
			base.DataSources.SaveToFile(
				this.userSettings.UserFolder,
				Constants.DataSourcesXmlFile, true);
		}

		#endregion

		#region Event handlers

		/// <summary>
		/// A single method serves events with different argument types, because each delegate
		/// accepts a method whose parameter is the base EventArgs.
		/// </summary>
		void _tasks_SaveRequired(object sender, EventArgs e) {
			SaveTasks();
		}

		#endregion
	}
}
