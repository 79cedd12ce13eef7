/*
 * Link colour themes, with ResetValue as the last member.
 */
namespace GuiElements.UIControls
{
	public enum LinkThemeEnum
	{
		Red,
		Green,
		Blue,
		ResetValue
	}
}
