namespace Zalnonor.SpatialManager.DataSources
{
    using System;
    using System.Xml.Serialization;
    using Zalnonor.DotNetMap.Data.Providers;

    /// <summary>
    /// A connection the user saved under a name.
    /// </summary>
    public class UserDataSource : IDataSourceElement
    {
        private Connection connection;
        private string connectionString;

        public UserDataSource()
        {
            this.Id = Guid.NewGuid();
        }

        public Guid Id { get; set; }

        public string Name { get; set; }

        /// <summary>The connection string; a new one makes the connection again on next use.</summary>
        public string ConnectionString
        {
            get { return this.connectionString; }
            set
            {
                this.connectionString = value;
                this.connection = null;
            }
        }

        [XmlIgnore]
        internal Manager ProviderManager { get; set; }

        /// <summary>
        /// The connection, created from the connection string by the provider manager of its
        /// collection on first use; null when neither is known.
        /// </summary>
        [XmlIgnore]
        public Connection Connection
        {
            get
            {
                if (this.connection == null && this.ProviderManager != null && !string.IsNullOrEmpty(this.ConnectionString))
                {
                    this.connection = this.ProviderManager.CreateConnection(this.ConnectionString, ConnectionMode.ReadWrite);
                }
                return this.connection;
            }
        }
    }
}
