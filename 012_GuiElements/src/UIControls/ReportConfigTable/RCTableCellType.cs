/*
 * Report config table cell kinds; Combo is the default 0.
 */
namespace GuiElements.UIControls.ReportConfigTable
{
	public enum RCTableCellType
	{
		Combo,
		Check,
		Button,
		Text,
		Int,
		Double
	}
}
