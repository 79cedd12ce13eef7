/*
 * Routed event arguments for toolbar actions: they add an unsigned command code to the tree ID and
 * tree pointer held by the base class.
 */
using System;
using System.Windows;

using GuiElements.ApplicationModels;

namespace GuiElements.DocumentTree.PropertiesTree
{
    public class PropertiesTreeToolBarEventArgs : PropertiesTreeMainEventArgs
    {
        private uint _command;

        public PropertiesTreeToolBarEventArgs(RoutedEvent routedEvent, uint command, TreeID treeID, IntPtr treePtr) : base(routedEvent, treeID, treePtr)
        {
            _command = command;
        }

        public uint Command { get { return _command; } }

    }
}
