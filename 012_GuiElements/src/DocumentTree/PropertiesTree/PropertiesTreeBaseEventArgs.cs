using System;
using System.Windows;

namespace GuiElements.DocumentTree.PropertiesTree
{
    /// <summary>
    /// Base of the basement events: only the pointer of the master tree the basement belongs to.
    /// </summary>
    public class PropertiesTreeBaseEventArgs : RoutedEventArgs
    {
        private IntPtr _masterTreePtr;

        public PropertiesTreeBaseEventArgs(RoutedEvent routedEvent, IntPtr masterTreePtr)
            : base(routedEvent)
        {
            _masterTreePtr = masterTreePtr;
        }

        public IntPtr MasterTreePtr
        {
            get { return _masterTreePtr; }
        }
    }
}
