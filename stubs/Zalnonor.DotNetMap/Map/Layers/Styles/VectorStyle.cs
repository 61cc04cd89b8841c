// Stand-in for the vendor's GIS library (Zalnonor.DotNetMap): the drawing style of a vector layer.
using System;
using System.Drawing;

namespace Zalnonor.DotNetMap.Map.Layers.Styles
{
    /// <summary>A colour by its channels.</summary>
    public struct StyleColor
    {
        public StyleColor(byte red, byte green, byte blue)
        {
            this.Red = red;
            this.Green = green;
            this.Blue = blue;
        }

        public byte Red { get; set; }

        public byte Green { get; set; }

        public byte Blue { get; set; }

        public Color ToColor(int alpha)
        {
            return Color.FromArgb(Math.Max(0, Math.Min(255, alpha)), this.Red, this.Green, this.Blue);
        }

        public static implicit operator StyleColor(Color color)
        {
            return new StyleColor(color.R, color.G, color.B);
        }
    }

    public class FillStyle
    {
        public StyleColor BackColor { get; set; }

        /// <summary>Opacity in percent (0 transparent, 100 opaque).</summary>
        public int Opacity { get; set; } = 70;

        public bool Visible { get; set; } = true;
    }

    public class LineStyle
    {
        public StyleColor Color { get; set; }

        public double Thickness { get; set; } = 1.0;
    }

    public class EdgeStyle
    {
        public bool Visible { get; set; } = true;
    }

    /// <summary>How a vector layer's features are drawn: fill of areas, lines, outline, point symbol.</summary>
    public class VectorStyle : ICloneable
    {
        private static readonly Color[] Palette = { Color.SteelBlue, Color.IndianRed, Color.SeaGreen, Color.Goldenrod, Color.MediumPurple, Color.Chocolate };
        private static int next;

        public VectorStyle()
        {
            Color color = Palette[next++ % Palette.Length];
            this.Fill = new FillStyle { BackColor = color };
            this.Line = new LineStyle { Color = System.Windows.Forms.ControlPaint.Dark(color) };
            this.Edge = new EdgeStyle();
        }

        public Guid SymbolId { get; set; }

        /// <summary>Size in pixels of the mark drawn for a point.</summary>
        public int SymbolSize { get; set; } = 7;

        public FillStyle Fill { get; set; }

        public LineStyle Line { get; set; }

        public EdgeStyle Edge { get; set; }

        public object Clone()
        {
            return new VectorStyle
            {
                SymbolId = this.SymbolId,
                SymbolSize = this.SymbolSize,
                Fill = new FillStyle { BackColor = this.Fill.BackColor, Opacity = this.Fill.Opacity, Visible = this.Fill.Visible },
                Line = new LineStyle { Color = this.Line.Color, Thickness = this.Line.Thickness },
                Edge = new EdgeStyle { Visible = this.Edge.Visible }
            };
        }
    }
}
