/*
 * Models one column of the report config table: its cells, the table model that owns it, its
 * selection flag and its width. The width starts from the application resource RCTColumnWidth and
 * is kept between a minimum of 80 and a maximum of 200 by the ColumnWidth setter. The column's
 * position is found by searching the owner's ColumnCollection on each call, so it follows any
 * reordering of that collection.
 */
using System.Collections.ObjectModel;
using System.Windows;

using GuiElements.Common.Models;

namespace GuiElements.UIControls.ReportConfigTable
{
    public class RCTColumnModel : BaseModel
    {
        private ObservableCollection<RCTCellModel> _cells;
        private ReportConfigTableModel _owner;
        private bool _isSelected;
        private double _columnWidth;
        private double _columnMinWidth;
        private double _columnMaxWidth;

        public RCTColumnModel(ReportConfigTableModel owner)
        {
            _cells = new ObservableCollection<RCTCellModel>();
            _owner = owner;
            _isSelected = false;

            // Needs Application.Current and an RCTColumnWidth resource holding a double. This
            // initial width is not checked against the bounds set on the next lines.
            _columnWidth    = (double)Application.Current.Resources["RCTColumnWidth"];
            _columnMinWidth = 80;
            _columnMaxWidth = 200;
        }

        public int GetColumnIndex()
        {
            if (_owner != null)
            {
                // IndexOf also returns -1 when this column is not in the owner's collection, the
                // same value given for a column without an owner.
                return _owner.ColumnCollection.IndexOf(this);
            }

            return -1;
        }

        public ReportConfigTableModel Owner
        {
            get { return _owner;}
        }
       
        public ObservableCollection<RCTCellModel> CellCollection
        {
            get { return _cells; }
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

        public double ColumnWidth
        {
            get
            {
                return _columnWidth;
            }
            set
            {
                // Values outside the bounds are dropped rather than clamped: with bounds of 80 and
                // 200, setting 250 leaves the width as it was instead of moving it to 200.
                if (_columnWidth != value && value >= _columnMinWidth && value <= _columnMaxWidth)
                {
                    _columnWidth = value;
                    NotifyPropertyChanged("ColumnWidth");
                }
            }
        }

        /// <summary>
        /// Changing a bound does not check the current width again and raises no notification.
        /// </summary>
        public double ColumnMinWidth { get { return _columnMinWidth; } set { _columnMinWidth = value; } }

        public double ColumnMaxWidth { get { return _columnMaxWidth; } set { _columnMaxWidth = value; } }
    }
}
