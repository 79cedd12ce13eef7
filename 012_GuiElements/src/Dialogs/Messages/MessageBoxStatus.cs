/*
 * Message box statuses, with ms_Undefined as the default 0.
 */
namespace GuiElements.Dialogs.Messages
{
    public enum MessageBoxStatus
    {
        ms_Undefined,
        ms_Warning,
        ms_Error,
        ms_Confirmation,
        ms_Information,
        ms_Deletion
    }
}
