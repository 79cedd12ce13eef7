/*
 * Defines horizontal (three values) and vertical (two values) option enums, both zero-based.
 */
namespace GuiElements.Dialogs.CustomDialogs
{
	public enum HorizontalDimOptionEnum
	{
		RightBoundTransfer = 0,
		TextNarrow,
		RowsFormat
	}

	public enum VerticalDimOptionEnum
	{
		BottomBoundTransfer = 0,
		RowsStep
	}
}
