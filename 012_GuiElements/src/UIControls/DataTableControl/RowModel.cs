/*
 * Represents one table row: it owns the row's cells, kept in the same order as the owner's
 * columns, and carries selection, read-only state and height. The height default comes from an
 * application resource. In test mode any change to its cell list rebuilds the index string of each
 * of its cells.
 */
using GuiElements.Common.Models;
using GuiElements.GuiSettings;
using System;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using System.Windows;

namespace GuiElements.UIControls.DataTableControl
{
  public class RowModel : BaseModel
  {
    #region Private data

    private ObservableCollection<CellModel> _cells;
    private DataTableModel _owner;
    private bool _isSelected;
    private bool _isReadOnly;
    private double _rowHeight;
    #endregion

    public RowModel(DataTableModel owner)
    {
      _cells = new ObservableCollection<CellModel>();
      _cells.CollectionChanged += Cells_CollectionChanged;
      _owner = owner;
      _isSelected = false;
      _isReadOnly = false;
      // FindResource throws if the key is missing, and the resource must hold a boxed double for
      // the cast.
      _rowHeight = (double)Application.Current.FindResource("VariableTableRowHeight");
    }

    #region Private functions

    void Cells_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      if (ProductInfo.IsTestMode)
      {
        foreach (CellModel cell in CellCollection)
        {
          // Only this row's cells are renumbered; DataTableModel renumbers every row when rows or
          // columns change.
          cell.CellIndex = string.Concat(cell.RowIndex.ToString(), cell.ColumnIndex.ToString());
        }
      }
    }    
    #endregion

    #region Public functions

    public int GetRowIndex()
    {
      // -1 when the row has no owner or is no longer in the owner's rows.
      if (_owner != null)
        return _owner.RowCollection.IndexOf(this);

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

    public ObservableCollection<CellModel> CellCollection
    {
      get
      {
        return _cells;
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

    public bool IsReadOnly
    {
      get { return _isReadOnly; }
      set
      {
        if (_isReadOnly != value)
        {
          _isReadOnly = value;
          foreach (CellModel cell in _cells)
          {
            // A cell stays read-only while its column is, so clearing the row flag can't unlock
            // the cells of a read-only column.
            cell.IsReadOnly = (value || cell.ColumnOwner.IsReadOnly);
          }
          NotifyPropertyChanged("IsReadOnly");
        }
      }
    }

    public double RowHeight
    {
      get { return _rowHeight; }
      set
      {
        if (_rowHeight != value)
        {
          _rowHeight = value;

          NotifyPropertyChanged("RowHeight");
        }
      }
    }
    #endregion
  }
}
