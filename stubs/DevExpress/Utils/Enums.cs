// Stand-in for DevExpress.Utils enumerations (DevExpress WinForms, not served by any package
// registry). Only the values the code names; they map onto Windows Forms text alignment.
namespace DevExpress.Utils
{
    public enum DefaultBoolean
    {
        True,
        False,
        Default
    }

    public enum HorzAlignment
    {
        Default,
        Near,
        Center,
        Far
    }

    public enum VertAlignment
    {
        Default,
        Top,
        Center,
        Bottom
    }

    public enum WordWrap
    {
        Default,
        Wrap,
        NoWrap
    }

    public enum FormatType
    {
        None,
        Numeric,
        DateTime,
        Custom
    }

    public enum GroupElementLocation
    {
        Default,
        BeforeText,
        AfterText
    }

    public enum ToolTipAnchor
    {
        Default,
        Object,
        Cursor
    }

    public enum ToolTipLocation
    {
        Default,
        LeftTop,
        LeftCenter,
        LeftBottom,
        TopLeft,
        TopCenter,
        TopRight,
        RightTop,
        RightCenter,
        RightBottom,
        BottomLeft,
        BottomCenter,
        BottomRight
    }

    public enum ToolTipType
    {
        Default,
        Standard,
        SuperTip,
        Flyout
    }
}
