/*
 * Shows the commands of every command context with their keyboard shortcuts, lets the user filter,
 * reassign and reset them, settles clashes through a popup, prints the list and writes the result
 * into the shortcut settings. Fill builds one model per command id, shared by the all-commands
 * list and by a list for each context, so an edit made in any context view is seen by the conflict
 * check and the save, which both walk the all-commands list. Template parts are fetched in
 * OnApplyTemplate, wired in the Loaded handler and unwired on Unloaded, so Fill must run before
 * the control loads for the context combo box to receive its items. Choosing a context points
 * CommandsShortcutCollection at a default view over that context's list, and each filter property
 * change re-runs FilterChanged on it. An edit that repeats another command's shortcut in the same
 * group opens the popup; closing it either clears the other commands' shortcuts or puts the old
 * shortcut back.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using GuiElements.Dialogs.BaseDialogControls;
using GuiElements.GuiSettings;
using GuiElements.Commands;
using GuiElements.Common;
using GuiElements.Common.Models;
using GuiElements.Common.Shortcuts;
using GuiResources;
using GuiElements.Localization.Provider;
using GuiElements.Properties;
using GuiElements.ToolBarElements;
using GuiElements.UIControls;
using GuiElements.Utils;

namespace GuiElements.Dialogs.CustomDialogs
{
    using Utils = GuiElements.Localization.Provider.Utils;
    using VisualTreeHelper = GuiUtils.VisualTreeHelper;

    /// <summary>
    /// Implements the dialog button callbacks of IBaseDialogControl: the positive and negative
    /// buttons both store every command's current shortcut in the settings, and the element to
    /// focus first is the command filter box.
    /// </summary>
    public class KeyboardShortcutsDlg : global::System.Windows.Controls.UserControl, IBaseDialogControl, global::System.Windows.Markup.IComponentConnector
    {
        /// <summary>
        /// Changing any of the first five properties re-applies the list filter through
        /// OnPropertyChanged; CommandsShortcutCollection is not in that set, so assigning a new
        /// view does not filter it by itself.
        /// </summary>
        public static readonly DependencyProperty IsExtendedFilterEnabledProperty;
        public static readonly DependencyProperty IsDescriptionSearchEnabledProperty;
        public static readonly DependencyProperty SystemCommandFilterProperty;
        public static readonly DependencyProperty CommandFilterProperty;
        public static readonly DependencyProperty ShortcutFilterProperty;
        public static readonly DependencyProperty CommandsShortcutCollectionProperty;

        private TextBoxControl _commandFilterTextBox;
        private Button _clearCommandFilterButton;
        private ListBox _commandsListBox;
        private LinkLabelControl _toDefaultButton;
        private ToolBarControl _toolBar;
        private Popup _popup;
        private Run _popupReservedByCommandText;
        private Run _popupOldCommand;
        private Run _popupNewCommand;
        private LinkLabelControl _popupReturnButton;
        private LinkLabelControl _popupAcceptChangesButton;
        private ComboBoxImage _contextsComboBox;

        /// <summary>
        /// Set by the accept button, by the Return key, or by a later edit that removes the clash;
        /// Popup_Closed reads it once to choose between clearing the conflicting shortcuts and
        /// reverting, then resets it to false.
        /// </summary>
        private bool _shortcutAccepted = false;
        /// <summary>
        /// True only while code writes _oldShortcut back into a model, so that any ShortcutChanged
        /// event raised by that write is ignored by OnShortcutChanged instead of being checked for
        /// a conflict again.
        /// </summary>
        private bool _revertingShortcut = false;
        /// <summary>
        /// True from OpenPopup until Popup_Closed; while it is set, FilterChanged puts the pending
        /// edit back to _oldShortcut before refiltering.
        /// </summary>
        private bool _hasConflict = false;
        /// <summary>
        /// Shortcut the edited command had before the first clashing edit; it is only captured
        /// while null, so further edits made while the popup is open keep the first value, and
        /// Popup_Closed clears it.
        /// </summary>
        private KeyShortcut _oldShortcut;
        private CommandShortcutModel _selectedShortcutModel;

        /// <summary>
        /// List of the context currently chosen in the combo box; it is the source of
        /// CommandsShortcutCollection and of the rows that Print sends to the printer.
        /// </summary>
        private List<CommandShortcutModel> _commandsList;
        /// <summary>
        /// One model per command id across all contexts, sorted with CommandShortcutModel.Comparer
        /// at the end of Fill; conflict checks and saving walk this list.
        /// </summary>
        private List<CommandShortcutModel> _allCommandsList;
        /// <summary>
        /// Maps a context id to its list; Dictionary.Add throws on a repeated id, so each context
        /// id, and the all-contexts id registered in the constructor, may appear only once.
        /// </summary>
        private Dictionary<string, List<CommandShortcutModel>> _commandsListDic;

        /// <summary>
        /// The delegates are kept in fields so the Unloaded handler removes exactly the instances
        /// the Loaded handler added.
        /// </summary>
        private RoutedEventHandler _shortcutTextBoxGotFocusEventHandler;
        private RoutedEventHandler _shortcutChangedEventHandler;
        private RoutedEventHandler _unavailableShortcutPressedEventHandler;

        private RoutedEventHandler _commandExecuted;
        private RoutedEventHandler _commandCanExecute;
        private PrintData _printData;
        private bool _contentLoaded;
        /// <summary>
        /// Entries for the context combo box, filled by Fill and assigned as ItemsSource when the
        /// control loads.
        /// </summary>
        private List<FontButtonModel> _contextComboBoxItems = new List<FontButtonModel>();
        /// <summary>
        /// Index of the last context related to the menu passed to Fill; -1 when none is, in which
        /// case the last entry (all commands) is selected.
        /// </summary>
        private int _contextComboBoxSelectIndex = -1;
        /// <summary>
        /// Commands whose shortcut equals the edited one in the same group; rebuilt on each checked
        /// edit and emptied when the popup closes.
        /// </summary>
        private List<CommandShortcutModel> _conflictedShortcutModels = new List<CommandShortcutModel>();

        public bool IsExtendedFilterEnabled
        {
            get { return (bool)GetValue(IsExtendedFilterEnabledProperty); }
            set { SetValue(IsExtendedFilterEnabledProperty, value); }
        }
        public bool IsDescriptionSearchEnabled
        {
            get { return (bool)GetValue(IsDescriptionSearchEnabledProperty); }
            set { SetValue(IsDescriptionSearchEnabledProperty, value); }
        }
        public bool SystemCommandFilter
        {
            get { return (bool)GetValue(SystemCommandFilterProperty); }
            set { SetValue(SystemCommandFilterProperty, value); }
        }
        public string CommandFilter
        {
            get { return (string)GetValue(CommandFilterProperty); }
            set { SetValue(CommandFilterProperty, value); }
        }
        public KeyShortcut ShortcutFilter
        {
            get { return (KeyShortcut)GetValue(ShortcutFilterProperty); }
            set { SetValue(ShortcutFilterProperty, value); }
        }
        public CollectionView CommandsShortcutCollection
        {
            get { return (CollectionView)GetValue(CommandsShortcutCollectionProperty); }
            set { SetValue(CommandsShortcutCollectionProperty, value); }
        }

        /// <summary>
        /// Registers the style key and the dependency properties; the default ShortcutFilter is an
        /// empty KeyShortcut, so shortcut filtering is off until a key combination is set.
        /// </summary>
        static KeyboardShortcutsDlg()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(KeyboardShortcutsDlg), new FrameworkPropertyMetadata(typeof(KeyboardShortcutsDlg)));

            IsExtendedFilterEnabledProperty = DependencyProperty.Register("IsExtendedFilterEnabled", typeof(bool), typeof(KeyboardShortcutsDlg), new PropertyMetadata(false));
            IsDescriptionSearchEnabledProperty = DependencyProperty.Register("IsDescriptionSearchEnabled", typeof( bool ), typeof(KeyboardShortcutsDlg), new PropertyMetadata(false));
            SystemCommandFilterProperty = DependencyProperty.Register("SystemCommandFilter", typeof(bool), typeof(KeyboardShortcutsDlg), new PropertyMetadata(false));
            CommandFilterProperty = DependencyProperty.Register("CommandFilter", typeof(string), typeof(KeyboardShortcutsDlg), new PropertyMetadata(string.Empty));
            ShortcutFilterProperty = DependencyProperty.Register("ShortcutFilter", typeof(KeyShortcut), typeof(KeyboardShortcutsDlg), new PropertyMetadata(new KeyShortcut()));
            CommandsShortcutCollectionProperty = DependencyProperty.Register("CommandsShortcutCollection", typeof(CollectionView), typeof(KeyboardShortcutsDlg), new PropertyMetadata(null));
        }

        /// <summary>
        /// Registers _allCommandsList under the all-contexts id first, so choosing that context
        /// shows every command collected by Fill. The print settings use 96 units per inch, the WPF
        /// device-independent unit; the page resolution is added later by Print.
        /// </summary>
        public KeyboardShortcutsDlg()
        {
            InitializeComponent();
            _commandsListDic = new Dictionary<string, List<CommandShortcutModel>>();
            _allCommandsList = new List<CommandShortcutModel>();
            _commandsListDic.Add(CommandContext.AllContextId, _allCommandsList);
            Loaded += KeyboardShortcutsDlg_Loaded;
            Unloaded += KeyboardShortcutsDlg_Unloaded;
            _printData = new PrintData()
            {
                defaultPxPerInch = 96.0,
                iconColumnWidth = 25,
                fontSize = 18,
                columnsInterval = 50
            };
        }
        
        /// <summary>
        /// Must run before the control is loaded. For each non-empty context it adds a combo box
        /// entry (except for the undefined context), creates that context's list and fills it, then
        /// sorts the combined list and appends the all-commands entry last. If the resource data
        /// has no context list, nothing is added and the combo box stays empty.
        /// </summary>
        public void Fill(MenuModel m)
        {
            var masterMenuTokens = m.AcquireSearchTokens();
            var contextsList = ResourcesManager.ResourcesData?.CommandSource?.ContextList;
            if (contextsList == null)
                return;
            foreach (var context in contextsList.Contexts)
            {
                if (context.IsEmpty)
                    continue;
                
                // The undefined context gets a list in the dictionary but no combo box entry, so
                // its commands are only reachable through the all-commands view.
                if (context.Id != CommandContext.UndefContextId)
                {
                    _contextComboBoxItems.Add(new FontButtonModel()
                    {
                        Command = new WpfCommandParams(0, 0, context.Id),
                        Header = Utils.LocText(context.Title, context.AppId),
                        IconSymbol = context.Icon,
                        IconFont = AppFontsFamilyUtil.CreateMonochrome(context.AppId, context.IconFont),
                    });
                    // A later related context overwrites an earlier one, so the last match wins;
                    // the index is taken before the all-commands entry is appended, so it stays
                    // valid.
                    if (context.IsRelatedMenu(m.MenuId))
                        _contextComboBoxSelectIndex = _contextComboBoxItems.Count - 1;
                }
                var shortcutsContext = new List<CommandShortcutModel>();
                _commandsListDic.Add(context.Id, shortcutsContext);
                FillShortcutsContext(shortcutsContext, context, masterMenuTokens);
            }
            // Each context list is sorted inside FillShortcutsContext; the shared list is sorted
            // once here because every context adds to it.
            _allCommandsList.Sort(CommandShortcutModel.Comparer);
            // Appended after the loop, so it is always the last entry, which the Loaded handler
            // selects when no context matched the menu.
            _contextComboBoxItems.Add(new FontButtonModel()
            {
                Command = new WpfCommandParams(0, 0, CommandContext.AllContextId),
                Header = Utils.LocText(CommandContext.AllCommandsLabel, "Braverio"),
            });
        }

        /// <summary>
        /// Any change to a filter property re-runs FilterChanged, which assumes
        /// CommandsShortcutCollection was already set by choosing a context.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if ( (e.Property == CommandFilterProperty) ||
                 (e.Property == ShortcutFilterProperty) ||
                 (e.Property == IsExtendedFilterEnabledProperty) ||
                 (e.Property == IsDescriptionSearchEnabledProperty) ||
                 (e.Property == SystemCommandFilterProperty)
               )
            {
                FilterChanged();
            }
        }
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            // When a key goes to a shortcut box inside a list row, the selected row is scrolled
            // into view so the box being edited stays visible.
            if ( e.OriginalSource is TextBoxElementary && VisualTreeHelper.GetParent<ListBoxItem>(e.OriginalSource as TextBoxElementary) != null )
            {
                _commandsListBox.ScrollIntoView(_commandsListBox.SelectedItem);
                UpdateLayout();
            }
            
            // While the conflict popup is open, Return and Escape stand for its two link buttons:
            // Return accepts the new shortcut and Escape returns to the old one; both are marked
            // handled so the key does not reach the shortcut box or the dialog.
            if (_popup.IsOpen)
            {
                switch (e.Key)
                {
                    case Key.Return:
                        _popupAcceptChangesButton.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                        e.Handled = true; break;
                    case Key.Escape:
                        _popupReturnButton.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                        e.Handled = true; break;
                }
            }
        }
        /// <summary>
        /// Swallows wheel scrolling while the popup is open; together with the scroll bar disabled
        /// in OpenPopup this keeps the row the popup is placed on from moving.
        /// </summary>
        protected override void OnPreviewMouseWheel(MouseWheelEventArgs e)
        {
            base.OnPreviewMouseWheel(e);
            if (_popup.IsOpen)
                e.Handled = true;
        }

        /// <summary>
        /// Parts that the template lacks stay null; the Loaded and Unloaded handlers check each one
        /// before wiring.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _commandFilterTextBox = GetTemplateChild("PART_CommandFilterTextBox") as TextBoxControl;
            _clearCommandFilterButton = GetTemplateChild("PART_ClearCommandFilterButton") as Button;
            _commandsListBox = GetTemplateChild("PART_CommandsListBox") as ListBox;
            _toDefaultButton = GetTemplateChild("PART_ToDefaultButton") as LinkLabelControl;
            _toolBar = GetTemplateChild("PART_ToolBar") as ToolBarControl;
            _popup = GetTemplateChild("PART_ShortcutErrorPopup") as Popup;
            _popupReservedByCommandText = GetTemplateChild("PART_ReservedByCommandText") as Run;
            _popupOldCommand = GetTemplateChild("PART_PopupOldCommand") as Run;
            _popupNewCommand = GetTemplateChild("PART_PopupNewCommand") as Run;
            _popupReturnButton = GetTemplateChild("PART_PopupReturnButton") as LinkLabelControl;
            _popupAcceptChangesButton = GetTemplateChild("PART_PopupAcceptChangesButton") as LinkLabelControl;
            _contextsComboBox = GetTemplateChild("PART_ContextsComboBox") as ComboBoxImage;
        }

        /// <summary>
        /// Undoes the wiring done in KeyboardShortcutsDlg_Loaded, so a control loaded again does
        /// not end up with each handler attached twice.
        /// </summary>
        private void KeyboardShortcutsDlg_Unloaded(object sender, RoutedEventArgs e)
        {
            if ( _commandFilterTextBox != null )
                _commandFilterTextBox.PreviewKeyDown -= CommandFilterTextBox_PreviewKeyDown;

            if ( _clearCommandFilterButton != null )
                _clearCommandFilterButton.Click -= ClearFilterButton_Click;

            if ( _toDefaultButton != null )
                _toDefaultButton.Click -= ToDefaultButton_Click;

            if ( _commandsListBox != null )
                _commandsListBox.SelectionChanged -= CommandsListBox_SelectionChanged;

            if ( _popup != null )
                _popup.Closed -= Popup_Closed;

            if ( _popupReturnButton != null )
                _popupReturnButton.Click -= PopupReturnButton_Click;

            if ( _popupAcceptChangesButton != null )
                _popupAcceptChangesButton.Click -= PopupAcceptChangesButton_Click;

            if (_contextsComboBox != null)
                _contextsComboBox.SelectionChanged -= OnContextsComboBox_SelectionChanged;

            if (_shortcutTextBoxGotFocusEventHandler != null)
                RemoveHandler(UIElement.GotFocusEvent, _shortcutTextBoxGotFocusEventHandler);

            if (_shortcutChangedEventHandler != null)
                RemoveHandler(ShortcutTextBox.ShortcutChangedEvent, _shortcutChangedEventHandler);

            if (_unavailableShortcutPressedEventHandler != null)
                RemoveHandler(ShortcutTextBox.UnavailableShortcutPressedEvent, _unavailableShortcutPressedEventHandler);
        }
        /// <summary>
        /// Relies on OnApplyTemplate having fetched the parts and on Fill having built the combo
        /// box items.
        /// </summary>
        private void KeyboardShortcutsDlg_Loaded(object sender, RoutedEventArgs e)
        {
            if ( _commandFilterTextBox != null )
                _commandFilterTextBox.PreviewKeyDown += CommandFilterTextBox_PreviewKeyDown;

            if ( _clearCommandFilterButton != null )
                _clearCommandFilterButton.Click += ClearFilterButton_Click;

            if ( _toDefaultButton != null )
                _toDefaultButton.Click += ToDefaultButton_Click;

            if ( _commandsListBox != null )
                _commandsListBox.SelectionChanged += CommandsListBox_SelectionChanged;

            if ( _popup != null )
                _popup.Closed += Popup_Closed;

            if ( _popupReturnButton != null )
                _popupReturnButton.Click += PopupReturnButton_Click;

            if ( _popupAcceptChangesButton != null )
                _popupAcceptChangesButton.Click += PopupAcceptChangesButton_Click;


            if (_contextsComboBox != null)
            {
                _contextsComboBox.SelectionChanged += OnContextsComboBox_SelectionChanged;
                _contextsComboBox.ItemsSource = _contextComboBoxItems;
                // Setting SelectedIndex after the SelectionChanged handler is attached triggers
                // SwitchContext and the first FilterChanged, which creates
                // CommandsShortcutCollection. Example: with three contexts and none related, Count
                // is 4 and index 3, the all-commands entry, is chosen.
                _contextsComboBox.SelectedIndex = _contextComboBoxSelectIndex != -1 ? _contextComboBoxSelectIndex : _contextComboBoxItems.Count - 1;
            }
            
            // Added on the control itself, so focus, shortcut change and unavailable-shortcut
            // events raised by any shortcut box inside the list reach these handlers.
            _shortcutTextBoxGotFocusEventHandler = ShortcutTextBox_GotFocus;
            AddHandler(UIElement.GotFocusEvent, _shortcutTextBoxGotFocusEventHandler);
            _shortcutChangedEventHandler = OnShortcutChanged;
            AddHandler(ShortcutTextBox.ShortcutChangedEvent, _shortcutChangedEventHandler);
            _unavailableShortcutPressedEventHandler = UnavailableShortcutPressed;
            AddHandler(ShortcutTextBox.UnavailableShortcutPressedEvent, _unavailableShortcutPressedEventHandler);
            
            _commandExecuted = KeyboardShortcutsDlg_CommandExecuted;
            AddHandler(Property.CommandExecutedEvent, _commandExecuted);
            _commandCanExecute = KeyboardShortcutsDlg_CommandCanExecute;
            AddHandler(Property.CommandCanExecuteEvent, _commandCanExecute);

            // The print button sends its command parameter with WParam equal to
            // KeyboardShortcutsDlgCommands.Print, which KeyboardShortcutsDlg_CommandExecuted
            // dispatches to Print.
            if ( _toolBar != null )
            {
                _toolBar.Items.Add(new ToolBarButtonModel()
                {
                    Header = Utils.LocText(Properties.Resources.Dialog_Print, "Braverio"),
                    ToolTipDefinition = new ToolTipDefinition(Utils.LocText(Properties.Resources.Dialog_Print, "Braverio")),
                    IsHeaderVisible = false,
                    IconSymbol = char.ConvertFromUtf32(57514),
                    Command = new WmCommandParams((uint)KeyboardShortcutsDlgCommands.Print),
                    ButtonType = ButtonTypeEnum.Push
                });
            }
        }
        
        /// <summary>
        /// The Down arrow moves from the filter box into the list: the first row is selected if
        /// none was, and its container gets focus. When the list is empty or the container has not
        /// been generated yet, the list itself is focused instead.
        /// </summary>
        private void CommandFilterTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if ( e.Key == Key.Down )
            {
                e.Handled = true;
                ListBoxItem item = null;
                if ( _commandsListBox.Items.Count > 0 )
                {
                    if ( _commandsListBox.SelectedIndex < 0 )
                        _commandsListBox.SelectedIndex = 0;

                    item = _commandsListBox.ItemContainerGenerator.ContainerFromIndex(_commandsListBox.SelectedIndex) as ListBoxItem;
                    if ( item != null )
                        item.Focus();
                }

                if ( item == null )
                    _commandsListBox.Focus();
            }
        }
        private void ClearFilterButton_Click(object sender, RoutedEventArgs e)
        {
            CommandFilter = string.Empty;
        }
        /// <summary>
        /// Restores the selected command's default shortcut and hides the button, whose job is done
        /// for that row.
        /// </summary>
        private void ToDefaultButton_Click(object sender, RoutedEventArgs e)
        {
            var item = _commandsListBox.SelectedItem as CommandShortcutModel;
            if ( item != null )
            {
                item.Shortcut = item.DefaultShortcut;
                _toDefaultButton.Visibility = Visibility.Hidden;
            }
        }
        /// <summary>
        /// The button caption names the default shortcut; visibility follows
        /// GetToDefaultButtonVisibilityFromCommandShortcutModel, so with no selection the button is
        /// hidden.
        /// </summary>
        private void CommandsListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var model = _commandsListBox.SelectedItem as CommandShortcutModel;
            if (model != null)
            {
                _toDefaultButton.Header = Utils.LocText(Properties.Resources.Dialog_ReturnToDefaultValue, "Braverio") + ": " +
                                          model.DefaultShortcut.ToString();
            }
            _toDefaultButton.Visibility = GetToDefaultButtonVisibilityFromCommandShortcutModel(model);
        }
        /// <summary>
        /// Selects the row whose shortcut box got focus, so that SelectedItem matches the row being
        /// edited; OnShortcutChanged ignores edits from any other row.
        /// </summary>
        private void ShortcutTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            var shortcutBox = e.OriginalSource as TextBoxElementary;
            if ( shortcutBox != null )
            {
                var listBoxItem = VisualTreeHelper.GetParent<ListBoxItem>(shortcutBox);
                if ( listBoxItem != null )
                {
                    int index = _commandsListBox.ItemContainerGenerator.IndexFromContainer(listBoxItem);
                    if ( index >= 0 )
                        _commandsListBox.SelectedIndex = index;
                }
            }
        }
        /// <summary>
        /// Runs when a shortcut box reports a new shortcut. Changes made while reverting, or coming
        /// from a box not bound to the selected model, are ignored. Otherwise the model is compared
        /// with every other command: a match needs equal shortcuts and the same group, and two
        /// empty shortcuts never clash. A clash fills the popup texts and opens it; a clash-free
        /// edit while the popup is open is treated as accepted.
        /// </summary>
        private void OnShortcutChanged(object sender, RoutedEventArgs e)
        {
            if ( _commandsListBox.SelectedItem == null || _revertingShortcut )
                return;

            var model = _commandsListBox.SelectedItem as CommandShortcutModel;
            var originalSource = (e.OriginalSource as FrameworkElement);
            if ( originalSource.DataContext != model ) // Сработало событие из другого TextBox
                return;
            
            _toDefaultButton.Visibility = GetToDefaultButtonVisibilityFromCommandShortcutModel(model);
            
            bool isConflict = false;
            _conflictedShortcutModels.Clear();
            foreach (var m in _allCommandsList)
            {
                if (m == model)
                    continue;
                
                if (m.Shortcut.IsEmpty && model.Shortcut.IsEmpty)
                    continue;
                
                // Example: two commands in the same group both set to the same key combination
                // clash; the same combination on commands in different groups does not.
                if (m.Shortcut.Equals(model.Shortcut) && m.Group == model.Group)
                {
                    isConflict = true;
                    // The event arguments carry the shortcut from before this edit; it is stored
                    // only for the first clash, so the value restored later is the one from before
                    // the user started this round of edits.
                    if (_oldShortcut == null)
                        _oldShortcut = (e as ShortcutRoutedEventArgs).OldShortcut;
                    
                    _conflictedShortcutModels.Add(m);
                }
            }
            if (isConflict)
            {
                // The popup is only filled and opened when the row container and its shortcut box
                // can be found; otherwise the clash list stays filled with no popup shown.
                var item = _commandsListBox.ItemContainerGenerator.ContainerFromItem(_commandsListBox.SelectedItem) as ListBoxItem;
                if (item != null)
                {
                    var shortcutBox = VisualTreeHelper.GetChild<ShortcutTextBox>(item);

                    if (shortcutBox != null)
                    {
                        _selectedShortcutModel = model;
                        _popupNewCommand.Text = model.CommandName;
                        // The singular or plural message is picked by the number of clashing
                        // commands, and their names are listed one per line below it.
                        _popupReservedByCommandText.Text = Utils.LocText(_conflictedShortcutModels.Count > 1 
                                                                             ? Properties.Resources.Shortcut_ReservedByCommands 
                                                                             : Properties.Resources.Shortcut_ReservedByCommand, "Braverio");
                        _popupOldCommand.Text = _conflictedShortcutModels[0].CommandName;
                        for(int i = 1; i < _conflictedShortcutModels.Count; i++)
                        {
                            _popupOldCommand.Text += "\n" + _conflictedShortcutModels[i].CommandName;
                        }
                        
                        // If the popup is already open, only its texts are refreshed, so it stays
                        // on the same shortcut box.
                        if (!_popup.IsOpen)
                            OpenPopup(shortcutBox);
                    }
                }
            }

            // The clash was removed by a further edit, so the popup closes as accepted; with the
            // clash list emptied, Popup_Closed has no other shortcut to clear.
            if ( !isConflict && _popup.IsOpen )
            {
                _selectedShortcutModel = null;
                _conflictedShortcutModels.Clear();
                _shortcutAccepted = true;
                
                ClosePopup();
            }
        }
        /// <summary>
        /// Closing with _shortcutAccepted still false makes Popup_Closed put the edited command
        /// back to its old shortcut.
        /// </summary>
        private void UnavailableShortcutPressed(object sender, RoutedEventArgs e)
        {
            if ( _popup.IsOpen )
                ClosePopup();
        }

        /// <summary>
        /// Rebuilds the filter of the current collection view and tries to keep the selected
        /// command selected and focused. A pending clash is first reverted, because the edited row
        /// may be filtered away.
        /// </summary>
        private void FilterChanged()
        {
            if (_hasConflict)
            {
                _revertingShortcut = true;
                _selectedShortcutModel.Shortcut = _oldShortcut;
                _revertingShortcut = false;
            }
            
            CommandShortcutModel model = null;
            bool isListBoxHaveFocus = false;
            // Before the control is loaded, the template parts may not exist yet, so selection is
            // neither read nor restored.
            if ( IsLoaded )
            {
                model = _commandsListBox.SelectedItem as CommandShortcutModel;
                isListBoxHaveFocus = _commandsListBox.IsKeyboardFocusWithin;
                // Selection is cleared before refiltering and set again afterwards only when the
                // command is still visible.
                _commandsListBox.SelectedItem = null; 
            }

            // With no text and no shortcut filter, all rows are shown, except that the extended
            // mode with the system filter on keeps only system commands. Every row's highlight
            // text is cleared.
            if ( string.IsNullOrEmpty(CommandFilter) && ShortcutFilter.IsEmpty )
            {
                CommandsShortcutCollection.Filter = n => ( ( IsExtendedFilterEnabled == false ) || ( SystemCommandFilter == false || ( (CommandShortcutModel)n ).IsSystem ) );
                
                foreach ( CommandShortcutModel item in CommandsShortcutCollection )
                    item.Selection = string.Empty;
            }
            else
            {
                // The predicate also writes the filter text into each evaluated row's Selection,
                // so the row highlights the matching part.
                CommandsShortcutCollection.Filter = n =>
                    {
                        var item = n as CommandShortcutModel;
                        item.Selection = CommandFilter;
                        if ( IsExtendedFilterEnabled )
                        {
                            // Matching ignores case and non-spacing marks under the current
                            // localization culture, so a filter of e matches a name containing é.
                            // With description search on, the command path is searched as well.
                            if ( (DictionaryProvider.Instance.CurrentCultureInfo.CompareInfo.IndexOf(item.CommandName,
                                  CommandFilter, CompareOptions.IgnoreCase | CompareOptions.IgnoreNonSpace ) >= 0) 
                               ||  (IsDescriptionSearchEnabled == true 
                                    && (DictionaryProvider.Instance.CurrentCultureInfo.CompareInfo.IndexOf(item.CommandPath,
                                  CommandFilter, CompareOptions.IgnoreCase | CompareOptions.IgnoreNonSpace ) >= 0) ) )
                            {
                                // In the extended mode the system filter keeps only system
                                // commands; any row still left has to match the shortcut filter,
                                // unless that filter is empty.
                                if ( ( !SystemCommandFilter ) || ( SystemCommandFilter && ( item ).IsSystem ) )
                                    return item.Shortcut.Equals( ShortcutFilter ) || ShortcutFilter.IsEmpty;
                            }
                            return false;
                        }
                        else
                        {
                            // The simple mode matches only on the name and the shortcut; the
                            // system filter and description search play no part. With an empty
                            // text and a shortcut filter set, IndexOf with an empty string returns
                            // 0, so only the shortcut decides.
                            return DictionaryProvider.Instance.CurrentCultureInfo.CompareInfo.IndexOf( item.CommandName,
                                       CommandFilter, CompareOptions.IgnoreCase | CompareOptions.IgnoreNonSpace ) >= 0 && ( item.Shortcut.Equals( ShortcutFilter ) || ShortcutFilter.IsEmpty );
                        }
                    };
            }

            // ScrollIntoView followed by UpdateLayout creates the row container, so
            // ContainerFromItem can return it and focus can move back into the list when the list
            // had focus before.
            if ( ( model != null ) && ( CommandsShortcutCollection.Contains( model ) ) )
            {
                _commandsListBox.ScrollIntoView(model);
                _commandsListBox.UpdateLayout();
                _commandsListBox.SelectedItem = model;
                if (isListBoxHaveFocus)
                {
                    var outerBorderElement = _commandsListBox.ItemContainerGenerator.ContainerFromItem(model);
                    if (outerBorderElement != null)
                        Keyboard.Focus(outerBorderElement as IInputElement);
                }
            }
        }

        /// <summary>
        /// A context change swaps the collection view and then applies the current filters to the
        /// new view.
        /// </summary>
        private void OnContextsComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var cxtCmd = _contextsComboBox.SelectedItem as FontButtonModel;
            if (cxtCmd != null)
            {
                SwitchContext(cxtCmd.Command.SParam);
                FilterChanged();
            }
        }
        /// <summary>
        /// An id without a list in the dictionary leaves the current view unchanged.
        /// </summary>
        private void SwitchContext(string contextId)
        {
            if (_commandsListDic.ContainsKey(contextId))
            {
                _commandsList = _commandsListDic[contextId];
                CommandsShortcutCollection = CollectionViewSource.GetDefaultView(_commandsList) as CollectionView;
            }
        }
        /// <summary>
        /// Adds a model for each command of the context to its list, reusing the model already
        /// built for the same command id so that every context shares one instance per command. New
        /// models take their current and default shortcuts from the shortcut settings, or empty
        /// ones when the settings hold no entry.
        /// </summary>
        private void FillShortcutsContext(List<CommandShortcutModel> shortcutsContext, 
                                          CommandContext commandContext, IEnumerable<SearchToken> masterMenuTokens)
        {
            ShortcutsMap shortcutsMap = GuiSettings.GuiSettings.Instance.Shortcuts;
            foreach (var command in commandContext.Commands)
            {
                // System hot keys without a header are left out, as is the command with the id
                // checked below.
                if (command.IsSystemHotKey && string.IsNullOrEmpty(command.Header))
                    continue;

                if (command.Id == "COPYBUILDINFO")
                    continue;

                var cmd = new CommandParams(command);
                var item = _allCommandsList.FirstOrDefault(n => n.CommandId == command.Id);
                if (item == null)
                {
                    KeyShortcut defaultShortcut, currentShortcut;
                    CommandShortcuts commandShortcuts = shortcutsMap.GetCommandShortcuts(command.Id);
                    if (commandShortcuts != null)
                    {
                        defaultShortcut = commandShortcuts.Default;
                        currentShortcut = commandShortcuts.Current;
                    }
                    else
                    {
                        defaultShortcut = new KeyShortcut(); currentShortcut = new KeyShortcut();
                    }

                    var cmdText = Utils.LocText(command.Header, command.AppId);
                    item = new CommandShortcutModel(cmd, cmdText,
                        DescReader.Instance.GetDescription(command.Id),
                        command.IconSymbol, currentShortcut.VKey, currentShortcut.Modifiers,
                        defaultShortcut.VKey, defaultShortcut.Modifiers, command.HotKeyGroup) {CommandId = command.Id};
                    item.CommandIconFont = AppFontsFamilyUtil.CreateMonochrome(command);
                    // A command with no icon symbol but with a header gets a text icon made from
                    // its header words. Example: for a header of open file the icon is o followed
                    // by F; for a single word only its first letter is used, unchanged.
                    if (string.IsNullOrEmpty(command.IconSymbol) && !string.IsNullOrEmpty(command.Header))
                    {
                        string[] headerWords = cmdText.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                        if (headerWords.Length > 0)
                        {
                            if (headerWords.Length == 1)
                                item.CommandIcon = headerWords[0].Substring(0, 1);
                            if (headerWords.Length > 1)
                            {
                                item.CommandIcon = headerWords[0].Substring(0, 1);
                                item.CommandIcon += headerWords[1].Substring(0, 1).ToUpper();
                            }

                            // Text icons use the application resource AutoIconFont, and IsAutoIcon
                            // makes printing leave such rows without an icon.
                            item.CommandIconFont = (FontFamily)Application.Current.Resources["AutoIconFont"];
                            item.IsAutoIcon = true;
                        }
                    }
                    _allCommandsList.Add(item);
                }

                // The model is added to this context only if no entry already has an equal
                // command.
                var checkItem = shortcutsContext.FirstOrDefault(n => n.Command == cmd);
                if (checkItem == null)
                {
                    shortcutsContext.Add(item);
                }
            }

            shortcutsContext.Sort(CommandShortcutModel.Comparer);
        }

        /// <summary>
        /// Marks every command routed through this control as handled. An inaccessible tool button
        /// is ignored. The command parameters come from the source's attached command property, or
        /// from the source itself when it is not a dependency object.
        /// </summary>
        internal void KeyboardShortcutsDlg_CommandExecuted(object sender, RoutedEventArgs e)
        {
            e.Handled = true;

            var button = e.OriginalSource as ToolButton;

            if (button != null)
            {
                if (!button.IsAccessible)
                    return;
            }

            var depObj = e.OriginalSource as DependencyObject;
            CommandParams cmd = (depObj != null) ? (CommandParams)depObj.GetValue(Property.CommandProperty) : e.OriginalSource as CommandParams;
            if (cmd != null)
            {
                // WParam is cast to the command enum; only Print does anything, other values fall
                // through.
                switch ((KeyboardShortcutsDlgCommands)cmd.WParam)
                {
                    case KeyboardShortcutsDlgCommands.Print: Print(); break;
                }
            }
        }
        /// <summary>
        /// Marks the query handled; no branch changes the result, so the print command keeps
        /// whatever state the event carried.
        /// </summary>
        internal void KeyboardShortcutsDlg_CommandCanExecute(object sender, RoutedEventArgs e)
        {
            e.Handled = true;

            var depObj = e.OriginalSource as DependencyObject;
            CommandParams cmd = (depObj != null) ? (CommandParams)depObj.GetValue(Property.CommandProperty) : e.OriginalSource as CommandParams;
            if (cmd != null)
            {
                switch ((KeyboardShortcutsDlgCommands)cmd.WParam)
                {
                    case KeyboardShortcutsDlgCommands.Print:
                        break;
                }
            }
        }

        /// <summary>
        /// Prints the commands of the current context that have a shortcut.
        /// Application.Current.MainWindow points at the window hosting this control while the print
        /// dialog is shown, and is restored afterward, also when the user cancels.
        /// </summary>
        private void Print()
        {
            var oldMainWindow = Application.Current.MainWindow;
            Application.Current.MainWindow = Window.GetWindow(this);

            var printHelper = new PrintDialog();
            if (printHelper.ShowDialog() == true)
            {
                // The printer's resolution has to be known before the table is built, because
                // GetImageFromFontGlyph scales the icon bitmaps by it.
                _printData.pageDpiX = printHelper.PrintTicket.PageResolution.X.Value;
                _printData.pageDpiY = printHelper.PrintTicket.PageResolution.Y.Value;
                // 0.75 inch at 96 units per inch gives a padding of 72 on every side.
                _printData.pagePadding = new Thickness(_printData.defaultPxPerInch * 0.75);

                // Rows whose shortcut prints as an empty string are left out of the printout.
                var commands = _commandsList.Where(item => !string.IsNullOrEmpty(item.Shortcut.ToString())).ToList();
                var document = new FlowDocument()
                {
                    MaxPageHeight = printHelper.PrintableAreaHeight,
                    MaxPageWidth = printHelper.PrintableAreaWidth,
                    PagePadding = _printData.pagePadding
                };
                document.Blocks.Add(CreateCommandTable(commands, 
                    new Size(document.MaxPageWidth, document.MaxPageHeight), document.PagePadding));

                // Each page the paginator makes passes through CreatePrintPage, which draws the
                // column headings on it.
                var paginator = new FlowDocumentPaginator(document);
                paginator.GetPageCallBack = CreatePrintPage;
                printHelper.PrintDocument(paginator, Utils.LocText(Properties.Resources.Dialog_PrintShortcuts, "Braverio"));
            }

            Application.Current.MainWindow = oldMainWindow;
        }
        /// <summary>
        /// Builds a three-column table: a fixed icon column, a name column sized to the longest
        /// name, and a shortcut column filling the rest. The longest name is the one with the most
        /// characters, measured in Calibri at the print font size.
        /// </summary>
        private Table CreateCommandTable(List<CommandShortcutModel> commands, Size pageSize, Thickness pagePadding)
        {
            var table = new Table();
            table.Columns.Add(new TableColumn() { Width = new GridLength(_printData.iconColumnWidth) });

            var formattedText = new FormattedText(commands.OrderByDescending(item => item.CommandName.Length).FirstOrDefault()?.CommandName ?? string.Empty,
                                                  CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface("Calibri"), _printData.fontSize, Brushes.Black);
            // The name column gets at most two thirds of the usable width. Example: page width
            // 816, padding 72 on each side and icon column 25 give (816 - 169) × 0.66 ≈ 427; a
            // longest name measuring 300 narrows the column to 300.
            double nameColumnWidth = (pageSize.Width - (pagePadding.Left + pagePadding.Right + _printData.iconColumnWidth)) * 0.66;
            if (formattedText.Width < nameColumnWidth)
                nameColumnWidth = formattedText.Width;

            table.Columns.Add(new TableColumn() { Width = new GridLength(nameColumnWidth) });
            table.Columns.Add(new TableColumn());

            var rowGroup = new TableRowGroup();
            foreach (var model in commands)
            {
                var tableRow = new TableRow();

                // Auto icons are passed as null, so those rows get an empty icon cell.
                var image = GetImageFromFontGlyph(model.IsAutoIcon ? null : model.CommandIcon, model.CommandIconFont);
                if (image != null)
                {
                    var paragraph = new Paragraph(new InlineUIContainer(image));
                    tableRow.Cells.Add(new TableCell(paragraph));
                }
                else
                    tableRow.Cells.Add(new TableCell(new Paragraph()));


                var nameParagraph = new Paragraph() { FontFamily = new FontFamily("Calibri"), FontSize = _printData.fontSize};
                nameParagraph.Inlines.Add(model.CommandName);
                tableRow.Cells.Add(new TableCell(nameParagraph));

                // The left margin separates the shortcut from the name; CreatePrintPage adds the
                // same interval when placing the shortcut heading.
                var shortcutParagraph = new Paragraph() { FontFamily = new FontFamily("Calibri"), FontSize = _printData.fontSize,
                    Margin = new Thickness(_printData.columnsInterval, 0.0, 0.0, 0.0) };
                shortcutParagraph.Inlines.Add(model.Shortcut.ToString());
                tableRow.Cells.Add(new TableCell(shortcutParagraph));
                
                rowGroup.Rows.Add(tableRow);
            }
            table.RowGroups.Add(rowGroup);
            
            return table;
        }
        /// <summary>
        /// Renders one glyph into a bitmap at the printer's resolution. Returns null for an empty
        /// glyph, a missing font, or a glyph that draws nothing (zero extent), and the caller then
        /// leaves the cell empty.
        /// </summary>
        private Image GetImageFromFontGlyph(string glyph, FontFamily fontFamily)
        {
            if (string.IsNullOrEmpty(glyph) || fontFamily == null)
                return null;
            var image = new Image();

            var formattedText = new FormattedText(glyph, CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                                                  new Typeface(fontFamily, FontStyles.Normal, FontWeights.Normal, FontStretches.Normal), _printData.fontSize, Brushes.Black);
            if (formattedText.Extent == 0)
                return null;

            var printVisual = new DrawingVisual();
            using (DrawingContext drawingContext = printVisual.RenderOpen())
                drawingContext.DrawText(formattedText, new Point(0, 0));

            // Example: at 600 dpi the scale is 600 / 96 = 6.25, so a glyph measuring 20 by 24
            // becomes a bitmap of 125 by 150 pixels with the printer's dpi, keeping its printed
            // size.
            var resolutionScaleX = _printData.pageDpiX / _printData.defaultPxPerInch;
            var resolutionScaleY = _printData.pageDpiY / _printData.defaultPxPerInch;
            var bitmap = new RenderTargetBitmap(
                (int)(formattedText.Width * resolutionScaleX),
                (int)(formattedText.Height * resolutionScaleY),
                _printData.pageDpiX, _printData.pageDpiY,
                PixelFormats.Default);
            bitmap.Render(printVisual);

            image.Source = bitmap;
            return image;
        }

        /// <summary>
        /// Takes the page the flow document paginator made and lays a drawing of the two column
        /// headings and a rule under them over it, on every page.
        /// </summary>
        private DocumentPage CreatePrintPage(DocumentPaginator flowDocumentPaginator, int pageNumber)
        {
            var documentPage = flowDocumentPaginator.GetPage(pageNumber);
            var containerVisual = new ContainerVisual();
            containerVisual.Children.Add(documentPage.Visual);

            var printVisual = new DrawingVisual();
            using (DrawingContext drawingContext = printVisual.RenderOpen())
            {
                var document = flowDocumentPaginator.Source as FlowDocument;
                
                // Example: with a left padding of 72 and an icon column of 25, the name heading
                // starts at x 97 and y 38.4 (0.4 inch at 96 units per inch); the rule lies at y
                // 62.4.
                var startPoint = new Point(document.PagePadding.Left + _printData.iconColumnWidth,
                                      _printData.defaultPxPerInch * 0.4);
                
                var typeface = new Typeface(new FontFamily("Calibri"), FontStyles.Normal, FontWeights.ExtraBold, FontStretches.Normal);
                var formattedText = new FormattedText(Utils.LocText(Properties.Resources.Dialog_CommandNameColumn, "Braverio"),
                                                          CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typeface, _printData.fontSize, Brushes.Black);
                drawingContext.DrawText(formattedText, startPoint);

                formattedText = new FormattedText(Utils.LocText(Properties.Resources.Dialog_CommandShortcutsColumn, "Braverio"),
                                                          CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typeface, _printData.fontSize, Brushes.Black);
                // Moves past the name column width plus the same interval used as the shortcut
                // cell margin, so the heading lines up with the printed shortcuts. This relies on
                // the table being the document's first block.
                startPoint.X += ((document.Blocks.FirstOrDefault() as Table).Columns[1].Width.Value + _printData.columnsInterval);
                drawingContext.DrawText(formattedText, startPoint);
                
                drawingContext.DrawLine(new Pen(Brushes.Black, 2), 
                                        new Point(document.PagePadding.Left, _printData.defaultPxPerInch * 0.65), 
                                        new Point(document.MaxPageWidth - document.PagePadding.Right, _printData.defaultPxPerInch * 0.65));
            }
            containerVisual.Children.Add(printVisual);
            
            return new DocumentPage(containerVisual);
        }

        /// <summary>
        /// Hidden when there is no model, the command has no default shortcut, or the current
        /// shortcut already equals the default.
        /// </summary>
        private Visibility GetToDefaultButtonVisibilityFromCommandShortcutModel(CommandShortcutModel model)
        {
            if (model == null || model.DefaultShortcut == null || model.DefaultShortcut.IsEmpty || model.Shortcut.Equals(model.DefaultShortcut))
                return Visibility.Hidden;

            return Visibility.Visible;
        }
        /// <summary>
        /// Settles a clash when the popup closes. If accepted, the other commands lose their
        /// shortcut; otherwise the edited command gets _oldShortcut back with the reverting guard
        /// set, and the reset button is updated. In both cases the conflict state is cleared and
        /// the list can scroll again.
        /// </summary>
        private void Popup_Closed(object sender, EventArgs e)
        {
            if (_shortcutAccepted)
            {
                foreach (var commandShortcutModel in _conflictedShortcutModels)
                {
                    commandShortcutModel.Shortcut = new KeyShortcut();
                }
                
                _shortcutAccepted = false;
            }
            else
            {
                _revertingShortcut = true;
                _selectedShortcutModel.Shortcut = _oldShortcut;
                _revertingShortcut = false;
                _toDefaultButton.Visibility = GetToDefaultButtonVisibilityFromCommandShortcutModel(_selectedShortcutModel);
            }
            
            _hasConflict = false;
            _oldShortcut = null;
            _conflictedShortcutModels.Clear();
            _commandsListBox.SetValue(ScrollViewer.VerticalScrollBarVisibilityProperty, ScrollBarVisibility.Visible);
        }
        /// <summary>
        /// The list stops scrolling and _hasConflict is set before the popup opens on the shortcut
        /// box of the edited row.
        /// </summary>
        private void OpenPopup(UIElement target)
        {
            _commandsListBox.SetValue(ScrollViewer.VerticalScrollBarVisibilityProperty, ScrollBarVisibility.Disabled);
            _popup.PlacementTarget = target;
            _hasConflict = true;
            _popup.IsOpen = true;
        }
        /// <summary>
        /// Only closing through IsOpen raises the popup's Closed event, so all clash handling
        /// happens in Popup_Closed.
        /// </summary>
        private void ClosePopup()
        {
            if ( _popup.IsOpen )
                _popup.IsOpen = false;
        }
        /// <summary>
        /// Records acceptance before closing, so Popup_Closed clears the clashing shortcuts instead
        /// of reverting.
        /// </summary>
        private void PopupAcceptChangesButton_Click(object sender, RoutedEventArgs e)
        {
            _shortcutAccepted = true;
            ClosePopup();
        }
        private void PopupReturnButton_Click(object sender, RoutedEventArgs e)
        {
            ClosePopup();
        }

        #region IBaseDialogControl

        /// <summary>
        /// If the edited command still shares its shortcut with a clashing command, it gets its old
        /// shortcut back first. Then every command's current shortcut is written to the settings,
        /// which are saved, and true is returned.
        /// </summary>
        public virtual bool PositiveButtonClick()
        {
            if (_selectedShortcutModel != null && _conflictedShortcutModels.Count > 0 && !_selectedShortcutModel.Shortcut.IsEmpty)
            {
                foreach (var model in _conflictedShortcutModels)
                {
                    if (_selectedShortcutModel.Shortcut.Equals(model.Shortcut))
                    {
                        _selectedShortcutModel.Shortcut = _oldShortcut;
                        break;
                    }
                }
            }
            foreach(var item in _allCommandsList)
            {
                GuiSettings.GuiSettings.Instance.Shortcuts.SetCurrent(item.CommandId, item.Shortcut);
            }
            GuiSettings.GuiSettings.Instance.Shortcuts.Save();

            return true;
        }
        /// <summary>
        /// Same revert and save as PositiveButtonClick, with the reverting guard set during the
        /// revert, but it returns false.
        /// </summary>
        public virtual bool NegativeButtonClick()
        {
            if (_selectedShortcutModel != null && _conflictedShortcutModels.Count > 0 && !_selectedShortcutModel.Shortcut.IsEmpty)
            {
                foreach (var model in _conflictedShortcutModels)
                {
                    if (_selectedShortcutModel.Shortcut.Equals(model.Shortcut))
                    {
                        _revertingShortcut = true;
                        _selectedShortcutModel.Shortcut = _oldShortcut;
                        _revertingShortcut = false;
                        break;
                    }
                }
            }
            foreach (var item in _allCommandsList)
            {
                GuiSettings.GuiSettings.Instance.Shortcuts.SetCurrent(item.CommandId, item.Shortcut);
            }
            GuiSettings.GuiSettings.Instance.Shortcuts.Save();

            return false;
        }
        /// <summary>
        /// Cancel writes nothing to the settings, so unsaved edits are dropped.
        /// </summary>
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
        public virtual object GetData()
        {
            return null;
        }
        /// <summary>
        /// The command filter box gets the first focus, so typing starts filtering at once.
        /// </summary>
        public virtual UIElement GetElementToFocus()
        {
            return _commandFilterTextBox;
        }

        #endregion           

        #region Interoperability
        /// <summary>
        /// Accepts parent notifications without acting on them.
        /// </summary>
        public void OnParentNotify(System.IntPtr wParam, System.IntPtr lParam)
        {
        }
        #endregion

        /// <summary>
        /// Loads the XAML for this control once; _contentLoaded keeps a second call from loading it
        /// again.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/GuiElements;component/dialogs/customdialogs/keyboardshortcutsdlg.xaml", System.UriKind.Relative);
            
           System.Windows.Application.LoadComponent(this, resourceLocater);
        }

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        void global::System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
            _contentLoaded = true;
        }

        /// <summary>
        /// Values sent in WParam by this control's toolbar commands.
        /// </summary>
        public enum KeyboardShortcutsDlgCommands :uint
        {
            Print = 2
        }
    }
}
