/*
 * Wraps a variables data grid bound to a VariablesTableModel, giving callers index-based access to
 * cells, columns and rows, and raising TableSelectionChanged with the cell under the grid's
 * selection. Column indexes address the model's DataTable and the grid's column collection in
 * parallel, so both are changed together when a column is removed. Hiding or showing a column
 * before the control is loaded is queued by DataColumn and applied on the Loaded event. The
 * selection handler is attached on load and detached on unload, and it also tracks the current row
 * index.
 */
using GuiElements.Dialogs.BaseDialogControls;
using GuiElements.UIControls;
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;

namespace GuiElements.Dialogs.CustomDialogs
{
    public partial class VariableTableDlg : UserControl, IBaseDialogControl
    {
        /// <summary>
        /// Raised with null when a column is selected but the item is not a populated DataRowView
        /// or the cell does not hold a VariablesTableCellBase.
        /// </summary>
        public event Action<VariablesTableCellBase> TableSelectionChanged;

        public VariableTableDlg()
        {
            InitializeComponent();

            _columnsToHide = new List<DataColumn>();

            _tableModel = new VariablesTableModel();
            VariablesDataTable.DataContext = _tableModel;
            // -1 means no row has been made current yet; only the selection handler changes it.
            _currentRow = -1;
            Loaded += VariableTableDlg_Loaded;
            Unloaded += VariableTableDlg_Unloaded;
        }

        void VariableTableDlg_Unloaded(object sender, RoutedEventArgs e)
        {
            VariablesDataTable.SelectedCellChanged -= VariablesDataTable_SelectedCellChanged;
        }

        void VariableTableDlg_Loaded(object sender, RoutedEventArgs e)
        {
            VariablesDataTable.SelectedCellChanged += VariablesDataTable_SelectedCellChanged;
            // Each queued DataColumn is mapped to its current position, so columns added or
            // removed since queuing do not shift which grid column is collapsed. The queue is then
            // emptied so a later reload does not apply it again.
            foreach (var column in _columnsToHide)
            {
                VariablesDataTable.Columns[_tableModel.TableData.Columns.IndexOf(column)].Visibility = Visibility.Collapsed;
            }
            _columnsToHide.Clear();
        }

        void VariablesDataTable_SelectedCellChanged(DataGridCellInfo cell)
        {
            VariablesTableCellBase selectedCell = null;
            DataRowView rowView = cell.Item as DataRowView;
            DataGridColumn column = cell.Column;
            if (column != null && rowView != null && rowView.DataView.Count > 0)
            {
                // The row is indexed by the grid column's DisplayIndex, which matches the
                // DataTable column only while display order equals column order.
                selectedCell = rowView.Row[column.DisplayIndex] as VariablesTableCellBase;
            }
            if (VariablesDataTable.CurrentItem != null)
            {
                // Updated even when the column is null, while the event below fires only when a
                // column is known.
                _currentRow = VariablesDataTable.Items.IndexOf(VariablesDataTable.CurrentItem);
            }
            if (column != null)
            {
                TableSelectionChanged?.Invoke(selectedCell);
            }
        }

        public int CurrentColumnIndex
        {
            get
            {
                // Uses the display position, or -1 when no column is current.
                return VariablesDataTable.CurrentColumn == null ? -1 :
                    VariablesDataTable.CurrentColumn.DisplayIndex;
            }
        }

        public int CurrentRowIndex
        {
            get { return _currentRow; }
        }

        public int ColumnsCount
        {
            get { return _tableModel.TableData.Columns.Count; }
        }

        public int RowsCount
        {
            get { return _tableModel.TableData.Rows.Count; }
        }

        public VariablesTableModel TableModel
        {
            get { return _tableModel; }
        }

        public VariablesTableCellBase GetCell(int rowIndex, int columnIndex)
        {
            // Out-of-range indexes return null instead of throwing, as do cells not derived from
            // VariablesTableCellBase.
            if (rowIndex >=0 && rowIndex < RowsCount && columnIndex >= 0 && columnIndex < ColumnsCount)
            {
                return _tableModel.TableData.Rows[rowIndex][columnIndex] as VariablesTableCellBase;
            }
            return null;
        }

        /// <summary>
        /// Returns false when the index is out of range or the cell is not a text cell. The numeric
        /// overload below behaves the same way for VariablesTableCellNumeric.
        /// </summary>
        public bool SetCellValue(int row, int column, string value)
        {
            if (row >= 0 && row < RowsCount && column >= 0 && column < ColumnsCount)
            {
                var textCell = _tableModel.TableData.Rows[row][column] as VariablesTableCellText;
                if (textCell != null)
                {
                    textCell.Text = value;
                    return true;
                }
            }
            return false;
        }

        public bool SetCellValue(int row, int column, double value)
        {
            if (row >= 0 && row < RowsCount && column >= 0 && column < ColumnsCount)
            {
                var doubleCell = _tableModel.TableData.Rows[row][column] as VariablesTableCellNumeric;
                if (doubleCell != null)
                {
                    doubleCell.Value = value;
                    return true;
                }
            }
            return false;
        }


        public bool IsCurrentCellUnset()
        {
            return VariablesDataTable.CurrentCell.Item == DependencyProperty.UnsetValue;
        }

        public void SelectCell(int rowIndex, int columnIndex)
        {
            VariablesDataTable.SelectCell(rowIndex, columnIndex);
        }

        public void SelectColumn(int columnIndex)
        {
            VariablesDataTable.SelectColumn(columnIndex);
        }

        public void AddColumn(VariablesTableCellType cellType, string columnName, int index, bool canRename)
        {
            VariablesDataTable.AddColumn(cellType, columnName, index, canRename);
        }

        public void RemoveColumn(int index)
        {
            if (index >= 0 && index < ColumnsCount)
            {
                // Before load, a queued hide for this column is dropped first. Otherwise the
                // Loaded handler would look up a column that is no longer in the table, get -1
                // from IndexOf and index the grid with it.
                if (!IsLoaded)
                {
                    DataColumn column = _tableModel.TableData.Columns[index];
                    if (_columnsToHide.Contains(column))
                    {
                        _columnsToHide.Remove(column);
                    }
                }

                // Removed from the DataTable and from the grid at the same index, so the two
                // column lists stay aligned.
                _tableModel.TableData.Columns.RemoveAt(index);
                VariablesDataTable.Columns.RemoveAt(index);
            }
        }

        public DataRow AddRow(int index)
        {
            return VariablesDataTable.AddRow(index);
        }

        public void RemoveRow(int index)
        {
            VariablesDataTable.RemoveRow(index);
        }

        public void MoveRow(int oldIndex, int newIndex)
        {
            // Captures the current row before the move and selects that same index afterwards, so
            // the selection stays on the position rather than following the moved row.
            int current = CurrentRowIndex;
            VariablesDataTable.MoveRow(oldIndex, newIndex);
            SelectCell(current, CurrentColumnIndex);
        }

        public void ClearTable()
        {
            _tableModel.TableData.Clear();
            _tableModel.TableData.Columns.Clear();
            VariablesDataTable.Columns.Clear();
            // Setting ItemsSource to null and then back to the cleared table's default view makes
            // the grid rebind to the empty table.
            VariablesDataTable.ItemsSource = null;
            VariablesDataTable.ItemsSource = _tableModel.TableData.DefaultView;
        }

        public void HideColumn(int index)
        {
            if (index >= 0 && index < ColumnsCount)
            {
                // Once loaded, the grid column is collapsed directly and the items are refreshed.
                // Before load, the DataColumn is queued for the Loaded handler, once only.
                if (IsLoaded)
                {
                    VariablesDataTable.Columns[index].Visibility = Visibility.Collapsed;
                    VariablesDataTable.Items.Refresh();
                }
                else
                {
                    DataColumn column = TableModel.TableData.Columns[index];
                    if (!_columnsToHide.Contains(column))
                    {
                        _columnsToHide.Add(column);
                    }
                }
            }
        }

        public void ShowColumn(int index)
        {
            if (index >= 0 && index < ColumnsCount)
            {
                if (IsLoaded)
                {
                    VariablesDataTable.Columns[index].Visibility = Visibility.Visible;
                    VariablesDataTable.Items.Refresh();
                }
                else
                {
                    // Before load, showing a column only cancels a queued hide.
                    DataColumn column = TableModel.TableData.Columns[index];
                    if (_columnsToHide.Contains(column))
                    {
                        _columnsToHide.Remove(column);
                    }
                }
            }
        }

        public string GetColumnName(int index)
        {
            if (index >= 0 && index < ColumnsCount)
            {
                return _tableModel.TableData.Columns[index].Caption;
            }
            // An out-of-range index yields String.Empty rather than throwing.
            return String.Empty;
        }

        public void SetColumnName(int index, string name)
        {
            if (index >= 0 && index < ColumnsCount)
            {
                _tableModel.TableData.Columns[index].Caption = name;
            }
        }

        public void SetColumnReadOnly(int index, bool readOnly)
        {
            if (index >= 0 && index < ColumnsCount)
            {
                VariablesDataTable.Columns[index].IsReadOnly = readOnly;
            }
        }

        public virtual bool PositiveButtonClick()
        {
            return true;
        }

        public virtual bool NegativeButtonClick()
        {
            return true;
        }

        public virtual bool CancelButtonClick()
        {
            return true;
        }

        public virtual bool AdditionalButtonClick()
        {
            return true;
        }

        public virtual void HelpButtonClick()
        {
        }

        public virtual object GetData()
        {
            return null;
        }

        public virtual UIElement GetElementToFocus()
        {
            return null;
        }

        public void OnParentNotify(IntPtr wParam, IntPtr lParam)
        {
        }

        private VariablesTableModel _tableModel;
        private List<DataColumn> _columnsToHide;

        private int _currentRow;
    }
}
