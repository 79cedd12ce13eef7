/*
 * Makes a list box item whose group name can be renamed in place. F2 or a left double-click turns
 * on IsEdit and focuses the template's PART_TextBox. Return or the text box losing focus ends the
 * edit and raises the bubbling GroupNameChanged event with the old and new names. Escape restores
 * the saved name and raises nothing. _textValueBeforeEdit is the shared baseline: it is set on
 * Loaded and refreshed after each raised rename.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GuiElements.UIControls;

namespace GuiElements.Dialogs.CustomDialogs
{
    /// <summary>
    /// Carries the name as it was before the edit and the name after it. StopEditAndRiseEvent
    /// creates it for GroupNameChangedEvent.
    /// </summary>
    public class RenameEventArgs : RoutedEventArgs
    {
        private readonly string _oldName;
        private readonly string _newName;

        public RenameEventArgs(RoutedEvent routedEvent, string oldName, string newName) : base(routedEvent)
        {
            _oldName = oldName;
            _newName = newName;
        }

        public string OldName => _oldName;

        public string NewName => _newName;
    }

    public class GroupsDlgListBoxItem : ListBoxItem
    {
        /// <summary>
        /// The event bubbles, so one handler on an ancestor catches renames from every item. The
        /// CLR wrapper is typed RoutedEventHandler, so handlers cast the args to RenameEventArgs to
        /// read the names.
        /// </summary>
        public static readonly RoutedEvent GroupNameChangedEvent = EventManager.RegisterRoutedEvent("GroupNameChanged", RoutingStrategy.Bubble,
                                                                                                typeof(RenameEventArgs), typeof(GroupsDlgListBoxItem));

        public static readonly DependencyProperty GroupNameProperty = DependencyProperty.Register("GroupName", typeof(string), typeof(GroupsDlgListBoxItem),
                                                                                                  new PropertyMetadata(string.Empty));

        /// <summary>
        /// BeginEdit sets this flag and StopEdit clears it. The key handler checks it, so F2 only
        /// starts an edit and Return or Escape only act during one.
        /// </summary>
        public static readonly DependencyProperty IsEditProperty = DependencyProperty.Register("IsEdit", typeof(bool), typeof(GroupsDlgListBoxItem), new PropertyMetadata(false));

        /// <summary>
        /// The name to restore on Escape and to report as OldName.
        /// </summary>
        private string _textValueBeforeEdit;
        private TextBoxControl _textBox;


        public event RoutedEventHandler GroupNameChanged
        {
            add => AddHandler(GroupNameChangedEvent, value);
            remove => RemoveHandler(GroupNameChangedEvent, value);
        }

        public string GroupName
        {
            get { return (string)GetValue(GroupNameProperty); }
            set { SetValue(GroupNameProperty, value); }
        }

        public bool IsEdit
        {
            get { return (bool)GetValue(IsEditProperty); }
            set { SetValue(IsEditProperty, value); }
        }

        static GroupsDlgListBoxItem()
        {

            // Makes WPF use the default style keyed by this type, whose template must supply
            // PART_TextBox.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(GroupsDlgListBoxItem), new FrameworkPropertyMetadata(typeof(GroupsDlgListBoxItem)));
        }

        public GroupsDlgListBoxItem()
        {
            Loaded += GroupsDlgListBoxItem_Loaded;
            Unloaded += GroupsDlgListBoxItem_Unloaded;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Null when the template has no TextBoxControl named PART_TextBox. Loaded and Unloaded
            // then skip the LostFocus hookup.
            _textBox = GetTemplateChild("PART_TextBox") as TextBoxControl;
        }

        private void GroupsDlgListBoxItem_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_textBox != null)
            {
                _textBox.LostFocus -= TextBox_LostFocus;
            }
        }

        private void GroupsDlgListBoxItem_Loaded(object sender, RoutedEventArgs e)
        {
            if (_textBox != null)
            {
                // Subscribed here and removed on Unloaded, so an item that is unloaded and loaded
                // again does not stack handlers.
                _textBox.LostFocus += TextBox_LostFocus;
            }

            // The baseline for the first edit.
            _textValueBeforeEdit = GroupName;
        }

        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // Moving focus elsewhere commits the edit, just as Return does.
            StopEditAndRiseEvent();
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // This runs on the tunnelling preview, so the item sees the keys before the child text
            // box. Marking a key handled keeps it from reaching the text box.
            base.OnPreviewKeyDown(e);

            switch (e.Key)
            {
                case Key.F2:
                    if (!IsEdit)
                    {
                        BeginEdit();
                        e.Handled = true;
                    }

                    break;
                case Key.Return:
                    if (IsEdit)
                    {
                        StopEditAndRiseEvent();
                        e.Handled = true;
                    }
                    break;
                case Key.Escape:
                    if (IsEdit)
                    {
                        // The saved name comes back before edit mode ends, and no rename event is
                        // raised.
                        GroupName = _textValueBeforeEdit;
                        StopEdit();
                        e.Handled = true;
                    }
                    break;
            }
        }

        protected override void OnPreviewMouseDoubleClick(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseDoubleClick(e);

            // Only a left-button double-click outside edit mode starts editing. Marking it handled
            // keeps ordinary double-click handlers from acting on the same click.
            if (!IsEdit && e.LeftButton == MouseButtonState.Pressed)
            {
                e.Handled = true;
                BeginEdit();
            }
        }

        private void BeginEdit()
        {
            IsEdit = true;
            // Focus goes into the text box so typing edits the name and a later focus loss commits
            // through TextBox_LostFocus.
            _textBox.Focus();
        }

        private void StopEdit()
        {
            IsEdit = false;
        }

        /// <summary>
        /// Public so owners can commit from code. The event is raised even when the name did not
        /// change, so OldName can equal NewName. The baseline is then reset. Example: renaming A to
        /// B raises A→B, and a later rename to C raises B→C.
        /// </summary>
        public void StopEditAndRiseEvent()
        {
            StopEdit();

            RaiseEvent(new RenameEventArgs(GroupNameChangedEvent, _textValueBeforeEdit, GroupName));

            _textValueBeforeEdit = GroupName;
        }
    }
}
