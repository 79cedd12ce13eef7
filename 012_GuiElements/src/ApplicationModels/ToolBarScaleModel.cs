using GuiElements.Commands;
using GuiElements.ToolBarElements;

namespace GuiElements.ToolBarTray.Model
{
    /// <summary>
    /// Scale control of a specification tool bar; its value goes to the work view through Command.
    /// </summary>
    public class ToolBarScaleModel : ToolBarControlModel
    {
        public ToolBarScaleModel(CommandParams command)
        {
            Command = command;
        }
    }
}
