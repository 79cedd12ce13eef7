using GuiElements.Common.Models;

namespace GuiElements.Panels.Model
{
    public class TextReplaceListItemModel : BaseModel
    {
    }
}
