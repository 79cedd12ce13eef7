using GuiElements.Common.Models;

namespace GuiElements.Panels.Model
{
    /// <summary>
    /// Элемент списка параметров: текст, отметка и индекс в списке сервера.
    /// </summary>
    public class ParameterListItemModel : BaseModel
    {
        private string _itemText;
        private bool _isChecked;
        private bool _isEditing;
        private uint _index;
        private bool _allowDelete;

        public string ItemText
        {
            get => _itemText;
            set
            {
                if (value == _itemText) return;
                _itemText = value;
                NotifyPropertyChanged(nameof(ItemText));
            }
        }

        public bool IsChecked
        {
            get => _isChecked;
            set
            {
                if (value == _isChecked) return;
                _isChecked = value;
                NotifyPropertyChanged(nameof(IsChecked));
            }
        }

        public bool IsEditing
        {
            get => _isEditing;
            set
            {
                if (value == _isEditing) return;
                _isEditing = value;
                NotifyPropertyChanged(nameof(IsEditing));
            }
        }

        /// <summary> Индекс элемента в списке (ParameterListModel.ComputeItemsIndices) </summary>
        public uint Index
        {
            get => _index;
            set => _index = value;
        }

        public bool AllowDelete
        {
            get => _allowDelete;
            set
            {
                if (value == _allowDelete) return;
                _allowDelete = value;
                NotifyPropertyChanged(nameof(AllowDelete));
            }
        }
    }
}
