/*
 * Reuses the numbers of ParamGridColumnWidthEnum, 25 to 200, and adds Infinity as 201.
 */
namespace GuiElements.Panels.Model
{
	public enum GroupRegisterColumnWidthEnum
	{
		XS = ParamGridColumnWidthEnum.XS,
		S = ParamGridColumnWidthEnum.S,
		M = ParamGridColumnWidthEnum.M,
		L = ParamGridColumnWidthEnum.L,
		XL = ParamGridColumnWidthEnum.XL,
		Infinity = 201,
	}
}
