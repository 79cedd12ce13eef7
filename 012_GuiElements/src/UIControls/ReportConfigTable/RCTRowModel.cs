/*
 * Models one row of the report config table: its display name, its height and the cell type shared
 * by every cell in it. Cell models read CellsType from their row, so setting it changes the type
 * of the whole row and, through RCTDataTemplateSelector, decides which template each cell gets.
 * The height starts from the application resource RCTRowHeight. The row's position is looked up in
 * the owner's RowCollection on each call.
 */
using System.Windows;

using GuiElements.Common.Models;

namespace GuiElements.UIControls.ReportConfigTable
{
    public class RCTRowModel : BaseModel
    {
        private ReportConfigTableModel _owner;
        private RCTableCellType _cellsType;
        private double _rowHeight;
        private string _rowName;
      
        public RCTRowModel(string rowName, RCTableCellType cellsType, ReportConfigTableModel owner)
        {
            _owner      = owner;
            _cellsType  = cellsType;
            // Needs Application.Current to hold an RCTRowHeight resource of type double. Unlike
            // the column width, the row height has no bounds.
            _rowHeight  = (double)Application.Current.Resources["RCTRowHeight"];
            _rowName    = rowName;
        }

        public int GetRowIndex()
        {
            if (_owner != null)
            {
                // Returns -1 when the row is not in the owner's collection, the same as for a row
                // without an owner.
                return _owner.RowCollection.IndexOf(this);
            }

            return -1;
        }

        public ReportConfigTableModel Owner
        {
            get { return _owner; }
        }

        public RCTableCellType CellsType
        {
            get
            {
                return _cellsType;
            }
            set
            {
                // Only CellsType is notified. The cells, which expose CellType through this row,
                // raise no notification of their own.
                if (_cellsType != value)
                {
                    _cellsType = value;
                    NotifyPropertyChanged("CellsType");
                }
            }
        }

        public double RowHeight
        {
            get
            {
                return _rowHeight;
            }
            set
            {
                if (_rowHeight != value)
                {
                    _rowHeight = value;
                    NotifyPropertyChanged("RowHeight");
                }
            }
        }

        public string RowName
        {
            get
            {
                return _rowName;
            }
            set
            {
                if (_rowName != value)
                {
                    _rowName = value;
                    NotifyPropertyChanged("RowName");
                }
            }
        }
    }
}
