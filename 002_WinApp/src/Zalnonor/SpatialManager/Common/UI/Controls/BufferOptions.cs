/*
 * Provides a control for the buffer tool's settings: a fixed distance and its unit, or a numeric
 * field holding the distance, plus end cap, join and dissolve choices, exposed as typed
 * properties. The host sets SourceUnits to the map's units and Fields to the source's fields. It
 * then reads Distance, DistanceFactor or FieldForDistance, the two styles and Dissolve.
 * DistanceFactor converts through metres, so a distance in map units is Distance times
 * DistanceFactor.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Zalnonor.DotNetMap.Data.Features;
using Zalnonor.DotNetMap.Geometries;
using Zalnonor.DotNetMap.Geometries.Measurement;
using Zalnonor.DotNetMap.UI.Forms;

namespace Zalnonor.SpatialManager.Common.UI.Controls
{
    /// <summary>
    /// The buffer's options: a distance in a chosen unit (or a field holding it), the end cap and join
    /// styles and whether the buffers are merged. DistanceFactor turns the chosen unit into the map's.
    /// </summary>
    public class BufferOptions : UserControl
    {
        /// <summary>
        /// The bounds span the whole decimal range, so negative distances are accepted; three
        /// decimal places are kept.
        /// </summary>
        private readonly NumericUpDown distance = new NumericUpDown { DecimalPlaces = 3, Maximum = decimal.MaxValue, Minimum = decimal.MinValue, Value = 1, Dock = DockStyle.Top };
        private readonly ComboBox units = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Dock = DockStyle.Top };
        private readonly CheckBox useField = new CheckBox { Dock = DockStyle.Top };
        private readonly FieldSelector field = new FieldSelector { DropDownStyle = ComboBoxStyle.DropDownList, Dock = DockStyle.Top, Enabled = false };
        private readonly ComboBox endCap = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Dock = DockStyle.Top };
        private readonly ComboBox join = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Dock = DockStyle.Top };
        private readonly CheckBox dissolve = new CheckBox { Dock = DockStyle.Top };
        /// <summary>
        /// Only fields of these types are offered as the distance field.
        /// </summary>
        private static readonly DataType[] NumericTypes = { DataType.Byte, DataType.Int16, DataType.Int32, DataType.Int64, DataType.Single, DataType.Double, DataType.Decimal };
        private LengthUnitsEnum sourceUnits = LengthUnitsEnum.Meters;

        public BufferOptions()
        {
            // These are the six units offered, each with a factor in MetersPerUnit; the first,
            // Meters, is selected below.
            foreach (LengthUnitsEnum unit in new[] { LengthUnitsEnum.Meters, LengthUnitsEnum.Kilometers, LengthUnitsEnum.Feet, LengthUnitsEnum.UsSurveyFeet, LengthUnitsEnum.Miles, LengthUnitsEnum.NauticalMiles })
            {
                this.units.Items.Add(unit);
            }
            this.units.SelectedIndex = 0;
            this.endCap.DataSource = Enum.GetValues(typeof(Geometry.BufferEndCapStyle));
            this.join.DataSource = Enum.GetValues(typeof(Geometry.BufferJoinStyle));
            // The field selector is enabled only while the box is checked. FieldForDistance also
            // checks the box, so a field chosen before unchecking is ignored.
            this.useField.CheckedChanged += (s, e) => this.field.Enabled = this.useField.Checked;
            // Dock Top controls are docked from the end of the collection, so this reversed order
            // puts distance at the top and dissolve at the bottom.
            this.Controls.AddRange(new Control[] { this.dissolve, this.join, this.endCap, this.field, this.useField, this.units, this.distance });
        }

        public double Distance
        {
            get { return (double)this.distance.Value; }
            // A double outside the decimal range, or NaN, throws OverflowException in this cast.
            set { this.distance.Value = (decimal)value; }
        }

        public LengthUnitsEnum Units
        {
            get { return (LengthUnitsEnum)this.units.SelectedItem; }
            set { this.units.SelectedItem = value; }
        }

        /// <summary>The map's units; the distance's unit starts as these.</summary>
        public LengthUnitsEnum SourceUnits
        {
            get
            {
                return this.sourceUnits;
            }
            set
            {
                this.sourceUnits = value;
                // A map unit not in the list leaves the chosen unit as it was. DistanceFactor then
                // returns 1, because MetersPerUnit gives 0 for that unit.
                if (this.units.Items.Contains(value))
                {
                    this.units.SelectedItem = value;
                }
            }
        }

        /// <summary>Map units per chosen unit (1 when either is not a length unit).</summary>
        public double DistanceFactor
        {
            get
            {
                double from = MetersPerUnit(this.Units);
                double to = MetersPerUnit(this.sourceUnits);
                // For example, Kilometers chosen on a map in Meters gives 1000 / 1 = 1000, and
                // Miles on a map in Feet gives 1609.344 / 0.3048 = 5280.
                return from > 0 && to > 0 ? from / to : 1;
            }
        }

        /// <summary>The field holding each feature's distance; null when the fixed distance is used.</summary>
        public string FieldForDistance
        {
            // Null when the box is unchecked or no field is selected, so the fixed Distance
            // applies.
            get { return this.useField.Checked && this.field.SelectedField != null ? this.field.SelectedField.Name : null; }
        }

        /// <summary>The fields of the source; the numeric ones are offered for the distance.</summary>
        public FieldList Fields
        {
            // The list is filtered to NumericTypes before it reaches the selector; a null value
            // makes Where throw ArgumentNullException.
            set { this.field.SetFields(new FieldList(value.Where(f => NumericTypes.Contains(f.DataType))), null); }
        }

        public bool Dissolve
        {
            get { return this.dissolve.Checked; }
            set { this.dissolve.Checked = value; }
        }

        public Geometry.BufferEndCapStyle EndCapStyle
        {
            get { return (Geometry.BufferEndCapStyle)this.endCap.SelectedItem; }
            set { this.endCap.SelectedItem = value; }
        }

        public Geometry.BufferJoinStyle JoinStyle
        {
            get { return (Geometry.BufferJoinStyle)this.join.SelectedItem; }
            set { this.join.SelectedItem = value; }
        }

        /// <summary>
        /// Returns the exact length of each unit in metres; the US survey foot is 1200/3937 metres.
        /// </summary>
        private static double MetersPerUnit(LengthUnitsEnum unit)
        {
            switch (unit)
            {
                case LengthUnitsEnum.Meters:
                    return 1;
                case LengthUnitsEnum.Kilometers:
                    return 1000;
                case LengthUnitsEnum.Feet:
                    return 0.3048;
                case LengthUnitsEnum.UsSurveyFeet:
                    return 1200d / 3937d;
                case LengthUnitsEnum.Miles:
                    return 1609.344;
                case LengthUnitsEnum.NauticalMiles:
                    return 1852;
            }
            // Zero marks a unit with no known length, which DistanceFactor treats as a factor of
            // 1.
            return 0;
        }
    }
}
