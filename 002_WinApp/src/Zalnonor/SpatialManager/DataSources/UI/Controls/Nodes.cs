namespace Zalnonor.SpatialManager.DataSources.UI.Controls
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Windows.Forms;
    using Zalnonor.DotNetMap.Data.Features;
    using Zalnonor.DotNetMap.Data.Providers;
    using Shortcut = Zalnonor.SpatialManager.DataSources.Shortcut;

    /// <summary>A node that stands for a feature class the user can open as a layer.</summary>
    public interface IFeatureClassNode
    {
        /// <summary>The shortcut or user data source the feature class is reached through, or null.</summary>
        IDataSourceElement Owner { get; }

        Connection Connection { get; }
    }

    /// <summary>A node whose children are made when it is first expanded.</summary>
    public abstract class BrowserNode : TreeNode
    {
        protected BrowserNode(string text, Manager manager, IDataSourceElement owner)
            : base(text)
        {
            this.Manager = manager;
            this.Owner = owner;
            this.Nodes.Add(string.Empty);
        }

        public IDataSourceElement Owner { get; private set; }

        internal Manager Manager { get; private set; }

        internal bool IsFilled { get; private set; }

        internal void Fill()
        {
            this.Nodes.Clear();
            this.IsFilled = true;
            this.AddChildren();
        }

        protected abstract void AddChildren();

        /// <summary>A node for each feature class of the connection's schemas.</summary>
        protected void AddFeatureClasses(Connection connection)
        {
            bool closed = connection.State == ConnectionState.Closed;
            if (closed)
            {
                connection.Open();
            }
            foreach (FeatureSchema schema in connection.Schemas)
            {
                foreach (FeatureClass featureClass in schema.FeatureClasses)
                {
                    this.Nodes.Add(new FeatureClassNode(connection, schema, featureClass, this.Owner));
                }
            }
            if (closed)
            {
                connection.Close();
            }
        }
    }

    /// <summary>A folder: its subfolders and the files a provider opens.</summary>
    public class FolderNode : BrowserNode
    {
        public FolderNode(string text, string path, Manager manager, IDataSourceElement owner)
            : base(text, manager, owner)
        {
            this.Path = path;
        }

        public string Path { get; private set; }

        protected override void AddChildren()
        {
            if (!Directory.Exists(this.Path))
            {
                return;
            }
            foreach (string folder in Directory.GetDirectories(this.Path).OrderBy(f => f, StringComparer.OrdinalIgnoreCase))
            {
                this.Nodes.Add(new FolderNode(System.IO.Path.GetFileName(folder), folder, this.Manager, this.Owner));
            }
            foreach (string file in Directory.GetFiles(this.Path).OrderBy(f => f, StringComparer.OrdinalIgnoreCase))
            {
                FileProvider provider = this.Manager == null ? null : this.Manager.GetFileProvider(file);
                if (provider != null)
                {
                    this.Nodes.Add(provider.Capabilites.SupportsFeatureClasses ? new FileNode(file, this.Manager, this.Owner) : new FeatureClassFileNode(file, this.Manager, this.Owner));
                }
            }
        }
    }

    /// <summary>The folder of a shortcut.</summary>
    public class ShortCutNode : FolderNode
    {
        public ShortCutNode(Shortcut shortcut, Manager manager)
            : base(shortcut.Name, shortcut.Path, manager, shortcut)
        {
            this.Shortcut = shortcut;
        }

        public Shortcut Shortcut { get; private set; }
    }

    /// <summary>A file a provider opens; when its provider holds several feature classes in a file, they are its children.</summary>
    public class FileNode : BrowserNode
    {
        public FileNode(string fileName, Manager manager, IDataSourceElement owner)
            : base(System.IO.Path.GetFileName(fileName), manager, owner)
        {
            this.Connection = manager.CreateConnection(fileName, ConnectionMode.ReadWrite);
            if (!this.Connection.Provider.Capabilites.SupportsFeatureClasses)
            {
                this.Nodes.Clear();
            }
        }

        public Connection Connection { get; private set; }

        protected override void AddChildren()
        {
            this.AddFeatureClasses(this.Connection);
        }
    }

    /// <summary>A file whose one feature class is the file itself (when its provider holds one per file).</summary>
    public class FeatureClassFileNode : FileNode, IFeatureClassNode
    {
        public FeatureClassFileNode(string fileName, Manager manager, IDataSourceElement owner)
            : base(fileName, manager, owner)
        {
        }
    }

    /// <summary>A feature class of a schema of a connection.</summary>
    public class FeatureClassNode : TreeNode, IFeatureClassNode
    {
        public FeatureClassNode(Connection connection, FeatureSchema schema, FeatureClass featureClass, IDataSourceElement owner)
            : base(featureClass.Name)
        {
            this.Connection = connection;
            this.Schema = schema;
            this.FeatureClass = featureClass;
            this.Owner = owner;
        }

        public Connection Connection { get; private set; }

        public FeatureSchema Schema { get; private set; }

        public FeatureClass FeatureClass { get; private set; }

        public IDataSourceElement Owner { get; private set; }
    }

    /// <summary>A user data source: the feature classes of its connection.</summary>
    public class UserDataSourceNode : BrowserNode
    {
        private FeatureClassNode featureClassNode;

        public UserDataSourceNode(UserDataSource dataSource, Manager manager)
            : base(dataSource.Name, manager, dataSource)
        {
            this.DataSource = dataSource;
        }

        public UserDataSource DataSource { get; private set; }

        /// <summary>
        /// The data source as a feature class, when its provider holds one feature class per
        /// source; null otherwise.
        /// </summary>
        public IFeatureClassNode AsFeatureClassNode()
        {
            Connection connection = this.DataSource.Connection;
            if (this.featureClassNode == null && connection != null && !connection.Provider.Capabilites.SupportsFeatureClasses)
            {
                bool closed = connection.State == ConnectionState.Closed;
                if (closed)
                {
                    connection.Open();
                }
                FeatureSchema schema = connection.Schemas[0];
                this.featureClassNode = new FeatureClassNode(connection, schema, schema.FeatureClasses[0], this.DataSource);
                if (closed)
                {
                    connection.Close();
                }
            }
            return this.featureClassNode;
        }

        protected override void AddChildren()
        {
            if (this.DataSource.Connection != null && this.DataSource.Connection.Provider.Capabilites.SupportsFeatureClasses)
            {
                this.AddFeatureClasses(this.DataSource.Connection);
            }
        }
    }
}
