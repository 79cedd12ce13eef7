/*
 * Bridges the parameter tree and its items to the process. Each tree or item routed event that
 * reaches this control is marked handled and raised again as a CommandExecutedEvent. That event
 * carries a process message, the model Id, and either the node's data as a 64-bit value or the
 * toolbar command. Drag start, drag over and drop go straight to the model's
 * NodeDraggingInternalCallBack with the drag arguments instead. Handlers are attached on Loaded
 * and detached on Unloaded, and the model is cached whenever the DataContext changes, so every
 * handler reads it from that field.
 */
using GuiElements.Commands;
using GuiUtils;
using System.Windows;
using System.Windows.Controls;
using GuiElements.Common.Types;
using GuiElements.Panels.Model;

namespace GuiElements.Panels.ParameterControls
{
    internal partial class ProcParamTree : UserControl
    {
        /// <summary>
        /// Each handler delegate is kept in a field so Unsubscribe can remove what Subscribe added.
        /// The fields stay null until the first Subscribe, which the null checks in Unsubscribe
        /// rely on.
        /// </summary>
        RoutedEventHandler _procParamTreeContextMenuRequested;
        RoutedEventHandler _procParamTreeToolBarCommand;
        RoutedEventHandler _procParamTreeNodeHeaderEditRequest;

        RoutedEventHandler _procParamTreeNodeSelected;
        RoutedEventHandler _procParamTreeNodeDoubleClick; //двойной щелчок
        RoutedEventHandler _procParamTreeNodeDragStarted;
        RoutedEventHandler _procParamTreeNodeDragOver;
        RoutedEventHandler _procParamTreeNodeDropped;

        RoutedEventHandler _procParamTreeNodeHeaderEdited;
        RoutedEventHandler _procParamTreeNodeExpanded;
        RoutedEventHandler _procParamTreeNodeCollapsed;
        RoutedEventHandler _procParamTreeNodeStateCommand;

        /// <summary>
        /// Set from DataContext on every DataContext change; null when the DataContext is not a
        /// ParamControlTreeModel.
        /// </summary>
        ParamControlTreeModel _model;

        public ProcParamTree()
        {
            InitializeComponent();

            // Subscription follows the visual lifetime, so a tree that is removed and added again
            // detaches its handlers and then reattaches them.
            Loaded += ProcParamTree_Loaded;
            Unloaded += ProcParamTree_Unloaded;
        }

        private void ProcParamTree_Loaded(object sender, RoutedEventArgs e)
        {
            Subscribe();
        }

        private void ProcParamTree_Unloaded(object sender, RoutedEventArgs e)
        {
            Unsubscribe();
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            // Caching here keeps the model in step with rebinding without reading DataContext in
            // each handler.
            if (e.Property == DataContextProperty) // Присвоен DataContext для контрола
            {
                _model = DataContext as ParamControlTreeModel;
            }
        }
        
        /// <summary>
        /// Handlers are registered on this control, so they catch these ParamTree and ParamTreeItem
        /// routed events as the events pass through it.
        /// </summary>
        private void Subscribe()
        {
            // Assigning the field before AddHandler is what lets Unsubscribe remove the same
            // delegate later.
            _procParamTreeToolBarCommand = ProcParamTree_ToolBarCommand;
            this.AddHandler(ParamTree.ToolBarCommandEvent, _procParamTreeToolBarCommand);

            _procParamTreeNodeHeaderEditRequest = ProcParamTree_NodeHeaderEditRequest;
            this.AddHandler(ParamTree.NodeHeaderEditRequestEvent, _procParamTreeNodeHeaderEditRequest);

            _procParamTreeContextMenuRequested = ProcParamTree_ContextMenuRequested;
            this.AddHandler(ParamTreeItem.ContextMenuRequestedEvent, _procParamTreeContextMenuRequested);

            _procParamTreeNodeSelected = ProcParamTree_NodeSelected;
            this.AddHandler(ParamTreeItem.NodeSelectedEvent, _procParamTreeNodeSelected);

            _procParamTreeNodeDoubleClick = ProcParamTree_NodeDoubleClick;
            this.AddHandler(ParamTreeItem.NodeDoubleClickEvent, _procParamTreeNodeDoubleClick);

            _procParamTreeNodeDragStarted = ProcParamTree_NodeDragStarted;
            this.AddHandler(ParamTreeItem.NodeDragStartedEvent, _procParamTreeNodeDragStarted);

            _procParamTreeNodeDragOver = ProcParamTree_NodeDragOver;
            this.AddHandler(ParamTreeItem.NodeDragOverEvent, _procParamTreeNodeDragOver);

            _procParamTreeNodeDropped = ProcParamTree_NodeDropped;
            this.AddHandler(ParamTreeItem.NodeDroppedEvent, _procParamTreeNodeDropped);

            _procParamTreeNodeHeaderEdited = ProcParamTree_NodeHeaderEdited;
            this.AddHandler(ParamTreeItem.NodeHeaderEditedEvent, _procParamTreeNodeHeaderEdited);

            _procParamTreeNodeExpanded = ProcParamTree_NodeExpanded;
            this.AddHandler(ParamTreeItem.NodeExpandedEvent, _procParamTreeNodeExpanded);

            _procParamTreeNodeCollapsed = ProcParamTree_NodeCollapsed;
            this.AddHandler(ParamTreeItem.NodeCollapsedEvent, _procParamTreeNodeCollapsed);

            _procParamTreeNodeStateCommand = ProcParamTree_NodeStateCommand;
            this.AddHandler(ParamTreeItem.NodeStateCommandEvent, _procParamTreeNodeStateCommand);
        }

        /// <summary>
        /// Each removal is skipped when Subscribe has not yet stored that handler, for example if
        /// Unloaded comes before any Loaded.
        /// </summary>
        private void Unsubscribe()
        {
            if (_procParamTreeToolBarCommand != null)
                this.RemoveHandler(ParamTree.ToolBarCommandEvent, _procParamTreeToolBarCommand);

            if (_procParamTreeNodeHeaderEditRequest != null)
                this.RemoveHandler(ParamTree.NodeHeaderEditRequestEvent, _procParamTreeNodeHeaderEditRequest);

            if (_procParamTreeContextMenuRequested != null)
                this.RemoveHandler(ParamTreeItem.ContextMenuRequestedEvent, _procParamTreeContextMenuRequested);

            if (_procParamTreeNodeSelected != null)
                this.RemoveHandler(ParamTreeItem.NodeSelectedEvent, _procParamTreeNodeSelected);

            if (_procParamTreeNodeDoubleClick != null)
                this.RemoveHandler(ParamTreeItem.NodeDoubleClickEvent, _procParamTreeNodeDoubleClick);

            if (_procParamTreeNodeDragStarted != null)
                this.RemoveHandler(ParamTreeItem.NodeDragStartedEvent, _procParamTreeNodeDragStarted);

            if (_procParamTreeNodeDragOver != null)
                this.RemoveHandler(ParamTreeItem.NodeDragOverEvent, _procParamTreeNodeDragOver);

            if (_procParamTreeNodeDropped != null)
                this.RemoveHandler(ParamTreeItem.NodeDroppedEvent, _procParamTreeNodeDropped);

            if (_procParamTreeNodeHeaderEdited != null)
                this.RemoveHandler(ParamTreeItem.NodeHeaderEditedEvent, _procParamTreeNodeHeaderEdited);

            if (_procParamTreeNodeExpanded != null)
                this.RemoveHandler(ParamTreeItem.NodeExpandedEvent, _procParamTreeNodeExpanded);

            if (_procParamTreeNodeCollapsed != null)
                this.RemoveHandler(ParamTreeItem.NodeCollapsedEvent, _procParamTreeNodeCollapsed);

            if (_procParamTreeNodeStateCommand != null)
                this.RemoveHandler(ParamTreeItem.NodeStateCommandEvent, _procParamTreeNodeStateCommand);
        }

        /// <summary>
        /// Only TreeEventArgs are handled; other argument types pass through untouched and keep
        /// routing.
        /// </summary>
        private void ProcParamTree_ContextMenuRequested(object sender, RoutedEventArgs e)
        {
            var args = e as TreeEventArgs;
            if (args != null)
            {
                // Marking the original event handled keeps it from handlers further along its
                // route that do not ask for handled events, so only the new CommandExecutedEvent
                // carries it onward.
                e.Handled = true;
                // The third parameter is the node's NodeData converted with ToInt64.
                this.RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent,
                    new ProcessCommandParams(ProcessMessages.CONTEXT_MENU_REQUEST, _model.Id,
                        args.NodeModelItem.NodeData.ToInt64())));
            }
        }

        private void ProcParamTree_ToolBarCommand(object sender, RoutedEventArgs e)
        {
            // Toolbar events carry a command rather than a node, so args.Command is sent as the
            // third parameter instead of node data.
            var args = e as DocumentTree.TreeToolBarEventArgs;
            if (args != null)
            {
                e.Handled = true;
                this.RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent,
                    new ProcessCommandParams(ProcessMessages.TREE_COMMAND_EXECUTED, _model.Id, args.Command)));
            }
        }

        /// <summary>
        /// Same pattern as the context menu handler, sending TREE_NODE_HEADER_EDIT_REQUEST. This
        /// event comes from ParamTree rather than ParamTreeItem.
        /// </summary>
        private void ProcParamTree_NodeHeaderEditRequest(object sender, RoutedEventArgs e)
        {
            var args = e as TreeEventArgs;
            if (args != null)
            {
                e.Handled = true;
                this.RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent,
                    new ProcessCommandParams(ProcessMessages.TREE_NODE_HEADER_EDIT_REQUEST, _model.Id,
                        args.NodeModelItem.NodeData.ToInt64())));
            }
        }

        /// <summary>
        /// Selection is forwarded as TREE_NODE_SELECTED with the selected node's data.
        /// </summary>
        private void ProcParamTree_NodeSelected(object sender, RoutedEventArgs e)
        {
            var args = e as TreeEventArgs;
            if (args != null)
            {
                e.Handled = true;
                this.RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent,
                    new ProcessCommandParams(ProcessMessages.TREE_NODE_SELECTED, _model.Id,
                        args.NodeModelItem.NodeData.ToInt64())));
            }
        }

        /// <summary>
        /// Double clicks are forwarded as TREE_NODE_DOUBLECLICK with the node's data.
        /// </summary>
        private void ProcParamTree_NodeDoubleClick(object sender, RoutedEventArgs e)
        {
            var args = e as TreeEventArgs;
            if (args != null)
            {
                e.Handled = true;
                this.RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent,
                    new ProcessCommandParams(ProcessMessages.TREE_NODE_DOUBLECLICK, _model.Id,
                        args.NodeModelItem.NodeData.ToInt64())));
            }
        }

        /// <summary>
        /// Drag events bypass CommandExecutedEvent. The model's callback receives the message, the
        /// model Id and the whole drag arguments rather than a single number.
        /// </summary>
        private void ProcParamTree_NodeDragStarted(object sender, RoutedEventArgs e)
        {
            if (e is DocumentTree.TreeDragEventArgs)
            {
                e.Handled = true;
                _model.NodeDraggingInternalCallBack.Invoke(ProcessMessages.TREE_NODE_DRAG_STARTED, _model.Id,
                    e as DocumentTree.TreeDragEventArgs);
            }
        }

        /// <summary>
        /// Passes TREE_NODE_DRAG_OVER to the same callback used for drag start and drop.
        /// </summary>
        private void ProcParamTree_NodeDragOver(object sender, RoutedEventArgs e)
        {
            if (e is DocumentTree.TreeDragEventArgs)
            {
                e.Handled = true;
                _model.NodeDraggingInternalCallBack.Invoke(ProcessMessages.TREE_NODE_DRAG_OVER, _model.Id,
                    e as DocumentTree.TreeDragEventArgs);
            }
        }

        /// <summary>
        /// Ends the drag sequence with TREE_NODE_DROPPED; the callback is invoked only when the
        /// arguments are TreeDragEventArgs.
        /// </summary>
        private void ProcParamTree_NodeDropped(object sender, RoutedEventArgs e)
        {
            if (e is DocumentTree.TreeDragEventArgs)
            {
                e.Handled = true;
                _model.NodeDraggingInternalCallBack.Invoke(ProcessMessages.TREE_NODE_DROPPED, _model.Id,
                    e as DocumentTree.TreeDragEventArgs);
            }
        }

        /// <summary>
        /// Forwards a finished header edit as TREE_NODE_HEADER_EDITED, a separate message from the
        /// earlier edit request.
        /// </summary>
        private void ProcParamTree_NodeHeaderEdited(object sender, RoutedEventArgs e)
        {
            var args = e as TreeEventArgs;
            if (args != null)
            {
                e.Handled = true;
                this.RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent,
                    new ProcessCommandParams(ProcessMessages.TREE_NODE_HEADER_EDITED, _model.Id,
                        args.NodeModelItem.NodeData.ToInt64())));
            }
        }

        /// <summary>
        /// Expansion and collapse are forwarded as separate messages, each with the affected node's
        /// data.
        /// </summary>
        private void ProcParamTree_NodeExpanded(object sender, RoutedEventArgs e)
        {
            var args = e as TreeEventArgs;
            if (args != null)
            {
                e.Handled = true;
                this.RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent,
                    new ProcessCommandParams(ProcessMessages.TREE_NODE_EXPANDED, _model.Id,
                        args.NodeModelItem.NodeData.ToInt64())));
            }
        }

        private void ProcParamTree_NodeCollapsed(object sender, RoutedEventArgs e)
        {
            var args = e as TreeEventArgs;
            if (args != null)
            {
                e.Handled = true;
                this.RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent,
                    new ProcessCommandParams(ProcessMessages.TREE_NODE_COLLAPSED, _model.Id,
                        args.NodeModelItem.NodeData.ToInt64())));
            }
        }

        /// <summary>
        /// Forwards TREE_NODE_STATE_COMMAND with the node's data, following the same
        /// mark-handled-then-raise pattern.
        /// </summary>
        private void ProcParamTree_NodeStateCommand(object sender, RoutedEventArgs e)
        {
            var args = e as TreeEventArgs;
            if (args != null)
            {
                e.Handled = true;
                this.RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent,
                    new ProcessCommandParams(ProcessMessages.TREE_NODE_STATE_COMMAND, _model.Id,
                        args.NodeModelItem.NodeData.ToInt64())));
            }
        }
    }
}
