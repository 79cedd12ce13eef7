/*
 * View model for a roaming mirror-reflection dialog panel, and the bridge between the dialog's
 * view and the code that handles it. The properties hold the bindable state: the tree model, the
 * selected item, the filter, the insert way, the position choices, the result and the window
 * sizes. Setting a property raises PropertyChanged. Twelve "Provider" delegate properties start
 * out pointing at the private Raise methods, each of which forwards to the matching public event,
 * so the view calls a provider and subscribers to that event are notified. For the layout manager,
 * the class supplies an object ID and roaming layout parameters, and ProvideRoamingControl builds
 * the hosting control bound to this model.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using GuiElements.ApplicationModels;
using GuiElements.Common.Models;
using static GuiElements.Dialogs.CustomDialogs.MirrorReflectionDlg;
using GuiElements.Trees;
using GuiThemes;

namespace GuiElements.Common
{
    public class MirrorReflectionWindowModel : BaseModel, ILayoutObjectLateral
    {
        #region Properties
        /// <summary>
        /// Has no default, so it is null until assigned. ProvideRoamingControl copies whatever
        /// delegate is set when it is called, so it must be assigned before that call to reach the
        /// control.
        /// </summary>
        public System.Action CloseButtonClick
        {
            get { return _closeButtonClick; }
            set
            {
                _closeButtonClick = value;
                NotifyPropertyChanged("CloseButtonClick");
            }
        }
        private System.Action _closeButtonClick;

        /// <summary>
        /// The constructor sets this to RaiseCommandExecutedEvent, so calling it raises
        /// CommandExecuted. Assigning a different delegate replaces that forwarding, and
        /// CommandExecuted subscribers are then no longer reached through this provider.
        /// </summary>
        public CommandExecutedDelegate CommandExecutedProvider
        {
            get { return _commandExecutedProvider; }
            set
            {
                _commandExecutedProvider = value;
                NotifyPropertyChanged("CommandExecutedProvider");
            }
        }
        private CommandExecutedDelegate _commandExecutedProvider;

        /// <summary>
        /// Forwards both the command and the button's IStateAware model, so CommandCanExecute
        /// handlers receive the button together with the command it stands for.
        /// </summary>
        public CommandCanExecuteDelegate CommandCanExecuteProvider
        {
            get { return _commandCanExecuteProvider; }
            set
            {
                _commandCanExecuteProvider = value;
                NotifyPropertyChanged("CommandCanExecuteProvider");
            }
        }
        private CommandCanExecuteDelegate _commandCanExecuteProvider;

        /// <summary>
        /// Calling the provider is the path that raises PositionChanged. Setting the Position
        /// property raises only PropertyChanged.
        /// </summary>
        public PositionChangedDelegate PositionChangedProvider
        {
            get { return _positionChangedProvider; }
            set
            {
                _positionChangedProvider = value;
                NotifyPropertyChanged("PositionChangedProvider");
            }
        }
        private PositionChangedDelegate _positionChangedProvider;

        /// <summary>
        /// Calling the provider is the path that raises TreeSelectionChanged. Assigning
        /// SelectedTreeItem raises only PropertyChanged.
        /// </summary>
        public TreeSelectionChangedDelegate TreeSelectionChangedProvider
        {
            get { return _treeSelectionChangedProvider; }
            set
            {
                _treeSelectionChangedProvider = value;
                NotifyPropertyChanged("TreeSelectionChangedProvider");
            }
        }
        private TreeSelectionChangedDelegate _treeSelectionChangedProvider;

        public TreeItemInsertWayChangedDelegate TreeItemInsertWayChangedProvider
        {
            get { return _treeItemInsertWayChangedProvider; }
            set
            {
                _treeItemInsertWayChangedProvider = value;
                NotifyPropertyChanged("TreeItemInsertWayChangedProvider");
            }
        }
        private TreeItemInsertWayChangedDelegate _treeItemInsertWayChangedProvider;

        /// <summary>
        /// Like the other tree-item providers, this passes the affected
        /// MirrorReflectionTreeItemModel straight through to the event of the same name.
        /// </summary>
        public TreeItemOperationResultChangedDelegate TreeItemOperationResultChangedProvider
        {
            get { return _treeItemOperationResultChangedProvider; }
            set
            {
                _treeItemOperationResultChangedProvider = value;
                NotifyPropertyChanged("TreeItemOperationResultChangedProvider");
            }
        }
        private TreeItemOperationResultChangedDelegate _treeItemOperationResultChangedProvider;

        public TreeItemPositionChangedDelegate TreeItemPositionChangedProvider
        {
            get { return _treeItemPositionChangedProvider; }
            set
            {
                _treeItemPositionChangedProvider = value;
                NotifyPropertyChanged("TreeItemPositionChangedProvider");
            }
        }
        private TreeItemPositionChangedDelegate _treeItemPositionChangedProvider;

        public TreeItemPhantomVisibilityChangedDelegate TreeItemPhantomVisibilityChangedProvider
        {
            get { return _treeItemPhantomVisibilityChangedProvider; }
            set
            {
                _treeItemPhantomVisibilityChangedProvider = value;
                NotifyPropertyChanged("TreeItemPhantomVisibilityChangedProvider");
            }
        }
        private TreeItemPhantomVisibilityChangedDelegate _treeItemPhantomVisibilityChangedProvider;

        public TreeItemFileButtonClickDelegate TreeItemFileButtonClickProvider
        {
            get { return _treeItemFileButtonClickProvider; }
            set
            {
                _treeItemFileButtonClickProvider = value;
                NotifyPropertyChanged("TreeItemFileButtonClickProvider");
            }
        }
        private TreeItemFileButtonClickDelegate _treeItemFileButtonClickProvider;

        /// <summary>
        /// The three button providers take no arguments and forward to ChooseObjectsButtonClick,
        /// OkButtonClick and CancelButtonClick respectively.
        /// </summary>
        public ChooseObjectsButtonClickDelegate ChooseObjectsButtonClickProvider
        {
            get { return _chooseObjectsButtonClickProvider; }
            set
            {
                _chooseObjectsButtonClickProvider = value;
                NotifyPropertyChanged("ChooseObjectsButtonClickProvider");
            }
        }
        private ChooseObjectsButtonClickDelegate _chooseObjectsButtonClickProvider;

        public OkButtonClickDelegate OkButtonClickProvider
        {
            get { return _okButtonClickProvider; }
            set
            {
                _okButtonClickProvider = value;
                NotifyPropertyChanged("OkButtonClickProvider");
            }
        }
        private OkButtonClickDelegate _okButtonClickProvider;

        public CancelButtonClickDelegate CancelButtonClickProvider
        {
            get { return _cancelButtonClickProvider; }
            set
            {
                _cancelButtonClickProvider = value;
                NotifyPropertyChanged("CancelButtonClickProvider");
            }
        }
        private CancelButtonClickDelegate _cancelButtonClickProvider;

        /// <summary>
        /// A plain stored value with change notification. Code that must react to a user's
        /// selection listens to TreeSelectionChanged instead.
        /// </summary>
        public MirrorReflectionTreeItemModel SelectedTreeItem
        {
            get { return _selectedTreeItem; }
            set
            {
                _selectedTreeItem = value;
                NotifyPropertyChanged("SelectedTreeItem");
            }
        }
        private MirrorReflectionTreeItemModel _selectedTreeItem;
        
        /// <summary>
        /// Starts as MirrorReflectionComponent.All, set in the constructor.
        /// </summary>
        public MirrorReflectionComponent ComponentFilter
        {
            get { return _componentFilter; }
            set
            {
                _componentFilter = value;
                NotifyPropertyChanged("ComponentFilter");
            }
        }
        private MirrorReflectionComponent _componentFilter;

        /// <summary>
        /// The constructor never sets this, so until it is assigned it holds the enum's zero value.
        /// </summary>
        public MirrorReflectionInsertWay InsertWay
        {
            get { return _insertWay; }
            set
            {
                _insertWay = value;
                NotifyPropertyChanged("InsertWay");
            }
        }
        private MirrorReflectionInsertWay _insertWay;
        
        /// <summary>
        /// Also left unset by the constructor, so it starts at the enum's zero value.
        /// </summary>
        public MirrorReflectionResult OperationResult
        {
            get { return _operationResult; }
            set
            {
                _operationResult = value;
                NotifyPropertyChanged("OperationResult");
            }
        }
        private MirrorReflectionResult _operationResult;
        
        public string Position
        {
            get { return _position; }
            set
            {
                _position = value;
                NotifyPropertyChanged("Position");
            }
        }
        private string _position;
        
        /// <summary>
        /// Starts as an empty collection. Replacing the whole collection raises PropertyChanged,
        /// while adding or removing items is reported only through the collection's own change
        /// events.
        /// </summary>
        public ObservableCollection<string> PositionCollection
        {
            get { return _positionCollection; }
            set
            {
                _positionCollection = value;
                NotifyPropertyChanged("PositionCollection");
            }
        }
        private ObservableCollection<string> _positionCollection;
        
        /// <summary>
        /// Starts as true, as does ChooseObjectsButtonIsVisible below.
        /// </summary>
        public bool PositionIsEnabled
        {
            get { return _positionIsEnabled; }
            set
            {
                _positionIsEnabled = value;
                NotifyPropertyChanged("PositionIsEnabled");
            }
        }
        private bool _positionIsEnabled;

        public bool ChooseObjectsButtonIsVisible
        {
            get { return _chooseObjectsButtonIsVisible; }
            set
            {
                _chooseObjectsButtonIsVisible = value;
                NotifyPropertyChanged("ChooseObjectsButtonIsVisible");
            }
        }
        private bool _chooseObjectsButtonIsVisible;

        /// <summary>
        /// A fresh MirrorReflectionTreeModel is created for each window model. Replacing it
        /// notifies bindings.
        /// </summary>
        public MirrorReflectionTreeModel TreeModel
        {
            get { return _treeModel; }
            set
            {
                _treeModel = value;
                NotifyPropertyChanged("TreeModel");
            }
        }
        private MirrorReflectionTreeModel _treeModel;

        /// <summary>
        /// Starts at 0 until assigned.
        /// </summary>
        public int HelpId
        {
            get { return _helpId; }
            set
            {
                _helpId = value;
                NotifyPropertyChanged("HelpId");
            }
        }
        private int _helpId;

        /// <summary>
        /// The stored value is ScaleHelper.ScaleDefaultValue(value), so the getter returns the
        /// scaled figure and not the one assigned. Reading a size and assigning it back passes it
        /// through the scaling a second time. All six size properties behave this way and start at
        /// 0.
        /// </summary>
        public double MinWidth
        {
            get { return _minWidth; }
            set
            {
                _minWidth = ScaleHelper.ScaleDefaultValue(value);
                NotifyPropertyChanged("MinWidth");
            }
        }
        private double _minWidth;

        public double MaxWidth
        {
            get { return _maxWidth; }
            set
            {
                _maxWidth = ScaleHelper.ScaleDefaultValue(value);
                NotifyPropertyChanged("MaxWidth");
            }
        }
        private double _maxWidth;

        public double Width
        {
            get { return _width; }
            set
            {
                _width = ScaleHelper.ScaleDefaultValue(value);
                NotifyPropertyChanged("Width");
            }
        }
        private double _width;

        public double MinHeight
        {
            get { return _minHeight; }
            set
            {
                _minHeight = ScaleHelper.ScaleDefaultValue(value);
                NotifyPropertyChanged("MinHeight");
            }
        }
        private double _minHeight;

        public double MaxHeight
        {
            get { return _maxHeight; }
            set
            {
                _maxHeight = ScaleHelper.ScaleDefaultValue(value);
                NotifyPropertyChanged("MaxHeight");
            }
        }
        private double _maxHeight;

        public double Height
        {
            get { return _height; }
            set
            {
                _height = ScaleHelper.ScaleDefaultValue(value);
                NotifyPropertyChanged("Height");
            }
        }
        private double _height;
        
        /// <summary>
        /// Unlike the other properties, Header raises no PropertyChanged. It reaches the view only
        /// when ProvideRoamingControl copies it into the new control.
        /// </summary>
        public string Header
        {
            get { return _header; }
            set { _header = value; }
        }
        private string _header;

        /// <summary>
        /// AvailableChanged fires only when the value actually changes, so assigning the current
        /// value again is silent. XmlIgnore keeps the flag out of XML serialization.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public bool IsAvailable
        {
            get { return _isAvailable; }
            set
            {
                if (_isAvailable != value)
                {
                    _isAvailable = value;
                    AvailableChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }
        private bool _isAvailable;

        /// <summary>
        /// Always reports false, and the setter discards any value it is given.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public bool IsCustomAvailability
        {
            get { return false; }
            set { }
        }
        #endregion

        #region Constructors
        public MirrorReflectionWindowModel()
        {
            // Identifies this panel to the layout manager. It is a public settable property, so
            // callers can change it after construction.
            LayoutObjectID = "LOBJ_MirrorReflectionDlg";
            // Places the panel as a roaming window at the right-bottom position, not near the
            // cursor, marked temporary, and with no defined tab index.
            DefaultLayoutParameters = new LayoutParameters
            {
                LayoutDockModern = LayoutDockEnum.Roaming,
                HubIndexModern = 0,
                StrandIndexModern = 0,
                TabIndexModern = LayoutParameters.UndefinedTabIndex,
                RoamingPosition = RoamingPositionEnum.RightBottom,
                CreateNearCursor = false,
                Temporary = true
            };
            // Custom layout starts out equal to the default layout.
            CustomLayoutParameters = DefaultLayoutParameters;

            // Writing the fields directly, not the properties, avoids raising PropertyChanged
            // during construction. It also means every provider works before any caller touches
            // it.
            _commandExecutedProvider = RaiseCommandExecutedEvent;
            _commandCanExecuteProvider = RaiseCommandCanExecuteEvent;
            _positionChangedProvider = RaisePositionChangedEvent;
            _treeSelectionChangedProvider = RaiseTreeSelectionChangedEvent;
            _treeItemInsertWayChangedProvider = RaiseTreeItemInsertWayChangedEvent;
            _treeItemOperationResultChangedProvider = RaiseTreeItemOperationResultChangedEvent;
            _treeItemPositionChangedProvider = RaiseTreeItemPositionChangedEvent;
            _treeItemPhantomVisibilityChangedProvider = RaiseTreeItemPhantomVisibilityChangedEvent;
            _treeItemFileButtonClickProvider = RaiseTreeItemFileButtonClickEvent;
            _chooseObjectsButtonClickProvider = RaiseChooseObjectsButtonClickEvent;
            _okButtonClickProvider = RaiseOkButtonClickEvent;
            _cancelButtonClickProvider = RaiseCancelButtonClickEvent;

            // Header and Position start as empty strings, not null, so bindings and string
            // handling see a value from the start.
            _header = string.Empty;
            _componentFilter = MirrorReflectionComponent.All;
            _position = string.Empty;
            _positionCollection = new ObservableCollection<string>();
            _positionIsEnabled = true;
            _chooseObjectsButtonIsVisible = true;
            _treeModel = new MirrorReflectionTreeModel();
        }
        #endregion

        #region Events
        /// <summary>
        /// Each event is raised only by its Raise method below. The null-conditional invoke makes
        /// raising with no subscribers do nothing.
        /// </summary>
        public event Action<MirrorReflectionDlgCommand> CommandExecuted;
        public event Action<MirrorReflectionDlgCommand, IStateAware> CommandCanExecute;
        public event Action<string> PositionChanged;
        public event Action<MirrorReflectionTreeItemModel> TreeSelectionChanged;
        public event Action<MirrorReflectionTreeItemModel> TreeItemInsertWayChanged;
        public event Action<MirrorReflectionTreeItemModel> TreeItemOperationResultChanged;
        public event Action<MirrorReflectionTreeItemModel> TreeItemPositionChanged;
        public event Action<MirrorReflectionTreeItemModel> TreeItemPhantomVisibilityChanged;
        public event Action<MirrorReflectionTreeItemModel> TreeItemFileButtonClick;
        public event Action ChooseObjectsButtonClick;
        public event Action OkButtonClick;
        public event Action CancelButtonClick;
        #endregion

        #region Methods and functions
        /// <summary>
        /// Each delegate type mirrors the parameter list of the event it feeds, so a Raise method
        /// fits it exactly.
        /// </summary>
        public delegate void CommandExecutedDelegate(MirrorReflectionDlgCommand command);

        public delegate void CommandCanExecuteDelegate(MirrorReflectionDlgCommand command, IStateAware buttonModel);

        public delegate void PositionChangedDelegate(string pos);

        public delegate void TreeSelectionChangedDelegate(MirrorReflectionTreeItemModel treeItem);

        public delegate void TreeItemInsertWayChangedDelegate(MirrorReflectionTreeItemModel treeItem);

        public delegate void TreeItemOperationResultChangedDelegate(MirrorReflectionTreeItemModel treeItem);

        public delegate void TreeItemPositionChangedDelegate(MirrorReflectionTreeItemModel treeItem);

        public delegate void TreeItemPhantomVisibilityChangedDelegate(MirrorReflectionTreeItemModel treeItem);

        public delegate void TreeItemFileButtonClickDelegate(MirrorReflectionTreeItemModel treeItem);

        public delegate void ChooseObjectsButtonClickDelegate();

        public delegate void OkButtonClickDelegate();

        public delegate void CancelButtonClickDelegate();

        /// <summary>
        /// Each Raise method only forwards its arguments to its event. They stay private and are
        /// reachable from outside only through the provider properties.
        /// </summary>
        private void RaiseCommandExecutedEvent(MirrorReflectionDlgCommand command)
        {
            CommandExecuted?.Invoke(command);
        }

        private void RaiseCommandCanExecuteEvent(MirrorReflectionDlgCommand command, IStateAware buttonModel)
        {
            CommandCanExecute?.Invoke(command, buttonModel);
        }

        private void RaisePositionChangedEvent(string pos)
        {
            PositionChanged?.Invoke(pos);
        }

        private void RaiseTreeSelectionChangedEvent(MirrorReflectionTreeItemModel treeItem)
        {
            TreeSelectionChanged?.Invoke(treeItem);
        }

        private void RaiseTreeItemInsertWayChangedEvent(MirrorReflectionTreeItemModel treeItem)
        {
            TreeItemInsertWayChanged?.Invoke(treeItem);
        }
        
        private void RaiseTreeItemOperationResultChangedEvent(MirrorReflectionTreeItemModel treeItem)
        {
            TreeItemOperationResultChanged?.Invoke(treeItem);
        }
        
        private void RaiseTreeItemPositionChangedEvent(MirrorReflectionTreeItemModel treeItem)
        {
            TreeItemPositionChanged?.Invoke(treeItem);
        }
        
        private void RaiseTreeItemPhantomVisibilityChangedEvent(MirrorReflectionTreeItemModel treeItem)
        {
            TreeItemPhantomVisibilityChanged?.Invoke(treeItem);
        }

        private void RaiseTreeItemFileButtonClickEvent(MirrorReflectionTreeItemModel treeItem)
        {
            TreeItemFileButtonClick?.Invoke(treeItem);
        }

        private void RaiseChooseObjectsButtonClickEvent()
        {
            ChooseObjectsButtonClick?.Invoke();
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

        #region ILayoutObject interface
        /// <summary>
        /// Always false, and excluded from XML serialization.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public bool IsSynchronous { get { return false; } }

        /// <summary>
        /// These two visibility hooks do nothing here. They are virtual so that a derived model can
        /// override them.
        /// </summary>
        public virtual void SerializeVisibility(string docType) { }

        public virtual void DeserializeVisibility(string docType) { }

        /// <summary>
        /// Raised from the IsAvailable setter when the value changes.
        /// </summary>
        public event EventHandler AvailableChanged;

        public bool IsBackgroundTab { get; set; }

        public LayoutObjectAdoptionEnum Adoption { get; set; }

        public uint PanelID { get; set; }

        public string Icon { get; set; }

        public object[] ExtendedData { get; set; }

        /// <summary>
        /// Each call creates a new RoamingContentControl whose DataContext is this model, so its
        /// bindings read and write these properties. The header, sizes and close action are
        /// assigned from their values at the moment of the call.
        /// </summary>
        public System.Windows.FrameworkElement ProvideRoamingControl()
        {
            return new RoamingContentControl
            {
                DataContext = this,
                Header = Header,
                MinWidth = MinWidth,
                MaxWidth = MaxWidth,
                Width = Width,
                MinHeight = MinHeight,
                MaxHeight = MaxHeight,
                Height = Height,
                CloseButtonClick = CloseButtonClick
            };
        }
        #endregion

        #region ILayoutObjectLateral interface
        /// <summary>
        /// Assigned in the constructor, and together with the two layout-parameter properties it
        /// satisfies ILayoutObjectLateral.
        /// </summary>
        public string LayoutObjectID { get; set; }

        public LayoutParameters CustomLayoutParameters { get; set; }

        public LayoutParameters DefaultLayoutParameters { get; set; }
        #endregion
    }
}
