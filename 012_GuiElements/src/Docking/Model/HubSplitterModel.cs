using System.Windows.Input;

namespace GuiElements.Docking.Model
{
  /// <summary>
  /// The splitter that separates two columns of a hub.
  /// </summary>
  public class HubSplitterModel : HubColumnModel
  {
    private bool _isEnabled = true;
    private Cursor _splitterCursor = Cursors.Arrow;

    public bool IsEnabled
    {
      get { return _isEnabled; }
      set
      {
        if (_isEnabled != value)
        {
          _isEnabled = value;
          NotifyPropertyChanged();
        }
      }
    }

    public Cursor SplitterCursor
    {
      get { return _splitterCursor; }
      set
      {
        if (_splitterCursor != value)
        {
          _splitterCursor = value;
          NotifyPropertyChanged();
        }
      }
    }
  }
}
