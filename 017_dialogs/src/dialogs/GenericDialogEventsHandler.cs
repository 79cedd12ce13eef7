/*
 * Keeps a reference to a FileDialogState; Connect stores it only when the given owner is non-null.
 */
using System.Windows.Controls;
using GuiElements.Commands;
using GuiUtils;

namespace dialogs
{
	internal class GenericDialogEventsHandler
	{
		FileDialogState owner_;


		public GenericDialogEventsHandler()
		{
		}

		public void Connect(FileDialogState owner)
		{
			if (owner != null)
				owner_ = owner;
		}
	};

}
