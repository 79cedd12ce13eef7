/*
 * Common base for every cell model in the table, tying each cell to the column and row that own
 * it. Subclasses supply the value through the untyped GetValue/SetValue pair. The cell type is
 * read from the row rather than stored per cell, so changing a row's CellsType changes the type of
 * every cell in it. IsEnabled and IsSelected raise change notification only on real changes.
 */
using System.Windows;
using GuiUtils;

using GuiElements.Common.Models;

namespace GuiElements.UIControls.ReportConfigTable
{
    public abstract class RCTCellModel : BaseModel
    {
        private RCTColumnModel _columnOwner;
        private RCTRowModel _rowOwner;
        private bool _isEnabled;
        private bool _isSelected;

        /// <summary>
        /// Untyped access for code that handles cells of any kind. Each subclass's SetValue accepts
        /// only its own value type and ignores the rest.
        /// </summary>
        public abstract object GetValue();
        public abstract void SetValue(object val);


        public RCTCellModel(RCTColumnModel columnOwner, RCTRowModel rowOwner)
        {
            _columnOwner = columnOwner;
            _rowOwner    = rowOwner;
            // New cells start enabled and unselected.
            _isEnabled   = true;
            _isSelected  = false;
        }

        public RCTableCellType CellType
        {
            get { return _rowOwner.CellsType; }
        }

        public RCTColumnModel ColumnOwner
        {
            get { return _columnOwner; }
        }

        public RCTRowModel RowOwner
        {
            get { return _rowOwner; }
        }

        public bool IsEnabled
        {
            get
            {
                return _isEnabled;
            }
            set
            {
                if (_isEnabled != value)
                {
                    _isEnabled = value;
                    NotifyPropertyChanged("IsEnabled");
                }
            }
        }

        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    NotifyPropertyChanged("IsSelected");
                }
            }
        }
    }
}
