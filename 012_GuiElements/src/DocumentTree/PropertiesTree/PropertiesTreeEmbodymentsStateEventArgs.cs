/*
 * Routed event arguments that report a new boolean state for an embodiments section, identified by
 * its header text, along with the tree ID and pointer.
 */
using GuiElements.ApplicationModels;
using System;
using System.Windows;

namespace GuiElements.DocumentTree.PropertiesTree
{
    public class PropertiesTreeEmbodymentsStateEventArgs: PropertiesTreeMainEventArgs
    {
        bool _newState;
        string _header;
        /// <summary>
        /// The header comes before the state in the parameters; both are read-only afterwards.
        /// </summary>
        public PropertiesTreeEmbodymentsStateEventArgs(RoutedEvent routedEvent, TreeID treeID, IntPtr treePtr, string header, bool newState)
            :base(routedEvent, treeID, treePtr)
        {
            _header = header;
            _newState = newState;
        }

        public bool NewState
        {
            get { return _newState; }
        }

        public string Header
        {
            get { return _header; }
        }
    }
}
