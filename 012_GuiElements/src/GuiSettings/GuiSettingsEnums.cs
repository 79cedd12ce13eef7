/*
 * Product editions and the kinds of UI version data.
 */
namespace GuiElements.GuiSettings
{
	public enum ProductVersionEnum
	{
		Default,
		Viewer,
		SPDS,
		Home,
		Study
	}

	public enum UIVersionEnum
	{
		resourcesData,
		layoutData,
		kset
	}
}
