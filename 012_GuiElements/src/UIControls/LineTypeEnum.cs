/*
 * Two line types: Solid is 0 and Broken is 1.
 */
namespace GuiElements.UIControls
{
	public enum LineTypeEnum
	{
		Solid,
		Broken
	}
}
