// Stand-in for the vendor's GIS library (Zalnonor.DotNetMap): events about the features of a layer.
using System;
using System.Collections.ObjectModel;
using Zalnonor.Common;
using Zalnonor.DotNetMap.Data.Features;

namespace Zalnonor.DotNetMap.Map.Layers
{
    /// <summary>A selection worked out for a layer, and how it joins the current one.</summary>
    public class SelectionCalculatedEventArgs : EventArgs
    {
        public SelectionCalculatedEventArgs(ReadOnlyCollection<Feature> features, SelectModes selectMode, FeatureLayer layer)
        {
            this.Features = features;
            this.SelectMode = selectMode;
        }

        public ReadOnlyCollection<Feature> Features { get; private set; }

        public SelectModes SelectMode { get; private set; }
    }
}
