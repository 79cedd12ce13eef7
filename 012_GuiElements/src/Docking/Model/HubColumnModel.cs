using GuiElements.Common.Models;

namespace GuiElements.Docking.Model
{
  /// <summary>
  /// One item of a docking hub: a tab column, a tray of tool bar segments or the splitter between
  /// two of them. Index is the column's position in the hub (splitters do not count).
  /// </summary>
  public abstract class HubColumnModel : BaseModel
  {
    private int _index;

    public int Index
    {
      get { return _index; }
      set
      {
        if (_index != value)
        {
          _index = value;
          NotifyPropertyChanged();
        }
      }
    }

    /// <summary>
    /// True for a column that can hold tool bar segments only (a segments tray).
    /// </summary>
    public virtual bool HoldsSegmentsOnly
    {
      get { return false; }
    }
  }
}
