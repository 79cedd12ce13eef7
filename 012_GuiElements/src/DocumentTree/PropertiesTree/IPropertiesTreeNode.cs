/*
 * Cell content kinds, and a node interface with one internal member that creates the selection
 * adorner.
 */
using GuiElements.UIControls;

namespace GuiElements.DocumentTree.PropertiesTree
{
	public enum CellContentType
	{
		Unknown,
		Header,
		Designation,
		Property
	}

	public interface IPropertiesTreeNode
	{
		internal AdornerSelection CreateSelectionAdroner();
	}
}
