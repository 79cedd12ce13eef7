using GuiElements.Common.Models;

namespace GuiElements.LayoutManager
{
    /// <summary>
    /// The UI settings menu built by the layout manager (highlight, theme, scale, icons, tabs,
    /// language, panels, keyboard). RootElement is the caption of the button that opens it.
    /// </summary>
    public class UIMenuModel : MenuModel
    {
        public string RootElement { get; set; }
    }
}
