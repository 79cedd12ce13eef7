/*
 * Describes a grid column that edits a line style through a list of style combo items. The list is
 * filled through delegates supplied by the owner: one creates an item for a style id, one shows a
 * style dialog and one fills the list. Setting any delegate or the current style raises
 * PropertyChanged.
 */
using System.Collections.ObjectModel;

namespace GuiElements.Panels.Model
{
    public class ParamGridColumnLineStyle : ParamGridColumn
    {
        private readonly ObservableCollection<ParameterStyleComboItemModel> _items;
        private ShowStyleDialogDelegate _showStyleDialogProvider;
        private CreateStyleItemDelegate _createStyleItemProvider;
        private System.Action _fillStylesProvider;
        private int _currentStyleId;

        public ParamGridColumnLineStyle()     {
            _items = new ObservableCollection<ParameterStyleComboItemModel>();
        }

        /// <summary>
        /// Both the create and show delegates must be set, because calling Clone on a null delegate
        /// throws. FillStylesProvider is not copied to the clone.
        /// </summary>
        public override object Clone() {
            ParamGridColumnLineStyle paramGridColumnLineStyle = new ParamGridColumnLineStyle();
            paramGridColumnLineStyle._currentStyleId = this._currentStyleId;
            paramGridColumnLineStyle._createStyleItemProvider = this._createStyleItemProvider.Clone() as CreateStyleItemDelegate;
            paramGridColumnLineStyle._showStyleDialogProvider = this._showStyleDialogProvider.Clone() as ShowStyleDialogDelegate;
            foreach (var item in _items)
            {
                // Builds one new item for each existing item, all from the current style id. For
                // example, three items and style 5 give three items created from 5, not copies of
                // the originals.
                paramGridColumnLineStyle._items.Add(paramGridColumnLineStyle._createStyleItemProvider(paramGridColumnLineStyle._currentStyleId));
            }
            return paramGridColumnLineStyle;
        }

        public override ParamGridColumnEnum ColumnType
        {
            get { return ParamGridColumnEnum.LineStyle; }
        }

        public int CurrentStyleId
        {
            get
            {
                return _currentStyleId;
            }
            set
            {
                // Notifies on every set, even when the id is unchanged.
                _currentStyleId = value;
                NotifyPropertyChanged("CurrentStyleId");
            }
        }

        public ObservableCollection<ParameterStyleComboItemModel> Items {
            get { return _items; }
        }

        public ShowStyleDialogDelegate ShowStyleDialogProvider
        {
            get { return _showStyleDialogProvider; }
            set
            {
                _showStyleDialogProvider = value;
                NotifyPropertyChanged("ShowStyleDialogProvider");
            }
        }

        public CreateStyleItemDelegate CreateStyleItemProvider
        {
            get { return _createStyleItemProvider; }
            set
            {
                _createStyleItemProvider = value;
                NotifyPropertyChanged("CreateStyleItemProvider");
            }
        }

        public System.Action FillStylesProvider
        {
            get { return _fillStylesProvider; }
            set
            {
                _fillStylesProvider = value;
                NotifyPropertyChanged("FillStylesProvider");
            }
        }

        public void Add(ParameterStyleComboItemModel item) {
            _items.Add(item);
        }

        public void Replace(int index, ParameterStyleComboItemModel item) {
            // An index at or beyond Count is ignored; a negative index reaches the collection,
            // which throws.
            if (index < _items.Count) {
                _items[index] = item;
            }
        }
    }
}
