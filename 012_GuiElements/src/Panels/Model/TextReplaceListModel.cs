using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace GuiElements.Panels.Model
{
    /// <summary>
    /// List parameter of the text-replace command: the found texts (one item per occurrence) and
    /// the selected ones, as item indices. TextReplaceList reports a selection change to the host
    /// with this model's Id and the indices.
    /// </summary>
    public class TextReplaceListModel : ParameterControlModel
    {
        private readonly ObservableCollection<TextReplaceListItemModel> _items = new ObservableCollection<TextReplaceListItemModel>();
        private readonly List<int> _selectedIndices = new List<int>();
        private int _multiSelectAnchor = -1;

        public ObservableCollection<TextReplaceListItemModel> Items
        {
            get { return _items; }
        }

        public List<int> SelectedIndices
        {
            get { return _selectedIndices; }
        }

        public int MultiSelectAnchor => _multiSelectAnchor;

        /// <summary>
        /// Selects the given items; the list view follows.
        /// </summary>
        public void SetSelectedIndices(IEnumerable<int> indices)
        {
            _selectedIndices.Clear();
            if (indices != null)
                _selectedIndices.AddRange(indices);
            NotifyPropertyChanged(nameof(SelectedIndices));
        }

        public void SetMultiSelectAnchor(int index)
        {
            _multiSelectAnchor = index;
        }

        /// <summary>
        /// Gives every item its position, the index the host knows it by.
        /// </summary>
        public void ComputeItemsIndices()
        {
            for (int i = 0; i < _items.Count; i++)
                _items[i].Index = i;
        }
    }
}
