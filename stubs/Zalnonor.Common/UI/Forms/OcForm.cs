// Stand-in for the vendor's common library (Zalnonor.Common): base form of the program's windows.
using System.Windows.Forms;

namespace Zalnonor.Common.UI.Forms
{
    /// <summary>
    /// The base of the program's forms; the forms use nothing beyond a plain form.
    /// </summary>
    public class OcForm : Form
    {
    }
}
