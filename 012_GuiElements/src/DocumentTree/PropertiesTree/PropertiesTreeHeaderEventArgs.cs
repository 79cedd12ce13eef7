/*
 * Base routed event arguments for properties-tree header events. They derive directly from
 * RoutedEventArgs, not from PropertiesTreeMainEventArgs, so they carry a tree pointer and a
 * property ID but no TreeID. Both values are fixed at construction.
 */
using GuiElements.ApplicationModels;
using System;
using System.Windows;

namespace GuiElements.DocumentTree.PropertiesTree
{
    public class PropertiesTreeHeaderEventArgs : RoutedEventArgs
    {
        /// <summary>
        /// The pointer is stored as given; nothing here checks it against IntPtr.Zero.
        /// </summary>
        private IntPtr _treePtr;
        private string _propertyId;

        public PropertiesTreeHeaderEventArgs(RoutedEvent routedEvent, IntPtr treePtr, string propertyId)
            :base(routedEvent)
        {
            _treePtr = treePtr;
            _propertyId = propertyId;
        }

        public IntPtr TreePtr
        {
            get { return _treePtr; }
        }

        public string PropertyId
        {
            get { return _propertyId; }
        }
    }
}
