// Stand-in for the commercial DevComponents DotNetBar library: enumerations and small style holders.
namespace DevComponents.DotNetBar
{
    using System.Drawing;

    public enum eOrientation { Horizontal, Vertical }
    public enum eCornerType { Inherit, Square }
    public enum eVerticalItemsAlignment { Top, Middle }
    public enum eItemAlignment { Near }
    public enum eButtonStyle { Default, ImageAndText }
    /// <summary>
    /// This stub lists only these two styles; the DotNetBar enumeration has more, such as
    /// Office2003 and Office2007.
    /// </summary>
    public enum eDotNetBarStyle { OfficeXP, StyleManagerControlled }
    public enum eMenuVisibility { VisibleAlways }
    public enum eCheckBoxStyle { CheckBox, RadioButton }
    public enum eTabStripAlignment { Top, Bottom, Left }
    public enum eLayoutType { Toolbar, DockContainer }
    public enum eBarType { Toolbar, StatusBar, DockWindow }
    public enum eGrabHandleStyle { None, Caption }
    public enum eBorderSide { None = 0, Bottom = 8 }
    public enum eBorderType { None, SingleLine }
    public enum eColorSchemePart { None, BarBackground, BarDockedBorder, ItemText }
    public enum eButtonColor { Office2007WithBackground, OrangeWithBackground }
    public enum eStyle { Office2007Blue }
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
