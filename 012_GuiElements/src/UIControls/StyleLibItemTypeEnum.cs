/*
 * Style library item kinds: a line style or a hatch style.
 */
namespace GuiElements.UIControls
{
	public enum StyleLibItemTypeEnum
	{
		LineStyle,
		HatchStyle
	}
}
