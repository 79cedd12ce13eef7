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

	public enum ItemType
	{
		Undef,
		Favorites,
		TopLevelDir,
		Directory,
		Template
	}
}
