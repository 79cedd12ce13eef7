/*
 * Holds a numeric cell's state: the double value plus its range, step, base value, expression
 * text, defect text and flags for showing defects, angles and expression entry. Each property
 * raises a change notice only when its value actually changes, while GetValue and SetValue give
 * generic CellModel access to the number.
 */
using System;

namespace GuiElements.UIControls.DataTableControl
{
  public class DoubleCellModel : CellModel
  {
    #region Private data

    private double _value;
    private double _minValue;
    private double _maxValue;
    private double _spin;
    private double _baseValue;
    private string _expression;
    private string _defects;
    private bool _showDefects;
    private bool _isAngle;
    private bool _isExpressionEnabled;
    #endregion

    public DoubleCellModel(RowModel rowOwner, ColumnModel columnOwner, bool isReadOnly) :
      base(rowOwner, columnOwner, isReadOnly)
    {
      _value = 0d;
      // The default range covers all doubles, so nothing is bounded until MinValue and MaxValue
      // are set; Spin starts at 1 and expression entry is on.
      _minValue = Double.MinValue;
      _maxValue = Double.MaxValue;
      _spin = 1d;
      _baseValue = 0d;
      _expression = string.Empty;
      _defects = string.Empty;
      _showDefects = false;
      _isAngle = false;
      _isExpressionEnabled = true;
    }

    #region Public functions

    public override object GetValue()
    {
      return _value;
    }

    public override void SetValue(object val)
    {
      // Only a boxed double is taken: a boxed int such as 5 fails the type test and is ignored, as
      // are null and strings; this path raises no change notice.
      if (val is double)
        _value = (double)val;
    }
    #endregion

    #region Public properties

    public double Value
    {
      get { return _value; }
      set
      {
        // This setter doesn't compare against MinValue or MaxValue, so any double is stored as
        // given.
        if (_value != value)
        {
          _value = value;
          NotifyPropertyChanged("Value");
        }
      }
    }

    public double MinValue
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

    public double MaxValue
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

    public double Spin
    {
      get { return _spin; }
      set
      {
        if (_spin != value)
        {
          _spin = value;
          NotifyPropertyChanged("Spin");
        }
      }
    }

    public double BaseValue
    {
      get { return _baseValue; }
      set
      {
        if (_baseValue != value)
        {
          _baseValue = value;
          NotifyPropertyChanged("BaseValue");
        }
      }
    }

    public string Expression
    {
      get { return _expression; }
      set
      {
        // Strings are compared by content, so assigning equal text raises no notice.
        if (_expression != value)
        {
          _expression = value;
          NotifyPropertyChanged("Expression");
        }
      }
    }

    public string Defects
    {
      get { return _defects; }
      set
      {
        if (_defects != value)
        {
          _defects = value;

          NotifyPropertyChanged("Defects");
        }
      }
    }

    public bool ShowDefects
    {
      get { return _showDefects; }
      set
      {
        if (_showDefects != value)
        {
          _showDefects = value;

          NotifyPropertyChanged("ShowDefects");
        }
      }
    }

    public bool IsAngle
    {
      get { return _isAngle; }
      set
      {
        if (_isAngle != value)
        {
          _isAngle = value;

          NotifyPropertyChanged("IsAngle");
        }
      }
    }

    public bool IsExpressionEnabled
    {
      get { return _isExpressionEnabled; }
      set
      {
        if (_isExpressionEnabled != value)
        {
          _isExpressionEnabled = value;

          NotifyPropertyChanged("IsExpressionEnabled");
        }
      }
    }
    #endregion
  }
}
