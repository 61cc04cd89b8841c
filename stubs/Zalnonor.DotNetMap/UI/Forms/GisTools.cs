// Stand-in for the vendor's GIS library (Zalnonor.DotNetMap): the GIS tools' operations, preview and option controls.
using System.Windows.Forms;
using Zalnonor.DotNetMap.Data.Features;

namespace Zalnonor.DotNetMap.UI.Forms
{
    public enum GisToolOperationEnum
    {
        SimplifyFeatures,
        PointsToLine,
        AggregateLines,
        PointsToEdgePolygon,
        ConvexHull,
        VertexExtraction,
        Union,
        Triangulation,
        Segmentation,
        Polygonize,
        Envelope
    }

    /// <summary>Shows which operation the tool runs.</summary>
    public class GisToolsPreview : Label
    {
        public void SetOperation(GisToolOperationEnum operation)
        {
            this.Text = operation.ToString();
        }
    }

    /// <summary>The base of an operation's own options; the host hands it the fields of the source.</summary>
    public class GisToolsCustomOptions : UserControl
    {
        private FieldList fields = new FieldList();

        public FieldList SetFields
        {
            get
            {
                return this.fields;
            }
            set
            {
                this.fields = value ?? new FieldList();
                this.OnFieldsChanged();
            }
        }

        protected virtual void OnFieldsChanged()
        {
        }
    }

    public class GisToolsSimplifyOptions : GisToolsCustomOptions
    {
        private readonly NumericUpDown tolerance = new NumericUpDown { DecimalPlaces = 6, Maximum = decimal.MaxValue, Increment = 0.1m, Value = 1, Dock = DockStyle.Top };

        public GisToolsSimplifyOptions()
        {
            this.Controls.Add(this.tolerance);
        }

        public double Tolerance
        {
            get { return (double)this.tolerance.Value; }
            set { this.tolerance.Value = (decimal)value; }
        }
    }

    public class GisToolsAggregateLineOptions : GisToolsCustomOptions
    {
        private readonly CheckBox addSegments = new CheckBox { Dock = DockStyle.Top };

        public GisToolsAggregateLineOptions()
        {
            this.Controls.Add(this.addSegments);
        }

        public bool AddSegments
        {
            get { return this.addSegments.Checked; }
            set { this.addSegments.Checked = value; }
        }
    }

    /// <summary>
    /// Options of points to line: an optional field to group the points by, and the order of the points
    /// (nearest next, or by a field); ClosePolylines closes each line into a polygon.
    /// </summary>
    public class GisToolsPointsToLineOptions : GisToolsCustomOptions
    {
        private readonly FieldSelector groupBy = new FieldSelector { DropDownStyle = ComboBoxStyle.DropDownList, Dock = DockStyle.Top };
        private readonly CheckBox orderBy = new CheckBox { Dock = DockStyle.Top };
        private readonly FieldSelector orderField = new FieldSelector { DropDownStyle = ComboBoxStyle.DropDownList, Dock = DockStyle.Top };
        private readonly CheckBox closePolylines = new CheckBox { Dock = DockStyle.Top };

        public enum PointsToLineOrderMode
        {
            Nearest,
            OrderBy
        }

        public GisToolsPointsToLineOptions()
        {
            this.Controls.Add(this.closePolylines);
            this.Controls.Add(this.orderField);
            this.Controls.Add(this.orderBy);
            this.Controls.Add(this.groupBy);
            this.groupBy.SelectAllEnabled = true;
        }

        public bool ShowPickPoint { get; set; }

        public bool ClosePolylines
        {
            get { return this.closePolylines.Checked; }
            set { this.closePolylines.Checked = value; }
        }

        public bool ShowClosePolylines
        {
            get { return this.closePolylines.Visible; }
            set { this.closePolylines.Visible = value; }
        }

        /// <summary>The field to group the points by; null for one group ("*" chosen).</summary>
        public Field GroupByField
        {
            get { return this.groupBy.SelectedField; }
        }

        public Field OrderByField
        {
            get { return this.orderField.SelectedField; }
        }

        public PointsToLineOrderMode OrderMode
        {
            get { return this.orderBy.Checked ? PointsToLineOrderMode.OrderBy : PointsToLineOrderMode.Nearest; }
            set { this.orderBy.Checked = value == PointsToLineOrderMode.OrderBy; }
        }

        protected override void OnFieldsChanged()
        {
            this.groupBy.SetFields(this.SetFields, null);
            this.orderField.SetFields(this.SetFields, null);
        }
    }
}
