/*
 * Validation result levels; values rise 0, 1, 2 from No through Error.
 */
namespace GuiElements.Utils
{
    public enum ValidationErrorTypeEnum
    {
        No,
        Warning,
        Error
    }
}
