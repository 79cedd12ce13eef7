namespace dialogs
{
    /// <summary>
    /// The events handler that the native dialog wrapper keeps alive in its gcroot slot beside its dialog.
    /// </summary>
    internal class ReportStyleDialogEventsHandler
    {
    }
}
