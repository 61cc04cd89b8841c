// Stand-in for the commercial DevComponents DotNetBar library: enumerations and small style holders.
namespace DevComponents.DotNetBar
{
    using System.Drawing;

    public enum eOrientation { Horizontal, Vertical }
    public enum eCornerType { Inherit, Square, Rounded, Diagonal }
    public enum eVerticalItemsAlignment { Top, Middle, Bottom }
    public enum eItemAlignment { Near, Center, Far }
    public enum eButtonStyle { Default, TextOnlyAlways, ImageAndText }
    public enum eDotNetBarStyle { OfficeXP, Office2003, VS2005, Office2007, StyleManagerControlled }
    public enum eMenuVisibility { VisibleAlways, VisibleIfRecentlyUsed }
    public enum eCheckBoxStyle { CheckBox, RadioButton }
    public enum eTabStripAlignment { Top, Bottom, Left, Right }
    public enum eLayoutType { Toolbar, DockContainer }
    public enum eBarType { Toolbar, StatusBar, DockWindow }
    public enum eGrabHandleStyle { None, Caption }
    public enum eBorderSide { None = 0, Left = 1, Right = 2, Top = 4, Bottom = 8 }
    public enum eBorderType { None, SingleLine }
    public enum eColorSchemePart { None, BarBackground, BarDockedBorder, ItemText }
    public enum eButtonColor { Office2007WithBackground, OrangeWithBackground }
    public enum eStyle { Office2007Blue, Office2007Silver, Office2007Black }
    public enum eShortcut { None, F1, CtrlA, CtrlC, CtrlV, CtrlX, CtrlY, CtrlZ, Del, Ins }

    /// <summary>Background style of an item or panel; the margins pad its contents.</summary>
    public class ElementStyle
    {
        public string Class { get; set; }
        public eCornerType CornerType { get; set; }
        public int MarginLeft { get; set; }
        public int MarginRight { get; set; }
    }

    public class ColorEx
    {
        public eColorSchemePart ColorSchemePart { get; set; }
    }

    /// <summary>Style of a dock panel.</summary>
    public class ItemStyle
    {
        public StringAlignment Alignment { get; set; }
        public ColorEx BackColor1 { get; } = new ColorEx();
        public ColorEx BorderColor { get; } = new ColorEx();
        public ColorEx ForeColor { get; } = new ColorEx();
        public int GradientAngle { get; set; }
    }
}
