/*
 * Keeps a pointer to a LayersFilterDlgWPF owner; Connect stores it only when given a non-null
 * pointer, otherwise leaving owner_ unchanged.
 */
using System.Windows.Controls;
using GuiElements.Commands;
using GuiUtils;

namespace dialogs
{
	internal class LayersFilterDialogEventsHandler
	{
		unsafe LayersFilterDlgWPF* owner_;

		public unsafe void Connect(LayersFilterDlgWPF* owner)
		{
			if (owner != null)
				owner_ = owner;
		}


		public LayersFilterDialogEventsHandler()
		{
		}
	};

}
