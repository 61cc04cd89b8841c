/*
 * Holds a symbol's id, optional image, caption text and position, and turns them into a map Symbol
 * with one render object. Both coordinates default to NaN. The image can be converted to and from
 * a Base64 PNG string. BuildSymbol prefers the image, falls back to the text, and returns null
 * when neither is set.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Xml.Serialization;
using Zalnonor.DotNetMap.UI.Drawing;

sealed class SymbolData
{
    private Image image;
    private Guid id = Guid.Empty;
    private double x = double.NaN;
    private double y = double.NaN;
    private string text = string.Empty;

    internal SymbolData()
    {
    }

    /// <summary>
    /// Both coordinates stay NaN, and BuildSymbol passes them into the point unchanged.
    /// </summary>
    internal SymbolData(Guid id, Image image) : this(id, image, double.NaN, double.NaN)
    {
    }

    internal SymbolData(Guid id, Image image, double x, double y)
    {
        this.id = id;
        this.image = image;
        this.x = x;
        this.y = y;
    }

    [XmlAttribute]
    internal Guid Id
    {
        get { return id; }
        set { id = value; }
    }

    internal Image GetImage()
    {
        return image;
    }

    internal void SetImage(Image value)
    {
        image = value;
    }

    internal string EncodeImageAsBase64()
    {
        using (var stream = new MemoryStream())
        {
            // Re-encodes as PNG whatever the source format was. Throws if no image is set.
            image.Save(stream, ImageFormat.Png);
            return Convert.ToBase64String(stream.ToArray());
        }
    }

    internal void LoadImageFromBase64(string base64)
    {
        // Malformed Base64 throws FormatException here, before any image is touched.
        byte[] bytes = Convert.FromBase64String(base64);
        var stream = new MemoryStream(bytes, 0, bytes.Length);
        stream.Write(bytes, 0, bytes.Length);
        // The stream is not disposed, because a GDI+ image loaded from a stream needs that stream
        // kept open while the image is in use.
        image = Image.FromStream(stream, true);
    }

    internal double GetX()
    {
        return x;
    }

    internal void SetX(double value)
    {
        x = value;
    }

    internal double GetY()
    {
        return y;
    }

    internal void SetY(double value)
    {
        y = value;
    }

    public string GetText()
    {
        return text;
    }

    public void SetText(string value)
    {
        text = value;
    }

    internal Symbol BuildSymbol()
    {
        // The image wins over text, so when both are set only the image is rendered.
        if (image != null)
        {
            var symbol = new Symbol();
            var renderObject = new RenderObject(RenderObjectTypes.Image);
            renderObject.ObjectValue = image;
            renderObject.Geometry = new Zalnonor.DotNetMap.Geometries.Point(x, y);
            symbol.AddRenderObject(renderObject);
            return symbol;
        }
        // An empty string counts as no text, the same as null.
        if (!string.IsNullOrEmpty(text))
        {
            var symbol = new Symbol();
            var renderObject = new RenderObject(RenderObjectTypes.Text);
            renderObject.ObjectValue = text;
            renderObject.Geometry = new Zalnonor.DotNetMap.Geometries.Point(x, y);
            symbol.AddRenderObject(renderObject);
            return symbol;
        }
        return null;
    }
}
