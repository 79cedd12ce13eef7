/*
 * Models a combo-box parameter cell: a list of items, possibly with sub-items, and one selection
 * chosen by matching a stored id. The id can be set before the items exist. The matching item is
 * looked up when the id changes, at construction and as items are added, and is flagged
 * IsSelected. SelectedText, IconSymbol and IconFont are all derived from that one selected item. A
 * clone gets its own list but shares the item objects with the source.
 */
using System.Windows.Media;
using System.Collections.Generic;
using System.Linq;
using GuiElements.Common.Models;

namespace GuiElements.Panels.Model
{
    /// <summary>
    /// Структура контрола, представляющего данные типа ComboBox.
    /// </summary>
    public sealed class ParamPropCellCombo : ParamPropCellBase
    {
        #region Constructors

        /// <summary>
        /// Items are copied into a new list, so later changes to the caller's collection do not
        /// reach this cell. With the default id of -1, nothing is selected unless something matches
        /// -1.
        /// </summary>
        public ParamPropCellCombo(int selectedId = -1, IEnumerable<ParamPropCellComboItem> items = null)
        {
            if (items == null)
            {
                _items = new List<ParamPropCellComboItem>();
            }
            else
            {
                _items = new List<ParamPropCellComboItem>(items);
            }
            _selectedId = selectedId;
            UpdateCurrentSelected();
        }
        #endregion

        #region
        /// <summary>
        /// Elements List
        /// </summary>
        private readonly List<ParamPropCellComboItem> _items;

        /// <summary>
        /// Выбранный элемент
        /// </summary>
        private ParamPropCellComboItem _selectedItem;
        #endregion

        #region Public Properties
        public override ParamPropCellTypeEnum ParamPropCellType
        {
            get { return ParamPropCellTypeEnum.ComboIndex; }
        }

        public List<ParamPropCellComboItem> Items
        {
            get { return _items; }
        }

        /// <summary>
        /// Текст выбранного элемента
        /// </summary>
        public string SelectedText
        {
            get
            {
                // Prefers the item's ShortText when it is not empty, otherwise its full Text. With
                // no selection the result is an empty string.
                if (_selectedItem != null)
                {
                    if (!string.IsNullOrEmpty(_selectedItem.ShortText))
                    {
                        return _selectedItem.ShortText;
                    }
                    return _selectedItem.Text;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Идентификаор выделенного элемента
        /// </summary>
        private int _selectedId;

        public int SelectedId
        {
            get { return _selectedId; }
            set
            {
                // Assigning the current id does nothing, so there is no re-selection and no
                // notification.
                if (value != _selectedId)
                {
                    _selectedId = value;
                    UpdateCurrentSelected();
                }
            }
        }

        /// <summary>
        /// Флаг изменения видимости выпадного списка
        /// </summary>
        private bool _showPopup;

        public bool ShowPopup
        {
            get { return _showPopup; }
            set
            {
                _showPopup = value;
            }
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Добавить элемент
        /// </summary>
        /// <param name="item">Добавление элемента.</param>
        public void AddItem(ParamPropCellComboItem item)
        {
            if (item != null)
            {
                _items.Add(item);
                // Selects only while nothing is selected yet, so the first added item with the
                // matching id wins. No SelectedText or IconSymbol notification is raised here.
                if (_selectedItem == null && item.Id == _selectedId)
                {
                    item.IsSelected = true;
                    _selectedItem = item;
                }
            }
        }

        /// <summary>
        /// The parent is searched only among top-level items. A missing parent or a null item drops
        /// the sub-item silently.
        /// </summary>
        public void AddSubItem(int parentId, ParamPropCellComboItem item)
        {
            ParamPropCellComboItem parent = _items.FirstOrDefault(n => n.Id == parentId);
            if (parent != null && item != null)
            {
                parent.AddItem(item);
                if (_selectedItem == null && item.Id == _selectedId)
                {
                    item.IsSelected = true;
                    _selectedItem = item;
                }
            }
        }

        private void UpdateCurrentSelected()
        {

            ParamPropCellComboItem currentSelected = null;
            // Scans top-level items in order and stops at the first hit. For an item whose own Id
            // differs, its menu items are checked by Command.WParam rather than by Id.
            foreach (ParamPropCellComboItem item in _items)
            {
                if (item.Id == _selectedId)
                {
                    currentSelected = item;
                }
                else if (item.MenuItems.Count > 0)
                {
                    currentSelected = (ParamPropCellComboItem)item.MenuItems.FirstOrDefault(n => n.Command.WParam == _selectedId);
                }

                if (currentSelected != null)
                {
                    break;
                }
            }

            // If nothing matches, the previous item stays selected and flagged. For example,
            // setting id 7 when items have ids 1, 2 and 3 keeps the old selection, but both
            // notifications still fire.
            if (currentSelected != null)
            {
                if (_selectedItem != null)
                {
                    _selectedItem.IsSelected = false;
                }
                currentSelected.IsSelected = true;
                _selectedItem = currentSelected;
            }

            NotifyPropertyChanged("SelectedText");
            NotifyPropertyChanged("IconSymbol");
        }

        public string IconSymbol
        {
            get
            {
                if (_selectedItem != null)
                {
                    // An icon is shown only when the selected item has a check style other than
                    // None.
                    if (_selectedItem.CheckStyle == CheckBoxStyleEnum.None)
                    {                        
                        return string.Empty;
                    }
                    else
                    {
                        return _selectedItem.IconSymbol;
                    }
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        public FontFamily IconFont
        {
            // Null when nothing is selected.
            get { return _selectedItem?.IconFont; }
        }
        #endregion

        public override object Clone()
        {
            return new ParamPropCellCombo(_selectedId, _items);
        }
    }
}
