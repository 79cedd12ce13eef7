using System.Windows.Controls;
using cli;
using GuiElements.Commands;
using GuiUtils;
using GuiWindow;

namespace dialogs
{
	internal class ObjectPropertiesDialogEventsHandler
	{
		ObjectPropertiesDlgWPF.ObjectPropertiesDlgWPF owner_;
		public ObjectPropertiesDialogEventsHandler()
		{
		}

		/// <summary>
		/// Forwards the click to the properties dialog, which opens the density handbook.
		/// </summary>
		private void DensityHandbookButtonClick()
		{
			owner_.DoDensityHandbook();
		}
		/// <summary>
		/// Forwards the click to the properties dialog's MiS handbook.
		/// </summary>
		private void MiSHandbookButtonClick()
		{
			owner_.DoMiSHandbook();
		}
	};

}
