using System;
using System.Collections.Generic;

namespace Zalnonor.SpatialManager.Common.Information
{
    /// <summary>
    /// An object whose properties the properties dock shows: Info keys are paths joined by
    /// PropertyElement.PropertyDelimiter (group, section, name).
    /// </summary>
    public interface IObjectInformation
    {
        Dictionary<string, PropertyElement> Info { get; }

        string Title { get; }

        event EventHandler ShowMyInfo;

        event EventHandler UpdateMyInfo;

        void PreloadInfo();
    }

    /// <summary>One shown property value.</summary>
    public class PropertyElement
    {
        public const string PropertyDelimiter = "|";

        public PropertyElement(string value)
        {
            this.Value = value;
        }

        public string Value { get; private set; }
    }

    /// <summary>The fixed parts of the property paths (placeholders, no decoded text).</summary>
    public static class Texts
    {
        public const string PropertySeparator = PropertyElement.PropertyDelimiter;
        public const string General = "#Texts.General";
        public const string Xmin = "#Texts.Xmin";
        public const string Ymin = "#Texts.Ymin";
        public const string Xmax = "#Texts.Xmax";
        public const string Ymax = "#Texts.Ymax";
        public const string P_IM_MAP_ID = "#Texts.P_IM_MAP_ID";
    }
}
