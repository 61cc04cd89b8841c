// Stand-in for the vendor's GIS library (Zalnonor.DotNetMap): event data and small enums of feature tables.
using System;
using System.Collections.ObjectModel;

namespace Zalnonor.DotNetMap.Data.Features
{
    /// <summary>Progress of a table operation; a handler sets Cancel to stop it.</summary>
    public class FeaturesProcessEventArgs : EventArgs
    {
        public FeaturesProcessEventArgs(string message, long totalCount, long currentPosition)
        {
            this.Message = message;
            this.TotalCount = totalCount;
            this.CurrentPosition = currentPosition;
        }

        public string Message { get; }

        public long TotalCount { get; }

        public long CurrentPosition { get; }

        public bool Cancel { get; set; }
    }

    /// <summary>One value checked or written by FeatureTable.ReplaceAllPropertyValues.</summary>
    public class ReplaceAllPropertyValuesEventArgs : EventArgs
    {
        public ReplaceAllPropertyValuesEventArgs(FeaturePropertyValidation validation, long totalCount, long currentPosition)
        {
            this.Validation = validation;
            this.TotalCount = totalCount;
            this.CurrentPosition = currentPosition;
        }

        public FeaturePropertyValidation Validation { get; }

        public long TotalCount { get; }

        public long CurrentPosition { get; }
    }

    /// <summary>
    /// Asks a listener for features (of a layer, by its id, or in a spatial reference system, by its SRID);
    /// the listener answers with SetSelected.
    /// </summary>
    public class FeaturesLoadedEventArgs : EventArgs
    {
        private ReadOnlyCollection<Feature> selected;

        public FeaturesLoadedEventArgs(Guid layerId)
        {
            this.LayerId = layerId;
        }

        public FeaturesLoadedEventArgs(int srid)
        {
            this.Srid = srid;
        }

        public Guid LayerId { get; }

        public int Srid { get; }

        public ReadOnlyCollection<Feature> Selected()
        {
            return this.selected;
        }

        public void SetSelected(ReadOnlyCollection<Feature> features)
        {
            this.selected = features;
        }
    }

    /// <summary>A sort of features by a field.</summary>
    public class SortEventArgs : EventArgs
    {
    }

    /// <summary>How the layers made by separating a layer are named.</summary>
    public enum SeparationMode
    {
        Value = 0,
        FieldValue = 1,
        LayerValue = 2,
        LayerFieldValue = 3
    }

    public enum OverlayMode
    {
        Intersection = 0,
        Union = 1,
        Difference = 2,
        SymmetricDifference = 3,
        Identity = 4
    }
}
