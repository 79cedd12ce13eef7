/*
 * Two modes of checking a value against a list; ContainsValue is the default.
 */
namespace GuiElements.Utils
{
    public enum ListValidationTypeEnum
    {
        ContainsValue,
        ValueСoincidence
    }
}
