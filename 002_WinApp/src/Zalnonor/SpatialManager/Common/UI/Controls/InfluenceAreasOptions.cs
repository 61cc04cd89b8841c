using System.Windows.Forms;

namespace Zalnonor.SpatialManager.Common.UI.Controls
{
    /// <summary>
    /// The influence areas' options panel. The operation it goes with (the Voronoi diagram of the
    /// source's vertices) takes no options, so it holds no settings.
    /// </summary>
    public class InfluenceAreasOptions : UserControl
    {
    }
}
