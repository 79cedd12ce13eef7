/*
 * Expression kinds, spin message kinds, angle units and the two coordinate indices of a 2D point
 * control.
 */
namespace GuiElements.Panels
{
	public enum ExpressionTypeEnum
	{
		numericValue,
		numericExpression,
		expression,
		syntaxError
	}

	public enum SpinMessageType
	{
		No,
		NewValue,
		SpinNewValue
	}

	public enum AngleUnitsEnum
	{
		Denary,
		GradMinSec,
		Radian
	}

	public enum Point2DCoordinateEnum
	{
		Coordinate0,
		Coordinate1
	}
}
