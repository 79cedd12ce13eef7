using System.Collections.ObjectModel;
using System.Linq;
using GuiElements.Commands;
using GuiElements.Common.Models;

namespace GuiElements.Panels.Model
{
    /// <summary>
    /// Модель списка параметров: элементы, тип списка, режим и индексы выделения, контекстное меню.
    /// </summary>
    public class ParameterListModel : ParameterControlModel
    {
        private readonly ObservableCollection<ParameterListItemModel> _items = new ObservableCollection<ParameterListItemModel>();
        private ObservableCollection<MenuItem> _contextMenuItems;
        private ParameterListTypeEnum _listType;
        private ParameterListSelectionEnum _selectionMode;
        private uint[] _selectedIndices = new uint[0];
        private int _bringIntoViewIndex = -1;
        private int _multiSelectAnchor = -1;
        private bool _keyboardNavigationEnabled;
        private bool _isPopupMenuEnabled;

        public ObservableCollection<ParameterListItemModel> Items => _items;

        public ParameterListTypeEnum ListType
        {
            get => _listType;
            set
            {
                if (value == _listType) return;
                _listType = value;
                NotifyPropertyChanged(nameof(ListType));
            }
        }

        public ParameterListSelectionEnum SelectionMode
        {
            get => _selectionMode;
            set
            {
                if (value == _selectionMode) return;
                _selectionMode = value;
                NotifyPropertyChanged(nameof(SelectionMode));
            }
        }

        /// <summary> Индексы выделенных элементов </summary>
        public uint[] SelectedIndices
        {
            get => _selectedIndices;
            set
            {
                _selectedIndices = value ?? new uint[0];
                NotifyPropertyChanged(nameof(SelectedIndices));
            }
        }

        public int BringIntoViewIndex
        {
            get => _bringIntoViewIndex;
            set
            {
                _bringIntoViewIndex = value;
                NotifyPropertyChanged(nameof(BringIntoViewIndex));
            }
        }

        /// <summary> Опорный элемент множественного выделения </summary>
        public int MultiSelectAnchor => _multiSelectAnchor;

        public bool KeyboardNavigationEnabled
        {
            get => _keyboardNavigationEnabled;
            set
            {
                if (value == _keyboardNavigationEnabled) return;
                _keyboardNavigationEnabled = value;
                NotifyPropertyChanged(nameof(KeyboardNavigationEnabled));
            }
        }

        /// <summary> Наведение мыши пропускается после навигации с клавиатуры </summary>
        public bool SkipMouseOver { get; set; }

        /// <summary> Во время обработки активации список не меняется сервером </summary>
        public bool IsImmutable { get; set; }

        public bool IsPopupMenuEnabled
        {
            get => _isPopupMenuEnabled;
            set
            {
                if (value == _isPopupMenuEnabled) return;
                _isPopupMenuEnabled = value;
                NotifyPropertyChanged(nameof(IsPopupMenuEnabled));
            }
        }

        public ObservableCollection<MenuItem> ContextMenuItems => _contextMenuItems;

        public int[] GetSelectedIndices() => _selectedIndices.Select(n => (int)n).ToArray();

        public void SetMultiSelectAnchor(uint index)
        {
            _multiSelectAnchor = (int)index;
        }

        /// <summary> Нумерует элементы по их месту в списке </summary>
        public void ComputeItemsIndices()
        {
            for (int i = 0; i < _items.Count; i++)
            {
                _items[i].Index = (uint)i;
            }
        }

        public void ClearContextMenu()
        {
            if (_contextMenuItems == null)
                _contextMenuItems = new ObservableCollection<MenuItem>();
            else
                _contextMenuItems.Clear();
        }

        public void AddContextMenuItem(int menuItemID, string header)
        {
            if (_contextMenuItems == null)
                _contextMenuItems = new ObservableCollection<MenuItem>();
            _contextMenuItems.Add(new MenuItem
            {
                Header = header,
                Command = new ProcessCommandParams(ProcessMessages.CONTEXT_MENU_COMMAND, Id, menuItemID),
            });
        }

        public override void ClearValue()
        {
            _items.Clear();
            SelectedIndices = new uint[0];
            _multiSelectAnchor = -1;
        }
    }
}
