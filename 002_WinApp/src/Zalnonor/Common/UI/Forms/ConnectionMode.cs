namespace Zalnonor.Common.UI.Forms
{
    /// <summary>
    /// The choice made in the program's loading dialog (LoadingCancelDialog) while a map loads.
    /// It stands in this namespace, the one of the dialog's usings where the name meets no other
    /// ConnectionMode of its callers.
    /// </summary>
    public enum ConnectionMode
    {
        None,
        RedrawAll,
        DrawNewData
    }
}
