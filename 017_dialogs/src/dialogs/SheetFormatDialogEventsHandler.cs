using System.Windows.Controls;
using GuiElements.Commands;
using GuiUtils;

namespace dialogs
{
	/// <summary>
	/// Event handler for the sheet format dialog.
	/// </summary>
	internal class SheetFormatDialogEventsHandler
	{
		unsafe SheetFormatDlgWPF* owner_;

		public SheetFormatDialogEventsHandler()
		{
		}
	};

}
