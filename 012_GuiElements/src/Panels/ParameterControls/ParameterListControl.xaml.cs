/*
 * Hosts a list box bound to a ParameterListModel and keeps the list's selection and the model's
 * SelectedIndices in step in both directions, reporting user actions as CommandExecutedEvent
 * routed events carrying ProcessCommandParams (activation, checked change, selection change,
 * removal). When DataContext changes, the control subscribes to the new model's PropertyChanged
 * and computes CalculatedHeight from the model's extra buttons. On Loaded it pushes the model
 * selection into the list box through ApplySelection, with SelectionChanged detached so the push
 * does not echo back, and restores the model's saved height. Going the other way,
 * ListBox_SelectionChanged rebuilds SelectedIndices from the view. Splitter drags resize the
 * control, and test mode records those resizes and replays them through Resize.
 */
using GuiElements.Commands;
using GuiElements.Panels.Model;
using GuiElements.UIControls;
using GuiUtils.Test;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace GuiElements.Panels.ParameterControls
{
    internal partial class ParameterListControl : GroupsPanelControlGrid, ITestResizeProvider
    {
        /// <summary>
        /// Height derived from the number of additional buttons and written only by
        /// CalculateHeight; it defaults to 0 until a model arrives.
        /// </summary>
        public static readonly DependencyProperty CalculatedHeightProperty = DependencyProperty.Register(nameof(CalculatedHeight), typeof(double), typeof(ParameterListControl), new FrameworkPropertyMetadata((double)0));

        /// <summary>
        /// Model currently subscribed to; OnPropertyChanged unsubscribes the old one before
        /// switching so that stale models stop driving this control.
        /// </summary>
        private ParameterListModel _model;

        /// <summary>
        /// While true, the next OnCheckedChanged call skips the master-checkbox recount and the
        /// CHECKED_CHANGED event; that call always clears it again.
        /// </summary>
        private bool _checkedChangedSafeguard;
        private int _currentItemId = 0;

        /// <summary>
        /// Both values are read once per process from application resources, and the casts require
        /// those resources to hold doubles.
        /// </summary>
        private static readonly double _btnHeight;
        private static readonly double _minHeight;

        static ParameterListControl()
        {
            _btnHeight = (double)Application.Current.Resources["LateralPanelBtnHeight"];
            _minHeight = (double)Application.Current.Resources["LateralPanelListMinHeight"];
        }

        public ParameterListControl()
        {
            InitializeComponent();

            Loaded += ParameterListControl_Loaded;
            Unloaded += ParameterListControl_Unloaded;
        }

        public double CalculatedHeight
        {
            get { return (double)GetValue(CalculatedHeightProperty); }
            set { SetValue(CalculatedHeightProperty, value); }
        }

        public override double MultilineTextWidth => _header.MultilineTextWidth;

        public string NextUid
        {
            get
            {
                // Each read has a side effect: it returns "|" plus the counter and then advances
                // it, so successive reads give "|0", "|1", "|2".
                return "|" + _currentItemId++;
            }
        }

        /// <summary>
        /// The flag is set again before every item because OnCheckedChanged clears it on any call
        /// made during an assignment; after the loop a single user-initiated OnCheckedChanged
        /// reports the final state.
        /// </summary>
        internal void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            foreach (ParameterListItemModel item in _model.Items)
            {
                _checkedChangedSafeguard = true;
                item.IsChecked = true;
            }
            _checkedChangedSafeguard = false;
            OnCheckedChanged(true);
        }

        internal void DeselectAll_Click(object sender, RoutedEventArgs e)
        {
            // Mirrors SelectAll_Click with unchecked items, and likewise ends with one
            // user-initiated OnCheckedChanged.
            foreach (ParameterListItemModel item in _model.Items)
            {
                _checkedChangedSafeguard = true;
                item.IsChecked = false;
            }
            _checkedChangedSafeguard = false;
            OnCheckedChanged(true);
        }

        /// <summary>
        /// Acts only for checkbox and radio lists. Unless suppressed or events are disabled, it
        /// asks the list box to recompute the master checkbox and collect the checked indices, and
        /// sends them as CHECKED_CHANGED only for user actions; user actions also trigger
        /// REG_ACTIVATE afterwards.
        /// </summary>
        internal void OnCheckedChanged(bool userInitiated)
        {
            ParameterListModel pconf = DataContext as ParameterListModel;
            if (pconf.ListType == ParameterListTypeEnum.CheckBoxList || pconf.ListType == ParameterListTypeEnum.RadioList)
            {
                if (!_checkedChangedSafeguard && pconf.IsEnableEvent())
                {
                    IList<int> checkedItems = listBox.DetermineMasterCheckBox(pconf);

                    if (userInitiated)
                        RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, new ProcessCommandParams(ProcessMessages.CHECKED_CHANGED, pconf.Id, 0) { OParam = checkedItems.ToArray() }));
                }
                // Cleared on every path so that one suppression never outlives a single call.
                _checkedChangedSafeguard = false;

                if (userInitiated)
                {
                    OnActivateEvent();
                }
            }
        }

        internal void OnActivateEvent()
        {
            // Tells the host that this list has been activated, identified by the model's Id.
            RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, new ProcessCommandParams(ProcessMessages.REG_ACTIVATE, _model.Id, 0)));
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            // A DataContext change re-targets the control; a Height change after loading is copied
            // into the model so Loaded can restore it later.
            if (e.Property == FrameworkElement.DataContextProperty)
            {
                if (_model != null)
                    _model.PropertyChanged -= Model_PropertyChanged;

                _model = DataContext as ParameterListModel;
                if (_model != null)
                {
                    _model.PropertyChanged += Model_PropertyChanged;
                    CalculateHeight(_model.AdditionalButtons.Count);
                }
            }
            else if (e.Property == FrameworkElement.HeightProperty && IsLoaded)
                _model.Height = Height;
        }

        /// <summary>
        /// Copies the model selection into the list box. In single mode the first index is used, or
        /// -1 when empty. In multi mode the anchor is kept if it is selected, otherwise it moves to
        /// the first selected index, and the anchor item is added last. Example: indices {2,5} with
        /// anchor 7 move the anchor to 2, add item 5, then add item 2.
        /// </summary>
        private void ApplySelection()
        {
            if (listBox.SelectionMode == SelectionMode.Single)
            {
                if (_model.SelectedIndices.Length > 0)
                    listBox.SelectedIndex = (int)_model.SelectedIndices[0];
                else
                    listBox.SelectedIndex = -1;
            }
            else
            {
                listBox.SelectedItems.Clear();
                if (_model.SelectedIndices.Length > 0)
                {
                    if (!_model.SelectedIndices.Contains(listBox.MultiSelectAnchorIndex))
                        listBox.MultiSelectAnchorIndex = _model.SelectedIndices[0];

                    foreach (uint i in _model.SelectedIndices)
                    {
                        if (listBox.MultiSelectAnchorIndex != i)
                            listBox.SelectedItems.Add(_model.Items[(int)i]);
                    }
                    // Guards the anchor lookup against an anchor past the end of Items.
                    if (listBox.MultiSelectAnchorIndex < _model.Items.Count)
                        listBox.SelectedItems.Add(_model.Items[(int)listBox.MultiSelectAnchorIndex]);

                    // Writes the anchor back so the model holds the value the list box now uses.
                    _model.SetMultiSelectAnchor(listBox.MultiSelectAnchorIndex);
                }
            }
        }

        /// <summary>
        /// Detaches everything Loaded attaches, so a control that is unloaded and reloaded ends up
        /// with one subscription each.
        /// </summary>
        void ParameterListControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_model != null)
            {
                _model.PropertyChanged -= Model_PropertyChanged;
            }
            listBox.MouseUp -= ListBox_MouseUp;
            listBox.SelectionChanged -= ListBox_SelectionChanged;
        }

        private void ParameterListControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (_model != null)
            {
                listBox.SelectionChanged -= ListBox_SelectionChanged;
                ApplySelection();
                listBox.SelectionChanged += ListBox_SelectionChanged;

                // Removing before adding leaves exactly one subscription even when
                // OnPropertyChanged has already subscribed.
                _model.PropertyChanged -= Model_PropertyChanged;
                _model.PropertyChanged += Model_PropertyChanged;

                // A model height of zero or less means none was saved, so the layout height is
                // kept.
                if (_model.Height > 0)
                    Height = _model.Height;
            }

            listBox.MouseUp += ListBox_MouseUp;
 
            if (GuiSettings.ProductInfo.IsTestMode)
                listBox.Uid = (DataContext as ParameterListModel).Id + "_MultilineRegistrator";
        }

        private void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // SelectionChanged is detached around ApplySelection so that a model-driven change is
            // neither written back to the model nor reported as SELECTED_INDEX_CHANGED.
            if (string.CompareOrdinal(e.PropertyName, nameof(ParameterListModel.SelectedIndices)) == 0)
            {
                listBox.SelectionChanged -= ListBox_SelectionChanged;
                ApplySelection();
                listBox.SelectionChanged += ListBox_SelectionChanged;
            }
            else if (string.CompareOrdinal(e.PropertyName, nameof(ParameterListModel.BringIntoViewIndex)) == 0)
            {
                listBox.BringIntoView(_model.BringIntoViewIndex);
            }
        }

        /// <summary>
        /// Activates the list unless the selected item is being edited, then stores the anchor.
        /// With keyboard navigation enabled, selection is reported here on left button release
        /// instead of in ListBox_SelectionChanged.
        /// </summary>
        private void ListBox_MouseUp(object sender, MouseButtonEventArgs e)
        {
            ParameterListItemModel item = listBox.SelectedItem as ParameterListItemModel;
            if(item == null || !item.IsEditing) // when an item is in edit mode, we must not change the state, otherwise the edit text is reset to item value
            {
                // Held true only for the span of the synchronous activation call.
                _model.IsImmutable = true; // Has to be set to true while handling the Activate event, so that the UnhandledException event won't initiate another Activate event on the same control
                OnActivateEvent();
                _model.IsImmutable = false;
            }
            _model.SetMultiSelectAnchor(listBox.MultiSelectAnchorIndex);

            if (_model.IsEnableEvent() && _model.KeyboardNavigationEnabled && (e.ChangedButton == MouseButton.Left))
                RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, new ProcessCommandParams(ProcessMessages.SELECTED_INDEX_CHANGED, _model.Id, 0) { OParam = _model.GetSelectedIndices() }));
        }

        /// <summary>
        /// Rebuilds SelectedIndices from the list box according to the model's selection mode, then
        /// reports it when events are enabled.
        /// </summary>
        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_model != null)
            {
                switch (_model.SelectionMode)
                {
                    case ParameterListSelectionEnum.DownToEnd:
                        if (listBox.SelectedIndex >= 0)
                        {
                            // DownToEnd selects from the clicked row to the last one. Example: 6
                            // items with row 2 selected give a length of 4 and indices [2,3,4,5].
                            _model.SelectedIndices = new uint[_model.Items.Count - listBox.SelectedIndex];
                            int i = -1;
                            for (uint j = (uint)listBox.SelectedIndex; j < _model.Items.Count; j++)
                                _model.SelectedIndices[++i] = j;
                        }
                        else
                            _model.SelectedIndices = new uint[0];
                        break;
                    case ParameterListSelectionEnum.Multiple:
                    case ParameterListSelectionEnum.Extended:
                        if (listBox.SelectedItems.Count > 0)
                        {
                            // Uses each item's own Index, in the order of SelectedItems rather
                            // than sorted.
                            _model.SelectedIndices = listBox.SelectedItems.OfType<ParameterListItemModel>().Select(n => n.Index).ToArray();
                        }
                        else
                            _model.SelectedIndices = new uint[0];
                        break;
                    default:
                        if (listBox.SelectedIndex >= 0)
                            _model.SelectedIndices = new uint[1] { (uint)listBox.SelectedIndex };
                        else
                            _model.SelectedIndices = new uint[0];
                        break;
                }

                if (_model.IsEnableEvent())
                {
                    // With keyboard navigation enabled the event comes from ListBox_MouseUp
                    // instead, so arrow-key movement does not report each step.
                    if (!_model.KeyboardNavigationEnabled)
                        RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, new ProcessCommandParams(ProcessMessages.SELECTED_INDEX_CHANGED, _model.Id, 0) { OParam = _model.GetSelectedIndices() }));
                    if (_model.SelectionMode == ParameterListSelectionEnum.Single && Keyboard.FocusedElement == listBox)
                    {
                        // Deferred to Render priority so the item container exists after the list
                        // refresh; focus then goes to that container and not to the list box
                        // itself.
                        Dispatcher.BeginInvoke(DispatcherPriority.Render, (Action)(() => // workaround to set focus after list refresh
                        {
                            if (listBox.SelectedIndex >= 0)
                            {
                                if (listBox.ItemContainerGenerator.ContainerFromIndex(listBox.SelectedIndex) is ParameterListItemControl item) Keyboard.Focus(item);
                            }
                        }));
                    }
                }
            }
        }

        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            // Asks the host to remove the currently selected values.
            RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, new ProcessCommandParams(ProcessMessages.REMOVE_VALUE, _model.Id, 0) { OParam = _model.GetSelectedIndices() }));
        }

        private void GridSplitter_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            // Pins Height to the rendered size first so that the increment applies to a concrete
            // number. A delta that would not leave the height above MinHeight is ignored whole,
            // not clamped. Example: 200 with a change of -120 and MinHeight 100 gives 80, so
            // nothing changes.
            Height = ActualHeight;
            if (Height + e.VerticalChange > MinHeight)
                Height += e.VerticalChange;
        }

        private void GridSplitter_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            // In test mode the final size is recorded against the first element whose Uid contains
            // "Resizable".
            if (GuiSettings.ProductInfo.IsTestMode)
            {
                UIElement resizableElement = GuiUtils.VisualTreeHelper.FindWithCondition(this, true, (el) => el.Uid.Contains("Resizable"));

                if (resizableElement != null)
                {
                    Recorder.Instance.AddResizeAction(resizableElement, ActualWidth, ActualHeight, new Point(0, 0));
                }
            }
        }

        private void CalculateHeight(double btnCount)
        {
            // Example: 2 buttons count as 3, which is at most 4, so _minHeight applies. 5 buttons
            // count as 6, giving _minHeight + 2 * _btnHeight.
            btnCount += 1; // Since "Select All" and "Deselect All" are now 1 button
            CalculatedHeight = btnCount <= 4 ? _minHeight : _minHeight + (btnCount - 4) * _btnHeight;
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Only the first press of Delete triggers the removal, and only while the delete
            // button is shown; it matches DeleteButton_Click and is marked handled.
            if (e.Key == Key.Delete && !e.IsRepeat && deleteButton.Visibility == Visibility.Visible)
            {
                RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, new ProcessCommandParams(ProcessMessages.REMOVE_VALUE, _model.Id, 0) { OParam = _model.GetSelectedIndices() }));
                e.Handled = true;
            }
            base.OnKeyDown(e);
        }

        public void Resize(ResizeInfo resizeInfo)
        {
            // Resize requests are honoured only during recorder playback.
            if (!Player.Instance.Playing)
                return;

            Height = resizeInfo.NewHeight;
        }
    }
}
