/*
 * Turns one feature or a list of features into a flat dictionary of PropertyElement values for the
 * properties dock. Every key is built by Add from General, a section and an item name joined by
 * the property separator, so entries group by section. FeatureListInformation counts the features
 * in total and per layer. FeatureInformation, built on one feature, instead lists its layer,
 * geometry type, field values and, optionally, its extended properties. Both find a feature's
 * layer through LayerName, which reads the property named by LayerIdField and maps it through
 * LayerIdNameTable.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using Zalnonor.DotNetMap.Data.Features;
using Zalnonor.SpatialManager.WinApp.Properties;

namespace Zalnonor.SpatialManager.Common.Information
{
    /// <summary>
    /// The properties of selected features for the properties dock: the field values of one feature,
    /// or the count of several and their count per layer. LayerIdField names the extended property holding
    /// a feature's layer id, shown as the layer's name through LayerIdNameTable.
    /// </summary>
    public class FeatureListInformation
    {
        private readonly ReadOnlyCollection<Feature> features;

        public FeatureListInformation(ReadOnlyCollection<Feature> features)
        {
            this.features = features;
        }

        public bool IncludeType { get; set; }

        public string LayerIdField { get; set; }

        public Dictionary<string, string> LayerIdNameTable { get; set; }

        public ObjectsReferences References { get; set; }

        public virtual Dictionary<string, PropertyElement> SelectionInfo
        {
            get
            {
                // A new dictionary is built on every read, so each caller gets a fresh snapshot.
                Dictionary<string, PropertyElement> info = new Dictionary<string, PropertyElement>();
                Add(info, Resources.strSelection, Resources.strFeatures, this.features.Count.ToString(CultureInfo.CurrentCulture));
                // Features whose layer can't be found add to the total only. For example, three
                // features, two whose layer id "4" maps to "Roads" and one without the id
                // property, give Features 3 and Roads 2.
                Dictionary<string, int> perLayer = new Dictionary<string, int>();
                foreach (Feature feature in this.features)
                {
                    string layer = this.LayerName(feature);
                    if (layer != null)
                    {
                        int count;
                        // TryGetValue leaves count at 0 for a layer not yet seen, so the first
                        // feature of a layer stores 1.
                        perLayer.TryGetValue(layer, out count);
                        perLayer[layer] = count + 1;
                    }
                }
                foreach (KeyValuePair<string, int> layer in perLayer)
                {
                    Add(info, Resources.strLayer, layer.Key, layer.Value.ToString(CultureInfo.CurrentCulture));
                }
                return info;
            }
        }

        protected string LayerName(Feature feature)
        {
            // Returns null, and so no layer entry, when no id field is set or the feature lacks
            // that property.
            if (string.IsNullOrEmpty(this.LayerIdField) || !feature.ExtendedProperties.ContainsProperty(this.LayerIdField))
            {
                return null;
            }
            // The id is formatted with the invariant culture, so its text, and the lookup below,
            // don't change with the user's culture.
            string id = Convert.ToString(feature.ExtendedProperties[this.LayerIdField].Value, CultureInfo.InvariantCulture);
            string name;
            // Falls back to the raw id when there is no table or the id has no entry in it.
            return this.LayerIdNameTable != null && this.LayerIdNameTable.TryGetValue(id, out name) ? name : id;
        }

        protected static void Add(Dictionary<string, PropertyElement> info, string section, string name, string value)
        {
            // The indexer overwrites, so two items with the same section and name keep only the
            // last value.
            info[Texts.General + Texts.PropertySeparator + section + Texts.PropertySeparator + name] = new PropertyElement(value);
        }
    }

    public class FeatureInformation : FeatureListInformation
    {
        private readonly Feature feature;

        public FeatureInformation(Feature feature) : base(new List<Feature> { feature }.AsReadOnly())
        {
            this.feature = feature;
        }

        public bool IncludeExtendedProperties { get; set; }

        public override Dictionary<string, PropertyElement> SelectionInfo
        {
            get
            {
                // Unlike the base, no counts are listed; only this one feature's data appears.
                Dictionary<string, PropertyElement> info = new Dictionary<string, PropertyElement>();
                string layer = this.LayerName(this.feature);
                if (layer != null)
                {
                    Add(info, Resources.strGeneral, Resources.strLayer, layer);
                }
                // The localized geometry type is shown only when IncludeType is set and the
                // feature has a geometry.
                if (this.IncludeType && this.feature.Geometry != null)
                {
                    Add(info, Resources.strGeometry, Resources.strType, Zalnonor.DotNetMap.Geometries.Utilities.Localization.GeometryTypeEnumLocalization(this.feature.Geometry.GeometryType));
                }
                foreach (FeatureProperty property in this.feature.Properties)
                {
                    // Field values use the current culture, as the user reads them.
                    Add(info, Resources.strFields, property.Name, Convert.ToString(property.Value, CultureInfo.CurrentCulture));
                }
                if (this.IncludeExtendedProperties)
                {
                    foreach (FeatureProperty property in this.feature.ExtendedProperties)
                    {
                        // The layer id property is skipped because it already shows as the layer
                        // entry.
                        if (property.Name != this.LayerIdField)
                        {
                            Add(info, Resources.strProperties, property.Name, Convert.ToString(property.Value, CultureInfo.CurrentCulture));
                        }
                    }
                }
                return info;
            }
        }
    }
}
