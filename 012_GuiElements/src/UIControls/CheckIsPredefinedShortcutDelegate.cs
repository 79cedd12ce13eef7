/*
 * Delegate type that takes a KeyShortcut and returns a boolean answer.
 */
using GuiElements.Common.Shortcuts;

namespace GuiElements.UIControls
{
	public delegate bool CheckIsPredefinedShortcutDelegate(KeyShortcut shortcut);
}
