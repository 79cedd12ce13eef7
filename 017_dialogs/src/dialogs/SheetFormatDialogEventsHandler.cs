/*
 * Keeps a pointer to a SheetFormatDlgWPF owner; Connect stores it only when the given pointer is
 * non-null.
 */
using System.Windows.Controls;
using GuiElements.Commands;
using GuiUtils;

namespace dialogs
{
	internal class SheetFormatDialogEventsHandler
	{
		unsafe SheetFormatDlgWPF* owner_;

		public unsafe void Connect(SheetFormatDlgWPF* owner)
		{
			if (owner != null)
				owner_ = owner;
		}

		public SheetFormatDialogEventsHandler()
		{
		}
	};

}
