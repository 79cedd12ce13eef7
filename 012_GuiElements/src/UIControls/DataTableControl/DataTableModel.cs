/*
 * Keeps a table's rows and columns as two observable lists and builds a typed cell for each row
 * and column, so adding, removing or moving a column also adds, removes or moves the cell at that
 * position in each row. It also tracks the selection of a cell, rows and columns, reading the
 * keyboard modifiers at the moment of the call to choose plain, Shift-range or Ctrl-toggle
 * behaviour. In test mode, list changes renumber the columns and rebuild each cell's index string.
 */
using System.Windows.Input;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using GuiElements.Common;
using GuiElements.Common.Models;
using GuiElements.GuiSettings;
using GuiElements.Utils;
using GuiUtils.Test;

namespace GuiElements.UIControls.DataTableControl
{
  public class DataTableModel : BaseModel, ISwappable
  {
    #region Private data

    private ObservableCollection<RowModel> _rows;
    private ObservableCollection<ColumnModel> _columns;
    private List<Validator> _validators;
    private List<RowModel> _selectedRows;
    private List<ColumnModel> _selectedColumns;
    private CellModel _selectedCell;
    #endregion

    #region Private selection handling members

    /// <summary>
    /// Row ranges made with Shift start from this cell's row; a non-Shift cell selection sets it
    /// and any column selection clears it.
    /// </summary>
    private CellModel _anchorCell;
    /// <summary>
    /// Start of Shift column ranges; SelectColumn and SelectColumnsAdd set it but
    /// SelectColumnsRange does not, so repeated range selections extend from the same column.
    /// </summary>
    private ColumnModel _lastSelectedColumn;
    #endregion

    public DataTableModel()
    {
      _rows = new ObservableCollection<RowModel>();
      _rows.CollectionChanged += Rows_CollectionChanged;
      _columns = new ObservableCollection<ColumnModel>();
      _columns.CollectionChanged += Columns_CollectionChanged;
      _validators = new List<Validator>();
      _selectedRows = new List<RowModel>();
      _selectedColumns = new List<ColumnModel>();
      _selectedCell = null;
    }

    #region Public functions

    public ColumnModel AddColumn(TableCellType cellsType, string columnName, int index, bool readOnly)
    {
      // An index at or past the end, or any negative one, means append, and the same index goes to
      // AddCell so each row puts the new cell where the column went. With 3 columns, index 5
      // becomes -1 and appends; index 1 inserts at position 1 in the columns and in every row.
      if (index >= ColumnCollection.Count)
      {
        index = -1;
      }

      ColumnModel newColumn = new ColumnModel(columnName, readOnly, cellsType, this);
      if (index < 0)
      {
        ColumnCollection.Add(newColumn);
      }
      else
      {
        ColumnCollection.Insert(index, newColumn);
      }

      foreach (RowModel row in RowCollection)
      {
        // The cell is read-only when either the new column or this row is read-only.
        AddCell(index, row, newColumn, readOnly || row.IsReadOnly);
      }

      return newColumn;
    }

    public void RemoveColumn(int index)
    {
      if (index >= 0 && index < ColumnCollection.Count)
      {
        foreach (RowModel row in RowCollection)
        {
          // Cells are removed first, so the rows already match the shorter column list when the
          // column's removal raises the collection's change handler.
          row.CellCollection.RemoveAt(index);
        }

        ColumnCollection.RemoveAt(index);
      }
    }

    public RowModel AddRow(int index, bool readOnly = false)
    {
      RowModel newRow = new RowModel(this);

      // Any index outside the current rows, negative included, appends the row.
      if (index >= 0 && index < RowCollection.Count)
      {
        RowCollection.Insert(index, newRow);
      }
      else
      {
        RowCollection.Add(newRow);
      }

      for (int i = 0, columnsCount = ColumnCollection.Count; i < columnsCount; i++)
      {
        ColumnModel column = ColumnCollection[i];
        // The new row starts empty, so inserting at i equals appending, and its cells end up in
        // column order.
        AddCell(i, newRow, column, column.IsReadOnly || readOnly);
      }

      return newRow;
    }

    public void RemoveRow(int index)
    {
      if (index >= 0 && index < RowCollection.Count)
      {
        // Compared before the removal, while the cell's row index still refers to the row being
        // removed; the field is set directly, so no SelectedCell notice is raised.
        if (_selectedCell?.RowIndex == index)
        {
          _selectedCell = null;
        }

        RowCollection.RemoveAt(index);
      }
    }

    public void MoveRow(int oldIndex, int newIndex)
    {
      // A request with either index out of range is ignored; each row carries its own cells, so
      // nothing else needs moving.
      if (oldIndex >= 0 && oldIndex < RowCollection.Count && newIndex >= 0 && newIndex < RowCollection.Count)
      {
        RowCollection.Move(oldIndex, newIndex);
      }
    }
    #endregion

    #region Private functions

    private void Columns_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      if (ProductInfo.IsTestMode)
      {
        foreach (ColumnModel column in _columns)
        {
          // The ColumnIndex setter stores the previous value in OldColumnIndex; during playback
          // that is overwritten with the current index, so both match.
          column.ColumnIndex = column.GetColumnIndex();
          if (Player.Instance.Playing)
            column.OldColumnIndex = column.GetColumnIndex();
        }

        RecalcCellsIndexes();
      }
    }

    private void Rows_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      if (ProductInfo.IsTestMode)
      {
        RecalcCellsIndexes();
      }
    }

    private void RecalcCellsIndexes()
    {
      foreach (RowModel row in _rows)
      {
        foreach (CellModel cell in row.CellCollection)
        {
          // The id joins the row and column indexes with no separator, so row 2, column 3 gives
          // "23".
          cell.CellIndex = string.Concat(cell.RowIndex.ToString(), cell.ColumnIndex.ToString());
        }
      }
    }

    private void AddCell(int index, RowModel row, ColumnModel column, bool readOnly)
    {
      CellModel cell = null;
      // A cell type not listed here creates no cell, and nothing is added to the row.
      switch (column.CellsType)
      {
        case TableCellType.Text:
          cell = new TextCellModel(row, column, readOnly);
          break;

        case TableCellType.Integer:
          cell = new IntegerCellModel(row, column, readOnly);
          break;

        case TableCellType.Double:
          cell = new DoubleCellModel(row, column, readOnly);
          break;

        case TableCellType.Button:
          cell = new ButtonCellModel(row, column, readOnly);
          break;
      }

      if (cell != null)
      {
        if (index < 0)
        {
          row.CellCollection.Add(cell);
        }
        else
        {
          row.CellCollection.Insert(index, cell);
        }
      }
    }

    #endregion

    public void Clear()
    {
      // Selection is dropped before the rows and columns go, so no selection still points at a
      // removed row or column.
      SelectedCell = null;
      SelectedRows.Clear();
      SelectedColumns.Clear();
      RowCollection.Clear();
      ColumnCollection.Clear();
    }

    #region Management of selected rows and cells functions

    public void SelectCell(CellModel cell)
    {
      DeselectAllColumns();

      if (SelectedCell != null)
      {
          SelectedCell.IsSelected = false;
      }
      
      SelectedCell = cell;
      if ( cell != null )
      {
          cell.IsSelected = true;
          // Only Shift on its own counts here; Shift with Ctrl falls through to the branch below.
          if ( Keyboard.Modifiers == ModifierKeys.Shift )
          {
              DeselectAllRows();

              // With no anchor the range starts at row 0; an anchor on a removed row gives -1,
              // which the loop raises to 0. With the anchor on row 5, a Shift selection of row 2
              // selects rows 2 through 5.
              int anchorIndex = _anchorCell != null ? _rows.IndexOf(_anchorCell.RowOwner) : 0;
              int index = _rows.IndexOf(cell.RowOwner);

              if (index >= 0 && index < _rows.Count)
              {
                int startIndex = (anchorIndex <= index ? anchorIndex : index);
                int endIndex = (anchorIndex > index ? anchorIndex : index);

                for (int i = startIndex >= 0 ? startIndex : 0; i <= endIndex; i++)
                {
                  RowModel row = _rows[i];
                  if (!SelectedRows.Contains(row))
                  {
                    SelectedRows.Add(row);
                    row.IsSelected = true;
                  }
                }
              }
          }
          else
          {
            //Set last selected cell
            _anchorCell = cell;

            // Without Ctrl the row selection is replaced, so the owning row is always added below;
            // with Ctrl the rows are kept and this row is toggled in or out.
            if (Keyboard.Modifiers != ModifierKeys.Control)
            {
              DeselectAllRows();
            }

            if (SelectedRows.Contains(cell.RowOwner))
            {
                SelectedRows.Remove(cell.RowOwner);
                cell.RowOwner.IsSelected = false;
            }
            else
            {
                SelectedRows.Add(cell.RowOwner);
                cell.RowOwner.IsSelected = true;
            }
        }
      }
    }

    private void DeselectAllRows()
    {
      if (SelectedRows.Count > 0)
      {
        foreach (RowModel row in SelectedRows)
          row.IsSelected = false;

        SelectedRows.Clear();
      }
    }

    public void SelectColumn(ColumnModel column)
    {
      if (SelectedCell != null)
      {
        // SelectCell(null) clears the cell's flag and the column selection but leaves the rows
        // alone.
        SelectCell(null);
      }

      _anchorCell = null;

      DeselectAllRows();
      DeselectAllColumns();

      if (column != null)
      {
          SelectedColumns.Add(column);
          column.IsSelected = true;

          _lastSelectedColumn = column;
      }
    }

    public void SelectColumnsAdd(ColumnModel column)
    {
        //Empty anchor cell
        _anchorCell = null;

        DeselectAllRows();

        // Toggles the column in or out of the current column selection; the selected cell is not
        // changed.
        if (SelectedColumns.Contains(column))
        {
            SelectedColumns.Remove(column);
            column.IsSelected = false;
        }
        else
        {
            SelectedColumns.Add(column);
            column.IsSelected = true;
        }

        _lastSelectedColumn = column;
    }

    public void SelectColumnsRange(ColumnModel columnEndRange)
    {
        //Empty anchor cell
        _anchorCell = null;

        DeselectAllRows();

        // A missing or removed last column gives -1, treated as column 0 below; with last column 3
        // and range end 1, columns 1 to 3 are selected. A range end not in the list leaves the
        // column selection as it was.
        int anchorSelectedIndex = _columns.IndexOf(_lastSelectedColumn);
        int selectedRangeIndex = _columns.IndexOf(columnEndRange);

        if (selectedRangeIndex >= 0 && selectedRangeIndex < _columns.Count)
        {
          DeselectAllColumns();

          if (anchorSelectedIndex < 0)
            anchorSelectedIndex = 0;

          int startIndex = (anchorSelectedIndex <= selectedRangeIndex ? anchorSelectedIndex : selectedRangeIndex);
          int endIndex = (anchorSelectedIndex > selectedRangeIndex ? anchorSelectedIndex : selectedRangeIndex);

          for (int i = startIndex >= 0 ? startIndex : 0; i <= endIndex; i++)
          {
            ColumnModel column = _columns[i];
            SelectedColumns.Add(column);
            column.IsSelected = true;
          }
        }
    }

    private void DeselectAllColumns()
    {
      if (SelectedColumns.Count > 0)
      {
        foreach (ColumnModel column in SelectedColumns)
          column.IsSelected = false;

        SelectedColumns.Clear();
      }
    }

    #endregion

    #region Public virtual functions

    /// <summary>
    /// Moves a column and the matching cell of every row by the same step, keeping each row's cells
    /// in column order.
    /// </summary>
    public virtual void Move(int oldIndex, int newIndex)
    {
      _columns.Move(oldIndex, newIndex);
      foreach (RowModel row in _rows)
        row.CellCollection.Move(oldIndex, newIndex);
    }

    public virtual void Insert(int index, object obj)
    {
    }

    public virtual void Add(object obj)
    {
    }

    public virtual void Remove(object obj)
    {
    }
    #endregion

    #region Public properties

    public ObservableCollection<RowModel> RowCollection
    {
        get { return _rows; }
    }

    public ObservableCollection<ColumnModel> ColumnCollection
    {
        get { return _columns; }
    }

    public List<Validator> Validators
    {
        get { return _validators; }
    }

    public List<RowModel> SelectedRows
    {
      get { return _selectedRows; }
      private set
      {
        if (_selectedRows != value)
        {
          _selectedRows = value;
          NotifyPropertyChanged("SelectedRows");
        }
      }
    }

    public List<ColumnModel> SelectedColumns
    {
      get { return _selectedColumns; }
      private set
      {
        if (_selectedColumns != value)
        {
          _selectedColumns = value;
          NotifyPropertyChanged("SelectedColumns");
        }
      }
    }

    public CellModel SelectedCell
    {
      get { return _selectedCell; }
      private set
      {
        if (_selectedCell != value)
        {
          _selectedCell = value;
          NotifyPropertyChanged("SelectedCell");
        }
      }
    }
    #endregion
  }
}
