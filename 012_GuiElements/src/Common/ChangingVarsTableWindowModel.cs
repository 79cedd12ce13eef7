/*
 * Backs a roaming, temporary layout panel that shows a data table of variables. The layout manager
 * reads its layout identity and parameters and calls ProvideRoamingControl to get a
 * RoamingContentControl whose DataContext is this model. Host code fills the panel through the
 * ToolBar_ and ContextMenu_ methods, which edit two observable collections in place. It also sets
 * the table, flag, help and size properties, and every one of these except Header raises a change
 * notification. Clicks and command queries from the view go out through seven provider delegates.
 * By default each provider forwards to the matching public event, so subscribers receive these
 * calls unless a provider is replaced.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Serialization;
using GuiElements.Commands;
using GuiElements.Common.Models;
using GuiElements.LayoutManager;
using GuiElements.ToolBarElements;
using GuiElements.UIControls.DataTableControl;
using GuiThemes;

namespace GuiElements.Common
{
    public class ChangingVarsTableWindowModel : BaseModel, ILayoutObjectLateral
    {
        #region Delegates
        /// <summary>
        /// Delegate types for the provider properties. Their signatures match the Action events
        /// below, so each private Raise method can serve as the default value of its provider.
        /// </summary>
        public delegate void CommandExecutedDelegate(int command);
        public delegate void CommandCanExecuteDelegate(int command, IStateAware buttonModel);
        public delegate void ToleranceButtonClickDelegate(DoubleCellModel cell);
        public delegate void ButtonCellClickDelegate(ButtonCellModel cell);
        public delegate void ApplyButtonClickDelegate();
        public delegate void OkButtonClickDelegate();
        public delegate void CancelButtonClickDelegate();
        #endregion

        #region Events
        /// <summary>
        /// Public events fired by the Raise methods. Each Raise method uses a null-conditional
        /// invoke, so a call with no subscriber does nothing.
        /// </summary>
        public event Action<int> CommandExecuted;
        public event Action<int, IStateAware> CommandCanExecute;
        public event Action<DoubleCellModel> ToleranceButtonClick;
        public event Action<ButtonCellModel> ButtonCellClick;
        public event Action ApplyButtonClick;
        public event Action OkButtonClick;
        public event Action CancelButtonClick;
        #endregion

        #region ILayoutObject
        /// <summary>
        /// Raised by the IsAvailable setter only when the value really changes, with this model as
        /// sender and EventArgs.Empty as arguments.
        /// </summary>
        public event EventHandler AvailableChanged;
        #endregion

        #region Members
        /// <summary>
        /// Provider fields. The constructor points each one at its Raise method, and the public
        /// provider properties read and replace them.
        /// </summary>
        private CommandExecutedDelegate _commandExecutedProvider;
        private CommandCanExecuteDelegate _commandCanExecuteProvider;
        private ToleranceButtonClickDelegate _toleranceButtonClickProvider;
        private ButtonCellClickDelegate _buttonCellClickProvider;
        private ApplyButtonClickDelegate _applyButtonClickProvider;
        private OkButtonClickDelegate _okButtonClickProvider;
        private CancelButtonClickDelegate _cancelButtonClickProvider;

        /// <summary>
        /// Backing fields for bound display state. The constructor sets setting-values on,
        /// tolerances off, an empty DataTableModel and help id 0.
        /// </summary>
        private bool _settingVariablesValues;
        private bool _showTolerances;
        private DataTableModel _tableModel;
        private int _helpId;

        /// <summary>
        /// Size fields hold values already passed through ScaleHelper.ScaleDefaultValue by their
        /// setters. They stay at 0 until they are assigned.
        /// </summary>
        private double _minWidth;
        private double _maxWidth;
        private double _width;
        private double _minHeight;
        private double _maxHeight;
        private double _height;
        private string _header;
        private bool _isAvailable;
        /// <summary>
        /// Close callback handed to each RoamingContentControl that ProvideRoamingControl builds.
        /// </summary>
        private Action _closeButtonClick;
        #endregion
        public ChangingVarsTableWindowModel()
        {
            // Fixed layout identity. The defaults place the panel as a roaming window at the
            // right-bottom, not near the cursor, and mark it temporary.
            LayoutObjectID = "LOBJ_ChangingVarsTableDlg";
            DefaultLayoutParameters = new LayoutParameters()
            {
                LayoutDockModern = LayoutDockEnum.Roaming,
                HubIndexModern = 0,
                StrandIndexModern = 0,
                TabIndexModern = LayoutParameters.UndefinedTabIndex,
                RoamingPosition = RoamingPositionEnum.RightBottom,
                CreateNearCursor = false,
                Temporary = true,
            };
            // Custom parameters start equal to the defaults until something assigns its own.
            CustomLayoutParameters = DefaultLayoutParameters;

            ToolBarCollection = new ObservableCollection<ToolBarElementModel>();

            ContextMenuCollection = new ObservableCollection<MenuItem>();

            // Because each provider is wired to its Raise method, calls made through a provider
            // surface as events by default. Replacing a provider through its property sends those
            // calls to the new delegate instead of to the event.
            _commandExecutedProvider = RaiseCommandExecutedEvent;
            _commandCanExecuteProvider = RaiseCommandCanExecuteEvent;
            _toleranceButtonClickProvider = RaiseToleranceButtonClickEvent;
            _buttonCellClickProvider = RaiseButtonCellClickEvent;
            _applyButtonClickProvider = RaiseApplyButtonClickEvent;
            _okButtonClickProvider = RaiseOkButtonClickEvent;
            _cancelButtonClickProvider = RaiseCancelButtonClickEvent;

            // Header starts as an empty string, not null.
            _header = string.Empty;

            _settingVariablesValues = true;
            _showTolerances = false;
            _tableModel = new DataTableModel();
            _helpId = 0;
        }
        #region ILayoutObject Interface

        public string LayoutObjectID { get; set; }

        /// <summary>
        /// Настройки положения и внешнего вида ILayoutObject.
        /// </summary>
        public LayoutParameters CustomLayoutParameters { get; set; }

        /// <summary>
        /// Параметры по умолчанию настройки положения и внешнего вида ILayoutObject.
        /// </summary>
        public LayoutParameters DefaultLayoutParameters { get; set; }

        /// <summary>
        /// Признак доступности окна в текущем состоянии программы. 
        /// </summary>
        [XmlIgnore]
        public bool IsAvailable
        {
            get
            {
                return _isAvailable;
            }
            set
            {
                // Equality guard: setting the same value again raises nothing. For example, false,
                // then true, then true raises AvailableChanged once.
                if (_isAvailable != value)
                {
                    _isAvailable = value;
                    AvailableChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        [XmlIgnore]
        public bool IsCustomAvailability
        {
            get
            {
                // Custom availability is fixed: the getter always returns false and the setter
                // discards whatever is assigned.
                return false;
            }
            set
            {
            }
        }

        /// <summary>
        /// Always reports false, and is kept out of XML serialization like the other availability
        /// flags.
        /// </summary>
        [XmlIgnore]
        public bool IsSynchronous => false;

        /// <summary>
        /// Возвращает UIElement, содержащий роуминговое окно.
        /// </summary>
        public System.Windows.FrameworkElement ProvideRoamingControl()
        {
            // Builds a new control on each call. The header, the close callback and the six
            // already-scaled size values are copied from the model at this moment, and the
            // control's DataContext is this model.
            return new RoamingContentControl()
            {
                DataContext = this,
                Header = Header,
                MinWidth = MinWidth,
                MaxWidth = MaxWidth,
                Width = Width,
                MinHeight = MinHeight,
                MaxHeight = MaxHeight,
                Height = Height,
                CloseButtonClick = CloseButtonClick,
            };
        }

        /// <summary>
        /// Кэширует в XML свойства, отвечающие за видимость объекта и не включённые в LayoutParameters.
        /// В объекте, для которого эти свойства имеют значения по умолчанию, рекомендуется специализированная реализация. 
        /// </summary>
        public virtual void SerializeVisibility(string docType)
        {
            // нет переменных
        }
        /// <summary>
        /// Возвращает в объект свойства, считанные из XML и предназначенные для кэширования информации об отображении объекта.
        /// В объекте, для которого эти свойства имеют значения по умолчанию, рекомендуется специализированная реализация. 
        /// </summary>
        public virtual void DeserializeVisibility(string docType)
        {
            // нет переменных
        }

        /// <summary>
        /// Истина, если данная закладка фоновая.
        /// </summary>
        public bool IsBackgroundTab { get; set; }

        /// <summary>
        /// Показывает, как и с кем адаптирована закладка из LayoutDocument.
        /// </summary>
        public LayoutObjectAdoptionEnum Adoption { get; set; }

        /// <summary>
        /// Неизменяемый внутренний идентификатор панели в закладке из LayoutDocument, ассоциированной с этим объектом.
        /// </summary>
        public uint PanelID { get; set; }

        /// <summary>
        /// Значок объекта.
        /// </summary>
        public string Icon { get; set; }

        /// <summary>
        /// Расширеннная информация, необходимая закладке из LayoutDocument, ассоциированной с этим объектом, для корректного сохранения
        /// рабочей области. Значение поля должно быть сериализуемым.
        /// </summary>
        public object[] ExtendedData { get; set; }
        #endregion
        #region ILayoutObjectLateral Interface

        public string Header
        {
            get
            {
                return _header;
            }
            set
            {
                // Stored without a change notification. A new header shows up in roaming controls
                // created by later ProvideRoamingControl calls.
                _header = value;
            }
        }

        public Action CloseButtonClick
        {
            get
            {
                return _closeButtonClick;
            }
            set
            {
                // Notifies listeners of the new callback. A control already built by
                // ProvideRoamingControl keeps the delegate it was given when it was created.
                _closeButtonClick = value;
                NotifyPropertyChanged(nameof(CloseButtonClick));
            }
        }
        #endregion
        #region Event invocators
        /// <summary>
        /// Each invocator forwards its arguments unchanged to the matching event. Each is also the
        /// initial value of the matching provider.
        /// </summary>
        private void RaiseCommandExecutedEvent(int command)
        {
            CommandExecuted?.Invoke(command);
        }
        private void RaiseCommandCanExecuteEvent(int command, IStateAware buttonModel)
        {
            CommandCanExecute?.Invoke(command, buttonModel);
        }
        private void RaiseToleranceButtonClickEvent(DoubleCellModel cell)
        {
            ToleranceButtonClick?.Invoke(cell);
        }
        private void RaiseButtonCellClickEvent(ButtonCellModel cell)
        {
            ButtonCellClick?.Invoke(cell);
        }
        private void RaiseApplyButtonClickEvent()
        {
            ApplyButtonClick?.Invoke();
        }
        private void RaiseOkButtonClickEvent()
        {
            OkButtonClick?.Invoke();
        }
        private void RaiseCancelButtonClickEvent()
        {
            CancelButtonClick?.Invoke();
        }
        #endregion

        #region Properties
        /// <summary>
        /// Provider setters notify so that a bound view picks up the replaced delegate. The Raise
        /// methods are private, so code that replaces a provider must read and keep the old value
        /// if it wants to restore event forwarding later.
        /// </summary>
        public CommandExecutedDelegate CommandExecutedProvider
        {
            get
            {
                return _commandExecutedProvider;
            }
            set
            {
                _commandExecutedProvider = value;
                NotifyPropertyChanged(nameof(CommandExecutedProvider));
            }
        }
        public CommandCanExecuteDelegate CommandCanExecuteProvider
        {
            get
            {
                return _commandCanExecuteProvider;
            }
            set
            {
                _commandCanExecuteProvider = value;
                NotifyPropertyChanged(nameof(CommandCanExecuteProvider));
            }
        }
        public ToleranceButtonClickDelegate ToleranceButtonClickProvider
        {
            get
            {
                return _toleranceButtonClickProvider;
            }
            set
            {
                _toleranceButtonClickProvider = value;
                NotifyPropertyChanged(nameof(ToleranceButtonClickProvider));
            }
        }
        public ButtonCellClickDelegate ButtonCellClickProvider
        {
            get
            {
                return _buttonCellClickProvider;
            }
            set
            {
                _buttonCellClickProvider = value;
                NotifyPropertyChanged(nameof(ButtonCellClickProvider));
            }
        }
        public ApplyButtonClickDelegate ApplyButtonClickProvider
        {
            get
            {
                return _applyButtonClickProvider;
            }
            set
            {
                _applyButtonClickProvider = value;
                NotifyPropertyChanged(nameof(ApplyButtonClickProvider));
            }
        }
        public OkButtonClickDelegate OkButtonClickProvider
        {
            get
            {
                return _okButtonClickProvider;
            }
            set
            {
                _okButtonClickProvider = value;
                NotifyPropertyChanged(nameof(OkButtonClickProvider));
            }
        }
        public CancelButtonClickDelegate CancelButtonClickProvider
        {
            get
            {
                return _cancelButtonClickProvider;
            }
            set
            {
                _cancelButtonClickProvider = value;
                NotifyPropertyChanged(nameof(CancelButtonClickProvider));
            }
        }
        #endregion
        #region ToolBar Manipulators
        /// <summary>
        /// Toolbar methods act directly on ToolBarCollection, so an observing view is told of each
        /// change. Clear raises a single reset notification.
        /// </summary>
        public void ToolBar_Clear()
        {
            ToolBarCollection.Clear();
        }
        public void ToolBar_RemoveElementAt(int index)
        {
            // Out-of-range indexes are ignored instead of throwing. With 3 elements, index 3 or -1
            // does nothing.
            if (index >= 0 && index < ToolBarCollection.Count)
            {
                ToolBarCollection.RemoveAt(index);
            }
        }
        public void ToolBar_AddSeparator()
        {
            // A bare ToolBarElementModel is used as the separator entry.
            ToolBarCollection.Add(new ToolBarElementModel());
        }
        public void ToolBar_InsertSeparator(int index)
        {
            // Insert accepts only indexes 0 through Count-1. With 3 elements, index 3 is ignored,
            // so adding at the end has to go through the Add methods.
            if (index >= 0 && index < ToolBarCollection.Count)
            {
                ToolBarCollection.Insert(index, new ToolBarElementModel());
            }
        }
        /// <summary>
        /// Each button wraps the command id in WmCommandParams and builds its tooltip from the text
        /// alone. char.ConvertFromUtf32 turns iconSymbol into a one- or two-char string, where a
        /// code point above 0xFFFF yields a surrogate pair. It throws ArgumentOutOfRangeException
        /// for a value that is not a valid code point, such as a surrogate.
        /// </summary>
        public void ToolBar_AddPushButton(uint commandID, string tooltip, int iconSymbol)
        {
            // This is the only toolbar method that sets IsHeaderVisible to true. Every insert
            // method and the check and radio add methods set it to false.
            ToolBarCollection.Add(new ToolBarButtonModel()
            {
                Command = new WmCommandParams(commandID),
                ToolTipDefinition = new ToolTipDefinition(tooltip, null, null),
                IconSymbol = char.ConvertFromUtf32(iconSymbol),
                IsHeaderVisible = true,
                ButtonType = UIControls.ButtonTypeEnum.Push,
            });
        }
        public void ToolBar_InsertPushButton(int index, uint commandID, string tooltip, int iconSymbol)
        {
            if (index >= 0 && index < ToolBarCollection.Count)
            {
                ToolBarCollection.Insert(index, new ToolBarButtonModel()
                {
                    Command = new WmCommandParams(commandID),
                    ToolTipDefinition = new ToolTipDefinition(tooltip, null, null),
                    IconSymbol = char.ConvertFromUtf32(iconSymbol),
                    IsHeaderVisible = false,
                    ButtonType = UIControls.ButtonTypeEnum.Push,
                });
            }
        }
        /// <summary>
        /// Check and radio entries differ from push entries only in ButtonType and in the initial
        /// IsChecked value taken from the caller.
        /// </summary>
        public void ToolBar_AddCheckButton(uint commandID, string tooltip, int iconSymbol, bool isChecked)
        {
            ToolBarCollection.Add(new ToolBarButtonModel()
            {
                Command = new WmCommandParams(commandID),
                ToolTipDefinition = new ToolTipDefinition(tooltip, null, null),
                IconSymbol = char.ConvertFromUtf32(iconSymbol),
                IsHeaderVisible = false,
                ButtonType = UIControls.ButtonTypeEnum.Check,
                IsChecked = isChecked,
            });
        }
        public void ToolBar_InsertCheckButton(int index, uint commandID, string tooltip, int iconSymbol, bool isChecked)
        {
            if (index >= 0 && index < ToolBarCollection.Count)
            {
                ToolBarCollection.Insert(index, new ToolBarButtonModel()
                {
                    Command = new WmCommandParams(commandID),
                    ToolTipDefinition = new ToolTipDefinition(tooltip, null, null),
                    IconSymbol = char.ConvertFromUtf32(iconSymbol),
                    IsHeaderVisible = false,
                    ButtonType = UIControls.ButtonTypeEnum.Check,
                    IsChecked = isChecked,
                });
            }
        }
        /// <summary>
        /// Radio entries carry only ButtonType.Radio and their initial check state. Nothing here
        /// groups them or clears other radio entries when one is checked.
        /// </summary>
        public void ToolBar_AddRadioButton(uint commandID, string tooltip, int iconSymbol, bool isChecked)
        {
            ToolBarCollection.Add(new ToolBarButtonModel()
            {
                Command = new WmCommandParams(commandID),
                ToolTipDefinition = new ToolTipDefinition(tooltip, null, null),
                IconSymbol = char.ConvertFromUtf32(iconSymbol),
                IsHeaderVisible = false,
                ButtonType = UIControls.ButtonTypeEnum.Radio,
                IsChecked = isChecked,
            });
        }
        public void ToolBar_InsertRadioButton(int index, uint commandID, string tooltip, int iconSymbol, bool isChecked)
        {
            if (index >= 0 && index < ToolBarCollection.Count)
            {
                ToolBarCollection.Insert(index, new ToolBarButtonModel()
                {
                    Command = new WmCommandParams(commandID),
                    ToolTipDefinition = new ToolTipDefinition(tooltip, null, null),
                    IconSymbol = char.ConvertFromUtf32(iconSymbol),
                    IsHeaderVisible = false,
                    ButtonType = UIControls.ButtonTypeEnum.Radio,
                    IsChecked = isChecked,
                });
            }
        }

        /// <summary>
        /// The setter is private, so the collection made in the constructor stays for the model's
        /// whole life and views bound to it stay attached across edits.
        /// </summary>
        public ObservableCollection<ToolBarElementModel> ToolBarCollection { get; private set; }
        #endregion
        #region ContextMenu Manipulators
        /// <summary>
        /// Context menu methods follow the toolbar rules: out-of-range indexes are ignored, Add
        /// appends, and Insert accepts only 0 through Count-1.
        /// </summary>
        public void ContextMenu_Clear()
        {
            ContextMenuCollection.Clear();
        }
        public void ContextMenu_RemoveElementAt(int index)
        {
            if (index >= 0 && index < ContextMenuCollection.Count)
            {
                ContextMenuCollection.RemoveAt(index);
            }
        }
        public void ContextMenu_AddSeparator()
        {
            // Menu separators use the Separator type rather than a bare element model.
            ContextMenuCollection.Add(new Separator());
        }
        public void ContextMenu_InsertSeparator(int index)
        {
            if (index >= 0 && index < ContextMenuCollection.Count)
            {
                ContextMenuCollection.Insert(index, new Separator());
            }
        }
        public void ContextMenu_AddButton(uint commandID, string header, int iconSymbol)
        {
            // Menu items take their icon font from
            // Application.Current.Resources["GlyphDefaultFont"], so these methods need a running
            // WPF Application. A missing key gives a null font. ItemUid is built from the command
            // id, so command 42 gives ChangingVarsTable_ContextMenuItem_42, and two items bound to
            // the same command share one uid.
            ContextMenuCollection.Add(new MenuItem()
            {
                Header = header,
                Command = new WmCommandParams(commandID),
                IconSymbol = char.ConvertFromUtf32(iconSymbol),
                IconFont = (System.Windows.Media.FontFamily)(System.Windows.Application.Current.Resources["GlyphDefaultFont"]),
                ItemUid = $"ChangingVarsTable_ContextMenuItem_{commandID}",
            });
        }
        public void ContextMenu_InsertButton(int index, uint commandID, string header, int iconSymbol)
        {
            if (index >= 0 && index < ContextMenuCollection.Count)
            {
                ContextMenuCollection.Insert(index, new MenuItem()
                {
                    Header = header,
                    Command = new WmCommandParams(commandID),
                    IconSymbol = char.ConvertFromUtf32(iconSymbol),
                    IconFont = (System.Windows.Media.FontFamily)(System.Windows.Application.Current.Resources["GlyphDefaultFont"]),
                    ItemUid = $"ChangingVarsTable_ContextMenuItem_{commandID}",
                });
            }
        }
        public void ContextMenu_AddRadioButton(uint commandID, string header, int iconSymbol, bool isChecked)
        {
            ContextMenuCollection.Add(new MenuItem()
            {
                Command = new WmCommandParams(commandID),
                Header = header,
                IconSymbol = char.ConvertFromUtf32(iconSymbol),
                IconFont = (System.Windows.Media.FontFamily)(System.Windows.Application.Current.Resources["GlyphDefaultFont"]),
                CheckStyle = MenuItemStyleEnum.RadioButton,
                IsChecked = isChecked,
                ItemUid = $"ChangingVarsTable_ContextMenuItem_{commandID}",
            });
        }
        public void ContextMenu_InsertRadioButton(int index, uint commandID, string header, string tooltip, int iconSymbol, bool isChecked)
        {
            if (index >= 0 && index < ContextMenuCollection.Count)
            {
                ContextMenuCollection.Insert(index, new MenuItem()
                {
                    Command = new WmCommandParams(commandID),
                    Header = header,
                    IconSymbol = char.ConvertFromUtf32(iconSymbol),
                    IconFont = (System.Windows.Media.FontFamily)(System.Windows.Application.Current.Resources["GlyphDefaultFont"]),
                    CheckStyle = MenuItemStyleEnum.RadioButton,
                    IsChecked = isChecked,
                    ItemUid = $"ChangingVarsTable_ContextMenuItem_{commandID}",
                });
            }
        }

        public ObservableCollection<MenuItem> ContextMenuCollection { get; private set; }
        #endregion
        /// <summary>
        /// Each set notifies, even when the value has not changed.
        /// </summary>
        public bool SettingVariablesValues
        {
            get
            {
                return _settingVariablesValues;
            }
            set
            {
                _settingVariablesValues = value;
                NotifyPropertyChanged(nameof(SettingVariablesValues));
            }
        }
        public bool ShowTolerances
        {
            get
            {
                return _showTolerances;
            }
            set
            {
                _showTolerances = value;
                NotifyPropertyChanged(nameof(ShowTolerances));
            }
        }
        /// <summary>
        /// Replacing TableModel swaps in a whole new table object, and the notification lets the
        /// view move to the new instance. The constructor guarantees a non-null starting table.
        /// </summary>
        public DataTableModel TableModel
        {
            get
            {
                return _tableModel;
            }
            set
            {
                _tableModel = value;
                NotifyPropertyChanged(nameof(TableModel));
            }
        }
        public int HelpId
        {
            get
            {
                return _helpId;
            }
            set
            {
                _helpId = value;
                NotifyPropertyChanged(nameof(HelpId));
            }
        }

        public double MinWidth
        {
            get
            {
                return _minWidth;
            }
            set
            {
                // Stored scaled: the getter returns ScaleHelper.ScaleDefaultValue(value), not the
                // raw input. So reading a size and writing it back applies the scaling a second
                // time.
                _minWidth = ScaleHelper.ScaleDefaultValue(value);
                NotifyPropertyChanged(nameof(MinWidth));
            }
        }

        public double MaxWidth
        {
            get
            {
                return _maxWidth;
            }
            set
            {
                _maxWidth = ScaleHelper.ScaleDefaultValue(value);
                NotifyPropertyChanged(nameof(MaxWidth));
            }
        }

        public double Width
        {
            get
            {
                return _width;
            }
            set
            {
                _width = ScaleHelper.ScaleDefaultValue(value);
                NotifyPropertyChanged(nameof(Width));
            }
        }

        public double MinHeight
        {
            get
            {
                return _minHeight;
            }
            set
            {
                _minHeight = ScaleHelper.ScaleDefaultValue(value);
                NotifyPropertyChanged(nameof(MinHeight));
            }
        }

        public double MaxHeight
        {
            get
            {
                return _maxHeight;
            }
            set
            {
                _maxHeight = ScaleHelper.ScaleDefaultValue(value);
                NotifyPropertyChanged(nameof(MaxHeight));
            }
        }

        public double Height
        {
            get
            {
                return _height;
            }
            set
            {
                // Same scaling as the other five sizes. ProvideRoamingControl passes these stored,
                // scaled values to each control it builds.
                _height = ScaleHelper.ScaleDefaultValue(value);
                NotifyPropertyChanged(nameof(Height));
            }
        }
    }
}
