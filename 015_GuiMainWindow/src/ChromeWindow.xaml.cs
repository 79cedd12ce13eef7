/*
 * Code-behind for the main application window. It binds the window to its template parts in
 * OnApplyTemplate, toggles the window's enabled state when an overlay is active, and hosts a
 * native MDI child area and a document preview through the context presenter. It also finds the
 * command behind the button or menu item under the mouse so help can be shown for it. For test
 * runs it forwards file, key, work-area and snapshot actions to the Recorder, and pulls open and
 * save actions back from the Player. The constructor wires the window lifecycle, and
 * OnApplyTemplate must run before any method that uses the template parts.
 */
namespace GuiMainWindow {
	using System;
	using System.Collections.Generic;
	using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Interop;
    using System.Windows.Media;
    using System.Windows.Threading;
    using GuiElements;
    using GuiElements.Commands;
    using GuiElements.Common;
    using GuiElements.Common.Models;
    using GuiElements.Common.Serialization;
    using GuiElements.Common.Types;
    using GuiElements.DocumentTree;
    using GuiElements.LayoutManager;
    using GuiElements.MessageFeed.Model;
    using GuiElements.ToolBarElements;
    using GuiElements.ToolBarTray;
    using GuiElements.ToolBarTray.Model;
    using GuiElements.UIControls;
    using GuiElements.UIControls.ComboBoxSearch;
    using GuiElements.UIControls.Popups;
    using GuiUtils;
    using GuiUtils.Test;
    using System.Windows.Controls.Primitives;
    using VisualTreeHelper = System.Windows.Media.VisualTreeHelper;
    using GuiSettings = GuiElements.GuiSettings;
    using MenuItem = System.Windows.Controls.MenuItem;
    using Property = GuiElements.Property;

    /// <summary>
    /// Логика взаимодействия для ChromeWindow.xaml
    /// </summary>
    public partial class ChromeWindow : TestableWindow, IWindow, IWindowWithOverlay {
        #region fields

        /// <summary>
        /// Registered once in the static constructor with a default of false. Any change goes
        /// through OnPropertyChanged, which sets IsEnabled to the opposite value, so the whole
        /// window stops taking input while an overlay is on.
        /// </summary>
        public static readonly DependencyProperty IsOverlayEnabledProperty;

        /// <summary>
        /// Template parts. OnApplyTemplate fills them with GetTemplateChild and an "as" cast, so a
        /// part stays null until the template is applied, or if the template has no part of that
        /// name and type.
        /// </summary>
        private Border _mainBorder;
        private Menu _mainMenu;
        private Logo _logo;
        private ToolButton _returnButton;
        private ToolButton _workAreaMaximizationButton;
        private ToolButton _uiModeButton;
        private PopupEmbedded _uiModePopup;
        private UIChangesToolTip _uiChangesToolTip;
        private ToolButton _uiChangesButton;
        private PopupEmbedded _uiChangesPopup;
        private ComboBoxSearch _globalSearch;
        private TextBlock _testInfoTextBlock;
        private Button _minimizeButton;
        private Button _restoreButton;
        private Button _closeButton;

        /// <summary>
        /// Created with the window. The constructor points its ChromeWnd back at this window,
        /// WindowLayoutManager exposes it, and HelpOverButton asks it which panel is under the
        /// mouse.
        /// </summary>
        private LayoutManager _layoutManager = new LayoutManager();

        private FreeContextMenu _contextMenu;

        private DragDropWindowControl _dragDropCtrl;
        private RoamingWindow _dragDropWnd;
        private WindowInteropHelper _dragDropWih;

        // Thread for showing ProgressBar
        private Thread _progressBarThread;

        // Window for showing ProgressBar
        private ProgressBarWindow _progressBarWindow;
        private ProgressModel _progressBarModel;

        private DispatcherTimer _dragMoveTimer;

        private IntPtr _windowHandle;

        private bool _insertDragDrop = false;

        private bool _isClosing = false;

        #region FV_General
        private int _lastUIChangesVersion = 0;
        #endregion

        // для автотестов использовались C++ для этого требовалось использовать сообщения Win API
        // для этого регистрировалось сообщение STARTRECORDMESSAGE, которое смотрелось в WndProc
        private int STARTRECORDMESSAGE = 0;

        /// <summary>
        /// Windows reports minimized top-level windows at (-32000, -32000), so a Top of this value
        /// marks a minimized position rather than a real place on screen.
        /// </summary>
        private const double MinimizedTopWindowCoordinate = -32000d;

        private RoutedEventHandler _commandExecutedHandler;
        private RoutedEventHandler _commandCanExecute;
        private DispatcherTimer _wantAllKeysTimer;
        private RoutedEventHandler _treeCommandCanExecute;
        private RoutedEventHandler _treeNodeSelected;
        private RoutedEventHandler _treeNodePreSelected;
        private RoutedEventHandler _treeNodeDoubleClick;
        private RoutedEventHandler _treeNodeContextMenuInvoked;
        private RoutedEventHandler _treeNodeErrorDescInvoked;
        private RoutedEventHandler _treeNodeFinStep;
        private RoutedEventHandler _treeNodeFinSet;
        private RoutedEventHandler _treeNodeFinGhost;
        private RoutedEventHandler _treeNodeLoadTypeChanged;
        private RoutedEventHandler _treeNodeVisibilityChanged;
        private RoutedEventHandler _treeNodeEditModeChanged;
        private RoutedEventHandler _treeNodeEmbodimentChanged;
        private RoutedEventHandler _treeNodeProjectionChanged;
        private RoutedEventHandler _treeNodeCalcChanged;
        private RoutedEventHandler _treeNodeActivityChanged;
        private RoutedEventHandler _treeNodeDragStarted;
        private RoutedEventHandler _treeNodeDragOver;
        private RoutedEventHandler _treeNodeDropped;
        private RoutedEventHandler _treeNodeHeaderEditRequest;
        private RoutedEventHandler _treeNodeHeaderEdited;
        private RoutedEventHandler _treeDeleteNode;
        private RoutedEventHandler _treeCompositionChanged;
        private RoutedEventHandler _treeToolBarCommand;
        private RoutedEventHandler _treeNodeExpanded;
        private RoutedEventHandler _treeNodeCollapsed;
        private RoutedEventHandler _treeNodeStateCommand;
        private RoutedEventHandler _varSelectionChanged;
        private RoutedEventHandler _varEditCommitted;
        private RoutedEventHandler _varEditRejected;
        private RoutedEventHandler _varContextMenuInvoked;
        private RoutedEventHandler _varDeleted;
        private RoutedEventHandler _varNodeExpanded;
        private RoutedEventHandler _varNodeCollapsed;
        private RoutedEventHandler _varNodeErrorDescInvoked;
        private RoutedEventHandler _varToleranceInvocation;
        private RoutedEventHandler _varTreeFilterChanged;
        private RoutedEventHandler _draftTreeNodePreSelected;
        private RoutedEventHandler _draftTreeNodeSelected;
        private RoutedEventHandler _draftTreeNodeDoubleClick;
        private RoutedEventHandler _draftTreeNodeIconDoubleClick;
        private RoutedEventHandler _draftTreeNodeContextMenuInvoked;
        private RoutedEventHandler _draftTreeNodeErrorDescInvoked;
        private RoutedEventHandler _draftTreeNodeDragStarted;
        private RoutedEventHandler _draftTreeNodeDragOver;
        private RoutedEventHandler _draftTreeNodeDropped;
        private RoutedEventHandler _draftTreeAttributeChanged;
        private RoutedEventHandler _draftTreeColorPicked;
        private RoutedEventHandler _draftTreeColorContext;
        private RoutedEventHandler _draftTreeViewChanged;
        private RoutedEventHandler _draftTreeLayerChanged;
        private RoutedEventHandler _draftTreeViewLinkClicked;
        private RoutedEventHandler _draftTreeLayerLinkClicked;
        private RoutedEventHandler _draftTreeFilterChanged;
        private RoutedEventHandler _recentFileOpened;
        private RoutedEventHandler _documentSelected;
        private RoutedEventHandler _documentClosed;
        private RoutedEventHandler _closeAllDocuments;
        private RoutedEventHandler _activateStartPage;
        private RoutedEventHandler _recentFileOpenRecover;
        private RoutedEventHandler _numericObjSelectionChanged;
        private RoutedEventHandler _numericGrpSelectionChanged;
        private RoutedEventHandler _libraryNodeSelected;
        private RoutedEventHandler _libraryNodeDoubleClick;
        private RoutedEventHandler _libraryNodeDragStarted;
        private RoutedEventHandler _libraryNodeDragOver;
        private RoutedEventHandler _libraryFilterChanged;
        private RoutedEventHandler _libraryListSelChanged;
        private RoutedEventHandler _treeSearchResSelected;
        private RoutedEventHandler _compNodeSelected;
        private RoutedEventHandler _compGrpSelectionChanged;
        private RoutedEventHandler _compGrpHeaderChanged;
        private RoutedEventHandler _panelActivated;
        private RoutedEventHandler _propTreeToolBarCommand;
        private RoutedEventHandler _propTreeSelectionChanged;
        private RoutedEventHandler _propTreeEditCommitted;
        private RoutedEventHandler _propTreeMultiEditCommitted;
        private RoutedEventHandler _propTreeNodeNameChanged;
        private RoutedEventHandler _propTreeCellButtonClick;
        private RoutedEventHandler _propTreeHeaderLinkButtonClick;
        private RoutedEventHandler _propTreeHeaderDesignationCodeButtonClick;
        private RoutedEventHandler _propTreeCellAdditionalButtonClick;
        private RoutedEventHandler _propTreeAdditionalColumnMoved;
        private RoutedEventHandler _propTreeContextMenuRequest;
        private RoutedEventHandler _propTreeNodeExpanded;
        private RoutedEventHandler _propTreeNodeCollapsed;
        private RoutedEventHandler _propTreeColumnsConfigStateChanged;
        private RoutedEventHandler _propTreePropertiesManagementButtonClick;
        private RoutedEventHandler _propTreeEmbodymentsModeChanged;
        private RoutedEventHandler _propTreeEmbodymentsTextChanged;
        private RoutedEventHandler _propTreeEmbodymentsItemStateChanged;
        private RoutedEventHandler _propTreeNodeCommand;
        private RoutedEventHandler _propTreeHeaderCommand;
        private RoutedEventHandler _propTreeHeaderContextMenuRequest;
        private RoutedEventHandler _propTreeBasementVisibilityChanged;
        private RoutedEventHandler _propTreeBasementCommandExecuted;
        private RoutedEventHandler _propTreeBasementNewValue;
        private RoutedEventHandler _propTreeBasementSelectedIndexChanged;
        private RoutedEventHandler _propTreeBasementToolBarCommand;
        private RoutedEventHandler _propTreeBasementContextMenuRequest;
        private RoutedEventHandler _complexBasementTabChanged;

        #endregion

        #region event handlers
        public event Action<int> HelpEvent;

        public event Action<string[], bool> DragDropEvent;

        public event Action<string> RecorderOpenFileEvent;

        public event Action<string> RecorderWorkAreaEvent;
        public event Action<string, string> RecorderWorkAreaSnapshotEvent;
        public event Action<string, string, System.Collections.Generic.List<SnapshotComparator.ErrorInfo>> RecorderCompareWorkAreaSnapshotEvent;
        public event Action<string, string, System.Collections.Generic.List<SnapshotComparator.ErrorInfo>> PlayerCompareApiSnapshotEvent;

        public event Action<ActionCategory> BeforeUIRecordEvent;

        public event Action<string, string, string> PlayingStarted;
        public event Action<string, string, string> PlayingFinished;
        #endregion

        public Func<string, Dictionary<int, string>> SaveOpenedDocuments { get; set; }

        public static Func<string, bool> ActiveForeignDialogSnapshot { get; set; }

        public static Func<bool> CloseActiveForeignDialog { get; set; }

        /// <summary>
        /// CLR wrapper over IsOverlayEnabledProperty, so bindings, styles and code all read and
        /// write the same dependency value.
        /// </summary>
        public bool IsOverlayEnabled {
            get { return (bool)GetValue(IsOverlayEnabledProperty); }
            set { SetValue(IsOverlayEnabledProperty, value); }
        }

        /// <summary>
        /// The static constructor runs once for the type, before any instance exists, so the
        /// property is registered exactly once for all windows.
        /// </summary>
        static ChromeWindow() {
            IsOverlayEnabledProperty = DependencyProperty.Register("IsOverlayEnabled", typeof(bool), typeof(ChromeWindow), new UIPropertyMetadata(false));
        }

        /// <summary>
        /// InitializeComponent must come first, because it loads the XAML that the later steps and
        /// event handlers expect.
        /// </summary>
        public ChromeWindow() {
            InitializeComponent();
            // Gives the layout manager a back reference to its host window before any lifecycle
            // event can fire.
            this._layoutManager.ChromeWnd = this;
            Loaded += ChromeWindow_Loaded;
            Closing += ChromeWindow_Closing;
            Closed += ChromeWindow_Closed;
            IsEnabledChanged += ChromeWindow_IsEnabledChanged;
            Deactivated += ChromeWindow_Deactivated;
            Unloaded += ChromeWindow_Unloaded;

            // RegisterWindowMessage returns the same message id to every process that registers
            // the same string, so an outside test driver can post this message to the window.
            // Outside test mode the field stays 0.
            if(GuiSettings.ProductInfo.IsTestMode) {
                STARTRECORDMESSAGE = (int)WinAPI.RegisterWindowMessage(Properties.Internal.StartRecordMessage);
            }

            this.IsAppInit = false;

            // Loads the saved window position in the constructor, so it is in place before the
            // window is first shown.
            MainWindowPositionSetting.Deserialize();
        }

        #region public methods
        /// <summary>
        /// Resolves every named part of the window template and hooks the few that need handlers.
        /// The test-info block, the UI-mode button (which needs a tooltip) and the main menu are
        /// used without a null check, so the template must provide them.
        /// </summary>
        public override void OnApplyTemplate() {
            base.OnApplyTemplate();

            this._mainBorder = this.GetTemplateChild("PART_MainBorder") as Border;

            this._mainMenu = this.GetTemplateChild("PART_MainMenu") as Menu;

            this._returnButton = GetTemplateChild("PART_ReturnButton") as ToolButton;
            this._uiModeButton = GetTemplateChild("PART_UiModeButton") as ToolButton;
            this._workAreaMaximizationButton = GetTemplateChild("PART_MaximizeWorkAreaButton") as ToolButton;
            this._uiModePopup = GetTemplateChild("PART_UiModePopup") as PopupEmbedded;
            this._globalSearch = GetTemplateChild("PART_GlobalSearch") as ComboBoxSearch;

            this._uiChangesButton = GetTemplateChild("PART_UiChangesButton") as ToolButton;
            this._uiChangesPopup = GetTemplateChild("PART_UiChangesPopup") as PopupEmbedded;
            this._uiChangesToolTip = GetTemplateChild("PART_UiChangesToolTip") as UIChangesToolTip;

            this._contextPresenter = GetTemplateChild("PART_ContextPresenter") as ContextPresenter;

            this._minimizeButton = this.GetTemplateChild("PART_MinimizeButton") as Button;
            this._restoreButton = this.GetTemplateChild("PART_RestoreButton") as Button;
            this._closeButton = this.GetTemplateChild("PART_CloseButton") as Button;

            this._testInfoTextBlock = this.GetTemplateChild("PART_TestInfoTextBlock") as TextBlock;
            this._testInfoTextBlock.MouseLeftButtonUp += TestInfoTextBlock_MouseLeftButtonUp;

            this._logo = this.GetTemplateChild("PART_Logo") as Logo;

            // The UI-mode button's tooltip text becomes the root label of the layout manager's UI
            // menu, so the two show the same wording.
            this._layoutManager.UIMenu.RootElement = this._uiModeButton.ToolTip.ToString();

            // Changes to the menu's height drive the window caption height through
            // _mainMenu_SizeChanged.
            this._mainMenu.SizeChanged += _mainMenu_SizeChanged;
        }

        /// <summary>
        /// Adds to the base handling only for the overlay flag. For example, setting
        /// IsOverlayEnabled to true sets IsEnabled to false, and setting it back to false enables
        /// the window again.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e) {
            base.OnPropertyChanged(e);

            if(e.Property == IsOverlayEnabledProperty) {
                IsEnabled = !this.IsOverlayEnabled;
            }
        }

        /// <summary>
        /// In test mode, a click on the test-info text makes every SlowMotionWindow owned by this
        /// window visible again. Outside test mode the click does nothing.
        /// </summary>
        private void TestInfoTextBlock_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
            if(GuiSettings.ProductInfo.IsTestMode) {
                foreach(Window w in this.OwnedWindows) {
                    if(w is SlowMotionWindow) {
                        w.Visibility = Visibility.Visible;
                    }
                }
            }
        }
        
        /// <summary>
        /// Only a height change recomputes the caption height. A change to the menu's width alone
        /// does not, though the current width is still passed along.
        /// </summary>
        private void _mainMenu_SizeChanged(object sender, SizeChangedEventArgs e) {
            if(e.HeightChanged) {
                UpdateWindowCaptionHeight(e.NewSize.Width, e.NewSize.Height);
            }
        }

        /// <summary>
        /// While minimized, the caption is left alone. In any other state it is recomputed from the
        /// menu's current actual size.
        /// </summary>
        private void ChromeWindow_StateChanged(object sender, EventArgs e) {
            if(this.WindowState != WindowState.Minimized) {
                UpdateWindowCaptionHeight(this._mainMenu.ActualWidth, this._mainMenu.ActualHeight);
            }
        }

        public LayoutManager WindowLayoutManager {
            get {
                return this._layoutManager;
            }
        }

        /// <summary>
        /// Does nothing before the template is applied, because _logo is still null then.
        /// </summary>
        public void SetProtectionMode(bool isProtection) {
            if(this._logo != null) {
                this._logo.IsProtectionMode = isProtection;
            }
        }

        /// <summary>
        /// Adds two system metrics, the sizing-frame width and the padded-border width, to give the
        /// full resize border thickness in device pixels.
        /// </summary>
        public int BorderWidth {
            get {
                return WinAPI.GetSystemMetrics(WinAPI.SystemMetric.SM_CXSIZEFRAME) +
                    WinAPI.GetSystemMetrics(WinAPI.SystemMetric.SM_CXPADDEDBORDER);
            }
        }

        /// <summary>
        /// Returns the native host window of the document preview. This requires the context
        /// presenter from the template.
        /// </summary>
        public IntPtr PreviewHost() {
            return this._contextPresenter.DocumentPreview.PreviewHost();
        }

        public IntPtr MDIHost() {
            return this._contextPresenter.LayoutPresenter.MDIHost();
        }

        /// <summary>
        /// EnsureHandle creates the Win32 window handle without showing the window, so the MDI host
        /// can be parented to it even before the first Show.
        /// </summary>
        public void EnsureMDIHost() {
            var helper = new WindowInteropHelper(this);
            helper.EnsureHandle();

            // If the template has not been applied yet, the presenter is missing. Building the
            // visual tree one level deep makes the template apply, so OnApplyTemplate assigns
            // _contextPresenter before it is used below.
            if(_contextPresenter == null || _contextPresenter.LayoutPresenter == null) {
                GuiUtils.VisualTreeHelper.ForceVisualTreeInDepth(this, 1);
            }

            _contextPresenter.LayoutPresenter.CreateMDIHost(helper.Handle);
        }

        /// <summary>
        /// Walks the visual tree upward from the parent of the element directly under the mouse.
        /// The first ToolButton or ToolSplitButton that yields a command raises HelpOverEvent, and
        /// the method returns true. The walk only runs when the tray is visible and the mouse is
        /// over it.
        /// </summary>
        private bool CheckHelpOverTray(ShrinkableTray tray) {
            if(tray.Visibility == Visibility.Visible && tray.IsMouseOver) {
                DependencyObject depObj = Mouse.DirectlyOver as DependencyObject;
                if(depObj != null) {
                    DependencyObject parent = VisualTreeHelper.GetParent(depObj);
                    while(parent != null) {
                        if(parent is ToolButton || parent is ToolSplitButton) {
                            // Set-selector buttons stop the search with false. The help for their
                            // individual items is handled elsewhere, as the inline comment says.
                            if(parent is SetSelectorComboButton ||
                               (parent as FrameworkElement).DataContext is SetSelectorButtonModel) {
                                return false; // для кнопки смены набора выбора хелпы по отдельным item обрабатываются и выводятся
                            }
                            // The command comes from the button's Command property first, and then
                            // from an IStateAware data context. This lets buttons created from
                            // models take part even without an explicit property.
                            CommandParams cp = (CommandParams)parent.GetValue(Property.CommandProperty);
                            if(cp == null) {
                                IStateAware sa = (parent as FrameworkElement).DataContext as IStateAware;
                                if(sa != null) {
                                    cp = sa.Command;
                                }
                            }
                            // The event is copied to a local before the call, so a handler removed
                            // on another thread between the null check and the call cannot cause a
                            // null invoke. With no subscriber the walk goes on to higher
                            // ancestors.
                            if(cp != null) {
                                Action<CommandParams> helpOverEvent = HelpOverEvent;
                                if(helpOverEvent != null) {
                                    helpOverEvent(cp);

                                    return true;
                                }
                            }
                        }
                        parent = VisualTreeHelper.GetParent(parent);
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Tries the sources in a fixed order, and the first match wins: the layout ribbon, the
        /// UI-customizing ribbon, the document-preview toolbar, the panel under the mouse, then any
        /// leaf menu item. For example, with the mouse over the text of a ribbon ToolButton whose
        /// data context is IStateAware, the walk reaches the button, takes sa.Command, raises
        /// HelpOverEvent and returns true before any later source is checked.
        /// </summary>
        public bool HelpOverButton() {
            if(CheckHelpOverTray(_contextPresenter.LayoutPresenter.Ribbon)) {
                return true;
            }
            if(CheckHelpOverTray(_contextPresenter.UICustomizingPresenter.Ribbon)) {
                return true;
            }

            // The preview toolbar accepts only the button's own Command property. Unlike the trays
            // and panels, it has no IStateAware fallback here.
            ToolBarControl toolBar = _contextPresenter.DocumentPreview.ToolBar;
            if(toolBar.Visibility == Visibility.Visible && toolBar.IsMouseOver) {
                DependencyObject depObj = Mouse.DirectlyOver as DependencyObject;
                if(depObj != null) {
                    DependencyObject parent = VisualTreeHelper.GetParent(depObj);
                    while(parent != null) {
                        if(parent is ToolButton || parent is ToolSplitButton) {
                            CommandParams cp = (CommandParams)parent.GetValue(Property.CommandProperty);
                            if(cp != null) {
                                Action<CommandParams> helpOverEvent = HelpOverEvent;
                                if(helpOverEvent != null) {
                                    helpOverEvent(cp);

                                    return true;
                                }
                            }
                        }
                        parent = VisualTreeHelper.GetParent(parent);
                    }
                }
            }

            //Обработка хелпов для панелей
            if(_layoutManager.GetMouseOverPanel() != null) {
                DependencyObject depObj = Mouse.DirectlyOver as DependencyObject;
                if(depObj != null) {
                    DependencyObject parent = VisualTreeHelper.GetParent(depObj);
                    while(parent != null) {
                        if(parent is ToolButton || parent is ToolSplitButton || parent is SplitButton) {
                            CommandParams cp = (CommandParams)parent.GetValue(Property.CommandProperty);
                            if(cp == null) {
                                IStateAware sa = (parent as FrameworkElement).DataContext as IStateAware;
                                if(sa != null) {
                                    cp = sa.Command;
                                }
                            }
                            if(cp != null) {
                                Action<CommandParams> helpOverEvent = HelpOverEvent;
                                if(helpOverEvent != null) {
                                    helpOverEvent(cp);

                                    return true;
                                }
                            }
                        }
                        parent = VisualTreeHelper.GetParent(parent);
                    }
                }
            }

            // Runs anywhere in the window. GetVisualParent is used so that text elements inside
            // menu headers can start the walk. Only menu items without child items count, so
            // hovering a submenu parent gives no help.
            DependencyObject mouseDepObj = Mouse.DirectlyOver as DependencyObject;
            if(mouseDepObj != null) {
                DependencyObject parent = this.GetVisualParent(mouseDepObj);
                while(parent != null) {
                    MenuItem mi = parent as MenuItem;
                    if(mi != null && !mi.HasItems) {
                        CommandParams cp = (CommandParams)mi.GetValue(Property.CommandProperty);
                        if(cp != null) {
                            Action<CommandParams> helpOverEvent = HelpOverEvent;
                            if(helpOverEvent != null) {
                                helpOverEvent(cp);

                                return true;
                            }
                        }
                    }
                    parent = this.GetVisualParent(parent);
                }
            }
            // False means no hovered control had a command, or no one is listening to
            // HelpOverEvent.
            return false;
        }

        /// <summary>
        /// Run is a text element, not a Visual, so VisualTreeHelper.GetParent cannot start from it.
        /// This climbs the logical Parent chain through nested text elements until it reaches a UIElement,
        /// then returns that element's visual parent. Any other object goes straight to
        /// VisualTreeHelper.
        /// </summary>
        private DependencyObject GetVisualParent(DependencyObject startObject)
        {
            TextElement r = startObject as TextElement;
            if (r != null) {
                UIElement parentToReturn = null;

                // The loop ends only when some ancestor in the chain is a UIElement. If a parent
                // is neither a text element nor a UIElement, r becomes null on the next pass.
                while (parentToReturn == null) {
                    parentToReturn = r.Parent as UIElement;

                    r = r.Parent as TextElement;
                }

                // Text elements are not part of the visual tree, so the walk continues from the
                // hosting UIElement's visual parent. The UIElement itself is never returned.
                return VisualTreeHelper.GetParent(parentToReturn);
            }

            return VisualTreeHelper.GetParent(startObject);
        }

        /// <summary>
        /// Passes the dialog result to the Recorder, so a test being recorded can replay the same
        /// file opening later.
        /// </summary>
        public void SendOpenFilePathsToRecorder(List<string> pathList, int command, string fileData) {
            Recorder.Instance.AddFilesOpenedAction(pathList, command, fileData);
        }

        /// <summary>
        /// Playback side of file opening. The outputs start as an empty list, 0 and an empty
        /// string, and the caller gets these if no matching action is found. A single leading
        /// WaitAction is played first, and then one more action is taken.
        /// </summary>
        public void SendRequestOfGetFilesToPlayer(out List<string> pathList, out int command, out string fileData) {
            pathList = new List<string>();
            command = 0;
            fileData = String.Empty;
            IAction next = Player.Instance.Test.GetNext();
            OpenFilesAction action = null;
            if(next is WaitAction) {
                next.Play();
                action = Player.Instance.Test.GetNext() as OpenFilesAction;
            } else {
                action = next as OpenFilesAction;
            }

            // If the next action is not an OpenFilesAction, tests in a directory whose path
            // contains \API\ log a fatal error, and other tests only log a warning. Either way the
            // default outputs are returned.
            if(action == null) {
                // Если при создании корректирующего теста ошибок не будет, то далее все будет идти просто
                // атомарно - по одному шагу, и если не великий косяк, то отловить его просто будет невозможно
                var actionName = "OpenFilesAction";
                if(Player.Instance.Test.CaseDir.Contains("\\API\\"))
                    TestUtil.LogFatal("Попытка открыть документ без " + actionName, actionName, "Не найден в Test.xml");
                else
                    TestUtil.LogWarning("Попытка открыть документ без " + actionName + ": " + actionName + " не найден в Test.xml");
                return;
            }

            pathList = action.PathListForPlay;
            command = action.Command;
            fileData = action.FileData;
        }

        /// <summary>
        /// Passes the saved paths, the command and the chosen file-type filter index to the
        /// Recorder.
        /// </summary>
        public void SendSaveFilePathsToRecorder(List<string> pathList, int command, int filterIndex) {
            Recorder.Instance.AddFilesSavedAction(pathList, command, filterIndex);
        }

        /// <summary>
        /// Same steps as SendRequestOfGetFilesToPlayer, but it expects a SaveFilesAction and
        /// returns its filter index, defaulting to 0.
        /// </summary>
        public void SendRequestOfGetSaveFilesToPlayer(out List<string> pathList, out int command, out int filterIndex) {
            pathList = new List<string>();
            command = 0;
            filterIndex = 0;
            IAction next = Player.Instance.Test.GetNext();
            SaveFilesAction action = null;
            if(next is WaitAction) {
                next.Play();
                action = Player.Instance.Test.GetNext() as SaveFilesAction;
            } else {
                action = next as SaveFilesAction;
            }

            if(action == null) {
                // Если при создании корректирующего теста ошибок не будет, то далее все будет идти просто
                // атомарно - по одному шагу, и если не великий косяк, то отловить его просто будет невозможно
                var actionName = "SaveFilesAction";
                if(Player.Instance.Test.CaseDir.Contains("\\API\\"))
                    TestUtil.LogFatal("Попытка сохранить документ без " + actionName, actionName, "Не найден в Test.xml");
                else
                    TestUtil.LogWarning("Попытка сохранить документ без " + actionName + ": " + actionName + " не найден в Test.xml");
                return;
            }

            pathList = action.PathListForPlay;
            command = action.Command;
            filterIndex = action.FilterIndex;
        }

        /// <summary>
        /// Records a work-area event as a single action. The string is passed to the Recorder
        /// without changes.
        /// </summary>
        public void SendWorkAreaEventToRecorder(string eventInfo) {
            Recorder.Instance.AddWorkAreaEventAction(eventInfo);
        }

        /// <summary>
        /// Records one key transition. isDown separates a press from a release, and isRepeat marks
        /// auto-repeated presses.
        /// </summary>
        public void SendKeyActionToRecorder(KeyCode key, bool isDown, bool isRepeat) {
            Recorder.Instance.AddKeyAction(key, isDown, isRepeat);
        }

        /// <summary>
        /// The false argument asks for a plain snapshot. TakeMouseOverSnapshot passes true for the
        /// mouse-over variant.
        /// </summary>
        public void TakeSnapshot() {
            Recorder.Instance.TakeSnapshot(false);
        }

        public void TakeMouseOverSnapshot() {
            Recorder.Instance.TakeSnapshot(true);
        }

        /// <summary>
        /// Ends the current recording through the shared Recorder instance.
        /// </summary>
        public void StopRecord() {
            Recorder.Instance.StopRecord();
        }

        /// <summary>
        /// Outside test mode this is always false. Matching is a substring test on BraverioOptions,
        /// so an option name that is part of a longer listed name also counts as supported.
        /// </summary>
        public bool IsOptionSupported(string option) {
            // During playback the player's test options are used, otherwise the recorder's. If no
            // test is loaded, the null-conditional access gives null, and the result is false.
            if(GuiSettings.ProductInfo.IsTestMode) {
                TestOptions options = (Player.Instance.Playing) ?
                    Player.Instance.Test?.Options : Recorder.Instance.Test?.Options;
                if(options != null && !String.IsNullOrEmpty(options.BraverioOptions)) {
                    return options.BraverioOptions.Contains(option);
                }
            }
            return false;
        }

        /// <summary>
        /// Moves playback forward one step through the shared Player.
        /// </summary>
        public void PlayNext() {
            Player.Instance.PlayNext();
        }

        /// <summary>
        /// Resumes paused playback through the shared Player.
        /// </summary>
        public void ResumePlayback() {
            Player.Instance.Resume();
        }

        /// <summary>
        /// Runs the record utility window on its own STA thread with its own dispatcher loop, so it
        /// stays responsive while the main window is busy. WPF windows need an STA thread. The
        /// utility gets this window, but it can only touch it through this window's Dispatcher.
        /// </summary>
        public void RunRecordUtil() {
            Thread T = new Thread(() => {
                RecordUtil.RecUtil recUtil = new RecordUtil.RecUtil(this);
                recUtil.Show();
                // Closing the utility shuts down its dispatcher. Dispatcher.Run then returns and
                // the thread ends. Without this the thread would keep running after the window is
                // gone.
                recUtil.Closed += (sender2, e2) => {
                    recUtil.Dispatcher.InvokeShutdown();
                };

                Dispatcher.Run();
            });

            T.SetApartmentState(ApartmentState.STA);
            T.Start();
        }
        #endregion

        #region private methods
        /// <summary>
        /// Dispatcher.Invoke runs the update on the main window's thread and waits for it. This
        /// makes the method callable from other threads, such as the record-utility thread. The
        /// text block is also made visible.
        /// </summary>
        private void SetTextBlockInfo(string text) {
            this.Dispatcher.Invoke(new Action(() => {
                this._testInfoTextBlock.Text = text;
                this._testInfoTextBlock.Visibility = Visibility.Visible;
            }));
        }

        // новый вариант получения корректирующего адорнера
        private void ChooseAdorner(UIElement adornedElement) {
            // If the element has no adorner layer above it in the visual tree, GetAdornerLayer
            // returns null and no adorner is added.
            var layer = AdornerLayer.GetAdornerLayer(adornedElement);
            if(layer != null) {
                AdornerTestError ad = new AdornerTestError(adornedElement);
                layer.Add(ad);
            }
        }

        /// <summary>
        /// GetAdorners returns null when the element has no adorners, which is checked below.
        /// Otherwise the last adorner in the returned array is removed, and any others stay.
        /// </summary>
        private void RemoveTopAdorner(AdornerLayer adornerLayer, UIElement adornedElement) {
            Adorner[] ads = adornerLayer.GetAdorners(adornedElement);
            if(ads != null) {
                adornerLayer.Remove(ads[ads.Length - 1]);
            }
        }

        /// <summary>
        /// Searches every open application window for the element with this Uid, and stops at the
        /// first window where it is found as a RegularTreeItem. Then it raises RollbackFinSetEvent
        /// on that element, with the item's TreeItem data context, so the tree handles the rollback
        /// for that item.
        /// </summary>
        private void SetFinSplitter(string uid) {
            RegularTreeItem elem = null;
            foreach(var win in Application.Current.Windows) {
                elem = GuiUtils.VisualTreeHelper.FindUIElementByUid(win as Window, uid, false, false) as RegularTreeItem;
                if(elem != null) {
                    break;
                }
            }
            var item = ((FrameworkElement)elem).DataContext as TreeItem;
            elem.RaiseEvent(new TreeEventArgs(RegularTree.RollbackFinSetEvent, item));
        }
        #endregion
    }
}
