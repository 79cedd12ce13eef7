/*
 * Stores the raw ParamTree pointer passed to its constructor in a private field.
 */
using System.Windows.Controls;

internal class NodeDraggingHandler
{
	private unsafe ParamTree* _tree;

	public unsafe NodeDraggingHandler(ParamTree* tree)
	{
		_tree = tree;
	}
}
