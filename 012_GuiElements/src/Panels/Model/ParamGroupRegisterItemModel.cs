using System.Collections.Generic;
using System.Collections.ObjectModel;
using GuiElements.Common.Models;

namespace GuiElements.Panels.Model
{
    /// <summary>
    /// Строка регистра групп: значения ячеек по колонкам и вложенные строки.
    /// </summary>
    public class ParamGroupRegisterItemModel : BaseModel
    {
        private readonly ObservableCollection<object> _cells = new ObservableCollection<object>();
        private readonly ObservableCollection<ParamGroupRegisterItemModel> _items = new ObservableCollection<ParamGroupRegisterItemModel>();
        private bool _isSelected;
        private bool _isExpanded;

        public ObservableCollection<object> Cells => _cells;

        public ObservableCollection<ParamGroupRegisterItemModel> Items => _items;

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (value == _isSelected) return;
                _isSelected = value;
                NotifyPropertyChanged(nameof(IsSelected));
            }
        }

        public bool IsExpanded
        {
            get => _isExpanded;
            set
            {
                if (value == _isExpanded) return;
                _isExpanded = value;
                NotifyPropertyChanged(nameof(IsExpanded));
            }
        }

        internal IEnumerable<ParamGroupRegisterItemModel> GetSelfAndDescendants()
        {
            yield return this;
            foreach (ParamGroupRegisterItemModel child in _items)
                foreach (ParamGroupRegisterItemModel item in child.GetSelfAndDescendants())
                    yield return item;
        }
    }
}
