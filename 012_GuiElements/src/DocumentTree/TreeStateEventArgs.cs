/*
 * Tree-node event arguments that add a read-only uint state. The routed event may be null when the
 * object only travels as a command parameter.
 */
using GuiElements.Common.Models;
using GuiElements.Common.Types;
using System.Windows;

namespace GuiElements.DocumentTree
{
    public class TreeStateEventArgs : TreeEventArgs
    {
        public TreeStateEventArgs(RoutedEvent routedEvent, BaseTreeItem node, uint state)
            : base(routedEvent, node)
        {
            _state = state;
        }

        public uint State
        {
            get
            {
                return _state;
            }
        }

        private readonly uint _state;
    }
}
