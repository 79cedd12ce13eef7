using System.ComponentModel;

namespace GuiThemes
{
    /// <summary>
    /// Values are implicit, 0 and 1, so reordering changes any stored value.
    /// </summary>
    public enum NewTabsDirectionEnum
    {
        [Description("Left")]
        Left,
        [Description("Right")]
        Right,
    }
}
