/*
 * Relays events from the window's inner panels (feature tree, variables tree, draft tree, library,
 * component groups, numeric selection and properties tree) by re-raising each one as a window
 * event with the same arguments. Code that needs panel notifications can subscribe to the window
 * instead of each panel. Every relay uses a null-conditional invoke, so a notification with no
 * subscriber is dropped without error. Key handling is the exception. In customize mode the
 * configured undo and redo shortcuts drive UndoStack. Otherwise key events are forwarded only when
 * WantAllKeys is false and the current predefined item accepts keyboard input. Close and focus
 * requests act on the window and its presenter directly.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

using GuiUtils;
using GuiUtils.Test;

using GuiResources;
using GuiThemes;

using GuiElements.Common;
using GuiElements.Common.Models;
using GuiElements.Common.Types;
using GuiElements.Common.Shortcuts;
using GuiElements.ApplicationModels;
using GuiElements.UICustomization;
using GuiElements.VarTree;
using GuiElements.DocumentTree;
using GuiElements.ComponentGroupsPanel;
using GuiElements.DocumentTree.PropertiesTree;


namespace GuiMainWindow
{
    public partial class ChromeWindow : TestableWindow, IWindow, IWindowWithOverlay
    {
        /// <summary>
        /// Read only by Wnd_FocusMDIHost, so it must be assigned before that handler can fire, or
        /// the call throws a NullReferenceException.
        /// </summary>
        private ContextPresenter _contextPresenter;

        //feature tree
        void Wnd_TreeNodeVisibilityChanged(BaseTreeItem e)
        {
            // Feature-tree relays pass the tree item through unchanged; subscribers get the same
            // object instance the panel raised.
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
        /// The uint state is forwarded as is, with no range check or translation here.
        /// </summary>
        private void Wnd_TreeNodeCalcChanged(BaseTreeItem e, uint state)
        {
            TreeNodeCalcChanged?.Invoke(e, state);
        }
        private void Wnd_TreeNodeActivityChanged(BaseTreeItem e)
        {
            TreeNodeActivityChanged?.Invoke(e);
        }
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
        private void Wnd_TreeCompositionChanged(FeatureTreeModel e)
        {
            TreeCompositionChanged?.Invoke(e);
        }

        //variables tree
        private void Wnd_VarTreeSelectionChanged(VarTreeItemModel item, VarHeaderEnum column)
        {
            VarTreeSelectionChanged?.Invoke(item, column);
        }

        /// <summary>
        /// All five arguments are passed on in their original order, so subscribers can use
        /// isVarTreeClosed and the target node and column as the variables tree supplied them.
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
        /// Expand and collapse of variable nodes go out on their own VarNode events, separate from
        /// the feature-tree TreeNodeExpanded and TreeNodeCollapsed relays further down.
        /// </summary>
        private void Wnd_VarNodeExpanded(TreeEventArgs e)
        {
            VarNodeExpanded?.Invoke(e);
        }

        private void Wnd_VarNodeCollapsed(TreeEventArgs e)
        {
            VarNodeCollapsed?.Invoke(e);
        }

        private void Wnd_VarNodeErrorDescriptionInvoked(VarTreeItemModel e)
        {
            VarNodeErrorDescriptionInvoked?.Invoke(e);
        }

        private void Wnd_VarToleranceInvocation(VarTreeItemModel e)
        {
            VarToleranceInvocation?.Invoke(e);
        }
        private void Wnd_VarTreeFilterChanged(TreeFilterChangedEventArgs e)
        {
            VarTreeFilterChanged?.Invoke(e);
        }

        /*
         * Draft tree
         */
        private void Wnd_DraftTreeNodePreSelectionChanged(TreeSelectionEventArgs e)
        {
            // Draft-tree relays split pre-selection from selection, so subscribers can react to a
            // pending selection before the committed one arrives.
            DraftTreeNodePreSelectionChanged?.Invoke(e);
        }

        private void Wnd_DraftTreeNodeSelectionChanged(TreeSelectionEventArgs e)
        {
            DraftTreeNodeSelectionChanged?.Invoke(e);
        }

        private void Wnd_DraftTreeNodeDoubleClick(BaseTreeItem e)
        {
            DraftTreeNodeDoubleClick?.Invoke(e);
        }

        private void Wnd_DraftTreeNodeIconDoubleClick(BaseTreeItem e)
        {
            DraftTreeNodeIconDoubleClick?.Invoke(e);
        }

        private void Wnd_DraftTreeNodeContextMenuInvoked(BaseTreeItem e)
        {
            DraftTreeNodeContextMenuInvoked?.Invoke(e);
        }

        private void Wnd_DraftTreeNodeErrorDescriptionInvoked(BaseTreeItem e)
        {
            DraftTreeNodeErrorDescriptionInvoked?.Invoke(e);
        }
        private void Wnd_DraftTreeNodeDragStarted(TreeDragEventArgs e)
        {
            DraftTreeNodeDragStarted?.Invoke(e);
        }

        private void Wnd_DraftTreeNodeDragOver(TreeDragEventArgs e)
        {
            DraftTreeNodeDragOver?.Invoke(e);
        }

        private void Wnd_DraftTreeNodeDropped(TreeDragEventArgs e)
        {
            DraftTreeNodeDropped?.Invoke(e);
        }

        private void Wnd_DraftTreeAttributeChanged(DraftAttributeEventArgs e)
        {
            DraftTreeAttributeChanged?.Invoke(e);
        }

        private void Wnd_DraftTreeColorPicked(DraftAttributeEventArgs e)
        {
            DraftTreeColorPicked?.Invoke(e);
        }

        private void Wnd_DraftTreeColorContext(DraftAttributeEventArgs e)
        {
            DraftTreeColorContext?.Invoke(e);
        }

        private void Wnd_DraftTreeViewChanged(DraftAttrComboEventArgs e)
        {
            DraftTreeViewChanged?.Invoke(e);
        }

        private void Wnd_DraftTreeLayerChanged(DraftAttrComboEventArgs e)
        {
            DraftTreeLayerChanged?.Invoke(e);
        }

        /// <summary>
        /// The header edit request and the finished header edit (Wnd_TreeNodeHeaderEdited) are
        /// separate events, so a subscriber can see the request without an edit ever completing.
        /// </summary>
        private void Wnd_TreeNodeHeaderEditRequest(TreeEventArgs e)
        {
            TreeNodeHeaderEditRequest?.Invoke(e);
        }

        private void Wnd_DraftTreeViewLinkClicked(DraftAttrComboEventArgs e)
        {
            DraftTreeViewLinkClicked?.Invoke(e);
        }

        private void Wnd_DraftTreeLayerLinkClicked(DraftAttrComboEventArgs e)
        {
            DraftTreeLayerLinkClicked?.Invoke(e);
        }

        private void Wnd_DraftTreeFilterChanged(TreeFilterChangedEventArgs e)
        {
            DraftTreeFilterChanged?.Invoke(e);
        }
        void Wnd_TreeNodeHeaderEdited(TreeEventArgs e)
        {
            TreeNodeHeaderEdited?.Invoke(e);
        }
        void Wnd_TreeDeleteNode(TreeEventArgs e)
        {
            TreeDeleteNode?.Invoke(e);
        }
        private void Wnd_TreeToolBarCommand(TreeToolBarEventArgs e)
        {
            TreeToolBarCommand?.Invoke(e);
        }
        void Wnd_TreeNodeExpanded(TreeEventArgs e)
        {
            TreeNodeExpanded?.Invoke(e);
        }
        void Wnd_TreeNodeCollapsed(TreeEventArgs e)
        {
            TreeNodeCollapsed?.Invoke(e);
        }
        void Wnd_TreeNodeStateCommand(TreeStateEventArgs e)
        {
            TreeNodeStateCommand?.Invoke(e);
        }

        private void Wnd_KeyDown(KeyEventArgs e)
        {
            // Key events already marked handled are ignored, so handling by an inner control takes
            // priority over both the undo/redo mapping and forwarding.
            if (!e.Handled)
            {
                // While either customize flag is set, KeyDown subscribers never get any key,
                // including keys that match neither shortcut.
                if (ResourcesManager.IsCustomizeMode || ContextPanelModel.IsCustomizingMode)
                {
                    KeyShortcut undo = CustomizingModeMenu.GetUndoKeyShortcut();
                    KeyShortcut redo = CustomizingModeMenu.GetRedoKeyShortcut();
                    // Both shortcuts must be defined. If either lookup returns null, neither undo
                    // nor redo is applied, even when the other one exists.
                    if (undo != null && redo != null)
                    {
                        // Modifiers are compared for equality, so the whole combination must
                        // match. With undo bound to Ctrl+Z, pressing Ctrl+Shift+Z fails this test
                        // and goes on to the redo check.
                        if (Keyboard.Modifiers == undo.Modifiers && e.Key == undo.Key)
                        {
                            UndoStack.Undo();
                            // Marking the event handled means this method's own guard, and any
                            // other code that checks Handled, treats the keystroke as used.
                            e.Handled = true;
                        }
                        else
                        {
                            // Checked only after undo fails, so if undo and redo were bound to the
                            // same keys, undo would always win.
                            if (Keyboard.Modifiers == redo.Modifiers && e.Key == redo.Key)
                            {
                                UndoStack.Redo();
                                e.Handled = true;
                            }
                        }
                    }
                }
                else
                {
                    // Forwarding needs both conditions: when WantAllKeys returns true, or when the
                    // current predefined item refuses keyboard input, KeyDown subscribers see
                    // nothing.
                    if (!WantAllKeys() && CurrentPredefinedItemAcceptsKeyboard())
                    {
                        KeyDown?.Invoke(e);
                    }
                }
            }
        }

        /// <summary>
        /// KeyUp has no customize-mode branch, so key-up events are still forwarded in customize
        /// mode whenever the two conditions hold.
        /// </summary>
        private void Wnd_KeyUp(KeyEventArgs e)
        {
            if (!e.Handled)
            {
                if (!WantAllKeys() && CurrentPredefinedItemAcceptsKeyboard())
                {
                    KeyUp?.Invoke(e);
                }
            }
        }

        private void Wnd_CloseEvent()
        {
            // Window.Close raises the standard Closing event, so a Closing handler can still
            // cancel the close.
            this.Close();
        }
        private void Wnd_FocusMDIHost()
        {
            // Focus goes through the context presenter's layout presenter rather than through a
            // relayed event, so no subscriber is involved.
            _contextPresenter.LayoutPresenter.FocusMDIHost();
        }
        /// <summary>
        /// The numeric object and group relays carry no arguments; subscribers have to query the
        /// current selection themselves.
        /// </summary>
        private void Wnd_NumericObjSelectionChanged()
        {
            NumericObjSelectionChanged?.Invoke();
        }
        private void Wnd_NumericGrpSelectionChanged()
        {
            NumericGrpSelectionChanged?.Invoke();
        }
        /// <summary>
        /// Library relays cover selection, double-click, drag start and drag over. No library drop
        /// relay appears among these handlers.
        /// </summary>
        private void Wnd_LibraryNodeSelectionChanged(TreeSelectionEventArgs e)
        {
            LibraryNodeSelectionChanged?.Invoke(e);
        }
        private void Wnd_LibraryNodeDoubleClick(BaseTreeItem e)
        {
            LibraryNodeDoubleClick?.Invoke(e);
        }
        private void Wnd_LibraryNodeDragStarted(TreeDragEventArgs e)
        {
            LibraryNodeDragStarted?.Invoke(e);
        }
        private void Wnd_LibraryNodeDragOver(TreeDragEventArgs e)
        {
            LibraryNodeDragOver?.Invoke(e);
        }
        private void Wnd_LibraryFilterChanged(TreeFilterChangedEventArgs e)
        {
            LibraryFilterChanged?.Invoke(e);
        }
        private void Wnd_LibraryListSelChanged(DraftAttrComboEventArgs e)
        {
            LibraryListSelChanged?.Invoke(e);
        }
        /// <summary>
        /// Search-result selection is forwarded with the same TreeSelectionEventArgs type as
        /// ordinary node selection, but on its own event.
        /// </summary>
        private void Wnd_TreeSearchResSelected(TreeSelectionEventArgs e)
        {
            TreeSearchResSelected?.Invoke(e);
        }
        private void Wnd_CompNodeSelectionChanged(TreeSelectionEventArgs e)
        {
            CompNodeSelectionChanged?.Invoke(e);
        }

        /// <summary>
        /// Component group selection and header changes share ComponentGroupsEventArgs, and the
        /// event raised tells which kind of change occurred.
        /// </summary>
        private void Wnd_CompGrpSelectionChanged(ComponentGroupsEventArgs e)
        {
            CompGrpSelectionChanged?.Invoke(e);
        }
        private void Wnd_CompGrpHeaderChanged(ComponentGroupsEventArgs e)
        {
            CompGrpHeaderChanged?.Invoke(e);
        }
        /// <summary>
        /// The activated lateral layout object is passed through as is, so subscribers receive the
        /// panel itself rather than an identifier.
        /// </summary>
        private void Wnd_PanelActivated(ILayoutObjectLateral e)
        {
            PanelActivated?.Invoke(e);
        }



        //properties
        void Wnd_PropTreeToolBarCommand(PropertiesTreeToolBarEventArgs e)
        {
            // Toolbar commands from the properties tree are raised on PropTreeCommand, so
            // subscribers must attach there and not to an event named after the toolbar.
            PropTreeCommand?.Invoke(e);
        }
        void Wnd_PropTreeSelectionChanged(PropertiesTreeMainEventArgs e)
        {
            PropTreeSelectionChanged?.Invoke(e);
        }
        void Wnd_PropTreeEditCommitted(PropertyNodeEventArgs e)
        {
            PropTreeEditCommitted?.Invoke(e);
        }
        /// <summary>
        /// Multi-edit commits carry header arguments, unlike single-node commits, which carry a
        /// PropertyNodeEventArgs.
        /// </summary>
        void Wnd_PropTreeMultiEditCommitted(PropertiesTreeHeaderEventArgs e)
        {
            PropTreeMultiEditCommitted?.Invoke(e);
        }
        void Wnd_PropTreeNodeNameChanged(PropertyNodeEventArgs e)
        {
            PropTreeNodeNameChanged?.Invoke(e);
        }
        void Wnd_PropTreeCellButtonClick(PropertyNodeEventArgs e)
        {
            PropTreeCellButtonClick?.Invoke(e);
        }
         void Wnd_PropTreeHeaderLinkButtonClick(PropertiesTreeHeaderEventArgs e)
        {
            PropTreeHeaderLinkButtonClick?.Invoke(e);
        }
         void Wnd_PropTreeHeaderDesignationCodeButtonClick(PropertiesTreeHeaderEventArgs e)
        {
            // Designation-code button clicks come from the properties tree header and are relayed
            // separately from the header link button.
            PropTreeHeaderDesignationCodeButtonClick?.Invoke(e);
        }
         void Wnd_PropTreeCellAdditionalButtonClick(PropertyNodeEventArgs e)
        {
            PropTreeCellAdditionalButtonClick?.Invoke(e);
        }
         void Wnd_PropTreeAdditionalColumnMoved(PropertiesTreeMainEventArgs e)
         {
             // Column moves and column configuration changes are distinct relays, so reordering
             // alone does not raise PropTreeColumnsConfigStateChanged here.
             PropTreeAdditionalColumnMoved?.Invoke(e);
         }
         void Wnd_PropTreeContextMenuRequest(PropertyNodeEventArgs e)
         {
             PropTreeContextMenuRequest?.Invoke(e);
         }
         void Wnd_PropTreeNodeExpanded(TreeEventArgs e)
        {
            PropTreeNodeExpanded?.Invoke(e);
        }
         void Wnd_PropTreeNodeCollapsed(TreeEventArgs e)
        {
            PropTreeNodeCollapsed?.Invoke(e);
        }
         void Wnd_PropTreeColumnsConfigStateChanged(PropertiesTreeColumnsConfigEventArgs e)
         {
             // Last properties relay; like the others, it forwards the argument object untouched
             // and does nothing when no subscriber is attached.
             PropTreeColumnsConfigStateChanged?.Invoke(e);
         }
    }
}
