// Stand-in for the vendor's GIS library (Zalnonor.DotNetMap): connections to data sources, their schemas and feature classes.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using Zalnonor.DotNetMap.Data.Features;
using Zalnonor.DotNetMap.Geometries;

namespace Zalnonor.DotNetMap.Data.Providers
{
    /// <summary>
    /// An open or closed link to one data source of a provider. Its connection string is
    /// "Provider=KEY;" followed by its parameters.
    /// </summary>
    public abstract class Connection : IDisposable
    {
        private FeatureSchemaCollection schemas;

        public Provider Provider { get; protected set; }

        public ConnectionState State { get; protected set; }

        public ConnectionParameterCollection Parameters { get; } = new ConnectionParameterCollection();

        public virtual string ConnectionString
        {
            get { return "Provider=" + this.Provider.Key + ";" + this.Parameters.ToString(); }
            set { this.SetParameters(value); }
        }

        /// <summary>The schemas of the source, read once until the connection is closed.</summary>
        public FeatureSchemaCollection Schemas
        {
            get
            {
                if (this.schemas == null)
                {
                    this.schemas = new FeatureSchemaCollection();
                    foreach (FeatureSchema schema in this.GetSchemas())
                    {
                        schema.Connection = this;
                        this.schemas.Add(schema);
                    }
                }
                return this.schemas;
            }
        }

        /// <summary>Takes the values of the known parameters from "Key=Value;" text; other keys are left.</summary>
        public void SetParameters(string text)
        {
            foreach (KeyValuePair<string, string> pair in ConnectionParameterCollection.Parse(text))
            {
                if (this.Parameters.ContainsKey(pair.Key))
                {
                    this.Parameters[pair.Key].Value = pair.Value;
                }
            }
        }

        public virtual void Open()
        {
            this.State = ConnectionState.Open;
        }

        public virtual void Close()
        {
            this.State = ConnectionState.Closed;
            this.schemas = null;
        }

        public void Dispose()
        {
            if (this.State == ConnectionState.Open)
            {
                this.Close();
            }
        }

        /// <summary>What describes the connection: its parameters.</summary>
        public virtual IEnumerable<KeyValuePair<string, string>> Info()
        {
            return this.Parameters.Select(p => new KeyValuePair<string, string>(p.Key, p.Value)).ToList();
        }

        public abstract ReadOnlyCollection<FeatureSchema> GetSchemas();

        public abstract ReadOnlyCollection<FeatureClass> GetFeatureClasses(string schemaName);

        public abstract ReadOnlyCollection<Field> GetFeatureClassFields(string schemaName, string featureClassName);

        public virtual FeatureTableAdapter CreateFeatureTableAdapter(string schemaName, string featureClassName)
        {
            return new FeatureTableAdapter(this, schemaName, featureClassName);
        }

        /// <summary>The features of a class; a source without stored features (tiles) gives none.</summary>
        protected internal virtual FeatureReader CreateFeatureReader(string schemaName, string featureClassName, FeatureTableAdapter adapter)
        {
            return new FeatureReader(new List<Feature>(), new FieldList(this.GetFeatureClassFields(schemaName, featureClassName)));
        }

        /// <summary>Writes the table as the whole content of the class.</summary>
        protected internal virtual void WriteFeatures(string schemaName, string featureClassName, FeatureTable table, FeatureTableAdapter adapter)
        {
            throw new NotSupportedException(this.Provider.Name);
        }
    }

    /// <summary>A connection to a source kept in one file.</summary>
    public abstract class FileSystemConnection : Connection
    {
        public string ConnectionFileName { get; set; }

        /// <summary>"Provider=KEY;File=path;" followed by the parameters; a plain path is also taken.</summary>
        public override string ConnectionString
        {
            get { return "Provider=" + this.Provider.Key + ";File=" + this.ConnectionFileName + ";" + this.Parameters.ToString(); }
            set
            {
                foreach (KeyValuePair<string, string> pair in ConnectionParameterCollection.Parse(value))
                {
                    if (pair.Key.Length == 0 || string.Equals(pair.Key, "File", StringComparison.OrdinalIgnoreCase))
                    {
                        this.ConnectionFileName = pair.Value;
                    }
                }
                this.SetParameters(value);
            }
        }

        public override IEnumerable<KeyValuePair<string, string>> Info()
        {
            List<KeyValuePair<string, string>> info = new List<KeyValuePair<string, string>>();
            info.Add(new KeyValuePair<string, string>("File", this.ConnectionFileName));
            info.AddRange(base.Info());
            return info;
        }
    }

    public abstract class FileConnection : FileSystemConnection
    {
    }

    public class FeatureSchemaCollection : Collection<FeatureSchema>
    {
        public FeatureSchema this[string name]
        {
            get { return this.First(s => s.Name == name); }
        }

        public bool SchemaExists(string name)
        {
            return this.Any(s => s.Name == name);
        }
    }

    public class FeatureClassCollection : Collection<FeatureClass>
    {
        public FeatureClass this[string name]
        {
            get { return this.First(c => c.Name == name); }
        }

        public bool FeatureClassExists(string name)
        {
            return this.Any(c => c.Name == name);
        }
    }

    /// <summary>A table of features of a data source.</summary>
    public class FeatureClass
    {
        private ReadOnlyCollection<Field> fields;

        public FeatureClass(string name, string description)
        {
            this.Name = name;
            this.Description = description;
            this.MaxDisplayScale = double.MaxValue;
        }

        public string Name { get; set; }

        public string Description { get; set; }

        public double MinDisplayScale { get; set; }

        public double MaxDisplayScale { get; set; }

        public SpatialReferenceId FeatureClassSrid { get; set; }

        public FeatureSchema Schema { get; internal set; }

        /// <summary>The fields of the class, asked of its connection once.</summary>
        public ReadOnlyCollection<Field> Fields
        {
            get
            {
                if (this.fields == null && this.Schema != null && this.Schema.Connection != null)
                {
                    this.fields = this.Schema.Connection.GetFeatureClassFields(this.Schema.Name, this.Name);
                }
                return this.fields;
            }
        }

        public override string ToString()
        {
            return this.Name;
        }
    }

    /// <summary>A feature class of image tiles (EPSG:3857) fetched from an address pattern.</summary>
    public class ImageryFeatureClass : FeatureClass
    {
        public ImageryFeatureClass(string name, string description) : base(name, description)
        {
            this.FeatureClassSrid = 3857;
        }

        /// <summary>The tile address with {Field} slots for the values of a tile's fields.</summary>
        public string ImageryUriPattern { get; set; }

        public string ImageryHeightField { get; set; }

        public string ImageryWidthField { get; set; }

        public string ImageryCacheSelectorField { get; set; }

        public Image TermsLogo { get; set; }

        /// <summary>The credits to show with the tiles.</summary>
        public FeatureTable TermsTable { get; set; }
    }

    /// <summary>Fills feature tables from a feature class and writes them back to it.</summary>
    public class FeatureTableAdapter
    {
        private readonly Connection connection;
        private readonly string schemaName;
        private readonly string featureClassName;

        public FeatureTableAdapter(Connection connection, string schemaName, string featureClassName)
        {
            this.connection = connection;
            this.schemaName = schemaName;
            this.featureClassName = featureClassName;
        }

        public event EventHandler BeginFilling;

        public event EventHandler<FeatureProcessedEventArgs> FillFeatureProcessed;

        public event EventHandler EndFilling;

        public event EventHandler BeginUpdating;

        public event EventHandler<FeatureProcessedEventArgs> UpdateFeatureProcessed;

        public event EventHandler EndUpdating;

        public event EventHandler<WarningExceptionThrownEventArgs> WarningExceptionThrown;

        public event EventHandler<StepStartedEventArgs> StepStarted;

        /// <summary>True when a handler stopped the last Fill or Update.</summary>
        public bool Cancel { get; private set; }

        /// <summary>Adds the features of the class to the table (its fields first); loading counts as no change.</summary>
        public void Fill(FeatureTable table)
        {
            this.Cancel = false;
            bool opened = this.OpenConnection();
            try
            {
                this.BeginFilling?.Invoke(this, EventArgs.Empty);
                FeatureReader reader = this.connection.CreateFeatureReader(this.schemaName, this.featureClassName, this);
                int changes = table.ChangesCount;
                table.AddFieldList(reader.Fields);
                long position = 0;
                while (reader.ReadNext())
                {
                    table.Add(reader.Feature, FieldProccessingMode.Filter);
                    if (this.Report(this.FillFeatureProcessed, reader.Feature, position++, -1))
                    {
                        break;
                    }
                }
                table.ChangesCount = changes;
                this.EndFilling?.Invoke(this, EventArgs.Empty);
            }
            finally
            {
                this.CloseConnection(opened);
            }
        }

        /// <summary>Writes the table as the content of the class.</summary>
        public void Update(FeatureTable table)
        {
            this.Cancel = false;
            bool opened = this.OpenConnection();
            try
            {
                this.BeginUpdating?.Invoke(this, EventArgs.Empty);
                this.connection.WriteFeatures(this.schemaName, this.featureClassName, table, this);
                this.EndUpdating?.Invoke(this, EventArgs.Empty);
            }
            finally
            {
                this.CloseConnection(opened);
            }
        }

        /// <summary>Raises UpdateFeatureProcessed; true when a handler asks to stop.</summary>
        internal bool ReportUpdated(Feature feature, long position, long totalCount)
        {
            return this.Report(this.UpdateFeatureProcessed, feature, position, totalCount);
        }

        internal void ReportWarning(Exception exception)
        {
            this.WarningExceptionThrown?.Invoke(this, new WarningExceptionThrownEventArgs(exception));
        }

        private bool Report(EventHandler<FeatureProcessedEventArgs> handler, Feature feature, long position, long totalCount)
        {
            if (handler != null)
            {
                FeatureProcessedEventArgs args = new FeatureProcessedEventArgs(feature, position, totalCount);
                handler(this, args);
                this.Cancel = args.Cancel;
            }
            return this.Cancel;
        }

        private bool OpenConnection()
        {
            if (this.connection.State == ConnectionState.Closed)
            {
                this.connection.Open();
                return true;
            }
            return false;
        }

        private void CloseConnection(bool opened)
        {
            if (opened)
            {
                this.connection.Close();
            }
        }
    }
}

namespace Zalnonor.DotNetMap.Data.Features
{
    using Zalnonor.DotNetMap.Data.Providers;

    /// <summary>The provider part of the schema: its feature classes, asked of its connection once.</summary>
    public partial class FeatureSchema
    {
        private FeatureClassCollection featureClasses;

        internal Connection Connection { get; set; }

        public FeatureClassCollection FeatureClasses
        {
            get
            {
                if (this.featureClasses == null)
                {
                    this.featureClasses = new FeatureClassCollection();
                    if (this.Connection != null)
                    {
                        foreach (FeatureClass featureClass in this.Connection.GetFeatureClasses(this.Name))
                        {
                            featureClass.Schema = this;
                            this.featureClasses.Add(featureClass);
                        }
                    }
                }
                return this.featureClasses;
            }
        }
    }
}
