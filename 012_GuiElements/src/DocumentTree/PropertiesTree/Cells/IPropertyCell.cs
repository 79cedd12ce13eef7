/*
 * A properties-tree cell that can switch edit mode, take focus and commit an edit.
 */
namespace GuiElements.DocumentTree.PropertiesTree.Cells
{
	internal interface IPropertyCell
	{
		bool IsEditMode { get; set; }

		void FocusCell();

		void CommitEdit();
	}
}
