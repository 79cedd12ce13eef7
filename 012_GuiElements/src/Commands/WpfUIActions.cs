using GuiElements.UICustomization;

namespace GuiElements.Commands
{
    /// <summary>
    /// WParam of the WPF commands sent by the context panel's customizing dialog. Apply, undo and
    /// redo go out under CMUN_UI_CUSTOMIZATION, whose WParam UICustomization.CommandExecuted reads
    /// as UICustomizeEnum, so they carry those values. The context change goes out with the context
    /// id in SParam; nothing matches its WParam, which follows in declaration order.
    /// </summary>
    public enum WpfUIActions : uint
    {
        WPF_APPLY = (uint)UICustomizeEnum.ApplyAndExit,
        WPF_UNDO = (uint)UICustomizeEnum.Undo,
        WPF_REDO = (uint)UICustomizeEnum.Redo,
        WPF_CONTEXT_PANEL_CHANGE_CONTEXT
    }
}
