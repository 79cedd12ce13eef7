/*
 * Holds a button cell's string for the data table; GetValue/SetValue and the Value property share
 * one field, which starts as an empty string.
 */
namespace GuiElements.UIControls.DataTableControl
{
  public class ButtonCellModel : CellModel
  {
    private string _value;

    public ButtonCellModel(RowModel rowOwner, ColumnModel columnOwner, bool isReadOnly) :
      base(rowOwner, columnOwner, isReadOnly)
    {
      _value = string.Empty;
    }

    #region Public functions

    public override object GetValue()
    {
      return _value;
    }

    public override void SetValue(object val)
    {
      // Non-string input, including null, is ignored, and unlike the Value setter no change notice
      // is raised here.
      if (val is string)
        _value = val as string;
    }
    #endregion

    #region Public properties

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
    #endregion
  }
}
