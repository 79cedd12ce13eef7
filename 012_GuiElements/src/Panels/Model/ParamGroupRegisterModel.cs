using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using GuiElements.Commands;
using GuiElements.Common.Models;

namespace GuiElements.Panels.Model
{
    /// <summary>
    /// Модель регистра групп: колонки, строки (группы) и их выделение, контекстное меню.
    /// </summary>
    public class ParamGroupRegisterModel : ParameterControlModel
    {
        private readonly ObservableCollection<GroupRegisterColumnModel> _columns = new ObservableCollection<GroupRegisterColumnModel>();
        private readonly ObservableCollection<ParamGroupRegisterItemModel> _items = new ObservableCollection<ParamGroupRegisterItemModel>();
        private readonly List<int> _selectedIndexes = new List<int>();
        private ObservableCollection<MenuItem> _contextMenuItems = new ObservableCollection<MenuItem>();
        private int _selectedItemIndex = -1;
        private int _selectionAnchorIndex = -1;

        public ObservableCollection<GroupRegisterColumnModel> Columns => _columns;

        public ObservableCollection<ParamGroupRegisterItemModel> Items => _items;

        public ObservableCollection<MenuItem> ContextMenuItems => _contextMenuItems;

        public int SelectedItemIndex
        {
            get => _selectedItemIndex;
            set
            {
                if (value == _selectedItemIndex) return;
                _selectedItemIndex = value;
                NotifyPropertyChanged(nameof(SelectedItemIndex));
            }
        }

        public int SelectionAnchorIndex
        {
            get => _selectionAnchorIndex;
            set
            {
                if (value == _selectionAnchorIndex) return;
                _selectionAnchorIndex = value;
                NotifyPropertyChanged(nameof(SelectionAnchorIndex));
            }
        }

        /// <summary>
        /// Запоминает индексы выделенных строк (строки верхнего уровня и их потомки по порядку обхода).
        /// </summary>
        public void RememberSelectedIndexes()
        {
            _selectedIndexes.Clear();
            int index = 0;
            foreach (ParamGroupRegisterItemModel item in _items.SelectMany(n => n.GetSelfAndDescendants()))
            {
                if (item.IsSelected) _selectedIndexes.Add(index);
                index++;
            }
            // A tree without item selection still reports its current item.
            if (_selectedIndexes.Count == 0 && _selectedItemIndex >= 0)
                _selectedIndexes.Add(_selectedItemIndex);
        }

        public void GetSelectedIndexes(List<int> list)
        {
            list.AddRange(_selectedIndexes);
        }

        public void ClearContextMenu()
        {
            _contextMenuItems.Clear();
        }

        public void AddContextMenuItem(int menuItemID, string header)
        {
            _contextMenuItems.Add(new MenuItem
            {
                Header = header,
                Command = new ProcessCommandParams(ProcessMessages.CONTEXT_MENU_COMMAND, Id, menuItemID),
            });
        }

        public override void ClearValue()
        {
            _items.Clear();
            _selectedIndexes.Clear();
            SelectedItemIndex = -1;
            SelectionAnchorIndex = -1;
        }
    }
}
