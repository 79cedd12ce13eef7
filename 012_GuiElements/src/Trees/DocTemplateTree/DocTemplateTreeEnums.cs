namespace GuiElements.Trees.DocTemplateTree
{
	internal enum ContextMenuCommand
	{
		OpenFolder,
		CopyPath,
		RemoveFolder,
		CreateFromTemplate,
		EditTemplate
	}

	/// <summary>
	/// The context-menu command ids as the item models write them into WpfCommandParams; TreeItem
	/// reads them back as ContextMenuCommand.
	/// </summary>
	internal static class Command
	{
		public const uint CreateDoc = (uint)ContextMenuCommand.CreateFromTemplate;
		public const uint EditTemplate = (uint)ContextMenuCommand.EditTemplate;
		public const uint OpenDocument = (uint)ContextMenuCommand.OpenFolder;
		public const uint CopyFullPathToClipboard = (uint)ContextMenuCommand.CopyPath;
		public const uint RemoveUserTemplateDirectory = (uint)ContextMenuCommand.RemoveFolder;
	}

	public enum ItemType
	{
		Undef,
		Favorites,
		TopLevelDir,
		Directory,
		Template
	}
}
