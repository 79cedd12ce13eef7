using System.Collections.ObjectModel;
using GuiElements.Common;
using GuiElements.Common.Models;

namespace GuiElements.Docking.Model
{
  /// <summary>
  /// Model of a docking hub. Every column comes with its splitter: in a left hub the splitter
  /// follows the column (columns at even positions), in a right or bottom hub it precedes it
  /// (columns at odd positions). Add and Insert keep that order; Remove drops the pair.
  /// </summary>
  public class HubModel : BaseModel
  {
    private readonly ObservableCollection<HubColumnModel> _items = new ObservableCollection<HubColumnModel>();
    private LayoutDockEnum _layoutDock;
    private object _ribbonSelector;

    public ObservableCollection<HubColumnModel> Items
    {
      get { return _items; }
    }

    public LayoutDockEnum LayoutDock
    {
      get { return _layoutDock; }
      set { _layoutDock = value; NotifyPropertyChanged(); }
    }

    /// <summary>
    /// The tool bar set selector docked at the outer edge of the hub, or null.
    /// </summary>
    public object RibbonSelector
    {
      get { return _ribbonSelector; }
      set
      {
        if (_ribbonSelector != value)
        {
          _ribbonSelector = value;
          NotifyPropertyChanged();
        }
      }
    }

    private bool SplitterFollowsColumn
    {
      get { return _layoutDock == LayoutDockEnum.LeftHub; }
    }

    public void Add(HubColumnModel column)
    {
      if (SplitterFollowsColumn)
      {
        _items.Add(column);
        _items.Add(new HubSplitterModel());
      }
      else
      {
        _items.Add(new HubSplitterModel());
        _items.Add(column);
      }
    }

    /// <summary>
    /// Puts column at index (the position of the column it goes before) and its splitter right
    /// after it, so the column positions keep their parity in every hub.
    /// </summary>
    public void Insert(int index, HubColumnModel column)
    {
      _items.Insert(index, column);
      _items.Insert(index + 1, new HubSplitterModel());
    }

    public void Remove(HubColumnModel column)
    {
      int index = _items.IndexOf(column);
      if (index < 0)
      {
        return;
      }

      _items.RemoveAt(index);
      int splitterIndex = SplitterFollowsColumn ? index : index - 1;
      if (splitterIndex >= 0 && splitterIndex < _items.Count && _items[splitterIndex] is HubSplitterModel)
      {
        _items.RemoveAt(splitterIndex);
      }
    }
  }
}
