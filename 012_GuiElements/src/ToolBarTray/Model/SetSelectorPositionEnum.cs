/*
 * Where the set selector sits; a default value is Ribbon.
 */
namespace GuiElements.ToolBarTray.Model
{
	public enum SetSelectorPositionEnum
	{
		Ribbon,
		Left,
		Right
	}
}
