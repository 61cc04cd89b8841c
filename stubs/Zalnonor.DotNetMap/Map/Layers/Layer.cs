// Stand-in for the vendor's GIS library (Zalnonor.DotNetMap): map layers (base, render and feature layers).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Zalnonor.DotNetMap.Data.Features;
using Zalnonor.DotNetMap.Data.Providers;
using Zalnonor.DotNetMap.CS;
using Zalnonor.DotNetMap.CS.CoordinateOperations;
using Zalnonor.DotNetMap.Geometries;
using Nts = NetTopologySuite.Geometries;

namespace Zalnonor.DotNetMap.Map.Layers
{
    public class LayerEventArgs : EventArgs
    {
        public LayerEventArgs(Layer layer)
        {
            this.Layer = layer;
        }

        public Layer Layer { get; set; }
    }

    /// <summary>A layer of a map: identity, name and the flags the layer tree shows.</summary>
    public abstract class Layer : IDisposable
    {
        private string name;
        private bool visible = true;

        protected Layer(string name, Guid id)
        {
            this.name = name;
            this.Id = id;
            this.Active = true;
            this.ShowInLegendLabel = true;
        }

        public event EventHandler NameChanged;

        public event EventHandler DescriptionChanged;

        /// <summary>Raised with a CancelEventArgs before the visibility changes; setting Cancel keeps it.</summary>
        public event EventHandler VisibilityChanging;

        public event EventHandler VisibilityChanged;

        public Guid Id { get; private set; }

        public bool Active { get; set; }

        public bool ShowInLegendLabel { get; set; }

        public bool IsDisposed { get; private set; }

        public string Name
        {
            get { return this.name; }
            set
            {
                if (this.name != value)
                {
                    this.name = value;
                    this.NameChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public bool Visible
        {
            get { return this.visible; }
            set
            {
                if (this.visible == value)
                {
                    return;
                }
                CancelEventArgs e = new CancelEventArgs();
                this.VisibilityChanging?.Invoke(this, e);
                if (!e.Cancel)
                {
                    this.visible = value;
                    this.VisibilityChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public override string ToString()
        {
            return this.name;
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            this.IsDisposed = true;
        }
    }

    /// <summary>A layer the map draws: its drawing order, extent, scale range and reference systems.</summary>
    public abstract class RenderLayer : Layer
    {
        protected RenderLayer(string name, Guid id) : base(name, id)
        {
        }

        public event EventHandler PriorityChanged;

        private int priority;
        private CoordinateTransformation renderTransformation;

        /// <summary>The layers of the map the layer was last added to.</summary>
        internal LayerCollection Owner { get; set; }

        /// <summary>
        /// The place in the drawing order (lowest first). Set on a layer of a map, the layer moves
        /// there: the map's render layers from that place to its old one shift by one.
        /// </summary>
        public int Priority
        {
            get { return this.priority; }
            set
            {
                if (this.priority != value)
                {
                    LayerCollection map = this.Owner != null && this.Owner.Contains(this) ? this.Owner : null;
                    foreach (RenderLayer other in map == null ? Enumerable.Empty<RenderLayer>() : map.OfType<RenderLayer>())
                    {
                        if (value < this.priority ? other.priority >= value && other.priority < this.priority : other.priority > this.priority && other.priority <= value)
                        {
                            other.priority += value < this.priority ? 1 : -1;
                        }
                    }
                    this.priority = value;
                    this.PriorityChanged?.Invoke(this, EventArgs.Empty);
                    map?.OnChanged();
                }
            }
        }

        /// <summary>The extent of the layer's data, or null when it has none.</summary>
        public abstract BoundingBox BBox { get; }

        public string ConnectionString { get; set; }

        public int SourceSridCode { get; set; }

        public int RenderSridCode { get; set; }

        public int RenderTransformationCode { get; set; }

        public int MapSridCode { get; set; }

        /// <summary>The smallest scale denominator at which the layer is drawn; 0 for no limit.</summary>
        public double MinDisplayScale { get; set; }

        /// <summary>The largest scale denominator at which the layer is drawn; 0 for no limit.</summary>
        public double MaxDisplayScale { get; set; }

        /// <summary>
        /// The box, given in the layer's source reference system (SourceSridCode), in the system
        /// it is drawn in (RenderSridCode): the box around the transformed box. A copy when the
        /// codes are equal or unset; null stays null.
        /// </summary>
        public BoundingBox GetRenderBoundingBox(BoundingBox box)
        {
            CoordinateTransformation transformation = this.GetRenderTransformation();
            if (box == null || transformation == null)
            {
                return box == null ? null : box.Clone();
            }
            Nts.Geometry area = Geometry.Factory.ToGeometry(new Nts.Envelope(box.XMin, box.XMax, box.YMin, box.YMax));
            double step = Math.Max(box.Width, box.Height) / 16;
            Nts.Envelope envelope = this.ToRender(step > 0 ? NetTopologySuite.Densify.Densifier.Densify(area, step) : area).EnvelopeInternal;
            return envelope.IsNull ? null : new BoundingBox(envelope.MinX, envelope.MinY, envelope.MaxX, envelope.MaxY);
        }

        /// <summary>The geometry as drawn: transformed from SourceSridCode to RenderSridCode when they differ.</summary>
        public Nts.Geometry ToRender(Nts.Geometry geometry)
        {
            CoordinateTransformation transformation = this.GetRenderTransformation();
            return transformation == null || geometry == null ? geometry : transformation.Transform(geometry);
        }

        private CoordinateTransformation GetRenderTransformation()
        {
            if (this.SourceSridCode <= 0 || this.RenderSridCode <= 0 || this.SourceSridCode == this.RenderSridCode)
            {
                return null;
            }
            if (this.renderTransformation == null || this.renderTransformation.Source.Code != this.SourceSridCode || this.renderTransformation.Target.Code != this.RenderSridCode)
            {
                CoordinateReferenceSystem source = CoordinateReferenceSystemCollection.GetCrs(this.SourceSridCode);
                CoordinateReferenceSystem target = CoordinateReferenceSystemCollection.GetCrs(this.RenderSridCode);
                this.renderTransformation = source == null || target == null ? null : CoordinateTransformationCollection.GetTransformation(source, target);
            }
            return this.renderTransformation;
        }

        /// <summary>Whether the layer is drawn at the given scale denominator.</summary>
        public bool IsVisibleAtScale(double scale)
        {
            return (this.MinDisplayScale <= 0 || scale >= this.MinDisplayScale) && (this.MaxDisplayScale <= 0 || scale <= this.MaxDisplayScale);
        }
    }

    /// <summary>A layer drawn from a table of features, loaded from a connection or given in memory.</summary>
    public abstract class FeatureLayer : RenderLayer
    {
        private static readonly List<WeakReference<FeatureLayer>> liveLayers = new List<WeakReference<FeatureLayer>>();

        private SelectableFeatureTable featureTable;
        private SpatialReferenceId srid;
        private bool selectable;

        protected FeatureLayer(string name, Guid id, SelectableFeatureTable table) : base(name, id)
        {
            this.featureTable = table ?? new SelectableFeatureTable();
            lock (liveLayers)
            {
                liveLayers.RemoveAll(w => !w.TryGetTarget(out FeatureLayer l) || l.IsDisposed);
                liveLayers.Add(new WeakReference<FeatureLayer>(this));
            }
        }

        protected FeatureLayer(string name, Guid id, Connection connection, string schemaName, string featureClassName) : this(name, id, (SelectableFeatureTable)null)
        {
            this.Connection = connection;
            this.SchemaName = schemaName;
            this.FeatureClassName = featureClassName;
        }

        public event EventHandler SelectableChanged;

        public event EventHandler SridChanged;

        public event EventHandler BeginLoading;

        public event EventHandler<FeatureProcessedEventArgs> FeatureLoaded;

        public event EventHandler EndLoading;

        public event EventHandler<WarningExceptionThrownEventArgs> WarningExceptionThrown;

        public event EventHandler<StepStartedEventArgs> StepStarted;

        public Connection Connection { get; private set; }

        public string SchemaName { get; private set; }

        public string FeatureClassName { get; private set; }

        public bool UpdateByView { get; set; }

        /// <summary>True when the last LoadData was cancelled.</summary>
        public bool CancelLoadingFeatures { get; set; }

        public SelectableFeatureTable FeatureTable
        {
            get { return this.featureTable; }
            set { this.featureTable = value; }
        }

        public SpatialReferenceId Srid
        {
            get { return this.srid; }
            set
            {
                this.srid = value;
                this.SridChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public bool Selectable
        {
            get { return this.selectable; }
            set
            {
                if (this.selectable != value)
                {
                    this.selectable = value;
                    this.SelectableChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public override BoundingBox BBox
        {
            get { return this.featureTable == null ? null : this.featureTable.BBox; }
        }

        /// <summary>
        /// Fills the layer's table from its connection (a layer without connection keeps its
        /// table), relaying the adapter's events. The whole feature class is read; extent only
        /// names the view the map shows.
        /// </summary>
        public virtual void LoadData(BoundingBox extent)
        {
            this.CancelLoadingFeatures = false;
            if (this.Connection == null)
            {
                return;
            }
            FeatureTableAdapter adapter = this.Connection.CreateFeatureTableAdapter(this.SchemaName, this.FeatureClassName);
            SelectableFeatureTable table = new SelectableFeatureTable();
            adapter.BeginFilling += this.OnBeginFilling;
            adapter.FillFeatureProcessed += this.OnFillFeatureProcessed;
            adapter.EndFilling += this.OnEndFilling;
            adapter.WarningExceptionThrown += this.OnWarning;
            adapter.StepStarted += this.OnStepStarted;
            try
            {
                adapter.Fill(table);
            }
            finally
            {
                adapter.BeginFilling -= this.OnBeginFilling;
                adapter.FillFeatureProcessed -= this.OnFillFeatureProcessed;
                adapter.EndFilling -= this.OnEndFilling;
                adapter.WarningExceptionThrown -= this.OnWarning;
                adapter.StepStarted -= this.OnStepStarted;
            }
            this.CancelLoadingFeatures = adapter.Cancel;
            this.featureTable = table;
        }

        private void OnBeginFilling(object sender, EventArgs e)
        {
            this.BeginLoading?.Invoke(this, e);
        }

        private void OnFillFeatureProcessed(object sender, FeatureProcessedEventArgs e)
        {
            this.FeatureLoaded?.Invoke(this, e);
        }

        private void OnEndFilling(object sender, EventArgs e)
        {
            this.EndLoading?.Invoke(this, e);
        }

        private void OnWarning(object sender, WarningExceptionThrownEventArgs e)
        {
            this.WarningExceptionThrown?.Invoke(this, e);
        }

        private void OnStepStarted(object sender, StepStartedEventArgs e)
        {
            this.StepStarted?.Invoke(this, e);
        }

        /// <summary>The name of each layer with the fields of its table, in the given order.</summary>
        public static List<KeyValuePair<string, FieldList>> LayerNamesAndFields(IEnumerable<FeatureLayer> layers)
        {
            List<KeyValuePair<string, FieldList>> list = new List<KeyValuePair<string, FieldList>>();
            foreach (FeatureLayer layer in layers)
            {
                list.Add(new KeyValuePair<string, FieldList>(layer.Name, layer.FeatureTable.Fields));
            }
            return list;
        }

        /// <summary>The live layer whose table holds the feature, or null.</summary>
        internal static FeatureLayer FindLayerOf(Feature feature)
        {
            lock (liveLayers)
            {
                foreach (WeakReference<FeatureLayer> reference in liveLayers)
                {
                    if (reference.TryGetTarget(out FeatureLayer layer) && !layer.IsDisposed && layer.featureTable != null && layer.featureTable.IndexOf(feature) >= 0)
                    {
                        return layer;
                    }
                }
            }
            return null;
        }
    }
}
