using GuiElements.Common.Models;

namespace GuiElements.ApplicationModels
{
    public class ToolBarScaleModel : BaseModel
    {
    }
}
