// Stand-in for the vendor's GIS library (Zalnonor.DotNetMap): map selection events.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Zalnonor.DotNetMap.Data.Features;

namespace Zalnonor.DotNetMap.Map.Selection
{
    public class SelectionChangedEventArgs : EventArgs
    {
        public SelectionChangedEventArgs(IList<Feature> explicitlySelectedFeatures, bool controlSelection)
        {
            this.ExplicitlySelectedFeatures = new ReadOnlyCollection<Feature>(explicitlySelectedFeatures);
            this.ControlSelection = controlSelection;
        }

        /// <summary>The features the user or the caller picked (not the whole selection).</summary>
        public ReadOnlyCollection<Feature> ExplicitlySelectedFeatures { get; private set; }

        /// <summary>True when the selection was made on the map control rather than by code.</summary>
        public bool ControlSelection { get; private set; }
    }
}
