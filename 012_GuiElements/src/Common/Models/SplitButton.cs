using System.Windows.Controls;

namespace GuiElements.Common.Models
{
    /// <summary>
    /// Plain split button of the panels. The main window's help-over-button lookup accepts it
    /// beside the ribbon's ToolButton and ToolSplitButton and reads its command from
    /// Property.Command or from its IStateAware DataContext.
    /// </summary>
    public class SplitButton : Button
    {
    }
}
