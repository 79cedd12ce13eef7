using GuiElements.Common.Models;

namespace GuiElements.Panels.Constraints
{
    public class ConstraintsPanelButtonModel : BaseModel
    {
    }
}
