namespace GuiElements.ToolBarTray
{
    /// <summary>
    /// The split button of the set selector that lists the tool-bar sets (DataContext:
    /// SetSelectorComboButtonModel); the main window tells it from the command buttons by type.
    /// </summary>
    internal class SetSelectorComboButton : ToolSplitButton
    {
    }
}
