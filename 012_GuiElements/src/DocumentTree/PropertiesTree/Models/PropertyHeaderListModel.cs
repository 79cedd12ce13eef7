/*
 * Header that offers a choice from a list of strings. SelectedIndex -1 means nothing is selected,
 * and SelectedItem is derived from the index. Subclasses fill Items and can read _selectedIndex
 * directly.
 */
using System;
using System.Collections.ObjectModel;
using GuiElements.ApplicationModels;

namespace GuiElements.DocumentTree.PropertiesTree.Models
{
    public class PropertyHeaderListModel : PropertyHeaderModel
    {
        #region Fields

        private ObservableCollection<string> _items;

        protected int _selectedIndex;
        #endregion

        #region Properties
        
        public string SelectedItem
        {
            // Returns null for -1, and also for an index that no longer fits Items, because
            // removing items does not adjust the index.
            get => (_selectedIndex < 0 || _selectedIndex >= _items.Count) ? null : _items[_selectedIndex];
            set
            {
                // Values not in Items are ignored, and null clears the selection to -1 when Items
                // holds no null. Example: with Items A and B, "B" selects 1 and "C" leaves the
                // selection as it was.
                if (SelectedItem != value && (value == null || Items.Contains(value)))
                    SelectedIndex = Items.IndexOf(value);
            }
        }

        public int SelectedIndex
        {
            get => _selectedIndex;
            set
            {
                if (_selectedIndex != value)
                {
                    // An unchanged value returns before this check. Anything outside -1 to Count-1
                    // throws IndexOutOfRangeException.
                    if (value >= -1 && value < _items.Count)
                    {
                        _selectedIndex = value;
                        NotifyPropertyChanged(nameof(SelectedIndex));
                    }
                    else
                        throw new IndexOutOfRangeException();
                }
            }
        }

        public ObservableCollection<string> Items => _items;
        #endregion

        #region Constructors

        public PropertyHeaderListModel(PropertiesTreeModel treeModel)
            : base(treeModel)
        {
            _items = new ObservableCollection<string>();
            _selectedIndex = -1;
        }
        #endregion
    }
}
