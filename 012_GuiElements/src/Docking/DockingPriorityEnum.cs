/*
 * Docking priorities spaced by 10, from None at 0 to Overlay at 30, so a numeric comparison orders
 * them.
 */
namespace GuiElements.Docking
{
	internal enum DockingPriorityEnum
	{
		None = 0,
		Tab = 10,
		Strand = 20,
		Overlay = 30
	}
}
