/*
 * Group item kinds. Because undef comes last, a default value is properties.
 */
namespace GuiElements.Panels.Model
{
	public enum GroupItemsTypeEnum
	{
		properties,
		parameters,
		undef
	}
}
