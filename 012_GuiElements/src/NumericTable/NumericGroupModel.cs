/*
 * Holds one named group of items for a two-column table. Every change to the item list rebuilds a
 * DataTable of Name and Number strings, and that table's default view is exposed as SelectedData.
 * SelectedIndex counts rows in that view, not positions in Items, so SelectedItem and
 * SetSelectedItem translate between the two by matching the Number column. Event suppression is a
 * single flag toggled through EventsAllowed, DisableEvent and EnableEvent.
 */
namespace GuiElements.NumericTable
{
  using System;
  using System.Collections.Specialized;
  using System.Data;
  using System.Collections.ObjectModel;
  using Common;
  using Common.Models;
  using System.Collections.Generic;
  using System.Linq;

    public class NumericGroupModel : BaseModel, ISuspendableEvent
    {
        private static readonly string ColumnIdName = "Name";
        private static readonly string ColumnIdNumber = "Number";

        private ObservableCollection<NumericGroupItemModel> _items;
        private bool _disableSendEvent;

        private DataView _gridView;

        private int _selectedIndex = -1;

        public NumericGroupModel()
        {
            _items = new ObservableCollection<NumericGroupItemModel>();
            _disableSendEvent = false;
            _items.CollectionChanged += _items_CollectionChanged;
        }

        public NumericGroupModel(String name) : this()
        {
            Header = name;
        }

        public ObservableCollection<NumericGroupItemModel> Items
        {
            get { return _items; }
        }

        public bool EventsAllowed
        {
            get { return !_disableSendEvent; }
            set 
            {
                // The flag is stored inverted. Notification is raised only on an actual change, so
                // assigning the current value again is silent.
                if (_disableSendEvent != !value)
                {
                    _disableSendEvent = !value;
                    NotifyPropertyChanged("EventsAllowed");
                }
            }
        }

        public void DisableEvent()
        {
            EventsAllowed = false;
        }

        public void EnableEvent()
        {
            EventsAllowed = true;
        }

        public bool IsEnableEvent()
        {
            return !_disableSendEvent;
        }

        /// <summary>
        /// Index into the rows of SelectedData, with -1 meaning no selection. The setter doesn't
        /// check it against the row count; SelectedItem does.
        /// </summary>
        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set
            {
                if (value != _selectedIndex)
                {
                    _selectedIndex = value; 
                    NotifyPropertyChanged("SelectedIndex");
                }
            }
        }

        public NumericGroupItemModel SelectedItem
        {
            get 
            {
                // Any index out of range, including -1, yields null. Otherwise the row's Number
                // text is matched back to an item, and Single throws unless exactly one item has
                // that number.
                if (_selectedIndex >= 0 && _selectedIndex < SelectedData.Count)
                {
                    var data = SelectedData[_selectedIndex][ColumnIdNumber];
                    var code = data.ToString();
                    return Items.Single(n => n.Number == code);
                }
                return null;
            }
        }

        public string Header { get; set; }

        public DataView SelectedData
        {
            get { return _gridView; }
        }

        public override string ToString()
        {
            return Header;
        }

        /// <summary>
        /// Uses the first item whose ItemData equals the handle and looks for the view row holding
        /// its Number. If no row matches, the selection becomes -1; if no item matches, nothing
        /// changes.
        /// </summary>
        public void SetSelectedItem(IntPtr data)
        {
            foreach (var item in _items)
            {
                if (item.ItemData == data)
                {
                    int newItem = -1; 
                    for (Int32 i = 0; i < SelectedData.Count; i++)
                    {
                        if (SelectedData[i][ColumnIdNumber].ToString() == item.Number)
                        {
                            newItem = i;
                            break;
                        }
                    }
                    
                    // EnableEvent afterwards turns events on even if they were already off before
                    // this call.
                    DisableEvent();
                    SelectedIndex = newItem;
                    EnableEvent();
                    return;
                }
            }
        }

        private void _items_CollectionChanged(Object sender, NotifyCollectionChangedEventArgs e)
        {
            // The table is rebuilt for every kind of list change. SelectedData is announced only
            // after the new view object is in place.
            BuildTable(Items);
            NotifyPropertyChanged("SelectedData");
        }

        private void BuildTable(IList<NumericGroupItemModel> lst)
        {
            // Rows follow list order. For example, items ("Bolt","12") and ("Nut","7") give two
            // rows, with 12 in row 0 and 7 in row 1.
            var table = new DataTable("NumGroupItems");

            table.Columns.Add(ColumnIdName, typeof(string));
            table.Columns.Add(ColumnIdNumber, typeof(string));

            foreach (var item in lst)
            {
                var row = table.NewRow();
                row[ColumnIdName] = item.Name;
                row[ColumnIdNumber] = item.Number;
                table.Rows.Add(row);
            }

            _gridView = table?.DefaultView;
        }
    }
}
