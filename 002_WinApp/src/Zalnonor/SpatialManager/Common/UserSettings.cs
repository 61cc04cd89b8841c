/*
 * Wraps a serializable settings object of type T and exposes its values as properties, except
 * UpdateUrl and InstallerMsiName, which live only on this wrapper and are never passed to that
 * object. A subclass must assign SerializedUserSettings before Initialize is called. Initialize
 * hands the object the path of UserSettings.xml inside the per-user folder, and Load and Save then
 * forward to it. Every forwarding property reads or writes SerializedUserSettings, so using one
 * while it is still null throws a NullReferenceException.
 */
namespace Zalnonor.SpatialManager.Common
{
    using System;
    using System.IO;
    using System.Reflection;

    /// <summary>
    /// The settings of a program, kept in its user folder: Initialize finds the folder and sets up
    /// the serializable object, Load reads the saved file, Save writes it.
    /// </summary>
    public abstract class UserSettings<T> where T : UserSettingsSerializable<T>
    {
        private const string SettingsFileName = "UserSettings.xml";

        private string userFolder;

        protected T SerializedUserSettings { get; set; }

        /// <summary>
        /// The per-user folder of the program.
        /// </summary>
        public string UserFolder
        {
            get
            {
                if (this.userFolder == null)
                {
                    // The folder is resolved on first use and cached. Its assembly comes from the
                    // overridable GetExecutingAssembly, so a subclass decides which program's
                    // folder is used.
                    this.userFolder = Zalnonor.Common.Utils.GetUserFolderForAssembly(this.GetExecutingAssembly());
                }
                return this.userFolder;
            }
        }

        public string UpdateUrl { get; set; }

        public string InstallerMsiName { get; set; }

        public string Language
        {
            get { return this.SerializedUserSettings.Language; }
            set { this.SerializedUserSettings.Language = value; }
        }

        public string ChangeLogUrl
        {
            get { return this.SerializedUserSettings.ChangeLogUrl; }
            set { this.SerializedUserSettings.ChangeLogUrl = value; }
        }

        public bool CheckForUpdates
        {
            get { return this.SerializedUserSettings.CheckForUpdates; }
            set { this.SerializedUserSettings.CheckForUpdates = value; }
        }

        public Version LastCheckedUpdateVersion
        {
            // An unset version reads as 0.0, so a caller can compare it with a found version
            // without a null check.
            get { return this.SerializedUserSettings.LastCheckedUpdateVersion ?? new Version(0, 0); }
            set { this.SerializedUserSettings.LastCheckedUpdateVersion = value; }
        }

        public void Initialize()
        {
            this.InitializeSerializable();
        }

        public void Load()
        {
            this.SerializedUserSettings.Load();
        }

        public void Save()
        {
            this.SerializedUserSettings.Save();
        }

        protected virtual Assembly GetExecutingAssembly()
        {
            // This returns the assembly holding this base class, even when the call comes from a
            // subclass in another assembly. Overriding is the only way to name a different
            // assembly.
            return Assembly.GetExecutingAssembly();
        }

        protected virtual void InitializeSerializable()
        {
            // This is the only place the file path is given to the serializable object, so Load
            // and Save depend on Initialize having run first.
            this.SerializedUserSettings.Initialize(Path.Combine(this.UserFolder, SettingsFileName));
        }
    }
}
