using cli;
using GuiElements.Commands;
using GuiUtils;
using GuiWindow;
using UI_App;

namespace dialogs
{
	/// <summary>
	/// Routes executed commands to the content dialog.
	/// </summary>
	internal class ContentDialogEventsHandler
	{
		ContentDlgWPF.ContentDlgWPF owner_;
		public ContentDialogEventsHandler()
		{
		}

		/// <summary>
		/// Only the command's WParam reaches the content dialog; other fields of the command are
		/// not passed on.
		/// </summary>
		private void CommandExecuted(CommandParams cmd)
		{
			owner_.DoCommand(cmd.WParam);
		}
	};

}
