using System.Windows.Controls;
using cli;
using GuiElements.Commands;
using GuiUtils;
using GuiWindow;

namespace dialogs
{
	/// <summary>
	/// Event handler for the IGES export dialog.
	/// </summary>
	internal class IgesExportDialogEventsHandler
	{
		IgesExportDlgWPF.IgesExportDlgWPF owner_;

		public IgesExportDialogEventsHandler()
		{}
	};

}
