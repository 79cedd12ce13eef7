/*
 * Data table cells report their type: text, integer, double or button.
 */
namespace GuiElements.UIControls.DataTableControl
{
	public interface IDataTableCell
	{
		TableCellType GetCellType();
	}

	public enum TableCellType
	{
		Text,
		Integer,
		Double,
		Button,
	}
}
