/// <summary>
/// Gives a style combo box of the context panel the host's style dialog and style items.
/// </summary>
internal unsafe class StyleContextPanelNativeProvider
{
    readonly ControlStyleService* stylesProvider_;

    public StyleContextPanelNativeProvider(ControlStyleService* stylesProvider)
    {
        stylesProvider_ = stylesProvider;
    }

    public int ShowStyleDialog(System.IntPtr parentWndHandle)
    {
        return stylesProvider_->ShowStyleDialog(parentWndHandle);
    }

    public GuiElements.Panels.Model.ParameterStyleComboItemModel CreateContextPanelComboBoxItem(int styleId)
    {
        return Module1.GetStyleComboItem(stylesProvider_, styleId);
    }
}
