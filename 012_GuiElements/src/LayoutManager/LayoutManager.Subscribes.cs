/*
 * Relays user-interface events from roaming windows and dialog builders to the layout manager's
 * own events, so outside code subscribes in one place instead of to each window.
 * SubscribeToRoamingEvents attaches handlers to one window's events, and SubscribeDlgEvents and
 * UnsubscribeDlgEvents attach and detach a dialog's two command handlers. Each handler defined
 * here re-raises the matching layout-manager event with its arguments passed through unchanged,
 * and does nothing when that event has no subscribers. Windows and dialogs share the command
 * handlers, so both kinds of source surface on the same CommandExecuted and CommandCanExecute
 * events.
 */
using System.Drawing.Imaging;
using System.Windows;
using GuiElements.Common;
using GuiElements.Common.Types;
using GuiElements.Commands;
using GuiElements.VarTree;
using GuiElements.DocumentTree;
using GuiElements.ApplicationModels;
using GuiElements.Common.Models;
using GuiElements.DocumentTree.PropertiesTree;
using GuiElements.TreeBasements;
using GuiElements.Dialogs;
using GuiElements.ContextPanel;

namespace GuiElements.LayoutManager
{
	public partial class LayoutManager
	{
		#region OBJECT_DESIGNER

		/// <summary>
		/// Each call adds one more handler per event on the given window, so calling it twice for
		/// the same window makes every event reach layout-manager subscribers twice. The window's
		/// events also hold references to this layout manager, which keeps it reachable for as long
		/// as the window is.
		/// </summary>
		internal void SubscribeToRoamingEvents(RoamingWindow wnd)
		{
			// Command execution and can-execute queries go to the same handlers that dialogs use,
			// so both sources come out on one pair of events.
			wnd.CommandExecuted += Wnd_CommandExecuted;
			wnd.CommandCanExecute += Wnd_CommandCanExecute;

			// Parameter and property control events both carry CommandParams but are kept apart
			// and reach separate layout-manager events.
			wnd.ParameterControlEvent += Wnd_ParameterControlEvent;
			wnd.PropertyControlEvent += Wnd_PropertyControlEvent;

			// Feature tree events: selection is reported in two steps, first as a pre-selection
			// and then as the selection change, each through its own event.
			wnd.TreeCommandCanExecute += Wnd_TreeCommandCanExecute;
			wnd.TreeNodePreSelectionChanged += Wnd_TreeNodePreSelectionChanged;
			wnd.TreeNodeSelectionChanged += Wnd_TreeNodeSelectionChanged;
			wnd.TreeNodeDoubleClick += Wnd_TreeNodeDoubleClick;
			wnd.TreeNodeContextMenuInvoked += Wnd_TreeNodeContextMenuInvoked;
			wnd.TreeNodeErrorDescriptionInvoked += Wnd_TreeNodeErrorDescriptionInvoked;
			wnd.TreeNodeRollbackStep += Wnd_TreeNodeRollbackStep;
			wnd.TreeNodeRollbackSet += Wnd_TreeNodeRollbackSet;
			wnd.TreeNodeRollbackGhost += Wnd_TreeNodeRollbackGhost;
			wnd.TreeNodeLoadTypeChanged += Wnd_TreeNodeLoadTypeChanged;
			wnd.TreeNodeVisibilityChanged += Wnd_TreeNodeVisibilityChanged;
			wnd.TreeNodeEditModeChanged += Wnd_TreeNodeEditModeChanged;
			wnd.TreeNodeEmbodimentChanged += Wnd_TreeNodeEmbodimentChanged;
			wnd.TreeNodeProjectionChanged += Wnd_TreeNodeProjectionChanged;
			wnd.TreeNodeCalcChanged += Wnd_TreeNodeCalcChanged;
			wnd.TreeNodeActivityChanged += Wnd_TreeNodeActivityChanged;
			wnd.TreeNodeDragStarted += Wnd_TreeNodeDragStarted;
			wnd.TreeNodeDragOver += Wnd_TreeNodeDragOver;
			wnd.TreeNodeDropped += Wnd_TreeNodeDropped;

			// Carries the whole FeatureTreeModel rather than a single item.
			wnd.TreeCompositionChanged += Wnd_TreeCompositionChanged;

			// Variable tree events carry VarTreeItemModel items and VarHeaderEnum columns instead
			// of BaseTreeItem.
			wnd.VarTreeSelectionChanged += Wnd_VarTreeSelectionChanged;
			wnd.VarTreeEditCommitted += Wnd_VarTreeEditCommitted;
			wnd.VarTreeEditRejected += Wnd_VarTreeEditRejected;
			wnd.VarTreeContextMenuInvoked += Wnd_VarTreeContextMenuInvoked;
			wnd.VarTreeItemDeleted += Wnd_VarTreeItemDeleted;
			wnd.VarNodeExpanded += Wnd_VarNodeExpanded;
			wnd.VarNodeCollapsed += Wnd_VarNodeCollapsed;
			wnd.VarNodeErrorDescriptionInvoked += Wnd_VarNodeErrorDescriptionInvoked;
			wnd.VarToleranceInvocation += Wnd_VarToleranceInvocation;
			wnd.VarTreeFilterChanged += Wnd_VarTreeFilterChanged;

			// Drawing tree events go through their own set of handlers, separate from the feature
			// tree ones above, so subscribers can tell the two trees apart by which event fires.
			wnd.DraftTreeNodePreSelectionChanged += Wnd_DraftTreeNodePreSelectionChanged;
			wnd.DraftTreeNodeSelectionChanged += Wnd_DraftTreeNodeSelectionChanged;
			wnd.DraftTreeNodeDoubleClick += Wnd_DraftTreeNodeDoubleClick;
			wnd.DraftTreeNodeIconDoubleClick += Wnd_DraftTreeNodeIconDoubleClick;
			wnd.DraftTreeNodeContextMenuInvoked += Wnd_DraftTreeNodeContextMenuInvoked;
			wnd.DraftTreeNodeErrorDescriptionInvoked += Wnd_DraftTreeNodeErrorDescriptionInvoked;
			wnd.DraftTreeNodeDragStarted += Wnd_DraftTreeNodeDragStarted;
			wnd.DraftTreeNodeDragOver += Wnd_DraftTreeNodeDragOver;
			wnd.DraftTreeNodeDropped += Wnd_DraftTreeNodeDropped;

			wnd.DraftTreeAttributeChanged += Wnd_DraftTreeAttributeChanged;
			wnd.DraftTreeColorPicked += Wnd_DraftTreeColorPicked;
			wnd.DraftTreeColorContext += Wnd_DraftTreeColorContext;
			wnd.DraftTreeViewChanged += Wnd_DraftTreeViewChanged;
			wnd.DraftTreeLayerChanged += Wnd_DraftTreeLayerChanged;
			wnd.DraftTreeViewLinkClicked += Wnd_DraftTreeViewLinkClicked;
			wnd.DraftTreeLayerLinkClicked += Wnd_DraftTreeLayerLinkClicked;
			wnd.DraftTreeFilterChanged += Wnd_DraftTreeFilterChanged;

			// Header editing and node deletion are relayed separately from the per-tree groups
			// above.
			wnd.TreeNodeHeaderEditRequest += Wnd_TreeNodeHeaderEditRequest;
			wnd.TreeNodeHeaderEdited += Wnd_TreeNodeHeaderEdited;
			wnd.TreeDeleteNode += Wnd_TreeDeleteNode;

			wnd.TreeToolBarCommand += Wnd_TreeToolBarCommand;
			wnd.TreeNodeExpanded += Wnd_TreeNodeExpanded;
			wnd.TreeNodeCollapsed += Wnd_TreeNodeCollapsed;
			wnd.TreeNodeStateCommand += Wnd_TreeNodeStateCommand;

			wnd.NumericObjSelectionChanged += Wnd_NumericObjSelectionChanged;
			wnd.NumericGrpSelectionChanged += Wnd_NumericGrpSelectionChanged;

			// Keyboard, focus and close notifications come from the window itself rather than from
			// one of its trees.
			wnd.KeyDown += Wnd_KeyDown;
			wnd.KeyUp += Wnd_KeyUp;
			wnd.FocusMDIHostEvent += Wnd_FocusMDIHostEvent;
			wnd.CloseEvent += Wnd_CloseEvent;

			wnd.LibraryNodeSelectionChanged += Wnd_LibraryNodeSelectionChanged;
			wnd.LibraryNodeDoubleClick += Wnd_LibraryNodeDoubleClick;
			wnd.LibraryNodeDragStarted += Wnd_LibraryNodeDragStarted;
			wnd.LibraryNodeDragOver += Wnd_LibraryNodeDragOver;
			wnd.LibraryFilterChanged += Wnd_LibraryFilterChanged;
			wnd.LibraryListSelChanged += Wnd_LibraryListSelChanged;

			wnd.TreeSearchResSelected += Wnd_TreeSearchResSelected;

			wnd.CompNodeSelectionChanged += Wnd_CompNodeSelectionChanged;
			wnd.CompGrpSelectionChanged += Wnd_CompGrpSelectionChanged;
			wnd.CompGrpHeaderChanged += Wnd_CompGrpHeaderChanged;

			// Properties tree and its basement area; edits arrive through separate single-value
			// and multi-value commit events.
			wnd.PanelActivated += Wnd_PanelActivated;
			wnd.PropTreeToolBarCommand += Wnd_PropTreeToolBarCommand;
			wnd.PropTreeSelectionChanged += Wnd_PropTreeSelectionChanged;
			wnd.PropTreeEditCommitted += Wnd_PropTreeEditCommitted;
			wnd.PropTreeMultiEditCommitted += Wnd_PropTreeMultiEditCommitted;
			wnd.PropTreeNodeNameChanged += Wnd_PropTreeNodeNameChanged;
			wnd.PropTreeCellButtonClick += Wnd_PropTreeCellButtonClick;
			wnd.PropTreeHeaderLinkButtonClick += Wnd_PropTreeHeaderLinkButtonClick;
			wnd.PropTreeHeaderDesignationCodeButtonClick += Wnd_PropTreeHeaderDesignationCodeButtonClick;
			wnd.PropTreeCellAdditionalButtonClick += Wnd_PropTreeCellAdditionalButtonClick;
			wnd.PropTreeAdditionalColumnMoved += Wnd_PropTreeAdditionalColumnMoved;
			wnd.PropTreeContextMenuRequest += Wnd_PropTreeContextMenuRequest;
			wnd.PropTreeNodeExpanded += Wnd_PropTreeNodeExpanded;
			wnd.PropTreeNodeCollapsed += Wnd_PropTreeNodeCollapsed;
			wnd.PropTreeColumnsConfigStateChanged += Wnd_PropTreeColumnsConfigStateChanged;
			wnd.PropTreePropertiesManagementButtonClick += Wnd_PropTreePropertiesManagementButtonClick;
			wnd.PropTreeEmbodymentsModeChanged += Wnd_PropTreeEmbodymentsModeChanged;
			wnd.PropTreeEmbodymentsTextChanged += Wnd_PropTreeEmbodymentsTextChanged;
			wnd.PropTreeEmbodymentsItemStateChanged += Wnd_PropTreeEmbodymentsItemStateChanged;
			wnd.PropTreeNodeCommand += Wnd_PropTreeNodeCommand;
			wnd.PropTreeHeaderCommand += Wnd_PropTreeHeaderCommand;
			wnd.PropTreeHeaderContextMenuRequest += Wnd_PropTreeHeaderContextMenuRequest;
			wnd.PropTreeBasementVisibilityChanged += Wnd_PropTreeBasementVisibilityChanged;
			wnd.PropTreeBasementCommandExecuted += Wnd_PropTreeBasementCommandExecuted;
			wnd.PropTreeBasementNewValue += Wnd_PropTreeBasementNewValue;
			wnd.PropTreeBasementSelectedIndexChanged += Wnd_PropTreeBasementSelectedIndexChanged;
			wnd.PropTreeBasementCommand += Wnd_PropTreeBasementCommand;
			wnd.PropTreeBasementContextMenuRequest += Wnd_PropTreeBasementContextMenuRequest;
			wnd.ComplexBasementTabChanged += Wnd_ComplexBasementTabChanged;

			// Highlight and selection in the context panel button list are relayed as two separate
			// events.
			wnd.ContextPanelButtonListHighlightChanged += Wnd_ContextPanelButtonListHighlightChanged;
			wnd.ContextPanelButtonListSelectionChanged += Wnd_ContextPanelButtonListSelectionChanged;
		}

		#endregion // OBJECT_DESIGNER

		/// <summary>
		/// Only command execution and can-execute are wired for dialogs, using the same method
		/// groups as roaming windows.
		/// </summary>
		internal void SubscribeDlgEvents(DialogBuilder dlg)
		{
			dlg.CommandExecuted += Wnd_CommandExecuted;
			dlg.CommandCanExecute += Wnd_CommandCanExecute;
		}

		/// <summary>
		/// Removal works because the same method groups on this same instance compare equal to the
		/// delegates added in SubscribeDlgEvents. Each call removes one subscription, so a dialog
		/// subscribed twice needs two calls.
		/// </summary>
		internal void UnsubscribeDlgEvents(DialogBuilder dlg)
		{
			dlg.CommandExecuted -= Wnd_CommandExecuted;
			dlg.CommandCanExecute -= Wnd_CommandCanExecute;
		}

		#region ROAMING

		/// <summary>
		/// Like every handler in this region, it re-raises the same-named layout-manager event. The
		/// null-conditional call reads the event once and skips the invoke when nobody has
		/// subscribed, so an unwatched window event is dropped silently.
		/// </summary>
		private void Wnd_HelpEvent(int id)
		{
			HelpEvent?.Invoke(id);
		}

		private void Wnd_ParameterControlEvent(CommandParams commandParams)
		{
			ParameterControlEvent?.Invoke(commandParams);
		}

		private void Wnd_PropertyControlEvent(CommandParams commandParams)
		{
			PropertyControlEvent?.Invoke(commandParams);
		}

		/// <summary>
		/// Reached from both roaming windows and dialog builders.
		/// </summary>
		private void Wnd_CommandExecuted(CommandParams commandParams)
		{
			CommandExecuted?.Invoke(commandParams);
		}

		/// <summary>
		/// The IStateAware object is passed on unchanged and subscribers run synchronously. Any
		/// state a subscriber sets on it is therefore in place when the raising window or dialog
		/// gets control back.
		/// </summary>
		private void Wnd_CommandCanExecute(IStateAware stateAware)
		{
			CommandCanExecute?.Invoke(stateAware);
		}

		/// <summary>
		/// Works like CommandCanExecute but for tree commands, which are routed to a separate
		/// event.
		/// </summary>
		private void Wnd_TreeCommandCanExecute(IStateAware stateAware)
		{
			TreeCommandCanExecute?.Invoke(stateAware);
		}

		/// <summary>
		/// The same TreeSelectionEventArgs instance reaches every subscriber in turn.
		/// </summary>
		private void Wnd_TreeNodePreSelectionChanged(TreeSelectionEventArgs e)
		{
			TreeNodePreSelectionChanged?.Invoke(e);
		}

		private void Wnd_TreeNodeSelectionChanged(TreeSelectionEventArgs e)
		{
			TreeNodeSelectionChanged?.Invoke(e);
		}

		private void Wnd_TreeNodeDoubleClick(BaseTreeItem e)
		{
			TreeNodeDoubleClick?.Invoke(e);
		}

		private void Wnd_TreeNodeContextMenuInvoked(BaseTreeItem e)
		{
			TreeNodeContextMenuInvoked?.Invoke(e);
		}

		private void Wnd_TreeNodeErrorDescriptionInvoked(BaseTreeItem e)
		{
			TreeNodeErrorDescriptionInvoked?.Invoke(e);
		}

		private void Wnd_TreeNodeRollbackStep(BaseTreeItem e)
		{
			TreeNodeRollbackStep?.Invoke(e);
		}

		private void Wnd_TreeNodeRollbackSet(BaseTreeItem e)
		{
			TreeNodeRollbackSet?.Invoke(e);
		}

		private void Wnd_TreeNodeRollbackGhost(BaseTreeItem e)
		{
			TreeNodeRollbackGhost?.Invoke(e);
		}

		private void Wnd_TreeNodeLoadTypeChanged(BaseTreeItem e)
		{
			TreeNodeLoadTypeChanged?.Invoke(e);
		}

		private void Wnd_TreeNodeVisibilityChanged(BaseTreeItem e)
		{
			TreeNodeVisibilityChanged?.Invoke(e);
		}

		private void Wnd_TreeNodeEditModeChanged(BaseTreeItem e)
		{
			TreeNodeEditModeChanged?.Invoke(e);
		}

		private void Wnd_TreeNodeEmbodimentChanged(BaseTreeItem e)
		{
			TreeNodeEmbodimentChanged?.Invoke(e);
		}

		private void Wnd_TreeNodeProjectionChanged(BaseTreeItem e)
		{
			TreeNodeProjectionChanged?.Invoke(e);
		}

		/// <summary>
		/// This is the only tree-node handler here with an extra value, and the uint state is
		/// forwarded as given without any check.
		/// </summary>
		private void Wnd_TreeNodeCalcChanged(BaseTreeItem e, uint state)
		{
			TreeNodeCalcChanged?.Invoke(e, state);
		}

		private void Wnd_TreeNodeActivityChanged(BaseTreeItem e)
		{
			TreeNodeActivityChanged?.Invoke(e);
		}

		/// <summary>
		/// Drag start, drag over and drop share TreeDragEventArgs and are relayed in the same way
		/// as three separate events.
		/// </summary>
		private void Wnd_TreeNodeDragStarted(TreeDragEventArgs e)
		{
			TreeNodeDragStarted?.Invoke(e);
		}

		private void Wnd_TreeNodeDragOver(TreeDragEventArgs e)
		{
			TreeNodeDragOver?.Invoke(e);
		}

		private void Wnd_TreeNodeDropped(TreeDragEventArgs e)
		{
			TreeNodeDropped?.Invoke(e);
		}

		/// <summary>
		/// The model is handed on by reference, with nothing copied or inspected here.
		/// </summary>
		private void Wnd_TreeCompositionChanged(FeatureTreeModel e)
		{
			TreeCompositionChanged?.Invoke(e);
		}

		private void Wnd_VarTreeSelectionChanged(VarTreeItemModel item, VarHeaderEnum column)
		{
			VarTreeSelectionChanged?.Invoke(item, column);
		}

		/// <summary>
		/// All five values pass through in the same order. The closed-tree flag and the target node
		/// and column come from the window and are not interpreted here.
		/// </summary>
		private void Wnd_VarTreeEditCommitted(VarTreeItemModel item, VarHeaderEnum column, bool isVarTreeClosed, VarTreeItemModel targetNode, VarHeaderEnum targetColumn)
		{
			VarTreeEditCommitted?.Invoke(item, column, isVarTreeClosed, targetNode, targetColumn);
		}

		private void Wnd_VarTreeEditRejected(VarTreeItemModel item, VarHeaderEnum column)
		{
			VarTreeEditRejected?.Invoke(item, column);
		}

		private void Wnd_VarTreeContextMenuInvoked(VarTreeItemModel e)
		{
			VarTreeContextMenuInvoked?.Invoke(e);
		}

		private void Wnd_VarTreeItemDeleted(VarTreeItemModel e)
		{
			VarTreeItemDeleted?.Invoke(e);
		}

		/// <summary>
		/// Expanding and collapsing variable tree nodes carry TreeEventArgs, unlike the item-based
		/// variable tree events above.
		/// </summary>
		private void Wnd_VarNodeExpanded(TreeEventArgs e)
		{
			VarNodeExpanded?.Invoke(e);
		}

		private void Wnd_VarNodeCollapsed(TreeEventArgs e)
		{
			VarNodeCollapsed?.Invoke(e);
		}

		#endregion // ROAMING
	}
}
