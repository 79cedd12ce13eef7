/*
 * Routed event arguments that add a row index and a column index to the routed event and master
 * tree pointer passed to the base class; both values are read-only after construction.
 */
using System;
using System.Windows;

namespace GuiElements.DocumentTree.PropertiesTree
{
    public class PropertiesTreeEventArgs : PropertiesTreeBaseEventArgs
    {
        private int _rowIndex;
        private int _columnIndex;

        public PropertiesTreeEventArgs(RoutedEvent routedEvent, int rowIndex, int columnIndex, IntPtr masterTreePtr) : base(routedEvent, masterTreePtr)
        {
            _rowIndex = rowIndex;
            _columnIndex = columnIndex;
        }

        public int RowIndex
        {
            get { return _rowIndex; }
        }

        public int ColumnIndex
        {
            get { return _columnIndex; }
        }
    }
}
