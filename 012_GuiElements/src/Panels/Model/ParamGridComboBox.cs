/*
 * Holds a combo-box grid cell's text items and current selection, and raises change notifications
 * for binding. Setting SelectedIndex is the only path that refreshes the selected text and
 * tooltip.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using GuiElements.ControlHost;

namespace GuiElements.Panels.Model
{
  /// <summary>
  /// ComboBox with items.
  /// </summary>
  public class ParamGridComboBox : ParamGridColumn
  {
    private int _selectedIndex;
    private string _selectedItem;
    private string _toolTip;
    public bool IsEnableEvents { get; set; } = true;
    private readonly ObservableCollection<string> _items = new ObservableCollection<string>();

    public ParamGridComboBox(List<string> items)
    {
      _items = new ObservableCollection<string>(items);
      // The backing index starts at 0, so assigning -1 passes the change check and runs the
      // setter. SelectedItem and ToolTip then start empty rather than null.
      SelectedIndex = -1;
    }

    public override ParamGridColumnEnum ColumnType
    {
      get { return ParamGridColumnEnum.ComboBoxText; }
    }

    /// <summary>
    /// Selected item text.
    /// </summary>
    public string SelectedItem
    {
      get
      {
        return _selectedItem;
      }
    }

    /// <summary>
    /// Selected item index.
    /// </summary>
    public int SelectedIndex
    {
      get
      {
        return _selectedIndex;
      }
      set
      {
        // Reassigning the same index does nothing, so editing Items leaves SelectedItem stale
        // until the index changes.
        if (value != _selectedIndex)
        {
          _selectedIndex = value;
          NotifyPropertyChanged("SelectedIndex");
          // Out-of-range indexes such as -1 or Count clear the text instead of throwing.
          if (_selectedIndex >= 0 && _selectedIndex < _items.Count)
          {
            _selectedItem = _items[_selectedIndex];
            ToolTip = _selectedItem;
          }
          else
          {
            _selectedItem = String.Empty;
            ToolTip = String.Empty;
          }
        }
      }
    }

    public string ToolTip
    {
      get
      {
        return _toolTip;
      }
      set
      {
        _toolTip = value;
        NotifyPropertyChanged("ToolTip");
      }
    }

    /// <summary>
    /// Items.
    /// </summary>
    public ObservableCollection<string> Items
    {
      get
      {
        return _items;
      }
    }

    public override object Clone()
    {
      // Copies only the items; the copy's selection starts at -1.
      return new ParamGridComboBox(new List<string>(_items));
    }

  }
}
