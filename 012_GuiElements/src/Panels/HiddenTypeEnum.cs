/*
 * Two ways to hide: Hidden is 0 and Collapsed is 1.
 */
namespace GuiElements.Panels
{
	public enum HiddenTypeEnum
	{
		Hidden,
		Collapsed
	}
}
