// Stand-in for the vendor's GIS library (Zalnonor.DotNetMap): point symbols made of render objects.
using System.Collections.Generic;
using System.Collections.ObjectModel;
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
            this.Type = type;
        }

        public RenderObjectTypes Type { get; private set; }

        /// <summary>The image (RenderObjectTypes.Image) or the text (RenderObjectTypes.Text).</summary>
        public object ObjectValue { get; set; }

        /// <summary>Where the object is placed, relative to the symbol's anchor.</summary>
        public Geometry Geometry { get; set; }
    }

    public class Symbol
    {
        private readonly List<RenderObject> renderObjects = new List<RenderObject>();

        public ReadOnlyCollection<RenderObject> RenderObjects
        {
            get { return this.renderObjects.AsReadOnly(); }
        }

        public void AddRenderObject(RenderObject renderObject)
        {
            this.renderObjects.Add(renderObject);
        }
    }
}
