/*
 * Backs a dialog where the user edits a grid of layer filter conditions above a sortable preview
 * grid of layers. The condition list always ends with a blank entry row while loaded: an edit to
 * the last row appends a new blank one, and a middle row that becomes fully empty is removed. Each
 * condition change raises FilterConditionChanged. PropertyChanged subscriptions are attached on
 * Loaded and detached on Unloaded, and CollectionChanged keeps them in step as rows come and go.
 * Sort toggle buttons register themselves when loaded, and a click replaces the preview sort with
 * a single key. PositiveButtonClick drops the trailing blank row before the dialog is accepted.
 */
using GuiElements.Dialogs.BaseDialogControls;
using GuiElements.Common.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using GuiElements.UIControls;

namespace GuiElements.Dialogs.CustomDialogs
{
    public partial class LayersFilterDlg : UserControl, IBaseDialogControl
    {
        #region <-- --> Fields

        /// <summary> List of all sort ToggleButtons in the dialog. </summary>
        private List<ToggleButton> _sortButtons = null;


        /// <summary> ListCollectionView of sorted and filtered layers. </summary>
        private ICollectionView _layersPreviewSource = null;

        #endregion

        #region <-- --> Properties

        /// <summary> Collection of filter conditions. </summary>
        public ObservableCollection<LayerFilterConditionModel> FilterConditionsCollection { get; private set; }

        /// <summary> Collection of <see cref="LayerPreviewModel"/>s - represents preview of result filter. </summary>
        public ObservableCollection<LayerPreviewModel> LayersPreviewCollection { get; private set; }

        /// <summary> Use this collection to get sorted and filtered data from
        /// <see cref="LayersPreviewCollection"/>. </summary>
        public ICollectionView LayersPreviewSource { get { return _layersPreviewSource; } }


        /// <summary>
        /// Registered as a dependency property with an empty-string default, so it can serve as a
        /// binding target in XAML.
        /// </summary>
        public static readonly DependencyProperty FilterNameProperty = DependencyProperty.Register(
            "FilterName", typeof(string), typeof(LayersFilterDlg), new FrameworkPropertyMetadata(string.Empty));
        public string FilterName
        {
            get { return (string) GetValue(FilterNameProperty); }
            set { SetValue(FilterNameProperty, value); }
        }

        #endregion

        #region <-- --> Events

        /// <summary>
        /// Carries no arguments, so listeners must re-read FilterConditionsCollection. It fires
        /// after any trailing-row add or empty-row removal has already been applied.
        /// </summary>
        public event Action FilterConditionChanged;

        #endregion

        #region <-- Initialization -->

        /// <summary>
        /// The collections exist before Loaded, but no handlers are attached yet. The preview view
        /// is the default view of LayersPreviewCollection, so any control bound to that same
        /// collection shares its sort descriptions.
        /// </summary>
        public LayersFilterDlg()
        {
            InitializeComponent();
            FilterConditionsCollection = new ObservableCollection<LayerFilterConditionModel>();
            LayersPreviewCollection = new ObservableCollection<LayerPreviewModel>();
            _layersPreviewSource = CollectionViewSource.GetDefaultView(LayersPreviewCollection);
            _sortButtons = new List<ToggleButton>();
            Loaded += LayersFilterDlg_Loaded;
            Unloaded += LayersFilterDlg_Unloaded;
        }

        private void LayersFilterDlg_Loaded(object sender, RoutedEventArgs e)
        {
            FilterConditionsCollection.CollectionChanged += FilterConditionsCollection_CollectionChanged;
            foreach (LayerFilterConditionModel item in FilterConditionsCollection)
            {
                item.PropertyChanged += LayerFilterConditionModel_PropertyChanged;
            }
            // Added after CollectionChanged is hooked, so the handler subscribes to this blank
            // entry row's PropertyChanged.
            FilterConditionsCollection.Add(new LayerFilterConditionModel());

            // Source is sorted by number by default
            LayersPreviewSource.SortDescriptions.Add(new SortDescription("Number", ListSortDirection.Ascending));

            // Syncronizes the width of columns
            for (int i = 0; i < _filterConditions.Columns.Count; i++)
            {
                // Columns are paired by index, so _filterResult must have at least as many columns
                // as _filterConditions. The two-way binding lets resizing either grid's column
                // resize its partner.
                Binding binding = new Binding
                {
                    Mode = BindingMode.TwoWay,
                    Source = _filterConditions.Columns[i],
                    Path = new PropertyPath(DataGridColumn.WidthProperty)
                };
                BindingOperations.SetBinding(_filterResult.Columns[i], DataGridColumn.WidthProperty, binding);
            }
        }

        /// <summary>
        /// Detaches the handlers attached in Loaded, so the condition models stop calling into this
        /// control while it is unloaded.
        /// </summary>
        private void LayersFilterDlg_Unloaded(object sender, RoutedEventArgs e)
        {
            FilterConditionsCollection.CollectionChanged -= FilterConditionsCollection_CollectionChanged;
            foreach (LayerFilterConditionModel item in FilterConditionsCollection)
            {
                item.PropertyChanged -= LayerFilterConditionModel_PropertyChanged;
            }
        }

        /// <summary>
        /// Keeps each row's PropertyChanged subscription in step with its membership in the list. A
        /// Reset notification from Clear carries neither list, so nothing is unhooked in that case.
        /// </summary>
        private void FilterConditionsCollection_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (LayerFilterConditionModel item in e.NewItems)
                {
                    item.PropertyChanged += LayerFilterConditionModel_PropertyChanged;
                }
            }
            if (e.OldItems != null)
            {
                foreach (LayerFilterConditionModel item in e.OldItems)
                {
                    item.PropertyChanged -= LayerFilterConditionModel_PropertyChanged;
                }
            }
        }

        /// <summary>
        /// Keeps the blank entry row at the end. For example, with rows [A, blank], typing into the
        /// blank row (index 1, equal to Count-1) gives [A, B, blank]; after that B is no longer
        /// last, so further edits to it add nothing. If A is then cleared so that it is empty,
        /// index 0 is not last, and A is removed.
        /// </summary>
        private void LayerFilterConditionModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            LayerFilterConditionModel model = sender as LayerFilterConditionModel;
            int index = FilterConditionsCollection.IndexOf(model);
            if (index == FilterConditionsCollection.Count - 1)
            {
                // inserting new model
                FilterConditionsCollection.Add(new LayerFilterConditionModel());
            }
            else
            {
                if (model.IsConditionModelEmpty)
                {
                    // deleting empty model
                    FrameworkElement current = Keyboard.FocusedElement as FrameworkElement;
                    // Focus is moved off the row before RemoveAt, so that keyboard focus does not
                    // stay on an element whose row is about to disappear.
                    if (current != null && current.DataContext == model)
                    {
                        current.MoveFocus(new TraversalRequest(FocusNavigationDirection.Down));
                    }
                    FilterConditionsCollection.RemoveAt(index);
                }
            }
            // Raised for every property change, including ones that only added or removed a row.
            FilterConditionChanged?.Invoke();
        }

        #endregion

        #region <-- Sorting -->

        /// <summary>
        /// _sortButtons is filled only by this handler, so a toggle that is not wired to it is not
        /// reset by SortButton_Click.
        /// </summary>
        private void SortButton_Loaded(object sender, RoutedEventArgs e)
        {
            _sortButtons.Add(sender as ToggleButton);
        }

        /// <summary>
        /// The view ends up sorted on one key at a time, because the sort descriptions are cleared
        /// first. A WPF ToggleButton has already toggled when Click fires. Because the other
        /// buttons are reset to null, the first click on a button makes it false (ascending) and a
        /// second click makes it true (descending).
        /// </summary>
        private void SortButton_Click(object sender, RoutedEventArgs e)
        {
            ToggleButton current = sender as ToggleButton;
            if (current != null)
            {
                // reset sorting
                LayersPreviewSource.SortDescriptions.Clear();

                // set sorting
                SortDescription sort_description = new SortDescription();
                // Maps the button's x:Name to a LayerPreviewModel property. A name outside these
                // cases leaves PropertyName unset.
                switch (current.Name)
                {
                    case "b_Visibility":
                        sort_description.PropertyName = nameof(LayerPreviewModel.IsVisible);
                        break;
                    case "b_Activity":
                        sort_description.PropertyName = nameof(LayerPreviewModel.IsActive);
                        break;
                    case "b_Print":
                        sort_description.PropertyName = nameof(LayerPreviewModel.IsPrintable);
                        break;
                    case "b_Status":
                        sort_description.PropertyName = nameof(LayerPreviewModel.IsLayerEmpty);
                        break;
                    case "b_Number":
                        sort_description.PropertyName = nameof(LayerPreviewModel.Number);
                        break;
                    case "b_LayerName":
                        sort_description.PropertyName = nameof(LayerPreviewModel.LayerName);
                        break;
                    case "b_Comment":
                        sort_description.PropertyName = nameof(LayerPreviewModel.Comment);
                        break;
                }
                if (current.IsChecked == true)
                {
                    sort_description.Direction = ListSortDirection.Descending;
                }
                else if (current.IsChecked == false)
                {
                    sort_description.Direction = ListSortDirection.Ascending;
                }
                LayersPreviewSource.SortDescriptions.Add(sort_description);

                // reset other sort buttons
                foreach (ToggleButton button in _sortButtons)
                {
                    if (button != current)
                    {
                        // Null is the neutral state, showing that this column is not the current
                        // sort key.
                        button.IsChecked = null;
                    }
                }
            }
        }

        #endregion

        #region <-- Filter functionality -->

        /// <summary>
        /// Makes the grid selection follow keyboard focus by selecting the row that owns the
        /// focused cell.
        /// </summary>
        private void LayerFilterConditionItem_GotFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            _filterConditions.SelectedItem = (sender as FrameworkElement).DataContext;
        }

        /// <summary>
        /// Delete removes only non-empty rows, so the blank entry row cannot be removed this way.
        /// With rows [A, B, blank], pressing Delete on A at index 0 gives [B, blank] and selects
        /// index 0, which is now B. RemoveAt raises CollectionChanged, which unhooks A.
        /// </summary>
        private void LayerFilterConditionItem_KeyDown(object sender, KeyEventArgs e)
        {
            LayerFilterConditionModel model = (sender as DataGridCell).DataContext as LayerFilterConditionModel;
            if (e.Key == Key.Delete && !model.IsConditionModelEmpty)
            {
                (Keyboard.FocusedElement as FrameworkElement).MoveFocus(new TraversalRequest(FocusNavigationDirection.Down));
                int index = FilterConditionsCollection.IndexOf(model);
                FilterConditionsCollection.RemoveAt(index);
                _filterConditions.SelectedIndex = index;
            }
        }

        #endregion

        #region <-- --> Interface methods

        /// <summary>
        /// Removes the last row, which is normally the blank entry row, so the collection then
        /// holds only real conditions. With no rows, RemoveAt(-1) throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public virtual Boolean PositiveButtonClick()
        {
            FilterConditionsCollection.RemoveAt(FilterConditionsCollection.Count - 1);
            return true;
        }

        /// <summary>
        /// The remaining interface members accept every click and return null from GetData and
        /// GetElementToFocus. The public collections and FilterName are the data this control
        /// exposes.
        /// </summary>
        public virtual bool NegativeButtonClick()
        {
            return true;
        }

        public virtual bool CancelButtonClick()
        {
            return true;
        }

        public virtual bool AdditionalButtonClick()
        {
            return true;
        }

        public virtual void HelpButtonClick()
        {
        }

        public virtual Object GetData()
        {
            return null;
        }

        public virtual UIElement GetElementToFocus()
        {
            return null;
        }

        public void OnParentNotify(IntPtr wParam, IntPtr lParam)
        {

        }

        #endregion

        #region <-- --> Internal classes

        /// <summary>
        /// One condition row. A null flag, Transparent colour or empty string means that field is
        /// unset. Setters notify only on a real change, so assigning an equal value does not
        /// trigger the dialog's row add or remove logic.
        /// </summary>
        public class LayerFilterConditionModel : BaseModel
        {
            private Nullable<Boolean> _isLayerEmpty;
            private Nullable<Boolean> _isVisible;
            private Nullable<Boolean> _isActive;
            private Nullable<Boolean> _isPrintable;
            private Color _color;
            private String _number;
            private String _layerName;
            private String _comment;

            public LayerFilterConditionModel()
            {
                _isLayerEmpty = null;
                _isVisible = null;
                _isActive = null;
                _isPrintable = null;
                _color = Colors.Transparent;
                _number = String.Empty;
                _layerName = String.Empty;
                _comment = String.Empty;
            }

            /// <summary>
            /// Not notified itself; the dialog reads it after some other property changes. A row
            /// holding only Number "5" becomes empty when Number is set to "" or null, because
            /// IsNullOrEmpty treats both as unset.
            /// </summary>
            public Boolean IsConditionModelEmpty
            {
                get
                {
                    return !_isLayerEmpty.HasValue && !_isVisible.HasValue &&
                        !_isActive.HasValue && !_isPrintable.HasValue &&
                        _color == Colors.Transparent && String.IsNullOrEmpty(_number) &&
                        String.IsNullOrEmpty(_layerName) && String.IsNullOrEmpty(_comment);
                }
            }

            /// <summary>
            /// Nullable comparison treats null and false as different, so moving from null to false
            /// notifies, and so does returning to null, which can make the row empty.
            /// </summary>
            public Nullable<Boolean> IsLayerEmpty
            {
                get { return _isLayerEmpty; }
                set
                {
                    if (_isLayerEmpty != value)
                    {
                        _isLayerEmpty = value;
                        NotifyPropertyChanged(nameof(IsLayerEmpty));
                    }
                }
            }

            public Nullable<Boolean> IsVisible
            {
                get { return _isVisible; }
                set
                {
                    if (_isVisible != value)
                    {
                        _isVisible = value;
                        NotifyPropertyChanged(nameof(IsVisible));
                    }
                }
            }

            public Nullable<Boolean> IsActive
            {
                get { return _isActive; }
                set
                {
                    if (_isActive != value)
                    {
                        _isActive = value;
                        NotifyPropertyChanged(nameof(IsActive));
                    }
                }
            }

            public Nullable<Boolean> IsPrintable
            {
                get { return _isPrintable; }
                set
                {
                    if (_isPrintable != value)
                    {
                        _isPrintable = value;
                        NotifyPropertyChanged(nameof(IsPrintable));
                    }
                }
            }

            /// <summary>
            /// Only Colors.Transparent counts as unset in IsConditionModelEmpty; any other colour
            /// keeps the row from being empty.
            /// </summary>
            public Color Color
            {
                get { return _color; }
                set
                {
                    if (_color != value)
                    {
                        _color = value;
                        NotifyPropertyChanged(nameof(Color));
                    }
                }
            }

            public String Number
            {
                get { return _number; }
                set
                {
                    if (_number != value)
                    {
                        _number = value;
                        NotifyPropertyChanged(nameof(Number));
                    }
                }
            }

            public String LayerName
            {
                get { return _layerName; }
                set
                {
                    if (_layerName != value)
                    {
                        _layerName = value;
                        NotifyPropertyChanged(nameof(LayerName));
                    }
                }
            }

            public String Comment
            {
                get { return _comment; }
                set
                {
                    if (_comment != value)
                    {
                        _comment = value;
                        NotifyPropertyChanged(nameof(Comment));
                    }
                }
            }
        }

        /// <summary>
        /// A plain class with no change notification, so a property change on an item already in
        /// LayersPreviewCollection is not signalled to the view. Its property names are the keys
        /// SortButton_Click passes to SortDescription.
        /// </summary>
        public class LayerPreviewModel
        {
            public LayerPreviewModel()
            {
                // Defaults are false flags, black colour, number 0 and empty strings, unlike the
                // nullable unset values of the condition model.
                IsLayerEmpty = false;
                IsVisible = false;
                IsActive = false;
                IsPrintable = false;
                Color = Colors.Black;
                Number = 0;
                LayerName = String.Empty;
                Comment = String.Empty;
            }

            public Boolean IsLayerEmpty { get; set; }

            public Boolean IsVisible { get; set; }

            public Boolean IsActive { get; set; }

            public Boolean IsPrintable { get; set; }

            public Color Color { get; set; }

            public Int32 Number { get; set; }

            public String LayerName { get; set; }

            public String Comment { get; set; }
        }

        #endregion
    }
}
