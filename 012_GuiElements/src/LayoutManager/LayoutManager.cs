/*
 * Declares part of a WPF layout manager that holds the state for placing panels around a work area
 * and publishes the user actions of those panels as events. Instance fields hold the docking hubs,
 * tool bar tray, floating and roaming windows, layout data and two IntPtr delegates, while the
 * static fields are shared by every instance and index managers by integer id. Subscribers attach
 * to the public events to receive tree, variable, properties, library, component and context panel
 * actions. The using aliases pick the WPF type where a name also exists in Windows Forms, but
 * Message and MessageBox come from Windows Forms. The two helpers attach and detach the same four
 * handlers on a FloatingParamsPopup, so each subscribe needs one matching unsubscribe before the
 * popup is replaced or dropped.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GuiElements.Commands;
using GuiElements.Common;
using GuiElements.Common.Models;
using GuiElements.Common.Types;
using GuiElements.ComponentGroupsPanel;
using GuiElements.ContextPanel;
using GuiElements.DocumentTree;
using GuiElements.DocumentTree.PropertiesTree;
using GuiElements.Docking;
using GuiElements.ApplicationModels;
using GuiElements.ToolBarTray;
using GuiElements.TreeBasements;
using GuiElements.VarTree;
using Control = System.Windows.Controls.Control;
using Application = System.Windows.Application;
using DataFormats = System.Windows.DataFormats;
using DragEventArgs = System.Windows.DragEventArgs;
using Message = System.Windows.Forms.Message;
using MessageBox = System.Windows.Forms.MessageBox;
using TreeViewItem = System.Windows.Controls.TreeViewItem;

namespace GuiElements.LayoutManager
{
    /// <summary>
    /// Отвечает за расстановку панелей на рабочей области.
    /// </summary>
    public partial class LayoutManager
    {
        /// <summary>
        /// Starts false, so any code that needs the hubs and windows below to exist can test it
        /// before touching them.
        /// </summary>
        private bool _isInitialized;
        /// <summary>
        /// Maps each layout object to its roaming window, with at most one window per key: the
        /// indexer replaces an entry, while Add with an existing key throws ArgumentException.
        /// Readonly fixes only the dictionary instance; its entries can still change.
        /// </summary>
        private readonly Dictionary<ILayoutObject, RoamingWindow> _roamingWindows;
        private FloatingParamsPopup _floatingParams;
        private RoamingAuxWindow _auxToolBar;
        private RoamingAuxWindow _contextPanel;
        private ConstraintsPanelWindow _constraintsPanelWnd;
        private ToolTip _tooltip;
        /// <summary>
        /// Defaults to a zero-sized rectangle at (0,0). This differs from Rect.Empty, which has
        /// infinite position and negative infinite size, so IsEmpty is false for the unset default
        /// value.
        /// </summary>
        private Rect _clearWorkareaRect;
        private ShrinkableTray _toolBarTray;
        private DockingHub _leftHub;
        private DockingHub _rightHub;
        private DockingHub _bottomHub;
        private RoamingWorkareaWindow _workareaWindow;
        private readonly UIMenuModel _uiMenu;
        /// <summary>
        /// Kept in a separate field from the custom layout below. Both are null until assigned, so
        /// either may need a null check before use.
        /// </summary>
        private LayoutData _currentLayoutData;
        private LayoutData _customLayoutData;
        /// <summary>
        /// These three flags start false on a new instance.
        /// </summary>
        private bool _isDirtyLayout;
        private bool _ignoreLayoutModifications;
        private bool _isSuspendedForContextSwitch;
        /// <summary>
        /// The two delegates form a pair: this one takes an IntPtr and the next one returns one.
        /// Both stay null until assigned, so invoking either one earlier throws
        /// NullReferenceException unless it is null-checked.
        /// </summary>
        private Action<IntPtr> _updateWorkareaView;
        private Func<IntPtr> _queryWorkareaView;
        private GuiElements.ApplicationModels.DataContext _currentDataContext;
        /// <summary>
        /// Holds the id for this instance only.
        /// </summary>
        private int _id;
        /// <summary>
        /// The static members are shared by every LayoutManager. The dictionary is not created
        /// here, so it stays null until some code assigns it. Both this manager's _id and
        /// _currentLayoutManagerId default to 0.
        /// </summary>
        private static Dictionary<int, LayoutManager> _allLayoutManagers;
        private static int _currentLayoutManagerId;
        /// <summary>
        /// Static, so the overlay flag, the window saved before the overlay and the return command
        /// are one copy for all managers, not one per instance. The saved window stays referenced
        /// until it is cleared.
        /// </summary>
        private static bool _isOverlayEnabled;
        private static Window _activeWndBeforeOverlay;
        private static FontButtonModel _returnCommand;
        /// <summary>
        /// Unlike the static _returnCommand above, this command model belongs to each instance.
        /// </summary>
        private FontButtonModel _maximizeWorkAreaCommand;
        /// <summary>
        /// Both offsets are 0 until assigned.
        /// </summary>
        private int _auxPanelBottom;
        private int _auxPanelLeft;

        #region EVENTS
        /// <summary>
        /// Field-like events are null until something subscribes, so raising one needs a null check
        /// such as KeyDown?.Invoke(args). A handler added twice runs twice, and -= removes one
        /// copy.
        /// </summary>
        public event Action<KeyEventArgs> KeyDown;
        public event Action<KeyEventArgs> KeyUp;

        public event Action CloseEvent;
        public event Action FocusMDIHostEvent;

        public event Action<CommandParams> ParameterControlEvent;
        public event Action<CommandParams> PropertyControlEvent;
        public event Action<IStateAware> CommandCanExecute;
        public event Action<CommandParams> CommandExecuted;

        #region Document tree
        public event Action<IStateAware> TreeCommandCanExecute;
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
        public event Action<BaseTreeItem, uint> TreeNodeCalcChanged;
        public event Action<BaseTreeItem> TreeNodeActivityChanged;
        public event Action<TreeDragEventArgs> TreeNodeDragStarted;
        public event Action<TreeDragEventArgs> TreeNodeDragOver;
        public event Action<TreeDragEventArgs> TreeNodeDropped;
        public event Action<TreeEventArgs> TreeNodeHeaderEditRequest;
        public event Action<TreeEventArgs> TreeNodeHeaderEdited;
        public event Action<TreeEventArgs> TreeDeleteNode;
        public event Action<FeatureTreeModel> TreeCompositionChanged;
        public event Action<TreeToolBarEventArgs> TreeToolBarCommand;
        public event Action<TreeEventArgs> TreeNodeExpanded;
        public event Action<TreeEventArgs> TreeNodeCollapsed;
        public event Action<TreeStateEventArgs> TreeNodeStateCommand;
        #endregion

        #region Variable tree
        public event Action<VarTreeItemModel, VarHeaderEnum> VarTreeSelectionChanged;
        /// <summary>
        /// Carries two item-and-header pairs around a bool, so every handler must accept all five
        /// arguments in exactly this order.
        /// </summary>
        public event
            Action<VarTreeItemModel, VarHeaderEnum, bool, VarTreeItemModel, VarHeaderEnum>
            VarTreeEditCommitted;
        public event Action<VarTreeItemModel, VarHeaderEnum> VarTreeEditRejected;
        public event Action<VarTreeItemModel> VarTreeContextMenuInvoked;
        public event Action<VarTreeItemModel> VarTreeItemDeleted;
        public event Action<TreeEventArgs> VarNodeExpanded;
        public event Action<TreeEventArgs> VarNodeCollapsed;
        public event Action<VarTreeItemModel> VarNodeErrorDescriptionInvoked;
        public event Action<VarTreeItemModel> VarToleranceInvocation;
        public event Action<TreeFilterChangedEventArgs> VarTreeFilterChanged;
        #endregion
        #region Draft tree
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
        public event Action<DraftAttrComboEventArgs> DraftTreeViewChanged;
        public event Action<DraftAttrComboEventArgs> DraftTreeLayerChanged;
        public event Action<DraftAttrComboEventArgs> DraftTreeViewLinkClicked;
        public event Action<DraftAttrComboEventArgs> DraftTreeLayerLinkClicked;
        public event Action<TreeFilterChangedEventArgs> DraftTreeFilterChanged;
        #endregion
        #region Numeric object tree
        public event Action NumericObjSelectionChanged;
        public event Action NumericGrpSelectionChanged;
        #endregion
        #region Library tree
        public event Action<TreeSelectionEventArgs> LibraryNodeSelectionChanged;
        public event Action<BaseTreeItem> LibraryNodeDoubleClick;
        public event Action<TreeDragEventArgs> LibraryNodeDragStarted;
        public event Action<TreeDragEventArgs> LibraryNodeDragOver;
        public event Action<TreeFilterChangedEventArgs> LibraryFilterChanged;
        public event Action<DraftAttrComboEventArgs> LibraryListSelChanged;
        #endregion
        #region Component tree
        public event Action<TreeSelectionEventArgs> TreeSearchResSelected;
        public event Action<TreeSelectionEventArgs> CompNodeSelectionChanged;
        #endregion
        #region Component groups
        public event Action<ComponentGroupsEventArgs> CompGrpSelectionChanged;
        public event Action<ComponentGroupsEventArgs> CompGrpHeaderChanged;
        #endregion
        /// <summary>
        /// Passes the panel object itself, whereas most tree events around it pass an event-args
        /// object.
        /// </summary>
        public event Action<ILayoutObjectLateral> PanelActivated;
        #region Properties tree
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
        #endregion
        #region PropertiesBasement
        public event Action<PropertiesTreeModeChangedEventArgs> PropTreeBasementVisibilityChanged;
        public event Action<PropertiesTreeBasementEventArgs> PropTreeBasementCommandExecuted;
        public event Action<PropertiesTreeEventArgs> PropTreeBasementNewValue;
        public event Action<PropertiesTreeEventArgs> PropTreeBasementSelectedIndexChanged;
        public event Action<PropertiesTreeCommandEventArgs> PropTreeBasementCommand;
        public event Action<PropertiesTreeBasementEventArgs> PropTreeBasementContextMenuRequest;
        #endregion
        public event Action<ComplexBasementTabChangedEventArgs> ComplexBasementTabChanged;
        public event Action<string, string> ActiveSetChanged;
        public event Action<ContextPanelButtonListEventArgs> ContextPanelButtonListHighlightChanged;
        public event Action<ContextPanelButtonListEventArgs> ContextPanelButtonListSelectionChanged;
        #endregion //(EVENTS)

        /// <summary>
        /// Detaches the four handlers that SubscribeToFloatingEvents attaches. Removing a handler
        /// that was never added does nothing, so calling this on an unsubscribed popup has no
        /// effect. If it is skipped, the popup's events keep a reference to this manager and keep
        /// invoking its handlers.
        /// </summary>
        private void UnsubscribeFloatingEvents(FloatingParamsPopup wnd)
        {
            // The -= list must name the same four handlers as the += list, or a handler stays
            // attached after unsubscribing.
            wnd.CommandExecuted -= Wnd_CommandExecuted;
            wnd.CommandCanExecute -= Wnd_CommandCanExecute;
            wnd.ParameterControlEvent -= Wnd_ParameterControlEvent;
            wnd.HelpEvent -= Wnd_HelpEvent;
        }

        /// <summary>
        /// Attaches this manager's handlers to the popup's four events. Calling it twice on the
        /// same popup adds each handler twice, so every event reaches its handler twice until two
        /// unsubscribes run.
        /// </summary>
        private void SubscribeToFloatingEvents(FloatingParamsPopup wnd)
        {
            // Afterwards the popup holds a reference to this manager through its event fields
            // until UnsubscribeFloatingEvents removes these handlers.
            wnd.CommandExecuted += Wnd_CommandExecuted;
            wnd.CommandCanExecute += Wnd_CommandCanExecute;
            wnd.ParameterControlEvent += Wnd_ParameterControlEvent;
            wnd.HelpEvent += Wnd_HelpEvent;
        }
    }
}
