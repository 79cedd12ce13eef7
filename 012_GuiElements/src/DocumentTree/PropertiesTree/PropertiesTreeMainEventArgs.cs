using System;
using System.Windows;

using GuiElements.ApplicationModels;

namespace GuiElements.DocumentTree.PropertiesTree
{
    /// <summary>
    /// Base of the main properties tree events: the tree's identity and its native pointer.
    /// </summary>
    public class PropertiesTreeMainEventArgs : RoutedEventArgs
    {
        private TreeID _treeID;
        private IntPtr _treePtr;

        public PropertiesTreeMainEventArgs(RoutedEvent routedEvent, TreeID treeID, IntPtr treePtr)
            : base(routedEvent)
        {
            _treeID = treeID;
            _treePtr = treePtr;
        }

        public TreeID TreeID
        {
            get { return _treeID; }
        }

        public IntPtr TreePtr
        {
            get { return _treePtr; }
        }
    }
}
