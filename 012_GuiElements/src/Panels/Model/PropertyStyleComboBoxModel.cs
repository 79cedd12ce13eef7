/*
 * Model for a document-style property: a collection of style items, the current style id as the
 * property value, a modified flag, and three provider delegates for showing a style dialog,
 * creating a style item and refilling the list. The model only stores and announces the delegates;
 * nothing in this class invokes them. SetValue, GetValue and ClearValue map the property value
 * onto CurrentStyleId.
 */
using System.Collections.ObjectModel;
using GuiElements.Panels.Model;
using System;

namespace GuiElements.Panels.Model
{
    ///
    /// Модель данных для элемента свойства "Стиль документа".
    ///
    public class PropertyStyleComboBoxModel : PropertyControlModel
    {
        private readonly ObservableCollection<ParameterStyleComboItemModel> _items;
        private ShowStyleDialogDelegate _showStyleDialogProvider;
        private CreateStyleItemDelegate _createStyleItemProvider;
        private Action _fillStylesProvider;
        private int _currentStyleId;
        private bool _isModifiedCurrent;

        ///
        /// Получить или задать текущий идентификатор стиля.
        ///
        public int CurrentStyleId
        {
            get => _currentStyleId;
            set
            {
                // Notifies on every write, even of the same id; IsModifiedCurrent and the provider
                // setters behave the same way.
                _currentStyleId = value;
                NotifyPropertyChanged("CurrentStyleId");
            }
        }

        ///
        /// Список данных стилей в виде элементов свойства "Стили".
        ///
        public ObservableCollection<ParameterStyleComboItemModel> Items => _items;

        ///
        /// Получить или задать делегат для отображения диалога выбора стиля.
        ///
        public ShowStyleDialogDelegate ShowStyleDialogProvider
        {
            get => _showStyleDialogProvider;
            set
            {
                _showStyleDialogProvider = value;
                NotifyPropertyChanged("ShowStyleDialogProvider");
            }
        }

        ///
        /// Получить или задать делегат для создания нового элемента свойств из модели стиля.
        ///
        public CreateStyleItemDelegate CreateStyleItemProvider
        {
            get => _createStyleItemProvider;
            set
            {
                _createStyleItemProvider = value;
                NotifyPropertyChanged("CreateStyleItemProvider");
            }
        }

        ///
        /// Получить или задать делегат для обновления списка стилей.
        ///
        public Action FillStylesProvider
        {
            get => _fillStylesProvider;
            set
            {
                _fillStylesProvider = value;
                NotifyPropertyChanged("FillStylesProvider");
            }
        }

        ///
        /// Получить или задать признак, был ли изменен текущий стиль
        ///
        public bool IsModifiedCurrent
        {
            get => _isModifiedCurrent;
            set { _isModifiedCurrent = value; NotifyPropertyChanged("IsModifiedCurrent"); }
        }

        ///
        /// Конструктор.
        ///
        public PropertyStyleComboBoxModel()
        {
            _items = new ObservableCollection<ParameterStyleComboItemModel>();
            IsSimpleTemplate = false;
        }

        ///
        /// Добавить элемент
        ///
        public void Add(ParameterStyleComboItemModel item)
        {
            _items.Add(item);
        }

        ///
        /// Заменить элемент
        ///
        public void Replace(int index, ParameterStyleComboItemModel item)
        {
            // Only an existing slot is overwritten, which raises a replace change; an index at or
            // past the end is ignored rather than appended.
            if (index < _items.Count)
            {
                _items[index] = item;
            }
        }

        public override void SetValue(object value)
        {
            if (value != null)
            {
                // null keeps the current id; other values are unboxed to int, so a boxed value of
                // another numeric type throws InvalidCastException.
                CurrentStyleId = (int)value;
            }
        }

        public override object GetValue()
        {
            // Returned boxed, in the same shape SetValue accepts.
            return CurrentStyleId;
        }

        public override void ClearValue()
        {
            // Clearing resets to Constants.UndefStyleId and notifies.
            CurrentStyleId = Constants.UndefStyleId;
        }

    }
}
