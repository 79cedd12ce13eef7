using GuiElements.Commands;
using GuiElements.ToolBarElements;

namespace GuiElements.ToolBarTray.Model
{
    /// <summary>
    /// Page control of a specification tool bar; its value goes to the work view through Command.
    /// </summary>
    public class ToolBarPageModel : ToolBarControlModel
    {
        public ToolBarPageModel(CommandParams command)
        {
            Command = command;
        }
    }
}
