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
        /// <summary>
        /// Names the callers use: new tabs on top are the left ones, on the bottom the right ones;
        /// Window (a new window) is appended.
        /// </summary>
        [Description("OnTop")]
        OnTop = Left,
        [Description("OnBottom")]
        OnBottom = Right,
        [Description("Window")]
        Window = 2,
    }
}
