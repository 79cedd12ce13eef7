/*
 * Routed event data that carries a toolbar command together with the tree node and the tree it
 * applies to; all three values are set once in the constructor and exposed read-only.
 */
using System.Windows;

using GuiElements.ApplicationModels;
using GuiElements.Common;
using GuiElements.Common.Models;
using GuiElements.Common.Types;


namespace GuiElements.DocumentTree
{
    /// <summary>
    /// This class is used internally in the TreeToolBar class.
    /// </summary>
    public class TreeToolBarEventArgs : RoutedEventArgs
    {
        #region Fields (6) 

        private TreeID _treeID;
        private BaseTreeItem _node;

        /// <summary>
        /// underlying command
        /// </summary>
        private uint _command;

        #endregion Fields 

        #region Constructors (1) 

        /// <summary>
        /// The routed event is passed on to RoutedEventArgs, so handlers see it as RoutedEvent; the
        /// other arguments are stored as given, without checks.
        /// </summary>
        public TreeToolBarEventArgs(RoutedEvent routedEvent, uint command, BaseTreeItem node, TreeID treeID)
            : base(routedEvent)
        {
            _treeID = treeID;
            _command = command;
            _node = node;
        }

        #endregion Constructors 

        #region Properties (3) 

        public uint Command
        {
            get { return _command; }
        }

        public BaseTreeItem NodeModelItem
        {
            get { return _node; }
        }

        public TreeID TreeID
        {
            get { return _treeID; }
        }

        #endregion Properties 
    }
}
