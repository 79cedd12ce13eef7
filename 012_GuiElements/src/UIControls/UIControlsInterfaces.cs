/*
 * Contracts for controls that track their multiline status and for popups that can be asked to
 * close.
 */
namespace GuiElements.UIControls
{
	internal interface IMultiline
	{
		bool IsMultiline { get; }

		double MultilineTextWidth { get; }

		void UpdateMultilineStatus();
	}

	internal interface IStaysOpenPopup
	{
		void TryClose();
	}
}
