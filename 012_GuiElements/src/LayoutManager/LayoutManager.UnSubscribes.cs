/*
 * Detaches the layout manager's handlers from a roaming window's events, so that the window stops
 * calling back into the manager. Each event is handled separately, and the statements are grouped
 * only by which part of the window raises them: commands, the main tree, the var tree, the draft
 * tree, library, component, property and basement panels, and the context panel. Because the
 * handlers are instance methods, each subscription stores a reference to this manager inside the
 * window's delegate lists, and removing them ends that link.
 */
using GuiElements.Common;
using GuiElements.Common.Models;
using GuiElements.DocumentTree;
using GuiElements.DocumentTree.PropertiesTree;
using GuiElements.ApplicationModels;
using GuiElements.VarTree;
using GuiElements.Commands;
using GuiElements.Common.Types;
using GuiElements.TreeBasements;
using GuiElements.ContextPanel;
using GuiElements.ComponentGroupsPanel;

namespace GuiElements.LayoutManager
{
    public partial class LayoutManager
    {
        /// <summary>
        /// Removes every handler listed below from the given window with one statement each, so it
        /// takes one call per subscription. A null wnd throws a NullReferenceException at the first
        /// removal, before any other handler is removed. Removing a delegate takes out only the
        /// last matching entry of the invocation list, so a handler that was added twice stays
        /// attached once after this call. For ordinary field-like events, removing a handler that
        /// was never added changes nothing.
        /// </summary>
        internal void UnSubscribeFromRoamingEvents(RoamingWindow wnd)
        {
            // Command routing comes first, but no removal depends on another, so the statements
            // could run in any order.
            wnd.CommandExecuted -= Wnd_CommandExecuted;
            wnd.CommandCanExecute -= Wnd_CommandCanExecute;
            wnd.ParameterControlEvent -= Wnd_ParameterControlEvent;
            wnd.PropertyControlEvent -= Wnd_PropertyControlEvent;
            wnd.TreeCommandCanExecute -= Wnd_TreeCommandCanExecute;

            // Handlers for selection, double-click, context menu and error description requests on
            // the main tree's nodes.
            wnd.TreeNodePreSelectionChanged -= Wnd_TreeNodePreSelectionChanged;
            wnd.TreeNodeSelectionChanged -= Wnd_TreeNodeSelectionChanged;
            wnd.TreeNodeDoubleClick -= Wnd_TreeNodeDoubleClick;
            wnd.TreeNodeContextMenuInvoked -= Wnd_TreeNodeContextMenuInvoked;
            wnd.TreeNodeErrorDescriptionInvoked -= Wnd_TreeNodeErrorDescriptionInvoked;

            // Per-node state changes; each removal is independent, so a partial list here would
            // leave the rest still firing.
            wnd.TreeNodeRollbackStep -= Wnd_TreeNodeRollbackStep;
            wnd.TreeNodeRollbackSet -= Wnd_TreeNodeRollbackSet;
            wnd.TreeNodeRollbackGhost -= Wnd_TreeNodeRollbackGhost;
            wnd.TreeNodeLoadTypeChanged -= Wnd_TreeNodeLoadTypeChanged;
            wnd.TreeNodeVisibilityChanged -= Wnd_TreeNodeVisibilityChanged;
            wnd.TreeNodeEditModeChanged -= Wnd_TreeNodeEditModeChanged;
            wnd.TreeNodeEmbodimentChanged -= Wnd_TreeNodeEmbodimentChanged;
            wnd.TreeNodeProjectionChanged -= Wnd_TreeNodeProjectionChanged;
            wnd.TreeNodeCalcChanged -= Wnd_TreeNodeCalcChanged;
            wnd.TreeNodeActivityChanged -= Wnd_TreeNodeActivityChanged;

            // Drag-and-drop handlers for the main tree; the draft tree and the library have their
            // own drag events further down, which are removed separately.
            wnd.TreeNodeDragStarted -= Wnd_TreeNodeDragStarted;
            wnd.TreeNodeDragOver -= Wnd_TreeNodeDragOver;
            wnd.TreeNodeDropped -= Wnd_TreeNodeDropped;

            wnd.TreeCompositionChanged -= Wnd_TreeCompositionChanged;

            // Handlers for the var tree's selection, edits, context menu and deletions; a var tree
            // edit raised after this call no longer reaches the manager.
            wnd.VarTreeSelectionChanged -= Wnd_VarTreeSelectionChanged;
            wnd.VarTreeEditCommitted -= Wnd_VarTreeEditCommitted;
            wnd.VarTreeEditRejected -= Wnd_VarTreeEditRejected;
            wnd.VarTreeContextMenuInvoked -= Wnd_VarTreeContextMenuInvoked;
            wnd.VarTreeItemDeleted -= Wnd_VarTreeItemDeleted;

            wnd.VarNodeExpanded -= Wnd_VarNodeExpanded;
            wnd.VarNodeCollapsed -= Wnd_VarNodeCollapsed;
            wnd.VarNodeErrorDescriptionInvoked -= Wnd_VarNodeErrorDescriptionInvoked;
            wnd.VarToleranceInvocation -= Wnd_VarToleranceInvocation;

            wnd.VarTreeFilterChanged -= Wnd_VarTreeFilterChanged;

            // Handlers for the draft tree's nodes, including the icon double-click, which is a
            // separate event from the node double-click.
            wnd.DraftTreeNodePreSelectionChanged -= Wnd_DraftTreeNodePreSelectionChanged;
            wnd.DraftTreeNodeSelectionChanged -= Wnd_DraftTreeNodeSelectionChanged;
            wnd.DraftTreeNodeDoubleClick -= Wnd_DraftTreeNodeDoubleClick;
            wnd.DraftTreeNodeIconDoubleClick -= Wnd_DraftTreeNodeIconDoubleClick;
            wnd.DraftTreeNodeContextMenuInvoked -= Wnd_DraftTreeNodeContextMenuInvoked;
            wnd.DraftTreeNodeErrorDescriptionInvoked -= Wnd_DraftTreeNodeErrorDescriptionInvoked;

            wnd.DraftTreeNodeDragStarted -= Wnd_DraftTreeNodeDragStarted;
            wnd.DraftTreeNodeDragOver -= Wnd_DraftTreeNodeDragOver;
            wnd.DraftTreeNodeDropped -= Wnd_DraftTreeNodeDropped;

            // Attribute, color, view and layer notifications from the draft tree, including the
            // link clicks for views and layers.
            wnd.DraftTreeAttributeChanged -= Wnd_DraftTreeAttributeChanged;
            wnd.DraftTreeColorPicked -= Wnd_DraftTreeColorPicked;
            wnd.DraftTreeColorContext -= Wnd_DraftTreeColorContext;
            wnd.DraftTreeViewChanged -= Wnd_DraftTreeViewChanged;
            wnd.DraftTreeLayerChanged -= Wnd_DraftTreeLayerChanged;
            wnd.DraftTreeViewLinkClicked -= Wnd_DraftTreeViewLinkClicked;
            wnd.DraftTreeLayerLinkClicked -= Wnd_DraftTreeLayerLinkClicked;

            wnd.DraftTreeFilterChanged -= Wnd_DraftTreeFilterChanged;

            // Header editing has two events, the request and the finished edit, and both are
            // removed so that neither half fires on its own.
            wnd.TreeNodeHeaderEditRequest -= Wnd_TreeNodeHeaderEditRequest;
            wnd.TreeNodeHeaderEdited -= Wnd_TreeNodeHeaderEdited;
            wnd.TreeDeleteNode -= Wnd_TreeDeleteNode;

            wnd.TreeToolBarCommand -= Wnd_TreeToolBarCommand;

            wnd.TreeNodeExpanded -= Wnd_TreeNodeExpanded;
            wnd.TreeNodeCollapsed -= Wnd_TreeNodeCollapsed;

            wnd.TreeNodeStateCommand -= Wnd_TreeNodeStateCommand;

            wnd.NumericObjSelectionChanged -= Wnd_NumericObjSelectionChanged;
            wnd.NumericGrpSelectionChanged -= Wnd_NumericGrpSelectionChanged;

            // Keyboard events from the window itself; while attached they forward key presses to
            // the manager.
            wnd.KeyDown -= Wnd_KeyDown;
            wnd.KeyUp -= Wnd_KeyUp;

            wnd.FocusMDIHostEvent -= Wnd_FocusMDIHostEvent;
            // CloseEvent is removed like the others, so closing the window after this call no
            // longer notifies the manager.
            wnd.CloseEvent -= Wnd_CloseEvent;

            // Handlers for library selection, double-click, drag start, drag over and filter
            // events, followed by the list selection and search-result events.
            wnd.LibraryNodeSelectionChanged -= Wnd_LibraryNodeSelectionChanged;
            wnd.LibraryNodeDoubleClick -= Wnd_LibraryNodeDoubleClick;
            wnd.LibraryNodeDragStarted -= Wnd_LibraryNodeDragStarted;
            wnd.LibraryNodeDragOver -= Wnd_LibraryNodeDragOver;
            wnd.LibraryFilterChanged -= Wnd_LibraryFilterChanged;

            wnd.LibraryListSelChanged -= Wnd_LibraryListSelChanged;
            wnd.TreeSearchResSelected -= Wnd_TreeSearchResSelected;

            // Handlers for component node selection, group selection and group header changes.
            wnd.CompNodeSelectionChanged -= Wnd_CompNodeSelectionChanged;
            wnd.CompGrpSelectionChanged -= Wnd_CompGrpSelectionChanged;
            wnd.CompGrpHeaderChanged -= Wnd_CompGrpHeaderChanged;

            wnd.PanelActivated -= Wnd_PanelActivated;

            // Property tree handlers, covering toolbar commands, single and multi-value edit
            // commits, cell and header buttons, and column moves.
            wnd.PropTreeToolBarCommand -= Wnd_PropTreeToolBarCommand;
            wnd.PropTreeSelectionChanged -= Wnd_PropTreeSelectionChanged;
            wnd.PropTreeEditCommitted -= Wnd_PropTreeEditCommitted;
            wnd.PropTreeMultiEditCommitted -= Wnd_PropTreeMultiEditCommitted;
            wnd.PropTreeNodeNameChanged -= Wnd_PropTreeNodeNameChanged;
            wnd.PropTreeCellButtonClick -= Wnd_PropTreeCellButtonClick;
            wnd.PropTreeHeaderLinkButtonClick -= Wnd_PropTreeHeaderLinkButtonClick;
            wnd.PropTreeHeaderDesignationCodeButtonClick -= Wnd_PropTreeHeaderDesignationCodeButtonClick;
            wnd.PropTreeCellAdditionalButtonClick -= Wnd_PropTreeCellAdditionalButtonClick;
            wnd.PropTreeAdditionalColumnMoved -= Wnd_PropTreeAdditionalColumnMoved;

            // Further property tree handlers for context menus, expansion, column configuration,
            // the embodiments controls, and node and header commands.
            wnd.PropTreeContextMenuRequest -= Wnd_PropTreeContextMenuRequest;
            wnd.PropTreeNodeExpanded -= Wnd_PropTreeNodeExpanded;
            wnd.PropTreeNodeCollapsed -= Wnd_PropTreeNodeCollapsed;
            wnd.PropTreeColumnsConfigStateChanged -= Wnd_PropTreeColumnsConfigStateChanged;
            wnd.PropTreePropertiesManagementButtonClick -= Wnd_PropTreePropertiesManagementButtonClick;
            wnd.PropTreeEmbodymentsModeChanged -= Wnd_PropTreeEmbodymentsModeChanged;
            wnd.PropTreeEmbodymentsTextChanged -= Wnd_PropTreeEmbodymentsTextChanged;
            wnd.PropTreeEmbodymentsItemStateChanged -= Wnd_PropTreeEmbodymentsItemStateChanged;
            wnd.PropTreeNodeCommand -= Wnd_PropTreeNodeCommand;
            wnd.PropTreeHeaderCommand -= Wnd_PropTreeHeaderCommand;
            wnd.PropTreeHeaderContextMenuRequest -= Wnd_PropTreeHeaderContextMenuRequest;

            // Handlers for the property tree's basement events, covering visibility, commands, new
            // values, index changes and context menus.
            wnd.PropTreeBasementVisibilityChanged -= Wnd_PropTreeBasementVisibilityChanged;
            wnd.PropTreeBasementCommandExecuted -= Wnd_PropTreeBasementCommandExecuted;
            wnd.PropTreeBasementNewValue -= Wnd_PropTreeBasementNewValue;
            wnd.PropTreeBasementSelectedIndexChanged -= Wnd_PropTreeBasementSelectedIndexChanged;
            wnd.PropTreeBasementCommand -= Wnd_PropTreeBasementCommand;
            wnd.PropTreeBasementContextMenuRequest -= Wnd_PropTreeBasementContextMenuRequest;

            wnd.ComplexBasementTabChanged -= Wnd_ComplexBasementTabChanged;

            // Context panel button list highlight and selection handlers are removed last. Once
            // this line runs, none of the window events listed in this method still invoke the
            // manager's handlers, unless one of them had been added more than once.
            wnd.ContextPanelButtonListHighlightChanged -= Wnd_ContextPanelButtonListHighlightChanged;
            wnd.ContextPanelButtonListSelectionChanged -= Wnd_ContextPanelButtonListSelectionChanged;
        }
    }
}
