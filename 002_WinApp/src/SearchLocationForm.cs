using System.Windows.Forms;

/// <summary>
/// The main window's location search window. MainForm only holds it; no member of it is called.
/// </summary>
internal sealed class SearchLocationForm : Form
{
}
