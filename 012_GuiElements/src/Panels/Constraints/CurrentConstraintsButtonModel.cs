using GuiElements.Common.Models;

namespace GuiElements.Panels.Constraints
{
    public class CurrentConstraintsButtonModel : BaseModel
    {
    }
}
