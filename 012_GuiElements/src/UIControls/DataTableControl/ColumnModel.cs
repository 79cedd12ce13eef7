/*
 * Describes one table column: its name, cell type, selection, visibility, read-only state, width
 * limits and index, most of them raising a change notice when they change. Visibility and
 * read-only changes are pushed down to the cell at this column's position in the rows of the
 * owning DataTableModel, so the column relies on each row keeping its cells in column order. Width
 * defaults and limits come from application resources when the column is built.
 */
using GuiElements.Common.Models;
using GuiElements.GuiSettings;
using System;
using System.Windows;

namespace GuiElements.UIControls.DataTableControl
{
  public class ColumnModel : BaseModel
  {
    #region Private data

    private DataTableModel _owner;
    private TableCellType _cellsType;
    private string _columnName;
    private bool _isSelected;
    private bool _canMove;
    private bool _isVisible;
    private bool _isReadOnly;
    private double _columnWidth;
    private double _columnMinWidth;
    private double _columnMaxWidth;
    private int _columnIndex;
    private int _oldColumnIndex;
    #endregion

    public ColumnModel(string columnName, bool isReadOnly, TableCellType cellsType, DataTableModel owner)
    {
      _owner = owner;
      _cellsType = cellsType;
      _columnName = columnName;
      _isVisible = true;
      _canMove = true;
      _isReadOnly = isReadOnly;
      // FindResource throws if a key is missing, and each resource must hold a boxed double for
      // these casts to succeed.
      _columnWidth = (double)Application.Current.FindResource("VariableTableColumnWidth");
      _columnMinWidth = (double)Application.Current.FindResource("VariableTableColumnMinWidth");
      _columnMaxWidth = (double)Application.Current.FindResource("VariableTableColumnMaxWidth");
    }

    #region Public functions

    /// <summary>
    /// Position of this column in the owner's column list; -1 when there is no owner or the column
    /// is no longer in the list.
    /// </summary>
    public int GetColumnIndex()
    {
      if (_owner != null)
        return _owner.ColumnCollection.IndexOf(this);

      return -1;
    }    
    #endregion

    #region Public properties

    public DataTableModel Owner
    {
      get
      {
        return _owner;
      }
    }

    public TableCellType CellsType
    {
      get { return _cellsType; }
      set
      {
        if (_cellsType != value)
        {
          _cellsType = value;
          NotifyPropertyChanged("CellsType");
        }
      }
    }

    public string ColumnName
    {
      get { return _columnName; }
      set
      {
        if (_columnName != value)
        {
          _columnName = value;

          NotifyPropertyChanged("ColumnName");
        }
      }
    }

    public bool IsSelected
    {
      get { return _isSelected; }
      set
      {
        if (_isSelected != value)
        {
          _isSelected = value;

          NotifyPropertyChanged("IsSelected");
        }
      }
    }

    public bool CanMove
    {
      get { return _canMove; }
      set
      {
        if (_canMove != value)
        {
          _canMove = value;

          NotifyPropertyChanged("CanMove");
        }
      }
    }

    public bool IsVisible
    {
      get { return _isVisible; }
      set
      {
        if (_isVisible != value)
        {
          _isVisible = value;

          NotifyPropertyChanged("IsVisible");

          int index = GetColumnIndex();
          foreach(RowModel row in _owner.RowCollection)
          {
            // The cell at the column's position in each row is this column's cell, since rows keep
            // their cells in column order.
            row.CellCollection[index].IsVisible = value;
          }
        }
      }
    }

    public bool IsReadOnly
    {
      get { return _isReadOnly; }
      set
      {
        if (_isReadOnly != value)
        {
          _isReadOnly = value;
          if (_owner != null)
          {
              foreach(RowModel row in _owner.RowCollection)
              {
                  // A cell is read-only if either its column or its row is; RowModel.IsReadOnly
                  // applies the same rule from the row's side.
                  row.CellCollection[GetColumnIndex()].IsReadOnly = value || row.IsReadOnly;
              }
          }

          NotifyPropertyChanged("IsReadOnly");
        }
      }
    }

   public double ColumnWidth
   {
     get { return _columnWidth; }
     set
     {
       // Values outside the current limits are dropped silently: with limits 50 and 300, setting
       // 400 leaves the width unchanged and raises no notice.
       if (_columnWidth != value && value >= _columnMinWidth && value <= _columnMaxWidth)
       {
         _columnWidth = value;
         NotifyPropertyChanged("ColumnWidth");
       }
     }
   }

   public double ColumnMinWidth
    {
     get { return _columnMinWidth; }
     // No change notice is raised, and the current width is not re-checked against the new limit.
     set { _columnMinWidth = value; }
   }

   public double ColumnMaxWidth
    {
     get { return _columnMaxWidth; }
     set { _columnMaxWidth = value; }
   }

    public int ColumnIndex
    {
      get { return _columnIndex; }
      set
      {
        // Notifies on every set, even with the same value; the previous index is saved first, so
        // moving a column from 2 to 0 leaves ColumnIndex 0 and OldColumnIndex 2.
        OldColumnIndex = _columnIndex;
        _columnIndex = value;
        NotifyPropertyChanged("ColumnIndex");
      }
    }

    public int OldColumnIndex
    {
      get { return _oldColumnIndex; }
      set
      {
        if (_oldColumnIndex != value)
        {
          _oldColumnIndex = value;

          NotifyPropertyChanged("OldColumnIndex");
        }
      }
    }

    #endregion
  }
}
