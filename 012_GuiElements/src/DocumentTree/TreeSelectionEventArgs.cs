/*
 * Routed event arguments for a tree selection change: on top of the node held by the base class
 * they carry the previously selected node, the modifier keys held and an optional native-sized
 * data value, all set once in the constructor.
 */
using System;

namespace GuiElements.DocumentTree
{
    using GuiElements.Common.Models;
    using GuiElements.Common.Types;
    using System.Windows;
    using System.Windows.Input;

    public class TreeSelectionEventArgs : TreeEventArgs
    {
        private BaseTreeItem _prevSelectedNode;
        private ModifierKeys _modifierKeys;
        private nint _nodeData;

        /// <summary>
        /// nodeData defaults to zero when whoever raises the event has no extra data to pass.
        /// </summary>
        public TreeSelectionEventArgs(RoutedEvent routedEvent, BaseTreeItem node, BaseTreeItem prevSelectedNode, ModifierKeys modifierKeys, nint nodeData = default(nint) )
            : base(routedEvent, node)
        {
            _prevSelectedNode = prevSelectedNode;
            _modifierKeys = modifierKeys;
            _nodeData = nodeData;
        }

        public BaseTreeItem PrevSelectedNode => _prevSelectedNode;

        public ModifierKeys ModifierKeys => _modifierKeys;

        public nint NodeData => _nodeData;
    }
}
