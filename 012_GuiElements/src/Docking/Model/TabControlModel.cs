using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using GuiElements.Common;
using GuiElements.ToolBarTray.Model;

namespace GuiElements.Docking.Model
{
  /// <summary>
  /// A tab column of a hub: the panels shown as tabs (AdapterModel), the column's size limits and
  /// the resize cursors of its four edges.
  /// </summary>
  public class TabControlModel : HubColumnModel
  {
    private readonly ObservableCollection<AdapterModel> _items = new ObservableCollection<AdapterModel>();
    private LayoutDockEnum _layoutDock;
    private double _width = double.NaN;
    private double _height = double.NaN;
    private double _minWidth;
    private double _minHeight;
    private double _maxWidth = double.PositiveInfinity;
    private double _maxHeight = double.PositiveInfinity;
    private Cursor _leftDragCursor = Cursors.Arrow;
    private Cursor _rightDragCursor = Cursors.Arrow;
    private Cursor _topDragCursor = Cursors.Arrow;
    private Cursor _bottomDragCursor = Cursors.Arrow;

    public ObservableCollection<AdapterModel> Items
    {
      get { return _items; }
    }

    public LayoutDockEnum LayoutDock
    {
      get { return _layoutDock; }
      set { _layoutDock = value; NotifyPropertyChanged(); }
    }

    /// <summary>
    /// True while one of the tabs shows a tool bar segment.
    /// </summary>
    public bool HoldsSegment
    {
      get { return _items.Any(n => n.AdoptedModel is ToolBarSegmentModel); }
    }

    public double Width { get { return _width; } set { _width = value; NotifyPropertyChanged(); } }
    public double Height { get { return _height; } set { _height = value; NotifyPropertyChanged(); } }
    public double MinWidth { get { return _minWidth; } set { _minWidth = value; NotifyPropertyChanged(); } }
    public double MinHeight { get { return _minHeight; } set { _minHeight = value; NotifyPropertyChanged(); } }
    public double MaxWidth { get { return _maxWidth; } set { _maxWidth = value; NotifyPropertyChanged(); } }
    public double MaxHeight { get { return _maxHeight; } set { _maxHeight = value; NotifyPropertyChanged(); } }

    public Cursor LeftDragCursor { get { return _leftDragCursor; } set { _leftDragCursor = value; NotifyPropertyChanged(); } }
    public Cursor RightDragCursor { get { return _rightDragCursor; } set { _rightDragCursor = value; NotifyPropertyChanged(); } }
    public Cursor TopDragCursor { get { return _topDragCursor; } set { _topDragCursor = value; NotifyPropertyChanged(); } }
    public Cursor BottomDragCursor { get { return _bottomDragCursor; } set { _bottomDragCursor = value; NotifyPropertyChanged(); } }

    public void Add(AdapterModel adapter)
    {
      _items.Add(adapter);
    }

    public void Insert(int index, AdapterModel adapter)
    {
      _items.Insert(index, adapter);
    }

    public void RemoveAt(int index)
    {
      _items.RemoveAt(index);
    }

    /// <summary>
    /// Sends the tab of model to the background or brings it to the front. Only one tab of a column
    /// is in the foreground: bringing one forward sends the others back. When the foreground tab
    /// goes back and activateNeighbour is set, the last other tab comes forward instead.
    /// </summary>
    public void SetTabBackground(ILayoutObjectLateral model, bool isBackground, bool activateNeighbour)
    {
      var adapter = _items.FirstOrDefault(n => n.AdoptedModel == model);
      if (adapter == null)
      {
        return;
      }

      model.IsBackgroundTab = isBackground;
      if (!isBackground)
      {
        foreach (var other in _items.Where(n => n != adapter).Select(n => n.AdoptedModel).OfType<ILayoutObjectLateral>())
        {
          other.IsBackgroundTab = true;
        }
      }
      else if (activateNeighbour)
      {
        var neighbour = _items.Where(n => n != adapter).Select(n => n.AdoptedModel).OfType<ILayoutObjectLateral>().LastOrDefault();
        if (neighbour != null)
        {
          neighbour.IsBackgroundTab = false;
        }
      }
    }
  }
}
