// Stand-in for the vendor's GIS library (Zalnonor.DotNetMap): how deep a hit test at a map point goes.
namespace Zalnonor.DotNetMap.UI.Forms
{
    public enum HitDepth
    {
        /// <summary>Every feature under the point, on every layer.</summary>
        All
    }
}
