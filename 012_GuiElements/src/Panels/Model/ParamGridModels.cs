/*
 * Parameter grid column widths from 25 to 200, column kinds, and check behaviours.
 */
namespace GuiElements.Panels.Model
{
	public enum ParamGridColumnWidthEnum
	{
		XS = 25,
		S = 50,
		M = 100,
		L = 150,
		XL = 200
	}

	public enum ParamGridColumnEnum
	{
		Text,
		RestrictedDouble,
		Integer,
		Check,
		LineStyle,
		ImageList,
		ComboBoxImage,
		Registrator,
		ComboBoxText
	}

	public enum ParamGridCheckBehaviorEnum
	{
		Unrestricted,
		AssignOnly,
		ClearOnly
	}
}
