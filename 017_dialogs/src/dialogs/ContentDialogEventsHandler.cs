using GuiElements.Commands;
using GuiUtils;

namespace dialogs
{
	/// <summary>
	/// Routes executed commands to the content dialog.
	/// </summary>
	internal class ContentDialogEventsHandler
	{
		unsafe ContentDlgWPF* owner_;
		public ContentDialogEventsHandler()
		{
		}

		/// <summary>
		/// Only the command's WParam reaches the content dialog; other fields of the command are
		/// not passed on.
		/// </summary>
		private unsafe void CommandExecuted(CommandParams cmd)
		{
			owner_->DoCommand(cmd.WParam);
		}
	};

}
