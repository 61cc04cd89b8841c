namespace Zalnonor.SpatialManager.DataSources
{
    using System;
    using System.IO;
    using Zalnonor.DotNetMap.Data.Providers;

    /// <summary>
    /// A named shortcut to a folder, whose files the data sources browser lists.
    /// </summary>
    public class Shortcut : IDataSourceElement
    {
        public Shortcut()
        {
            this.Id = Guid.NewGuid();
        }

        public Shortcut(string name, string path)
            : this()
        {
            this.Name = name;
            this.Path = path;
        }

        public Guid Id { get; set; }

        public string Name { get; set; }

        public string Path { get; set; }

        /// <summary>
        /// The file of a file connection, relative to the shortcut's folder; the full name when it
        /// lies outside the folder, null for a connection that is not to a file.
        /// </summary>
        public string GetRelativePath(Connection connection)
        {
            FileSystemConnection fileConnection = connection as FileSystemConnection;
            if (fileConnection == null || fileConnection.ConnectionFileName == null)
            {
                return null;
            }
            string folder = System.IO.Path.GetFullPath(this.Path).TrimEnd(System.IO.Path.DirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
            string file = System.IO.Path.GetFullPath(fileConnection.ConnectionFileName);
            return file.StartsWith(folder, StringComparison.OrdinalIgnoreCase) ? file.Substring(folder.Length) : file;
        }
    }
}
