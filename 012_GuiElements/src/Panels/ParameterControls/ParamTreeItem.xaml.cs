/*
 * Implements a WPF tree view item for parameter trees that turns mouse, keyboard and drag gestures
 * into bubbling routed events carrying its ParamTreeNodeModel. Each container finds its owning
 * ParamTree when its template is applied and again on Loaded. Subscribe then attaches the model,
 * header, editor, drag and theme handlers, and Unsubscribe detaches them on unload or when the
 * container is cleared. Selection is written straight into the tree's models (IsSelected,
 * IsAccented, CurrentlySelectedNode) before NodeSelected is raised. Dragging is a chain: a mouse
 * move past a threshold raises NodeDragStarted, IsDragPermitted becoming true leads to Undock, and
 * the shared FeedbackDrag events then drive hover feedback and the drop on every subscribed item.
 */
using GuiElements.Common;
using GuiElements.DocumentTree;
using GuiElements.Utils;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace GuiElements.Panels.ParameterControls
{
    internal partial class ParamTreeItem : TreeViewItem
    {
        #region Constructors
        /// <summary>
        /// Registers the two dependency properties and all ten routed events once per type. Every
        /// event bubbles, so a ParamTree or any other ancestor can handle the events of all its
        /// nested items from one place.
        /// </summary>
        static ParamTreeItem()
        {
            IsHighlightedProperty = DependencyProperty.Register(nameof(IsHighlighted), typeof(bool), typeof(ParamTreeItem));
            IsAccentedProperty = DependencyProperty.Register(nameof(IsAccented), typeof(bool), typeof(ParamTreeItem));
            
            NodeSelectedEvent = EventManager.RegisterRoutedEvent(nameof(NodeSelected), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ParamTreeItem));
            NodeDoubleClickEvent = EventManager.RegisterRoutedEvent(nameof(NodeDoubleClick), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ParamTreeItem));
            ContextMenuRequestedEvent = EventManager.RegisterRoutedEvent(nameof(ContextMenuRequested), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ParamTreeItem));
            NodeDragStartedEvent = EventManager.RegisterRoutedEvent(nameof(NodeDragStarted), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ParamTreeItem));
            NodeDragOverEvent = EventManager.RegisterRoutedEvent(nameof(NodeDragOver), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ParamTreeItem));
            NodeDroppedEvent = EventManager.RegisterRoutedEvent(nameof(NodeDropped), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ParamTreeItem));
            NodeHeaderEditedEvent = EventManager.RegisterRoutedEvent(nameof(NodeHeaderEdited), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ParamTreeItem));
            NodeExpandedEvent = EventManager.RegisterRoutedEvent(nameof(NodeExpanded), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ParamTreeItem));
            NodeCollapsedEvent = EventManager.RegisterRoutedEvent(nameof(NodeCollapsed), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ParamTreeItem));
            NodeStateCommandEvent = EventManager.RegisterRoutedEvent(nameof(NodeStateCommand), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ParamTreeItem));
        }

        /// <summary>
        /// The template parts are not available yet at this point; they are read later in
        /// OnApplyTemplate. This constructor only loads the drag threshold and hooks Loaded and
        /// Unloaded.
        /// </summary>
        public ParamTreeItem()
        {
            this.InitializeComponent();

            // FindResource throws if the key cannot be found, and the cast throws if the resource
            // is not a boxed double, so the resource must be defined as a double somewhere the
            // item can reach.
            _dragTriggerTreshold = (double)this.FindResource("DragTriggerTreshold");

            this.Unloaded += ParamTreeItem_Unloaded;
            this.Loaded += ParamTreeItem_Loaded;
        }
        #endregion

        #region Properties & Fields - Non-Public
        /// <summary>
        /// Distance, in the tree's coordinates, from the tree's top or bottom edge inside which a
        /// hovered item asks the tree to scroll during a drag.
        /// </summary>
        private const double _AUTO_SCROLL_TRESHOLD = 50;

        public static readonly RoutedEvent NodeSelectedEvent;
        public static readonly RoutedEvent NodeDoubleClickEvent;
        public static readonly RoutedEvent ContextMenuRequestedEvent;
        public static readonly RoutedEvent NodeDragStartedEvent;
        public static readonly RoutedEvent NodeDragOverEvent;
        public static readonly RoutedEvent NodeDroppedEvent;
        public static readonly RoutedEvent NodeHeaderEditedEvent;
        public static readonly RoutedEvent NodeExpandedEvent;
        public static readonly RoutedEvent NodeCollapsedEvent;
        public static readonly RoutedEvent NodeStateCommandEvent;

        public static readonly DependencyProperty IsHighlightedProperty;
        public static readonly DependencyProperty IsAccentedProperty;

        /// <summary>
        /// _isInitialized is true only when the railing, items host, header grid, header text and
        /// expander parts were all found; Subscribe does nothing until it is true.
        /// _isInEditHeaderMode guards EndEditHeader and the Escape and Return handling.
        /// </summary>
        private bool _isInitialized, _isInEditHeaderMode;
        private ParamTreeNodeModel _model;
        /// <summary>
        /// Owning tree: found as the ParamTree ancestor for root nodes, or copied from the parent
        /// ParamTreeItem for child nodes.
        /// </summary>
        private ParamTree _tree;
        private Border _railing;
        private ItemsPresenter _itemsPresenter;
        private System.Windows.Controls.Primitives.ToggleButton _expanderButton;
        private Grid _itemHeader;
        private TextBlock _headerText;
        private UIControls.TextBoxElementary _headerEditor;
        /// <summary>
        /// Minimum movement in screen units, on either axis, before a pressed left button counts as
        /// a drag.
        /// </summary>
        private readonly double _dragTriggerTreshold;
        /// <summary>
        /// Screen position of the first mouse move with the left button held; null while no drag
        /// gesture is pending.
        /// </summary>
        private System.Windows.Point? _dragTrigger;
        /// <summary>
        /// _isLmbDownOnThisNode is set on left button down and cleared on left button up or when a
        /// drag is resolved. _wasSelectedEventOnMouseDown records that selection already happened
        /// on press, so the release does not select a second time. _isDblClicked keeps the release
        /// that follows a double-click from selecting.
        /// </summary>
        private bool _isLmbDownOnThisNode, _wasSelectedEventOnMouseDown, _isDblClicked;

        /// <summary>
        /// Cached delegate, so that RemoveHandler in Subscribe and Unsubscribe gets the same
        /// instance that AddHandler registered.
        /// </summary>
        private RoutedEventHandler _commandExecuted;
        #endregion

        #region Properties - Public
        public bool IsHighlighted
        {
            // Convert.ToBoolean turns the boxed value into a bool.
            get { return Convert.ToBoolean(GetValue(IsHighlightedProperty)); }
            set { SetValue(IsHighlightedProperty, value); }
        }
        public bool IsAccented
        {
            get { return Convert.ToBoolean(GetValue(IsAccentedProperty)); }
            set { SetValue(IsAccentedProperty, value); }
        }
        #endregion

        #region Events
        public event RoutedEventHandler NodeSelected
        {
            add { AddHandler(NodeSelectedEvent, value); }
            remove { RemoveHandler(NodeSelectedEvent, value); }
        }
        public event RoutedEventHandler NodeDoubleClick
        {
            add { AddHandler(NodeDoubleClickEvent, value); }
            remove { RemoveHandler(NodeDoubleClickEvent, value); }
        }
        public event RoutedEventHandler ContextMenuRequested
        {
            add { AddHandler(ContextMenuRequestedEvent, value); }
            remove { RemoveHandler(ContextMenuRequestedEvent, value); }
        }
        public event RoutedEventHandler NodeDragStarted
        {
            add { AddHandler(NodeDragStartedEvent, value); }
            remove { RemoveHandler(NodeDragStartedEvent, value); }
        }
        public event RoutedEventHandler NodeDragOver
        {
            add { AddHandler(NodeDragOverEvent, value); }
            remove { RemoveHandler(NodeDragOverEvent, value); }
        }
        public event RoutedEventHandler NodeDropped
        {
            add { AddHandler(NodeDroppedEvent, value); }
            remove { RemoveHandler(NodeDroppedEvent, value); }
        }
        public event RoutedEventHandler NodeHeaderEdited
        {
            add { AddHandler(NodeHeaderEditedEvent, value); }
            remove { RemoveHandler(NodeHeaderEditedEvent, value); }
        }
        public event RoutedEventHandler NodeExpanded
        {
            add { AddHandler(NodeExpandedEvent, value); }
            remove { RemoveHandler(NodeExpandedEvent, value); }
        }
        public event RoutedEventHandler NodeCollapsed
        {
            add { AddHandler(NodeCollapsedEvent, value); }
            remove { RemoveHandler(NodeCollapsedEvent, value); }
        }
        public event RoutedEventHandler NodeStateCommand
        {
            add { AddHandler(NodeStateCommandEvent, value); }
            remove { RemoveHandler(NodeStateCommandEvent, value); }
        }
        #endregion

        #region Event Handlers - Template
        /// <summary>
        /// Reads the named template parts and resolves _tree. For a child node the parent
        /// ParamTreeItem has to have resolved its own _tree first; otherwise the child's _tree
        /// stays null until Loaded tries again.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _railing = this.GetTemplateChild("PART_Railing") as Border;
            _itemsPresenter = this.GetTemplateChild("PART_ItemsHost") as ItemsPresenter;
            _itemHeader = this.GetTemplateChild("PART_ItemHeader") as Grid;
            _headerEditor = this.GetTemplateChild("PART_HeaderEditor") as UIControls.TextBoxElementary;
            _headerText = this.GetTemplateChild("PART_Header") as TextBlock;
            _expanderButton = this.GetTemplateChild("PART_Expander") as System.Windows.Controls.Primitives.ToggleButton;

            // The header editor is not part of this check, which is why Subscribe tests it for
            // null separately.
            _isInitialized = _railing != null && _itemsPresenter != null && _itemHeader != null && _headerText != null && _expanderButton != null;

            // _model is the cached DataContext set in OnPropertyChanged, so the data context must
            // be a ParamTreeNodeModel before the template is applied.
            if (_model.ParentNode == null)
                _tree = GuiUtils.VisualTreeHelper.GetParent<ParamTree>(this);
            else
            {
                var i = GuiUtils.VisualTreeHelper.GetParent<ParamTreeItem>(this);
                if (i != null)
                    _tree = i._tree;
            }

            // NextItemUid comes from the tree, so every item gets a Uid of the form |TreeItemN|
            // with a tree-specific number. Loaded assigns a Uid only when none exists, which keeps
            // this one.
            if (_tree != null)
                this.Uid = $"|TreeItem{_tree.NextItemUid}|";
        }
        #endregion

        #region Event Handlers - Overrides
        /// <summary>
        /// Child containers are ParamTreeItem as well, so nested nodes get the same behaviour and
        /// reach their tree through the parent chain.
        /// </summary>
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new ParamTreeItem();
        }
        /// <summary>
        /// Attaches the child's handlers once it is bound to its item. Subscribe returns without
        /// doing anything unless the child already has its parts, model and tree; in that case its
        /// Loaded handler subscribes instead.
        /// </summary>
        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            ((element as ParamTreeItem)).Subscribe();
        }
        /// <summary>
        /// Detaches a child's handlers when its container is released, so a recycled or removed
        /// item does not keep reacting to model changes or to the static FeedbackDrag events.
        /// </summary>
        protected override void ClearContainerForItemOverride(DependencyObject element, object item)
        {
            base.ClearContainerForItemOverride(element, item);
            ((element as ParamTreeItem)).Unsubscribe();
        }
        /// <summary>
        /// Starts the visual drag by showing a roaming window at the cursor that holds a
        /// DraggedNode for this item's data. FeedbackDrag.Lock keeps a second drag from starting
        /// while one is in progress. If anything throws, the lock and the roaming window are reset
        /// and the error is logged.
        /// </summary>
        private void Undock()
        {
            if (!FeedbackDrag.Lock)
            {
                try
                {
                    FeedbackDrag.Lock = true;

                    var dn = new DraggedNode() { DataContext = this.DataContext };
                    // The count label is set only for a multi-node drag, so with one accented node
                    // the DraggedNode keeps its default count.
                    uint count = (uint)_tree.AccentedNodes.Count;
                    if (count > 1)
                        dn.DraggedItemsCount = count.ToString();

                    // The window must implement Common.IWindow; its WindowLayoutManager ties the
                    // roaming window to this window, and FeedbackDrag_DragMove and
                    // FeedbackDrag_Drop compare that Id to ignore drags that belong to other
                    // windows.
                    var rn = Common.RoamingTreeNode.CreateExactlyAtCursor((Window.GetWindow(this) as Common.IWindow).WindowLayoutManager, dn);
                    rn.Show();

                    FeedbackDrag.RoamingWindow = rn;

                    rn.IsCaptured = true;

                    if (GuiSettings.ProductInfo.IsTestMode)
                        GuiUtils.Test.Recorder.Instance.AddTreeNodeDragAction(this);
                }
                catch (System.Exception ex)
                {
                    FeedbackDrag.RoamingWindow = null;
                    FeedbackDrag.Lock = false;
                    GuiUtils.Debug.Logger.Instance.Log(System.Diagnostics.TraceEventType.Error, string.Format(Properties.Internal.Error_Tree_UndockNodeFailed, ex.Message));
                }
            }
        }
        /// <summary>
        /// A container detached from its item has the disconnected sentinel as its DataContext, and
        /// all property changes are ignored then. An ArgumentOutOfRangeException from the base
        /// handling also ends processing for that change.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            if (System.Windows.Data.BindingOperations.DisconnectedSource == this.DataContext) return;

            try { base.OnPropertyChanged(e); }
            catch (ArgumentOutOfRangeException) { return; }
            if (e.Property == DataContextProperty)
            {
                // Keeps _model in step with the bound item. Every other method reads _model
                // instead of casting DataContext again.
                _model = this.DataContext as ParamTreeNodeModel;
                return;
            }
            if (e.Property == IsSelectedProperty)
            {
                // Selection changes the look of neighbouring rails, so the railing is recomputed.
                // Passing true also refreshes the tree's highlighted node when this node is not
                // highlighted.
                if (this.IsLoaded && _tree != null)
                    DetermineRailing(true);
            }
            else if (e.Property == IsHighlightedProperty)
            {
                if (this.IsLoaded && _tree != null)
                {
                    // The tree keeps a single HighlightedNode reference; clearing it when
                    // highlighting is removed stops a stale item from being recomputed later.
                    if (IsHighlighted) _tree.HighlightedNode = this;
                    else _tree.HighlightedNode = null;
                    DetermineRailing(false);
                }
            }
        }
        /// <summary>
        /// Mirrors the expanded state into the model. NodeExpanded is raised only when the tree's
        /// BaseTreeModel has EventsAllowed set, so expansions made while events are disallowed
        /// update the model without notifying listeners.
        /// </summary>
        protected override void OnExpanded(RoutedEventArgs e)
        {
            base.OnExpanded(e);
            if (_model != null)
            {
                _model.IsExpanded = true;
                if (_tree != null)
                {
                    var m = _tree.DataContext as ApplicationModels.BaseTreeModel;
                    if (m != null && m.EventsAllowed)
                        this.RaiseEvent(new Common.Types.TreeEventArgs(NodeExpandedEvent, _model));
                }
            }
        }
        /// <summary>
        /// Unlike OnExpanded, NodeCollapsed is raised regardless of the tree model's EventsAllowed
        /// flag.
        /// </summary>
        protected override void OnCollapsed(RoutedEventArgs e)
        {
            base.OnCollapsed(e);
            if (_model != null)
            {
                _model.IsExpanded = false;
                this.RaiseEvent(new Common.Types.TreeEventArgs(NodeCollapsedEvent, _model));
            }
        }
        /// <summary>
        /// Key handling differs by key. Escape and Return first run the base handling and then end
        /// an active header edit, cancelling or saving. Right on an empty items holder expands it
        /// through the model. Up and Down lift the bring-into-view lock around base navigation. Add
        /// and Subtract are dropped. Every other key goes to the base handling.
        /// </summary>
        protected override void OnKeyDown(System.Windows.Input.KeyEventArgs e)
        {
            switch (e.Key)
            {
                case System.Windows.Input.Key.Escape:

                    base.OnKeyDown(e);

                    if (_isInEditHeaderMode)
                    {
                        e.Handled = true;
                        EndEditHeader(false);
                        return;
                    }
                    break;

                case System.Windows.Input.Key.Return:

                    base.OnKeyDown(e);

                    if (_isInEditHeaderMode)
                    {
                        e.Handled = true;
                        EndEditHeader(true);
                        return;
                    }
                    break;

                case System.Windows.Input.Key.Right:

                    // An items holder with no child items has nothing for the base handling to
                    // expand, so the model is marked expanded and NodeExpanded is raised directly,
                    // and the key is marked handled.
                    if (_model.IsItemsHolder && !this.HasItems)
                    {
                        e.Handled = true;
                        _model.IsExpanded = true;
                        this.RaiseEvent(new Common.Types.TreeEventArgs(NodeExpandedEvent, _model));
                        return;
                    }
                    else base.OnKeyDown(e);
                    break;

                case System.Windows.Input.Key.Up:
                case System.Windows.Input.Key.Down:
                    // OnRequestBringIntoView swallows scroll requests while the lock is set.
                    // Lifting it around the base navigation lets keyboard moves scroll the newly
                    // focused item into view, and the lock is set again straight afterwards.
                    _model.BasisModel.LockBringIntoView = false;
                    base.OnKeyDown(e);
                    _model.BasisModel.LockBringIntoView = true;
                    break;

                // The base handling is not called, so TreeViewItem's default response to these
                // keys does not run.
                case System.Windows.Input.Key.Add:
                case System.Windows.Input.Key.Subtract:
                    break;

                default:
                    base.OnKeyDown(e);
                    break;
            }
        }
        /// <summary>
        /// Clears selection and accent on every item the tree model returns. The loop casts each
        /// item to ExplorerTreeItemModel, so an item of another type throws InvalidCastException.
        /// </summary>
        private void UnselectAll()
        {
            var m = (ApplicationModels.BaseTreeModel)_tree.DataContext;
            if (m == null)
                return;
            foreach (ExplorerTreeItemModel i in m.GetAllItems())
            {
                i.IsAccented = false;
                i.IsSelected = false;
            }
        }
        /// <summary>
        /// Applies a click to the selection models. extraNode is the other end of the gesture: the
        /// previously selected node for Ctrl and plain clicks, and the Shift anchor for Shift
        /// clicks. A SelectionMode of 0 ignores both modifiers, so every click becomes a plain
        /// single selection.
        /// </summary>
        private void NodeSelectionChanged(Common.Models.BaseTreeItem extraNode)
        {
            var tree_m = (Panels.Model.ParamTreeModel)_tree.DataContext;
            if (tree_m == null)
                return;

            if (tree_m.ParamModel.SelectionMode != 0 && (System.Windows.Input.Keyboard.Modifiers & System.Windows.Input.ModifierKeys.Control) == System.Windows.Input.ModifierKeys.Control)
            {
                // With Ctrl held, clicking the node that is already current flips its accent only
                // when it was also the previous selection, and otherwise removes the accent. If
                // the previous node is still accented it becomes selected again, so the current
                // node stays on an accented item.
                if (tree_m.CurrentlySelectedNode == extraNode)
                {
                    if (tree_m.PreviouslySelectedNode != tree_m.CurrentlySelectedNode)
                        _model.IsAccented = false;
                    else
                        _model.IsAccented = !_model.IsAccented;

                    if (tree_m.PreviouslySelectedNode != null && (tree_m.PreviouslySelectedNode as ExplorerTreeItemModel).IsAccented)
                        tree_m.PreviouslySelectedNode.IsSelected = true;
                }
                else
                    _model.IsAccented = true;
            }
            else
            {
                if (tree_m.ParamModel.SelectionMode != 0 && (System.Windows.Input.Keyboard.Modifiers & System.Windows.Input.ModifierKeys.Shift) == System.Windows.Input.ModifierKeys.Shift)
                {
                    UnselectAll();
                    // Shift click: everything is cleared, and then each item from the anchor to
                    // this node is accented. For example, with root items A, B, C, D, anchor B and
                    // a click on D, B, C and D end up accented and D is selected, assuming
                    // GetItemsRange yields the items between its two arguments.
                    foreach (Common.Models.BaseTreeItem i in tree_m.GetItemsRange(extraNode, _model, false))
                        (i as ExplorerTreeItemModel).IsAccented = true;
                    _model.IsSelected = true;
                }
                else
                {
                    UnselectAll();
                    _model.IsSelected = true;
                    _model.IsAccented = true;
                }
            }
        }
        /// <summary>
        /// Runs when the pressed node is already accented and Shift is not held. When several nodes
        /// are accented and this node is current, the current selection moves off it, so a later
        /// release can select it cleanly.
        /// </summary>
        private void NodePreselectionChanged()
        {
            var tree_m = (Panels.Model.ParamTreeModel)_tree.DataContext;
            if (tree_m == null)
                return;
            var selected = tree_m.GetAllItems().Where(x => (x as ExplorerTreeItemModel).IsAccented).ToList<Common.Models.BaseTreeItem>();
            if ((System.Windows.Input.Keyboard.Modifiers & System.Windows.Input.ModifierKeys.Shift) != System.Windows.Input.ModifierKeys.Shift && selected.Count > 1 && this.IsAccented && tree_m.CurrentlySelectedNode == _model)
            {
                Common.Models.BaseTreeItem newSel = null;
                // Choice of the new current node. The previous selection is used if it differs and
                // is still accented. Otherwise the last accented item in tree order is used, or
                // the one before it when the last is this node. Example: accented [A, B, C], this
                // node C, no usable previous node, so B becomes current. Count > 1 keeps index
                // Count - 2 valid.
                if (tree_m.PreviouslySelectedNode != null && tree_m.CurrentlySelectedNode != tree_m.PreviouslySelectedNode && (tree_m.PreviouslySelectedNode as ExplorerTreeItemModel).IsAccented)
                    newSel = tree_m.PreviouslySelectedNode;
                else if (selected[selected.Count - 1] == _model)
                    newSel = selected[selected.Count - 2];
                else
                    newSel = selected[selected.Count - 1];

                tree_m.CurrentlySelectedNode = newSel;
                tree_m.CurrentlySelectedNode.IsSelected = true;
                tree_m.PreviouslySelectedNode = tree_m.CurrentlySelectedNode;
            }
        }
        /// <summary>
        /// Left press: clicks whose source is the child items host belong to a nested item and are
        /// ignored here. A press on an unaccented node, or any press with Shift, selects at once. A
        /// press on an already accented node without Shift only moves the current selection away,
        /// and the actual selection waits for OnMouseLeftButtonUp so a drag of the whole accented
        /// group can start first.
        /// </summary>
        protected override void OnMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            _isLmbDownOnThisNode = true;
            base.OnMouseLeftButtonDown(e);

            if (e.Source is ItemsPresenter)
                return;
            var tree_m = (Panels.Model.ParamTreeModel)_tree.DataContext;

            if (AllowedSelectEventOnMouseDown())
            {
                _wasSelectedEventOnMouseDown = true;

                Common.Models.BaseTreeItem node;
                if (tree_m.ParamModel.SelectionMode != 0 && (System.Windows.Input.Keyboard.Modifiers & System.Windows.Input.ModifierKeys.Shift) == System.Windows.Input.ModifierKeys.Shift)
                {
                    // The Shift anchor is the last node clicked without Shift. If there is none
                    // yet, it defaults to the first root item of the tree model.
                    if (_tree.WithoutShiftSelectedNode == null)
                        _tree.WithoutShiftSelectedNode = tree_m.Items.FirstOrDefault<Common.Models.BaseTreeItem>();
                    node = _tree.WithoutShiftSelectedNode;

                    this.NodeSelectionChanged(node);
                    this.RaiseEvent(new TreeSelectionEventArgs(NodeSelectedEvent, _model, node, (System.Windows.Input.Keyboard.Modifiers)));
                }
                else
                {
                    node = tree_m.PreviouslySelectedNode;
                    this.NodeSelectionChanged(node);
                    this.RaiseEvent(new TreeSelectionEventArgs(NodeSelectedEvent, _model, node, (System.Windows.Input.Keyboard.Modifiers)));

                    // A plain or Ctrl click makes this node the anchor for later Shift clicks.
                    _tree.WithoutShiftSelectedNode = _model;
                }
            }
            else
            {
                _ = tree_m.PreviouslySelectedNode;
                this.NodePreselectionChanged();
            }
        }
        /// <summary>
        /// Left release completes the selection that was deferred on press, but only if the press
        /// was on this node, nothing was selected on press and the press was not a double-click.
        /// Starting a drag clears _isLmbDownOnThisNode in Model_PropertyChanged, so a drag leaves
        /// the multi-selection intact.
        /// </summary>
        protected override void OnMouseLeftButtonUp(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);

            if (!(e.Source is ItemsPresenter))
            {
                _dragTrigger = null;

                if (_model.IsAccented && _isLmbDownOnThisNode && !_wasSelectedEventOnMouseDown && !_isDblClicked)
                {
                    var node = (_tree.DataContext as ApplicationModels.BaseTreeModel).CurrentlySelectedNode;
                    this.NodeSelectionChanged(node);
                    this.RaiseEvent(new TreeSelectionEventArgs(NodeSelectedEvent, _model, node, (System.Windows.Input.Keyboard.Modifiers)));
                    _tree.WithoutShiftSelectedNode = _model;
                }
                // Reset on every release that is not routed from the child items host, so the next
                // press starts from a clean state.
                _wasSelectedEventOnMouseDown = false;
                _isDblClicked = false;
            }
            _isLmbDownOnThisNode = false;
        }
        /// <summary>
        /// Right press selects an unaccented node through SetIsSelected(true, false). An accented
        /// node keeps the current multi-selection, so a context menu applies to the whole group.
        /// </summary>
        protected override void OnMouseRightButtonDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnMouseRightButtonDown(e);
            if (!(e.Source is ItemsPresenter) && !_model.IsAccented)
                _model.SetIsSelected(true, false);
        }
        protected override void OnMouseRightButtonUp(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnMouseRightButtonUp(e);
            if (!(e.Source is ItemsPresenter) && !_isInEditHeaderMode)
            {
                // Saves the current header before the context menu opens, so EndEditHeader can
                // restore it if a rename started from the menu is cancelled or left empty.
                _model.HeaderBeforeEdit = _model.Header;
                this.RaiseEvent(new Common.Types.TreeEventArgs(ContextMenuRequestedEvent, _model));
            }
        }
        /// <summary>
        /// Switches the header into edit mode. The editor text is refreshed from its binding and
        /// the display text is swapped for the editor. Mouse capture on the editor subtree routes
        /// clicks made elsewhere to HeaderEditor_PreviewMouseDown, which ends the edit. The tree,
        /// the model and this item all record the edit mode.
        /// </summary>
        private void BeginEditHeader()
        {
            _headerEditor.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty).UpdateTarget();

            _headerText.Visibility = Visibility.Collapsed;
            _headerEditor.Visibility = Visibility.Visible;
            System.Windows.Input.Mouse.Capture(_headerEditor, System.Windows.Input.CaptureMode.SubTree);

            _headerEditor.Focus();
            _headerEditor.SelectAll();

            _tree.IsNodeBeingEdited = _model.IsEditMode = _isInEditHeaderMode = true;
        }
        /// <summary>
        /// Leaves edit mode and hands capture back. The trimmed text is stored and NodeHeaderEdited
        /// raised only when saving and the text is not empty; otherwise HeaderBeforeEdit is
        /// restored. Example: "  Gain " is saved as "Gain", while "   " restores the old header
        /// without raising the event.
        /// </summary>
        private void EndEditHeader(bool save)
        {
            if (_isInEditHeaderMode)
            {
                _tree.IsNodeBeingEdited = _model.IsEditMode = _isInEditHeaderMode = false;
                _headerEditor.ReleaseMouseCapture();
                _headerEditor.Visibility = Visibility.Collapsed;
                _headerText.Visibility = Visibility.Visible;

                string text = _headerEditor.Text.Trim();
                if (save && !string.IsNullOrEmpty(text))
                {
                    _model.Header = text;
                    this.RaiseEvent(new Common.Types.TreeEventArgs(NodeHeaderEditedEvent, _model));
                }
                else
                    _model.Header = _model.HeaderBeforeEdit;
            }
        }
        /// <summary>
        /// Sets the rail border of a highlighted node to top and bottom lines, dropping the top
        /// line when the item visually above it is selected. Example: a child at index 3 whose
        /// sibling at index 2 is selected and collapsed gets Thickness(0,0,0,1). A first child
        /// whose parent is selected gets the same. A node that is not highlighted goes back to its
        /// style value.
        /// </summary>
        private void DetermineRailing(bool checkOnHighlighted)
        {
            if (_railing == null)
                return;

            if (this.IsHighlighted)
            {
                // A selected node always gets both lines, whatever its neighbours are.
                if (_model.IsSelected)
                    _railing.BorderThickness = new Thickness(0, 1, 0, 1);
                else
                {
                    ApplicationModels.BaseTreeModel t;
                    int i;
                    if (_model.ParentNode == null)
                    {
                        t = _tree.DataContext as ApplicationModels.BaseTreeModel;
                        i = t.Items.IndexOf(_model);

                        if (i > 0)
                        {
                            if (t.Items[i - 1].IsSelected)
                                _railing.BorderThickness = new Thickness(0, 0, 0, 1);
                            else
                                _railing.BorderThickness = new Thickness(0, 1, 0, 1);
                        }
                        else
                            _railing.BorderThickness = new Thickness(0, 1, 0, 1);
                    }
                    else
                    {
                        i = _model.ParentNode.Items.IndexOf(_model);
                        if (i > 0)
                        {
                            // An expanded selected sibling does not count, because its children
                            // lie between it and this node; IsLastChildSelectionVisible covers the
                            // case where the sibling's last visible descendant is selected.
                            if ((_model.ParentNode.Items[i - 1].IsSelected && !_model.ParentNode.Items[i - 1].IsExpanded) || _model.ParentNode.Items[i - 1].IsLastChildSelectionVisible)
                                _railing.BorderThickness = new Thickness(0, 0, 0, 1);
                            else
                                _railing.BorderThickness = new Thickness(0, 1, 0, 1);
                        }
                        else
                        {
                            if (_model.ParentNode.IsSelected)
                                _railing.BorderThickness = new Thickness(0, 0, 0, 1);
                            else
                                _railing.BorderThickness = new Thickness(0, 1, 0, 1);
                        }
                    }
                }
            }
            else
            {
                _railing.ClearValue(Border.BorderThicknessProperty);
                // checkOnHighlighted is true only when called for a selection change. It lets the
                // tree's highlighted node recompute its rail, since that node may sit next to this
                // one. That nested call passes false, so the recursion stops after one step.
                if (checkOnHighlighted && _tree.HighlightedNode != null)
                    _tree.HighlightedNode.DetermineRailing(false);
            }
        }
        /// <summary>
        /// Attaches all per-item handlers once the parts, model and tree are available. Each
        /// handler is removed before it is added, because Subscribe can run from both
        /// PrepareContainerForItemOverride and Loaded and must not attach a handler twice.
        /// </summary>
        private void Subscribe()
        {
            if (_isInitialized && _model != null && _tree != null)
            {
                this.RequestBringIntoView -= OnRequestBringIntoView;
                this.RequestBringIntoView += OnRequestBringIntoView;
                _model.PropertyChanged -= Model_PropertyChanged;
                _model.PropertyChanged += Model_PropertyChanged;

                if (_itemHeader != null)
                {
                    _itemHeader.MouseLeftButtonDown -= Header_MouseLeftButtonDown;
                    _itemHeader.MouseLeftButtonDown += Header_MouseLeftButtonDown;
                    _itemHeader.MouseMove -= ItemHeader_MouseMove;
                    _itemHeader.MouseMove += ItemHeader_MouseMove;
                }

                if (_headerEditor != null)
                {
                    _headerEditor.PreviewMouseDown -= HeaderEditor_PreviewMouseDown;
                    _headerEditor.PreviewMouseDown += HeaderEditor_PreviewMouseDown;
                    _headerEditor.PreviewLostKeyboardFocus -= HeaderEditor_PreviewLostKeyboardFocus;
                    _headerEditor.PreviewLostKeyboardFocus += HeaderEditor_PreviewLostKeyboardFocus;
                    System.Windows.Input.Mouse.AddLostMouseCaptureHandler(_headerEditor, HeaderEditor_LostMouseCapture);
                }
                
                if (_commandExecuted == null)
                    _commandExecuted = new RoutedEventHandler(CommandExecuted);

                // Catches CommandExecutedEvent bubbling up from controls inside this item, so
                // state buttons in the row can be turned into NodeStateCommand.
                this.RemoveHandler(Property.CommandExecutedEvent, _commandExecuted);
                this.AddHandler(Property.CommandExecutedEvent, _commandExecuted);

                // FeedbackDrag events are static. Unsubscribe detaches these three handlers, so
                // an unloaded item is no longer reached through them.
                FeedbackDrag.DragMove -= FeedbackDrag_DragMove;
                FeedbackDrag.DragMove += FeedbackDrag_DragMove;
                FeedbackDrag.Drop -= FeedbackDrag_Drop;
                FeedbackDrag.Drop += FeedbackDrag_Drop;
                FeedbackDrag.DragInterrupted -= FeedbackDrag_DragInterrupted;
                FeedbackDrag.DragInterrupted += FeedbackDrag_DragInterrupted;

                this.ToolTipOpening -= Node_ToolTipOpening;
                this.ToolTipOpening += Node_ToolTipOpening;

                // Theme changes call TargetBrushChanged, which makes the model refresh its icon
                // brush.
                GuiThemes.ThemesHelper.UnsubscribeOnThemeChanged(this.TargetBrushChanged);
                GuiThemes.ThemesHelper.SubscribeOnThemeChanged(this.TargetBrushChanged);
            }
        }
        /// <summary>
        /// Undoes Subscribe. Each part is checked for null separately, so it can run on an item
        /// that never subscribed or only partly initialized.
        /// </summary>
        private void Unsubscribe()
        {
            this.RequestBringIntoView -= OnRequestBringIntoView;
            if (_model != null)
                _model.PropertyChanged -= Model_PropertyChanged;
            if (_itemHeader != null)
            {
                _itemHeader.MouseLeftButtonDown -= Header_MouseLeftButtonDown;
                _itemHeader.MouseMove -= ItemHeader_MouseMove;
            }
            if (_headerEditor != null)
            {
                _headerEditor.PreviewMouseDown -= HeaderEditor_PreviewMouseDown;
                _headerEditor.PreviewLostKeyboardFocus -= HeaderEditor_PreviewLostKeyboardFocus;
                System.Windows.Input.Mouse.RemoveLostMouseCaptureHandler(_headerEditor, HeaderEditor_LostMouseCapture);
            }
            if (_commandExecuted != null)
                this.RemoveHandler(Property.CommandExecutedEvent, _commandExecuted);

            FeedbackDrag.DragMove -= FeedbackDrag_DragMove;
            FeedbackDrag.Drop -= FeedbackDrag_Drop;
            FeedbackDrag.DragInterrupted -= FeedbackDrag_DragInterrupted;

            this.ToolTipOpening -= Node_ToolTipOpening;

            GuiThemes.ThemesHelper.UnsubscribeOnThemeChanged(this.TargetBrushChanged);
        }
        /// <summary>
        /// After unloading, the item is detached from the static drag events and dropped from the
        /// tree's list of loaded nodes.
        /// </summary>
        private void ParamTreeItem_Unloaded(object sender, RoutedEventArgs e)
        {
            this.Unsubscribe();
            if (_tree != null)
                _tree.RemoveLoadedNode(this);
        }
        /// <summary>
        /// Resolves _tree again, because the ancestors may not have been available when the
        /// template was applied. The item then registers with the tree, restores the Shift anchor
        /// if it is selected, gets a Uid when it has none, subscribes and refreshes its icon brush.
        /// A container whose DataContext is the disconnected sentinel does none of this.
        /// </summary>
        private void ParamTreeItem_Loaded(object sender, RoutedEventArgs e)
        {
            if (System.Windows.Data.BindingOperations.DisconnectedSource != this.DataContext)
            {
                if (_model.ParentNode == null)
                    _tree = GuiUtils.VisualTreeHelper.GetParent<ParamTree>(this);
                else
                {
                    var i = GuiUtils.VisualTreeHelper.GetParent<ParamTreeItem>(this);
                    if (i != null)
                        _tree = i._tree;
                }

                if (_tree != null)
                {
                    _tree.AddLoadedNode(this);
                    if (_model.IsSelected)
                        _tree.WithoutShiftSelectedNode = _model;

                    if (string.IsNullOrEmpty(this.Uid))
                    {
                        string delimiter;
                        // Example: inside a ContentDialog the Uid becomes "|TreeItem7|"; in a
                        // plain tree whose Uid does not end with "|" it becomes "TreeItem7|".
                        if (this.IsNeedFirstSeparator())
                            delimiter = "|";
                        else
                            delimiter = string.Empty;
                        this.Uid = $"{delimiter}TreeItem{_tree.NextItemUid}|";
                    }

                    this.Subscribe();
                }

                this.TargetBrushChanged(null, null);
            }
        }
        /// <summary>
        /// True when the item sits inside a ContentDialog or a RoamingTree, or when the tree's own
        /// Uid already ends with "|". It needs _tree to be set.
        /// </summary>
        private bool IsNeedFirstSeparator()
        {
            return GuiUtils.VisualTreeHelper.GetParent<Dialogs.ContentDialog>(this) != null || GuiUtils.VisualTreeHelper.GetParent<RoamingTree>(this) != null || _tree.Uid.EndsWith("|");
        }
        /// <summary>
        /// The null-conditional comparison is false when the editor or its context menu is null, so
        /// the edit is saved on focus loss only while a context menu exists and is closed.
        /// </summary>
        private void HeaderEditor_PreviewLostKeyboardFocus(object sender, RoutedEventArgs e)
        {
            if (_headerEditor?.ContextMenu?.IsOpen == false)
                this.EndEditHeader(true);
        }
        /// <summary>
        /// Takes mouse capture back while the editor is still being edited. That happens when
        /// capture was lost with the menu closed and the pointer over the editor, or when the
        /// editor's context menu took capture; in the second case keyboard focus is restored too.
        /// </summary>
        private void HeaderEditor_LostMouseCapture(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (_headerEditor?.ContextMenu?.IsOpen == false && _headerEditor.IsMouseOverThis())
            {
                System.Windows.Input.Mouse.Capture(_headerEditor, System.Windows.Input.CaptureMode.SubTree);
                return;
            }
            else if (e.OriginalSource == _headerEditor?.ContextMenu)
            {
                System.Windows.Input.Mouse.Capture(_headerEditor, System.Windows.Input.CaptureMode.SubTree);
                _headerEditor?.Focus();
                return;
            }
        }
        /// <summary>
        /// Ends the edit with saving when focus has left the item and all its descendants and the
        /// editor's context menu exists and is closed.
        /// </summary>
        protected override void OnLostKeyboardFocus(System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);
            if (_headerEditor?.ContextMenu?.IsOpen == false && !this.IsKeyboardFocusWithin)
                this.EndEditHeader(true);
        }
        /// <summary>
        /// While the editor holds subtree capture, a press outside its bounds still arrives here
        /// and commits the edit.
        /// </summary>
        private void HeaderEditor_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (!_headerEditor.IsMouseOverThis())
                this.EndEditHeader(true);
        }
        /// <summary>
        /// Hover feedback for a drag in progress, called on every subscribed item for each cursor
        /// move. Items that are hidden return at once. Any case other than the cursor being inside
        /// the header of an item in the same window as the roaming window clears the highlight and
        /// resets DropPermission to Undefined.
        /// </summary>
        private void FeedbackDrag_DragMove(System.Windows.Point cursorScreenCoordinates)
        {
            if (!this.IsVisible) return;

            if (FeedbackDrag.RoamingWindow != null)
            {
                var w = Window.GetWindow(this) as Common.IWindow;
                if (FeedbackDrag.RoamingWindow.WindowLayoutManager.Id == w.WindowLayoutManager.Id)
                {
                    var dn = FeedbackDrag.RoamingWindow.Content as DraggedNode;
                    if (dn != null)
                    {
                        if (System.Windows.Data.BindingOperations.DisconnectedSource == this.DataContext)
                        {
                            _expanderButton.ClearValue(Control.BackgroundProperty);
                            _itemHeader.ClearValue(Control.BackgroundProperty);
                            _model.DropPermission = DropPermissionEnum.Undefined;
                            return;
                        }

                        _model.RequiredDropAfter = false;
                        var mousePos = this.PointFromScreen(new System.Windows.Point(cursorScreenCoordinates.X, cursorScreenCoordinates.Y));
                        // The hit area is the header row only: its height is the item height minus
                        // the child items host. Y starts at 1, so the first pixel row does not
                        // count.
                        if (mousePos.X >= 0 && mousePos.X <= this.ActualWidth && mousePos.Y >= 1 && mousePos.Y <= this.ActualHeight - _itemsPresenter.ActualHeight)
                        {
                            // The item's top in tree coordinates; within 50 of either tree edge
                            // the tree is asked to scroll during the drag.
                            var transform = this.TransformToAncestor(_tree).Transform(new System.Windows.Point(0, 0));
                            if (transform.Y < _AUTO_SCROLL_TRESHOLD)
                                _tree.ScrollDown();
                            else if (transform.Y > (_tree.ActualHeight - _AUTO_SCROLL_TRESHOLD))
                                _tree.ScrollUp();

                            _expanderButton.ClearValue(Control.BackgroundProperty);
                            _itemHeader.ClearValue(Control.BackgroundProperty);
                            // The colour shows the DropPermission this item held when the move
                            // arrived. The value is then reset to Expected and NodeDragOver is
                            // raised, so a permission decided in response takes effect on the next
                            // move.
                            if (_model.DropPermission == DropPermissionEnum.Forbidden)
                            {
                                var br = FindResource("PopupErrorBckgndBrush") as System.Windows.Media.Brush;
                                _expanderButton.Background = _itemHeader.Background = br;
                                dn.Tag = null;
                            }
                            else if (_model.DropPermission == DropPermissionEnum.Into)
                            {
                                var br = FindResource("TreeDropAllowedBrush") as System.Windows.Media.Brush;
                                _expanderButton.Background = _itemHeader.Background = br;
                            }

                            _model.DropPermission = DropPermissionEnum.Expected;
                            // The lower fifth of the header asks for a drop after the node.
                            // Example: with a 20-unit header, Y above 16 sets RequiredDropAfter.
                            _model.RequiredDropAfter = mousePos.Y > ((this.ActualHeight - _itemsPresenter.ActualHeight) * 0.8) ? true : false;

                            // The last argument is true while Ctrl is held.
                            this.RaiseEvent(new TreeDragEventArgs(NodeDragOverEvent, _model, dn.DataContext as ExplorerTreeItemModel, null, (System.Windows.Input.Keyboard.Modifiers & System.Windows.Input.ModifierKeys.Control) == System.Windows.Input.ModifierKeys.Control));

                            return;
                        }
                        else
                        {
                            _expanderButton.ClearValue(Control.BackgroundProperty);
                            _itemHeader.ClearValue(Control.BackgroundProperty);
                            _model.DropPermission = DropPermissionEnum.Undefined;
                            return;
                        }
                    }
                    else
                    {
                        _expanderButton.ClearValue(Control.BackgroundProperty);
                        _itemHeader.ClearValue(Control.BackgroundProperty);
                        _model.DropPermission = DropPermissionEnum.Undefined;
                        return;
                    }
                }
                else
                {
                    _expanderButton.ClearValue(Control.BackgroundProperty);
                    _itemHeader.ClearValue(Control.BackgroundProperty);
                    _model.DropPermission = DropPermissionEnum.Undefined;
                    return;
                }
            }
            else
            {
                _expanderButton.ClearValue(Control.BackgroundProperty);
                _itemHeader.ClearValue(Control.BackgroundProperty);
                _model.DropPermission = DropPermissionEnum.Undefined;
            }
        }
        /// <summary>
        /// DropPermission is reset on every item before any check, including hidden ones. Only the
        /// item whose header contains the cursor closes the roaming window and raises NodeDropped
        /// with the dragged model. In test mode the recorder is hooked to Closed before the window
        /// is closed, so the drop is recorded once it closes.
        /// </summary>
        private void FeedbackDrag_Drop(System.Windows.Point cursorScreenCoordinates)
        {
            _model.DropPermission = DropPermissionEnum.Undefined;
            if (!this.IsVisible)
                return;

            if (FeedbackDrag.RoamingWindow != null)
            {
                var w = Window.GetWindow(this) as Common.IWindow;
                if (FeedbackDrag.RoamingWindow.WindowLayoutManager.Id == w.WindowLayoutManager.Id)
                {
                    var dn = FeedbackDrag.RoamingWindow.Content as DraggedNode;
                    if (dn != null && System.Windows.Data.BindingOperations.DisconnectedSource != this.DataContext)
                    {
                        var p = this.PointFromScreen(new System.Windows.Point(cursorScreenCoordinates.X, cursorScreenCoordinates.Y));
                        if (p.X >= 0 && p.X <= this.ActualWidth && p.Y >= 1 && p.Y <= (this.ActualHeight - _itemsPresenter.ActualHeight))
                        {
                            if (GuiSettings.ProductInfo.IsTestMode)
                                FeedbackDrag.RoamingWindow.Closed += (sen, eArg) => { GuiUtils.Test.Recorder.Instance.AddTreeNodeDropAction(this); };
                            FeedbackDrag.CloseRoamingWindow(_tree);
                            this.RaiseEvent(new TreeDragEventArgs(NodeDroppedEvent, _model, dn.DataContext as Common.Models.BaseTreeItem, null));
                        }
                    }
                }
            }
            // Every visible item clears its drop highlight here, whether or not the drop landed on
            // it.
            _expanderButton.ClearValue(Control.BackgroundProperty);
            _itemHeader.ClearValue(Control.BackgroundProperty);
        }
        /// <summary>
        /// Resets this item's drop state and highlight when the drag ends without a drop.
        /// </summary>
        private void FeedbackDrag_DragInterrupted()
        {
            _model.DropPermission = DropPermissionEnum.Undefined;
            _expanderButton.ClearValue(Control.BackgroundProperty);
            _itemHeader.ClearValue(Control.BackgroundProperty);
        }
        /// <summary>
        /// A second click on the header raises NodeDoubleClick and marks it, so the following
        /// button-up does not also trigger the deferred selection. Any single click clears the
        /// mark. Double-clicks are ignored while the header is being edited.
        /// </summary>
        private void Header_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (e.ClickCount > 1 && !_isInEditHeaderMode && _itemHeader.IsMouseOver)
            {
                this.RaiseEvent(new Common.Types.TreeEventArgs(NodeDoubleClickEvent, _model));
                _isDblClicked = true;
                e.Handled = true;
                return;
            }
            else
                _isDblClicked = false;
        }
        /// <summary>
        /// The tooltip is suppressed while the whole header text fits inside the tree or the
        /// pointer is not over the sender. Example: the text's right edge at 180 in a tree 200 wide
        /// means no tooltip; at 240 it opens. If the transform fails, the tooltip is left alone.
        /// </summary>
        private void Node_ToolTipOpening(object sender, ToolTipEventArgs e)
        {
            System.Windows.Point topRight;
            if (_headerText.TransformToAncestor(_tree).TryTransform(new System.Windows.Point(_headerText.ActualWidth, 0), out topRight))
            {
                if (topRight.X <= _tree.ActualWidth || !((FrameworkElement)sender).IsMouseOverThis())
                    e.Handled = true;
            }
        }
        /// <summary>
        /// Every command execution routed through this item is marked handled. Only one coming from
        /// a ToggleButtonBase raises NodeStateCommand, with the WParam of the StateAwareModel
        /// command bound to that button.
        /// </summary>
        private void CommandExecuted(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            var btn = e.OriginalSource as UIControls.ToggleButtonBase;
            if (btn != null)
                this.RaiseEvent(new TreeStateEventArgs(NodeStateCommandEvent, _model, ((Common.Models.StateAwareModel)btn.DataContext).Command.WParam));
        }
        /// <summary>
        /// Reacts to model flags used as one-shot signals. IsDragPermitted decides a pending drag,
        /// IsHeaderEditModeStarted starts a rename, and a NotifyBadSelection of true is reset to
        /// false. Nothing happens for the first two while the tree is hidden.
        /// </summary>
        private void Model_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (string.CompareOrdinal(e.PropertyName, "IsDragPermitted") == 0)
            {
                if (_tree != null && _tree.IsVisible)
                {
                    // The drag gesture is resolved, so the following button release must not run
                    // the deferred selection in OnMouseLeftButtonUp.
                    _isLmbDownOnThisNode = false;
                    bool? isDragPermitted = _model.IsDragPermitted;
                    if (isDragPermitted.HasValue)
                    {
                        isDragPermitted = _model.IsDragPermitted;
                        if (isDragPermitted.Value)
                            this.Undock();
                    }
                    // Reset to null, the same value ItemHeader_MouseMove sets before raising
                    // NodeDragStarted, so each drag needs a fresh decision.
                    _model.IsDragPermitted = null;
                }
            }
            else if (string.CompareOrdinal(e.PropertyName, "IsHeaderEditModeStarted") == 0)
            {
                if (_tree != null && _tree.IsVisible)
                    this.BeginEditHeader();
            }
            else if (string.CompareOrdinal(e.PropertyName, "NotifyBadSelection") == 0)
            {
                if (_model.NotifyBadSelection == true)
                    _model.NotifyBadSelection = false;
            }
        }
        /// <summary>
        /// Both arguments are ignored; Loaded calls it with nulls for the first refresh.
        /// </summary>
        private void TargetBrushChanged(object sender, EventArgs e)
        {
            _model.UpdateIconBrush();
        }
        /// <summary>
        /// Starts a drag only after a left press on this node. The first move records the start
        /// point in screen coordinates, and a later move further than the threshold on either axis
        /// raises NodeDragStarted with all accented nodes. The start point is cleared, so each
        /// gesture raises the event only once.
        /// </summary>
        private void ItemHeader_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (_isLmbDownOnThisNode && e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                System.Windows.Point mousePos = e.GetPosition(this);
                if (!_dragTrigger.HasValue)
                    _dragTrigger = this.PointToScreen(mousePos);
                else
                {
                    var act_mouse_pos = this.PointToScreen(mousePos);
                    if (Math.Abs(_dragTrigger.Value.X - act_mouse_pos.X) > _dragTriggerTreshold || Math.Abs(_dragTrigger.Value.Y - act_mouse_pos.Y) > _dragTriggerTreshold)
                    {
                        _dragTrigger = null;
                        _model.IsDragPermitted = null;
                        this.RaiseEvent(new TreeDragEventArgs(NodeDragStartedEvent, _model, _model, _tree.AccentedNodes, (System.Windows.Input.Keyboard.Modifiers & System.Windows.Input.ModifierKeys.Control) == System.Windows.Input.ModifierKeys.Control));
                    }
                }
            }
        }
        /// <summary>
        /// Stops the tree from scrolling to this item while the tree model's LockBringIntoView is
        /// set; OnKeyDown lifts the lock for Up and Down.
        /// </summary>
        private void OnRequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {
            if (((ApplicationModels.BaseTreeModel)_tree.DataContext).LockBringIntoView)
                e.Handled = true;
        }
        /// <summary>
        /// Returns true unless the node is already accented and Shift is not held; for example, a
        /// plain click on an accented node returns false and leaves the selection for the button
        /// release.
        /// </summary>
        private bool AllowedSelectEventOnMouseDown()
        {
            return _model.IsAccented && ((System.Windows.Input.Keyboard.Modifiers & System.Windows.Input.ModifierKeys.Shift) != System.Windows.Input.ModifierKeys.Shift) ? false : true;
        }
        #endregion
    }
}
