using System.Windows.Controls;
using cli;
using GuiElements.Commands;
using GuiUtils;
using GuiWindow;

namespace dialogs
{
	/// <summary>
	/// Event handler for the IGES import dialog.
	/// </summary>
	internal class IgesImportDialogEventsHandler
	{
		IgesImportDlgWPF.IgesImportDlgWPF owner_;

		public IgesImportDialogEventsHandler()
		{
		}
	};

}
