/*
 * A context panel separator item that holds only its description.
 */
namespace GuiElements.ContextPanel
{
    public class ContextPanelSeparatorModel : ContextPanelItemModel
    {
        public ContextPanelSeparatorModel(GuiResources.ContextPanelItemDescription itemDescription)
        {
            ItemDescription = itemDescription;
        }
    }
}
