/*
 * Value types a panel control can carry, with Undefined first as 0.
 */
namespace GuiElements.Panels
{
	public enum ControlValueType
	{
		Undefined,
		Int,
		Double,
		String,
		UInt32
	}
}
