/*
 * Keeps a pointer to an IgesExportDlgWPF owner; Connect stores it only when the pointer is
 * non-null.
 */
using System.Windows.Controls;
using GuiElements.Commands;
using GuiUtils;

namespace dialogs
{
	internal class IgesExportDialogEventsHandler
	{
		unsafe IgesExportDlgWPF* owner_;

		public unsafe void Connect(IgesExportDlgWPF* owner)
		{
			if (owner != null)
				owner_ = owner;
		}

		public IgesExportDialogEventsHandler()
		{}
	};

}
