/*
 * Text item model that differs from its base only by reporting the Error item kind.
 */
namespace GuiElements.Dialogs.CustomDialogs
{
    public class ErrorLCItemModel : TextLCItemModel
    {
        public override LCItemType GetItemType() { return LCItemType.Error; }
    }
}
