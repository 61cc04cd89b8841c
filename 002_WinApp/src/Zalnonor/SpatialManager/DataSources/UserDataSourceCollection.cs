namespace Zalnonor.SpatialManager.DataSources
{
    using System;
    using Zalnonor.Common.Objects;
    using Zalnonor.DotNetMap.Data.Providers;
    using Zalnonor.SpatialManager.Common;

    /// <summary>
    /// The user's data sources, kept in an XML file of the user folder.
    /// </summary>
    public class UserDataSourceCollection : ElementCollection<UserDataSource>
    {
        private Manager providerManager;

        /// <summary>
        /// The manager that creates the connections of the data sources.
        /// </summary>
        internal Manager ProviderManager
        {
            get { return this.providerManager; }
            set
            {
                this.providerManager = value;
                foreach (UserDataSource dataSource in this)
                {
                    dataSource.ProviderManager = value;
                }
            }
        }

        /// <summary>The data source with this id, or null.</summary>
        public UserDataSource this[Guid id]
        {
            get
            {
                foreach (UserDataSource dataSource in this)
                {
                    if (dataSource.Id == id)
                    {
                        return dataSource;
                    }
                }
                return null;
            }
        }

        /// <summary>The data source with this name, or null.</summary>
        public UserDataSource this[string name]
        {
            get
            {
                foreach (UserDataSource dataSource in this)
                {
                    if (dataSource.Name == name)
                    {
                        return dataSource;
                    }
                }
                return null;
            }
        }

        protected override void InsertItem(int index, UserDataSource item)
        {
            item.ProviderManager = this.providerManager;
            base.InsertItem(index, item);
        }

        /// <summary>
        /// Replaces the items with those of the file, without raising item events.
        /// </summary>
        public void LoadFromFile(string folder, string fileName)
        {
            this.Items.Clear();
            foreach (UserDataSource dataSource in XmlFileStore.Read<UserDataSource>(folder, fileName))
            {
                dataSource.ProviderManager = this.providerManager;
                this.Items.Add(dataSource);
            }
        }

        public void SaveToFile(string folder, string fileName, bool overwrite)
        {
            XmlFileStore.Write(folder, fileName, this, overwrite);
        }
    }
}
