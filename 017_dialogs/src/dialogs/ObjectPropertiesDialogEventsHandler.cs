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

		/// <summary>
		/// Forwards the click to the properties dialog, which opens the density handbook.
		/// </summary>
		private unsafe void DensityHandbookButtonClick()
		{
			owner_->DoDensityHandbook();
		}
		/// <summary>
		/// Forwards the click to the properties dialog's MiS handbook.
		/// </summary>
		private unsafe void MiSHandbookButtonClick()
		{
			owner_->DoMiSHandbook();
		}
	};

}
