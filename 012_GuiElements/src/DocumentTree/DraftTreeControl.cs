/*
 * A WPF tree view for a DraftTreeModel that keeps the model's scroll offset in step with the
 * scroll viewer and reveals a requested node, including virtualized nodes that have no container
 * yet. Item containers are DraftTreeItem instances that subscribe while bound to an item and
 * unsubscribe when cleared. The list of loaded containers backs lookups for selection focus and
 * bringing nodes into view. Keyboard handling is skipped while a node header is being edited; F2
 * requests an edit, and Home and End select the model's top visible node and its last node. The
 * data context, template and Loaded/Unloaded events each hook or restore the model's state, so the
 * order in which they arrive does not matter.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using GuiElements.ApplicationModels;
using GuiElements.Common.Models;
using GuiElements.Common.Types;
using GuiUtils;
using VirtualizingStackPanel = System.Windows.Controls.VirtualizingStackPanel;

namespace GuiElements.DocumentTree
{
    internal class DraftTreeControl : TreeView
    {
        public static readonly DependencyProperty IsOverlayProperty = DependencyProperty.Register(nameof(IsOverlay), typeof(bool), typeof(DraftTreeControl), new FrameworkPropertyMetadata(false));

        public static readonly RoutedEvent NodeHeaderEditRequestEvent = EventManager.RegisterRoutedEvent("NodeHeaderEditRequest", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(DraftTreeControl));

        /// <summary>
        /// While true, both key overrides do nothing: base key handling is skipped, and F2, Home
        /// and End are ignored.
        /// </summary>
        internal bool IsNodeBeingEdited;

        private DraftTreeModel _model;
        private ScrollViewer _scrollViewer;
        /// <summary>
        /// Realized item containers, searched by DataContext in BringIntoView and by IsSelected in
        /// SetKeyboardFocusOnSelectedItem; a node whose container is not in this list is reached by
        /// walking the generator instead.
        /// </summary>
        private List<DraftTreeItem> _loadedNodes;
        /// <summary>
        /// Counter behind NextUid; it is reset to zero only through OnTestReset.
        /// </summary>
        private int _itemUid;
        private BaseTreeItem _withoutShiftSelectedNode;
        internal DraftTreeItem HighlightedNode;

        static DraftTreeControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DraftTreeControl), new FrameworkPropertyMetadata(typeof(DraftTreeControl)));
        }

        public DraftTreeControl()
        {
            // The control starts with a zero height limit, and the limit is removed by
            // OnRenderSizeChanged when the control is first sized.
            MaxHeight = 0;
            _loadedNodes = new List<DraftTreeItem>();
        }

        /// <summary>
        /// Collects every model item whose IsAccented flag is set, in the order GetAllItems returns
        /// them; each call builds a new list.
        /// </summary>
        public List<BaseTreeItem> AccentedNodes => _model.GetAllItems().Where(x => (x as ExplorerTreeItemModel).IsAccented).ToList();


        public bool IsOverlay
        {
            get
            {
                return Convert.ToBoolean(GetValue(IsOverlayProperty));
            }
            set
            {
                SetValue(IsOverlayProperty, value);
            }
        }

        #region Events

        public event RoutedEventHandler NodeHeaderEditRequest
        {
            add
            {
                AddHandler(NodeHeaderEditRequestEvent, value);
            }
            remove
            {
                RemoveHandler(NodeHeaderEditRequestEvent, value);
            }
        }

        #endregion Events

        #region Properties

        public BaseTreeItem WithoutShiftSelectedNode { get => _withoutShiftSelectedNode; set => _withoutShiftSelectedNode = value; }

        #endregion Properties

        #region Public Methods

        /// <summary>
        /// Fires when the size of the control changes.
        /// </summary>
        /// <param name="sizeInfo"></param>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            // Clears any local MaxHeight, including the zero set in the constructor; once it is
            // cleared, later calls have no effect unless MaxHeight is set again.
            ClearValue(FrameworkElement.MaxHeightProperty);

            base.OnRenderSizeChanged(sizeInfo);
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            // Each new container copies IsOverlay at creation time, so containers that already
            // exist keep the value they were created with.
            return new DraftTreeItem { IsOverlay = IsOverlay };
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _scrollViewer = GetTemplateChild("PART_ScrollViewer") as ScrollViewer;
            if (_scrollViewer != null)
            {
                _scrollViewer.ScrollChanged -= ScrollViewer_ScrollChanged;
                _scrollViewer.ScrollChanged += ScrollViewer_ScrollChanged;
            }
            // OnApplyTemplate and the DataContext change can arrive in either order; whichever
            // comes last with both the model and the scroll viewer present restores the root
            // expansion and the saved offset.
            if (_model != null)
            {
                MakeReadyToBeDisplayed();
            }
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            // The container subscribes only after the base has bound it to its item, and
            // ClearContainerForItemOverride unsubscribes it, so a recycled container is never
            // subscribed twice.
            base.PrepareContainerForItemOverride(element, item);
            (element as DraftTreeItem).Subscribe();
        }

        protected override void ClearContainerForItemOverride(DependencyObject element, object item)
        {
            base.ClearContainerForItemOverride(element, item);
            (element as DraftTreeItem).Unsubscribe();
        }

        internal string NextUid()
        {
            // Post-increment, so the first call returns "0", the next "1", and so on.
            return _itemUid++.ToString();
        }

        internal void ScrollUp()
        {
            // Moves the viewer one line toward the end of the content.
            _scrollViewer.LineDown();
        }

        internal void ScrollDown()
        {
            // Moves the viewer one line toward the start of the content.
            _scrollViewer.LineUp();
        }

        internal void AddLoadedNode(DraftTreeItem node)
        {
            _loadedNodes.Add(node);
        }

        internal void RemoveLoadedNode(DraftTreeItem node)
        {
            _loadedNodes.Remove(node);
        }

        internal void SetKeyboardFocusOnSelectedItem()
        {
            // Deferred to Render priority so focus is set after pending layout and selection
            // changes; if no loaded container is selected, nothing gets focus.
            Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(() =>
            {
                TreeViewItem node = _loadedNodes.FirstOrDefault(n => n.IsSelected);
                if (node != null)
                {
                    Keyboard.Focus(node);
                }
            }));
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            Loaded += new RoutedEventHandler(DraftTreeControl_Loaded);
            Unloaded += new RoutedEventHandler(DraftTreeControl_Unloaded);
        }

        #endregion Public Methods

        #region Protected Methods

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == DataContextProperty)
            {
                if (_model != null)
                {
                    // The old model is unhooked first, so a replaced model no longer drives
                    // BringIntoView on this control.
                    _model.PropertyChanged -= Model_PropertyChanged;
                }
                _model = DataContext as DraftTreeModel;
                if (_model != null)
                {
                    _model.PropertyChanged += Model_PropertyChanged;
                    // Before Loaded, the restore is left to OnApplyTemplate, which runs
                    // MakeReadyToBeDisplayed once a model is present.
                    if (IsLoaded && _model != null)
                    {
                        MakeReadyToBeDisplayed();
                    }
                }
            }
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (IsNodeBeingEdited == false)
            {
                if (e.Key == Key.F2)
                {
                    base.OnPreviewKeyDown(e);
                    e.Handled = true;
                    if (_model.CurrentlySelectedNode != null)
                    {
                        // Saves the current header before the edit request is raised, so a
                        // cancelled edit can put it back.
                        _model.CurrentlySelectedNode.HeaderBeforeEdit = _model.CurrentlySelectedNode.Header;
                        // Raised only when a node is selected; the event bubbles from the control
                        // to any NodeHeaderEditRequest handler up the tree.
                        RaiseEvent(new TreeEventArgs(NodeHeaderEditRequestEvent, _model.CurrentlySelectedNode));
                    }
                }
                else
                {
                    base.OnPreviewKeyDown(e);
                }
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (IsNodeBeingEdited == false)
            {
                switch (e.Key)
                {
                    case Key.Left:
                    case Key.Up:
                    case Key.Right:
                    case Key.Down:
                        // Arrow keys use the base TreeView navigation, then are marked handled so
                        // the event does not bubble past the tree.
                        base.OnKeyDown(e);
                        e.Handled = true;
                        break;

                    case Key.Home:
                        e.Handled = true;
                        // Home goes to the model's top visible node, not to the first container;
                        // the node is scrolled in before it is selected, and the selection event
                        // carries the previously selected node with no modifiers.
                        var topVisibleNode = _model.GetTopVisibleNode();
                        if (topVisibleNode != null)
                        {
                            BringIntoView(topVisibleNode);
                            topVisibleNode.SetIsSelected(true, true);
                            RaiseEvent(new TreeSelectionEventArgs(DraftTreeItem.NodeSelectedEvent, topVisibleNode, _model.PreviouslySelectedNode, ModifierKeys.None, 0));
                        }
                        break;

                    case Key.End:
                        e.Handled = true;
                        var lastNode = _model.GetLastNode();
                        if (lastNode != null)
                        {
                            BringIntoView(lastNode);
                            lastNode.SetIsSelected(true, true);
                            RaiseEvent(new TreeSelectionEventArgs(DraftTreeItem.NodeSelectedEvent, lastNode, _model.PreviouslySelectedNode, ModifierKeys.None, 0));
                        }
                        break;

                    default:
                        base.OnKeyDown(e);
                        break;
                }
            }
        }

        internal bool IsItemSlightlyVisible(DraftTreeItem treeItem)
        {
            if (!treeItem.IsVisible)
            {
                return false;
            }
            var parent = _scrollViewer;
            // Only the header strip is measured, with zero width, so just the left edge of the
            // header is tested against the viewer.
            var itemRect = treeItem.TransformToAncestor(parent).TransformBounds(new Rect(0, 0, 0, treeItem.HeaderHeight));
            var extentRect = new Rect(0, 0, parent.ActualWidth, parent.ActualHeight);

            var isTopVisible = extentRect.Contains(itemRect.TopLeft);
            var isBottomVisible = extentRect.Contains(itemRect.BottomLeft);

            // True only when exactly one header edge lies inside the viewer: with a 300-high
            // viewer, a header at y 290 with height 20 has its top inside and its bottom at 310
            // outside, so the result is true; a header that is fully inside or fully outside gives
            // false.
            return isTopVisible && !isBottomVisible || !isTopVisible && isBottomVisible;
        }

        private void BringIntoViewNodeExternal()
        {
            if (_model.BringIntoViewNode != null)
            {
                BringIntoView(_model.BringIntoViewNode);
            }
        }

        internal bool BringIntoView(BaseTreeItem nodeModel)
        {
            bool succeed = true;
            // The lock is released for the duration of the call and set again on every exit path.
            _model.LockBringIntoView = false;
            if (!IsLoaded || Items.Count <= 0)
            {
                succeed = false;
            }
            else
            {
                var uiNode = _loadedNodes.FirstOrDefault(n => n.DataContext == nodeModel);
                if (uiNode != null)
                {
                    // A loaded container is scrolled so only its header is brought into view, not
                    // its expanded children.
                    uiNode.BringIntoView(new Rect(0, 0, 0, uiNode.HeaderHeight));
                }
                else
                {
                    if (nodeModel.ParentNode == null)
                    {
                        _scrollViewer.ScrollToHome();
                    }
                    else
                    {
                        // The path is built from the node up to the root and popped from the root
                        // down; for the third child of the sixth child of the root, it pushes 2,
                        // 5, then 0, and pops 0, 5, 2.
                        Stack<int> path = new Stack<int>();
                        int index = -1;
                        do
                        {
                            if (nodeModel.ParentNode == null)
                            {
                                // The root is taken to sit at index 0 in this control's own items.
                                path.Push(0);
                            }
                            else
                            {
                                index = nodeModel.ParentNode.Items.IndexOf(nodeModel);
                                if (index >= 0)
                                {
                                    // Each ancestor is expanded so that its children get
                                    // containers generated during the walk down.
                                    nodeModel.ParentNode.IsExpanded = true;
                                    path.Push(index);
                                }
                                else
                                {
                                    // If a node is not found in its parent's items, the indices
                                    // gathered below it are dropped, and the walk ends at that
                                    // node's parent chain.
                                    path = new Stack<int>();
                                }
                            }
                            nodeModel = nodeModel.ParentNode;
                        }
                        while (nodeModel != null);

                        var vsp = this.GetChild<VirtualizingStackPanel>();
                        if (vsp != null)
                        {
                            ItemsControl parentContainer = this;
                            int level = -1;
                            while (path.Count > 0)
                            {
                                level = path.Pop();

                                ItemsControl container = null;
                                // Asks the generator for a container for the index, laying out once
                                // more if needed; if the index still gets none, the walk stops.
                                vsp.BringIndexIntoViewPublic(level);
                                container = parentContainer.ItemContainerGenerator.ContainerFromIndex(level) as ItemsControl;
                                if (container == null)
                                {
                                    parentContainer.UpdateLayout();
                                    vsp.BringIndexIntoViewPublic(level);
                                    container = parentContainer.ItemContainerGenerator.ContainerFromIndex(level) as ItemsControl;
                                }
                                if (container == null)
                                {
                                    // Returns false when a level yields no container even after a
                                    // layout pass, leaving the tree scrolled as far down the path
                                    // as it got.
                                    succeed = false;
                                    break;
                                }

                                if (path.Count > 0)
                                {
                                    // Each nested level has its own panel, which is used to
                                    // realize the next index; if none is found the walk stops but
                                    // still returns true.
                                    vsp = container.GetChild<VirtualizingStackPanel>();
                                    if (vsp == null)
                                    {
                                        break;
                                    }
                                }
                                parentContainer = container;
                            }
                        }
                    }
                }
            }
            _model.LockBringIntoView = true;
            return succeed;
        }

        private void MakeReadyToBeDisplayed()
        {
            // Expands the root and scrolls to the offset that ScrollViewer_ScrollChanged last
            // saved into the model.
            if (_model.GetRoot() != null)
            {
                _model.GetRoot().IsExpanded = true;
            }
            if (_scrollViewer != null)
            {
                _scrollViewer.ScrollToVerticalOffset(_model.VerticalScrollOffset);
            }
        }

        private void DraftTreeControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_model != null)
            {
                // Tells the model any pending bring-into-view has ended, and unhooks it so an
                // unloaded control does not react to model changes.
                _model.BringIntoViewCompleted();
                _model.PropertyChanged -= Model_PropertyChanged;
            }

            // The test reset handler is attached and detached only while the test player is
            // playing.
            if (GuiUtils.Test.Player.Instance.Playing)
            {
                GuiUtils.Test.Player.Instance.ResetEvent -= OnTestReset;
            }
        }

        private void DraftTreeControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (_model != null)
            {
                // A node requested while the control was unloaded is revealed now that containers
                // can be generated.
                BringIntoViewNodeExternal();
                // Unhooking before hooking keeps a single subscription, because OnPropertyChanged
                // may already have attached this handler.
                _model.PropertyChanged -= Model_PropertyChanged;
                _model.PropertyChanged += Model_PropertyChanged;
            }

            if (GuiUtils.Test.Player.Instance.Playing)
            {
                GuiUtils.Test.Player.Instance.ResetEvent -= OnTestReset;
                GuiUtils.Test.Player.Instance.ResetEvent += OnTestReset;
            }
        }

        private void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only BringIntoViewNode changes are acted on, using an exact, case-sensitive name
            // match.
            if (string.CompareOrdinal(e.PropertyName, "BringIntoViewNode") == 0)
            {
                BringIntoViewNodeExternal();
            }
        }

        private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (_model != null)
            {
                // Every scroll is saved to the model, so MakeReadyToBeDisplayed can restore the
                // position after a reload.
                _model.VerticalScrollOffset = e.VerticalOffset;
            }
        }

        public void OnTestReset()
        {
            // Restarts NextUid numbering at "0" for the next test run.
            _itemUid = 0;
        }

        #endregion Protected Methods
    }
}
