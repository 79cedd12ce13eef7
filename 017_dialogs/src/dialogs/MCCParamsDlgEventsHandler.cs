using System.Windows.Controls;
using GuiElements.Commands;
using GuiUtils;

namespace dialogs
{
	internal class MCCParamsDlgEventsHandler
	{
		unsafe MCCParamsDlgWPF* owner_;

		/// <summary>
		/// Button handlers for the MCC parameters dialog; none acts on its owner yet.
		/// </summary>
		private void RecalcMCCButtonClick()
		{
		}
		private void DensityFromBookButtonClick()
		{
		}
		private void MaterialFromBookButtonClick()
		{
		}
		private void MaterialFromListButtonClick()
		{
		}
		public MCCParamsDlgEventsHandler()
		{
		}
	};

}
