// Stand-in for the vendor's GIS library (Zalnonor.DotNetMap): the map control, a plain GDI+ drawing of the layers.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using Zalnonor.Common;
using Zalnonor.DotNetMap.Data.Features;
using Zalnonor.DotNetMap.Geometries;
using Zalnonor.DotNetMap.Map.Layers;
using Zalnonor.DotNetMap.Map.Layers.Styles;
using Zalnonor.DotNetMap.Map.Selection;
using Zalnonor.DotNetMap.UI.Forms;
using Nts = NetTopologySuite.Geometries;
using Point = System.Drawing.Point;

namespace Zalnonor.DotNetMap.UI
{
    /// <summary>
    /// Shows the visible render layers, bottom (lowest priority) first, in the current extent:
    /// tiles layers as their images, vector layers' features with their style, the selection on
    /// top. The mouse zooms, pans, selects (click or rectangle) and identifies (a click) by Mode.
    /// </summary>
    public class MapControl : Control
    {
        private const int ClickTolerance = 3;
        private readonly List<Feature> selection = new List<Feature>();
        private double centerX;
        private double centerY;
        private double unitsPerPixel = 1.0;
        private Point? dragStart;
        private Point dragNow;
        private Point? clickAnchor;
        private Size? renderSize;

        public MapControl()
        {
            this.SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
            this.BackColor = Color.White;
            this.Layers = new LayerCollection();
            this.Layers.Changed += (s, e) =>
            {
                this.LayersChanged?.Invoke(this, EventArgs.Empty);
                this.Invalidate();
            };
        }

        public event EventHandler ExtentChanged;

        public event EventHandler LayersChanged;

        public event EventHandler ModeChanged;

        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        public LayerCollection Layers { get; private set; }

        private MapControlModes mode;

        public MapControlModes Mode
        {
            get { return this.mode; }
            set
            {
                this.mode = value;
                this.clickAnchor = null;
                this.Cursor = value == MapControlModes.Pan ? Cursors.Hand : value == MapControlModes.Default || value == MapControlModes.Select ? Cursors.Default : Cursors.Cross;
                this.ModeChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public MapControlSelectionMethods SelectionMethod { get; set; }

        /// <summary>How the geometries are drawn (smoothed or not).</summary>
        public SmoothingMode SmoothingMode { get; set; } = SmoothingMode.AntiAlias;

        /// <summary>The render layers in drawing order: lowest priority first, the top layer last.</summary>
        public ReadOnlyCollection<RenderLayer> RenderLayers
        {
            get
            {
                // OrderBy is stable: layers of equal priority keep their order in Layers.
                return this.Layers.OfType<RenderLayer>().OrderBy(layer => layer.Priority).ToList().AsReadOnly();
            }
        }

        public Geometries.Point Center
        {
            get { return new Geometries.Point(this.centerX, this.centerY); }
            set { this.SetView(value.X, value.Y, this.unitsPerPixel); }
        }

        /// <summary>The scale denominator at 96 dpi for a map in metres.</summary>
        public double Scale
        {
            get { return this.unitsPerPixel * 96.0 / 0.0254; }
        }

        /// <summary>The box shown.</summary>
        public BoundingBox Extent
        {
            get
            {
                double halfWidth = this.unitsPerPixel * Math.Max(1, this.ViewSize.Width) / 2;
                double halfHeight = this.unitsPerPixel * Math.Max(1, this.ViewSize.Height) / 2;
                return new BoundingBox(this.centerX - halfWidth, this.centerY - halfHeight, this.centerX + halfWidth, this.centerY + halfHeight);
            }
        }

        /// <summary>The size drawn to: the control's, or the one Render is given.</summary>
        private Size ViewSize
        {
            get { return this.renderSize ?? this.ClientSize; }
        }

        public ReadOnlyCollection<Feature> SelectedFeatures
        {
            get { return this.selection.AsReadOnly(); }
        }

        public void ZoomToExtent(BoundingBox box)
        {
            if (box == null)
            {
                return;
            }
            double width = box.XMax - box.XMin;
            double height = box.YMax - box.YMin;
            double resolution = Math.Max(width / Math.Max(1, this.ClientSize.Width), height / Math.Max(1, this.ClientSize.Height));
            this.SetView((box.XMin + box.XMax) / 2, (box.YMin + box.YMax) / 2, resolution > 0 ? resolution : this.unitsPerPixel);
        }

        public void ZoomToLayer(RenderLayer layer)
        {
            this.ZoomToExtent(layer.GetRenderBoundingBox(layer.BBox));
        }

        /// <summary>Shows the joined extent of the visible render layers.</summary>
        public void ZoomAll()
        {
            BoundingBox all = null;
            foreach (RenderLayer layer in this.RenderLayers)
            {
                BoundingBox box = layer.Visible && !(layer is TilesLayer) ? layer.GetRenderBoundingBox(layer.BBox) : null;
                if (box != null)
                {
                    all = all == null ? box.Clone() : all.Join(box);
                }
            }
            this.ZoomToExtent(all);
        }

        /// <summary>Zooms by the factor (2 shows half the width) keeping the map point under the screen point in place.</summary>
        public void ZoomAt(System.Drawing.Point screen, double factor)
        {
            double x, y;
            this.ToMap(screen, out x, out y);
            double resolution = this.unitsPerPixel / factor;
            this.SetView(x - (screen.X - this.ClientSize.Width / 2.0) * resolution, y + (screen.Y - this.ClientSize.Height / 2.0) * resolution, resolution);
        }

        /// <summary>Moves the view by screen pixels (the map follows the pointer).</summary>
        public void Pan(int dx, int dy)
        {
            this.SetView(this.centerX - dx * this.unitsPerPixel, this.centerY + dy * this.unitsPerPixel, this.unitsPerPixel);
        }

        public void ToMap(System.Drawing.Point screen, out double x, out double y)
        {
            x = this.centerX + (screen.X - this.ViewSize.Width / 2.0) * this.unitsPerPixel;
            y = this.centerY - (screen.Y - this.ViewSize.Height / 2.0) * this.unitsPerPixel;
        }

        public PointF ToScreen(double x, double y)
        {
            return new PointF((float)((x - this.centerX) / this.unitsPerPixel + this.ViewSize.Width / 2.0), (float)((this.centerY - y) / this.unitsPerPixel + this.ViewSize.Height / 2.0));
        }

        private void SetView(double x, double y, double resolution)
        {
            this.centerX = x;
            this.centerY = y;
            this.unitsPerPixel = resolution;
            this.Invalidate();
            this.ExtentChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>The features of the selectable, visible feature layers that meet the box, top layer first.</summary>
        public List<Feature> FindFeatures(BoundingBox box, bool selectableOnly)
        {
            List<Feature> found = new List<Feature>();
            Nts.Geometry area = Geometry.Factory.ToGeometry(new Nts.Envelope(box.XMin, box.XMax, box.YMin, box.YMax));
            ReadOnlyCollection<RenderLayer> layers = this.RenderLayers;
            for (int i = layers.Count - 1; i >= 0; i--)
            {
                FeatureLayer layer = layers[i] as FeatureLayer;
                if (layer == null || layer is TilesLayer || !layer.Visible || (selectableOnly && !layer.Selectable) || layer.FeatureTable == null)
                {
                    continue;
                }
                List<Feature> inLayer = new List<Feature>();
                foreach (Feature feature in layer.FeatureTable)
                {
                    if (feature.Geometry != null && layer.ToRender(feature.Geometry.ToNts()).Intersects(area))
                    {
                        inLayer.Add(feature);
                    }
                }
                // Features drawn last lie on top.
                inLayer.Reverse();
                found.AddRange(inLayer);
            }
            return found;
        }

        public void SelectFeatures(IEnumerable<Feature> features, SelectModes selectMode)
        {
            this.ChangeSelection(new List<Feature>(features), selectMode, true);
        }

        public void ClearSelection()
        {
            this.ChangeSelection(new List<Feature>(), SelectModes.New, true);
        }

        /// <summary>Selects the unselected features of the selectable layers, and unselects the others.</summary>
        public void InvertSelection()
        {
            List<Feature> inverted = new List<Feature>();
            foreach (Layer layer in this.Layers)
            {
                FeatureLayer featureLayer = layer as FeatureLayer;
                if (featureLayer != null && !(layer is TilesLayer) && featureLayer.Selectable && featureLayer.FeatureTable != null)
                {
                    foreach (Feature feature in featureLayer.FeatureTable)
                    {
                        if (!this.selection.Contains(feature))
                        {
                            inverted.Add(feature);
                        }
                    }
                }
            }
            this.ChangeSelection(inverted, SelectModes.New, true);
        }

        public ReadOnlyCollection<Feature> GetSelectionForLayer(Guid layerId)
        {
            FeatureLayer layer = this.Layers[layerId] as FeatureLayer;
            List<Feature> list = new List<Feature>();
            if (layer != null && layer.FeatureTable != null)
            {
                list = this.selection.FindAll(f => layer.FeatureTable.IndexOf(f) >= 0);
            }
            return list.AsReadOnly();
        }

        private void ChangeSelection(List<Feature> features, SelectModes selectMode, bool byCode)
        {
            if (selectMode != SelectModes.Add)
            {
                this.selection.Clear();
            }
            foreach (Feature feature in features)
            {
                if (!this.selection.Contains(feature))
                {
                    this.selection.Add(feature);
                }
            }
            this.Invalidate();
            this.SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(features, !byCode));
        }

        private BoundingBox ScreenBox(System.Drawing.Point a, System.Drawing.Point b, int grow)
        {
            double x1, y1, x2, y2;
            this.ToMap(new System.Drawing.Point(Math.Min(a.X, b.X) - grow, Math.Max(a.Y, b.Y) + grow), out x1, out y1);
            this.ToMap(new System.Drawing.Point(Math.Max(a.X, b.X) + grow, Math.Min(a.Y, b.Y) - grow), out x2, out y2);
            return new BoundingBox(x1, y1, x2, y2);
        }

        private static bool IsClick(System.Drawing.Point a, System.Drawing.Point b)
        {
            return Math.Abs(a.X - b.X) <= ClickTolerance && Math.Abs(a.Y - b.Y) <= ClickTolerance;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button == MouseButtons.Left)
            {
                this.dragStart = e.Location;
                this.dragNow = e.Location;
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (this.dragStart.HasValue)
            {
                if (this.mode == MapControlModes.Pan)
                {
                    this.Pan(e.X - this.dragNow.X, e.Y - this.dragNow.Y);
                }
                this.dragNow = e.Location;
                this.Invalidate();
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (!this.dragStart.HasValue)
            {
                return;
            }
            System.Drawing.Point start = this.dragStart.Value;
            this.dragStart = null;
            bool click = IsClick(start, e.Location);
            bool add = (Control.ModifierKeys & (Keys.Shift | Keys.Control)) != 0;
            switch (this.mode)
            {
                case MapControlModes.ZoomIn:
                    if (click)
                    {
                        this.ZoomAt(e.Location, 2.0);
                    }
                    else
                    {
                        this.ZoomToExtent(this.ScreenBox(start, e.Location, 0));
                    }
                    break;
                case MapControlModes.ZoomOut:
                    this.ZoomAt(e.Location, 0.5);
                    break;
                case MapControlModes.Default:
                case MapControlModes.Select:
                    if (this.SelectionMethod == MapControlSelectionMethods.Click && click)
                    {
                        // Two clicks give the corners of the rectangle; two clicks on one spot select the point.
                        if (!this.clickAnchor.HasValue)
                        {
                            this.clickAnchor = e.Location;
                            this.dragNow = e.Location;
                            this.Invalidate();
                            return;
                        }
                        start = this.clickAnchor.Value;
                        this.clickAnchor = null;
                        click = IsClick(start, e.Location);
                    }
                    else if (this.SelectionMethod == MapControlSelectionMethods.Click)
                    {
                        break;
                    }
                    List<Feature> found = this.FindFeatures(click ? this.ScreenBox(e.Location, e.Location, ClickTolerance) : this.ScreenBox(start, e.Location, 0), true);
                    if (click && found.Count > 1)
                    {
                        found.RemoveRange(1, found.Count - 1);
                    }
                    this.ChangeSelection(found, add ? SelectModes.Add : SelectModes.New, false);
                    break;
                case MapControlModes.Identify:
                    // The top feature clicked becomes the selection, whose information the program shows.
                    if (click)
                    {
                        this.ChangeSelection(this.FindFeatures(this.ScreenBox(e.Location, e.Location, ClickTolerance), true).Take(1).ToList(), SelectModes.New, false);
                    }
                    break;
            }
            this.Invalidate();
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            this.ZoomAt(e.Location, e.Delta > 0 ? 1.25 : 0.8);
        }

        /// <summary>Draws the map, as the control shows it, so that the extent fits the size (for printing).</summary>
        public void Render(Graphics g, Size size, BoundingBox extent)
        {
            double x = this.centerX, y = this.centerY, resolution = this.unitsPerPixel;
            this.renderSize = size;
            this.centerX = (extent.XMin + extent.XMax) / 2;
            this.centerY = (extent.YMin + extent.YMax) / 2;
            this.unitsPerPixel = Math.Max(extent.Width / Math.Max(1, size.Width), extent.Height / Math.Max(1, size.Height));
            try
            {
                this.DrawLayers(g);
            }
            finally
            {
                this.centerX = x;
                this.centerY = y;
                this.unitsPerPixel = resolution;
                this.renderSize = null;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            this.DrawLayers(e.Graphics);
            Point? corner = this.dragStart ?? this.clickAnchor;
            if (corner.HasValue && this.mode != MapControlModes.Pan)
            {
                using (Pen band = new Pen(Color.Black) { DashStyle = DashStyle.Dash })
                {
                    e.Graphics.DrawRectangle(band, Math.Min(corner.Value.X, this.dragNow.X), Math.Min(corner.Value.Y, this.dragNow.Y), Math.Abs(this.dragNow.X - corner.Value.X), Math.Abs(this.dragNow.Y - corner.Value.Y));
                }
            }
        }

        private void DrawLayers(Graphics g)
        {
            g.SmoothingMode = this.SmoothingMode;
            BoundingBox extent = this.Extent;
            Nts.Envelope view = new Nts.Envelope(extent.XMin, extent.XMax, extent.YMin, extent.YMax);
            foreach (RenderLayer layer in this.RenderLayers)
            {
                if (!layer.Visible || !layer.IsVisibleAtScale(this.Scale))
                {
                    continue;
                }
                if (layer is TilesLayer tiles)
                {
                    foreach (KeyValuePair<BoundingBox, Image> tile in tiles.GetTiles(extent))
                    {
                        if (tile.Value != null)
                        {
                            PointF topLeft = this.ToScreen(tile.Key.XMin, tile.Key.YMax);
                            PointF bottomRight = this.ToScreen(tile.Key.XMax, tile.Key.YMin);
                            g.DrawImage(tile.Value, new RectangleF(topLeft.X, topLeft.Y, bottomRight.X - topLeft.X, bottomRight.Y - topLeft.Y));
                        }
                    }
                }
                else if (layer is VectorLayer vector && vector.FeatureTable != null)
                {
                    VectorStyle style = vector.Style;
                    using (Brush fill = new SolidBrush(style.Fill.BackColor.ToColor(style.Fill.Opacity * 255 / 100)))
                    using (Pen line = new Pen(style.Line.Color.ToColor(255), (float)Math.Max(1.0, style.Line.Thickness)))
                    {
                        foreach (Feature feature in vector.FeatureTable)
                        {
                            Nts.Geometry geometry = feature.Geometry == null ? null : vector.ToRender(feature.Geometry.ToNts());
                            if (geometry != null && geometry.EnvelopeInternal.Intersects(view))
                            {
                                this.Draw(g, geometry, style.Fill.Visible ? fill : null, style.Edge.Visible ? line : null, line, style.SymbolSize);
                            }
                        }
                    }
                }
            }
            using (Pen highlight = new Pen(Color.Cyan, 3f))
            using (Brush highlightFill = new SolidBrush(Color.FromArgb(80, Color.Cyan)))
            {
                foreach (Feature feature in this.selection)
                {
                    if (feature.Geometry != null)
                    {
                        FeatureLayer layer = FeatureLayer.FindLayerOf(feature);
                        Nts.Geometry geometry = feature.Geometry.ToNts();
                        this.Draw(g, layer == null ? geometry : layer.ToRender(geometry), highlightFill, highlight, highlight, 9);
                    }
                }
            }
        }

        private PointF[] ToScreen(Nts.Coordinate[] coordinates)
        {
            PointF[] points = new PointF[coordinates.Length];
            for (int i = 0; i < coordinates.Length; i++)
            {
                points[i] = this.ToScreen(coordinates[i].X, coordinates[i].Y);
            }
            return points;
        }

        private void Draw(Graphics g, Nts.Geometry geometry, Brush fill, Pen edge, Pen line, int symbolSize)
        {
            switch (geometry)
            {
                case Nts.Point point:
                    PointF p = this.ToScreen(point.X, point.Y);
                    RectangleF mark = new RectangleF(p.X - symbolSize / 2f, p.Y - symbolSize / 2f, symbolSize, symbolSize);
                    g.FillEllipse(fill ?? Brushes.Gray, mark);
                    g.DrawEllipse(line, mark);
                    break;
                case Nts.LineString lineString:
                    if (lineString.NumPoints > 1)
                    {
                        g.DrawLines(line, this.ToScreen(lineString.Coordinates));
                    }
                    break;
                case Nts.Polygon polygon:
                    using (GraphicsPath path = new GraphicsPath(FillMode.Alternate))
                    {
                        path.AddPolygon(this.ToScreen(polygon.ExteriorRing.Coordinates));
                        foreach (Nts.LineString hole in polygon.InteriorRings)
                        {
                            path.AddPolygon(this.ToScreen(hole.Coordinates));
                        }
                        if (fill != null)
                        {
                            g.FillPath(fill, path);
                        }
                        if (edge != null)
                        {
                            g.DrawPath(edge, path);
                        }
                    }
                    break;
                case Nts.GeometryCollection collection:
                    for (int i = 0; i < collection.NumGeometries; i++)
                    {
                        this.Draw(g, collection.GetGeometryN(i), fill, edge, line, symbolSize);
                    }
                    break;
            }
        }
    }
}
