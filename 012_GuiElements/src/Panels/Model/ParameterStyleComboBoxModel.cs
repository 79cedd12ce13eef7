using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Linq;


namespace GuiElements.Panels.Model
{
    /// <summary>
    /// Get the dialog to select or change a Style
    /// </summary>
    /// <param name="idx">Current style idx</param>
    /// <returns>Selected or changed style idx</returns>
    public delegate int ShowStyleDialogByIndexDelegate(int idx);

    /// <summary>
    /// Create the UIElement for all styles displays
    /// </summary>
    /// <param name="idx">Style idx</param>
    /// <returns>Returns filled  items collection</returns>
    public delegate UIElement CreateStyleElementDelegate(int idx);

    /// <summary>
    /// A combobox with styles
    /// </summary>
    public class ParameterStyleComboBoxModel : ParameterControlModel
    {
        /// <summary>
        /// -1 means no style; it is also the StyleId of the "other style" entry.
        /// </summary>
        private int _currentStyleId = -1;

        private readonly ObservableCollection<ParameterStyleComboItemModel> _items;

        private SpinMessageType _spinMessageType = SpinMessageType.NewValue;

        /// <summary>
        /// This is null when no item has the current id, and the first match wins when ids repeat.
        /// </summary>
        public ParameterStyleComboItemModel CurrentItem => _items.FirstOrDefault(item => item.StyleId == _currentStyleId);

        /// <summary>
        /// Unlike other setters, these raise change notifications even when the value is the same.
        /// </summary>
        public int CurrentStyleId
        {
            get => _currentStyleId;
            set
            {
                _currentStyleId = value;

                NotifyPropertyChanged(nameof(CurrentStyleId));
            }
        }
        
        private bool _isModifiedCurrent;


        public bool IsModifiedCurrent
        {
            get => _isModifiedCurrent;
            set
            {
                _isModifiedCurrent = value;

                NotifyPropertyChanged(nameof(IsModifiedCurrent));
            }
        }


        public ObservableCollection<ParameterStyleComboItemModel> Items => _items;


        private ShowStyleDialogDelegate _showStyleDialogProvider;

        public ShowStyleDialogDelegate ShowStyleDialogProvider
        {
            get => _showStyleDialogProvider;
            set
            {
                _showStyleDialogProvider = value;

                NotifyPropertyChanged(nameof(ShowStyleDialogProvider));
            }
        }

        private CreateStyleItemDelegate _createStyleItemProvider;

        public CreateStyleItemDelegate CreateStyleItemProvider
        {
            get => _createStyleItemProvider;
            set
            {
                _createStyleItemProvider = value;

                NotifyPropertyChanged(nameof(CreateStyleItemProvider));
            }
        }

        private Action _fillStylesProvider;

        public Action FillStylesProvider
        {
            get => _fillStylesProvider;
            set
            {
                _fillStylesProvider = value;

                NotifyPropertyChanged(nameof(FillStylesProvider));
            }
        }

        public SpinMessageType SpinMessageType
        {
            get => _spinMessageType;
            set => _spinMessageType = value;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public ParameterStyleComboBoxModel()
        {
            _items = new ObservableCollection<ParameterStyleComboItemModel>();
        }



        /// <summary>
        /// Method for add new item
        /// </summary>
        /// <param name="item">New item</param>
        public void Add(ParameterStyleComboItemModel item)
        {
            // Duplicates are not checked; CurrentItem resolves to the first matching id.
            _items.Add(item);
        }

        /// <summary>
        /// Method for replace existing item by new
        /// </summary>
        /// <param name="index">Item index for replace</param>
        /// <param name="item">New item</param>

        public void Replace(int index, ParameterStyleComboItemModel item)
        {
            // Indexes past the end are ignored, but a negative index throws.
            if (index < _items.Count)
            {
                _items[index] = item;
            }
        }


    }
}
