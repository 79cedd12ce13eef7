/*
 * Options dialog node kinds and value types, each with an undefined member as default.
 */
namespace GuiElements.Dialogs.OptionsDlg
{
	public enum ItemType
	{
		Undef,
		TopLevelNode,
		Node
	}

	public enum ValueType
	{
		Undefined,
		Int,
		Double,
		String
	}
}
