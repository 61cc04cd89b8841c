using System;
using System.Collections.ObjectModel;
using Zalnonor.DotNetMap.Map.Layers;

/// <summary>
/// Announces a match of the find dialog: the layer, the feature's index in its table and the field.
/// </summary>
internal sealed class PropertyValueFoundEventArgs : EventArgs
{
    internal PropertyValueFoundEventArgs(FeatureLayer layer, int index, string fieldName)
    {
        this.Layer = layer;
        this.Index = index;
        this.FieldName = fieldName;
    }

    internal FeatureLayer Layer { get; private set; }

    internal int Index { get; private set; }

    internal string FieldName { get; private set; }
}

/// <summary>
/// Asks the host for the names of a layer's fields that the search goes through; the host answers
/// with SetFields.
/// </summary>
internal sealed class FieldsRequestEventArgs : EventArgs
{
    private ReadOnlyCollection<string> fields;

    internal FieldsRequestEventArgs(FeatureLayer layer)
    {
        this.Layer = layer;
    }

    internal FeatureLayer Layer { get; private set; }

    internal ReadOnlyCollection<string> GetFields()
    {
        return this.fields;
    }

    internal void SetFields(ReadOnlyCollection<string> value)
    {
        this.fields = value;
    }
}
