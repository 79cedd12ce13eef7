using GuiElements.Common.Models;

namespace GuiElements.UIControls.DataTableControl
{
  /// <summary>
  /// Base of the table cell models: a cell belongs to one row and one column, set at construction.
  /// Its kind comes from the column; its row and column numbers are its positions in the owners.
  /// </summary>
  public abstract class CellModel : BaseModel
  {
    #region Private data

    private RowModel _rowOwner;
    private ColumnModel _columnOwner;
    private string _cellIndex;
    private bool _isReadOnly;
    private bool _isSelected;
    private bool _isVisible;
    private bool _isEnabled;
    #endregion

    protected CellModel(RowModel rowOwner, ColumnModel columnOwner, bool isReadOnly)
    {
      _rowOwner = rowOwner;
      _columnOwner = columnOwner;
      _isReadOnly = isReadOnly;
      _isSelected = false;
      _isVisible = columnOwner == null || columnOwner.IsVisible;
      _isEnabled = true;
      _cellIndex = string.Empty;
    }

    #region Public functions

    public abstract object GetValue();

    public abstract void SetValue(object val);
    #endregion

    #region Public properties

    public TableCellType CellType
    {
      get { return _columnOwner.CellsType; }
    }

    public RowModel RowOwner
    {
      get { return _rowOwner; }
    }

    public ColumnModel ColumnOwner
    {
      get { return _columnOwner; }
    }

    public int RowIndex
    {
      get { return _rowOwner != null ? _rowOwner.GetRowIndex() : -1; }
    }

    public int ColumnIndex
    {
      get { return _columnOwner != null ? _columnOwner.GetColumnIndex() : -1; }
    }

    public string CellIndex
    {
      get { return _cellIndex; }
      set
      {
        if (_cellIndex != value)
        {
          _cellIndex = value;
          NotifyPropertyChanged("CellIndex");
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
          NotifyPropertyChanged("IsReadOnly");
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

    public bool IsVisible
    {
      get { return _isVisible; }
      set
      {
        if (_isVisible != value)
        {
          _isVisible = value;
          NotifyPropertyChanged("IsVisible");
        }
      }
    }

    public bool IsEnabled
    {
      get { return _isEnabled; }
      set
      {
        if (_isEnabled != value)
        {
          _isEnabled = value;
          NotifyPropertyChanged("IsEnabled");
        }
      }
    }
    #endregion
  }

  /// <summary>
  /// Cell holding a string value.
  /// </summary>
  public class TextCellModel : CellModel
  {
    private string _value;

    public TextCellModel(RowModel rowOwner, ColumnModel columnOwner, bool isReadOnly) :
      base(rowOwner, columnOwner, isReadOnly)
    {
      _value = string.Empty;
    }

    public override object GetValue()
    {
      return _value;
    }

    public override void SetValue(object val)
    {
      if (val is string)
        _value = val as string;
    }

    public string Value
    {
      get { return _value; }
      set
      {
        if (_value != value)
        {
          _value = value;
          NotifyPropertyChanged("Value");
        }
      }
    }
  }

  /// <summary>
  /// Cell holding an integer value with its allowed range (the cell's validator takes the range).
  /// </summary>
  public class IntegerCellModel : CellModel
  {
    private int _value;
    private int _minValue;
    private int _maxValue;

    public IntegerCellModel(RowModel rowOwner, ColumnModel columnOwner, bool isReadOnly) :
      base(rowOwner, columnOwner, isReadOnly)
    {
      _value = 0;
      _minValue = int.MinValue;
      _maxValue = int.MaxValue;
    }

    public override object GetValue()
    {
      return _value;
    }

    public override void SetValue(object val)
    {
      if (val is int)
        _value = (int)val;
    }

    public int Value
    {
      get { return _value; }
      set
      {
        if (_value != value)
        {
          _value = value;
          NotifyPropertyChanged("Value");
        }
      }
    }

    public int MinValue
    {
      get { return _minValue; }
      set
      {
        if (_minValue != value)
        {
          _minValue = value;
          NotifyPropertyChanged("MinValue");
        }
      }
    }

    public int MaxValue
    {
      get { return _maxValue; }
      set
      {
        if (_maxValue != value)
        {
          _maxValue = value;
          NotifyPropertyChanged("MaxValue");
        }
      }
    }
  }
}
