using GuiElements.UICustomization;

namespace GuiElements.Common.Models
{
	/// <summary>
	/// Menu codes of the UI customization menu. Each equals the UICustomizeEnum action that
	/// UICustomization.CommandExecuted runs for it.
	/// </summary>
	public enum UILayerCommandsIDs : uint
	{
		CMUN_UI_CUSTOMIZE = (uint)UICustomizeEnum.Enter,
		CMUN_UI_CUSTOMIZATION_CANCEL = (uint)UICustomizeEnum.Exit,
		CMUN_UI_CUSTOMIZATION = (uint)UICustomizeEnum.ApplyAndExit,
		CMUN_UNDO_HISTORY = (uint)UICustomizeEnum.Undo,
		CMUN_REDO_HISTORY = (uint)UICustomizeEnum.Redo,
		CMUN_SAVE_UI_CONFIGURATION = (uint)UICustomizeEnum.Save,
		CMUN_LOAD_UI_CONFIGURATION = (uint)UICustomizeEnum.Load,
		CMUN_RESET_UI_CONFIGURATION = (uint)UICustomizeEnum.Reset,
		CMUN_TOGGLE_RIBBON_BOTTOMPART = (uint)UICustomizeEnum.ExpandBasement
	}
}
