/*
 * Defines two argument holders for tree toolbar actions. One is a plain object carrying a command
 * code, the target node and its tree id; the other is a routed-event argument carrying an
 * IStateAware model for handlers of the event it is raised with.
 */
using GuiElements.ApplicationModels;
using GuiElements.Common;
using GuiElements.Common.Models;
using GuiUtils;
using System.Windows;
using System.Windows.Controls;

namespace GuiElements.DocumentTree
{
    public class TransparentTreeToolBarEventArgs
    {
        /// <summary>
        /// All three values are fixed here; the matching properties are read-only.
        /// </summary>
        public TransparentTreeToolBarEventArgs(uint command, BaseTreeItem node, TreeID treeID)
        {
            _treeID = treeID;
            _command = command;
            _node = node;
        }

        private TreeID _treeID;
        public uint Command => _command;
        public BaseTreeItem NodeModelItem => _node;
        public TreeID TreeID => _treeID;
        private uint _command;
        private BaseTreeItem _node;
    }

    public class TranspTreeToolBarCanExecEventArgs : RoutedEventArgs
    {
        public TranspTreeToolBarCanExecEventArgs(RoutedEvent routedEvent, IStateAware model) : base(routedEvent)
        {
            _model = model;
        }

        public IStateAware Model => _model;

        private IStateAware _model;
    }

}
