using System.Windows;
using GuiElements.Common.Models;
using GuiElements.Common.Types;

namespace GuiElements.Trees
{
    /// <summary>
    /// Carries the node whose check box was clicked and the check box's new state (null when
    /// indeterminate).
    /// </summary>
    public class TreeNodeCheckBoxEventArgs : TreeEventArgs
    {
        public TreeNodeCheckBoxEventArgs(RoutedEvent routedEvent, BaseTreeItem node, bool? isChecked)
            : base(routedEvent, node)
        {
            IsChecked = isChecked;
        }

        public bool? IsChecked { get; }
    }
}
