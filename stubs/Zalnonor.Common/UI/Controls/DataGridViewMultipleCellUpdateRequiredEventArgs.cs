// Stand-in for the vendor's common library (Zalnonor.Common): event data of a grid asking to update several cells.
using System;

namespace Zalnonor.Common.UI.Controls
{
    /// <summary>
    /// Raised by a grid when several cells need their values written back; the handlers only pass
    /// it on, so it carries no data of its own.
    /// </summary>
    public class DataGridViewMultipleCellUpdateRequiredEventArgs : EventArgs
    {
    }
}
