/*
 * Declares several events on LayoutManager and a set of private handlers that relay notifications
 * into events of the same name on this class. Each handler named Wnd_X raises X with its argument
 * passed on unchanged and adds no logic of its own. The relayed notifications fall into groups by
 * name prefix: variable tree, draft tree, shared tree operations, keyboard and window, library,
 * component groups, properties tree and context panel. A relay does nothing when X has no
 * subscribers, and any exception thrown by a subscriber propagates back out through the handler to
 * whoever invoked it.
 */
using System.Windows;
using GuiElements.Common;
using GuiElements.Common.Models;
using GuiElements.Common.Types;
using GuiElements.DocumentTree;
using GuiElements.DocumentTree.PropertiesTree;
using GuiElements.VarTree;
using GuiElements.ComponentGroupsPanel;
using GuiElements.ContextPanel;
using GuiElements.TreeBasements;
using System;

namespace GuiElements.LayoutManager
{
    public partial class LayoutManager
    {
        /// <summary>
        /// Internal event carrying a DataContext instance; only code in the same assembly can
        /// subscribe to it.
        /// </summary>
        internal event Action<GuiElements.ApplicationModels.DataContext> DataContextChanged;
        /// <summary>
        /// Internal event whose only payload is an int; the value is passed to subscribers as
        /// given, with no range check here.
        /// </summary>
        internal event Action<int> ReleaseDockingHubRequest;
        /// <summary>
        /// Internal event carrying two Rect values; the pair reaches subscribers in the order they
        /// are passed when the event is raised.
        /// </summary>
        internal event Action<Rect, Rect> WorkAreaGeometryChanged;

        #region OnEvents
        /// <summary>
        /// The null-conditional ?.Invoke reads the delegate once before testing it, so a subscriber
        /// removed between the test and the call cannot cause a NullReferenceException, and an
        /// event with no subscribers is simply skipped.
        /// </summary>
        private void Wnd_VarNodeErrorDescriptionInvoked(VarTreeItemModel e) => VarNodeErrorDescriptionInvoked?.Invoke(e);
        private void Wnd_VarToleranceInvocation(VarTreeItemModel e) => VarToleranceInvocation?.Invoke(e);
        private void Wnd_VarTreeFilterChanged(TreeFilterChangedEventArgs e) => VarTreeFilterChanged?.Invoke(e);
        /// <summary>
        /// Pre-selection and selection are relayed through two separate handlers, so subscribers
        /// see two separate events and their relative order is set by whatever raises them, not by
        /// this class.
        /// </summary>
        private void Wnd_DraftTreeNodePreSelectionChanged(TreeSelectionEventArgs e) => DraftTreeNodePreSelectionChanged?.Invoke(e);
        private void Wnd_DraftTreeNodeSelectionChanged(TreeSelectionEventArgs e) => DraftTreeNodeSelectionChanged?.Invoke(e);
        private void Wnd_DraftTreeNodeDoubleClick(BaseTreeItem e) => DraftTreeNodeDoubleClick?.Invoke(e);
        private void Wnd_DraftTreeNodeIconDoubleClick(BaseTreeItem e) => DraftTreeNodeIconDoubleClick?.Invoke(e);
        private void Wnd_DraftTreeNodeContextMenuInvoked(BaseTreeItem e) => DraftTreeNodeContextMenuInvoked?.Invoke(e);
        private void Wnd_DraftTreeNodeErrorDescriptionInvoked(BaseTreeItem e) => DraftTreeNodeErrorDescriptionInvoked?.Invoke(e);
        private void Wnd_DraftTreeNodeDragStarted(TreeDragEventArgs e) => DraftTreeNodeDragStarted?.Invoke(e);
        private void Wnd_DraftTreeNodeDragOver(TreeDragEventArgs e) => DraftTreeNodeDragOver?.Invoke(e);
        private void Wnd_DraftTreeNodeDropped(TreeDragEventArgs e) => DraftTreeNodeDropped?.Invoke(e);
        /// <summary>
        /// The attribute, colour, view and layer relays pass the same argument object on, so any
        /// changes a subscriber makes to it are visible to later subscribers and to the raiser
        /// after the call returns.
        /// </summary>
        private void Wnd_DraftTreeAttributeChanged(DraftAttributeEventArgs e) => DraftTreeAttributeChanged?.Invoke(e);
        private void Wnd_DraftTreeColorPicked(DraftAttributeEventArgs e) => DraftTreeColorPicked?.Invoke(e);
        private void Wnd_DraftTreeColorContext(DraftAttributeEventArgs e) => DraftTreeColorContext?.Invoke(e);
        private void Wnd_DraftTreeViewChanged(DraftAttrComboEventArgs e) => DraftTreeViewChanged?.Invoke(e);
        private void Wnd_DraftTreeLayerChanged(DraftAttrComboEventArgs e) => DraftTreeLayerChanged?.Invoke(e);
        private void Wnd_DraftTreeViewLinkClicked(DraftAttrComboEventArgs e) => DraftTreeViewLinkClicked?.Invoke(e);
        private void Wnd_DraftTreeLayerLinkClicked(DraftAttrComboEventArgs e) => DraftTreeLayerLinkClicked?.Invoke(e);
        private void Wnd_DraftTreeFilterChanged(TreeFilterChangedEventArgs e) => DraftTreeFilterChanged?.Invoke(e);
        /// <summary>
        /// These tree relays are not prefixed by tree kind, so a subscriber receives the same
        /// events whichever tree originated them and must tell them apart from the TreeEventArgs
        /// contents.
        /// </summary>
        private void Wnd_TreeNodeHeaderEditRequest(TreeEventArgs e) => TreeNodeHeaderEditRequest?.Invoke(e);
        private void Wnd_TreeNodeHeaderEdited(TreeEventArgs e) => TreeNodeHeaderEdited?.Invoke(e);
        private void Wnd_TreeDeleteNode(TreeEventArgs e) => TreeDeleteNode?.Invoke(e);
        private void Wnd_TreeToolBarCommand(TreeToolBarEventArgs e) => TreeToolBarCommand?.Invoke(e);
        private void Wnd_TreeNodeExpanded(TreeEventArgs e) => TreeNodeExpanded?.Invoke(e);
        private void Wnd_TreeNodeCollapsed(TreeEventArgs e) => TreeNodeCollapsed?.Invoke(e);
        private void Wnd_TreeNodeStateCommand(TreeStateEventArgs e) => TreeNodeStateCommand?.Invoke(e);

        /// <summary>
        /// KeyEventArgs is written with its full namespace because this file imports System.Windows
        /// but not System.Windows.Input.
        /// </summary>
        private void Wnd_KeyDown(System.Windows.Input.KeyEventArgs e) => KeyDown?.Invoke(e);
        private void Wnd_KeyUp(System.Windows.Input.KeyEventArgs e) => KeyUp?.Invoke(e);
        /// <summary>
        /// These four relays take no argument, so a subscriber learns only that the notification
        /// happened and must read any related state elsewhere.
        /// </summary>
        private void Wnd_FocusMDIHostEvent() => FocusMDIHostEvent?.Invoke();
        private void Wnd_CloseEvent() => CloseEvent?.Invoke();
        private void Wnd_NumericObjSelectionChanged() => NumericObjSelectionChanged?.Invoke();
        private void Wnd_NumericGrpSelectionChanged() => NumericGrpSelectionChanged?.Invoke();
        /// <summary>
        /// The library relays reuse the same argument types as the draft tree relays, so one
        /// subscriber method can serve both trees if it accepts those types.
        /// </summary>
        private void Wnd_LibraryNodeSelectionChanged(TreeSelectionEventArgs e) => LibraryNodeSelectionChanged?.Invoke(e);
        private void Wnd_LibraryNodeDoubleClick(BaseTreeItem e) => LibraryNodeDoubleClick?.Invoke(e);
        private void Wnd_LibraryNodeDragStarted(TreeDragEventArgs e) => LibraryNodeDragStarted?.Invoke(e);
        private void Wnd_LibraryNodeDragOver(TreeDragEventArgs e) => LibraryNodeDragOver?.Invoke(e);
        private void Wnd_LibraryFilterChanged(TreeFilterChangedEventArgs e) => LibraryFilterChanged?.Invoke(e);
        private void Wnd_LibraryListSelChanged(DraftAttrComboEventArgs e) => LibraryListSelChanged?.Invoke(e);
        private void Wnd_TreeSearchResSelected(TreeSelectionEventArgs e) => TreeSearchResSelected?.Invoke(e);

        /// <summary>
        /// With a multicast event, subscribers run in the order they subscribed, and if one throws,
        /// the ones after it are not called for that notification.
        /// </summary>
        private void Wnd_CompNodeSelectionChanged(TreeSelectionEventArgs e) => CompNodeSelectionChanged?.Invoke(e);
        private void Wnd_CompGrpSelectionChanged(ComponentGroupsEventArgs e) => CompGrpSelectionChanged?.Invoke(e);
        private void Wnd_CompGrpHeaderChanged(ComponentGroupsEventArgs e) => CompGrpHeaderChanged?.Invoke(e);
        /// <summary>
        /// The argument is the ILayoutObjectLateral instance passed to the handler, relayed without
        /// any null check, so subscribers must allow for whatever value the raiser supplies.
        /// </summary>
        private void Wnd_PanelActivated(ILayoutObjectLateral e) => PanelActivated?.Invoke(e);
        /// <summary>
        /// The properties tree relays keep node-level events (PropertyNodeEventArgs) apart from
        /// header-level events (PropertiesTreeHeaderEventArgs) and from whole-tree events
        /// (PropertiesTreeMainEventArgs), so the argument type tells a subscriber what scope the
        /// notification covers.
        /// </summary>
        private void Wnd_PropTreeSelectionChanged(PropertiesTreeMainEventArgs e) => PropTreeSelectionChanged?.Invoke(e);
        private void Wnd_PropTreeToolBarCommand(PropertiesTreeToolBarEventArgs e) => PropTreeToolBarCommand?.Invoke(e);
        private void Wnd_PropTreeEditCommitted(PropertyNodeEventArgs e) => PropTreeEditCommitted?.Invoke(e);
        private void Wnd_PropTreeMultiEditCommitted(PropertiesTreeHeaderEventArgs e) => PropTreeMultiEditCommitted?.Invoke(e);
        private void Wnd_PropTreeNodeNameChanged(PropertyNodeEventArgs e) => PropTreeNodeNameChanged?.Invoke(e);
        private void Wnd_PropTreeCellButtonClick(PropertyNodeEventArgs e) => PropTreeCellButtonClick?.Invoke(e);
        /// <summary>
        /// This relay and the next use expression bodies split over two lines; they behave exactly
        /// like the single-line relays.
        /// </summary>
        private void Wnd_PropTreeHeaderLinkButtonClick(PropertiesTreeHeaderEventArgs e)
            => PropTreeHeaderLinkButtonClick?.Invoke(e);
        private void Wnd_PropTreeHeaderDesignationCodeButtonClick(PropertiesTreeHeaderEventArgs e)
            => PropTreeHeaderDesignationCodeButtonClick?.Invoke(e);
        private void Wnd_PropTreeCellAdditionalButtonClick(PropertyNodeEventArgs e) => PropTreeCellAdditionalButtonClick?.Invoke(e);
        private void Wnd_PropTreeAdditionalColumnMoved(PropertiesTreeMainEventArgs e) => PropTreeAdditionalColumnMoved?.Invoke(e);
        private void Wnd_PropTreeContextMenuRequest(PropertyNodeEventArgs e) => PropTreeContextMenuRequest?.Invoke(e);
        private void Wnd_PropTreeNodeExpanded(TreeEventArgs e) => PropTreeNodeExpanded?.Invoke(e);
        private void Wnd_PropTreeNodeCollapsed(TreeEventArgs e) => PropTreeNodeCollapsed?.Invoke(e);
        private void Wnd_PropTreeColumnsConfigStateChanged(PropertiesTreeColumnsConfigEventArgs e) => PropTreeColumnsConfigStateChanged?.Invoke(e);
        private void Wnd_PropTreePropertiesManagementButtonClick(PropertiesTreeMainEventArgs e) => PropTreePropertiesManagementButtonClick?.Invoke(e);
        private void Wnd_PropTreeEmbodymentsModeChanged(PropertiesTreeMainEventArgs e) => PropTreeEmbodymentsModeChanged?.Invoke(e);
        private void Wnd_PropTreeEmbodymentsTextChanged(PropertiesTreeMainEventArgs e) => PropTreeEmbodymentsTextChanged?.Invoke(e);
        private void Wnd_PropTreeEmbodymentsItemStateChanged(PropertiesTreeEmbodymentsStateEventArgs e) => PropTreeEmbodymentsItemStateChanged?.Invoke(e);
        private void Wnd_PropTreeNodeCommand(PropertyNodeCommandEventArgs e) => PropTreeNodeCommand?.Invoke(e);
        private void Wnd_PropTreeHeaderCommand(PropertiesTreeHeaderCommandEventArgs e) => PropTreeHeaderCommand?.Invoke(e);
        /// <summary>
        /// The basement relays use several argument types, PropertiesTreeModeChangedEventArgs,
        /// PropertiesTreeBasementEventArgs, PropertiesTreeEventArgs and
        /// PropertiesTreeCommandEventArgs, so subscribers must match each signature exactly.
        /// </summary>
        private void Wnd_PropTreeBasementVisibilityChanged(PropertiesTreeModeChangedEventArgs e) => PropTreeBasementVisibilityChanged?.Invoke(e);
        private void Wnd_PropTreeBasementCommandExecuted(PropertiesTreeBasementEventArgs e) => PropTreeBasementCommandExecuted?.Invoke(e);
        private void Wnd_PropTreeBasementNewValue(PropertiesTreeEventArgs e) => PropTreeBasementNewValue?.Invoke(e);
        private void Wnd_PropTreeBasementSelectedIndexChanged(PropertiesTreeEventArgs e) => PropTreeBasementSelectedIndexChanged?.Invoke(e);
        private void Wnd_PropTreeBasementCommand(PropertiesTreeCommandEventArgs e) => PropTreeBasementCommand?.Invoke(e);
        private void Wnd_PropTreeBasementContextMenuRequest(PropertiesTreeBasementEventArgs e) => PropTreeBasementContextMenuRequest?.Invoke(e);
        private void Wnd_PropTreeHeaderContextMenuRequest(PropertiesHeaderEventArgs e) => PropTreeHeaderContextMenuRequest?.Invoke(e);
        private void Wnd_ComplexBasementTabChanged(ComplexBasementTabChangedEventArgs e) => ComplexBasementTabChanged?.Invoke(e);
        /// <summary>
        /// Selection and highlight changes in the context panel button list share one argument type
        /// but arrive on separate events.
        /// </summary>
        private void Wnd_ContextPanelButtonListSelectionChanged(ContextPanelButtonListEventArgs e) => ContextPanelButtonListSelectionChanged?.Invoke(e);
        private void Wnd_ContextPanelButtonListHighlightChanged(ContextPanelButtonListEventArgs e) => ContextPanelButtonListHighlightChanged?.Invoke(e);
        /// <summary>
        /// HelpEvent is declared public, unlike the three internal events above, so code outside
        /// this assembly can subscribe; it carries a single int.
        /// </summary>
        public event Action<int> HelpEvent;
        #endregion
    }
}
