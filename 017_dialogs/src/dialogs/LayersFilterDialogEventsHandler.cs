using System.Windows.Controls;
using cli;
using GuiElements.Commands;
using GuiUtils;
using GuiWindow;

namespace dialogs
{
	/// <summary>
	/// Event handler for the layers filter dialog.
	/// </summary>
	internal class LayersFilterDialogEventsHandler
	{
		LayersFilterDlgWPF.LayersFilterDlgWPF owner_;


		public LayersFilterDialogEventsHandler()
		{
		}
	};

}
