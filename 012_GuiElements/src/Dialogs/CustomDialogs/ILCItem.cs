/*
 * Items of an LC list report their kind and carry a settable TestIndex.
 */
namespace GuiElements.Dialogs.CustomDialogs
{
	public interface ILCItem
	{
		LCItemType GetItemType();

		int TestIndex { get; set; }
	}

	public enum LCItemType
	{
		TurnOnOff,
		LinkButton,
		Text,
		Licence,
		TextBox,
		TextBoxButton,
		LinkTextBox,
		CheckBox,
		Error
	}
}
