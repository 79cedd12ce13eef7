/*
 * Routed event arguments that report a properties tree switching mode, given as a single boolean,
 * along with the tree ID and pointer passed to the base.
 */
using GuiElements.ApplicationModels;
using System;
using System.Windows;

namespace GuiElements.DocumentTree.PropertiesTree
{
    public class PropertiesTreeModeChangedEventArgs: PropertiesTreeMainEventArgs
    {
        bool _newMode;

        public PropertiesTreeModeChangedEventArgs(RoutedEvent routedEvent, TreeID id, IntPtr treePtr, bool newMode)
            : base(routedEvent, id, treePtr)
        {
            _newMode = newMode;
        }

        public bool NewMode
        {
            get { return _newMode; }
        }
    }

}
