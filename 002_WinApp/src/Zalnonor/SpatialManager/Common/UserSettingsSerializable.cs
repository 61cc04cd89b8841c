/*
 * Keeps user settings in an XML file. Initialize stores the file path, Load deserializes a
 * separate T from that file and copies its values onto this instance through LoadProperties, and
 * Save writes the whole object back through SaveProperties. Derived classes override the two
 * virtual methods to copy and write their own values. Initialize has to run before Save, because
 * SaveProperties builds the folder and file from the stored path.
 */
namespace Zalnonor.SpatialManager.Common
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Xml.Serialization;
    using Zalnonor.DotNetMap.Data.ApiKey;

    /// <summary>
    /// The settings kept in the user folder, written and read as XML. T is the derived class
    /// itself, which is what the file holds.
    /// </summary>
    public abstract class UserSettingsSerializable<T> where T : UserSettingsSerializable<T>
    {
        private string fileName;
        /// <summary>
        /// Starts as an empty list, so a new object that never loads a file still has a list of
        /// keys to enumerate.
        /// </summary>
        private List<ApiKeyProviderSerializable> apiKeys = new List<ApiKeyProviderSerializable>();

        public string ProxyHost { get; set; }

        public int ProxyPort { get; set; }

        public string ProxyUser { get; set; }

        public string ProxyPassword { get; set; }

        public string ProxyDomain { get; set; }

        public bool ProxyWindowsAuthentication { get; set; }

        public string Language { get; set; }

        public bool CheckForUpdates { get; set; }

        public string ChangeLogUrl { get; set; }

        public List<ApiKeyProviderSerializable> ApiKeys
        {
            get { return this.apiKeys; }
            set { this.apiKeys = value; }
        }

        /// <summary>
        /// The file carries this value as text through LastCheckedUpdateVersionText.
        /// </summary>
        [XmlIgnore]
        public Version LastCheckedUpdateVersion { get; set; }

        /// <summary>
        /// The form of LastCheckedUpdateVersion in the file.
        /// </summary>
        public string LastCheckedUpdateVersionText
        {
            get { return this.LastCheckedUpdateVersion == null ? null : this.LastCheckedUpdateVersion.ToString(); }
            // Missing or empty text gives null. Otherwise the text is parsed, so "2.1.0" becomes
            // version 2.1.0, and malformed text throws while the file is read.
            set { this.LastCheckedUpdateVersion = string.IsNullOrEmpty(value) ? null : new Version(value); }
        }

        internal void Initialize(string file)
        {
            this.fileName = file;
        }

        /// <summary>
        /// Reads the file, if there is one, and takes its values.
        /// </summary>
        internal void Load()
        {
            // With no path or no file, the current values stay unchanged, which is what happens on
            // a first run.
            if (this.fileName == null || !File.Exists(this.fileName))
            {
                return;
            }
            T deserialized;
            using (FileStream stream = File.OpenRead(this.fileName))
            {
                deserialized = (T)new XmlSerializer(typeof(T)).Deserialize(stream);
            }
            // The deserializer builds a new T, so its values are copied onto this instance, which
            // keeps its own file path.
            this.LoadProperties(deserialized);
        }

        internal void Save()
        {
            this.SaveProperties();
        }

        protected virtual void LoadProperties(T deserializedObject)
        {
            this.ProxyDomain = deserializedObject.ProxyDomain;
            this.ProxyWindowsAuthentication = deserializedObject.ProxyWindowsAuthentication;
            this.Language = deserializedObject.Language;
            this.CheckForUpdates = deserializedObject.CheckForUpdates;
            this.ChangeLogUrl = deserializedObject.ChangeLogUrl;
            this.LastCheckedUpdateVersion = deserializedObject.LastCheckedUpdateVersion;
            // A null list from the file is replaced with an empty one, so ApiKeys stays non-null
            // after loading.
            this.ApiKeys = deserializedObject.ApiKeys ?? new List<ApiKeyProviderSerializable>();
        }

        /// <summary>
        /// Writes this object to the settings file, creating its folder when missing.
        /// </summary>
        protected virtual void SaveProperties()
        {
            // The folder comes from the path given to Initialize and is created when missing.
            Directory.CreateDirectory(Path.GetDirectoryName(this.fileName));
            using (FileStream stream = File.Create(this.fileName))
            {
                // Serializes this object as T, so a derived class's public properties go into the
                // file too.
                new XmlSerializer(typeof(T)).Serialize(stream, this);
            }
        }
    }
}
