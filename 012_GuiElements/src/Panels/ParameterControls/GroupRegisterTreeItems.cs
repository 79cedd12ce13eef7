using System.Windows;
using System.Windows.Controls;

namespace GuiElements.Panels.ParameterControls
{
    /// <summary>
    /// Item container of the group register tree; the context menu is offered only inside one.
    /// </summary>
    internal class GroupRegisterTreeItem : TreeViewItem
    {
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new GroupRegisterTreeItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is GroupRegisterTreeItem;
        }
    }

    /// <summary>
    /// Flat button drawn only as an outline (the trash button of the group register).
    /// </summary>
    internal class OutlineButton : Button
    {
    }
}
