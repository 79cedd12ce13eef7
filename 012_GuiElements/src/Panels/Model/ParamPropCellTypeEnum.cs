/*
 * Cell value kinds for parameter and property cells, stored as uint.
 */
namespace GuiElements.Panels.Model
{
	public enum ParamPropCellTypeEnum : uint
	{
		String,
		Double,
		Boolean,
		ComboIndex,
		Link,
		Designation,
		Color,
		NumericComboIndex
	}
}
