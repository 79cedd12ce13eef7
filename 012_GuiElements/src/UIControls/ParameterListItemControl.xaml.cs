/*
 * Drives one row of a parameter list. It binds its template parts (edit box, check box, delete
 * button) to the ParameterListItemModel taken from DataContext and keeps the model's IsEditing and
 * IsChecked in step with them. User actions (hover, rename, rename cancel, remove) are reported by
 * raising Property.CommandExecutedEvent with ProcessCommandParams that carry the list model's Id
 * and this item's index in its Items. The template must be applied before Loaded, which finds the
 * parent controls, assigns test uids and attaches handlers. Unloaded detaches them again.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using GuiElements.Commands;
using GuiElements.GuiSettings;
using GuiElements.Panels.Model;
using GuiElements.Panels.ParameterControls;
using GuiUtils;
using GuiUtils.Test;

namespace GuiElements.UIControls
{
    /// <summary>
    ///   Interaction logic for ParameterListItemControl.xaml
    /// </summary>
    internal partial class ParameterListItemControl : ListBoxItem, ITestHintable
    {
        #region Private Fields

        /// <summary>
        /// Parent list control found on Loaded. Its DataContext is read as ParameterListModel for
        /// the list Id and item indices, and it receives checked-change and activate calls.
        /// </summary>
        private ParameterListControl _listControl;
        /// <summary>
        /// Parent ParameterList whose ScrollViewer decides the delete button's padding.
        /// </summary>
        private ParameterList _list;

        /// <summary>
        /// Replaced whenever DataContext changes; null if the DataContext is not a
        /// ParameterListItemModel.
        /// </summary>
        private ParameterListItemModel _itemModel;

        /// <summary>
        /// Template parts set in OnApplyTemplate; null until then, or if a part is missing or has
        /// another type.
        /// </summary>
        private TextBoxElementary _editBox;
        private CheckBoxControl _checkBox;
        private System.Windows.Controls.Button _deleteButton;

        #endregion

        #region Constructor

        /// <summary>
        ///   Initializes a new instance of the <see cref="ParameterListItemControl" /> class.
        /// </summary>
        public ParameterListItemControl()
        {
            InitializeComponent();
            // Handler wiring waits for Loaded because the parent controls are only reachable once
            // the item is in the tree; Unloaded undoes it, so both may run several times.
            Loaded += ParameterListItemControl_Loaded;
            Unloaded += ParameterListItemControl_Unloaded;
        }

        #endregion

        #region Public properties

        /// <summary>
        ///   Gets a value indicating whether is apply template.
        /// </summary>
        public bool IsApplyTemplate { get; private set; }

        #endregion

        #region Public Methods and Operators

        /// <inheritdoc />
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _editBox = GetTemplateChild("PART_EditBox") as TextBoxElementary;
            _checkBox = GetTemplateChild("PART_CheckBox") as CheckBoxControl;
            _deleteButton = GetTemplateChild("PART_DeleteButton") as System.Windows.Controls.Button;
            // Set before Loaded attaches the Checked/Unchecked handlers, so this first assignment
            // neither writes back to the model nor notifies the list control.
            _checkBox.IsChecked = _itemModel.IsChecked;

            // Loaded and Unloaded return early while this is false, since both dereference the
            // template parts.
            IsApplyTemplate = true;
        }

        #endregion

        #region Measure & Arrange

        /// <summary>
        /// Reapplies model state to the template parts and (re)attaches the model and delete button
        /// handlers; called from Loaded and open to the rest of the assembly.
        /// </summary>
        internal void Subscribe()
        {
            // Removing before adding leaves exactly one subscription however often Subscribe runs
            // for the same model.
            _itemModel.PropertyChanged -= ItemModel_PropertyChanged;
            _itemModel.PropertyChanged += ItemModel_PropertyChanged;

            if (_deleteButton != null)
            {
                _deleteButton.IsVisibleChanged -= DeleteButton_IsVisibleChanged;
                _deleteButton.IsVisibleChanged += DeleteButton_IsVisibleChanged;
            }

            if (_checkBox != null)
            {
                _checkBox.IsChecked = _itemModel.IsChecked;
            }

            // A model already in edit mode gets the same treatment as when IsEditing turns true in
            // ItemModel_PropertyChanged.
            if (_editBox != null && _itemModel.IsEditing)
            {
                _editBox.Visibility = Visibility.Visible;
                _editBox.SelectAll();
                _editBox.Focus();
            }
        }

        #endregion

        #region PropertyChanged

        /// <inheritdoc />
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (DataContextProperty == e.Property)
                _itemModel = DataContext as ParameterListItemModel;
            else if (e.Property == IsMouseOverProperty && IsLoaded)
            {
                // Hover only counts after Loaded, when _listControl is set. With keyboard
                // navigation, entering selects and focuses this row unless SkipMouseOver is set;
                // without it, entering reports this index and leaving reports -1.
                ParameterListModel listModel = _listControl.DataContext as ParameterListModel;
                if (IsMouseOver)
                    if (listModel.KeyboardNavigationEnabled)
                    {
                        if (!listModel.SkipMouseOver)
                        {
                            // The index is the model's position in listModel.Items; for the third
                            // item, SelectedIndex becomes 2 and the hover event carries 2.
                            _listControl.listBox.SelectedIndex = listModel.Items.IndexOf(_itemModel);
                            Keyboard.Focus(this);

                            RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, new ProcessCommandParams(ProcessMessages.LIST_ITEM_HOVER, listModel.Id, listModel.Items.IndexOf(_itemModel))));
                        }
                        else
                        {
                            // One-shot flag: a single hover is skipped, then the flag is cleared.
                            listModel.SkipMouseOver = false;
                        }
                    }
                    else
                        RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, new ProcessCommandParams(ProcessMessages.LIST_ITEM_HOVER, listModel.Id, listModel.Items.IndexOf(_itemModel))));
                else if (!listModel.KeyboardNavigationEnabled)
                    RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, new ProcessCommandParams(ProcessMessages.LIST_ITEM_HOVER, listModel.Id, -1)));
            }
        }

        /// <inheritdoc />
        protected override void OnMouseRightButtonDown(MouseButtonEventArgs e)
        {
            // Only Ctrl plus right click is swallowed; a plain right click still reaches the base
            // class.
            if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            {
                e.Handled = true; // Mouse right drag enable/disable rows, this code disable this mouse right click feature.
                return;
            }

            base.OnMouseRightButtonDown(e);
        }

        /// <summary>
        /// Commits a rename, used by Enter and by focus loss: hides the box, leaves edit mode,
        /// stores the trimmed text and sends it as OParam of ITEM_RENAMED. Typing "  Speed " stores
        /// "Speed".
        /// </summary>
        private void AcceptAndNotify()
        {
            _editBox.Visibility = Visibility.Collapsed;
            // With IsEditing false, a later focus loss in EditBox_LostKeyboardFocus does not
            // commit the same edit again.
            _itemModel.IsEditing = false;

            _itemModel.ItemText = _editBox.Text.Trim();
            ParameterListModel listModel = _listControl.DataContext as ParameterListModel;
            RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, new ProcessCommandParams(ProcessMessages.ITEM_RENAMED, listModel.Id, listModel.Items.IndexOf(_itemModel))
            {
                OParam = _itemModel.ItemText
            }));
        }

        #endregion

        #region Private methods

        #region Event handlers

        /// <summary>
        ///   Handles the Unloaded event of the UserControl control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">
        ///   The <see cref="RoutedEventArgs" /> instance containing the event data.
        /// </param>
        private void ParameterListItemControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Nothing was attached if the template never applied, and the parts would be null.
            if (!IsApplyTemplate)
                return;
            if (_itemModel != null)
                _itemModel.PropertyChanged -= ItemModel_PropertyChanged;
            _editBox.LostKeyboardFocus -= EditBox_LostKeyboardFocus;
            _editBox.KeyDown -= EditBox_KeyDown;
            _checkBox.Checked -= CheckBox_Checked;
            _checkBox.Unchecked -= CheckBox_Unchecked;
            RequestBringIntoView -= ParameterListItemControl_RequestBringIntoView;
        }

        /// <summary>
        ///   Handles the Loaded event of the UserControl control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs" /> instance containing the event data.</param>
        private void ParameterListItemControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Skips wiring when the template is not applied or the container has been detached
            // from its item.
            if (!IsApplyTemplate || DataContext == BindingOperations.DisconnectedSource)
                return;
            _listControl = this.GetParent<ParameterListControl>();

            // Passes false, as the model-driven IsChecked path does; the check box handlers pass
            // true.
            _listControl?.OnCheckedChanged(false);

            _list = this.GetParent<ParameterList>();
            // Must follow the parent lookup, since the uid comes from _listControl.
            AddUids();
            Subscribe();
            // These additions are not guarded by removal; Unloaded is what keeps them from piling
            // up.
            _editBox.LostKeyboardFocus += EditBox_LostKeyboardFocus;
            _editBox.KeyDown += EditBox_KeyDown;
            _checkBox.Checked += CheckBox_Checked;
            _checkBox.Unchecked += CheckBox_Unchecked;
            RequestBringIntoView += ParameterListItemControl_RequestBringIntoView;
        }

        private void AddUids()
        {
            if (ProductInfo.IsTestMode)
            {
                // Each loaded item takes the parent list's next uid; null when there is no parent
                // list control.
                Uid = _listControl?.NextUid;
                AddUidToChildCheckBox();
            }
        }

        private void AddUidToChildCheckBox()
        {
            // Takes the first CheckBoxControl found below this item.
            CheckBoxControl checkBox = this.GetChild<CheckBoxControl>();
            if (checkBox != null)
                checkBox.Uid = $"|RegistratorItemCheckBox{Uid.Remove(0, 1)}";
        }

        private void ParameterListItemControl_RequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {
            // Cancels bring-into-view requests unless this item or its edit box has focus, so the
            // list scrolls only for the row in use.
            e.Handled = !IsFocused && !_editBox.IsFocused;
        }

        private void EditBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Once detached, the box is only hidden and the model is left alone.
            if (BindingOperations.DisconnectedSource == DataContext)
            {
                _editBox.Visibility = Visibility.Collapsed;
                return;
            }
            // Focus moving into the edit box's open context menu does not end the edit; other
            // focus losses commit only while editing is still on.
            if (!_editBox.ContextMenu.IsOpen && _itemModel.IsEditing)
                AcceptAndNotify();
        }

        private void EditBox_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Enter:
                    AcceptAndNotify();
                    break;
                case Key.Escape:
                    // Escape discards the edit: the box text is reset from the model and
                    // ITEM_RENAME_CANCELLED carries the unchanged text.
                    _editBox.Visibility = Visibility.Collapsed;
                    _itemModel.IsEditing = false;
                    _editBox.Text = _itemModel.ItemText;
                    ParameterListModel listModel = _listControl.DataContext as ParameterListModel;

                    RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, new ProcessCommandParams(ProcessMessages.ITEM_RENAME_CANCELLED, listModel.Id, listModel.Items.IndexOf(_itemModel))
                    {
                        OParam = _itemModel.ItemText
                    }));
                    break;
            }
        }

        /// <summary>
        /// Property names are matched by exact ordinal comparison.
        /// </summary>
        private void ItemModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (DataContext != BindingOperations.DisconnectedSource)
            {
                if (string.CompareOrdinal(e.PropertyName, "IsEditing") == 0)
                {
                    // Only entering edit mode acts here; leaving it is handled by the commit and
                    // cancel paths.
                    if (_itemModel.IsEditing)
                    {
                        _editBox.Visibility = Visibility.Visible;
                        _editBox.SelectAll();
                        _editBox.Focus();
                    }
                }
                else if (string.CompareOrdinal(e.PropertyName, "IsChecked") == 0)
                {
                    // Handlers are detached while mirroring so the programmatic change does not
                    // write back to the model or call OnCheckedChanged(true); the list control
                    // gets false instead.
                    _checkBox.Checked -= CheckBox_Checked;
                    _checkBox.Unchecked -= CheckBox_Unchecked;
                    _checkBox.IsChecked = _itemModel.IsChecked;
                    _listControl.OnCheckedChanged(false);

                    _checkBox.Checked += CheckBox_Checked;
                    _checkBox.Unchecked += CheckBox_Unchecked;
                }
            }
        }

        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            ParameterListModel listModel = _listControl.DataContext as ParameterListModel;
            // The third argument is 0 and the item index goes as a one-element uint array in
            // OParam, so the fourth item sends { 3 }.
            RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, new ProcessCommandParams(ProcessMessages.REMOVE_VALUE, listModel.Id, 0) { OParam = new uint[] { (uint)listModel.Items.IndexOf(_itemModel) } }));
            _listControl.OnActivateEvent();
        }

        #region Check Box handling methods

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // User toggle: the model is updated first, then the list control is told with true.
            _itemModel.IsChecked = true;
            _listControl.OnCheckedChanged(true);
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            _itemModel.IsChecked = false;
            _listControl.OnCheckedChanged(true);
        }

        #endregion

        #endregion

        private void DeleteButton_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // When the button becomes visible, its right padding is the ScrollBarDefaultSize
            // resource if the vertical scroll bar shows, else zero.
            if (_deleteButton != null && _list?.ScrollViewer != null && _deleteButton.IsVisible)
                if (_list.ScrollViewer.ComputedVerticalScrollBarVisibility == Visibility.Visible)
                {
                    // The resource must hold a double; the unboxing cast throws otherwise.
                    double scrollBarSize = (double)System.Windows.Application.Current.Resources["ScrollBarDefaultSize"];
                    _deleteButton.Padding = new Thickness(0, 0, scrollBarSize, 0);
                }
                else
                {
                    _deleteButton.Padding = new Thickness(0, 0, 0, 0);
                }
        }
        #endregion

        #region ITestHintable Members

        /// <inheritdoc />
        public string GetHint()
        {
            // Null when Content is null.
            return Content?.ToString();
        }

        #endregion
    }
}
