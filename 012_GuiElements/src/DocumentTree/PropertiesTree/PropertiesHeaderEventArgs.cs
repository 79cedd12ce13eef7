/*
 * Routed event arguments that name a properties-tree header by a string ID and forward the tree
 * pointer and TreeID to the shared base.
 */
using GuiElements.ApplicationModels;
using System;

namespace GuiElements.DocumentTree.PropertiesTree
{
    using Commands;
    using System.Windows;

    public class PropertiesHeaderEventArgs: PropertiesTreeMainEventArgs
    {
        string _id;

        /// <summary>
        /// The tree pointer comes before the TreeID here, but the base constructor takes them in
        /// the reverse order.
        /// </summary>
        public PropertiesHeaderEventArgs(RoutedEvent routedEvent, IntPtr treePtr, TreeID treeID, string id)
            : base(routedEvent, treeID, treePtr)
        {
            _id = id;
        }

        public string ID
        {
            get { return _id; }
        }

    }
}
