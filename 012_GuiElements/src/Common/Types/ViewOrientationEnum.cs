/*
 * Lists view orientations, with Undefined first as 0, converted through
 * ViewOrientationTypeConverter.
 */
using System.ComponentModel;
using GuiElements.Utils;

namespace GuiElements.Common.Types
{
	[TypeConverter(typeof(ViewOrientationTypeConverter))]
	public enum ViewOrientationEnum
	{
		Undefined,
		Custom,
		Top,
		Left,
		Front,
		Right,
		Rear,
		Bottom,
		Isometry,
		Dimetry,
		Unfold
	}
}
