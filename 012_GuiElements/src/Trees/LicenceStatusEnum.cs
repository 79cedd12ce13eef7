/*
 * Licence statuses, with NoStatus as the default 0.
 */
namespace GuiElements.Trees
{
	public enum LicenceStatusEnum
	{
		NoStatus,
		Connected,
		Disconnected,
		Missing,
		Error
	}
}
