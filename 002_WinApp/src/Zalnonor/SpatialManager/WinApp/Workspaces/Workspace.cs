/*
 * Declares two enums of options with no behaviour of their own.
 */
namespace Zalnonor.SpatialManager.WinApp.Workspaces
{
    public enum SelectionLayerScopeEnum
    {
        All,
        CurrentLayer
    }

    public enum GridToMapSelectionBehaviourEnum
    {
        /// <summary>
        /// None is zero, so it is the default value.
        /// </summary>
        None,
        Center,
        Zoom
    }
}
