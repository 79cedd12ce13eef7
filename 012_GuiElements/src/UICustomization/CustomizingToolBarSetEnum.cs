/*
 * Toolbar set edits, UI customization actions, and the kinds of undo operation for customization.
 */
namespace GuiElements.UICustomization
{
	public enum CustomizingToolBarSetEnum
	{
		Delete,
		IconChange,
		DisplaySet,
		Rename
	}

	public enum UICustomizeEnum
	{
		Enter,
		Exit,
		ApplyAndExit,
		Undo,
		Redo,
		Save,
		Load,
		Reset,
		ExpandBasement,

		// Names the main window (015) gives the same items.
		UNDO_STACK = Undo,
		/// <summary>
		/// UNDO_STACK is 3, REDO_STACK is 4 and RIBBON_FILL is 8. Each alias is set by name, so
		/// reordering the members keeps every alias equal to its target.
		/// </summary>
		REDO_STACK = Redo,
		RIBBON_FILL = ExpandBasement
	}

	internal enum UndoOperationType
	{
		ToolBarChanged,
		AddToolBarOperation,
		RemoveToolBarOperation,
		ToolBarLayoutChanged,
		AddToolBarSet,
		RemoveToolBarSet,
		MoveToolBarSet,
		ToolBarSetIconChanged,
		ToolBarSetHeaderChanged,
		ToolBarSetVisibilityChanged,
		RibbonRowsChanged,
		CombinedOperation,
		ContextPanelChanged
	}
}
