/*
 * Forwards commands run in a ContentDlgWPF frame back to that dialog: Connect records the owner
 * and subscribes to CommandExecuted, and each command's WParam goes to DoCommand.
 */
using GuiElements.Commands;
using GuiUtils;

namespace dialogs
{
	internal class ContentDialogEventsHandler
	{
		unsafe ContentDlgWPF* owner_;
		public ContentDialogEventsHandler()
		{
		}

		public unsafe void Connect(ContentDlgWPF* owner)
		{
			if (owner != null)
			{
				owner_ = owner;
				owner_->Frame.CommandExecuted += CommandExecuted;
			}
		}

		public unsafe void Disconnect()
		{
			// Removes the subscription from the recorded owner; with no recorded owner it does
			// nothing.
			if (owner_ != null)
				owner_->Frame.CommandExecuted -= CommandExecuted;
		}

		private unsafe void CommandExecuted(CommandParams cmd)
		{
			owner_->DoCommand(cmd.WParam);
		}
	};

}
