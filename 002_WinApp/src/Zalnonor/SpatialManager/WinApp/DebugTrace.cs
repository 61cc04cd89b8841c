/*
 * An empty trace hook; the compiler drops calls to it unless DEBUG is defined.
 */
namespace Zalnonor.SpatialManager.WinApp
{
    internal sealed class DebugTrace
    {
        [System.Diagnostics.Conditional("DEBUG")]
        public static void Trace(string message)
        {
        }
    }
}
