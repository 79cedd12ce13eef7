/*
 * Icon kinds. Undefined is last, so a default value is Monochrome.
 */
namespace GuiElements.ToolBarTray
{
	public enum IconTypeEnum
	{
		Monochrome,
		Color,
		Undefined
	}
}
