// Stand-in for the vendor's GIS library (Zalnonor.DotNetMap): the Esri shapefile provider, handed on to NetTopologySuite.IO.Esri.Shapefile.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using NetTopologySuite.IO.Esri;
using NetTopologySuite.IO.Esri.Dbf;
using NetTopologySuite.IO.Esri.Dbf.Fields;
using NetTopologySuite.IO.Esri.Shapefiles.Readers;
using NetTopologySuite.IO.Esri.Shapefiles.Writers;
using Zalnonor.DotNetMap.Data.Features;
using Zalnonor.DotNetMap.Geometries;
using EsriShapefile = NetTopologySuite.IO.Esri.Shapefile;

namespace Zalnonor.DotNetMap.Data.Providers.Shapefile
{
    public class ShapefileProvider : FileProvider
    {
        public ShapefileProvider() : base(".shp")
        {
            this.Key = "DOTNETMAPSHAPEFILE";
            this.Name = "Esri Shapefile";
            this.Description = string.Empty;
            this.Id = new Guid("5B0C7F3E-2A61-4C1D-9E1B-6F0A3D8C2E47");
            this.Capabilites.CanInsert = true;
        }

        public override Connection CreateConnection()
        {
            return new ShapefileConnection(this);
        }

        /// <summary>The connection string is a path to the .shp file, or "Provider=KEY;File=path;".</summary>
        public override Connection CreateConnection(string connectionString, ConnectionMode connectionMode)
        {
            ShapefileConnection connection = new ShapefileConnection(this);
            connection.ConnectionString = connectionString;
            connection.mode = connectionMode;
            return connection;
        }
    }

    /// <summary>
    /// A shapefile: one schema and one feature class, both named as the file (without extension);
    /// the fields are those of its .dbf table.
    /// </summary>
    public class ShapefileConnection : FileConnection
    {
        internal ConnectionMode mode;

        internal ShapefileConnection(ShapefileProvider provider)
        {
            this.Provider = provider;
        }

        private string ClassName
        {
            get { return Path.GetFileNameWithoutExtension(this.ConnectionFileName); }
        }

        public override void Open()
        {
            // A read-write connection may open a file that is not there yet: writing creates it.
            if (!File.Exists(this.ConnectionFileName) && this.mode != ConnectionMode.ReadWrite)
            {
                throw new FileNotFoundException(null, this.ConnectionFileName);
            }
            base.Open();
        }

        public override ReadOnlyCollection<FeatureSchema> GetSchemas()
        {
            // A file not there yet (opened to be written) holds no schema.
            return (File.Exists(this.ConnectionFileName) ? new List<FeatureSchema> { new FeatureSchema(this.ClassName) } : new List<FeatureSchema>()).AsReadOnly();
        }

        public override ReadOnlyCollection<FeatureClass> GetFeatureClasses(string schemaName)
        {
            FeatureClass featureClass = new FeatureClass(this.ClassName, string.Empty);
            featureClass.FeatureClassSrid = this.ReadSrid();
            return new List<FeatureClass> { featureClass }.AsReadOnly();
        }

        public override ReadOnlyCollection<Field> GetFeatureClassFields(string schemaName, string featureClassName)
        {
            using (ShapefileReader reader = EsriShapefile.OpenRead(this.ConnectionFileName))
            {
                return reader.Fields.Select(ToField).ToList().AsReadOnly();
            }
        }

        protected internal override FeatureReader CreateFeatureReader(string schemaName, string featureClassName, FeatureTableAdapter adapter)
        {
            List<Feature> features = new List<Feature>();
            FieldList fields;
            using (ShapefileReader reader = EsriShapefile.OpenRead(this.ConnectionFileName))
            {
                fields = new FieldList(reader.Fields.Select(ToField));
                while (reader.Read())
                {
                    Feature feature = new Feature(fields);
                    foreach (DbfField dbfField in reader.Fields)
                    {
                        try
                        {
                            feature.Properties[dbfField.Name].Value = dbfField.Value;
                        }
                        catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException || e is ArgumentException)
                        {
                            adapter.ReportWarning(new DataWarningException(e.Message, e));
                        }
                    }
                    feature.Geometry = Geometry.FromNts(reader.Geometry);
                    features.Add(feature);
                }
            }
            return new FeatureReader(features, fields);
        }

        /// <summary>
        /// Writes the whole table as the file (.shp, .shx, .dbf; the .prj is kept). The shape type is
        /// that of the first geometry, else the file's own.
        /// </summary>
        protected internal override void WriteFeatures(string schemaName, string featureClassName, FeatureTable table, FeatureTableAdapter adapter)
        {
            Feature first = table.FirstOrDefault(f => f.Geometry != null);
            ShapeType shapeType = first != null ? EsriShapefile.GetShapeType(first.Geometry.ToNts()) : EsriShapefile.GetShapeType(this.ConnectionFileName);
            ShapefileWriterOptions options = new ShapefileWriterOptions(shapeType);
            foreach (Field field in table.Fields)
            {
                AddDbfField(options, field);
            }
            long position = 0;
            using (ShapefileWriter writer = EsriShapefile.OpenWrite(this.ConnectionFileName, options))
            {
                foreach (Feature feature in table)
                {
                    writer.Geometry = feature.Geometry == null ? null : feature.Geometry.ToNts();
                    foreach (Field field in table.Fields)
                    {
                        writer.Fields[field.Name].Value = feature.Properties.ContainsProperty(field.Name) ? ToDbfValue(feature.Properties[field.Name].Value, field) : null;
                    }
                    writer.Write();
                    if (adapter.ReportUpdated(feature, position++, table.Count))
                    {
                        break;
                    }
                }
            }
            table.ChangesCount = 0;
        }

        private static Field ToField(DbfField dbfField)
        {
            DataType dataType;
            switch (dbfField.FieldType)
            {
                case DbfType.Character:
                    dataType = DataType.String;
                    break;
                case DbfType.Date:
                    dataType = DataType.DateTime;
                    break;
                case DbfType.Logical:
                    dataType = DataType.Boolean;
                    break;
                case DbfType.Numeric:
                    dataType = dbfField.NumericScale > 0 ? DataType.Double : dbfField.Length < 10 ? DataType.Int32 : DataType.Int64;
                    break;
                default:
                    dataType = DataType.Double;
                    break;
            }
            return new Field(dbfField.Name, dataType, dataType == DataType.String ? dbfField.Length : -1, null, false, true);
        }

        private static void AddDbfField(ShapefileWriterOptions options, Field field)
        {
            switch (field.DataType)
            {
                case DataType.Boolean:
                    options.AddLogicalField(field.Name);
                    break;
                case DataType.DateTime:
                    options.AddDateField(field.Name);
                    break;
                case DataType.Byte:
                case DataType.Int16:
                case DataType.Int32:
                    options.AddNumericInt32Field(field.Name);
                    break;
                case DataType.Int64:
                    options.AddNumericInt64Field(field.Name);
                    break;
                case DataType.Decimal:
                case DataType.Single:
                case DataType.Double:
                    options.AddNumericDoubleField(field.Name);
                    break;
                default:
                    options.AddCharacterField(field.Name, field.Length > 0 && field.Length <= 254 ? field.Length : 254);
                    break;
            }
        }

        /// <summary>The value in the type the .dbf field of the table field holds.</summary>
        private static object ToDbfValue(object value, Field field)
        {
            if (value == null)
            {
                return null;
            }
            switch (field.DataType)
            {
                case DataType.Boolean:
                    return Convert.ToBoolean(value, CultureInfo.InvariantCulture);
                case DataType.DateTime:
                    return Convert.ToDateTime(value, CultureInfo.InvariantCulture);
                case DataType.Byte:
                case DataType.Int16:
                case DataType.Int32:
                    return Convert.ToInt32(value, CultureInfo.InvariantCulture);
                case DataType.Int64:
                    return Convert.ToInt64(value, CultureInfo.InvariantCulture);
                case DataType.Decimal:
                case DataType.Single:
                case DataType.Double:
                    return Convert.ToDouble(value, CultureInfo.InvariantCulture);
                default:
                    return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
        }

        /// <summary>The EPSG code named in the .prj file (its last AUTHORITY, or WGS 84 by name); none without it.</summary>
        private SpatialReferenceId ReadSrid()
        {
            string prj = Path.ChangeExtension(this.ConnectionFileName, ".prj");
            if (!File.Exists(prj))
            {
                return default(SpatialReferenceId);
            }
            string wkt = File.ReadAllText(prj);
            MatchCollection codes = Regex.Matches(wkt, @"AUTHORITY\[\s*""EPSG""\s*,\s*""?(\d+)");
            if (codes.Count > 0)
            {
                return int.Parse(codes[codes.Count - 1].Groups[1].Value, CultureInfo.InvariantCulture);
            }
            return wkt.StartsWith("GEOGCS[\"GCS_WGS_1984\"", StringComparison.Ordinal) ? 4326 : default(SpatialReferenceId);
        }
    }
}
