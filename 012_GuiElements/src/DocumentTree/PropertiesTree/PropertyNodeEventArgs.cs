/*
 * Routed event arguments that identify a properties-tree cell by an IntPtr to node data and a cell
 * id string, both fixed at construction. The command variant also carries CommandParams, whose
 * property stays settable after the event is raised.
 */
using System;
using System.Windows;

using GuiElements.Commands;

namespace GuiElements.DocumentTree.PropertiesTree
{
    public class PropertyNodeEventArgs : RoutedEventArgs
    {
        private String _cellId;
        private IntPtr _nodeDataPtr;

        public PropertyNodeEventArgs(RoutedEvent routedEvent, IntPtr nodeDataPtr, string cellId)
            : base(routedEvent)
        {
            _cellId = cellId;
            _nodeDataPtr = nodeDataPtr;
        }

        public String CellId
        {
            get
            {
                return _cellId;
            }
        }

        public IntPtr NodeDataPtr
        {
            get
            {
                return _nodeDataPtr;
            }
        }
    }

    public class PropertyNodeCommandEventArgs : PropertyNodeEventArgs
    {
        public PropertyNodeCommandEventArgs(RoutedEvent routedEvent, IntPtr nodeDataPtr, string cellId, CommandParams cmd)
            : base(routedEvent, nodeDataPtr, cellId)
        {
            // Command is the only member of these arguments that handlers can replace.
            Command = cmd;
        }

        public CommandParams Command
        {
            get;
            set;
        }
    }
}
