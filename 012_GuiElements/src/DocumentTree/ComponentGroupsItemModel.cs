using System.Windows;
using GuiElements.Common.Types;

namespace GuiElements.DocumentTree
{
    /// <summary>
    /// Node of the component groups tree (ComponentGroupsTree / ComponentGroupsTreeItem).
    /// </summary>
    public class ComponentGroupsItemModel : ExplorerTreeItemModel
    {
        public override TreeItemType Type()
        {
            return TreeItemType.cmpGrpNode;
        }

        public override FrameworkElement ProvideRoamingControl()
        {
            return new DraggedNode();
        }
    }
}
