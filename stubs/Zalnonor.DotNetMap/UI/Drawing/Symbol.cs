// Stand-in for the vendor's GIS library (Zalnonor.DotNetMap): point symbols made of render objects.
using Zalnonor.DotNetMap.Geometries;

namespace Zalnonor.DotNetMap.UI.Drawing
{
    public enum RenderObjectTypes
    {
        Image,
        Text
    }

    /// <summary>One part of a symbol: an image or a text placed at a point.</summary>
    public class RenderObject
    {
        public RenderObject(RenderObjectTypes type)
        {
        }

        /// <summary>The image (RenderObjectTypes.Image) or the text (RenderObjectTypes.Text).</summary>
        public object ObjectValue { get; set; }

        /// <summary>Where the object is placed, relative to the symbol's anchor.</summary>
        public Geometry Geometry { get; set; }
    }

    /// <summary>A point symbol; nothing draws symbols, so its parts are not kept.</summary>
    public class Symbol
    {
        public void AddRenderObject(RenderObject renderObject)
        {
        }
    }
}
