using System.Windows.Controls;
using cli;
using GuiElements.Commands;
using GuiUtils;
using GuiWindow;

namespace dialogs
{
	/// <summary>
	/// Event handler for the sheet format dialog.
	/// </summary>
	internal class SheetFormatDialogEventsHandler
	{
		SheetFormatDlgWPF.SheetFormatDlgWPF owner_;

		public SheetFormatDialogEventsHandler()
		{
		}
	};

}
