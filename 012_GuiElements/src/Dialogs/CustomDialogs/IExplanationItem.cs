/*
 * Explanation items report their kind: text, link or preview.
 */
namespace GuiElements.Dialogs.CustomDialogs
{
    public interface IExplanationItem
    {
        ExplanationItemType GetItemType();
    }

    public enum ExplanationItemType
    {
        Text,
        Link,
        Preview
    }
}
