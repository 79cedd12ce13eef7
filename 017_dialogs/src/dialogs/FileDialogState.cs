namespace dialogs
{
    /// <summary>
    /// The owner of GenericDialogEventsHandler: the state of a file dialog.
    /// </summary>
    internal class FileDialogState
    {
    }
}
