// Stand-in for the vendor's GIS library (Zalnonor.DotNetMap): a printable page of a map.
using System;
using System.Drawing;
using System.Drawing.Printing;
using Zalnonor.DotNetMap.Geometries;

namespace Zalnonor.DotNetMap.UI.Print
{
    /// <summary>
    /// Prints the map control's current extent inside the page margins: the extent is fitted
    /// and placed by MapAlignment, or with ExpandExtentToPageSize widened to fill the margins.
    /// </summary>
    public class Document : PrintDocument
    {
        public Document(MapControl map)
        {
            this.Map = map;
            this.MapAlignment = ContentAlignment.MiddleCenter;
        }

        public MapControl Map { get; private set; }

        /// <summary>True while the document is shown in a print preview.</summary>
        public bool IsPreview { get; set; }

        public bool ExpandExtentToPageSize { get; set; }

        public ContentAlignment MapAlignment { get; set; }

        /// <summary>Where the map goes within the margins.</summary>
        public Rectangle GetMapBounds(Rectangle margins, BoundingBox extent)
        {
            if (this.ExpandExtentToPageSize || extent.Width <= 0 || extent.Height <= 0)
            {
                return margins;
            }
            double scale = Math.Min(margins.Width / extent.Width, margins.Height / extent.Height);
            int width = (int)(extent.Width * scale);
            int height = (int)(extent.Height * scale);
            int column = (int)Math.Log((int)this.MapAlignment, 2) % 4;
            int row = (int)Math.Log((int)this.MapAlignment, 2) / 4;
            int x = margins.X + (margins.Width - width) * column / 2;
            int y = margins.Y + (margins.Height - height) * row / 2;
            return new Rectangle(x, y, width, height);
        }

        protected override void OnPrintPage(PrintPageEventArgs e)
        {
            base.OnPrintPage(e);
            BoundingBox extent = this.Map.Extent;
            Rectangle bounds = this.GetMapBounds(e.MarginBounds, extent);
            e.Graphics.SetClip(bounds);
            e.Graphics.TranslateTransform(bounds.X, bounds.Y);
            this.Map.Render(e.Graphics, bounds.Size, extent);
            e.Graphics.ResetTransform();
            e.Graphics.ResetClip();
            e.Graphics.DrawRectangle(Pens.Black, bounds);
            e.HasMorePages = false;
        }
    }
}
