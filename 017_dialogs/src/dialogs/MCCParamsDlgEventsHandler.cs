/*
 * Binds four button-click events of an MCCParamsDlgWPF frame to handler methods of this class.
 * Connect records the owner and subscribes all four. Disconnect removes the same four
 * subscriptions from the recorded owner, so it has effect only after a Connect with a non-null
 * pointer.
 */
using System.Windows.Controls;
using GuiElements.Commands;
using GuiUtils;

namespace dialogs
{
	internal class MCCParamsDlgEventsHandler
	{
		unsafe MCCParamsDlgWPF* owner_;

		private void RecalcMCCButtonClick()
		{
		}
		/// <summary>
		/// Receives the flag the frame passes with the density-from-book click.
		/// </summary>
		private void DensityFromBookButtonClick(bool densityFromBook)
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

		public unsafe void Connect(MCCParamsDlgWPF* owner)
		{
			if (owner != null)
			{
				owner_ = owner;
				owner_->Frame.RecalcMCCButtonClick += RecalcMCCButtonClick;
				owner_->Frame.DensityFromBookButtonClick += DensityFromBookButtonClick;
				owner_->Frame.MaterialFromBookButtonClick += MaterialFromBookButtonClick;
				owner_->Frame.MaterialFromListButtonClick += MaterialFromListButtonClick;
			}
		}

		public unsafe void Disconnect()
		{
			// A null owner_ means no owner was recorded, so nothing was subscribed.
			if (owner_ != null)
			{
				owner_->Frame.RecalcMCCButtonClick -= RecalcMCCButtonClick;
				owner_->Frame.DensityFromBookButtonClick -= DensityFromBookButtonClick;
				owner_->Frame.MaterialFromBookButtonClick -= MaterialFromBookButtonClick;
				owner_->Frame.MaterialFromListButtonClick -= MaterialFromListButtonClick;
			}
		}
	};

}
