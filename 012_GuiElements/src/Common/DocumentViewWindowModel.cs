/*
 * Holds the state behind a document view window that the layout system shows as a roaming panel:
 * its header, scaled size limits, a tree model and a toolbar of command buttons. The layout side
 * reads LayoutObjectID and the layout parameters, and calls ProvideRoamingControl to get a content
 * control whose DataContext is this model. Toolbar buttons are built from command descriptions
 * looked up in ResourcesManager and appended to one QuickPanelModel created in the constructor.
 * Command execution and can-execute checks go through two replaceable provider delegates, which by
 * default forward to the CommandExecuted and CommandCanExecute events.
 */
using System;
using System.Windows;
using GuiElements.ControlHost;
using GuiElements.Panels;
using GuiElements.ApplicationModels;
using GuiElements.Common.Models;
using GuiElements.Commands;
using GuiElements.Docking;
using GuiResources;
using GuiThemes;
using System.Xml.Serialization;
using GuiElements.UIControls;
using GuiElements.Localization.Provider;
using GuiElements.Properties;
using GuiElements.ToolBarElements;
using GuiElements.Localization;
using GuiUtils.Debug;

namespace GuiElements.Common
{
	using Utils = GuiElements.Localization.Provider.Utils;
	// Модель отображения окна документа.
	public class DocumentViewWindowModel : BaseModel, ILayoutObjectLateral
	{
        /// <summary>
        /// Plain public fields set by callers; this class stores them but never invokes them
        /// itself.
        /// </summary>
        public ControlHost.CreateControlDelegate CreateCallBack;
        public ControlHost.DestroyControlDelegate<IntPtr> DestroyCallBack;

        public event Action<int> CommandExecuted;
        /// <summary>
        /// Delegate types for the two provider properties; they have the same shapes as the Action
        /// types of the matching events.
        /// </summary>
        public delegate void CommandExecutedDelegate(int command);
        public event Action<IStateAware> CommandCanExecute;
        public delegate void CommandCanExecuteDelegate(IStateAware buttonModel);

        private string _header;
        private bool _isAvailable;
        private Double _minWidth;
        private Double _maxWidth;
        private Double _width;
        private Double _minHeight;
        private Double _maxHeight;
        private Double _height;
        private BaseTreeModel _treeModel;
        private QuickPanelModel _toolbarModel;
        /// <summary>
        /// The constructor points these at the private raise methods; a caller that replaces a
        /// provider stops the matching event from being raised through it.
        /// </summary>
        private CommandExecutedDelegate _commandExecutedProvider = null;
        private CommandCanExecuteDelegate _commandCanExecuteProvider = null;

        private Action _closeButtonClick;
        #region Constructor & finalizer
		public DocumentViewWindowModel() : base()
		{
            // The defaults place the window in the roaming layer at the right-bottom position, not
            // near the cursor, and mark it Temporary.
            LayoutObjectID = "LOBJ_DocumentViewDlg";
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

            // Custom parameters start equal to the defaults, so a layout with no customization
            // uses the same placement.
            this.CustomLayoutParameters = this.DefaultLayoutParameters;

            // Created once here; ToolbarModel has no setter, so every add, clear and inflate call
            // below works on this same instance.
            _toolbarModel = new QuickPanelModel();

            // This wiring connects the provider delegates to the public events; without it,
            // invoking a provider would hit a null delegate.
            this._commandExecutedProvider = this.RaiseCommandExecutedEvent;
            this._commandCanExecuteProvider = this.RaiseCommandCanExecuteEvent;
        }
		#endregion
        #region LayoutObject implementation
        public event EventHandler AvailableChanged;

        #region ILayoutObject implementation
        public string LayoutObjectID { get; set; }
        public LayoutParameters CustomLayoutParameters { get; set; }
        public LayoutParameters DefaultLayoutParameters { get; set; }
        [XmlIgnore]
        public bool IsAvailable
        {
            get
            {
                return _isAvailable;
            }
            set
            {
                // AvailableChanged fires only on an actual change, so setting the same value twice
                // fires once; this setter raises no PropertyChanged.
                if (_isAvailable != value)
                {
                    _isAvailable = value;
                    AvailableChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Always reports false and discards assignments, so availability is never treated as
        /// custom for this window.
        /// </summary>
        [XmlIgnore]
        public bool IsCustomAvailability
        {
            get
            {
                return false;
            }
            set
            {
            }
        }
        /// <summary>
        /// Always false; there is no setter.
        /// </summary>
        [XmlIgnore]
        public bool IsSynchronous
        {
            get
            {
                return false;
            }
        }
        public FrameworkElement ProvideRoamingControl()
        {
            // Copies header and sizes as they are at call time; this method does not push later
            // property changes into the returned control. The close button is collapsed.
            return new RoamingContentControl
            {
                DataContext = this,
                Header = this.Header,
                MinWidth = this.MinWidth,
                MaxWidth = this.MaxWidth,
                Width = this.Width,
                MinHeight = this.MinHeight,
                MaxHeight = this.MaxHeight,
                Height = this.Height,
                CloseVisibility = Visibility.Collapsed
            };
        }

        public virtual void SerializeVisibility(string docType)
        {
            // Не требуется
        }
        public virtual void DeserializeVisibility(string docType)
        {
            // Не требуется
        }
        #endregion

        #region ILayoutObjectLateral implementation
        /// <summary>
        /// Always false; assignments, such as Decouple setting it to false after undocking, are
        /// ignored.
        /// </summary>
        public bool IsBackgroundTab
        {
            get
            {
                return false;
            }
            set
            {
            }
        }
        public LayoutObjectAdoptionEnum Adoption { get; set; }
        public uint PanelID { get; set; }
        public object[] ExtendedData { get; set; }
        #endregion
        #endregion

        #region Public properties
        public string Header
        {
            get
            {
                return _header;
            }
            // Unlike the size setters, assigning Header raises no change notification.
            set
            {
                _header = value;
            }
        }
        public string Icon { get; set; }
        /// <summary>
        /// The setter stores the value after ScaleHelper.ScaleDefaultValue, not the raw input, so
        /// the getter returns the scaled figure; the same holds for the other five size properties.
        /// </summary>
        public Double MinWidth
        {
            get { return this._minWidth; }
            set { this._minWidth = ScaleHelper.ScaleDefaultValue(value); base.NotifyPropertyChanged("MinWidth"); }
        }
        public Double MaxWidth
        {
            get { return this._maxWidth; }
            set { this._maxWidth = ScaleHelper.ScaleDefaultValue(value); base.NotifyPropertyChanged("MaxWidth"); }
        }
        public Double Width
        {
            get { return this._width; }
            set { this._width = ScaleHelper.ScaleDefaultValue(value); base.NotifyPropertyChanged("Width"); }
        }
        public Double MinHeight
        {
            get { return this._minHeight; }
            set { this._minHeight = ScaleHelper.ScaleDefaultValue(value); base.NotifyPropertyChanged("MinHeight"); }
        }
        public Double MaxHeight
        {
            get { return this._maxHeight; }
            set { this._maxHeight = ScaleHelper.ScaleDefaultValue(value); base.NotifyPropertyChanged("MaxHeight"); }
        }
        public Double Height
        {
            get { return this._height; }
            set { this._height = ScaleHelper.ScaleDefaultValue(value); base.NotifyPropertyChanged("Height"); }
        }
        public Action CloseButtonClick
        {
            get { return this._closeButtonClick; }
            set { this._closeButtonClick = value; base.NotifyPropertyChanged("CloseButtonClick"); }
        }
        
        /// <summary>
        /// Replacing the provider diverts command execution away from CommandExecuted, which only
        /// the default provider raises.
        /// </summary>
        public CommandExecutedDelegate CommandExecutedProvider
        {
            get { return this._commandExecutedProvider; }
            set { this._commandExecutedProvider = value; base.NotifyPropertyChanged("CommandExecutedProvider"); }
        }

        public CommandCanExecuteDelegate CommandCanExecuteProvider
        {
            get { return this._commandCanExecuteProvider; }
            set { this._commandCanExecuteProvider = value; base.NotifyPropertyChanged("CommandCanExecuteProvider"); }
        }

        public BaseTreeModel TreeModel
        {
            get { return this._treeModel; }
            set { this._treeModel = value; base.NotifyPropertyChanged("TreeModel"); }
        }
        /// <summary>
        /// Default execution provider: forwards the command id to CommandExecuted subscribers and
        /// does nothing when there are none.
        /// </summary>
        private void RaiseCommandExecutedEvent(int command)
        {
            if (CommandExecuted != null)
            {
                CommandExecuted(command);
            }
        }

        /// <summary>
        /// Default can-execute provider: passes the button model to CommandCanExecute subscribers,
        /// or does nothing without subscribers.
        /// </summary>
        private void RaiseCommandCanExecuteEvent(IStateAware buttonModel)
        {
            if (CommandCanExecute != null)
            {
                CommandCanExecute(buttonModel);
            }
        }

        public QuickPanelModel ToolbarModel
        {
            get
            {
                return _toolbarModel;
            }
        }

        /// <summary>
        /// Fills the existing toolbar model from the resource identified by id, so bindings to
        /// ToolbarModel see the result without a property change.
        /// </summary>
        public void InflateToolbar(string id)
        {
            ResourcesManager.InflateQuickPanelModel(_toolbarModel, id);
        }

        /// <summary>
        /// Looks the command up by id and appends a push button carrying its real command id, its
        /// icon and its localized header as the tooltip; an unknown id yields a null description,
        /// and then nothing is added and nothing is reported.
        /// </summary>
        public void AddToolbarPushButton(string cmdId)
        {
            CommandDescription cmdDesc = ResourcesManager.ResourcesData.GetCommand(cmdId);

            if (cmdDesc != null)
            {
                _toolbarModel.Add(new ToolBarButtonModel()
                {
                    Command = new WmCommandParams(cmdDesc.RealCommandId),
                    IconSymbol = cmdDesc.IconSymbol,
                    ToolTipDefinition = new ToolTipDefinition(Utils.LocText(cmdDesc.Header, "Braverio"), null, null),
                    ButtonType = ButtonTypeEnum.Push
                });
            }
        }

        /// <summary>
        /// Same lookup and button fields as AddToolbarPushButton; only ButtonType differs (Check
        /// instead of Push).
        /// </summary>
        public void AddToolbarCheckButton(string cmdId)
        {
            CommandDescription cmdDesc = ResourcesManager.ResourcesData.GetCommand(cmdId);

            if (cmdDesc != null)
            {
                _toolbarModel.Add(new ToolBarButtonModel()
                {
                    Command = new WmCommandParams(cmdDesc.RealCommandId),
                    IconSymbol = cmdDesc.IconSymbol,
                    ToolTipDefinition = new ToolTipDefinition(Utils.LocText(cmdDesc.Header, "Braverio"), null, null),
                    ButtonType = ButtonTypeEnum.Check
                });
            }
        }
        
        /// <summary>
        /// Removes every button, including those added by InflateToolbar.
        /// </summary>
        public void ClearToolbar()
        {
            _toolbarModel.Clear();
        }
        #endregion
    }
}
