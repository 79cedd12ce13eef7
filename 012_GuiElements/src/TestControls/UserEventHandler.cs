/*
 * Delegates for compact mode, theme and visibility changes, each taking one argument object.
 */
namespace GuiElements.TestControls
{
    public delegate void CompactModeHandler(CompactModeChangedArgs e);

    public delegate void ThemeChangeHandler(ThemeChangeArgs e);

    public delegate void VisibilityHandler(VisibilityChangedArgs e);
}
