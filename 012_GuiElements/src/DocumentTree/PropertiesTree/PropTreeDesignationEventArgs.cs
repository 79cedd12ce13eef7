/*
 * Routed event arguments that carry a properties-tree node model along with the tree identifier.
 * The activated variant also carries a caret position. Both pass IntPtr.Zero to the base as the
 * tree pointer, so only the node and TreeID identify the source.
 */
using GuiElements.ApplicationModels;
using GuiElements.DocumentTree.PropertiesTree.Models;
using System;
using System.Windows;

namespace GuiElements.DocumentTree.PropertiesTree
{
    public class PropTreeDesignationBaseEventArgs : PropertiesTreeMainEventArgs
    {
        public PropTreeDesignationBaseEventArgs(RoutedEvent routedEvent, TreeID treeID, PropertiesTreeNodeModel node) 
          : base(routedEvent, treeID, IntPtr.Zero)
        {
            Node = node;
        }

        public PropertiesTreeNodeModel Node { get; set; }
    }

    public class PropTreeDesignationActivatedEventArgs : PropTreeDesignationBaseEventArgs
    {

        /// <summary>
        /// The caret position is stored unchanged; no range check is made against the node's text.
        /// </summary>
        public PropTreeDesignationActivatedEventArgs(RoutedEvent routedEvent, TreeID treeID, PropertiesTreeNodeModel node, int caretPos)
          : base(routedEvent, treeID, node)
        {
            CaretPos = caretPos;
        }

        public int CaretPos { get; set; }      
    }
}
