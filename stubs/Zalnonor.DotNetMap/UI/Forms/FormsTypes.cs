// Stand-in for the vendor's GIS library (Zalnonor.DotNetMap): map control modes, selection methods and form event types.
using System;
using System.Collections.ObjectModel;

namespace Zalnonor.DotNetMap.UI.Forms
{
    /// <summary>What a mouse gesture on the map does.</summary>
    public enum MapControlModes
    {
        Default,
        Pan,
        ZoomIn,
        ZoomOut,
        Identify,
        Select
    }

    /// <summary>How a selection rectangle is drawn: by dragging, or by two clicks at its corners.</summary>
    public enum MapControlSelectionMethods
    {
        Drag,
        Click
    }

    /// <summary>What the layer tree lists.</summary>
    public enum LayerTreeType
    {
        Priority,
        Legend
    }

    /// <summary>Asks for the distinct values of a field of a table (all tables when TableName is empty).</summary>
    public class FieldValuesRequestedArgs : EventArgs
    {
        public FieldValuesRequestedArgs(string tableName, string fieldName)
        {
            this.TableName = tableName;
            this.FieldName = fieldName;
        }

        public string TableName { get; private set; }

        public string FieldName { get; private set; }

        public ReadOnlyCollection<object> Values { get; set; }
    }
}

namespace Zalnonor.DotNetMap.UI.DataSources
{
    /// <summary>A message raised while a data source's connection is being checked.</summary>
    public class DataSourceValidatingEventArgs : EventArgs
    {
        public DataSourceValidatingEventArgs(string message)
        {
            this.Message = message;
        }

        public string Message { get; private set; }
    }
}
