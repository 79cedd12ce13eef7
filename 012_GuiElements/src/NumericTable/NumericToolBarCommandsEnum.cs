/*
 * Numeric table toolbar commands as uint ids, with Undefined as 0.
 */
namespace GuiElements.NumericTable
{
	public enum NumericToolBarCommandsEnum : uint
	{
		Undefined,
		AddObj,
		DeleteObj,
		MoveUp,
		MoveDown,
		Scale
	}
}
