/*
 * Two license message kinds: Ends is 0 and Expired is 1.
 */
namespace GuiElements.Panels
{
	public enum LicenseMessageType
	{
		Ends, 
		Expired 
	}
}
