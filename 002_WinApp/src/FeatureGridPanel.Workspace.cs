using System.Windows.Forms;
using Zalnonor.SpatialManager.Common.Information;

public sealed partial class FeatureGridPanel : UserControl, IObjectInformation
{
    /// <summary>
    /// Sets the caption of the active map tab from its map.
    /// </summary>
    private void UpdateActiveItemCaption()
    {
        UpdateDockTitle(SelectedMapTab);
    }

    /// <summary>
    /// Refreshes the selection counts of the grid footer and the information of the selection.
    /// </summary>
    private void UpdateSelectionInfo()
    {
        UpdateStatusBar();
        RaiseShowMyInfo();
    }
}
