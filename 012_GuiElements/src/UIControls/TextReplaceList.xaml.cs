/*
 * A ListBox bound to a TextReplaceListModel that keeps the model's SelectedIndices and the visible
 * selection in step in both directions. A user selection change rewrites SelectedIndices from the
 * selected items' Index values and raises CommandExecutedEvent with SELECTED_INDEX_CHANGED and the
 * indices as OParam. A SelectedIndices change from the model, and Loaded, push the indices back
 * into SelectedItems under _lockSelectionChanged, so that re-selection raises no command. The
 * multi-select anchor is read from AnchorItem on mouse up, sent to the model, and decides which
 * item is selected last. Containers are TextReplaceListItem.
 */
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GuiElements.Commands;
using GuiElements.Panels.Model;

namespace GuiElements.UIControls
{
    /// <summary>
    /// Логика взаимодействия для TextReplaceList.xaml
    /// </summary>
    internal partial class TextReplaceList : ListBox
    {
        public TextReplaceList()
        {
            InitializeComponent();
        }

        public int MultiSelectAnchorIndex { get; set; }

        /// <summary>
        /// Moves the PropertyChanged subscription from the old model to the new DataContext. A
        /// DataContext of another type leaves _model null.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == DataContextProperty)
            {
                if (_model != null)
                {
                    _model.PropertyChanged -= Model_PropertyChanged;
                }

                _model = DataContext as TextReplaceListModel;
                if (_model != null)
                {
                    _model.PropertyChanged += Model_PropertyChanged;
                }
            }
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new TextReplaceListItem();
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
        }

        protected override void OnInitialized(System.EventArgs e)
        {
            base.OnInitialized(e);
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }

        /// <summary>
        /// Asks the model to recompute item indices after every collection change, because
        /// selection is mapped to and from each item's Index.
        /// </summary>
        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            _model?.ComputeItemsIndices();
        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            base.OnMouseUp(e);
            SaveAnchorIndex();
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);

            // Skipped while ApplySelection runs. The command's row argument is always 0, and the
            // indices travel in OParam as an array.
            if ((_model != null) && !_lockSelectionChanged)
            {
                _model.SelectedIndices.Clear();
                if (SelectedItems.Count > 0)
                {
                    _model.SelectedIndices.AddRange(from n in SelectedItems.OfType<TextReplaceListItemModel>() select n.Index);
                }

                RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent,
                    new ProcessCommandParams(ProcessMessages.SELECTED_INDEX_CHANGED,
                        _model.Id, 0) { OParam = _model.SelectedIndices.ToArray() }));
            }
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            if (_model != null)
            {
                _model.PropertyChanged -= Model_PropertyChanged;
            }
        }

        /// <summary>
        /// Resubscribes after a possible Unloaded, using -= first to avoid a double subscription.
        /// It then applies the model's selection without echoing a command.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (_model != null)
            {
                _model.PropertyChanged -= Model_PropertyChanged;
                _model.PropertyChanged += Model_PropertyChanged;
            }

            _lockSelectionChanged = true;
            ApplySelection();
            _lockSelectionChanged = false;
        }

        private void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (string.Compare(e.PropertyName, "SelectedIndices", System.StringComparison.Ordinal) == 0)
            {
                _lockSelectionChanged = true;
                ApplySelection();
                _lockSelectionChanged = false;
            }
        }

        /// <summary>
        /// Rebuilds SelectedItems from SelectedIndices, with the anchor added last. If the anchor
        /// is not among the indices, the first index becomes the anchor. For example, indices [4,
        /// 1, 7] with anchor 2 make the anchor 4, then items 1 and 7 are added, then item 4. The
        /// anchor is added only if it is below Items.Count, and the model is told the final anchor.
        /// </summary>
        private void ApplySelection()
        {
            SelectedItems.Clear();
            if ((_model != null) && (_model.SelectedIndices.Count > 0))
            {
                if (!_model.SelectedIndices.Contains(MultiSelectAnchorIndex))
                {
                    MultiSelectAnchorIndex = _model.SelectedIndices[0];
                }

                foreach (var idx in _model.SelectedIndices)
                {
                    if (MultiSelectAnchorIndex != (uint)idx)
                    {
                        SelectedItems.Add(_model.Items[(int)((uint)idx)]);
                    }
                }

                if (MultiSelectAnchorIndex < _model.Items.Count)
                {
                    SelectedItems.Add(_model.Items[MultiSelectAnchorIndex]);
                }

                _model.SetMultiSelectAnchor(MultiSelectAnchorIndex);
            }
        }

        /// <summary>
        /// Reads a non-public instance property named Index from the anchor item by reflection. If
        /// the property is not found, its value is null, or it is negative, the anchor becomes 0,
        /// as it does with no AnchorItem. The result is always passed to the model.
        /// </summary>
        private void SaveAnchorIndex()
        {
            if (AnchorItem != null)
            {
                var ddd = AnchorItem.GetType().GetProperty("Index", System.Reflection.BindingFlags.Instance |
                                                                    System.Reflection.BindingFlags.NonPublic)
                    ?.GetValue(AnchorItem);
                var idx = (int?)ddd ?? 0;
                MultiSelectAnchorIndex = idx >= 0 ? idx : 0;
            }
            else
            {
                MultiSelectAnchorIndex = 0;
            }

            _model?.SetMultiSelectAnchor(MultiSelectAnchorIndex);
        }

        private TextReplaceListModel _model;

        /// <summary>
        /// True while ApplySelection runs from code, so OnSelectionChanged neither rewrites
        /// SelectedIndices nor raises a command.
        /// </summary>
        private bool _lockSelectionChanged;
    }
}
