/*
 * Routes two handbook button clicks from an ObjectPropertiesDlgWPF frame back to the dialog:
 * DensityHandbookButtonClick calls DoDensityHandbook and MiSHandbookButtonClick calls
 * DoMiSHandbook. Connect records the owner and subscribes both; Disconnect unsubscribes both.
 */
using System.Windows.Controls;
using GuiElements.Commands;
using GuiUtils;

namespace dialogs
{
	internal class ObjectPropertiesDialogEventsHandler
	{
		unsafe ObjectPropertiesDlgWPF* owner_;
		public ObjectPropertiesDialogEventsHandler()
		{
		}

		public unsafe void Connect(ObjectPropertiesDlgWPF* owner)
		{
			if (owner != null)
			{
				owner_ = owner;
				owner_->Frame.DensityHandbookButtonClick += DensityHandbookButtonClick;
				owner_->Frame.MiSHandbookButtonClick += MiSHandbookButtonClick;
			}
		}

		public unsafe void Disconnect()
		{
			if (owner_ != null)
			{
				owner_->Frame.DensityHandbookButtonClick -= DensityHandbookButtonClick;
				owner_->Frame.MiSHandbookButtonClick -= MiSHandbookButtonClick;
			}
		}

		/// <summary>
		/// Dereferences owner_, which Connect sets before subscribing this handler.
		/// </summary>
		private unsafe void DensityHandbookButtonClick()
		{
			owner_->DoDensityHandbook();
		}
		private unsafe void MiSHandbookButtonClick()
		{
			owner_->DoMiSHandbook();
		}
	};

}
