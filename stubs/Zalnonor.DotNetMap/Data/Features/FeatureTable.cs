// Stand-in for the vendor's GIS library (Zalnonor.DotNetMap): feature table (features, fields, find/replace).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using Zalnonor.DotNetMap.Data.Filters;
using Zalnonor.DotNetMap.Geometries;

namespace Zalnonor.DotNetMap.Data.Features
{
    /// <summary>A settable on/off state of a table.</summary>
    public class TableState
    {
        /// <summary>
        /// A table keeps its features in a list and its fields in Fields. Add brings each feature
        /// in line with those fields according to the processing mode: it copies values into a new
        /// feature, completes missing properties, or merges in the feature's own fields. Every
        /// addition, removal and written value is counted in ChangesCount, which Select and
        /// GetAsSelectableFeatureTable reset to zero on the tables they build. Select and the find
        /// methods walk the list in order. ReplaceAllPropertyValues validates every replacement
        /// first, then writes the ones that fit, pairing each pending write with a Valid entry by
        /// position. FeatureReader steps through a list and clones a feature only when it
        /// transforms that feature's geometry.
        /// </summary>
        public TableState(bool value)
        {
            this.Value = value;
        }

        public bool Value { get; set; }
    }

    public partial class FeatureTable : IEnumerable<Feature>
    {
        private readonly List<Feature> features = new List<Feature>();

        public FeatureTable()
        {
        }

        public FeatureTable(ReadOnlyCollection<Feature> features, FieldList fields, FieldProccessingMode mode)
        {
            this.AddFieldList(fields);
            this.Load(features, mode);
        }

        public event EventHandler<FeaturesProcessEventArgs> AnalysisFeatureProcessed;

        public event EventHandler<FeaturesProcessEventArgs> SelectFeatureProcessed;

        public event EventHandler<EventArgs> ReplaceAllPropertyValuesValidationStarted;

        public event EventHandler<ReplaceAllPropertyValuesEventArgs> ReplaceAllPropertyValuesItemValidated;

        public event EventHandler<EventArgs> ReplaceAllPropertyValuesValidationEnded;

        public event EventHandler<EventArgs> ReplaceAllPropertyValuesProcessStarted;

        public event EventHandler<ReplaceAllPropertyValuesEventArgs> ReplaceAllPropertyValuesItemProcessed;

        public event EventHandler<EventArgs> ReplaceAllPropertyValuesProcessEnded;

        public FieldList Fields { get; } = new FieldList();

        public int Count => this.features.Count;

        public Feature this[int index] => this.features[index];

        public SpatialReferenceId Srid { get; set; }

        /// <summary>The SRID of the source the table was read from (the same as Srid).</summary>
        public SpatialReferenceId SourceSrid
        {
            get { return this.Srid; }
            set { this.Srid = value; }
        }

        public TableState Editable { get; } = new TableState(true);

        /// <summary>Changes (features added or removed, values written) since the table was loaded.</summary>
        public int ChangesCount { get; set; }

        /// <summary>The box around all geometries, or null when there are none.</summary>
        public BoundingBox BBox
        {
            get
            {
                BoundingBox box = null;
                foreach (Feature feature in this.features)
                {
                    BoundingBox b = feature.Geometry == null ? null : feature.Geometry.BoundingBox;
                    if (b != null)
                    {
                        box = box == null ? b : box.Join(b);
                    }
                }
                return box;
            }
        }

        public IEnumerator<Feature> GetEnumerator()
        {
            return this.features.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        public int IndexOf(Feature feature)
        {
            return this.features.IndexOf(feature);
        }

        public ReadOnlyCollection<Feature> AsFeatureCol()
        {
            return this.features.AsReadOnly();
        }

        public void AddField(Field field)
        {
            if (this.Fields.GetFieldByName(field.Name) != null)
            {
                return;
            }
            this.Fields.Add(field);
            foreach (Feature feature in this.features)
            {
                if (!feature.Properties.ContainsProperty(field.Name))
                {
                    feature.Properties.Add(new FeatureProperty(field));
                }
            }
        }

        public void AddFieldList(IEnumerable<Field> fields)
        {
            foreach (Field field in fields)
            {
                this.AddField(field);
            }
        }

        /// <summary>Adds the feature itself (the table takes the feature's fields when it has none).</summary>
        public void Add(Feature feature)
        {
            this.Add(feature, FieldProccessingMode.Filter);
        }

        public void Add(Feature feature, FieldProccessingMode mode)
        {
            if (this.Fields.Count == 0)
            {
                this.AddFieldList(feature.Properties.Select(p => p.Field));
            }
            switch (mode)
            {
                case FieldProccessingMode.Copy:
                case FieldProccessingMode.RawOrDefaultIfInvalid:
                    feature = this.CopyToFields(feature, mode == FieldProccessingMode.RawOrDefaultIfInvalid);
                    break;
                case FieldProccessingMode.Merge:
                    this.AddFieldList(feature.Properties.Select(p => p.Field).ToList());
                    this.CompleteProperties(feature);
                    break;
                case FieldProccessingMode.Filter:
                    this.CompleteProperties(feature);
                    break;
            }
            // A feature only referenced (a selection, a split) keeps the table it belongs to.
            if (mode != FieldProccessingMode.LoadedByReference || feature.Table == null)
            {
                feature.Table = this;
            }
            this.features.Add(feature);
            this.ChangesCount++;
        }

        public bool Remove(Feature feature)
        {
            bool removed = this.features.Remove(feature);
            if (removed)
            {
                this.ChangesCount++;
            }
            return removed;
        }

        private void CompleteProperties(Feature feature)
        {
            foreach (Field field in this.Fields)
            {
                if (!feature.Properties.ContainsProperty(field.Name))
                {
                    feature.Properties.Add(new FeatureProperty(field));
                }
            }
        }

        private Feature CopyToFields(Feature source, bool defaultIfInvalid)
        {
            Feature copy = new Feature(this.Fields);
            foreach (FeatureProperty property in copy.Properties)
            {
                FeatureProperty from = source.Properties.Find(property.Name, true);
                if (from == null)
                {
                    continue;
                }
                try
                {
                    property.Value = from.Value;
                }
                catch (Exception ex) when (defaultIfInvalid && (ex is FormatException || ex is InvalidCastException || ex is OverflowException || ex is ArgumentException))
                {
                    property.Value = property.Field.DefaultValue;
                }
            }
            foreach (FeatureProperty property in source.ExtendedProperties)
            {
                copy.ExtendedProperties.Add(property.Clone());
            }
            copy.Geometry = source.Geometry == null ? null : source.Geometry.Clone();
            return copy;
        }

        public void Load(IEnumerable<Feature> features, FieldProccessingMode mode)
        {
            foreach (Feature feature in features)
            {
                this.Add(feature, mode);
            }
        }

        /// <summary>Adds every feature the reader gives (the features themselves).</summary>
        public void Load(FeatureReader reader)
        {
            while (reader.ReadNext())
            {
                this.Add(reader.Feature, FieldProccessingMode.Merge);
            }
        }

        public FeatureReader CreateFeatureReader()
        {
            return new FeatureReader(this.features, this.Fields);
        }

        /// <summary>A new empty table with the fields and the SRID of this one.</summary>
        internal FeatureTable CreateEmptyCopy()
        {
            FeatureTable table = new FeatureTable();
            table.AddFieldList(this.Fields);
            table.Srid = this.Srid;
            return table;
        }

        public void Sort(string fieldId, SortOrder order)
        {
            Comparison<Feature> comparison = (a, b) => CompareValues(a.Properties.Find(fieldId, true)?.Value, b.Properties.Find(fieldId, true)?.Value);
            List<Feature> sorted = this.features.OrderBy(f => f, Comparer<Feature>.Create(comparison)).ToList();
            if (order == SortOrder.Descending)
            {
                sorted.Reverse();
            }
            this.features.Clear();
            this.features.AddRange(sorted);
        }

        private static int CompareValues(object a, object b)
        {
            if (a == null || b == null)
            {
                return (a == null ? 0 : 1) - (b == null ? 0 : 1);
            }
            if (a.GetType() == b.GetType() && a is IComparable comparable)
            {
                return comparable.CompareTo(b);
            }
            return string.Compare(Convert.ToString(a, CultureInfo.CurrentCulture), Convert.ToString(b, CultureInfo.CurrentCulture), StringComparison.CurrentCulture);
        }

        /// <summary>
        /// The features the filter accepts, in a new table that holds the features themselves. Raises
        /// SelectFeatureProcessed for each feature; a handler's Cancel stops the selection and gives null.
        /// </summary>
        public FeatureTable Select(Filter filter, bool invert, bool copyFeatures)
        {
            FeatureTable result = this.CreateEmptyCopy();
            for (int i = 0; i < this.features.Count; i++)
            {
                if (this.Raise(this.SelectFeatureProcessed, i))
                {
                    return null;
                }
                Feature feature = this.features[i];
                if (filter.Evaluate(feature) != invert)
                {
                    result.Add(copyFeatures ? feature.Clone() : feature, FieldProccessingMode.LoadedByReference);
                }
            }
            result.ChangesCount = 0;
            return result;
        }

        /// <summary>Raises a progress event; true when a handler asked to cancel.</summary>
        internal bool Raise(EventHandler<FeaturesProcessEventArgs> handler, int position)
        {
            if (handler == null)
            {
                return false;
            }
            FeaturesProcessEventArgs e = new FeaturesProcessEventArgs(string.Empty, this.features.Count, position);
            handler(this, e);
            return e.Cancel;
        }

        /// <summary>The distinct values of a field as text; a feature without the field gives undefinedValue.</summary>
        public ReadOnlyCollection<string> GetPropertyValues(string fieldName, string tableName, string undefinedValue)
        {
            SortedSet<string> values = new SortedSet<string>(StringComparer.CurrentCulture);
            foreach (Feature feature in this.features)
            {
                FeatureProperty property = feature.Properties.Find(fieldName, true);
                values.Add(property == null ? undefinedValue : property.ToString());
            }
            return values.ToList().AsReadOnly();
        }

        /// <summary>The distinct geometry types of the features (those with a geometry).</summary>
        public ReadOnlyCollection<GeometryTypeEnum> GetGeometryValues()
        {
            return this.features.Where(f => f.Geometry != null).Select(f => f.Geometry.GeometryType).Distinct().OrderBy(t => t).ToList().AsReadOnly();
        }

        /// <summary>
        /// Writes one value into a field of every feature, once it is known to fit the field; otherwise
        /// nothing is written and the failed validation is returned.
        /// </summary>
        public FeaturePropertyValidation SetPropertyValue(string fieldName, string tableName, object value)
        {
            Field field = this.Fields.GetFieldByName(fieldName);
            object converted = null;
            string reason = field == null ? new KeyNotFoundException(fieldName).Message : field.Validate(value, out converted);
            if (reason != null)
            {
                return new FeaturePropertyValidation(-1, fieldName, null, value, ValidationResultEnum.ValidationFailed, reason);
            }
            foreach (Feature feature in this.features)
            {
                FeatureProperty property = feature.Properties.Find(fieldName, true);
                if (property == null)
                {
                    feature.Properties.Add(property = new FeatureProperty(field));
                }
                property.Value = converted;
            }
            this.ChangesCount += this.features.Count;
            return new FeaturePropertyValidation(-1, fieldName, null, converted, ValidationResultEnum.Valid, null);
        }

        public KeyValuePair<int, string> FindNextPropertyValue(string text, int startIndex, string startField, FindOptions options, bool forReplace)
        {
            return this.FindNextPropertyValue(this.Fields.Select(f => f.Name).ToList().AsReadOnly(), text, startIndex, startField, options, forReplace);
        }

        /// <summary>
        /// The next (feature index, field name) whose value matches the text, searching the given fields
        /// from the one after startField in feature startIndex (from its first field when startField is
        /// null); (-1, null) when there is none. A search for replacement passes over read-only fields.
        /// </summary>
        public KeyValuePair<int, string> FindNextPropertyValue(ReadOnlyCollection<string> fieldNames, string text, int startIndex, string startField, FindOptions options, bool forReplace)
        {
            List<Field> fields = this.Fields.Where(f => fieldNames.Contains(f.Name) && !(forReplace && f.ReadOnly)).ToList();
            int firstField = 0;
            if (startField != null)
            {
                firstField = fields.FindIndex(f => string.Equals(f.Name, startField, StringComparison.OrdinalIgnoreCase)) + 1;
            }
            for (int i = Math.Max(startIndex, 0); i < this.features.Count; i++)
            {
                for (int j = i == startIndex ? firstField : 0; j < fields.Count; j++)
                {
                    FeatureProperty property = this.features[i].Properties.Find(fields[j].Name, true);
                    if (property != null && TextMatcher.Matches(property.ToString(), text, options))
                    {
                        return new KeyValuePair<int, string>(i, fields[j].Name);
                    }
                }
            }
            return new KeyValuePair<int, string>(-1, null);
        }

        /// <summary>The index of the first feature from startIndex on whose field matches the text, or -1.</summary>
        public int FindNextPropertyValue(string fieldName, string text, int startIndex, FindOptions options)
        {
            for (int i = Math.Max(startIndex, 0); i < this.features.Count; i++)
            {
                FeatureProperty property = this.features[i].Properties.Find(fieldName, true);
                if (property != null && TextMatcher.Matches(property.ToString(), text, options))
                {
                    return i;
                }
            }
            return -1;
        }

        public FeatureTablePropertyValidationCol ReplaceAllPropertyValues(string oldValue, string newValue, FindOptions options, bool validateFirst)
        {
            return this.ReplaceAllPropertyValues(this.Fields.Select(f => f.Name).ToList().AsReadOnly(), oldValue, newValue, options, validateFirst);
        }

        public FeatureTablePropertyValidationCol ReplaceAllPropertyValues(string fieldName, string oldValue, string newValue, FindOptions options, bool validateFirst)
        {
            return this.ReplaceAllPropertyValues(new List<string> { fieldName }.AsReadOnly(), oldValue, newValue, options, validateFirst);
        }

        /// <summary>
        /// Replaces the text in every matching value of the given (writable) fields. First each new value is
        /// checked against its field (ItemValidated); with validateFirst, one failure stops the whole
        /// replacement. Then the values that fit are written (ItemProcessed), each one counted as a Group
        /// entry of the result.
        /// </summary>
        public FeatureTablePropertyValidationCol ReplaceAllPropertyValues(ReadOnlyCollection<string> fieldNames, string oldValue, string newValue, FindOptions options, bool validateFirst)
        {
            FeatureTablePropertyValidationCol result = new FeatureTablePropertyValidationCol();
            List<KeyValuePair<FeatureProperty, object>> writes = new List<KeyValuePair<FeatureProperty, object>>();
            List<Field> fields = this.Fields.Where(f => fieldNames.Contains(f.Name) && !f.ReadOnly).ToList();
            this.ReplaceAllPropertyValuesValidationStarted?.Invoke(this, EventArgs.Empty);
            for (int i = 0; i < this.features.Count; i++)
            {
                foreach (Field field in fields)
                {
                    FeatureProperty property = this.features[i].Properties.Find(field.Name, true);
                    string current = property == null ? null : property.ToString();
                    if (!TextMatcher.Matches(current, oldValue, options))
                    {
                        continue;
                    }
                    string replaced = TextMatcher.Replace(current, oldValue, newValue, options);
                    object converted;
                    string reason = property.Field.Validate(replaced, out converted);
                    FeaturePropertyValidation validation = new FeaturePropertyValidation(i, field.Name, property.Value, reason == null ? converted : replaced, reason == null ? ValidationResultEnum.Valid : ValidationResultEnum.ValidationFailed, reason);
                    result.Add(validation);
                    if (reason == null)
                    {
                        writes.Add(new KeyValuePair<FeatureProperty, object>(property, converted));
                    }
                    this.ReplaceAllPropertyValuesItemValidated?.Invoke(this, new ReplaceAllPropertyValuesEventArgs(validation, this.features.Count, i));
                }
            }
            this.ReplaceAllPropertyValuesValidationEnded?.Invoke(this, EventArgs.Empty);
            if (validateFirst && result.HasValidationErrors())
            {
                return result;
            }
            this.ReplaceAllPropertyValuesProcessStarted?.Invoke(this, EventArgs.Empty);
            List<FeaturePropertyValidation> valid = result.Where(v => v.ValidationResult == ValidationResultEnum.Valid).ToList();
            for (int k = 0; k < writes.Count; k++)
            {
                writes[k].Key.Value = writes[k].Value;
                this.ChangesCount++;
                FeaturePropertyValidation done = new FeaturePropertyValidation(valid[k].FeatureIndex, valid[k].FieldName, valid[k].OldValue, valid[k].NewValue, ValidationResultEnum.Group, null);
                result.Add(done);
                this.ReplaceAllPropertyValuesItemProcessed?.Invoke(this, new ReplaceAllPropertyValuesEventArgs(done, writes.Count, k));
            }
            this.ReplaceAllPropertyValuesProcessEnded?.Invoke(this, EventArgs.Empty);
            return result;
        }
    }

    /// <summary>A feature table whose features can be selected on a map.</summary>
    public class SelectableFeatureTable : FeatureTable
    {
        /// <summary>The table itself when it is selectable, else a selectable table holding its features; null stays null.</summary>
        public static SelectableFeatureTable GetAsSelectableFeatureTable(FeatureTable table)
        {
            if (table == null || table is SelectableFeatureTable)
            {
                return table as SelectableFeatureTable;
            }
            SelectableFeatureTable selectable = new SelectableFeatureTable();
            selectable.AddFieldList(table.Fields);
            selectable.Srid = table.Srid;
            selectable.Load(table.AsFeatureCol(), FieldProccessingMode.LoadedByReference);
            foreach (Feature feature in selectable)
            {
                feature.Table = selectable;
            }
            selectable.ChangesCount = 0;
            return selectable;
        }
    }

    /// <summary>Reads the features of a table one by one, optionally transformed to another reference system.</summary>
    public class FeatureReader
    {
        private readonly IList<Feature> features;
        private int position = -1;
        private CS.CoordinateOperations.CoordinateTransformation transformation;
        private CS.CoordinateReferenceSystem sourceCrs;
        private CS.CoordinateReferenceSystem targetCrs;

        public FeatureReader(IList<Feature> features, FieldList fields)
        {
            this.features = features;
            this.Fields = fields;
        }

        public FieldList Fields { get; }

        /// <summary>The current feature (a transformed copy when a transformation is set).</summary>
        public Feature Feature { get; private set; }

        public bool Cancel { get; set; }

        public void SetCRStransformation(CS.CoordinateOperations.CoordinateTransformation transformation, CS.CoordinateReferenceSystem sourceCrs, CS.CoordinateReferenceSystem targetCrs)
        {
            this.transformation = transformation;
            this.sourceCrs = sourceCrs;
            this.targetCrs = targetCrs;
        }

        public bool ReadNext()
        {
            if (this.Cancel || ++this.position >= this.features.Count)
            {
                this.Feature = null;
                return false;
            }
            this.Feature = this.features[this.position];
            if (this.transformation != null && this.Feature.Geometry != null)
            {
                this.Feature = this.Feature.Clone();
                this.Feature.Geometry = this.transformation.ApplyTransformationGeometry(this.Feature.Geometry, this.sourceCrs, this.targetCrs);
            }
            return true;
        }
    }
}
