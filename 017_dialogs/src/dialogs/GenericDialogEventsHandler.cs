using System.Windows.Controls;
using cli;
using GuiElements.Commands;
using GuiUtils;
using GuiWindow;

namespace dialogs
{
	/// <summary>
	/// Event handler whose owner is a file dialog state.
	/// </summary>
	internal class GenericDialogEventsHandler
	{
		FileDialogState owner_;


		public GenericDialogEventsHandler()
		{
		}
	};

}
