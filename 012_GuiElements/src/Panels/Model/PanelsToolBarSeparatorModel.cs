/*
 * Adds no members: a distinct PanelsToolBarItemModel type with all base behaviour.
 */
namespace GuiElements.Panels.Model
{
    public class PanelsToolBarSeparatorModel : PanelsToolBarItemModel
    {
    }
}
