namespace Zalnonor.SpatialManager.Tasks
{
    using System;
    using Zalnonor.SpatialManager.Common;
    using Zalnonor.SpatialManager.DataSources;

    /// <summary>
    /// Where a task reads or writes its features: a feature class of a file, of a file under a
    /// shortcut, or of a user data source.
    /// </summary>
    public class TaskDataReference
    {
        private Shortcut shortcut;
        private UserDataSource dataSource;

        public ConnectionReferenceTypes ReferenceType { get; set; }

        /// <summary>The id of the shortcut or user data source referred to.</summary>
        public Guid ReferenceId { get; set; }

        /// <summary>
        /// The file's full name, or its name relative to the shortcut's folder; the connection
        /// string of other sources.
        /// </summary>
        public string ConnectionString { get; set; }

        public string SchemaName { get; set; }

        public string FeatureClassName { get; set; }

        /// <summary>
        /// Finds the shortcut or user data source referred to; a missing one leaves the reference
        /// unresolved.
        /// </summary>
        public void Resolve(UserDataSourceCollection dataSources, ShortcutCollection shortcuts)
        {
            this.shortcut = this.ReferenceType == ConnectionReferenceTypes.Shortcut && shortcuts != null ? shortcuts[this.ReferenceId] : null;
            this.dataSource = this.ReferenceType == ConnectionReferenceTypes.UserDataSource && dataSources != null ? dataSources[this.ReferenceId] : null;
        }

        /// <summary>
        /// The connection string to open, or null when the shortcut or data source referred to is
        /// missing.
        /// </summary>
        public string GetConnectionString()
        {
            switch (this.ReferenceType)
            {
                case ConnectionReferenceTypes.Shortcut:
                    return this.shortcut == null ? null : System.IO.Path.Combine(this.shortcut.Path, this.ConnectionString);
                case ConnectionReferenceTypes.UserDataSource:
                    return this.dataSource == null ? null : this.dataSource.ConnectionString;
                default:
                    return this.ConnectionString;
            }
        }
    }
}
