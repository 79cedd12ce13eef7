/*
 * Turns routed events raised inside the window's element tree into the window's own delegate
 * events, so subscribers get typed arguments or single values instead of RoutedEventArgs. Each
 * handler casts the routed arguments with `as` to the type the source raises and invokes the
 * matching window event only when it has a subscriber. Most handlers first mark the event handled,
 * which stops it from bubbling further. Several properties-tree handlers leave Handled untouched,
 * so those events keep routing to ancestor elements after being forwarded. A few handlers also
 * activate the window or focus the document host before forwarding, and only when a subscriber
 * exists.
 */
using System.Windows;
using GuiElements.Common.Types;
using GuiElements.Common;
using GuiUtils;
using GuiUtils.Test;
using GuiElements.Docking;

using GuiElements.VarTree;
using GuiElements.DocumentTree;
using GuiElements.DocumentTree.PropertiesTree;
using GuiElements.RecentList;
using GuiElements.DocumentTabControl;
using GuiElements.Common.Models;

using System.Windows.Forms;
using GuiElements.ComponentGroupsPanel;

namespace GuiMainWindow
{
	public partial class ChromeWindow : TestableWindow, System.Windows.Markup.IComponentConnector, IWindow, IWindowWithOverlay
	{
        // Variations

        private void Var_NodeExpanded(object sender, RoutedEventArgs e)
        {
            // Setting Handled stops the routed event from reaching ancestor elements, so it
            // reaches window subscribers once, through this event; handlers registered with
            // handledEventsToo still see it.
            e.Handled = true;
            // If the routed arguments are not TreeEventArgs, the `as` cast yields null and
            // subscribers receive null instead of an exception.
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
            // This handler reads NodeModelItem right after the cast, so the routed arguments must
            // be VarTreeEventArgs. Subscribers get only the node model, not the whole arguments
            // object.
            VarNodeErrorDescriptionInvoked?.Invoke((e as VarTreeEventArgs).NodeModelItem);
        }

        private void Var_ToleranceInvocation(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            // As with the error description handler, only the node model item is forwarded, and
            // the arguments must be VarTreeEventArgs.
            VarToleranceInvocation?.Invoke((e as VarTreeEventArgs).NodeModelItem);
        }

        private void VarTree_FilterChanged(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
                // The whole TreeFilterChangedEventArgs object is forwarded, so subscribers read
                // the filter details from it.
                VarTreeFilterChanged?.Invoke(e as TreeFilterChangedEventArgs);
        }

        // Draft

        private void DraftTree_NodePreSelected(object sender, RoutedEventArgs e)
        {
            // Pre-selection and selection raise two separate window events, each with its own
            // TreeSelectionEventArgs, so a subscriber to one does not receive the other.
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
            // The arguments must be TreeEventArgs, because NodeModelItem is read directly from the
            // cast result; only that item reaches subscribers.
            DraftTreeNodeDoubleClick?.Invoke((e as TreeEventArgs).NodeModelItem);
        }
        private void DraftTree_NodeIconDoubleClick(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            DraftTreeNodeIconDoubleClick?.Invoke((e as TreeEventArgs).NodeModelItem);
        }
        private void DraftTree_NodeContextMenuInvoked(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            DraftTreeNodeContextMenuInvoked?.Invoke((e as TreeEventArgs).NodeModelItem);
        }
        private void DraftTree_NodeErrorDescInvoked(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            DraftTreeNodeErrorDescriptionInvoked?.Invoke((e as TreeEventArgs).NodeModelItem);
        }
        private void DraftTree_NodeDragStarted(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            // Drag start, drag over and drop each forward TreeDragEventArgs to their own event. No
            // drag logic runs in these handlers; subscribers do all of it.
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
        private void DraftTree_AttributeChanged(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            // Attribute edits, colour picks and colour context requests share
            // DraftAttributeEventArgs but are raised through three distinct events.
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
            // View and layer changes and their link clicks share DraftAttrComboEventArgs; each
            // maps to its own window event.
            DraftTreeViewChanged?.Invoke(e as DraftAttrComboEventArgs);
        }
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

        // Start page
        private void StartPage_RecentFileOpened(object sender, RoutedEventArgs e)
        {
            // Handled is set even when no one subscribes, so the routed event stops here in every
            // case.
            e.Handled = true;
            if (RecentFileOpened != null)
            {
                // Activate runs only when there is a subscriber, and before it is called, so the
                // window is brought forward before the subscriber acts on the path.
                Activate();
                RecentFileOpened((e as RecentFileOpenRoutedEventArgs).PathName);
            }
        }
        private void StartPage_RecentFileOpenedRecover(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            if (RecentFileOpenedRecover != null)
            {
                Activate();
                // Follows the same order as the plain open: mark handled, activate, then pass
                // PathName, which must come from RecentFileOpenRoutedEventArgs.
                RecentFileOpenedRecover((e as RecentFileOpenRoutedEventArgs).PathName);
            }
        }

        private void NewDocItem_ActivateStartPage(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            if (ActivateStartPage != null)
            {
                Activate();
                // The window passes itself as the argument; nothing from the routed arguments is
                // forwarded.
                ActivateStartPage(this);
            }
        }

        // Documents
        private void Document_SelectionChanged(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            if (DocumentSelected != null)
            {
                // Focus moves to the MDI host before DocumentSelected is raised, so subscribers
                // run with the document area focused. This needs _contextPresenter and its
                // LayoutPresenter to be set.
                _contextPresenter.LayoutPresenter.FocusMDIHost();
                DocumentSelected((e as DocumentRoutedEventArgs).DocID);
            }
        }
        private void Document_Closed(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            if (DocumentClosed != null)
                DocumentClosed((e as DocumentRoutedEventArgs).DocID);
        }

        private void Document_CloseAllDocuments(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            if (CloseAllDocumentsEvent != null)
                CloseAllDocumentsEvent();
        }

        // Selection
        private void OnNumericObjSelectionChanged(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            if (NumericObjSelectionChanged != null)
                NumericObjSelectionChanged();
        }
        private void OnNumericGrpSelectionChanged(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            if (NumericGrpSelectionChanged != null)
                NumericGrpSelectionChanged();
        }
        private void Library_NodeSelected(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            // Library selection, double click and drag events follow the draft tree's pattern:
            // selection and drag forward whole arguments, double click forwards only
            // NodeModelItem.
            LibraryNodeSelectionChanged?.Invoke(e as TreeSelectionEventArgs);
        }
        private void Library_NodeDoubleClick(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            LibraryNodeDoubleClick?.Invoke((e as TreeEventArgs).NodeModelItem);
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

        private void Library_ListSelChanged(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            // Library list selection reuses DraftAttrComboEventArgs, the same argument type as the
            // draft tree's view and layer combos.
            LibraryListSelChanged?.Invoke(e as DraftAttrComboEventArgs);
        }

        private void TreeSearch_NodeSelected(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            // Search result selection is forwarded as TreeSelectionEventArgs through its own
            // event, separate from library and component selection.
            TreeSearchResSelected?.Invoke(e as TreeSelectionEventArgs);
        }
        private void CompTree_NodeSelected(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            CompNodeSelectionChanged?.Invoke(e as TreeSelectionEventArgs);
        }

        private void OnCompGrpSelectionChanged(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            // Group selection and header changes both carry ComponentGroupsEventArgs but go to two
            // separate events.
            CompGrpSelectionChanged?.Invoke(e as ComponentGroupsEventArgs);
        }

        private void OnCompGrpHeaderChanged(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            CompGrpHeaderChanged?.Invoke(e as ComponentGroupsEventArgs);
        }
        private void OnPanelActivated(object sender, RoutedEventArgs e)
        {
            if (e != null)
                e.Handled = true;
            
            // Subscribers receive the Obj member of PanelActivatedEventArgs, not the arguments
            // object.
            PanelActivated?.Invoke((e as PanelActivatedEventArgs).Obj);
        }

        private void PropTree_SelectionChanged(object sender, RoutedEventArgs e)
        {
            // Handled is not set, so after subscribers run the routed event keeps bubbling and
            // ancestors of the properties tree can react to it too.
            PropTreeSelectionChanged?.Invoke(e as PropertiesTreeMainEventArgs);
        }

        private void PropTree_ToolBarCommand(object sender, RoutedEventArgs e)
        {
            // Toolbar commands are also left unhandled and continue routing after being forwarded.
            PropTreeCommand?.Invoke(e as PropertiesTreeToolBarEventArgs);
        }

        private void PropTree_EditCommitted(object sender, RoutedEventArgs e)
        {
            // Single edits forward PropertyNodeEventArgs, while multi-edit commits below use
            // PropertiesTreeHeaderEventArgs; neither is marked handled.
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
            // Cell button, additional button and context menu requests all forward
            // PropertyNodeEventArgs and leave the event routing onward.
            PropTreeCellButtonClick?.Invoke(e as PropertyNodeEventArgs);
        }

        private void PropTree_HeaderLinkButtonClick(object sender, RoutedEventArgs e)
        {
            // Header link and designation code button clicks share PropertiesTreeHeaderEventArgs
            // and are not marked handled.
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
            // Column moves forward PropertiesTreeMainEventArgs and continue routing.
            PropTreeAdditionalColumnMoved?.Invoke(e as PropertiesTreeMainEventArgs);
        }

        private void PropTree_ContextMenuRequest(object sender, RoutedEventArgs e)
        {
            PropTreeContextMenuRequest?.Invoke(e as PropertyNodeEventArgs);
        }

        private void PropTree_NodeExpanded(object sender, RoutedEventArgs e)
        {
            // Unlike the properties-tree handlers above, expand and collapse are marked handled,
            // so these events stop here.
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
            // Column configuration changes are marked handled and forward
            // PropertiesTreeColumnsConfigEventArgs.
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
            // Embodiment mode, text and management button events share
            // PropertiesTreeMainEventArgs; item state changes use their own argument type.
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

        private void PropTree_NodeCommand(object sender, RoutedEventArgs e)
        {
            // Node and header commands, and header context menu requests, are not marked handled,
            // so they keep routing after subscribers run.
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

        private void PropTreeBasement_BasementVisibilityChanged(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            // Basement visibility and command events are marked handled, while the basement value
            // and index events below are left to route onward.
            PropTreeBasementVisibilityChanged?.Invoke(e as PropertiesTreeModeChangedEventArgs);
        }

        private void PropTreeBasement_BasementCommandExecuted(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            PropTreeBasementCommandExecuted?.Invoke(e as PropertiesTreeBasementEventArgs);
        }

        private void PropTree_BasementNewValue(object sender, RoutedEventArgs e)
        {
            // New basement values are forwarded as PropertiesTreeEventArgs without setting
            // Handled.
            PropTreeBasementNewValue?.Invoke(e as PropertiesTreeEventArgs);
        }

        private void PropTree_BasementSelectedIndexChanged(object sender, RoutedEventArgs e)
        {
            // Index changes share PropertiesTreeEventArgs with new values but are raised through a
            // separate event and are not marked handled.
            PropTreeBasementSelectedIndexChanged?.Invoke(e as PropertiesTreeEventArgs);
        }
   }
}
