/*
 * Connects the window to the routed events that its descendant controls raise. These include the
 * document, draft, layer, library, variable and properties trees, the document tabs, the start
 * page, docking panels and basements, plus one routed command. Each AddHandler call pairs an event
 * identifier with a RoutedEventHandler that is built once and stored in an instance field, and
 * several of those fields are passed again for sibling controls so that one handler serves
 * regular, draft and layer tree items alike. Because every handler is attached to the window, the
 * sender a handler receives is the window, and the origin has to be read from the event args
 * (Source, OriginalSource or RoutedEvent). The method is meant to run once per window, because WPF
 * does not merge repeated AddHandler calls for the same event and handler.
 */
using System.Windows;
using System.Windows.Input;

namespace GuiMainWindow {
    public partial class ChromeWindow : GuiUtils.Test.TestableWindow, GuiElements.Common.IWindow, GuiElements.Common.IWindowWithOverlay {
        /// <summary>
        /// Uses AddHandler with its default handledEventsToo of false, so each handler runs only
        /// for events that no element nearer the source has already marked Handled. Several fields
        /// assigned near the top are passed again further down, so each assignment must stay above
        /// every AddHandler that reuses its field. If an assignment is moved below a reuse, that
        /// earlier call gets a null handler and WPF throws ArgumentNullException, or it gets
        /// whatever delegate a previous run left in the field.
        /// </summary>
        private void SubscribeToAllBubblingEvents() {
            // The Property command events are routed events with their own two handlers, one for
            // execution and one for the can-execute query; they are separate from the WPF
            // CommandBinding registered at the end of this method.
            _commandExecutedHandler = new RoutedEventHandler(ChromeWindow_CommandExecuted);
            this.AddHandler(GuiElements.Property.CommandExecutedEvent, _commandExecutedHandler);

            _commandCanExecute = new RoutedEventHandler(ChromeWindow_CommandCanExecute);
            this.AddHandler(GuiElements.Property.CommandCanExecuteEvent, _commandCanExecute);

            // The regular tree's toolbar can-execute query goes to Tree_CommandCanExecute; the
            // same delegate is registered again for LayersTree, so that handler has to answer for
            // either tree.
            _treeCommandCanExecute = new RoutedEventHandler(Tree_CommandCanExecute);
            this.AddHandler(GuiElements.DocumentTree.RegularTree.ToolBarCommandCanExecEvent, _treeCommandCanExecute);

            // The pre-selected and selected notifications have separate handlers, so work done
            // before a selection settles can be kept apart from work done after it; layer tree
            // items reuse both fields further down.
            _treeNodePreSelected = new RoutedEventHandler(Tree_NodePreSelected);
            this.AddHandler(GuiElements.DocumentTree.RegularTreeItem.NodePreSelectedEvent, _treeNodePreSelected);

            _treeNodeSelected = new RoutedEventHandler(Tree_NodeSelected);
            this.AddHandler(GuiElements.DocumentTree.RegularTreeItem.NodeSelectedEvent, _treeNodeSelected);

            // Double click and context menu requests from regular tree items; layer tree items
            // reuse both delegates, while draft tree items get handlers of their own.
            _treeNodeDoubleClick = new RoutedEventHandler(Tree_NodeDoubleClick);
            this.AddHandler(GuiElements.DocumentTree.RegularTreeItem.NodeDoubleClickEvent, _treeNodeDoubleClick);

            _treeNodeContextMenuInvoked = new RoutedEventHandler(Tree_NodeContextMenuInvoked);
            this.AddHandler(GuiElements.DocumentTree.RegularTreeItem.ContextMenuInvokedEvent, _treeNodeContextMenuInvoked);

            // The error-description request from a regular tree item; the same field is reused for
            // layer tree items, and draft tree and variable tree items each have their own
            // handler.
            _treeNodeErrorDescInvoked = new RoutedEventHandler(Tree_NodeErrorDescInvoked);
            this.AddHandler(GuiElements.DocumentTree.RegularTreeItem.ErrorDescriptionInvokedEvent, _treeNodeErrorDescInvoked);

            // The rollback step and set events are raised by the RegularTree control, while the
            // ghost variant at the next registration comes from RegularTreeItem, so the owning
            // type must match the raiser when these are edited.
            _treeNodeFinStep = new RoutedEventHandler(Tree_NodeFinStep);
            this.AddHandler(GuiElements.DocumentTree.RegularTree.RollbackFinStepEvent, _treeNodeFinStep);

            _treeNodeFinSet = new RoutedEventHandler(Tree_NodeFinSet);
            this.AddHandler(GuiElements.DocumentTree.RegularTree.RollbackFinSetEvent, _treeNodeFinSet);

            _treeNodeFinGhost = new RoutedEventHandler(Tree_NodeFinGhost);
            this.AddHandler(GuiElements.DocumentTree.RegularTreeItem.RollbackFinGhostEvent, _treeNodeFinGhost);

            // Each selector control in the document tree (load type, visibility, edit mode,
            // embodiment, projection, calculations, activity) raises its own changed event, and
            // each is given a distinct handler and field.
            _treeNodeLoadTypeChanged = new RoutedEventHandler(Tree_NodeLoadTypeChanged);
            this.AddHandler(GuiElements.DocumentTree.LoadTypeSelector.LoadTypeChangedEvent, _treeNodeLoadTypeChanged);

            _treeNodeVisibilityChanged = new RoutedEventHandler(Tree_NodeVisibilityChanged);
            this.AddHandler(GuiElements.DocumentTree.VisibilityModeSelector.VisibilityChangedEvent, _treeNodeVisibilityChanged);

            _treeNodeEditModeChanged = new RoutedEventHandler(Tree_NodeEditModeChanged);
            this.AddHandler(GuiElements.DocumentTree.EditModeSelector.EditModeChangedEvent, _treeNodeEditModeChanged);

            _treeNodeEmbodimentChanged = new RoutedEventHandler(Tree_NodeEmbodimentChanged);
            this.AddHandler(GuiElements.DocumentTree.EmbodimentSelector.EmbodimentChangedEvent, _treeNodeEmbodimentChanged);

            _treeNodeProjectionChanged = new RoutedEventHandler(Tree_NodeProjectionChanged);
            this.AddHandler(GuiElements.DocumentTree.ProjectionSelector.ProjectionChangedEvent, _treeNodeProjectionChanged);

            _treeNodeCalcChanged = new RoutedEventHandler(Tree_NodeCalcChanged);
            this.AddHandler(GuiElements.DocumentTree.Subject2CalculationsSelector.CalcChangedEvent, _treeNodeCalcChanged);

            _treeNodeActivityChanged = new RoutedEventHandler(Tree_NodeActivityChanged);
            this.AddHandler(GuiElements.DocumentTree.ActivitySelector.ActivityChangedEvent, _treeNodeActivityChanged);

            // The start, over and drop steps of dragging a regular tree item; the same three
            // delegates serve layer tree items, so those handlers see drags from both item types,
            // while draft and library items use handlers of their own.
            _treeNodeDragStarted = new RoutedEventHandler(Tree_NodeDragStarted);
            this.AddHandler(GuiElements.DocumentTree.RegularTreeItem.NodeDragStartedEvent, _treeNodeDragStarted);

            _treeNodeDragOver = new RoutedEventHandler(Tree_NodeDragOver);
            this.AddHandler(GuiElements.DocumentTree.RegularTreeItem.NodeDragOverEvent, _treeNodeDragOver);

            _treeNodeDropped = new RoutedEventHandler(Tree_NodeDropped);
            this.AddHandler(GuiElements.DocumentTree.RegularTreeItem.NodeDroppedEvent, _treeNodeDropped);

            // The header-edit request field is registered for three sources: RegularTree here,
            // DraftTreeControl and LayersTree below. The edited notification on the next
            // registration is likewise shared by regular, draft and layer items.
            _treeNodeHeaderEditRequest = new RoutedEventHandler(Tree_NodeHeaderEditRequest);
            this.AddHandler(GuiElements.DocumentTree.RegularTree.NodeHeaderEditRequestEvent, _treeNodeHeaderEditRequest);

            _treeNodeHeaderEdited = new RoutedEventHandler(Tree_NodeHeaderEdited);
            this.AddHandler(GuiElements.DocumentTree.RegularTreeItem.NodeHeaderEditedEvent, _treeNodeHeaderEdited);

            // The composition-changed handler is shared with LayersTree, so
            // Tree_CompositionChanged receives changes from both trees.
            _treeCompositionChanged = new RoutedEventHandler(Tree_CompositionChanged);
            this.AddHandler(GuiElements.DocumentTree.RegularTree.TreeCompositionChangedEvent, _treeCompositionChanged);

            // One toolbar-command handler serves RegularTree, DraftExplorerControl and LayersTree;
            // with the window as sender, it has to tell them apart by the event args.
            _treeToolBarCommand = new RoutedEventHandler(Tree_ToolBarCommand);
            this.AddHandler(GuiElements.DocumentTree.RegularTree.ToolBarCommandEvent, _treeToolBarCommand);

            // Expanded, collapsed and state-command delegates are reused for draft tree and layer
            // tree items, so these three handlers deal with nodes of all three item types.
            _treeNodeExpanded = new RoutedEventHandler(Tree_NodeExpanded);
            this.AddHandler(GuiElements.DocumentTree.RegularTreeItem.NodeExpandedEvent, _treeNodeExpanded);

            _treeNodeCollapsed = new RoutedEventHandler(Tree_NodeCollapsed);
            this.AddHandler(GuiElements.DocumentTree.RegularTreeItem.NodeCollapsedEvent, _treeNodeCollapsed);

            _treeNodeStateCommand = new RoutedEventHandler(Tree_NodeStateCommand);
            this.AddHandler(GuiElements.DocumentTree.RegularTreeItem.NodeStateCommandEvent, _treeNodeStateCommand);

            // The variable tree's item events have handlers separate from the document tree ones,
            // including its own context menu, error-description and expand/collapse handlers.
            _varSelectionChanged = new RoutedEventHandler(VarTree_SelectionChanged);
            this.AddHandler(GuiElements.VarTree.VarTreeItem.SelectionChangedEvent, _varSelectionChanged);

            _varEditCommitted = new RoutedEventHandler(VarTree_EditCommitted);
            this.AddHandler(GuiElements.VarTree.VarTreeItem.EditCommittedEvent, _varEditCommitted);

            _varEditRejected = new RoutedEventHandler(VarTree_EditRejected);
            this.AddHandler(GuiElements.VarTree.VarTreeItem.EditRejectedEvent, _varEditRejected);

            _varContextMenuInvoked = new RoutedEventHandler(VarTree_ContextMenuInvoked);
            this.AddHandler(GuiElements.VarTree.VarTreeItem.ContextMenuInvokedEvent, _varContextMenuInvoked);

            // A deleted variable has its own handler, unlike the node delete further down, which
            // one handler shares across three item types.
            _varDeleted = new RoutedEventHandler(VarTree_ItemDeleted);
            this.AddHandler(GuiElements.VarTree.VarTreeItem.VarDeletedEvent, _varDeleted);

            _varNodeExpanded = new RoutedEventHandler(Var_NodeExpanded);
            this.AddHandler(GuiElements.VarTree.VarTreeItem.VarExpandedEvent, _varNodeExpanded);

            _varNodeCollapsed = new RoutedEventHandler(Var_NodeCollapsed);
            this.AddHandler(GuiElements.VarTree.VarTreeItem.VarCollapsedEvent, _varNodeCollapsed);

            _varNodeErrorDescInvoked = new RoutedEventHandler(Var_NodeErrorDescInvoked);
            this.AddHandler(GuiElements.VarTree.VarTreeItem.ErrorDescriptionInvokedEvent, _varNodeErrorDescInvoked);

            // Tolerance requests from a variable tree item have their own handler.
            _varToleranceInvocation = new RoutedEventHandler(Var_ToleranceInvocation);
            this.AddHandler(GuiElements.VarTree.VarTreeItem.ToleranceInvocationEvent, _varToleranceInvocation);

            // The filter change is raised by the VarTree control itself rather than by an item,
            // and it gets its own handler, as the draft explorer and library tree filters do.
            _varTreeFilterChanged = new RoutedEventHandler(VarTree_FilterChanged);
            this.AddHandler(GuiElements.VarTree.VarTree.FilterChangedEvent, _varTreeFilterChanged);

            // Draft tree items get their own handlers for selection, double click, icon double
            // click, context menu, error description and drag. Header editing, expand, collapse
            // and state commands from draft items fall through to the shared regular tree handlers
            // registered below.
            _draftTreeNodePreSelected = new RoutedEventHandler(DraftTree_NodePreSelected);
            this.AddHandler(GuiElements.DocumentTree.DraftTreeItem.NodePreSelectedEvent, _draftTreeNodePreSelected);

            _draftTreeNodeSelected = new RoutedEventHandler(DraftTree_NodeSelected);
            this.AddHandler(GuiElements.DocumentTree.DraftTreeItem.NodeSelectedEvent, _draftTreeNodeSelected);

            _draftTreeNodeDoubleClick = new RoutedEventHandler(DraftTree_NodeDoubleClick);
            this.AddHandler(GuiElements.DocumentTree.DraftTreeItem.NodeDoubleClickEvent, _draftTreeNodeDoubleClick);

            // A double click on the icon of a draft item arrives as a separate event from a double
            // click on the node, so the two can be handled differently.
            _draftTreeNodeIconDoubleClick = new RoutedEventHandler(DraftTree_NodeIconDoubleClick);
            this.AddHandler(GuiElements.DocumentTree.DraftTreeItem.NodeIconDoubleClickEvent, _draftTreeNodeIconDoubleClick);

            _draftTreeNodeContextMenuInvoked = new RoutedEventHandler(DraftTree_NodeContextMenuInvoked);
            this.AddHandler(GuiElements.DocumentTree.DraftTreeItem.ContextMenuInvokedEvent, _draftTreeNodeContextMenuInvoked);

            _draftTreeNodeErrorDescInvoked = new RoutedEventHandler(DraftTree_NodeErrorDescInvoked);
            this.AddHandler(GuiElements.DocumentTree.DraftTreeItem.ErrorDescriptionInvokedEvent, _draftTreeNodeErrorDescInvoked);

            _draftTreeNodeDragStarted = new RoutedEventHandler(DraftTree_NodeDragStarted);
            this.AddHandler(GuiElements.DocumentTree.DraftTreeItem.NodeDragStartedEvent, _draftTreeNodeDragStarted);

            _draftTreeNodeDragOver = new RoutedEventHandler(DraftTree_NodeDragOver);
            this.AddHandler(GuiElements.DocumentTree.DraftTreeItem.NodeDragOverEvent, _draftTreeNodeDragOver);

            _draftTreeNodeDropped = new RoutedEventHandler(DraftTree_NodeDropped);
            this.AddHandler(GuiElements.DocumentTree.DraftTreeItem.NodeDroppedEvent, _draftTreeNodeDropped);

            // Attribute changes from the draft attribute selector, and colour picks and colour
            // context menus from the colour view, each reach their own handler.
            _draftTreeAttributeChanged = new RoutedEventHandler(DraftTree_AttributeChanged);
            this.AddHandler(GuiElements.DocumentTree.DraftAttributeSelector.AttributeChangedEvent, _draftTreeAttributeChanged);

            _draftTreeColorPicked = new RoutedEventHandler(DraftTree_ColorPicked);
            this.AddHandler(GuiElements.DocumentTree.DraftAttributeViewColor.ColorPickedEvent, _draftTreeColorPicked);

            _draftTreeColorContext = new RoutedEventHandler(DraftTree_ColorContext);
            this.AddHandler(GuiElements.DocumentTree.DraftAttributeViewColor.ColorContextMenuEvent, _draftTreeColorContext);

            // Reuses delegates created earlier in this method, so these lines must stay below the
            // lines that assign _treeNodeHeaderEditRequest and _treeNodeHeaderEdited.
            this.AddHandler(GuiElements.DocumentTree.DraftTreeControl.NodeHeaderEditRequestEvent, _treeNodeHeaderEditRequest);
            this.AddHandler(GuiElements.DocumentTree.DraftTreeItem.NodeHeaderEditedEvent, _treeNodeHeaderEdited);

            // One delete handler receives DeleteNode from draft, regular and layer tree items;
            // which tree raised it has to be read from the event args.
            _treeDeleteNode = new RoutedEventHandler(Tree_DeleteNode);
            this.AddHandler(GuiElements.DocumentTree.DraftTreeItem.DeleteNodeEvent, _treeDeleteNode);
            this.AddHandler(GuiElements.DocumentTree.RegularTreeItem.DeleteNodeEvent, _treeDeleteNode);
            this.AddHandler(GuiElements.DocumentTree.LayersTreeItem.DeleteNodeEvent, _treeDeleteNode);

            // The draft explorer's toolbar commands share the regular tree toolbar handler.
            this.AddHandler(GuiElements.DocumentTree.DraftExplorerControl.ToolBarCommandEvent, _treeToolBarCommand);

            this.AddHandler(GuiElements.DocumentTree.DraftTreeItem.NodeExpandedEvent, _treeNodeExpanded);
            this.AddHandler(GuiElements.DocumentTree.DraftTreeItem.NodeCollapsedEvent, _treeNodeCollapsed);
            this.AddHandler(GuiElements.DocumentTree.DraftTreeItem.NodeStateCommandEvent, _treeNodeStateCommand);

            // View and layer changes and link clicks from the draft explorer; the layer-changed
            // and layer-link delegates are registered again for LayersTree further down.
            _draftTreeViewChanged = new RoutedEventHandler(DraftTree_ViewChanged);
            this.AddHandler(GuiElements.DocumentTree.DraftExplorerControl.ViewChangedEvent, _draftTreeViewChanged);

            _draftTreeLayerChanged = new RoutedEventHandler(DraftTree_LayerChanged);
            this.AddHandler(GuiElements.DocumentTree.DraftExplorerControl.LayerChangedEvent, _draftTreeLayerChanged);
            _draftTreeViewLinkClicked = new RoutedEventHandler(DraftTree_ViewLinkClicked);
            this.AddHandler(GuiElements.DocumentTree.DraftExplorerControl.ViewLinkClickedEvent, _draftTreeViewLinkClicked);
            _draftTreeLayerLinkClicked = new RoutedEventHandler(DraftTree_LayerLinkClicked);
            this.AddHandler(GuiElements.DocumentTree.DraftExplorerControl.LayerLinkClickedEvent, _draftTreeLayerLinkClicked);
            _draftTreeFilterChanged = new RoutedEventHandler(DraftTree_FilterChanged);
            this.AddHandler(GuiElements.DocumentTree.DraftExplorerControl.FilterChangedEvent, _draftTreeFilterChanged);

            // Opening a recent file from the start page; the recover variant has its own handler
            // further down.
            _recentFileOpened = new RoutedEventHandler(StartPage_RecentFileOpened);
            this.AddHandler(GuiElements.UIControls.StartPage.RecentFileOpenTriggeredEvent, _recentFileOpened);

            _activateStartPage = new RoutedEventHandler(NewDocItem_ActivateStartPage);
            this.AddHandler(GuiElements.DocumentTabControl.NewDocumentItem.ActivateStartPageEvent, _activateStartPage);

            // Tab selection changes come from both DocTabItem and DocTabPanelScroll, and both go
            // to Document_SelectionChanged.
            _documentSelected = new RoutedEventHandler(Document_SelectionChanged);
            this.AddHandler(GuiElements.DocumentTabControl.DocTabItem.SelTabChangedEvent, _documentSelected);
            this.AddHandler(GuiElements.DocumentTabControl.DocTabPanelScroll.SelTabChangedEvent, _documentSelected);

            // Closing a single tab and closing all tabs are separate events with separate
            // handlers.
            _documentClosed = new RoutedEventHandler(Document_Closed);
            this.AddHandler(GuiElements.DocumentTabControl.DocTabItem.TabCloseEvent, _documentClosed);

            _closeAllDocuments = new RoutedEventHandler(Document_CloseAllDocuments);
            this.AddHandler(GuiElements.DocumentTabControl.DocTabItem.AllTabCloseEvent, _closeAllDocuments);

            // The numeric table raises object and group selection changes as two events with two
            // handlers.
            _numericObjSelectionChanged = new RoutedEventHandler(OnNumericObjSelectionChanged);
            this.AddHandler(GuiElements.NumericTable.NumericTableControl.ObjSelectionChangedEvent, _numericObjSelectionChanged);

            _numericGrpSelectionChanged = new RoutedEventHandler(OnNumericGrpSelectionChanged);
            this.AddHandler(GuiElements.NumericTable.NumericTableControl.GrpSelectionChangedEvent, _numericGrpSelectionChanged);

            // Library tree items have their own selection, double click and drag handlers,
            // separate from the document tree ones.
            _libraryNodeSelected = new RoutedEventHandler(Library_NodeSelected);
            this.AddHandler(GuiElements.DocumentTree.LibraryTreeItem.NodeSelectedEvent, _libraryNodeSelected);
            _libraryNodeDoubleClick = new RoutedEventHandler(Library_NodeDoubleClick);
            this.AddHandler(GuiElements.DocumentTree.LibraryTreeItem.NodeDoubleClickEvent, _libraryNodeDoubleClick);
            _libraryNodeDragStarted = new RoutedEventHandler(Library_NodeDragStarted);
            this.AddHandler(GuiElements.DocumentTree.LibraryTreeItem.NodeDragStartedEvent, _libraryNodeDragStarted);
            _libraryNodeDragOver = new RoutedEventHandler(Library_NodeDragOver);
            this.AddHandler(GuiElements.DocumentTree.LibraryTreeItem.NodeDragOverEvent, _libraryNodeDragOver);

            // Library filter changes and switching the selected library are raised by the
            // LibraryTree control.
            _libraryFilterChanged = new RoutedEventHandler(Library_FilterChanged);
            this.AddHandler(GuiElements.DocumentTree.LibraryTree.FilterChangedEvent, _libraryFilterChanged);
            _libraryListSelChanged = new RoutedEventHandler(Library_ListSelChanged);
            this.AddHandler(GuiElements.DocumentTree.LibraryTree.LibraryChangedEvent, _libraryListSelChanged);

            // Picking a result in the tree search combo box reaches the window through this
            // handler.
            _treeSearchResSelected = new RoutedEventHandler(TreeSearch_NodeSelected);
            this.AddHandler(GuiElements.UIControls.ComboBoxSearch.ComboBoxTreeSearch.SearchResSelectedEvent, _treeSearchResSelected);

            _compNodeSelected = new RoutedEventHandler(CompTree_NodeSelected);
            this.AddHandler(GuiElements.DocumentTree.ComponentGroupsTreeItem.NodeSelectedEvent, _compNodeSelected);

            // The component groups control raises group selection and group header changes, each
            // handled separately from the node selection above.
            _compGrpSelectionChanged = new RoutedEventHandler(OnCompGrpSelectionChanged);
            this.AddHandler(GuiElements.ComponentGroupsPanel.ComponentGroupsControl.GrpSelectionChangedEvent, _compGrpSelectionChanged);

            _compGrpHeaderChanged = new RoutedEventHandler(OnCompGrpHeaderChanged);
            this.AddHandler(GuiElements.ComponentGroupsPanel.ComponentGroupsControl.GrpHeaderChangedEvent, _compGrpHeaderChanged);

            // Activation of a docking panel is reported through the docking tab control.
            _panelActivated = new RoutedEventHandler(OnPanelActivated);
            this.AddHandler(GuiElements.Docking.DockingTabControl.PanelActivatedEvent, _panelActivated);

            // Properties tree events: selection, toolbar, single and multi edit commits, renames,
            // cell and header buttons, column moves and context menus each have a dedicated field
            // and handler.
            _propTreeSelectionChanged = new RoutedEventHandler(PropTree_SelectionChanged);
            this.AddHandler(GuiElements.DocumentTree.PropertiesTree.PropertiesTree.SelectionChangedEvent, _propTreeSelectionChanged);

            _propTreeToolBarCommand = new RoutedEventHandler(PropTree_ToolBarCommand);
            this.AddHandler(GuiElements.DocumentTree.PropertiesTree.PropertiesTree.ToolBarCommandEvent, _propTreeToolBarCommand);

            _propTreeEditCommitted = new RoutedEventHandler(PropTree_EditCommitted);
            this.AddHandler(GuiElements.DocumentTree.PropertiesTree.PropertiesTree.EditCommittedEvent, _propTreeEditCommitted);

            _propTreeMultiEditCommitted = new RoutedEventHandler(PropTree_MultiEditCommitted);
            this.AddHandler(GuiElements.DocumentTree.PropertiesTree.PropertiesTree.MultiEditCommittedEvent, _propTreeMultiEditCommitted);

            _propTreeNodeNameChanged = new RoutedEventHandler(PropTree_NodeNameChanged);
            this.AddHandler(GuiElements.DocumentTree.PropertiesTree.PropertiesTree.NodeNameChangedEvent, _propTreeNodeNameChanged);

            _propTreeCellButtonClick = new RoutedEventHandler(PropTree_CellButtonClick);
            this.AddHandler(GuiElements.DocumentTree.PropertiesTree.PropertiesTree.CellButtonClickEvent, _propTreeCellButtonClick);
            _propTreeHeaderLinkButtonClick = new RoutedEventHandler(PropTree_HeaderLinkButtonClick);
            this.AddHandler(GuiElements.DocumentTree.PropertiesTree.PropertiesTree.HeaderLinkButtonClickEvent, _propTreeHeaderLinkButtonClick);
            _propTreeHeaderDesignationCodeButtonClick = new RoutedEventHandler(PropTree_HeaderDesignationCodeButtonClick);
            this.AddHandler(GuiElements.DocumentTree.PropertiesTree.PropertiesTree.HeaderDesignationCodeButtonClickEvent, _propTreeHeaderDesignationCodeButtonClick);
            _propTreeCellAdditionalButtonClick = new RoutedEventHandler(PropTree_CellAdditionalButtonClick);
            this.AddHandler(GuiElements.DocumentTree.PropertiesTree.PropertiesTree.CellAdditionalButtonClickEvent, _propTreeCellAdditionalButtonClick);
            _propTreeAdditionalColumnMoved = new RoutedEventHandler(PropTree_AdditionalColumnMoved);
            this.AddHandler(GuiElements.DocumentTree.PropertiesTree.PropertiesTree.AdditionalColumnMovedEvent, _propTreeAdditionalColumnMoved);

            _propTreeContextMenuRequest = new RoutedEventHandler(PropTree_ContextMenuRequest);
            this.AddHandler(GuiElements.DocumentTree.PropertiesTree.PropertiesTree.ContextMenuRequestEvent, _propTreeContextMenuRequest);

            // Expand and collapse for the properties tree come from PropertiesTreeNodeMain rather
            // than from PropertiesTree, so they are not shared with the document tree expand
            // handlers.
            _propTreeNodeExpanded = new RoutedEventHandler(PropTree_NodeExpanded);
            this.AddHandler(GuiElements.DocumentTree.PropertiesTree.PropertiesTreeNodeMain.NodeExpandedEvent, _propTreeNodeExpanded);
            _propTreeNodeCollapsed = new RoutedEventHandler(PropTree_NodeCollapsed);
            this.AddHandler(GuiElements.DocumentTree.PropertiesTree.PropertiesTreeNodeMain.NodeCollapsedEvent, _propTreeNodeCollapsed);
            _propTreeColumnsConfigStateChanged = new RoutedEventHandler(PropTree_ColumnsConfigStateChanged);
            this.AddHandler(GuiElements.DocumentTree.PropertiesTree.PropertiesTree.ColumnsConfigStateChangedEvent, _propTreeColumnsConfigStateChanged);
            _propTreePropertiesManagementButtonClick = new RoutedEventHandler(PropTree_PropertiesManagementButtonClick);
            this.AddHandler(GuiElements.DocumentTree.PropertiesTree.PropertiesTree.PropertiesManagementButtonClickEvent, _propTreePropertiesManagementButtonClick);

            // Three events from the properties tree's embodiments part (mode, text and item state)
            // get one handler each.
            _propTreeEmbodymentsModeChanged = new RoutedEventHandler(PropTree_EmbodymentsModeChanged);
            this.AddHandler(GuiElements.DocumentTree.PropertiesTree.PropertiesTree.EmbodymentsModeChangedEvent, _propTreeEmbodymentsModeChanged);
            _propTreeEmbodymentsTextChanged = new RoutedEventHandler(PropTree_EmbodymentsTextChanged);
            this.AddHandler(GuiElements.DocumentTree.PropertiesTree.PropertiesTree.EmbodymentsTextChangedEvent, _propTreeEmbodymentsTextChanged);
            _propTreeEmbodymentsItemStateChanged = new RoutedEventHandler(PropTree_EmbodymentsItemStateChanged);
            this.AddHandler(GuiElements.DocumentTree.PropertiesTree.PropertiesTree.EmbodymentsItemStateChangedEvent, _propTreeEmbodymentsItemStateChanged);

            // Node and header commands of the properties tree are two separate events.
            _propTreeNodeCommand = new RoutedEventHandler(PropTree_NodeCommand);
            this.AddHandler(GuiElements.DocumentTree.PropertiesTree.PropertiesTree.PropTreeNodeCommandEvent, _propTreeNodeCommand);
            _propTreeHeaderCommand = new RoutedEventHandler(PropTree_HeaderCommand);
            this.AddHandler(GuiElements.DocumentTree.PropertiesTree.PropertiesTree.PropTreeHeaderCommandEvent, _propTreeHeaderCommand);

            _propTreeBasementVisibilityChanged = new RoutedEventHandler(PropTreeBasement_BasementVisibilityChanged);
            this.AddHandler(GuiElements.DocumentTree.PropertiesTree.PropertiesTree.TreeBasementVisibilityChangedEvent, _propTreeBasementVisibilityChanged);

            // This basement command event belongs to
            // DocumentTree.PropertiesTree.PropertiesTreeBasement, while the grid events that
            // follow belong to TreeBasements.PropertiesTreeBasement. The two types share a short
            // name, so the full namespace decides which one is meant.
            _propTreeBasementCommandExecuted = new RoutedEventHandler(PropTreeBasement_BasementCommandExecuted);
            this.AddHandler(GuiElements.DocumentTree.PropertiesTree.PropertiesTreeBasement.BasementCommandExecutedEvent, _propTreeBasementCommandExecuted);

            _propTreeBasementNewValue = new RoutedEventHandler(PropTree_BasementNewValue);
            this.AddHandler(GuiElements.TreeBasements.PropertiesTreeBasement.PropertiesGrid.NewValueEvent, _propTreeBasementNewValue);

            _propTreeBasementSelectedIndexChanged = new RoutedEventHandler(PropTree_BasementSelectedIndexChanged);
            this.AddHandler(GuiElements.TreeBasements.PropertiesTreeBasement.PropertiesGrid.SelectedIndexChangedEvent, _propTreeBasementSelectedIndexChanged);
            _propTreeBasementToolBarCommand = new RoutedEventHandler(PropTree_BasementCommand);
            this.AddHandler(GuiElements.TreeBasements.PropertiesTreeBasement.PropertiesGrid.ToolBarCommandEvent, _propTreeBasementToolBarCommand);

            // The basement's context menu request and the properties tree header's context menu
            // request have separate handlers.
            _propTreeBasementContextMenuRequest = new RoutedEventHandler(PropTree_BasementContextMenuRequest);
            this.AddHandler(GuiElements.DocumentTree.PropertiesTree.PropertiesTreeBasement.ContextMenuRequestEvent, _propTreeBasementContextMenuRequest);

            _propTreeHeaderContextMenuRequest = new RoutedEventHandler(PropTree_HeaderContextMenuRequest);
            this.AddHandler(GuiElements.DocumentTree.PropertiesTree.PropertiesTree.HeaderContextMenuRequestEvent, _propTreeHeaderContextMenuRequest);

            _recentFileOpenRecover = new RoutedEventHandler(StartPage_RecentFileOpenedRecover);
            this.AddHandler(GuiElements.UIControls.StartPage.RecentFileOpenRecoverTriggeredEvent, _recentFileOpenRecover);

            // Tab switches inside the complex basement go to their own handler.
            _complexBasementTabChanged = new RoutedEventHandler(ComplexBasement_TabChanged);
            this.AddHandler(GuiElements.TreeBasements.ComplexBasement.TabChangedEvent, _complexBasementTabChanged);

            // LayersTree raises no event with a handler of its own here; each registration reuses
            // a field assigned above, so this block depends on all of those assignments coming
            // first.
            this.AddHandler(GuiElements.DocumentTree.LayersTree.ToolBarCommandEvent, _treeToolBarCommand);
            this.AddHandler(GuiElements.DocumentTree.LayersTree.NodeHeaderEditRequestEvent, _treeNodeHeaderEditRequest);
            this.AddHandler(GuiElements.DocumentTree.LayersTree.ToolBarCommandCanExecEvent, _treeCommandCanExecute);
            this.AddHandler(GuiElements.DocumentTree.LayersTree.TreeCompositionChangedEvent, _treeCompositionChanged);
            this.AddHandler(GuiElements.DocumentTree.LayersTree.LayerChangedEvent, _draftTreeLayerChanged);
            this.AddHandler(GuiElements.DocumentTree.LayersTree.LayerLinkClickedEvent, _draftTreeLayerLinkClicked);

            // Layer tree items reuse the regular tree item handlers for every event registered
            // here, including selection, drag, editing and delete.
            this.AddHandler(GuiElements.DocumentTree.LayersTreeItem.NodeExpandedEvent, _treeNodeExpanded);
            this.AddHandler(GuiElements.DocumentTree.LayersTreeItem.NodeCollapsedEvent, _treeNodeCollapsed);
            this.AddHandler(GuiElements.DocumentTree.LayersTreeItem.NodeDoubleClickEvent, _treeNodeDoubleClick);
            this.AddHandler(GuiElements.DocumentTree.LayersTreeItem.NodeHeaderEditedEvent, _treeNodeHeaderEdited);
            this.AddHandler(GuiElements.DocumentTree.LayersTreeItem.ContextMenuInvokedEvent, _treeNodeContextMenuInvoked);
            this.AddHandler(GuiElements.DocumentTree.LayersTreeItem.NodeDragStartedEvent, _treeNodeDragStarted);
            this.AddHandler(GuiElements.DocumentTree.LayersTreeItem.NodeDragOverEvent, _treeNodeDragOver);
            this.AddHandler(GuiElements.DocumentTree.LayersTreeItem.NodeDroppedEvent, _treeNodeDropped);
            this.AddHandler(GuiElements.DocumentTree.LayersTreeItem.NodeStateCommandEvent, _treeNodeStateCommand);
            this.AddHandler(GuiElements.DocumentTree.LayersTreeItem.ErrorDescriptionInvokedEvent, _treeNodeErrorDescInvoked);
            this.AddHandler(GuiElements.DocumentTree.LayersTreeItem.NodePreSelectedEvent, _treeNodePreSelected);
            this.AddHandler(GuiElements.DocumentTree.LayersTreeItem.NodeSelectedEvent, _treeNodeSelected);

            // Binds GuiCommands.ExecuteCommand at window level. WPF routes the command's Executed
            // and CanExecute queries up the element tree, so the command is caught here for any
            // descendant that has no nearer binding for it.
            CommandBinding executeBind = new CommandBinding(
                GuiElements.ApplicationCommands.GuiCommands.ExecuteCommand,
                new ExecutedRoutedEventHandler(СommandExecuted),
                new CanExecuteRoutedEventHandler(СanExecute)
                );
            // Each call to this method adds another binding to CommandBindings, which is one more
            // reason to run it only once.
            this.CommandBindings.Add(executeBind);
        }
    }
}
