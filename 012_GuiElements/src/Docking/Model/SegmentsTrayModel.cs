using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using GuiElements.ToolBarTray.Model;

namespace GuiElements.Docking.Model
{
  /// <summary>
  /// A column of a hub that holds tool bar segments stacked one under another (strands).
  /// </summary>
  public class SegmentsTrayModel : HubColumnModel
  {
    private readonly ObservableCollection<ToolBarSegmentModel> _items = new ObservableCollection<ToolBarSegmentModel>();

    public SegmentsTrayModel()
    {
      _items.CollectionChanged += (s, e) => CollectionChanged?.Invoke(e);
    }

    /// <summary>
    /// Raised for every change of Items; the tray control rebuilds its bars from it.
    /// </summary>
    public event Action<NotifyCollectionChangedEventArgs> CollectionChanged;

    public ObservableCollection<ToolBarSegmentModel> Items
    {
      get { return _items; }
    }

    public ToolBarSegmentModel this[int index]
    {
      get { return _items[index]; }
    }

    public override bool HoldsSegmentsOnly
    {
      get { return true; }
    }

    public void Add(ToolBarSegmentModel segment)
    {
      _items.Add(segment);
    }

    public void Insert(int index, ToolBarSegmentModel segment)
    {
      _items.Insert(index, segment);
    }

    public void Move(int oldIndex, int newIndex)
    {
      _items.Move(oldIndex, newIndex);
    }

    public void Remove(ToolBarSegmentModel segment)
    {
      _items.Remove(segment);
    }

    public void RemoveAt(int index)
    {
      _items.RemoveAt(index);
    }
  }
}
