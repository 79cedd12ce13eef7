/*
 * Toolbar tray context-menu commands, with Undefined as the default 0.
 */
namespace GuiElements.ToolBarTray
{
	internal enum ContextMenuCommandEnum
	{
		Undefined,
		OneRowRibbon,
		TwoRowRibbon,
		ThreeRowRibbon,
		AddColumn,
		RemoveColumn,
		EliminateBasement,
		RemoveCommand,
		RemoveToolBar,
		RenameToolBar
	}
}
