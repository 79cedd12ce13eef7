/*
 * Process panel button icons and multi-button message kinds.
 */
namespace GuiElements.Panels.Model
{
    public enum ProcPanelButtons
    {
        checkIcon,
        floppyIcon,
        newInputIcon,
        applyIcon
    }

    public enum MultiButtonMessageEnum
    {
        Application,
        Process,
        WmCommand
    }
}
