/*
 * Keeps a pointer to an IgesImportDlgWPF owner; Connect stores it only when the pointer is
 * non-null.
 */
using System.Windows.Controls;
using GuiElements.Commands;
using GuiUtils;

namespace dialogs
{
	internal class IgesImportDialogEventsHandler
	{
		unsafe IgesImportDlgWPF* owner_;

		public unsafe void Connect(IgesImportDlgWPF* owner)
		{
			if (owner != null)
				owner_ = owner;
		}

		public IgesImportDialogEventsHandler()
		{
		}
	};

}
