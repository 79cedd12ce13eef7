/*
 * Line thickness kinds, with UserDefined as the default 0.
 */
namespace GuiElements.UIControls
{
	public enum LineThicknessTypeEnum
	{
		UserDefined,
		Normal,
		Thin,
		Thick
	}
}
