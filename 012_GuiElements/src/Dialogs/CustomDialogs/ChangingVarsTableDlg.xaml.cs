/*
 * Hosts a variables data table with Help, Apply, OK and Cancel buttons, a toolbar and a context
 * menu, and passes user actions to delegates that the host supplies through dependency properties.
 * Event handlers are attached in Loaded and detached in Unloaded, and a fresh context menu bound
 * to ContextMenuCollection is created on each load. Routed command events and context menu events
 * go through two private methods, which cast the command's WParam to int and pass it to the
 * command provider delegates. Apply and OK reach their delegates only when the table's Validate
 * call returns true. The public ToolBar_ and ContextMenu_ methods build item models into the two
 * collections that the toolbar and the menu display.
 */
using System;
using System.Collections.ObjectModel;
using GuiElements.Commands;
using GuiElements.Common;
using static GuiElements.Common.ChangingVarsTableWindowModel;
using GuiElements.Common.Models;
using GuiElements.Dialogs.BaseDialogControls;
using GuiElements.ToolBarElements;
using GuiElements.UIControls;
using GuiElements.UIControls.DataTableControl;
using GuiElements.ApplicationCommands;
using DataTableModel = GuiElements.UIControls.DataTableControl.DataTableModel;
using MenuItem = GuiElements.Common.Models.MenuItem;
using Separator = GuiElements.Common.Models.Separator;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;

namespace GuiElements.Dialogs.CustomDialogs
{
    /// <summary>
    /// Логика взаимодействия для ChangingVarsTableDlg.xaml
    /// </summary>
    public partial class ChangingVarsTableDlg : UserControl, IBaseDialogControl
    {
        public static readonly DependencyProperty CommandExecutedProviderProperty = DependencyProperty.Register(nameof(CommandExecutedProvider), typeof(CommandExecutedDelegate), typeof(ChangingVarsTableDlg));
        public static readonly DependencyProperty CommandCanExecuteProviderProperty = DependencyProperty.Register(nameof(CommandCanExecuteProvider), typeof(CommandCanExecuteDelegate), typeof(ChangingVarsTableDlg));
        public static readonly DependencyProperty ToleranceButtonClickProviderProperty = DependencyProperty.Register(nameof(ToleranceButtonClickProvider), typeof(ToleranceButtonClickDelegate), typeof(ChangingVarsTableDlg));
        public static readonly DependencyProperty ButtonCellClickProviderProperty = DependencyProperty.Register(nameof(ButtonCellClickProvider), typeof(ButtonCellClickDelegate), typeof(ChangingVarsTableDlg));
        public static readonly DependencyProperty ApplyButtonClickProviderProperty = DependencyProperty.Register(nameof(ApplyButtonClickProvider), typeof(ApplyButtonClickDelegate), typeof(ChangingVarsTableDlg));
        public static readonly DependencyProperty OkButtonClickProviderProperty = DependencyProperty.Register(nameof(OkButtonClickProvider), typeof(OkButtonClickDelegate), typeof(ChangingVarsTableDlg));
        public static readonly DependencyProperty CancelButtonClickProviderProperty = DependencyProperty.Register(nameof(CancelButtonClickProvider), typeof(CancelButtonClickDelegate), typeof(ChangingVarsTableDlg));
        /// <summary>
        /// The default value is one collection object created when the property is registered, so
        /// every instance that never assigns ToolBarCollection uses that same object, and the
        /// ToolBar_ methods on such instances all add to it.
        /// </summary>
        public static readonly DependencyProperty ToolBarCollectionProperty = DependencyProperty.Register(nameof(ToolBarCollection), typeof(ObservableCollection<ToolBarElementModel>), typeof(ChangingVarsTableDlg), new FrameworkPropertyMetadata(new ObservableCollection<ToolBarElementModel>()));
        /// <summary>
        /// Like the toolbar default, this is one collection object created at registration and used
        /// by every instance that never assigns its own; ChangingVarsTableDlg_Loaded gives it to
        /// the context menu as ItemsSource.
        /// </summary>
        public static readonly DependencyProperty ContextMenuCollectionProperty = DependencyProperty.Register(nameof(ContextMenuCollection), typeof(ObservableCollection<MenuItem>), typeof(ChangingVarsTableDlg), new FrameworkPropertyMetadata(new ObservableCollection<MenuItem>()));
        /// <summary>
        /// Defaults to true; nothing in this code-behind reads it.
        /// </summary>
        public static readonly DependencyProperty SettingVariablesValuesProperty = DependencyProperty.Register(nameof(SettingVariablesValues), typeof(bool), typeof(ChangingVarsTableDlg), new FrameworkPropertyMetadata(true));
        /// <summary>
        /// Defaults to false; nothing in this code-behind reads it.
        /// </summary>
        public static readonly DependencyProperty ShowTolerancesProperty = DependencyProperty.Register(nameof(ShowTolerances), typeof(bool), typeof(ChangingVarsTableDlg), new FrameworkPropertyMetadata(false));
        /// <summary>
        /// Becomes the DataContext of the variables table, both in Loaded and on each later change
        /// while the control is loaded.
        /// </summary>
        public static readonly DependencyProperty TableModelProperty = DependencyProperty.Register(nameof(TableModel), typeof(DataTableModel), typeof(ChangingVarsTableDlg), new FrameworkPropertyMetadata(null));
        /// <summary>
        /// Zero by default, which hides the help button and makes HelpButton_Click do nothing; any
        /// positive value shows the button.
        /// </summary>
        public static readonly DependencyProperty HelpIdProperty = DependencyProperty.Register(nameof(HelpId), typeof(int), typeof(ChangingVarsTableDlg), new FrameworkPropertyMetadata(0));
        /// <summary>
        /// Holds the delegate that Loaded registers, so Unloaded can pass the same handler to
        /// RemoveHandler. It stays null until the first load, which is why Unloaded checks it
        /// before removing.
        /// </summary>
        private RoutedEventHandler _commandExecuted;
        private RoutedEventHandler _commandCanExecute;
        
        /// <summary>
        /// Receives the command's WParam, cast to int, when a toolbar button or context menu item
        /// runs a command inside this control.
        /// </summary>
        public CommandExecutedDelegate CommandExecutedProvider
        {
            get { return (CommandExecutedDelegate)GetValue(CommandExecutedProviderProperty); }
            set { SetValue(CommandExecutedProviderProperty, value); }
        }

        /// <summary>
        /// Receives the command's WParam as int together with the IStateAware item being queried,
        /// so the host can update that item's state.
        /// </summary>
        public CommandCanExecuteDelegate CommandCanExecuteProvider
        {
            get { return (CommandCanExecuteDelegate)GetValue(CommandCanExecuteProviderProperty); }
            set { SetValue(CommandCanExecuteProviderProperty, value); }
        }

        /// <summary>
        /// Forwarded unchanged from the table's ToleranceButtonClick event.
        /// </summary>
        public ToleranceButtonClickDelegate ToleranceButtonClickProvider
        {
            get { return (ToleranceButtonClickDelegate)GetValue(ToleranceButtonClickProviderProperty); }
            set { SetValue(ToleranceButtonClickProviderProperty, value); }
        }

        /// <summary>
        /// Forwarded unchanged from the table's ButtonCellClick event.
        /// </summary>
        public ButtonCellClickDelegate ButtonCellClickProvider
        {
            get { return (ButtonCellClickDelegate)GetValue(ButtonCellClickProviderProperty); }
            set { SetValue(ButtonCellClickProviderProperty, value); }
        }

        /// <summary>
        /// Invoked only after the table's Validate call succeeds.
        /// </summary>
        public ApplyButtonClickDelegate ApplyButtonClickProvider
        {
            get { return (ApplyButtonClickDelegate)GetValue(ApplyButtonClickProviderProperty); }
            set { SetValue(ApplyButtonClickProviderProperty, value); }
        }

        /// <summary>
        /// Invoked only after the table's Validate call succeeds, in the same way as Apply.
        /// </summary>
        public OkButtonClickDelegate OkButtonClickProvider
        {
            get { return (OkButtonClickDelegate)GetValue(OkButtonClickProviderProperty); }
            set { SetValue(OkButtonClickProviderProperty, value); }
        }

        /// <summary>
        /// Invoked without validation, so the host is notified even when the table holds invalid
        /// input.
        /// </summary>
        public CancelButtonClickDelegate CancelButtonClickProvider
        {
            get { return (CancelButtonClickDelegate)GetValue(CancelButtonClickProviderProperty); }
            set { SetValue(CancelButtonClickProviderProperty, value); }
        }
        public ObservableCollection<ToolBarElementModel> ToolBarCollection
        {
            get { return (ObservableCollection<ToolBarElementModel>)GetValue(ToolBarCollectionProperty); }
            set { SetValue(ToolBarCollectionProperty, value); }
        }

        public ObservableCollection<MenuItem> ContextMenuCollection
        {
            get { return (ObservableCollection<MenuItem>)GetValue(ContextMenuCollectionProperty); }
            set { SetValue(ContextMenuCollectionProperty, value); }
        }
        public bool SettingVariablesValues
        {
            get { return (bool)GetValue(SettingVariablesValuesProperty); }
            set { SetValue(SettingVariablesValuesProperty, value); }
        }

        public bool ShowTolerances
        {
            get { return (bool)GetValue(ShowTolerancesProperty); }
            set { SetValue(ShowTolerancesProperty, value); }
        }
        public DataTableModel TableModel
        {
            get { return (DataTableModel)GetValue(TableModelProperty); }
            set { SetValue(TableModelProperty, value); }
        }
        public int HelpId
        {
            get { return (int)GetValue(HelpIdProperty); }
            set { SetValue(HelpIdProperty, value); }
        }

        /// <summary>
        /// The constructor attaches only Loaded and Unloaded. All other wiring happens in Loaded,
        /// so a control that is removed from the tree and added back is rewired each time.
        /// </summary>
        public ChangingVarsTableDlg()
        {
            InitializeComponent();

            Loaded += ChangingVarsTableDlg_Loaded;
            Unloaded += ChangingVarsTableDlg_Unloaded;
        }

        /// <summary>
        /// HelpId and TableModel changes touch named parts only while the control is loaded. Values
        /// set before loading are not lost, because ChangingVarsTableDlg_Loaded reads the current
        /// values itself.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (e.Property == HelpIdProperty)
            {
                if (IsLoaded)
                {
                    // Hidden, unlike Collapsed, keeps the button's layout space, so the other
                    // buttons do not shift when help is turned off.
                    _helpButton.Visibility = (int)e.NewValue > 0 ? Visibility.Visible : Visibility.Hidden;
                }
            }
            else if (e.Property == TableModelProperty)
            {
                if (IsLoaded)
                    _variablesDataTable.DataContext = TableModel;
            }
        }

        /// <summary>
        /// Reverses every subscription made in ChangingVarsTableDlg_Loaded. Without this, a later
        /// load would attach a second set of handlers and each click would reach the providers
        /// twice.
        /// </summary>
        private void ChangingVarsTableDlg_Unloaded(object sender, RoutedEventArgs e)
        {
            // The menu object itself stays attached to the table; ChangingVarsTableDlg_Loaded
            // replaces it with a new one on the next load.
            if ((_variablesDataTable.ContextMenu as ContextMenuControl) is { } variablesContextMenuControl)
            {
                variablesContextMenuControl.CommandExecuted -= ChangingVarsTableDlg_CommandExecuted;
                variablesContextMenuControl.CommandCanExecute -= ChangingVarsTableDlg_CommandCanExecute;
            }

            if (_commandExecuted != null)
            {
                RemoveHandler(Property.CommandExecutedEvent, _commandExecuted);
            }

            if (_commandCanExecute != null)
            {
                RemoveHandler(Property.CommandCanExecuteEvent, _commandCanExecute);
            }

            _helpButton.Click -= HelpButton_Click;
            _applyButton.Click -= ApplyButton_Click;
            _okButton.Click -= OkButton_Click;
            _cancelButton.Click -= CancelButton_Click;

            _variablesDataTable.ToleranceButtonClick -= VariablesDataTable_ToleranceButtonClick;
            _variablesDataTable.ButtonCellClick -= VariablesDataTable_ButtonCellClick;
        }

        /// <summary>
        /// The order matters only in that the context menu must exist before its events can be
        /// hooked. The table's DataContext and the help button's visibility are refreshed here
        /// because OnPropertyChanged skips them before the control is loaded.
        /// </summary>
        private void ChangingVarsTableDlg_Loaded(object sender, RoutedEventArgs e)
        {
            _variablesDataTable.ContextMenu = new ContextMenuControl();
            // This is a direct assignment, not a binding. If ContextMenuCollection is replaced
            // after loading, the menu keeps showing the old collection until the next load.
            _variablesDataTable.ContextMenu.ItemsSource = ContextMenuCollection;
            
            if (_variablesDataTable.ContextMenu as ContextMenuControl is { } variablesContextMenuControl)
            {
                variablesContextMenuControl.CommandExecuted += ChangingVarsTableDlg_CommandExecuted;
                variablesContextMenuControl.CommandCanExecute += ChangingVarsTableDlg_CommandCanExecute;
            }

            // Both routed handlers are attached on the control itself, so they catch command
            // events that bubble up from the toolbar and any other descendant.
            _commandExecuted = Property_CommandExecuted;
            AddHandler(Property.CommandExecutedEvent, _commandExecuted);

            _commandCanExecute = Property_CommandCanExecute;
            AddHandler(Property.CommandCanExecuteEvent, _commandCanExecute);

            _helpButton.Click += HelpButton_Click;
            _applyButton.Click += ApplyButton_Click;
            _okButton.Click += OkButton_Click;
            _cancelButton.Click += CancelButton_Click;

            _variablesDataTable.DataContext = TableModel;

            _variablesDataTable.ToleranceButtonClick += VariablesDataTable_ToleranceButtonClick;
            _variablesDataTable.ButtonCellClick += VariablesDataTable_ButtonCellClick;

            _helpButton.Visibility = HelpId > 0 ? Visibility.Visible : Visibility.Hidden;
        }

        /// <summary>
        /// Marks the event handled so it does not bubble past this dialog. The command comes either
        /// from the ToolButton's Property.CommandProperty value or from the source itself when that
        /// source is a CommandParams. A ToolButton that is not accessible is ignored. A source of
        /// any other type yields null, and then no provider is called.
        /// </summary>
        internal void Property_CommandExecuted(object sender, RoutedEventArgs e)
        {
            e.Handled = true;

            if (e.OriginalSource is ToolButton toolButton)
            {
                if (!toolButton.IsAccessible) return;
            }

            // For example, a ToolButton whose command is built from WmCommandParams(42) yields
            // commandParams with WParam 42, and CommandExecutedProvider receives 42.
            var commandParams = e.OriginalSource is ToolButton orToolButton
                ? (CommandParams)orToolButton.GetValue(Property.CommandProperty)
                : e.OriginalSource as CommandParams;

            ChangingVarsTableDlg_CommandExecuted(commandParams);
        }

        /// <summary>
        /// Marks the event handled. The state object is the DataContext of the element that raised
        /// the event; if that DataContext is not an IStateAware, the provider is not called.
        /// </summary>
        internal void Property_CommandCanExecute(object sender, RoutedEventArgs e)
        {
            e.Handled = true;

            var element = e.OriginalSource as FrameworkElement;
            ChangingVarsTableDlg_CommandCanExecute(element.DataContext as IStateAware);
        }

        /// <summary>
        /// Shared by the routed toolbar path and the context menu's CommandExecuted event, so both
        /// reach the host through the same delegate.
        /// </summary>
        private void ChangingVarsTableDlg_CommandExecuted(CommandParams commandParams)
        {
            if (commandParams != null)
            {
                // WParam is cast to int before the call, so the host sees the same number that was
                // passed as commandID when the item was built.
                CommandExecutedProvider?.Invoke((int)commandParams.WParam);
            }
        }

        /// <summary>
        /// Items without a Command are skipped, because WParam is the only key the host receives.
        /// </summary>
        private void ChangingVarsTableDlg_CommandCanExecute(IStateAware obj)
        {
            if (obj != null && obj.Command != null)
            {
                CommandCanExecuteProvider?.Invoke((int)obj.Command.WParam, obj);
            }
        }

        private void HelpButton_Click(object sender, RoutedEventArgs e)
        {
            // The help command gets a window handle only when the hosting window is a
            // RoamingWindow; in any other host, IntPtr.Zero is passed.
            if (HelpId > 0)
            {
                var hWnd = IntPtr.Zero;
                if (Window.GetWindow(this) is RoamingWindow roamingParent)
                {
                    hWnd = new WindowInteropHelper(roamingParent).Handle;
                }

                // The offset passed is HelpId plus 131072. For example, HelpId 5 gives 131077,
                // which is then cast to HelpCommandOffset.
                GuiCommands.DialogHelp.Execute(hWnd, (HelpCommandOffset) (HelpId + 131072));
            }
        }

        private void ApplyButton_Click(object sender, RoutedEventArgs e)
        {
            // When validation fails, nothing is reported to the host.
            if (_variablesDataTable.Validate())
            {
                ApplyButtonClickProvider?.Invoke();
            }
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            if (_variablesDataTable.Validate())
            {
                OkButtonClickProvider?.Invoke();
            }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            CancelButtonClickProvider?.Invoke();
        }

        private void VariablesDataTable_ToleranceButtonClick(DoubleCellModel cellModel)
        {
            ToleranceButtonClickProvider?.Invoke(cellModel);
        }

        private void VariablesDataTable_ButtonCellClick(ButtonCellModel cellModel)
        {
            ButtonCellClickProvider?.Invoke(cellModel);
        }

        /// <summary>
        /// Clears whatever collection ToolBarCollection currently returns, which is the shared
        /// default unless the host assigned its own.
        /// </summary>
        public void ToolBar_Clear()
        {
            ToolBarCollection.Clear();
        }

        /// <summary>
        /// Indexes outside 0 to Count - 1 are ignored silently, with no exception.
        /// </summary>
        public void ToolBar_RemoveElementAt(int index)
        {
            if (index >= 0 && index < ToolBarCollection.Count)
            {
                ToolBarCollection.RemoveAt(index);
            }
        }

        /// <summary>
        /// A bare ToolBarElementModel is what this class adds as a separator.
        /// </summary>
        public void ToolBar_AddSeparator()
        {
            ToolBarCollection.Add(new ToolBarElementModel());
        }

        /// <summary>
        /// The index must be below Count, so inserting at Count, meaning the end, is ignored; use
        /// ToolBar_AddSeparator for that case. An empty toolbar accepts no insertions at all.
        /// </summary>
        public void ToolBar_InsertSeparator(int index)
        {
            if (index >= 0 && index < ToolBarCollection.Count)
            {
                ToolBarCollection.Insert(index, new ToolBarElementModel());
            }
        }

        /// <summary>
        /// Only this method sets IsHeaderVisible to true; the insert variant and all check and
        /// radio buttons set it to false. iconSymbol is a Unicode code point, for example 0xE10F
        /// becomes a one-character string. Values above 0xFFFF become a surrogate pair, and
        /// surrogate or out-of-range values make char.ConvertFromUtf32 throw.
        /// </summary>
        public void ToolBar_AddPushButton(uint commandID, string tooltip, int iconSymbol)
        {
            var pushButtonModel = new ToolBarButtonModel
            {
                Command = new WmCommandParams(commandID),
                ToolTipDefinition = new ToolTipDefinition(tooltip, null, null),
                IconSymbol = char.ConvertFromUtf32(iconSymbol),
                IsHeaderVisible = true,
                ButtonType = ButtonTypeEnum.Push
            };
            ToolBarCollection.Add(pushButtonModel);
        }

        /// <summary>
        /// Uses the same index rule as ToolBar_InsertSeparator, so inserting at Count or into an
        /// empty toolbar does nothing.
        /// </summary>
        public void ToolBar_InsertPushButton(int index, uint commandID, string tooltip, int iconSymbol)
        {
            if (index >= 0 && index < ToolBarCollection.Count)
            {
                var pushButtonModel = new ToolBarButtonModel
                {
                    Command = new WmCommandParams(commandID),
                    ToolTipDefinition = new ToolTipDefinition(tooltip, null, null),
                    IconSymbol = char.ConvertFromUtf32(iconSymbol),
                    IsHeaderVisible = false,
                    ButtonType = ButtonTypeEnum.Push
                };
                ToolBarCollection.Insert(index, pushButtonModel);
            }
        }

        /// <summary>
        /// isChecked only sets the initial state; later changes come back through the command path
        /// as WParam values.
        /// </summary>
        public void ToolBar_AddCheckButton(uint commandID, string tooltip, int iconSymbol, bool isChecked)
        {
            var checkButtonModel = new ToolBarButtonModel
            {
                Command = new WmCommandParams(commandID), 
                ToolTipDefinition = new ToolTipDefinition(tooltip, null, null), 
                IconSymbol = char.ConvertFromUtf32(iconSymbol), 
                IsHeaderVisible = false,
                ButtonType = ButtonTypeEnum.Check,
                IsChecked = isChecked
            };
            ToolBarCollection.Add(checkButtonModel);
        }

        /// <summary>
        /// Uses the same index rule as the other insert methods, so out-of-range and end positions
        /// are ignored.
        /// </summary>
        public void ToolBar_InsertCheckButton(int index, uint commandID, string tooltip, int iconSymbol, bool isChecked)
        {
            if (index >= 0 && index < ToolBarCollection.Count)
            {
                var checkButtonModel = new ToolBarButtonModel
                {
                    Command = new WmCommandParams(commandID), 
                    ToolTipDefinition = new ToolTipDefinition(tooltip, null, null), 
                    IconSymbol = char.ConvertFromUtf32(iconSymbol), 
                    IsHeaderVisible = false,
                    ButtonType = ButtonTypeEnum.Check,
                    IsChecked = isChecked
                };
                ToolBarCollection.Insert(index, checkButtonModel);
            }
        }

        /// <summary>
        /// isChecked only sets the initial state of the radio button.
        /// </summary>
        public void ToolBar_AddRadioButton(uint commandID, string tooltip, int iconSymbol, bool isChecked)
        {
            var radioButtonModel = new ToolBarButtonModel
            {
                Command = new WmCommandParams(commandID), 
                ToolTipDefinition = new ToolTipDefinition(tooltip, null, null), 
                IconSymbol = char.ConvertFromUtf32(iconSymbol), 
                IsHeaderVisible = false,
                ButtonType = ButtonTypeEnum.Radio,
                IsChecked = isChecked
            };
            ToolBarCollection.Add(radioButtonModel);
        }

        /// <summary>
        /// Uses the same index rule as the other insert methods.
        /// </summary>
        public void ToolBar_InsertRadioButton(int index, uint commandID, string tooltip, int iconSymbol, bool isChecked)
        {
            if (index >= 0 && index < ToolBarCollection.Count)
            {
                var radioButtonModel = new ToolBarButtonModel
                {
                    Command = new WmCommandParams(commandID), 
                    ToolTipDefinition = new ToolTipDefinition(tooltip, null, null), 
                    IconSymbol = char.ConvertFromUtf32(iconSymbol), 
                    IsHeaderVisible = false,
                    ButtonType = ButtonTypeEnum.Radio,
                    IsChecked = isChecked
                };
                ToolBarCollection.Insert(index, radioButtonModel);
            }
        }

        /// <summary>
        /// Clears the collection object that the open menu shows, provided ContextMenuCollection
        /// has not been replaced since the last load.
        /// </summary>
        public void ContextMenu_Clear()
        {
            ContextMenuCollection.Clear();
        }

        /// <summary>
        /// Indexes outside 0 to Count - 1 are ignored silently.
        /// </summary>
        public void ContextMenu_RemoveElementAt(int index)
        {
            if (index >= 0 && index < ContextMenuCollection.Count)
            {
                ContextMenuCollection.RemoveAt(index);
            }
        }

        public void ContextMenu_AddSeparator()
        {
            ContextMenuCollection.Add(new Separator());
        }

        /// <summary>
        /// The index must be below Count, so this cannot append; use ContextMenu_AddSeparator for
        /// the end.
        /// </summary>
        public void ContextMenu_InsertSeparator(int index)
        {
            if (index >= 0 && index < ContextMenuCollection.Count)
            {
                ContextMenuCollection.Insert(index, new Separator());
            }
        }

        /// <summary>
        /// The icon font is read from application resources under the key GlyphDefaultFont. ItemUid
        /// embeds the command ID, so commandID 42 gives ChangingVarsTable_ContextMenuItem_42, and
        /// two items with the same ID get the same ItemUid.
        /// </summary>
        public void ContextMenu_AddButton(uint commandID, string header, int iconSymbol)
        {
            var checkButtonModel = new MenuItem
            {
                Header = header,
                Command = new WmCommandParams(commandID),
                IconSymbol = char.ConvertFromUtf32(iconSymbol),
                IconFont = (FontFamily)Application.Current.Resources["GlyphDefaultFont"],
                ItemUid = $"ChangingVarsTable_ContextMenuItem_{commandID}"
            };
            ContextMenuCollection.Add(checkButtonModel);
        }

        /// <summary>
        /// Same item as ContextMenu_AddButton, added only when 0 &lt;= index &lt; Count.
        /// </summary>
        public void ContextMenu_InsertButton(int index, uint commandID, string header, int iconSymbol)
        {
            if (index >= 0 && index < ContextMenuCollection.Count)
            {
                var checkButtonModel = new MenuItem
                {
                    Header = header,
                    Command = new WmCommandParams(commandID),
                    IconSymbol = char.ConvertFromUtf32(iconSymbol),
                    IconFont = (FontFamily)Application.Current.Resources["GlyphDefaultFont"],
                    ItemUid = $"ChangingVarsTable_ContextMenuItem_{commandID}"
                };
                ContextMenuCollection.Insert(index, checkButtonModel);
            }
        }

        /// <summary>
        /// Differs from ContextMenu_AddButton only by the RadioButton check style and the initial
        /// IsChecked value.
        /// </summary>
        public void ContextMenu_AddRadioButton(uint commandID, string header, int iconSymbol, bool isChecked)
        {
            var radioButtonModel = new MenuItem
            {
                Command = new WmCommandParams(commandID),
                Header = header,
                IconSymbol = char.ConvertFromUtf32(iconSymbol),
                IconFont = (FontFamily) Application.Current.Resources["GlyphDefaultFont"],
                CheckStyle = MenuItemStyleEnum.RadioButton,
                IsChecked = isChecked,
                ItemUid = $"ChangingVarsTable_ContextMenuItem_{commandID}"
            };
            ContextMenuCollection.Add(radioButtonModel);
        }

        /// <summary>
        /// Same item as ContextMenu_AddRadioButton, inserted only when 0 &lt;= index &lt; Count.
        /// </summary>
        public void ContextMenu_InsertRadioButton(int index, uint commandID, string header, string tooltip, int iconSymbol, bool isChecked)
        {
            if (index >= 0 && index < ContextMenuCollection.Count)
            {
                var radioButtonModel = new MenuItem
                {
                    Command = new WmCommandParams(commandID),
                    Header = header,
                    IconSymbol = char.ConvertFromUtf32(iconSymbol),
                    IconFont = (FontFamily) Application.Current.Resources["GlyphDefaultFont"],
                    CheckStyle = MenuItemStyleEnum.RadioButton,
                    IsChecked = isChecked,
                    ItemUid = $"ChangingVarsTable_ContextMenuItem_{commandID}"
                };
                ContextMenuCollection.Insert(index, radioButtonModel);
            }
        }

        /// <summary>
        /// These IBaseDialogControl members take no action here and return true; this control's own
        /// buttons report to the host through the provider delegates instead.
        /// </summary>
        public virtual bool PositiveButtonClick()
        {
            return true;
        }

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

        /// <summary>
        /// No data is returned through this member; the table contents are held by TableModel.
        /// </summary>
        public virtual object GetData()
        {
            return null;
        }

        /// <summary>
        /// Returns null, so this control names no element to receive focus.
        /// </summary>
        public virtual UIElement GetElementToFocus()
        {
            return null;
        }

        /// <summary>
        /// The parent's notification parameters are accepted and ignored.
        /// </summary>
        public void OnParentNotify(nint wParam, nint lParam)
        {
        }
    }
}
