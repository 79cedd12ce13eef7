/*
 * Commands offered for document tabs, from closing to copying the full name.
 */
namespace GuiElements.DocumentTabControl
{
	internal enum CommandType
	{
		Close,
		CloseAll,
		NewDocumentWindow,
		CloseOthersDocumentWindow,
		MoveToNewAppWindow,
		OpenFileFolder,
		CopyFullName
	}
}
