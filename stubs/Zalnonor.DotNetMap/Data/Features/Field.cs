// Stand-in for the vendor's GIS library (Zalnonor.DotNetMap): fields, field lists and their data types.
using System;
using System.Collections.ObjectModel;
using System.Globalization;

namespace Zalnonor.DotNetMap.Data.Features
{
    public enum DataType
    {
        Unknown = 0,
        Boolean = 1,
        Byte = 2,
        DateTime = 3,
        Decimal = 4,
        Int16 = 5,
        Int64 = 6,
        Int32 = 7,
        Single = 8,
        Double = 9,
        String = 10,
        Guid = 11,
        Binary = 12
    }

    public enum FieldProccessingMode
    {
        /// <summary>The feature is copied into the table's fields; values that don't fit raise an error.</summary>
        Copy = 0,
        /// <summary>The feature's fields missing in the table are added to it; the feature itself is kept.</summary>
        Merge = 1,
        /// <summary>The feature itself is kept and given the table's fields it lacks.</summary>
        Filter = 2,
        /// <summary>The feature itself is kept as it is.</summary>
        LoadedByReference = 3,
        /// <summary>The feature is copied into the table's fields; values that don't fit take the field's default.</summary>
        RawOrDefaultIfInvalid = 4
    }

    public enum SortOrder
    {
        Ascending = 0,
        Descending = 1
    }

    [Flags]
    public enum FindOptions
    {
        None = 0,
        MatchCase = 1,
        WholeValue = 2
    }

    public class Field
    {
        public Field(string name, DataType dataType, int length, object defaultValue, bool readOnly, bool allowNull)
        {
            this.Name = name;
            this.DataType = dataType;
            this.Length = length;
            this.DefaultValue = defaultValue;
            this.ReadOnly = readOnly;
            this.AllowNull = allowNull;
        }

        public string Name { get; set; }

        public string Id => this.Name;

        public string TableName { get; set; }

        public DataType DataType { get; set; }

        /// <summary>Maximum length of a text value; 0 or less means no limit.</summary>
        public int Length { get; set; }

        public object DefaultValue { get; set; }

        public bool ReadOnly { get; set; }

        public bool AllowNull { get; set; }

        public Type ClrType
        {
            get
            {
                switch (this.DataType)
                {
                    case DataType.Boolean: return typeof(bool);
                    case DataType.Byte: return typeof(byte);
                    case DataType.DateTime: return typeof(DateTime);
                    case DataType.Decimal: return typeof(decimal);
                    case DataType.Int16: return typeof(short);
                    case DataType.Int64: return typeof(long);
                    case DataType.Int32: return typeof(int);
                    case DataType.Single: return typeof(float);
                    case DataType.Double: return typeof(double);
                    case DataType.Guid: return typeof(Guid);
                    case DataType.Binary: return typeof(byte[]);
                    case DataType.String: return typeof(string);
                    default: return typeof(object);
                }
            }
        }

        /// <summary>
        /// Converts a value to this field's type (text is read in the current culture, then the invariant one).
        /// Throws when the value doesn't fit the field.
        /// </summary>
        public object ConvertValue(object value)
        {
            if (value == null || value is DBNull)
            {
                return null;
            }
            Type type = this.ClrType;
            if (type == typeof(object) || type.IsInstanceOfType(value))
            {
                return this.CheckLength(value);
            }
            if (type == typeof(string))
            {
                return this.CheckLength(Convert.ToString(value, CultureInfo.CurrentCulture));
            }
            if (type == typeof(Guid))
            {
                return new Guid(Convert.ToString(value, CultureInfo.InvariantCulture));
            }
            string text = value as string;
            if (text != null)
            {
                text = text.Trim();
                if (text.Length == 0)
                {
                    return null;
                }
                try
                {
                    return Convert.ChangeType(text, type, CultureInfo.CurrentCulture);
                }
                catch (FormatException)
                {
                    return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
                }
            }
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        private object CheckLength(object value)
        {
            string text = value as string;
            if (text != null && this.Length > 0 && text.Length > this.Length)
            {
                throw new ArgumentOutOfRangeException(this.Name, text, null);
            }
            return value;
        }

        /// <summary>
        /// The reason why the value can't go into this field, or null when it can.
        /// </summary>
        public string Validate(object value, out object converted)
        {
            converted = null;
            if (this.ReadOnly)
            {
                return new FieldAccessException(this.Name).Message;
            }
            try
            {
                converted = this.ConvertValue(value);
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException || ex is ArgumentException)
            {
                return ex.Message;
            }
            return null;
        }
    }

    public class FieldList : Collection<Field>
    {
        public FieldList()
        {
        }

        public FieldList(System.Collections.Generic.IEnumerable<Field> fields)
        {
            foreach (Field field in fields)
            {
                this.Add(field);
            }
        }

        /// <summary>The field of that name (case-insensitive), or null.</summary>
        public Field GetFieldByName(string name)
        {
            foreach (Field field in this)
            {
                if (string.Equals(field.Name, name, StringComparison.OrdinalIgnoreCase))
                {
                    return field;
                }
            }
            return null;
        }
    }

    /// <summary>
    /// A schema of a data source. The provider part of the library adds its feature classes in another part of this class.
    /// </summary>
    public partial class FeatureSchema
    {
        public FeatureSchema(string name)
        {
            this.Name = name;
        }

        public string Name { get; set; }
    }
}
