/*
 * Hosts dockable content in its own floating top-level WPF window and passes on, as plain C#
 * events, what that content raises. Routed events bubbling up from the trees, property grids,
 * basements, panels and keyboard are caught at the window, often marked handled, and re-raised
 * with typed arguments. The window also moves itself by mouse capture during a drag, working with
 * FeedbackDrag and its LayoutManager, which it marks dirty after moves and resizes unless it is
 * Temporary. Loaded attaches the routed handlers and Closing detaches them, then removes the
 * window from the layout manager. A Win32 hook adjusts show, mouse-activation and mouse-wheel
 * messages.
 */
using GuiElements.ApplicationCommands;
using GuiElements.ApplicationModels;
using GuiElements.Commands;
using GuiElements.Common;
using GuiElements.Common.Types;
using GuiElements.Docking;
using GuiElements.DocumentTree.PropertiesTree;
using GuiElements.GuiSettings;
using GuiElements.LayoutManager;
using GuiElements.ToolBarTray;
using GuiElements.Utils;
using System;
using System.Windows;
using System.Windows.Input;
using System.Linq;
using System.Windows.Interop;
using GuiUtils.Test;
using GuiUtils;
using GuiElements.Utils.Events;
using GuiElements.DocumentTree;
using GuiElements.VarTree;
using GuiElements.TreeBasements;
using GuiElements.UIControls.ComboBoxSearch;
using GuiElements.Panels;
using System.Collections.Generic;
using GuiElements.Common.Models;
using System.Reflection;

namespace GuiElements.Common
{
    /// <summary>
    /// Interaction logic for RoamingWindow.xaml
    /// </summary>
    public partial class RoamingWindow : TestableWindow, IWindow, IWindowWithOverlay, ITestDragDropProvider
    {
        /// <summary>
        /// Raised by the routed KeyDown handler added in SubscribeToAllBubblingEvents, carrying
        /// only the KeyEventArgs and not the sender. By name it hides the KeyDown member inherited
        /// from UIElement, so code that holds a RoamingWindow reference subscribes to this event,
        /// not the base one.
        /// </summary>
        public event Action<KeyEventArgs> KeyDown;
        /// <summary>
        /// The base window always answers false; derived windows may override it.
        /// </summary>
        public virtual bool IgnoreDataContextChange => false;
        public event Action<KeyEventArgs> KeyUp;
        /// <summary>
        /// Raised in place of the normal Alt+F4 handling, so a subscriber decides whether and how
        /// the window closes.
        /// </summary>
        public event Action CloseEvent;
        public event Action FocusMDIHostEvent;
        /// <summary>
        /// ParameterControlEvent and PropertyControlEvent get the CommandParams that
        /// RoamingWindow_CommandExecuted routes away from CommandExecuted, chosen by their
        /// MessageTargetType.
        /// </summary>
        public event Action<CommandParams> ParameterControlEvent;
        public event Action<CommandParams> PropertyControlEvent;
        /// <summary>
        /// Receives the IStateAware model behind the element that asked. It is never raised while
        /// the window is disabled.
        /// </summary>
        public event Action<IStateAware> CommandCanExecute;
        public event Action<CommandParams> CommandExecuted;
        /// <summary>
        /// Raised for tree toolbar can-execute queries, after the model's command has been stamped
        /// with the id of this window's layout manager.
        /// </summary>
        public event Action<IStateAware> TreeCommandCanExecute;

        // BaseTree related
        public event Action<TreeSelectionEventArgs> TreeNodePreSelectionChanged;
        public event Action<TreeSelectionEventArgs> TreeNodeSelectionChanged;
        public event Action<BaseTreeItem> TreeNodeDoubleClick;
        public event Action<BaseTreeItem> TreeNodeContextMenuInvoked;
        public event Action<BaseTreeItem> TreeNodeRollbackStep;
        public event Action<BaseTreeItem> TreeNodeRollbackSet;
        public event Action<BaseTreeItem> TreeNodeRollbackGhost;
        public event Action<BaseTreeItem> TreeNodeErrorDescriptionInvoked;
        public event Action<BaseTreeItem> TreeNodeLoadTypeChanged;
        public event Action<BaseTreeItem> TreeNodeVisibilityChanged;
        public event Action<BaseTreeItem> TreeNodeEditModeChanged;
        public event Action<BaseTreeItem> TreeNodeEmbodimentChanged;
        public event Action<BaseTreeItem> TreeNodeProjectionChanged;
        /// <summary>
        /// Unlike the other single-node events, this one also carries the State value from
        /// TreeStateEventArgs.
        /// </summary>
        public event Action<BaseTreeItem, uint> TreeNodeCalcChanged;
        public event Action<BaseTreeItem> TreeNodeActivityChanged;
        public event Action<TreeDragEventArgs> TreeNodeDragStarted;
        public event Action<TreeDragEventArgs> TreeNodeDragOver;
        public event Action<TreeDragEventArgs> TreeNodeDropped;
        public event Action<TreeEventArgs> TreeNodeHeaderEditRequest;
        public event Action<TreeEventArgs> TreeNodeHeaderEdited;
        /// <summary>
        /// Raised for delete requests from regular, draft and layers tree items.
        /// </summary>
        public event Action<TreeEventArgs> TreeDeleteNode;
        public event Action<ApplicationModels.FeatureTreeModel> TreeCompositionChanged;
        public event Action<TreeToolBarEventArgs> TreeToolBarCommand;
        public event Action<TreeEventArgs> TreeNodeExpanded;
        public event Action<TreeEventArgs> TreeNodeCollapsed;
        public event Action<TreeStateEventArgs> TreeNodeStateCommand;

        // VarTree related
        public event Action<VarTreeItemModel, VarHeaderEnum> VarTreeSelectionChanged;
        public event Action<VarTreeItemModel, VarHeaderEnum, bool, VarTreeItemModel, VarHeaderEnum> VarTreeEditCommitted;
        public event Action<VarTreeItemModel, VarHeaderEnum> VarTreeEditRejected;
        public event Action<VarTreeItemModel> VarTreeContextMenuInvoked;
        public event Action<VarTreeItemModel> VarTreeItemDeleted;
        public event Action<TreeEventArgs> VarNodeExpanded;
        public event Action<TreeEventArgs> VarNodeCollapsed;
        public event Action<VarTreeItemModel> VarNodeErrorDescriptionInvoked;
        public event Action<VarTreeItemModel> VarToleranceInvocation;
        public event Action<TreeFilterChangedEventArgs> VarTreeFilterChanged;

        // DraftTree related
        public event Action<TreeSelectionEventArgs> DraftTreeNodePreSelectionChanged;
        public event Action<TreeSelectionEventArgs> DraftTreeNodeSelectionChanged;
        public event Action<BaseTreeItem> DraftTreeNodeDoubleClick;
        public event Action<BaseTreeItem> DraftTreeNodeIconDoubleClick;
        public event Action<BaseTreeItem> DraftTreeNodeContextMenuInvoked;
        public event Action<BaseTreeItem> DraftTreeNodeErrorDescriptionInvoked;
        public event Action<TreeDragEventArgs> DraftTreeNodeDragStarted;
        public event Action<TreeDragEventArgs> DraftTreeNodeDragOver;
        public event Action<TreeDragEventArgs> DraftTreeNodeDropped;
        public event Action<DraftAttributeEventArgs> DraftTreeAttributeChanged;
        public event Action<DraftAttributeEventArgs> DraftTreeColorPicked;
        public event Action<DraftAttributeEventArgs> DraftTreeColorContext;
        /// <summary>
        /// DraftTreeLayerChanged and DraftTreeLayerLinkClicked are also raised by the layers tree,
        /// whose matching routed events share these handlers.
        /// </summary>
        public event Action<DraftAttrComboEventArgs> DraftTreeViewChanged;
        public event Action<DraftAttrComboEventArgs> DraftTreeLayerChanged;
        public event Action<DraftAttrComboEventArgs> DraftTreeViewLinkClicked;
        public event Action<DraftAttrComboEventArgs> DraftTreeLayerLinkClicked;
        public event Action<TreeFilterChangedEventArgs> DraftTreeFilterChanged;
        /// <summary>
        /// The numeric table events carry no arguments; their routed events are marked handled
        /// before these are raised.
        /// </summary>
        public event Action NumericObjSelectionChanged;
        public event Action NumericGrpSelectionChanged;

        // LibraryTree related
        public event Action<TreeSelectionEventArgs> LibraryNodeSelectionChanged;
        public event Action<BaseTreeItem> LibraryNodeDoubleClick;
        public event Action<TreeDragEventArgs> LibraryNodeDragStarted;
        public event Action<TreeDragEventArgs> LibraryNodeDragOver;
        public event Action<TreeFilterChangedEventArgs> LibraryFilterChanged;
        public event Action<DraftAttrComboEventArgs> LibraryListSelChanged;
        //Search Results for ComboBoxSearch
        public event Action<TreeSelectionEventArgs> TreeSearchResSelected;

        public event Action<TreeSelectionEventArgs> CompNodeSelectionChanged;
        public event Action<ComponentGroupsPanel.ComponentGroupsEventArgs> CompGrpSelectionChanged;
        public event Action<ComponentGroupsPanel.ComponentGroupsEventArgs> CompGrpHeaderChanged;

        /// <summary>
        /// Carries the Obj taken from the PanelActivatedEventArgs raised by a DockingTabControl
        /// inside this window.
        /// </summary>
        public event Action<ILayoutObjectLateral> PanelActivated;

        /// <summary>
        /// Some properties tree handlers mark their routed event handled and others leave it
        /// unhandled; each handler near the end of the class shows which.
        /// </summary>
        public event Action<PropertiesTreeToolBarEventArgs> PropTreeToolBarCommand;
        public event Action<PropertiesTreeMainEventArgs> PropTreeSelectionChanged;
        public event Action<PropertyNodeEventArgs> PropTreeEditCommitted;
        public event Action<PropertiesTreeHeaderEventArgs> PropTreeMultiEditCommitted;
        public event Action<PropertyNodeEventArgs> PropTreeNodeNameChanged;
        public event Action<PropertyNodeEventArgs> PropTreeCellButtonClick;
        public event Action<PropertiesTreeHeaderEventArgs> PropTreeHeaderLinkButtonClick;
        public event Action<PropertiesTreeHeaderEventArgs> PropTreeHeaderDesignationCodeButtonClick;
        public event Action<PropertyNodeEventArgs> PropTreeCellAdditionalButtonClick;
        public event Action<PropertiesTreeMainEventArgs> PropTreeAdditionalColumnMoved;
        public event Action<PropertyNodeEventArgs> PropTreeContextMenuRequest;
        public event Action<TreeEventArgs> PropTreeNodeExpanded;
        public event Action<TreeEventArgs> PropTreeNodeCollapsed;
        public event Action<PropertiesTreeColumnsConfigEventArgs> PropTreeColumnsConfigStateChanged;
        public event Action<PropertiesTreeMainEventArgs> PropTreePropertiesManagementButtonClick;
        public event Action<PropertiesTreeMainEventArgs> PropTreeEmbodymentsModeChanged;
        public event Action<PropertiesTreeMainEventArgs> PropTreeEmbodymentsTextChanged;
        public event Action<PropertiesTreeEmbodymentsStateEventArgs> PropTreeEmbodymentsItemStateChanged;
        public event Action<PropertyNodeCommandEventArgs> PropTreeNodeCommand;
        public event Action<PropertiesTreeHeaderCommandEventArgs> PropTreeHeaderCommand;
        public event Action<PropertiesHeaderEventArgs> PropTreeHeaderContextMenuRequest;
        public event Action<PropertiesTreeModeChangedEventArgs> PropTreeBasementVisibilityChanged;
        public event Action<PropertiesTreeBasementEventArgs> PropTreeBasementCommandExecuted;
        public event Action<PropertiesTreeEventArgs> PropTreeBasementNewValue;
        public event Action<PropertiesTreeEventArgs> PropTreeBasementSelectedIndexChanged;
        public event Action<PropertiesTreeCommandEventArgs> PropTreeBasementCommand;
        public event Action<PropertiesTreeBasementEventArgs> PropTreeBasementContextMenuRequest;

        /// <summary>
        /// Raised for ComplexBasement tab changes; the routed event is left unhandled.
        /// </summary>
        public event Action<ComplexBasementTabChangedEventArgs> ComplexBasementTabChanged;

        /// <summary>
        /// Context panel button list events are passed on without marking the routed event handled.
        /// </summary>
        public event Action<GuiElements.ContextPanel.ContextPanelButtonListEventArgs> ContextPanelButtonListHighlightChanged;
        public event Action<GuiElements.ContextPanel.ContextPanelButtonListEventArgs> ContextPanelButtonListSelectionChanged;

        /// <summary>
        /// Each routed handler is kept in a field so UnSubscribeFromAllEvents can remove the same
        /// delegate it added. A field stays null until SubscribeToAllBubblingEvents runs, and the
        /// matching removal is skipped while it is null. Several of these delegates are registered
        /// for more than one routed event.
        /// </summary>
        private RoutedEventHandler _commandExecutedHandler;
        private RoutedEventHandler _commandCanExecute;
        private RoutedEventHandler _treeCommandCanExecute;
        private RoutedEventHandler _treeNodePreSelected;
        private RoutedEventHandler _treeNodeSelected;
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
        /// <summary>
        /// The key handlers are KeyEventHandler delegates because they attach to the standard
        /// UIElement.KeyDownEvent and KeyUpEvent rather than to custom routed events.
        /// </summary>
        private KeyEventHandler _keyDownHandler;
        private KeyEventHandler _keyUpHandler;
        private RoutedEventHandler _focusMDIHostHandler;
        private RoutedEventHandler _numericObjSelectionChanged;
        private RoutedEventHandler _numericGrpSelectionChanged;


        // LibraryTree related
        private RoutedEventHandler _libraryNodeSelected;
        /// <summary>
        /// Library tree handlers, each tied to exactly one routed event.
        /// </summary>
        private RoutedEventHandler _libraryNodeDoubleClick;
        private RoutedEventHandler _libraryNodeDragStarted;
        private RoutedEventHandler _libraryNodeDragOver;
        private RoutedEventHandler _libraryFilterChanged;
        private RoutedEventHandler _libraryListSelChanged;
        //Search Results for ComboBoxSearch
        private RoutedEventHandler _treeSearchResSelected;

        //Components panel
        private RoutedEventHandler _compNodeSelected;
        /// <summary>
        /// Component groups handlers; the node selection handler above belongs to
        /// ComponentGroupsTreeItem, and these two belong to ComponentGroupsControl.
        /// </summary>
        private RoutedEventHandler _compGrpSelectionChanged;
        private RoutedEventHandler _compGrpHeaderChanged;

        // Docking
        private RoutedEventHandler _panelActivated;

        // Props tree
        private RoutedEventHandler _propTreeToolBarCommand;
        /// <summary>
        /// Properties tree handlers. Each is tied to one routed event of PropertiesTree,
        /// PropertiesTreeNodeMain or the basement grid.
        /// </summary>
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
        /// <summary>
        /// Bound to the basement PropertiesGrid toolbar command event; it raises
        /// PropTreeBasementCommand.
        /// </summary>
        private RoutedEventHandler _propTreeBasementToolBarCommand;
        private RoutedEventHandler _propTreeBasementContextMenuRequest;

        /// <summary>
        /// Handlers for the complex basement tab switch and the context panel button list.
        /// </summary>
        private RoutedEventHandler _complexBasementTabChanged;
        private RoutedEventHandler _contextPanelButtonListHighlightChanged;
        private RoutedEventHandler _contextPanelButtonListSelectionChanged;

        // ========================================================================================

        public static readonly DependencyProperty IsOverlayEnabledProperty =
            DependencyProperty.Register(nameof(IsOverlayEnabled), typeof(bool), typeof(RoamingWindow), new UIPropertyMetadata(false));

        /// <summary>
        /// False by default. CheckMode turns it on for document view and mirror reflection content.
        /// </summary>
        public static readonly DependencyProperty ShowIsActiveBorderProperty =
            DependencyProperty.Register(nameof(ShowIsActiveBorder), typeof(bool), typeof(RoamingWindow), new UIPropertyMetadata(false));

        /// <summary>
        /// Maintained by UpdateIsActivityWithin: true while this window, or any window it owns at
        /// any depth, is active.
        /// </summary>
        public static readonly DependencyProperty IsActivityWithinProperty =
            DependencyProperty.Register(nameof(IsActivityWithin), typeof(bool), typeof(RoamingWindow), new UIPropertyMetadata(false));

        // ========================================================================================

        protected LayoutManager.LayoutManager _layoutManager;
        /// <summary>
        /// The opacity used during a drag. The Loaded handler sets it to 1.0 and the IsCaptured
        /// setter applies it, while ReleaseCapture clears the local Opacity value again.
        /// </summary>
        protected double _opacity;

        // ========================================================================================
        #region TransparentDrag

        protected Point referencePosition;
        /// <summary>
        /// isCaptured is the backing flag for IsCaptured. referencePosition holds the last cursor
        /// point in logical units: each drag move shifts the window by the cursor's offset from it
        /// and then replaces it.
        /// </summary>
        protected bool isCaptured;
        /// <summary>
        /// Reloaded from the application resource DragTriggerTreshold each time the window loads.
        /// </summary>
        private double _dragTriggerTreshold;

        #endregion
        // ========================================================================================

        private RoamingWindowShowPolicy _policy;

        // ========================================================================================

        protected RoamingWindow(LayoutManager.LayoutManager layoutManager, RoamingWindowShowPolicy policy = RoamingWindowShowPolicy.undef, bool temporary = false)
        {
            // Policy-driven constructor. The layout manager, Temporary flag and policy must be
            // stored before Init and placement run, because PlaceWindowAtReferencePoint reads both
            // _layoutManager and Temporary.
            _layoutManager = layoutManager;
            Temporary = temporary;
            _policy = policy;
            // Init runs InitializeComponent and hooks the lifecycle handlers before the window is
            // placed or shown, so the Loaded, Closing and SourceInitialized handlers are in place
            // for the first occurrence of each event.
            Init();
            // The window is placed at the cursor while the constructor runs. For the cursor
            // policy, OnContentRendered repeats this after the content has rendered; for the
            // screen policy, the Loaded handler calls CorrectWindowPosition.
            DetermineReferenceCursorPos();
            PlaceWindowAtReferencePoint();
            // Showing the window does not activate it, so keyboard focus stays where it was until
            // the user clicks into the window.
            this.ShowActivated = false;
        }

        /// <summary>
        /// Places the window at the given logical coordinates. No policy is passed, so _policy
        /// keeps the enum's default value. referencePosition starts at these coordinates, but the
        /// IsCaptured setter re-reads the cursor when a drag begins.
        /// </summary>
        protected RoamingWindow(LayoutManager.LayoutManager layoutManager, Point logicalCoordinates, bool temporary = false)
        {
            _layoutManager = layoutManager;
            Temporary = temporary;
            Init();
            referencePosition = logicalCoordinates;
            Left = logicalCoordinates.X;
            Top = logicalCoordinates.Y;
            this.ShowActivated = false;
        }

        private void Init()
        {
            // Builds the visual tree from the XAML before any handler can touch the content. Marks
            // the window dockable by default.
            this.InitializeComponent();
            Dockable = true;

            this.Loaded += RoamingWindow_Loaded;
            this.Unloaded += RoamingWindow_Unloaded;
            this.Closing += RoamingWindow_Closing;
            this.SourceInitialized += RoamingWindow_SourceInitialized;
            this.Closed += RoamingWindow_Closed;
            // SizeChanged both marks the layout dirty and, in test mode, records a pending resize
            // for the recorder.
            this.SizeChanged += RoamingWindow_SizeChanged;
        }

        /// <summary>
        /// For the cursor policy, this re-reads the cursor after the first render and moves the
        /// window there. Resetting _policy to undef first means later calls of this override leave
        /// the position alone.
        /// </summary>
        protected override void OnContentRendered(EventArgs e)
        {
            base.OnContentRendered(e);

            if (_policy == RoamingWindowShowPolicy.cursor)
            {
                _policy = RoamingWindowShowPolicy.undef;
                DetermineReferenceCursorPos();
                PlaceWindowAtReferencePoint();
            }
        }

        // ========================================================================================

        public bool IsOverlayEnabled
        {
            get { return (bool)GetValue(IsOverlayEnabledProperty); }
            set { SetValue(IsOverlayEnabledProperty, value); }
        }

        public bool ShowIsActiveBorder
        {
            get { return (bool)GetValue(ShowIsActiveBorderProperty); }
            set { SetValue(ShowIsActiveBorderProperty, value); }
        }

        public bool IsActivityWithin
        {
            get { return (bool)GetValue(IsActivityWithinProperty); }
            set { SetValue(IsActivityWithinProperty, value); }
        }

        /// <summary>
        /// Set only by the Closed handler; IsDisposed checks it before falling back to reflection.
        /// </summary>
        private bool _isClosed;
        public bool IsClosed => _isClosed;

        #region TransparentDrag
        /// <summary>
        /// Starting a capture (false to true) sets up the drag: it applies the drag opacity,
        /// attaches the move and button-up handlers, and watches the chrome window's deactivation.
        /// It also shows the size-all cursor, resets the reference point, notifies FeedbackDrag and
        /// captures the mouse. Assigning the current value does nothing.
        /// </summary>
        public bool IsCaptured
        {
            get { return isCaptured; }
            set
            {
                if (value != isCaptured)
                {
                    isCaptured = value;
                    if (isCaptured)
                    {
                        this.Opacity = _opacity;
                        // Each handler is removed before it is added, so repeated captures never
                        // attach it twice.
                        this.MouseMove -= RoamingWindow_MouseMove;
                        this.MouseMove += RoamingWindow_MouseMove;
                        this.MouseLeftButtonUp -= RoamingWindow_MouseLeftButtonUp;
                        this.MouseLeftButtonUp += RoamingWindow_MouseLeftButtonUp;
                        // While a drag lasts, deactivating the chrome window cancels the drag
                        // feedback through Wnd_Deactivated.
                        _layoutManager.ChromeWnd.Deactivated -= Wnd_Deactivated;
                        _layoutManager.ChromeWnd.Deactivated += Wnd_Deactivated;
                        Mouse.OverrideCursor = Cursors.SizeAll;
                        // The reference point is reset to the current cursor, so the first
                        // MouseMove delta is measured from where the drag began and not from an
                        // earlier placement.
                        DetermineReferenceCursorPos();
                        FeedbackDrag.OnDragBegin();
                        this.CaptureMouse();
                    }
                    else
                    {
                        // Only keyboard focus is cleared here. ReleaseCapture undoes the handlers,
                        // mouse capture, cursor and opacity, and it sets this property to false
                        // itself.
                        Keyboard.Focus(null);
                    }
                }
            }
        }
        #endregion
        // ========================================================================================

        public bool IsDisposed()
        {
            // Reports disposed as soon as the window has closed. Otherwise it reads the non-public
            // instance field _disposed declared on System.Windows.Window by reflection. If that
            // field cannot be found, the result stays false.
            bool disposed = IsClosed;
            if (!disposed)
            {
                FieldInfo fieldInfo = typeof(Window).GetField("_disposed", BindingFlags.Instance | BindingFlags.NonPublic);
                if (fieldInfo != null)
                {
                    disposed = (bool)fieldInfo.GetValue(this);
                }
            }
            return disposed;
        }

        // ========================================================================================

        public bool Dockable { get; set; }
        /// <summary>
        /// Exposes the layout manager this window was created with; IWindow consumers and
        /// Tree_CommandCanExecute read its Id.
        /// </summary>
        public LayoutManager.LayoutManager WindowLayoutManager => _layoutManager;
        /// <summary>
        /// For a temporary window, creation, placement, drag moves and resizes never call
        /// SetIsDirty, so it never marks the layout as changed.
        /// </summary>
        public bool Temporary { get; private set; }

        // ========================================================================================

        internal static RoamingWindow CreateInCoordinates(LayoutManager.LayoutManager layoutManager,
            FrameworkElement content, Point coordinates, bool temporary = false)
        {
            // Each factory follows the same order: build the window around its content, add it to
            // the layout manager, mark the layout dirty unless the window is temporary, then let
            // CheckMode adjust transparency and compatibility mode for the content kind.
            RoamingWindow res = new RoamingWindow(layoutManager, coordinates, temporary) { Content = content };
            layoutManager.Add(res, true);
            if (!temporary)
            {
                layoutManager.SetIsDirty();
            }
            CheckMode(res);
            return res;
        }

        /// <summary>
        /// Uses the cursor policy: the window is placed at the cursor in the constructor and again
        /// once its content has rendered.
        /// </summary>
        internal static RoamingWindow CreateExactlyAtCursor(LayoutManager.LayoutManager layoutManager,
            FrameworkElement content, Boolean temporary = false)
        {
            RoamingWindow res = new RoamingWindow(layoutManager, RoamingWindowShowPolicy.cursor, temporary) { Content = content };
            layoutManager.Add(res, true);
            if (!temporary)
            {
                layoutManager.SetIsDirty();
            }
            CheckMode(res);
            return res;
        }

        /// <summary>
        /// Uses the screen policy: the window is placed at the cursor in the constructor, then
        /// CorrectWindowPosition runs in the Loaded handler.
        /// </summary>
        internal static RoamingWindow CreateNearCursor(LayoutManager.LayoutManager layoutManager,
            FrameworkElement content, Boolean temporary = false)
        {
            RoamingWindow res = new RoamingWindow(layoutManager, RoamingWindowShowPolicy.screen, temporary) { Content = content };
            layoutManager.Add(res, true);
            if (!temporary)
            {
                layoutManager.SetIsDirty();
            }
            CheckMode(res);
            return res;
        }

        // ========================================================================================

        protected override void OnActivated(EventArgs e)
        {
            // On activation, focus moves to the first focusable element inside the window, and the
            // activity flag is refreshed so IsActivityWithin turns true.
            base.OnActivated(e);
            MoveFocus(new TraversalRequest(FocusNavigationDirection.First));
            UpdateIsActivityWithin();
        }

        /// <summary>
        /// Alt+F4 arrives as a system key, so SystemKey is checked rather than Key. Marking it
        /// handled in this class handler also keeps the instance KeyDown handler added with
        /// AddHandler from seeing it, because that handler only receives unhandled events. As a
        /// result, KeyDown subscribers never receive Alt+F4.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.SystemKey == Key.F4 &&
                Keyboard.Modifiers == ModifierKeys.Alt)
            {
                e.Handled = true;
                CloseEvent?.Invoke();
            }
            else
            {
                base.OnKeyDown(e);
            }
        }

        /// <summary>
        /// Empty hook for derived windows. It is attached to the layout manager's
        /// WorkAreaGeometryChanged in Loaded and detached in both Unloaded and WindowClosing.
        /// </summary>
        protected virtual void OnWorkAreaGeometryChanged(Rect oldRect, Rect newRect)
        {
        }

        // ========================================================================================

        private static void CheckMode(RoamingWindow wnd)
        {
            // Decides, by content type, whether the window turns off AllowsTransparency and puts
            // the hosted control into compatibility mode. The first content type that matches ends
            // the method, even when its inner test fails. The PanelID tests are plain arithmetic:
            // PanelID - 1001 == 1 holds only for 1002, == 7 only for 1008, and == 8 only for 1009.
            if (wnd.Content is RoamingGroupHost tabbedGroup && tabbedGroup.DataContext is GroupsPanelModel)
            {
                wnd.AllowsTransparency = false;
                tabbedGroup.IsCompatibilityMode = true;
                return;
            }
            if (wnd.Content is RoamingMasterDetail masterDetail)
            {
                if (masterDetail.DataContext is MasterDetailModel groupModel && (groupModel.PanelID - 1001) == 1)
                {
                    wnd.AllowsTransparency = false;
                    masterDetail.IsCompatibilityMode = true;
                }
                return;
            }
            if (wnd.Content is RoamingPropertiesMasterDetail properties)
            {
                if (properties.DataContext is MasterDetailModel groupModel && (groupModel.PanelID - 1001) == 7)
                {
                    wnd.AllowsTransparency = false;
                    properties.IsCompatibilityMode = true;
                }
                return;
            }
            if (wnd.Content is RoamingExtendedPropertiesTree extendedProperties)
            {
                if (extendedProperties.DataContext is MasterDetailModel groupModel && (groupModel.PanelID - 1001) == 8)
                {
                    wnd.AllowsTransparency = false;
                    extendedProperties.IsCompatibilityMode = true;
                }
                return;
            }

            // Document view and mirror reflection content also turn on ShowIsActiveBorder; other
            // RoamingContentControl data contexts leave the window unchanged.
            if (wnd.Content is RoamingContentControl container)
            {
                if (container.DataContext is DocumentViewWindowModel || container.DataContext is MirrorReflectionWindowModel)
                {
                    wnd.AllowsTransparency = false;
                    wnd.ShowIsActiveBorder = true;
                    container.IsCompatibilityMode = true;
                }
                return;
            }
        }

        /// <summary>
        /// Copies this window's enabled state onto its owner, so disabling a roaming window also
        /// disables the window that owns it; a window without an owner is left alone.
        /// </summary>
        private void RoamingWindow_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.Owner != null)
            {
                this.Owner.IsEnabled = this.IsEnabled;
            }
        }

        /// <summary>
        /// Reads the cursor in physical pixels and stores it in logical units through DPIAwareness.
        /// If GetPhysicalCursorPos returns false, referencePosition keeps its previous value.
        /// </summary>
        protected void DetermineReferenceCursorPos()
        {
            WinAPI.POINT physicalPoint = new WinAPI.POINT();
            if (WinAPI.GetPhysicalCursorPos(ref physicalPoint))
            {
                referencePosition = DPIAwareness.ScaleToLogical(new Point(physicalPoint.X, physicalPoint.Y));
            }
        }

        /// <summary>
        /// Moves the window's top-left corner to referencePosition, so the corner, not the centre,
        /// lands on the cursor. Derived windows may override the placement.
        /// </summary>
        protected virtual void PlaceWindowAtReferencePoint()
        {
            Left = referencePosition.X;
            Top = referencePosition.Y;
            if (!Temporary)
            {
                _layoutManager.SetIsDirty();
            }
        }

        /// <summary>
        /// Ends a mouse drag. Capture is released first, which also detaches this handler. The
        /// release point is then converted from window-relative to screen coordinates and handed to
        /// ReleaseDrag.
        /// </summary>
        private void RoamingWindow_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (isCaptured)
            {
                ReleaseCapture(false);
                Point screen = PointToScreen(e.GetPosition(this));
                ReleaseDrag(screen);
            }
        }

        /// <summary>
        /// Ends a drag when no button-up reaches the window, for example when it is triggered from
        /// outside. The drop point comes from GetCursorPos, which is already in screen coordinates,
        /// so no PointToScreen step is needed.
        /// </summary>
        internal void ForceRoamingWindow_MouseLeftButtonUp()
        {
            if (isCaptured)
            {
                ReleaseCapture(false);

                WinAPI.POINT cursorPos =  new WinAPI.POINT();
                WinAPI.GetCursorPos(out cursorPos);
                Point screen =  new Point(cursorPos.X, cursorPos.Y);
                ReleaseDrag(screen);
            }
        }

        /// <summary>
        /// Hands the screen drop point to FeedbackDrag, then lets dockable content react through
        /// AfterDropped; content that is not IDockable gets no call.
        /// </summary>
        protected void ReleaseDrag(Point screen)
        {
            FeedbackDrag.OnDrop(screen);
            if (this.Content is IDockable dockableContent)
            {
                dockableContent.AfterDropped();
            }
        }

        /// <summary>
        /// Moves the window by the cursor's offset since the last event, in logical units, then
        /// stores the new cursor point as the reference. For example, with the reference at
        /// (100,100) and the cursor now at logical (110,95), Left grows by 10, Top shrinks by 5,
        /// and the reference becomes (110,95). FeedbackDrag receives the unscaled screen point.
        /// </summary>
        protected virtual void RoamingWindow_MouseMove(object sender, MouseEventArgs e)
        {
            if (isCaptured)
            {
                Point screen = PointToScreen(e.GetPosition(this));
                Left += DPIAwareness.ScaleToLogicalX(screen.X) - referencePosition.X;
                Top += DPIAwareness.ScaleToLogicalY(screen.Y) - referencePosition.Y;
                referencePosition = DPIAwareness.ScaleToLogical(screen);
                FeedbackDrag.OnDragMove(screen);
                if (!Temporary)
                {
                    _layoutManager.SetIsDirty();
                }
            }
        }

        /// <summary>
        /// The recording condition requires test mode, the left button held, FeedbackDrag unlocked
        /// and some element holding capture, which in practice is a border resize by mouse. Only
        /// the latest SizeChangedEventArgs is kept, and it waits for the button-up.
        /// </summary>
        private void RoamingWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (!Temporary)
            {
                _layoutManager.SetIsDirty();
            }
            if (ProductInfo.IsTestMode && Mouse.LeftButton == MouseButtonState.Pressed && !FeedbackDrag.Lock && Mouse.Captured != null)
            {
                _sizeInfo = e;
            }
        }

        /// <summary>
        /// Detaches the handlers that Loaded attached outside the routed set. The routed handlers
        /// stay attached until WindowClosing.
        /// </summary>
        private void RoamingWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            _layoutManager.WorkAreaGeometryChanged -= OnWorkAreaGeometryChanged;
            this.IsEnabledChanged -= RoamingWindow_IsEnabledChanged;
            this.PreviewMouseLeftButtonUp -= RoamingWindow_PreviewMouseLeftButtonUp;
            this.PreviewMouseMove -= RoamingWindow_PreviewMouseMove;
        }

        /// <summary>
        /// Reads the drag threshold and resets the drag opacity, wires enabled-state mirroring and
        /// the work-area hook, then attaches all routed handlers. The cast to double expects the
        /// DragTriggerTreshold resource to hold a double.
        /// </summary>
        private void RoamingWindow_Loaded(object sender, RoutedEventArgs e)
        {
            _dragTriggerTreshold = (double)Application.Current.Resources["DragTriggerTreshold"];
            _opacity = 1.0;
            this.IsEnabledChanged += RoamingWindow_IsEnabledChanged;
            _layoutManager.WorkAreaGeometryChanged += OnWorkAreaGeometryChanged;
            // This runs on every Loaded event; each pass creates fresh delegates and stores them
            // in the fields.
            SubscribeToAllBubblingEvents();

            // The screen policy corrects the window position only once the window has loaded.
            if (_policy == RoamingWindowShowPolicy.screen)
            {
                this.CorrectWindowPosition();
            }

            this.PreviewMouseLeftButtonUp += RoamingWindow_PreviewMouseLeftButtonUp;
            this.PreviewMouseMove += RoamingWindow_PreviewMouseMove;

            // Test mode only: mouse recording starts, and a uid is given to the first Grid in the
            // window so resizes can be recorded. The uid is built from the LayoutObjectID of the
            // first element whose DataContext is an ILayoutObject, or from a fixed name for the
            // customizing dialog.
            if (ProductInfo.IsTestMode)
            {
                Recorder.Instance.MouseListen(this);
                var grid = GuiUtils.VisualTreeHelper.GetChild<System.Windows.Controls.Grid>(this, null);
                var contentElement = GuiUtils.VisualTreeHelper.FindWithCondition(this, true, el => el != null && (el as FrameworkElement).DataContext is ILayoutObject) as FrameworkElement;
                var isTransp = GuiUtils.VisualTreeHelper.GetChild<RoamingContentControl>(this)?.DataContext is CustomizingModeDlgContent;
                if ((grid != null && contentElement != null) || isTransp)
                {
                    // For example, a layout object id of Props gives the Grid the uid
                    // Resizable_Props; PreviewMouseLeftButtonUp later looks for an element whose
                    // uid contains Resizable.
                    var uid = isTransp ? "CustomizingModeDlg" : (contentElement.DataContext as ILayoutObject).LayoutObjectID;
                    grid.Uid = $"Resizable_" + $"{uid}";
                }
            }
        }

        /// <summary>
        /// Completes a test-mode resize. When SizeChanged has stored a pending size, the element
        /// tagged Resizable is recorded with the new width, height and current Left/Top. The
        /// pending size is then cleared, so each resize is recorded at most once.
        /// </summary>
        private void RoamingWindow_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (ProductInfo.IsTestMode && _sizeInfo != null)
            {
                var wndChild = GuiUtils.VisualTreeHelper.FindWithCondition(this, true, el => el.Uid.Contains("Resizable"));
                if (wndChild != null)
                {
                    Recorder.Instance.AddResizeAction(wndChild, _sizeInfo.NewSize.Width, _sizeInfo.NewSize.Height, new Point(Left, Top));
                }
                _sizeInfo = null;
            }
        }

        /// <summary>
        /// In test mode, reports the uid of the named element nearest the mouse and the cursor
        /// position relative to the main window through TestUtil.ViewUidInfoCallback. The uid text
        /// stays empty when no element is found.
        /// </summary>
        private void RoamingWindow_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (ProductInfo.IsTestMode)
            {
                var el = TestUtil.FindNearNamedElementByMouse();
                var uidText = string.Empty;
                if (el != null)
                {
                    uidText = el.ConstructFullUid();
                }
                var mainOffset = e.GetPosition(System.Windows.Application.Current.MainWindow);
                TestUtil.ViewUidInfoCallback(string.Format("{0} X:{1}  Y:{2}", uidText, mainOffset.X, mainOffset.Y));
            }
        }

        /// <summary>
        /// Pending resize captured during a test-mode mouse drag; null while nothing waits to be
        /// recorded.
        /// </summary>
        SizeChangedEventArgs _sizeInfo;

        /// <summary>
        /// Standard Win32 message ids handled by WndProc. SW_PARENTOPENING is the lParam that
        /// WM_SHOWWINDOW carries when a window is being shown because its owner is being restored.
        /// </summary>
        private const int WM_SHOWWINDOW = 0x0018;
        private const int WM_MOUSEACTIVATE = 0x0021;
        private const int WM_MOUSEWHEEL = 0x020A;
        private const int SW_PARENTOPENING = 3;

        /// <summary>
        /// Adds WndProc as a hook once the native handle exists, which is the first point where an
        /// HwndSource can be obtained for this window.
        /// </summary>
        private void RoamingWindow_SourceInitialized(object sender, EventArgs e)
        {
            HwndSource source = HwndSource.FromHwnd(new WindowInteropHelper(this).Handle);
            source.AddHook(new HwndSourceHook(WndProc));
            InvalidateMeasure();
        }
        /// <summary>
        /// Filters three native messages before WPF processes them; every other message passes
        /// through with a zero result and handled left false.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                case WM_SHOWWINDOW:
                    object roamingWindow = (this.Content as FrameworkElement)?.DataContext;
                    // When the work area is maximized and the content's data context is a layout
                    // object the ledger marks as hideable, a show caused by the owner opening
                    // (wParam 1, lParam SW_PARENTOPENING) is swallowed, so the window stays
                    // hidden. All other show messages pass on.
                    if (_layoutManager.IsMaximizedWorkArea
                        && roamingWindow != null
                        && ApplicationModels.LayoutObjectsIdLedger.IsLayoutObjectSuitableForHide(roamingWindow as ILayoutObject))
                    {
                        if ((long)wParam == 1 && (long)lParam == SW_PARENTOPENING)
                        {
                            handled = true;
                        }
                    }
                    return IntPtr.Zero;
                case WM_MOUSEACTIVATE:
                    // Prevents activation by mouse click if child windows are in a modal state.
                    if (!this.IsEnabled)
                    {
                        handled = true;
                        return new IntPtr(4); // Mouse event not processed on modal windows.
                    }
                    // An enabled window takes the click, but first it puts the chrome window at
                    // the top of the Z-order without moving, resizing or activating it. It then
                    // runs AppWindowActivatedCommand on the chrome window.
                    handled = true;
                    WinAPI.SetWindowPos(new WindowInteropHelper(WindowLayoutManager.ChromeWnd).Handle, WinAPI.HwndInsertAfter.Top, 0, 0, 0, 0, WinAPI.SetWindowPosFlags.SWP_NOSIZE | WinAPI.SetWindowPosFlags.SWP_NOMOVE | WinAPI.SetWindowPosFlags.SWP_NOACTIVATE);
                    new AppWindowActivatedCommand().Execute(WindowLayoutManager.ChromeWnd, true);
                    return new IntPtr(1);
                // Forwards the wheel message to whatever window lies under the cursor, when that
                // is not this window, so scrolling follows the mouse rather than keyboard focus.
                // When the cursor is over this window's own handle, the message is processed
                // normally.
                case WM_MOUSEWHEEL:
                    {
                        WinAPI.POINT pnt;
                        WinAPI.GetCursorPos(out pnt);
                        IntPtr handler = new WindowInteropHelper(this).Handle;
                        IntPtr photoWnd = WinAPI.WindowFromPoint(pnt);

                        if (photoWnd != handler)
                        {
                            handled = true;
                            WinAPI.SendMessage(photoWnd, unchecked((uint)msg), wParam, lParam);
                        }
                        return IntPtr.Zero;
                    }
                default:
                    return IntPtr.Zero;
            }
        }

        /// <summary>
        /// Closing always runs the teardown in WindowClosing. The close is never cancelled here.
        /// </summary>
        private void RoamingWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            WindowClosing();
        }

        /// <summary>
        /// Marks the window as closed for IsClosed and IsDisposed once closing has finished.
        /// </summary>
        private void RoamingWindow_Closed(object sender, EventArgs e)
        {
            _isClosed = true;
        }

        /// <summary>
        /// The teardown follows a fixed order: drop the work-area hook, end any drag in progress,
        /// detach the routed handlers, then remove the window from the layout manager. An override
        /// that does not call the base skips all four steps.
        /// </summary>
        protected virtual void WindowClosing()
        {
            _layoutManager.WorkAreaGeometryChanged -= OnWorkAreaGeometryChanged;
            ReleaseCapture(true);
            UnSubscribeFromAllEvents();
            _layoutManager.Remove(this);
        }

        /// <summary>
        /// Losing activation cancels any drag feedback and closes popups that stay open. It also
        /// refreshes IsActivityWithin, which stays true only if an owned window became active.
        /// </summary>
        protected override void OnDeactivated(EventArgs e)
        {
            base.OnDeactivated(e);
            Wnd_Deactivated(null, null);
            _layoutManager.CloseStaysOpenPopup();
            UpdateIsActivityWithin();
        }

        /// <summary>
        /// Called with null arguments from OnDeactivated, and as a handler on the chrome window's
        /// Deactivated during a drag. It only cancels FeedbackDrag, so overrides may ignore the
        /// arguments.
        /// </summary>
        protected virtual void Wnd_Deactivated(object sender, EventArgs e)
        {
            FeedbackDrag.Cancel();
        }

        /// <summary>
        /// Empty hook that derived windows can override.
        /// </summary>
        public virtual void DragCancelled()
        {

        }

        /// <summary>
        /// The base window always reports that it needs an overlay; derived windows may answer
        /// otherwise.
        /// </summary>
        public virtual bool NeedOverlay()
        {
            return true;
        }

        /// <summary>
        /// Undoes everything a capture set up. It is called from button-up, PreDrop and
        /// WindowClosing.
        /// </summary>
        internal virtual void ReleaseCapture(bool isClosing)
        {
            // Setting IsCaptured to false first runs its setter, which clears keyboard focus only
            // if a capture was active. The remaining removals and resets run either way, so
            // calling this with no capture active just repeats them.
            IsCaptured = false;
            this.MouseMove -= RoamingWindow_MouseMove;
            this.MouseLeftButtonUp -= RoamingWindow_MouseLeftButtonUp;
            _layoutManager.ChromeWnd.Deactivated -= Wnd_Deactivated;
            this.ReleaseMouseCapture();
            Mouse.OverrideCursor = null;
            // Clearing the local value, rather than assigning one, lets Opacity fall back to its
            // style or default value instead of keeping the drag value.
            this.ClearValue(OpacityProperty);
        }

        /// <summary>
        /// Attaches only for a non-null window that this window currently owns, so IsActivityWithin
        /// follows activation of owned windows. Each call should be paired with
        /// UnsubscribeChildActivated, which removes the handler without checking ownership.
        /// </summary>
        internal void SubscribeChildActivated(Window childWnd)
        {
            if (childWnd != null && this.OwnedWindows.OfType<Window>().FirstOrDefault(n => n == childWnd) != null)
            {
                childWnd.Activated += ChildWnd_Activated;
            }
        }

        internal void UnsubscribeChildActivated(Window childWnd)
        {
            childWnd.Activated -= ChildWnd_Activated;
        }

        /// <summary>
        /// Same ownership check as SubscribeChildActivated; a window that is null or not owned gets
        /// no handler.
        /// </summary>
        internal void SubscribeChildDeactivated(Window childWnd)
        {
            if (childWnd != null && this.OwnedWindows.OfType<Window>().FirstOrDefault(n => n == childWnd) != null)
            {
                childWnd.Deactivated += ChildWnd_Deactivated;
            }
        }

        internal void UnsubscribeChildDeactivated(Window childWnd)
        {
            childWnd.Deactivated -= ChildWnd_Deactivated;
        }

        private void ChildWnd_Activated(object sender, EventArgs e)
        {
            UpdateIsActivityWithin();
        }

        private void ChildWnd_Deactivated(object sender, EventArgs e)
        {
            UpdateIsActivityWithin();
        }

        /// <summary>
        /// True when this window is active; otherwise it asks the owned-window tree.
        /// </summary>
        private void UpdateIsActivityWithin()
        {
            if (IsActive)
            {
                IsActivityWithin = true;
            }
            else
            {
                IsActivityWithin = CheckOwnedWindowsActivity(this);
            }
        }

        /// <summary>
        /// Depth-first search through owned windows and the windows they own. For example, if A
        /// owns B and B owns C, and only C is active, checking A visits B, finds B inactive,
        /// recurses into B, finds C active and returns true. With no owned windows it returns
        /// false.
        /// </summary>
        private bool CheckOwnedWindowsActivity(Window wnd)
        {
            foreach (Window owned in wnd.OwnedWindows)
            {
                if (owned.IsActive || CheckOwnedWindowsActivity(owned))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Test drag setup: registers this window with FeedbackDrag, starts a capture through
        /// IsCaptured (cursor, handlers, reference point, OnDragBegin) and then locks FeedbackDrag.
        /// The lock also stops SizeChanged from recording resizes.
        /// </summary>
        public void PrepareTestDragDropData()
        {
            FeedbackDrag.RoamingWindow = this;
            this.IsCaptured = true;
            FeedbackDrag.Lock = true;
        }

        /// <summary>
        /// Test-driven move. The window shifts by the difference between the scaled point and
        /// referencePosition, in logical units, and the layout is marked dirty unless the window is
        /// temporary.
        /// </summary>
        public void DragMoving(Point movingPoint)
        {
            Left += DPIAwareness.ScaleToLogicalX(movingPoint.X) - referencePosition.X;
            Top += DPIAwareness.ScaleToLogicalY(movingPoint.Y) - referencePosition.Y;

            if (!Temporary)
            {
                _layoutManager.SetIsDirty();
            }
        }

        /// <summary>
        /// Ends the capture before a test drop; the drop point itself is not used here.
        /// </summary>
        public void PreDrop(Point dropPoint)
        {
            this.ReleaseCapture(false);
        }

        // ========================================================================================
        #region Bubbling events

        private void SubscribeToAllBubblingEvents()
        {
            // Each delegate is created, stored in its field and registered through AddHandler, so
            // routed events bubbling up from any content in the window reach it. Delegates created
            // early are reused further down for draft, explorer and layers events, which only
            // works because their fields are assigned before those reuses.
            _commandExecutedHandler = new RoutedEventHandler(RoamingWindow_CommandExecuted);
            AddHandler(Property.CommandExecutedEvent, _commandExecutedHandler);
            _commandCanExecute = new RoutedEventHandler(RoamingWindow_CommandCanExecute);
            AddHandler(Property.CommandCanExecuteEvent, _commandCanExecute);
            _treeCommandCanExecute = new RoutedEventHandler(Tree_CommandCanExecute);
            AddHandler(RegularTree.ToolBarCommandCanExecEvent, _treeCommandCanExecute);
            _treeNodePreSelected = new RoutedEventHandler(Tree_NodePreSelected);
            AddHandler(RegularTreeItem.NodePreSelectedEvent, _treeNodePreSelected);
            _treeNodeSelected = new RoutedEventHandler(Tree_NodeSelected);
            AddHandler(RegularTreeItem.NodeSelectedEvent, _treeNodeSelected);
            _treeNodeDoubleClick = new RoutedEventHandler(Tree_NodeDoubleClick);
            AddHandler(RegularTreeItem.NodeDoubleClickEvent, _treeNodeDoubleClick);
            _treeNodeContextMenuInvoked = new RoutedEventHandler(Tree_NodeContextMenuInvoked);
            AddHandler(RegularTreeItem.ContextMenuInvokedEvent, _treeNodeContextMenuInvoked);
            _treeNodeErrorDescInvoked = new RoutedEventHandler(Tree_NodeErrorDescInvoked);
            AddHandler(RegularTreeItem.ErrorDescriptionInvokedEvent, _treeNodeErrorDescInvoked);
            _treeNodeFinStep = new RoutedEventHandler(Tree_NodeFinStep);
            AddHandler(RegularTree.RollbackFinStepEvent, _treeNodeFinStep);
            _treeNodeFinSet = new RoutedEventHandler(Tree_NodeFinSet);
            AddHandler(RegularTree.RollbackFinSetEvent, _treeNodeFinSet);
            _treeNodeFinGhost = new RoutedEventHandler(Tree_NodeFinGhost);
            AddHandler(RegularTreeItem.RollbackFinGhostEvent, _treeNodeFinGhost);
            _treeNodeLoadTypeChanged = new RoutedEventHandler(Tree_NodeLoadTypeChanged);
            AddHandler(LoadTypeSelector.LoadTypeChangedEvent, _treeNodeLoadTypeChanged);
            _treeNodeVisibilityChanged = new RoutedEventHandler(Tree_NodeVisibilityChanged);
            AddHandler(VisibilityModeSelector.VisibilityChangedEvent, _treeNodeVisibilityChanged);
            _treeNodeEditModeChanged = new RoutedEventHandler(Tree_NodeEditModeChanged);
            AddHandler(EditModeSelector.EditModeChangedEvent, _treeNodeEditModeChanged);
            _treeNodeEmbodimentChanged = new RoutedEventHandler(Tree_NodeEmbodimentChanged);
            AddHandler(EmbodimentSelector.EmbodimentChangedEvent, _treeNodeEmbodimentChanged);
            _treeNodeProjectionChanged = new RoutedEventHandler(Tree_NodeProjectionChanged);
            AddHandler(ProjectionSelector.ProjectionChangedEvent, _treeNodeProjectionChanged);
            _treeNodeCalcChanged = new RoutedEventHandler(Tree_NodeCalcChanged);
            AddHandler(Subject2CalculationsSelector.CalcChangedEvent, _treeNodeCalcChanged);
            _treeNodeActivityChanged = new RoutedEventHandler(Tree_NodeActivityChanged);
            AddHandler(ActivitySelector.ActivityChangedEvent, _treeNodeActivityChanged);
            _treeNodeDragStarted = new RoutedEventHandler(Tree_NodeDragStarted);
            AddHandler(RegularTreeItem.NodeDragStartedEvent, _treeNodeDragStarted);
            _treeNodeDragOver = new RoutedEventHandler(Tree_NodeDragOver);
            AddHandler(RegularTreeItem.NodeDragOverEvent, _treeNodeDragOver);
            _treeNodeDropped = new RoutedEventHandler(Tree_NodeDropped);
            AddHandler(RegularTreeItem.NodeDroppedEvent, _treeNodeDropped);
            _treeNodeHeaderEditRequest = new RoutedEventHandler(Tree_NodeHeaderEditRequest);
            AddHandler(RegularTree.NodeHeaderEditRequestEvent, _treeNodeHeaderEditRequest);
            _treeNodeHeaderEdited = new RoutedEventHandler(Tree_NodeHeaderEdited);
            AddHandler(RegularTreeItem.NodeHeaderEditedEvent, _treeNodeHeaderEdited);
            _treeCompositionChanged = new RoutedEventHandler(Tree_CompositionChanged);
            AddHandler(RegularTree.TreeCompositionChangedEvent, _treeCompositionChanged);
            _treeToolBarCommand = new RoutedEventHandler(Tree_ToolBarCommand);
            AddHandler(RegularTree.ToolBarCommandEvent, _treeToolBarCommand);
            _treeNodeExpanded = new RoutedEventHandler(Tree_NodeExpanded);
            AddHandler(RegularTreeItem.NodeExpandedEvent, _treeNodeExpanded);
            _treeNodeCollapsed = new RoutedEventHandler(Tree_NodeCollapsed);
            AddHandler(RegularTreeItem.NodeCollapsedEvent, _treeNodeCollapsed);
            _treeNodeStateCommand = new RoutedEventHandler(Tree_NodeStateCommand);
            AddHandler(RegularTreeItem.NodeStateCommandEvent, _treeNodeStateCommand);
            _varSelectionChanged = new RoutedEventHandler(VarTree_SelectionChanged);
            AddHandler(VarTreeItem.SelectionChangedEvent, _varSelectionChanged);
            _varEditCommitted = new RoutedEventHandler(VarTree_EditCommitted);
            AddHandler(VarTreeItem.EditCommittedEvent, _varEditCommitted);
            _varEditRejected = new RoutedEventHandler(VarTree_EditRejected);
            AddHandler(VarTreeItem.EditRejectedEvent, _varEditRejected);
            _varContextMenuInvoked = new RoutedEventHandler(VarTree_ContextMenuInvoked);
            AddHandler(VarTreeItem.ContextMenuInvokedEvent, _varContextMenuInvoked);
            _varDeleted = new RoutedEventHandler(VarTree_ItemDeleted);
            AddHandler(VarTreeItem.VarDeletedEvent, _varDeleted);
            _varNodeExpanded = new RoutedEventHandler(Var_NodeExpanded);
            AddHandler(VarTreeItem.VarExpandedEvent, _varNodeExpanded);
            _varNodeCollapsed = new RoutedEventHandler(Var_NodeCollapsed);
            AddHandler(VarTreeItem.VarCollapsedEvent, _varNodeCollapsed);
            _varNodeErrorDescInvoked = new RoutedEventHandler(Var_NodeErrorDescInvoked);
            AddHandler(VarTreeItem.ErrorDescriptionInvokedEvent, _varNodeErrorDescInvoked);
            _varToleranceInvocation = new RoutedEventHandler(Var_ToleranceInvocation);
            AddHandler(VarTreeItem.ToleranceInvocationEvent, _varToleranceInvocation);
            _varTreeFilterChanged = new RoutedEventHandler(VarTree_FilterChanged);
            AddHandler(VarTree.VarTree.FilterChangedEvent, _varTreeFilterChanged);
            _draftTreeNodePreSelected = new RoutedEventHandler(DraftTree_NodePreSelected);
            AddHandler(DraftTreeItem.NodePreSelectedEvent, _draftTreeNodePreSelected);
            _draftTreeNodeSelected = new RoutedEventHandler(DraftTree_NodeSelected);
            AddHandler(DraftTreeItem.NodeSelectedEvent, _draftTreeNodeSelected);
            _draftTreeNodeDoubleClick = new RoutedEventHandler(DraftTree_NodeDoubleClick);
            AddHandler(DraftTreeItem.NodeDoubleClickEvent, _draftTreeNodeDoubleClick);
            _draftTreeNodeIconDoubleClick = new RoutedEventHandler(DraftTree_NodeIconDoubleClick);
            AddHandler(DraftTreeItem.NodeIconDoubleClickEvent, _draftTreeNodeIconDoubleClick);
            _draftTreeNodeContextMenuInvoked = new RoutedEventHandler(DraftTree_NodeContextMenuInvoked);
            AddHandler(DraftTreeItem.ContextMenuInvokedEvent, _draftTreeNodeContextMenuInvoked);
            _draftTreeNodeErrorDescInvoked = new RoutedEventHandler(DraftTree_NodeErrorDescInvoked);
            AddHandler(DraftTreeItem.ErrorDescriptionInvokedEvent, _draftTreeNodeErrorDescInvoked);
            _draftTreeNodeDragStarted = new RoutedEventHandler(DraftTree_NodeDragStarted);
            AddHandler(DraftTreeItem.NodeDragStartedEvent, _draftTreeNodeDragStarted);
            _draftTreeNodeDragOver = new RoutedEventHandler(DraftTree_NodeDragOver);
            AddHandler(DraftTreeItem.NodeDragOverEvent, _draftTreeNodeDragOver);
            _draftTreeNodeDropped = new RoutedEventHandler(DraftTree_NodeDropped);
            AddHandler(DraftTreeItem.NodeDroppedEvent, _draftTreeNodeDropped);
            _draftTreeAttributeChanged = new RoutedEventHandler(DraftTree_AttributeChanged);
            AddHandler(DraftAttributeSelector.AttributeChangedEvent, _draftTreeAttributeChanged);
            _draftTreeColorPicked = new RoutedEventHandler(DraftTree_ColorPicked);
            AddHandler(DraftAttributeViewColor.ColorPickedEvent, _draftTreeColorPicked);
            _draftTreeColorContext = new RoutedEventHandler(DraftTree_ColorContext);
            AddHandler(DraftAttributeViewColor.ColorContextMenuEvent, _draftTreeColorContext);
            // The draft tree's header edit request and edited events reuse the regular tree
            // delegates, so they raise TreeNodeHeaderEditRequest and TreeNodeHeaderEdited.
            AddHandler(DraftTreeControl.NodeHeaderEditRequestEvent, _treeNodeHeaderEditRequest);
            AddHandler(DraftTreeItem.NodeHeaderEditedEvent, _treeNodeHeaderEdited);
            // One delegate serves delete requests from draft, regular and layers tree items, all
            // raising TreeDeleteNode.
            _treeDeleteNode = new RoutedEventHandler(Tree_DeleteNode);
            AddHandler(DraftTreeItem.DeleteNodeEvent, _treeDeleteNode);
            AddHandler(RegularTreeItem.DeleteNodeEvent, _treeDeleteNode);
            AddHandler(LayersTreeItem.DeleteNodeEvent, _treeDeleteNode);
            // The draft explorer's toolbar, expand, collapse and state-command events reuse the
            // regular tree delegates.
            AddHandler(DraftExplorerControl.ToolBarCommandEvent, _treeToolBarCommand);
            AddHandler(DraftTreeItem.NodeExpandedEvent, _treeNodeExpanded);
            AddHandler(DraftTreeItem.NodeCollapsedEvent, _treeNodeCollapsed);
            AddHandler(DraftTreeItem.NodeStateCommandEvent, _treeNodeStateCommand);
            _draftTreeViewChanged = new RoutedEventHandler(DraftTree_ViewChanged);
            AddHandler(DraftExplorerControl.ViewChangedEvent, _draftTreeViewChanged);
            _draftTreeLayerChanged = new RoutedEventHandler(DraftTree_LayerChanged);
            AddHandler(DraftExplorerControl.LayerChangedEvent, _draftTreeLayerChanged);
            _draftTreeViewLinkClicked = new RoutedEventHandler(DraftTree_ViewLinkClicked);
            AddHandler(DraftExplorerControl.ViewLinkClickedEvent, _draftTreeViewLinkClicked);
            _draftTreeLayerLinkClicked = new RoutedEventHandler(DraftTree_LayerLinkClicked);
            AddHandler(DraftExplorerControl.LayerLinkClickedEvent, _draftTreeLayerLinkClicked);
            _draftTreeFilterChanged = new RoutedEventHandler(DraftTree_FilterChanged);
            AddHandler(DraftExplorerControl.FilterChangedEvent, _draftTreeFilterChanged);
            // The key handlers are added without handledEventsToo, so they only see key events
            // that no descendant has marked handled.
            _keyDownHandler = new KeyEventHandler(RoamingWindow_KeyDown);
            AddHandler(UIElement.KeyDownEvent, _keyDownHandler);
            _keyUpHandler = new KeyEventHandler(RoamingWindow_KeyUp);
            AddHandler(UIElement.KeyUpEvent, _keyUpHandler);
            _focusMDIHostHandler = new RoutedEventHandler(RoamingWindow_FocusMDIHost);
            AddHandler(RoutedEvents.FocusMDIHostEvent, _focusMDIHostHandler);
            _numericObjSelectionChanged = new RoutedEventHandler(OnNumericObjSelectionChanged);
            AddHandler(NumericTable.NumericTableControl.ObjSelectionChangedEvent, _numericObjSelectionChanged);
            _numericGrpSelectionChanged = new RoutedEventHandler(OnNumericGrpSelectionChanged);
            AddHandler(NumericTable.NumericTableControl.GrpSelectionChangedEvent, _numericGrpSelectionChanged);
            _libraryNodeSelected = new RoutedEventHandler(Library_NodeSelected);
            AddHandler(LibraryTreeItem.NodeSelectedEvent, _libraryNodeSelected);
            _libraryNodeDoubleClick = new RoutedEventHandler(Library_NodeDoubleClick);
            AddHandler(LibraryTreeItem.NodeDoubleClickEvent, _libraryNodeDoubleClick);
            _libraryNodeDragStarted = new RoutedEventHandler(Library_NodeDragStarted);
            AddHandler(LibraryTreeItem.NodeDragStartedEvent, _libraryNodeDragStarted);
            _libraryNodeDragOver = new RoutedEventHandler(Library_NodeDragOver);
            AddHandler(LibraryTreeItem.NodeDragOverEvent, _libraryNodeDragOver);
            _libraryFilterChanged = new RoutedEventHandler(Library_FilterChanged);
            AddHandler(LibraryTree.FilterChangedEvent, _libraryFilterChanged);
            _libraryListSelChanged = new RoutedEventHandler(Library_ListSelChanged);
            AddHandler(LibraryTree.LibraryChangedEvent, _libraryListSelChanged);
            _treeSearchResSelected = new RoutedEventHandler(TreeSearch_NodeSelected);
            AddHandler(ComboBoxTreeSearch.SearchResSelectedEvent, _treeSearchResSelected);
            _compNodeSelected = new RoutedEventHandler(CompTree_NodeSelected);
            AddHandler(ComponentGroupsTreeItem.NodeSelectedEvent, _compNodeSelected);
            _compGrpSelectionChanged = new RoutedEventHandler(OnCompGrpSelectionChanged);
            AddHandler(ComponentGroupsPanel.ComponentGroupsControl.GrpSelectionChangedEvent, _compGrpSelectionChanged);
            _compGrpHeaderChanged = new RoutedEventHandler(OnCompGrpHeaderChanged);
            AddHandler(ComponentGroupsPanel.ComponentGroupsControl.GrpHeaderChangedEvent, _compGrpHeaderChanged);
            _panelActivated = new RoutedEventHandler(OnPanelActivated);
            AddHandler(DockingTabControl.PanelActivatedEvent, _panelActivated);
            _propTreeToolBarCommand = new RoutedEventHandler(PropTree_ToolBarCommand);
            AddHandler(PropertiesTree.ToolBarCommandEvent, _propTreeToolBarCommand);
            _propTreeSelectionChanged = new RoutedEventHandler(PropTree_SelectionChanged);
            AddHandler(PropertiesTree.SelectionChangedEvent, _propTreeSelectionChanged);
            _propTreeEditCommitted = new RoutedEventHandler(PropTree_EditCommitted);
            AddHandler(PropertiesTree.EditCommittedEvent, _propTreeEditCommitted);
            _propTreeMultiEditCommitted = new RoutedEventHandler(PropTree_MultiEditCommitted);
            AddHandler(PropertiesTree.MultiEditCommittedEvent, _propTreeMultiEditCommitted);
            _propTreeNodeNameChanged = new RoutedEventHandler(PropTree_NodeNameChanged);
            AddHandler(PropertiesTree.NodeNameChangedEvent, _propTreeNodeNameChanged);
            _propTreeCellButtonClick = new RoutedEventHandler(PropTree_CellButtonClick);
            AddHandler(PropertiesTree.CellButtonClickEvent, _propTreeCellButtonClick);
            _propTreeHeaderLinkButtonClick = new RoutedEventHandler(PropTree_HeaderLinkButtonClick);
            AddHandler(PropertiesTree.HeaderLinkButtonClickEvent, _propTreeHeaderLinkButtonClick);
            _propTreeHeaderDesignationCodeButtonClick = new RoutedEventHandler(PropTree_HeaderDesignationCodeButtonClick);
            AddHandler(PropertiesTree.HeaderDesignationCodeButtonClickEvent, _propTreeHeaderDesignationCodeButtonClick);
            _propTreeCellAdditionalButtonClick = new RoutedEventHandler(PropTree_CellAdditionalButtonClick);
            AddHandler(PropertiesTree.CellAdditionalButtonClickEvent, _propTreeCellAdditionalButtonClick);
            _propTreeAdditionalColumnMoved = new RoutedEventHandler(PropTree_AdditionalColumnMoved);
            AddHandler(PropertiesTree.AdditionalColumnMovedEvent, _propTreeAdditionalColumnMoved);
            _propTreeContextMenuRequest = new RoutedEventHandler(PropTree_ContextMenuRequest);
            AddHandler(PropertiesTree.ContextMenuRequestEvent, _propTreeContextMenuRequest);
            _propTreeNodeExpanded = new RoutedEventHandler(PropTree_NodeExpanded);
            AddHandler(PropertiesTreeNodeMain.NodeExpandedEvent, _propTreeNodeExpanded);
            _propTreeNodeCollapsed = new RoutedEventHandler(PropTree_NodeCollapsed);
            AddHandler(PropertiesTreeNodeMain.NodeCollapsedEvent, _propTreeNodeCollapsed);
            _propTreeColumnsConfigStateChanged = new RoutedEventHandler(PropTree_ColumnsConfigStateChanged);
            AddHandler(PropertiesTree.ColumnsConfigStateChangedEvent, _propTreeColumnsConfigStateChanged);
            _propTreePropertiesManagementButtonClick = new RoutedEventHandler(PropTree_PropertiesManagementButtonClick);
            AddHandler(PropertiesTree.PropertiesManagementButtonClickEvent, _propTreePropertiesManagementButtonClick);
            _propTreeEmbodymentsModeChanged = new RoutedEventHandler(PropTree_EmbodymentsModeChanged);
            AddHandler(PropertiesTree.EmbodymentsModeChangedEvent, _propTreeEmbodymentsModeChanged);
            _propTreeEmbodymentsTextChanged = new RoutedEventHandler(PropTree_EmbodymentsTextChanged);
            AddHandler(PropertiesTree.EmbodymentsTextChangedEvent, _propTreeEmbodymentsTextChanged);
            _propTreeEmbodymentsItemStateChanged = new RoutedEventHandler(PropTree_EmbodymentsItemStateChanged);
            AddHandler(PropertiesTree.EmbodymentsItemStateChangedEvent, _propTreeEmbodymentsItemStateChanged);
            _propTreeNodeCommand = new RoutedEventHandler(PropTree_NodeCommand);
            AddHandler(PropertiesTree.PropTreeNodeCommandEvent, _propTreeNodeCommand);
            _propTreeHeaderCommand = new RoutedEventHandler(PropTree_HeaderCommand);
            AddHandler(PropertiesTree.PropTreeHeaderCommandEvent, _propTreeHeaderCommand);
            _propTreeHeaderContextMenuRequest = new RoutedEventHandler(PropTree_HeaderContextMenuRequest);
            AddHandler(PropertiesTree.HeaderContextMenuRequestEvent, _propTreeHeaderContextMenuRequest);
            _propTreeBasementVisibilityChanged = new RoutedEventHandler(PropTreeBasement_BasementVisibilityChanged);
            AddHandler(PropertiesTree.TreeBasementVisibilityChangedEvent, _propTreeBasementVisibilityChanged);
            _propTreeBasementCommandExecuted = new RoutedEventHandler(PropTreeBasement_BasementCommandExecuted);
            AddHandler(PropertiesTreeBasement.BasementCommandExecutedEvent, _propTreeBasementCommandExecuted);
            _propTreeBasementNewValue = new RoutedEventHandler(PropTree_BasementNewValue);
            AddHandler(TreeBasements.PropertiesTreeBasement.PropertiesGrid.NewValueEvent, _propTreeBasementNewValue);
            _propTreeBasementSelectedIndexChanged = new RoutedEventHandler(PropTree_BasementSelectedIndexChanged);
            AddHandler(TreeBasements.PropertiesTreeBasement.PropertiesGrid.SelectedIndexChangedEvent, _propTreeBasementSelectedIndexChanged);
            _propTreeBasementToolBarCommand = new RoutedEventHandler(PropTree_BasementCommand);
            AddHandler(TreeBasements.PropertiesTreeBasement.PropertiesGrid.ToolBarCommandEvent, _propTreeBasementToolBarCommand);
            _propTreeBasementContextMenuRequest = new RoutedEventHandler(PropTree_BasementContextMenuRequest);
            AddHandler(PropertiesTreeBasement.ContextMenuRequestEvent, _propTreeBasementContextMenuRequest);
            _complexBasementTabChanged = new RoutedEventHandler(ComplexBasement_TabChanged);
            AddHandler(ComplexBasement.TabChangedEvent, _complexBasementTabChanged);
            // The layers tree has no delegates of its own. Each of its events reuses a regular or
            // draft tree delegate; for example, a layers item selection raises
            // TreeNodeSelectionChanged and a layer change raises DraftTreeLayerChanged.
            AddHandler(LayersTree.ToolBarCommandEvent, _treeToolBarCommand);
            AddHandler(LayersTree.NodeHeaderEditRequestEvent, _treeNodeHeaderEditRequest);
            AddHandler(LayersTree.ToolBarCommandCanExecEvent, _treeCommandCanExecute);
            AddHandler(LayersTree.TreeCompositionChangedEvent, _treeCompositionChanged);
            AddHandler(LayersTree.LayerChangedEvent, _draftTreeLayerChanged);
            AddHandler(LayersTree.LayerLinkClickedEvent, _draftTreeLayerLinkClicked);
            AddHandler(LayersTreeItem.NodeExpandedEvent, _treeNodeExpanded);
            AddHandler(LayersTreeItem.NodeCollapsedEvent, _treeNodeCollapsed);
            AddHandler(LayersTreeItem.NodeDoubleClickEvent, _treeNodeDoubleClick);
            AddHandler(LayersTreeItem.NodeHeaderEditedEvent, _treeNodeHeaderEdited);
            AddHandler(LayersTreeItem.ContextMenuInvokedEvent, _treeNodeContextMenuInvoked);
            AddHandler(LayersTreeItem.NodeDragStartedEvent, _treeNodeDragStarted);
            AddHandler(LayersTreeItem.NodeDragOverEvent, _treeNodeDragOver);
            AddHandler(LayersTreeItem.NodeDroppedEvent, _treeNodeDropped);
            AddHandler(LayersTreeItem.NodeStateCommandEvent, _treeNodeStateCommand);
            AddHandler(LayersTreeItem.ErrorDescriptionInvokedEvent, _treeNodeErrorDescInvoked);
            AddHandler(LayersTreeItem.NodePreSelectedEvent, _treeNodePreSelected);
            AddHandler(LayersTreeItem.NodeSelectedEvent, _treeNodeSelected);
            // The context panel button list handlers are registered last; their handlers leave the
            // routed events unhandled.
            _contextPanelButtonListHighlightChanged = new RoutedEventHandler(ContextPanel_ButtonListHighlightChanged);
            AddHandler(ContextPanel.ContextPanelButtonList.ButtonListHighlightChangedEvent, _contextPanelButtonListHighlightChanged);
            _contextPanelButtonListSelectionChanged = new RoutedEventHandler(ContextPanel_ButtonListSelectionChanged);
            AddHandler(ContextPanel.ContextPanelButtonList.ButtonListSelChangedEvent, _contextPanelButtonListSelectionChanged);
        }

        /// <summary>
        /// Each removal is guarded by a null check on its field, so calling this before
        /// SubscribeToAllBubblingEvents has run removes nothing. A delegate registered for several
        /// routed events is removed once per event, and some of those removals sit in separate
        /// blocks further down.
        /// </summary>
        protected void UnSubscribeFromAllEvents()
        {
            if (_commandExecutedHandler != null)
            {
                RemoveHandler(Property.CommandExecutedEvent, _commandExecutedHandler);
            }
            if (_commandCanExecute != null)
            {
                RemoveHandler(Property.CommandCanExecuteEvent, _commandCanExecute);
            }
            if (_treeCommandCanExecute != null)
            {
                RemoveHandler(RegularTree.ToolBarCommandCanExecEvent, _treeCommandCanExecute);
            }
            if (_treeNodePreSelected != null)
            {
                RemoveHandler(RegularTreeItem.NodePreSelectedEvent, _treeNodePreSelected);
            }
            if (_treeNodeSelected != null)
            {
                RemoveHandler(RegularTreeItem.NodeSelectedEvent, _treeNodeSelected);
            }
            if (_treeNodeDoubleClick != null)
            {
                RemoveHandler(RegularTreeItem.NodeDoubleClickEvent, _treeNodeDoubleClick);
            }
            if (_treeNodeContextMenuInvoked != null)
            {
                RemoveHandler(RegularTreeItem.ContextMenuInvokedEvent, _treeNodeContextMenuInvoked);
            }
            if (_treeNodeErrorDescInvoked != null)
            {
                RemoveHandler(RegularTreeItem.ErrorDescriptionInvokedEvent, _treeNodeErrorDescInvoked);
            }
            if (_treeNodeFinStep != null)
            {
                RemoveHandler(RegularTree.RollbackFinStepEvent, _treeNodeFinStep);
            }
            if (_treeNodeFinSet != null)
            {
                RemoveHandler(RegularTree.RollbackFinSetEvent, _treeNodeFinSet);
            }
            if (_treeNodeFinGhost != null)
            {
                RemoveHandler(RegularTreeItem.RollbackFinGhostEvent, _treeNodeFinGhost);
            }
            if (_treeNodeLoadTypeChanged != null)
            {
                RemoveHandler(LoadTypeSelector.LoadTypeChangedEvent, _treeNodeLoadTypeChanged);
            }
            if (_treeNodeVisibilityChanged != null)
            {
                RemoveHandler(VisibilityModeSelector.VisibilityChangedEvent, _treeNodeVisibilityChanged);
            }
            if (_treeNodeEditModeChanged != null)
            {
                RemoveHandler(EditModeSelector.EditModeChangedEvent, _treeNodeEditModeChanged);
            }
            if (_treeNodeEmbodimentChanged != null)
            {
                RemoveHandler(EmbodimentSelector.EmbodimentChangedEvent, _treeNodeEmbodimentChanged);
            }
            if (_treeNodeProjectionChanged != null)
            {
                RemoveHandler(ProjectionSelector.ProjectionChangedEvent, _treeNodeProjectionChanged);
            }
            if (_treeNodeCalcChanged != null)
            {
                RemoveHandler(Subject2CalculationsSelector.CalcChangedEvent, _treeNodeCalcChanged);
            }
            if (_treeNodeActivityChanged != null)
            {
                RemoveHandler(ActivitySelector.ActivityChangedEvent, _treeNodeActivityChanged);
            }
            if (_treeNodeDragStarted != null)
            {
                RemoveHandler(RegularTreeItem.NodeDragStartedEvent, _treeNodeDragStarted);
            }
            if (_treeNodeDragOver != null)
            {
                RemoveHandler(RegularTreeItem.NodeDragOverEvent, _treeNodeDragOver);
            }
            if (_treeNodeDropped != null)
            {
                RemoveHandler(RegularTreeItem.NodeDroppedEvent, _treeNodeDropped);
            }
            if (_treeNodeHeaderEditRequest != null)
            {
                RemoveHandler(RegularTree.NodeHeaderEditRequestEvent, _treeNodeHeaderEditRequest);
            }
            if (_treeNodeHeaderEdited != null)
            {
                RemoveHandler(RegularTreeItem.NodeHeaderEditedEvent, _treeNodeHeaderEdited);
            }
            if (_treeCompositionChanged != null)
            {
                RemoveHandler(RegularTree.TreeCompositionChangedEvent, _treeCompositionChanged);
            }
            if (_treeToolBarCommand != null)
            {
                RemoveHandler(RegularTree.ToolBarCommandEvent, _treeToolBarCommand);
            }
            if (_treeNodeExpanded != null)
            {
                RemoveHandler(RegularTreeItem.NodeExpandedEvent, _treeNodeExpanded);
            }
            if (_treeNodeCollapsed != null)
            {
                RemoveHandler(RegularTreeItem.NodeCollapsedEvent, _treeNodeCollapsed);
            }
            if (_treeNodeStateCommand != null)
            {
                RemoveHandler(RegularTreeItem.NodeStateCommandEvent, _treeNodeStateCommand);
            }
            if (_varSelectionChanged != null)
            {
                RemoveHandler(VarTreeItem.SelectionChangedEvent, _varSelectionChanged);
            }
            if (_varEditCommitted != null)
            {
                RemoveHandler(VarTreeItem.EditCommittedEvent, _varEditCommitted);
            }
            if (_varEditRejected != null)
            {
                RemoveHandler(VarTreeItem.EditRejectedEvent, _varEditRejected);
            }
            if (_varContextMenuInvoked != null)
            {
                RemoveHandler(VarTreeItem.ContextMenuInvokedEvent, _varContextMenuInvoked);
            }
            if (_varDeleted != null)
            {
                RemoveHandler(VarTreeItem.VarDeletedEvent, _varDeleted);
            }
            if (_varNodeExpanded != null)
            {
                RemoveHandler(VarTreeItem.VarExpandedEvent, _varNodeExpanded);
            }
            if (_varNodeCollapsed != null)
            {
                RemoveHandler(VarTreeItem.VarCollapsedEvent, _varNodeCollapsed);
            }
            if (_varNodeErrorDescInvoked != null)
            {
                RemoveHandler(VarTreeItem.ErrorDescriptionInvokedEvent, _varNodeErrorDescInvoked);
            }
            if (_varToleranceInvocation != null)
            {
                RemoveHandler(VarTreeItem.ToleranceInvocationEvent, _varToleranceInvocation);
            }
            if (_varTreeFilterChanged != null)
            {
                RemoveHandler(VarTree.VarTree.FilterChangedEvent, _varTreeFilterChanged);
            }
            if (_draftTreeNodePreSelected != null)
            {
                RemoveHandler(DraftTreeItem.NodePreSelectedEvent, _draftTreeNodePreSelected);
            }
            if (_draftTreeNodeSelected != null)
            {
                RemoveHandler(DraftTreeItem.NodeSelectedEvent, _draftTreeNodeSelected);
            }
            if (_draftTreeNodeDoubleClick != null)
            {
                RemoveHandler(DraftTreeItem.NodeDoubleClickEvent, _draftTreeNodeDoubleClick);
            }
            if (_draftTreeNodeIconDoubleClick != null)
            {
                RemoveHandler(DraftTreeItem.NodeIconDoubleClickEvent, _draftTreeNodeIconDoubleClick);
            }
            if (_draftTreeNodeContextMenuInvoked != null)
            {
                RemoveHandler(DraftTreeItem.ContextMenuInvokedEvent, _draftTreeNodeContextMenuInvoked);
            }
            if (_draftTreeNodeErrorDescInvoked != null)
            {
                RemoveHandler(DraftTreeItem.ErrorDescriptionInvokedEvent, _draftTreeNodeErrorDescInvoked);
            }
            if (_draftTreeNodeDragStarted != null)
            {
                RemoveHandler(DraftTreeItem.NodeDragStartedEvent, _draftTreeNodeDragStarted);
            }
            if (_draftTreeNodeDragOver != null)
            {
                RemoveHandler(DraftTreeItem.NodeDragOverEvent, _draftTreeNodeDragOver);
            }
            if (_draftTreeNodeDropped != null)
            {
                RemoveHandler(DraftTreeItem.NodeDroppedEvent, _draftTreeNodeDropped);
            }
            if (_draftTreeAttributeChanged != null)
            {
                RemoveHandler(DraftAttributeSelector.AttributeChangedEvent, _draftTreeAttributeChanged);
            }
            if (_draftTreeColorPicked != null)
            {
                RemoveHandler(DraftAttributeViewColor.ColorPickedEvent, _draftTreeColorPicked);
            }
            if (_draftTreeColorContext != null)
            {
                RemoveHandler(DraftAttributeViewColor.ColorContextMenuEvent, _draftTreeColorContext);
            }
            if (_draftTreeViewChanged != null)
            {
                RemoveHandler(DraftExplorerControl.ViewChangedEvent, _draftTreeViewChanged);
            }
            if (_draftTreeLayerChanged != null)
            {
                RemoveHandler(DraftExplorerControl.LayerChangedEvent, _draftTreeLayerChanged);
            }
            if (_draftTreeViewLinkClicked != null)
            {
                RemoveHandler(DraftExplorerControl.ViewLinkClickedEvent, _draftTreeViewLinkClicked);
            }
            if (_draftTreeLayerLinkClicked != null)
            {
                RemoveHandler(DraftExplorerControl.LayerLinkClickedEvent, _draftTreeLayerLinkClicked);
            }
            if (_draftTreeFilterChanged != null)
            {
                RemoveHandler(DraftExplorerControl.FilterChangedEvent, _draftTreeFilterChanged);
            }
            // Second pass over the reused delegates: the draft tree and draft explorer
            // registrations of the shared Tree* handlers are removed here, apart from the regular
            // tree ones above.
            if (_treeNodeHeaderEditRequest != null)
            {
                RemoveHandler(DraftTreeControl.NodeHeaderEditRequestEvent, _treeNodeHeaderEditRequest);
            }
            if (_treeNodeHeaderEdited != null)
            {
                RemoveHandler(DraftTreeItem.NodeHeaderEditedEvent, _treeNodeHeaderEdited);
            }
            if (_treeDeleteNode != null)
            {
                // The shared delete delegate is removed from all three item types it was added to.
                RemoveHandler(DraftTreeItem.DeleteNodeEvent, _treeDeleteNode);
                RemoveHandler(RegularTreeItem.DeleteNodeEvent, _treeDeleteNode);
                RemoveHandler(LayersTreeItem.DeleteNodeEvent, _treeDeleteNode);
            }
            if (_treeToolBarCommand != null)
            {
                RemoveHandler(DraftExplorerControl.ToolBarCommandEvent, _treeToolBarCommand);
            }
            if (_treeNodeExpanded != null)
            {
                RemoveHandler(DraftTreeItem.NodeExpandedEvent, _treeNodeExpanded);
            }
            if (_treeNodeCollapsed != null)
            {
                RemoveHandler(DraftTreeItem.NodeCollapsedEvent, _treeNodeCollapsed);
            }
            if (_treeNodeStateCommand != null)
            {
                RemoveHandler(DraftTreeItem.NodeStateCommandEvent, _treeNodeStateCommand);
            }
            if (_keyDownHandler != null)
            {
                RemoveHandler(UIElement.KeyDownEvent, _keyDownHandler);
            }
            if (_keyUpHandler != null)
            {
                RemoveHandler(UIElement.KeyUpEvent, _keyUpHandler);
            }
            if (_focusMDIHostHandler != null)
            {
                RemoveHandler(RoutedEvents.FocusMDIHostEvent, _focusMDIHostHandler);
            }
            if (_numericObjSelectionChanged != null)
            {
                RemoveHandler(NumericTable.NumericTableControl.ObjSelectionChangedEvent, _numericObjSelectionChanged);
            }
            if (_numericGrpSelectionChanged != null)
            {
                RemoveHandler(NumericTable.NumericTableControl.GrpSelectionChangedEvent, _numericGrpSelectionChanged);
            }
            if (_libraryNodeSelected != null)
            {
                RemoveHandler(LibraryTreeItem.NodeSelectedEvent, _libraryNodeSelected);
            }
            if (_libraryNodeDoubleClick != null)
            {
                RemoveHandler(LibraryTreeItem.NodeDoubleClickEvent, _libraryNodeDoubleClick);
            }
            if (_libraryNodeDragStarted != null)
            {
                RemoveHandler(LibraryTreeItem.NodeDragStartedEvent, _libraryNodeDragStarted);
            }
            if (_libraryNodeDragOver != null)
            {
                RemoveHandler(LibraryTreeItem.NodeDragOverEvent, _libraryNodeDragOver);
            }
            if (_libraryFilterChanged != null)
            {
                RemoveHandler(LibraryTree.FilterChangedEvent, _libraryFilterChanged);
            }
            if (_libraryListSelChanged != null)
            {
                RemoveHandler(LibraryTree.LibraryChangedEvent, _libraryListSelChanged);
            }
            if (_treeSearchResSelected != null)
            {
                RemoveHandler(ComboBoxTreeSearch.SearchResSelectedEvent, _treeSearchResSelected);
            }
            if (_compNodeSelected != null)
            {
                RemoveHandler(ComponentGroupsTreeItem.NodeSelectedEvent, _compNodeSelected);
            }
            if (_compGrpSelectionChanged != null)
            {
                RemoveHandler(ComponentGroupsPanel.ComponentGroupsControl.GrpSelectionChangedEvent, _compGrpSelectionChanged);
            }
            if (_compGrpHeaderChanged != null)
            {
                RemoveHandler(ComponentGroupsPanel.ComponentGroupsControl.GrpHeaderChangedEvent, _compGrpHeaderChanged);
            }
            if (_panelActivated != null)
            {
                RemoveHandler(DockingTabControl.PanelActivatedEvent, _panelActivated);
            }
            if (_propTreeToolBarCommand != null)
            {
                RemoveHandler(PropertiesTree.ToolBarCommandEvent, _propTreeToolBarCommand);
            }
            if (_propTreeSelectionChanged != null)
            {
                RemoveHandler(PropertiesTree.SelectionChangedEvent, _propTreeSelectionChanged);
            }
            if (_propTreeEditCommitted != null)
            {
                RemoveHandler(PropertiesTree.EditCommittedEvent, _propTreeEditCommitted);
            }
            if (_propTreeMultiEditCommitted != null)
            {
                RemoveHandler(PropertiesTree.MultiEditCommittedEvent, _propTreeMultiEditCommitted);
            }
            if (_propTreeNodeNameChanged != null)
            {
                RemoveHandler(PropertiesTree.NodeNameChangedEvent, _propTreeNodeNameChanged);
            }
            if (_propTreeCellButtonClick != null)
            {
                RemoveHandler(PropertiesTree.CellButtonClickEvent, _propTreeCellButtonClick);
            }
            if (_propTreeHeaderLinkButtonClick != null)
            {
                RemoveHandler(PropertiesTree.HeaderLinkButtonClickEvent, _propTreeHeaderLinkButtonClick);
            }
            if (_propTreeHeaderDesignationCodeButtonClick != null)
            {
                RemoveHandler(PropertiesTree.HeaderDesignationCodeButtonClickEvent, _propTreeHeaderDesignationCodeButtonClick);
            }
            if (_propTreeContextMenuRequest != null)
            {
                RemoveHandler(PropertiesTree.ContextMenuRequestEvent, _propTreeContextMenuRequest);
            }
            if (_propTreeNodeExpanded != null)
            {
                RemoveHandler(PropertiesTreeNodeMain.NodeExpandedEvent, _propTreeNodeExpanded);
            }
            if (_propTreeNodeCollapsed != null)
            {
                RemoveHandler(PropertiesTreeNodeMain.NodeCollapsedEvent, _propTreeNodeCollapsed);
            }
            if (_propTreeColumnsConfigStateChanged != null)
            {
                RemoveHandler(PropertiesTree.ColumnsConfigStateChangedEvent, _propTreeColumnsConfigStateChanged);
            }
            if (_propTreePropertiesManagementButtonClick != null)
            {
                RemoveHandler(PropertiesTree.PropertiesManagementButtonClickEvent, _propTreePropertiesManagementButtonClick);
            }
            if (_propTreeEmbodymentsModeChanged != null)
            {
                RemoveHandler(PropertiesTree.EmbodymentsModeChangedEvent, _propTreeEmbodymentsModeChanged);
            }
            if (_propTreeEmbodymentsTextChanged != null)
            {
                RemoveHandler(PropertiesTree.EmbodymentsTextChangedEvent, _propTreeEmbodymentsTextChanged);
            }
            if (_propTreeEmbodymentsItemStateChanged != null)
            {
                RemoveHandler(PropertiesTree.EmbodymentsItemStateChangedEvent, _propTreeEmbodymentsItemStateChanged);
            }
            if (_propTreeNodeCommand != null)
            {
                RemoveHandler(PropertiesTree.PropTreeNodeCommandEvent, _propTreeNodeCommand);
            }
            if (_propTreeHeaderCommand != null)
            {
                RemoveHandler(PropertiesTree.PropTreeHeaderCommandEvent, _propTreeHeaderCommand);
            }
            if (_propTreeHeaderContextMenuRequest != null)
            {
                RemoveHandler(PropertiesTree.HeaderContextMenuRequestEvent, _propTreeHeaderContextMenuRequest);
            }
            if (_propTreeBasementCommandExecuted != null)
            {
                RemoveHandler(PropertiesTreeBasement.BasementCommandExecutedEvent, _propTreeBasementCommandExecuted);
            }
            if (_propTreeBasementNewValue != null)
            {
                RemoveHandler(TreeBasements.PropertiesTreeBasement.PropertiesGrid.NewValueEvent, _propTreeBasementNewValue);
            }
            if (_propTreeBasementSelectedIndexChanged != null)
            {
                RemoveHandler(TreeBasements.PropertiesTreeBasement.PropertiesGrid.SelectedIndexChangedEvent, _propTreeBasementSelectedIndexChanged);
            }
            if (_propTreeBasementToolBarCommand != null)
            {
                RemoveHandler(TreeBasements.PropertiesTreeBasement.PropertiesGrid.ToolBarCommandEvent, _propTreeBasementToolBarCommand);
            }
            if (_propTreeBasementContextMenuRequest != null)
            {
                RemoveHandler(PropertiesTreeBasement.ContextMenuRequestEvent, _propTreeBasementContextMenuRequest);
            }
            if (_complexBasementTabChanged != null)
            {
                RemoveHandler(ComplexBasement.TabChangedEvent, _complexBasementTabChanged);
            }
            if (_contextPanelButtonListHighlightChanged != null)
            {
                RemoveHandler(ContextPanel.ContextPanelButtonList.ButtonListHighlightChangedEvent, _contextPanelButtonListHighlightChanged);
            }
            if (_contextPanelButtonListSelectionChanged != null)
            {
                RemoveHandler(ContextPanel.ContextPanelButtonList.ButtonListSelChangedEvent, _contextPanelButtonListSelectionChanged);
            }
        }

        /// <summary>
        /// Passes key presses that reached the window unhandled on to KeyDown subscribers, without
        /// marking them handled.
        /// </summary>
        private void RoamingWindow_KeyDown(object sender, KeyEventArgs e)
        {
            KeyDown?.Invoke(e);
        }

        private void RoamingWindow_KeyUp(object sender, KeyEventArgs e)
        {
            KeyUp?.Invoke(e);
        }

        /// <summary>
        /// Turns the FocusMDIHost routed event into the argument-free FocusMDIHostEvent.
        /// </summary>
        private void RoamingWindow_FocusMDIHost(object sender, RoutedEventArgs e)
        {
            FocusMDIHostEvent?.Invoke();
        }

        /// <summary>
        /// Marks the numeric table event handled so it stops bubbling, then raises the
        /// argument-free event.
        /// </summary>
        private void OnNumericObjSelectionChanged(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            NumericObjSelectionChanged?.Invoke();
        }

        private void OnNumericGrpSelectionChanged(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            NumericGrpSelectionChanged?.Invoke();
        }

        /// <summary>
        /// Also accepts a null e, in which case the sender itself is taken as the model. The query
        /// is marked handled even when the window is disabled, so a disabled window swallows it
        /// without raising CommandCanExecute.
        /// </summary>
        private void RoamingWindow_CommandCanExecute(object sender, RoutedEventArgs e)
        {
            if (e != null)
            {
                e.Handled = true;
            }
            if (!IsEnabled)
            {
                return;
            }
            var handler = CommandCanExecute;
            if (handler != null)
            {
                // For routed calls, the model is the DataContext of the original source; a source
                // whose DataContext is not IStateAware yields null, and nothing is raised.
                IStateAware model = e == null
                    ? sender as IStateAware
                    : (e.OriginalSource as FrameworkElement).DataContext as IStateAware;
                if (model != null)
                {
                    handler(model);
                }
            }
        }

        /// <summary>
        /// Also accepts a null e, in which case the sender is taken as the CommandParams. Routed
        /// calls are marked handled and then dispatched by target type.
        /// </summary>
        private void RoamingWindow_CommandExecuted(object sender, RoutedEventArgs e)
        {
            CommandParams commandParams;
            if (e == null)
            {
                commandParams = sender as CommandParams;
            }
            else
            {
                e.Handled = true;
                // For a routed call, the parameters come from the attached
                // Property.CommandProperty on the element that raised the event. When the original
                // source is not a DependencyObject, the source itself is taken as the
                // CommandParams.
                if (e.OriginalSource is DependencyObject source)
                {
                    commandParams = (CommandParams)source.GetValue(Property.CommandProperty);
                }
                else
                {
                    commandParams = e.OriginalSource as CommandParams;
                }
            }

            if (commandParams != null)
            {
                // Routing: wpf, window and workView raise CommandExecuted; process and
                // enumeratingObjects raise ParameterControlEvent; properties raises
                // PropertyControlEvent. Any other target raises nothing.
                switch (commandParams.MessageTargetType)
                {
                    case MessageTargetEnum.wpf:
                    case MessageTargetEnum.window:
                    case MessageTargetEnum.workView:
                        CommandExecuted?.Invoke(commandParams);
                        break;
                    case MessageTargetEnum.process:
                    case MessageTargetEnum.enumeratingObjects:
                        ParameterControlEvent?.Invoke(commandParams);
                        break;
                    case MessageTargetEnum.properties:
                        PropertyControlEvent?.Invoke(commandParams);
                        break;
                }
            }
        }

        /// <summary>
        /// Same disabled-window rule as RoamingWindow_CommandCanExecute. The model comes from
        /// TranspTreeToolBarCanExecEventArgs rather than from a DataContext.
        /// </summary>
        private void Tree_CommandCanExecute(object sender, RoutedEventArgs e)
        {
            if (e != null)
            {
                e.Handled = true;
            }
            if (!IsEnabled)
            {
                return;
            }
            var handler = TreeCommandCanExecute;
            if (handler != null)
            {
                IStateAware model = (e as TranspTreeToolBarCanExecEventArgs).Model;
                if (model != null)
                {
                    // Window.GetWindow on a window returns that window, so the command is stamped
                    // with this window's layout manager id before subscribers see the model. A
                    // model without a command is passed on unstamped.
                    if (Window.GetWindow(this) is IWindow wnd && model.Command != null)
                    {
                        model.Command.WindowLayoutManagerId = wnd.WindowLayoutManager.Id;
                    }
                    handler(model);
                }
            }
        }

        /// <summary>
        /// From here on, the tree handlers follow one pattern. The routed event is marked handled
        /// so it stops bubbling past the window, then the matching event is raised. Args cast with
        /// as become null when they are of another type.
        /// </summary>
        private void Tree_NodePreSelected(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            TreeNodePreSelectionChanged?.Invoke(e as TreeSelectionEventArgs);
        }

        private void Tree_NodeSelected(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            TreeNodeSelectionChanged?.Invoke(e as TreeSelectionEventArgs);
        }

        /// <summary>
        /// Handlers that pass NodeModelItem use an explicit TreeEventArgs cast, which throws
        /// InvalidCastException for args of another type instead of yielding null.
        /// </summary>
        private void Tree_NodeDoubleClick(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            TreeNodeDoubleClick?.Invoke(((TreeEventArgs)e).NodeModelItem);
        }

        private void Tree_NodeContextMenuInvoked(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            TreeNodeContextMenuInvoked?.Invoke(((TreeEventArgs)e).NodeModelItem);
        }

        private void Tree_NodeErrorDescInvoked(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            TreeNodeErrorDescriptionInvoked?.Invoke(((TreeEventArgs)e).NodeModelItem);
        }

        /// <summary>
        /// The RollbackFinStep, RollbackFinSet and RollbackFinGhost routed events map to
        /// TreeNodeRollbackStep, TreeNodeRollbackSet and TreeNodeRollbackGhost respectively.
        /// </summary>
        private void Tree_NodeFinStep(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            TreeNodeRollbackStep?.Invoke(((TreeEventArgs)e).NodeModelItem);
        }

        private void Tree_NodeFinSet(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            TreeNodeRollbackSet?.Invoke(((TreeEventArgs)e).NodeModelItem);
        }

        private void Tree_NodeFinGhost(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            TreeNodeRollbackGhost?.Invoke(((TreeEventArgs)e).NodeModelItem);
        }

        private void Tree_NodeLoadTypeChanged(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            TreeNodeLoadTypeChanged?.Invoke(((TreeEventArgs)e).NodeModelItem);
        }

        private void Tree_NodeVisibilityChanged(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            TreeNodeVisibilityChanged?.Invoke(((TreeEventArgs)e).NodeModelItem);
        }

        private void Tree_NodeEditModeChanged(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            TreeNodeEditModeChanged?.Invoke(((TreeEventArgs)e).NodeModelItem);
        }

        private void Tree_NodeEmbodimentChanged(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            TreeNodeEmbodimentChanged?.Invoke(((TreeEventArgs)e).NodeModelItem);
        }

        private void Tree_NodeProjectionChanged(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            TreeNodeProjectionChanged?.Invoke(((TreeEventArgs)e).NodeModelItem);
        }

        /// <summary>
        /// Passes both the node and the State from TreeStateEventArgs to TreeNodeCalcChanged.
        /// </summary>
        private void Tree_NodeCalcChanged(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            var args = e as TreeStateEventArgs;
            TreeNodeCalcChanged?.Invoke(args.NodeModelItem, args.State);
        }

        private void Tree_NodeActivityChanged(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            TreeNodeActivityChanged?.Invoke(((TreeEventArgs)e).NodeModelItem);
        }

        private void Tree_NodeDragStarted(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            TreeNodeDragStarted?.Invoke(e as TreeDragEventArgs);
        }

        private void Tree_NodeDragOver(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            TreeNodeDragOver?.Invoke(e as TreeDragEventArgs);
        }

        private void Tree_NodeDropped(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            TreeNodeDropped?.Invoke(e as TreeDragEventArgs);
        }

        private void Tree_NodeHeaderEditRequest(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            TreeNodeHeaderEditRequest?.Invoke(e as TreeEventArgs);
        }

        private void Tree_NodeHeaderEdited(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            TreeNodeHeaderEdited?.Invoke(e as TreeEventArgs);
        }

        private void Tree_DeleteNode(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            TreeDeleteNode?.Invoke(e as TreeEventArgs);
        }

        private void Tree_NodeExpanded(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            TreeNodeExpanded?.Invoke(e as TreeEventArgs);
        }

        private void Tree_NodeCollapsed(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            TreeNodeCollapsed?.Invoke(e as TreeEventArgs);
        }

        private void Tree_NodeStateCommand(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            TreeNodeStateCommand?.Invoke(e as TreeStateEventArgs);
        }

        /// <summary>
        /// Passes only the TreeModel from TreeCompositionArgs. The regular tree and the layers tree
        /// both route here.
        /// </summary>
        private void Tree_CompositionChanged(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            TreeCompositionChanged?.Invoke(((TreeCompositionArgs)e).TreeModel);
        }

        /// <summary>
        /// Serves regular tree, draft explorer and layers tree toolbar commands alike.
        /// </summary>
        private void Tree_ToolBarCommand(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            TreeToolBarCommand?.Invoke(e as TreeToolBarEventArgs);
        }

        /// <summary>
        /// Var tree handlers also mark the event handled, then pass the NodeModelItem from an
        /// explicit VarTreeEventArgs cast.
        /// </summary>
        private void VarTree_ContextMenuInvoked(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            VarTreeContextMenuInvoked?.Invoke(((VarTreeEventArgs)e).NodeModelItem);
        }

        /// <summary>
        /// Splits VarTreeColumnEventArgs into item and column for VarTreeSelectionChanged.
        /// </summary>
        private void VarTree_SelectionChanged(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            var args = e as VarTreeColumnEventArgs;
            VarTreeSelectionChanged?.Invoke(args.NodeModelItem, args.Column);
        }

        /// <summary>
        /// Passes all five commit values: the edited item and column, whether the var tree was
        /// closed, and the target item and column.
        /// </summary>
        private void VarTree_EditCommitted(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            var args = e as VarTreeCommitEventArgs;
            VarTreeEditCommitted?.Invoke(args.NodeModelItem, args.Column, args.IsVarTreeClosed, args.TargetNode, args.TargetColumn);
        }

        private void VarTree_EditRejected(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            var args = e as VarTreeColumnEventArgs;
            VarTreeEditRejected?.Invoke(args.NodeModelItem, args.Column);
        }

        private void VarTree_ItemDeleted(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            VarTreeItemDeleted?.Invoke(((VarTreeEventArgs)e).NodeModelItem);
        }

        /// <summary>
        /// Var tree expand and collapse pass the whole TreeEventArgs rather than a single item.
        /// </summary>
        private void Var_NodeExpanded(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            VarNodeExpanded?.Invoke(e as TreeEventArgs);
        }

        private void Var_NodeCollapsed(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            VarNodeCollapsed?.Invoke(e as TreeEventArgs);
        }

        private void Var_NodeErrorDescInvoked(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            VarNodeErrorDescriptionInvoked?.Invoke(((VarTreeEventArgs)e).NodeModelItem);
        }

        private void Var_ToleranceInvocation(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            VarToleranceInvocation?.Invoke(((VarTreeEventArgs)e).NodeModelItem);
        }

        /// <summary>
        /// Draft tree handlers follow the same handled-then-raise pattern as the regular tree ones,
        /// with their own DraftTree* events.
        /// </summary>
        private void DraftTree_NodePreSelected(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            DraftTreeNodePreSelectionChanged?.Invoke(e as TreeSelectionEventArgs);
        }

        private void DraftTree_NodeSelected(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            DraftTreeNodeSelectionChanged?.Invoke(e as TreeSelectionEventArgs);
        }

        private void DraftTree_NodeDoubleClick(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            DraftTreeNodeDoubleClick?.Invoke(((TreeEventArgs)e).NodeModelItem);
        }

        private void DraftTree_NodeIconDoubleClick(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            DraftTreeNodeIconDoubleClick?.Invoke(((TreeEventArgs)e).NodeModelItem);
        }

        private void DraftTree_NodeContextMenuInvoked(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            DraftTreeNodeContextMenuInvoked?.Invoke(((TreeEventArgs)e).NodeModelItem);
        }

        private void DraftTree_NodeErrorDescInvoked(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            DraftTreeNodeErrorDescriptionInvoked?.Invoke(((TreeEventArgs)e).NodeModelItem);
        }

        private void DraftTree_NodeDragStarted(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            DraftTreeNodeDragStarted?.Invoke(e as TreeDragEventArgs);
        }

        private void DraftTree_NodeDragOver(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            DraftTreeNodeDragOver?.Invoke(e as TreeDragEventArgs);
        }

        private void DraftTree_NodeDropped(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            DraftTreeNodeDropped?.Invoke(e as TreeDragEventArgs);
        }

        /// <summary>
        /// The attribute selector and view-color events all pass DraftAttributeEventArgs.
        /// </summary>
        private void DraftTree_AttributeChanged(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            DraftTreeAttributeChanged?.Invoke(e as DraftAttributeEventArgs);
        }

        private void DraftTree_ColorPicked(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            DraftTreeColorPicked?.Invoke(e as DraftAttributeEventArgs);
        }

        private void DraftTree_ColorContext(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            DraftTreeColorContext?.Invoke(e as DraftAttributeEventArgs);
        }

        private void DraftTree_ViewChanged(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            DraftTreeViewChanged?.Invoke(e as DraftAttrComboEventArgs);
        }

        /// <summary>
        /// Also reached from LayersTree.LayerChangedEvent, so layer changes in either tree raise
        /// DraftTreeLayerChanged.
        /// </summary>
        private void DraftTree_LayerChanged(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            DraftTreeLayerChanged?.Invoke(e as DraftAttrComboEventArgs);
        }

        private void DraftTree_ViewLinkClicked(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            DraftTreeViewLinkClicked?.Invoke(e as DraftAttrComboEventArgs);
        }

        /// <summary>
        /// Also reached from LayersTree.LayerLinkClickedEvent.
        /// </summary>
        private void DraftTree_LayerLinkClicked(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            DraftTreeLayerLinkClicked?.Invoke(e as DraftAttrComboEventArgs);
        }

        private void DraftTree_FilterChanged(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            DraftTreeFilterChanged?.Invoke(e as TreeFilterChangedEventArgs);
        }

        /// <summary>
        /// Filter changes of the var tree, draft explorer and library tree each raise their own
        /// event with TreeFilterChangedEventArgs.
        /// </summary>
        private void VarTree_FilterChanged(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            VarTreeFilterChanged?.Invoke(e as TreeFilterChangedEventArgs);
        }

        /// <summary>
        /// Library handlers mark the event handled and raise the matching Library* event.
        /// </summary>
        private void Library_NodeSelected(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            LibraryNodeSelectionChanged?.Invoke(e as TreeSelectionEventArgs);
        }

        private void Library_NodeDoubleClick(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            LibraryNodeDoubleClick?.Invoke(((TreeEventArgs)e).NodeModelItem);
        }

        private void Library_NodeDragStarted(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            LibraryNodeDragStarted?.Invoke(e as TreeDragEventArgs);
        }

        private void Library_NodeDragOver(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            LibraryNodeDragOver?.Invoke(e as TreeDragEventArgs);
        }

        private void Library_FilterChanged(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            LibraryFilterChanged?.Invoke(e as TreeFilterChangedEventArgs);
        }

        /// <summary>
        /// The library list change travels as DraftAttrComboEventArgs, the same type the draft view
        /// and layer combos use.
        /// </summary>
        private void Library_ListSelChanged(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            LibraryListSelChanged?.Invoke(e as DraftAttrComboEventArgs);
        }

        /// <summary>
        /// Marks the search selection handled and raises TreeSearchResSelected with the selection
        /// args.
        /// </summary>
        private void TreeSearch_NodeSelected(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            TreeSearchResSelected?.Invoke(e as TreeSelectionEventArgs);
        }

        /// <summary>
        /// Component group tree and control events are marked handled before being raised.
        /// </summary>
        private void CompTree_NodeSelected(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            CompNodeSelectionChanged?.Invoke(e as TreeSelectionEventArgs);
        }

        private void OnCompGrpSelectionChanged(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            CompGrpSelectionChanged?.Invoke(e as ComponentGroupsPanel.ComponentGroupsEventArgs);
        }

        private void OnCompGrpHeaderChanged(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            CompGrpHeaderChanged?.Invoke(e as ComponentGroupsPanel.ComponentGroupsEventArgs);
        }

        /// <summary>
        /// Marks the activation handled and raises PanelActivated with the Obj from the
        /// PanelActivatedEventArgs.
        /// </summary>
        private void OnPanelActivated(object sender, RoutedEventArgs e)
        {
            if (e != null)
            {
                e.Handled = true;
            }
            PanelActivated?.Invoke((e as PanelActivatedEventArgs).Obj);
        }

        /// <summary>
        /// The properties tree handlers down to PropTree_ContextMenuRequest do not mark the routed
        /// event handled; they only pass the args on.
        /// </summary>
        private void PropTree_SelectionChanged(object sender, RoutedEventArgs e)
        {
            PropTreeSelectionChanged?.Invoke(e as PropertiesTreeMainEventArgs);
        }

        private void PropTree_ToolBarCommand(object sender, RoutedEventArgs e)
        {
            PropTreeToolBarCommand?.Invoke(e as PropertiesTreeToolBarEventArgs);
        }

        private void PropTree_EditCommitted(object sender, RoutedEventArgs e)
        {
            PropTreeEditCommitted?.Invoke(e as PropertyNodeEventArgs);
        }

        private void PropTree_MultiEditCommitted(object sender, RoutedEventArgs e)
        {
            PropTreeMultiEditCommitted?.Invoke(e as PropertiesTreeHeaderEventArgs);
        }

        private void PropTree_NodeNameChanged(object sender, RoutedEventArgs e)
        {
            PropTreeNodeNameChanged?.Invoke(e as PropertyNodeEventArgs);
        }

        private void PropTree_CellButtonClick(object sender, RoutedEventArgs e)
        {
            PropTreeCellButtonClick?.Invoke(e as PropertyNodeEventArgs);
        }

        private void PropTree_HeaderLinkButtonClick(object sender, RoutedEventArgs e)
        {
            PropTreeHeaderLinkButtonClick?.Invoke(e as PropertiesTreeHeaderEventArgs);
        }

        private void PropTree_HeaderDesignationCodeButtonClick(object sender, RoutedEventArgs e)
        {
            PropTreeHeaderDesignationCodeButtonClick?.Invoke(e as PropertiesTreeHeaderEventArgs);
        }

        private void PropTree_CellAdditionalButtonClick(object sender, RoutedEventArgs e)
        {
            PropTreeCellAdditionalButtonClick?.Invoke(e as PropertyNodeEventArgs);
        }

        private void PropTree_AdditionalColumnMoved(object sender, RoutedEventArgs e)
        {
            PropTreeAdditionalColumnMoved?.Invoke(e as PropertiesTreeMainEventArgs);
        }

        private void PropTree_ContextMenuRequest(object sender, RoutedEventArgs e)
        {
            PropTreeContextMenuRequest?.Invoke(e as PropertyNodeEventArgs);
        }

        /// <summary>
        /// From here, the expand, collapse, column-config, management-button and embodiment
        /// handlers mark the event handled before raising it.
        /// </summary>
        private void PropTree_NodeExpanded(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            PropTreeNodeExpanded?.Invoke(e as TreeEventArgs);
        }

        private void PropTree_NodeCollapsed(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            PropTreeNodeCollapsed?.Invoke(e as TreeEventArgs);
        }

        private void PropTree_ColumnsConfigStateChanged(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            PropTreeColumnsConfigStateChanged?.Invoke(e as PropertiesTreeColumnsConfigEventArgs);
        }

        private void PropTree_PropertiesManagementButtonClick(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            PropTreePropertiesManagementButtonClick?.Invoke(e as PropertiesTreeMainEventArgs);
        }

        private void PropTree_EmbodymentsModeChanged(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            PropTreeEmbodymentsModeChanged?.Invoke(e as PropertiesTreeMainEventArgs);
        }

        private void PropTree_EmbodymentsTextChanged(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            PropTreeEmbodymentsTextChanged?.Invoke(e as PropertiesTreeMainEventArgs);
        }

        private void PropTree_EmbodymentsItemStateChanged(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            PropTreeEmbodymentsItemStateChanged?.Invoke(e as PropertiesTreeEmbodymentsStateEventArgs);
        }

        /// <summary>
        /// Node command, header command and header context-menu requests are passed on without
        /// marking them handled.
        /// </summary>
        private void PropTree_NodeCommand(object sender, RoutedEventArgs e)
        {
            PropTreeNodeCommand?.Invoke(e as PropertyNodeCommandEventArgs);
        }

        private void PropTree_HeaderCommand(object sender, RoutedEventArgs e)
        {
            PropTreeHeaderCommand?.Invoke(e as PropertiesTreeHeaderCommandEventArgs);
        }

        private void PropTree_HeaderContextMenuRequest(object sender, RoutedEventArgs e)
        {
            PropTreeHeaderContextMenuRequest?.Invoke(e as PropertiesHeaderEventArgs);
        }

        /// <summary>
        /// The basement visibility change and executed-command events are marked handled.
        /// </summary>
        private void PropTreeBasement_BasementVisibilityChanged(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            PropTreeBasementVisibilityChanged?.Invoke(e as PropertiesTreeModeChangedEventArgs);
        }

        private void PropTreeBasement_BasementCommandExecuted(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            PropTreeBasementCommandExecuted?.Invoke(e as PropertiesTreeBasementEventArgs);
        }

        /// <summary>
        /// The basement grid's new-value, selected-index, toolbar and context-menu events are
        /// passed on without marking them handled.
        /// </summary>
        private void PropTree_BasementNewValue(object sender, RoutedEventArgs e)
        {
            PropTreeBasementNewValue?.Invoke(e as PropertiesTreeEventArgs);
        }

        private void PropTree_BasementSelectedIndexChanged(object sender, RoutedEventArgs e)
        {
            PropTreeBasementSelectedIndexChanged?.Invoke(e as PropertiesTreeEventArgs);
        }

        private void PropTree_BasementCommand(object sender, RoutedEventArgs e)
        {
            PropTreeBasementCommand?.Invoke(e as PropertiesTreeCommandEventArgs);
        }

        private void PropTree_BasementContextMenuRequest(object sender, RoutedEventArgs e)
        {
            PropTreeBasementContextMenuRequest?.Invoke(e as PropertiesTreeBasementEventArgs);
        }

        /// <summary>
        /// The complex basement tab change is passed on unhandled with
        /// ComplexBasementTabChangedEventArgs.
        /// </summary>
        private void ComplexBasement_TabChanged(object sender, RoutedEventArgs e)
        {
            ComplexBasementTabChanged?.Invoke(e as ComplexBasementTabChangedEventArgs);
        }

        /// <summary>
        /// The context panel button list events are passed on unhandled with
        /// ContextPanelButtonListEventArgs.
        /// </summary>
        private void ContextPanel_ButtonListSelectionChanged(object sender, RoutedEventArgs e)
        {
            ContextPanelButtonListSelectionChanged?.Invoke(e as GuiElements.ContextPanel.ContextPanelButtonListEventArgs);
        }

        private void ContextPanel_ButtonListHighlightChanged(object sender, RoutedEventArgs e)
        {
            ContextPanelButtonListHighlightChanged?.Invoke(e as GuiElements.ContextPanel.ContextPanelButtonListEventArgs);
        }

        #endregion
    }
}
