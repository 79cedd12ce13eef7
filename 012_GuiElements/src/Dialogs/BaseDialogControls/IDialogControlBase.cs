using System;
using System.Windows;

namespace GuiElements.Dialogs.BaseDialogControls
{
	/// <summary>
	/// Identifies a dialog button. Default is the last member, so adding a button above it changes
	/// its numeric value.
	/// </summary>
	public enum Buttons
	{
		Positive,
		Negative,
		Cancel,
		Help,
		Additional,
		ReadMore,
		Default,

		// The names the host bridge (017) reads the result by: a yes/no message box answers with
		// the positive and negative buttons, the layer-specific choice with the additional one.
		Yes = Positive,
		No = Negative,
		LayerSpecific = Additional
	}

	/// <summary>
	/// Contract for content hosted in a base dialog. The bool results of the click handlers let the
	/// content accept or refuse the action that follows.
	/// </summary>
	public interface IBaseDialogControl
	{
        bool PositiveButtonClick();
        bool NegativeButtonClick();
        bool CancelButtonClick();
        bool AdditionalButtonClick();
        void HelpButtonClick();

		object GetData();

		UIElement GetElementToFocus();

		/// <summary>
		/// Receives window-message parameters from the parent as raw pointer-sized values, left for
		/// the implementer to interpret.
		/// </summary>
		void OnParentNotify(IntPtr wParam, IntPtr lParam);
	}
}
