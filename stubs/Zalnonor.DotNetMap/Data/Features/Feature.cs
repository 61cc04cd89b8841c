// Stand-in for the vendor's GIS library (Zalnonor.DotNetMap): features, their properties and value validations.
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using Zalnonor.DotNetMap.Geometries;

namespace Zalnonor.DotNetMap.Data.Features
{
    /// <summary>
    /// Each feature holds an ordered list of properties and an optional geometry. Every property is
    /// tied to a field, and that field converts any value written to it. ReplacePropertyValue uses
    /// TextMatcher to match and rewrite a property's text, checks the result with the field before
    /// writing it, and returns a FeaturePropertyValidation that records the feature's index in its
    /// table, or -1 when the feature has no table.
    /// </summary>
    public class FeatureProperty
    {
        private object value;

        public FeatureProperty(Field field)
        {
            this.Field = field;
            this.value = field.DefaultValue;
        }

        public FeatureProperty(Field field, object value) : this(field)
        {
            this.value = value;
        }

        public Field Field { get; }

        public string Name => this.Field.Name;

        public bool ReadOnly => this.Field.ReadOnly;

        /// <summary>
        /// The value; a value set is converted to the field's type, and one that doesn't fit throws.
        /// </summary>
        public object Value
        {
            get { return this.value; }
            set { this.value = this.Field.ConvertValue(value); }
        }

        public FeatureProperty Clone()
        {
            return new FeatureProperty(this.Field, this.value is ICloneable c ? c.Clone() : this.value);
        }

        public override string ToString()
        {
            return Convert.ToString(this.value, CultureInfo.CurrentCulture);
        }
    }

    public class FeaturePropertyCollection : Collection<FeatureProperty>
    {
        /// <summary>The property of that name (case-insensitive); a missing one throws KeyNotFoundException.</summary>
        public FeatureProperty this[string name]
        {
            get
            {
                FeatureProperty property = this.Find(name, true);
                if (property == null)
                {
                    throw new System.Collections.Generic.KeyNotFoundException(name);
                }
                return property;
            }
        }

        public bool ContainsProperty(string name)
        {
            return this.Find(name, true) != null;
        }

        public bool ContainsProperty(string name, bool ignoreCase)
        {
            return this.Find(name, ignoreCase) != null;
        }

        internal FeatureProperty Find(string name, bool ignoreCase)
        {
            foreach (FeatureProperty property in this)
            {
                if (string.Equals(property.Name, name, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal))
                {
                    return property;
                }
            }
            return null;
        }
    }

    public class Feature
    {
        public Feature()
        {
        }

        public Feature(FieldList fields)
        {
            foreach (Field field in fields)
            {
                this.Properties.Add(new FeatureProperty(field));
            }
        }

        public FeaturePropertyCollection Properties { get; } = new FeaturePropertyCollection();

        /// <summary>Properties the library and the program keep beside the data (not saved as fields).</summary>
        public FeaturePropertyCollection ExtendedProperties { get; } = new FeaturePropertyCollection();

        public Geometry Geometry { get; set; }

        /// <summary>The table that holds the feature (the last one it was added to).</summary>
        public FeatureTable Table { get; internal set; }

        public Feature Clone()
        {
            Feature feature = new Feature();
            foreach (FeatureProperty property in this.Properties)
            {
                feature.Properties.Add(property.Clone());
            }
            foreach (FeatureProperty property in this.ExtendedProperties)
            {
                feature.ExtendedProperties.Add(property.Clone());
            }
            feature.Geometry = this.Geometry == null ? null : this.Geometry.Clone();
            return feature;
        }

        /// <summary>
        /// Replaces the searched text in a property's value (the whole value with WholeValue) after checking
        /// that the result fits the field.
        /// </summary>
        public FeaturePropertyValidation ReplacePropertyValue(string propertyName, string oldValue, string newValue, FindOptions options)
        {
            FeatureProperty property = this.Properties[propertyName];
            string current = property.ToString();
            int index = this.Table == null ? -1 : this.Table.IndexOf(this);
            if (!TextMatcher.Matches(current, oldValue, options))
            {
                return new FeaturePropertyValidation(index, property.Name, property.Value, property.Value, ValidationResultEnum.Valid, null);
            }
            string replaced = TextMatcher.Replace(current, oldValue, newValue, options);
            object converted;
            string reason = property.Field.Validate(replaced, out converted);
            if (reason != null)
            {
                return new FeaturePropertyValidation(index, property.Name, property.Value, replaced, ValidationResultEnum.ValidationFailed, reason);
            }
            object old = property.Value;
            property.Value = converted;
            if (this.Table != null)
            {
                this.Table.ChangesCount++;
            }
            return new FeaturePropertyValidation(index, property.Name, old, converted, ValidationResultEnum.Valid, null);
        }
    }

    /// <summary>Text matching of find/replace.</summary>
    internal static class TextMatcher
    {
        internal static bool Matches(string value, string text, FindOptions options)
        {
            if (value == null || string.IsNullOrEmpty(text))
            {
                return false;
            }
            StringComparison comparison = (options & FindOptions.MatchCase) != 0 ? StringComparison.CurrentCulture : StringComparison.CurrentCultureIgnoreCase;
            if ((options & FindOptions.WholeValue) != 0)
            {
                return string.Equals(value, text, comparison);
            }
            return value.IndexOf(text, comparison) >= 0;
        }

        internal static string Replace(string value, string text, string replacement, FindOptions options)
        {
            if ((options & FindOptions.WholeValue) != 0)
            {
                return replacement;
            }
            StringComparison comparison = (options & FindOptions.MatchCase) != 0 ? StringComparison.CurrentCulture : StringComparison.CurrentCultureIgnoreCase;
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            int start = 0;
            int found;
            while ((found = value.IndexOf(text, start, comparison)) >= 0)
            {
                sb.Append(value, start, found - start).Append(replacement);
                start = found + text.Length;
            }
            return sb.Append(value, start, value.Length - start).ToString();
        }
    }

    public enum ValidationResultEnum
    {
        Valid = 0,
        WarningAdviced = 1,
        ValidationFailed = 2,
        /// <summary>An operation carried out (one value written).</summary>
        Group = 3
    }

    public class FeaturePropertyValidation
    {
        public FeaturePropertyValidation(int featureIndex, string fieldName, object oldValue, object newValue, ValidationResultEnum validationResult, string reason)
        {
            this.FeatureIndex = featureIndex;
            this.FieldName = fieldName;
            this.OldValue = oldValue;
            this.NewValue = newValue;
            this.ValidationResult = validationResult;
            this.Reason = reason;
        }

        public int FeatureIndex { get; }

        public string FieldName { get; }

        public object OldValue { get; }

        public object NewValue { get; }

        public ValidationResultEnum ValidationResult { get; }

        public string Reason { get; }
    }

    public class FeatureTablePropertyValidationCol : Collection<FeaturePropertyValidation>
    {
        public ReadOnlyCollection<FeaturePropertyValidation> GetValidationsByState(ValidationResultEnum state)
        {
            System.Collections.Generic.List<FeaturePropertyValidation> list = new System.Collections.Generic.List<FeaturePropertyValidation>();
            foreach (FeaturePropertyValidation validation in this)
            {
                if (validation.ValidationResult == state)
                {
                    list.Add(validation);
                }
            }
            return list.AsReadOnly();
        }

        public bool HasValidationErrors()
        {
            return this.GetValidationsByState(ValidationResultEnum.ValidationFailed).Count > 0;
        }
    }
}
