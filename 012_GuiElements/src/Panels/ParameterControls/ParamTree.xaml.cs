/*
 * A WPF tree view that shows a ParamTreeModel's nodes in ParamTreeItem containers, keeps its
 * scroll position and height in step with the model, and turns keyboard and toolbar input into
 * bubbling routed events. The model arrives as the DataContext. OnPropertyChanged moves the
 * PropertyChanged subscription to it, and both OnApplyTemplate and the Loaded handler call
 * MakeReadyToBeDisplayed, which does nothing until both the model and the template's
 * PART_ScrollViewer exist. BringIntoView first searches the list of loaded containers, then walks
 * the model's parent chain so that virtualized containers are generated level by level. Loaded
 * attaches the command and panel-size handlers, and Unloaded detaches them.
 */
using GuiElements.Common;
using GuiElements.Common.Models;
using GuiElements.Common.Types;
using GuiElements.DocumentTree;
using GuiElements.Panels.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace GuiElements.Panels.ParameterControls
{
    /// <summary>
    /// Interaction logic for ParamTree.xaml
    /// </summary>
    internal partial class ParamTree : TreeView
    {
        internal ParamTreeItem HighlightedNode;
        /// <summary>
        /// While true, OnPreviewKeyDown does nothing at all, including F2 handling and the base
        /// class call, so header editing keeps its keys.
        /// </summary>
        internal bool IsNodeBeingEdited;

        /// <summary>
        /// Raised by CommandExecuted with the command's WParam, the selected node or null, and the
        /// model ID.
        /// </summary>
        public readonly static RoutedEvent ToolBarCommandEvent = EventManager.RegisterRoutedEvent("ToolBarCommand", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ParamTree));
        public event RoutedEventHandler ToolBarCommand
        {
            add { AddHandler(ToolBarCommandEvent, value); }
            remove { RemoveHandler(ToolBarCommandEvent, value); }
        }

        /// <summary>
        /// Raised on F2 for the selected node, after its current header has been saved in
        /// HeaderBeforeEdit.
        /// </summary>
        public readonly static RoutedEvent NodeHeaderEditRequestEvent = EventManager.RegisterRoutedEvent("NodeHeaderEditRequest", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ParamTree));
        public event RoutedEventHandler NodeHeaderEditRequest
        {
            add { AddHandler(NodeHeaderEditRequestEvent, value); }
            remove { RemoveHandler(NodeHeaderEditRequestEvent, value); }
        }

        /// <summary>
        /// Kept so that Unloaded removes the same delegate instance that Loaded added.
        /// </summary>
        private RoutedEventHandler _commandExecutedHandler;
        private ParamTreeModel _model;

        private ScrollViewer _scrollViewer;
        /// <summary>
        /// Containers matched by BringIntoView through their DataContext.
        /// </summary>
        private List<ParamTreeItem> _loadedNodes;
        private int _itemUid;
        private BaseTreeItem _withoutShiftSelectedNode;
        /// <summary>
        /// The ancestor GroupHostBase, found on load when the model asks for AutoSize; its size
        /// changes recompute the tree height.
        /// </summary>
        private ItemsControl _panel;

        public int NextItemUid
        {
            // Post-increment returns the current value, then advances it, so the first read gives
            // 0 and the second gives 1; every read uses up one id.
            get { return _itemUid++; }
        }

        public BaseTreeItem WithoutShiftSelectedNode
        {
            get { return _withoutShiftSelectedNode; }
            set { _withoutShiftSelectedNode = value; }
        }

        public ParamTree()
        {
            InitializeComponent();

            _loadedNodes = new List<ParamTreeItem>();

            Loaded += new RoutedEventHandler(ParamTree_Loaded);
            Unloaded += new RoutedEventHandler(ParamTree_Unloaded);
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            // Any local MaxHeight is cleared on every render size change, so a value set earlier
            // no longer caps the tree.
            ClearValue(MaxHeightProperty);

            base.OnRenderSizeChanged(sizeInfo);
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            // Every generated container is a ParamTreeItem, the type that _loadedNodes and
            // BringIntoView work with.
            return new ParamTreeItem();
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _scrollViewer = GetTemplateChild("PART_ScrollViewer") as ScrollViewer;
            if (_scrollViewer != null)
            {
                // Removing before adding keeps a single subscription when the template is applied
                // more than once.
                _scrollViewer.ScrollChanged -= new ScrollChangedEventHandler(ScrollViewer_ScrollChanged);
                _scrollViewer.ScrollChanged += new ScrollChangedEventHandler(ScrollViewer_ScrollChanged);
            }

            // Covers the case where the template is applied after the DataContext is set;
            // OnPropertyChanged covers the reverse order.
            MakeReadyToBeDisplayed();
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (e.Property == ParamTree.DataContextProperty)
            {
                if (_model != null)
                {
                    // The old model is unhooked so it stops calling into this tree.
                    _model.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(Model_PropertyChanged);
                }

                _model = DataContext as ParamTreeModel;

                if(_model != null)
                {
                    _model.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(Model_PropertyChanged);

                    // Before load, the Loaded handler does this setup instead.
                    if (IsLoaded)
                    {
                        MakeReadyToBeDisplayed();
                    }
                }
            }
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (!IsNodeBeingEdited)
            {
                if (e.Key == Key.F2)
                {
                    // F2 is marked handled even when no node is selected, so no edit request is
                    // raised in that case.
                    base.OnPreviewKeyDown(e);

                    e.Handled = true;

                    if (_model.CurrentlySelectedNode != null)
                    {
                        _model.CurrentlySelectedNode.HeaderBeforeEdit = _model.CurrentlySelectedNode.Header;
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
            switch(e.Key)
            {
                // Arrow keys use the base navigation but are marked handled, so they do not travel
                // further.
                case Key.Left:
                case Key.Right:
                case Key.Up:
                case Key.Down:
                    base.OnKeyDown(e);

                    e.Handled = true;

                    break;
                case Key.Home:

                    e.Handled = true;

                    // Home selects the model's top visible node, scrolls it into view and raises
                    // NodeSelected with the previous selection and no modifiers.
                    BaseTreeItem selectedItem7 = _model.GetTopVisibleNode();

                    if (selectedItem7 != null)
                    {
                        BringIntoView(selectedItem7);
                        selectedItem7.SetIsSelected(true, true);
                        RaiseEvent(new TreeSelectionEventArgs(ParamTreeItem.NodeSelectedEvent, selectedItem7, _model.PreviouslySelectedNode, ModifierKeys.None, 0));
                    }

                    break;
                case Key.End:

                    e.Handled = true;

                    // End scrolls to the bottom and selects the last node, but raises no
                    // NodeSelected event here.
                    _scrollViewer.ScrollToBottom();

                    BaseTreeItem selectedItem8 = _model.GetLastNode();

                    if (selectedItem8 != null)
                    {
                        selectedItem8.SetIsSelected(true, false);                        
                    }
                    break;
                default:
                    base.OnKeyDown(e);

                    break;
            }
        }        

        internal void ScrollUp()
        {
            _scrollViewer.LineDown();
        }

        internal void ScrollDown()
        {
            _scrollViewer.LineUp();
        }

        internal void AddLoadedNode(ParamTreeItem node)
        {
            _loadedNodes.Add(node);
        }

        internal void RemoveLoadedNode(ParamTreeItem node)
        {
            _loadedNodes.Remove(node);
        }

        private void MakeReadyToBeDisplayed()
        {
            if ((_model != null) && (_scrollViewer != null))
            {
                // The offset is read before ScrollToHome because the ScrollChanged handler copies
                // the viewer's offset back into the model, and once layout runs it would overwrite
                // the saved value with 0.
                double offset = _model.VerticalScrollOffset;

                _scrollViewer.MinHeight = _model.ParamModel.MinHeight;
                _scrollViewer.ScrollToHome();

                // Forces a layout pass, so the extent reflects the new MinHeight before the saved
                // offset is applied.
                UpdateLayout();

                _scrollViewer.ScrollToVerticalOffset(offset);
            }
        }

        private void ParamTree_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_commandExecutedHandler != null)
            {
                RemoveHandler(Property.CommandExecutedEvent, _commandExecutedHandler);
            }

            if (_model != null)
            {
                _model.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(Model_PropertyChanged);
            }

            if (_panel != null)
            {
                _panel.SizeChanged -= new SizeChangedEventHandler(Panel_SizeChanged);
            }
        }

        private void ParamTree_Loaded(object sender, RoutedEventArgs e)
        {
            // The command handler below is added even when there is no model; everything in this
            // block needs one.
            if (_model != null)
            {
                MakeReadyToBeDisplayed();
                BringIntoViewNodeExternal();

                _model.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(Model_PropertyChanged);
                // Removing before adding leaves exactly one subscription, whether or not Unloaded
                // or OnPropertyChanged already attached it.
                _model.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(Model_PropertyChanged);

                if (_model.ParamModel.AutoSize)
                {
                    if (_panel == null)
                    {
                        // The panel is looked up only once; later loads reuse the cached instance.
                        _panel = GuiUtils.VisualTreeHelper.GetParent<GroupHostBase>(this);
                    }

                    _panel.SizeChanged -= new SizeChangedEventHandler(Panel_SizeChanged);
                    _panel.SizeChanged += new SizeChangedEventHandler(Panel_SizeChanged);

                    // Sizes the tree at once, because SizeChanged only reports later changes.
                    AutoSize();
                }
            }

            _commandExecutedHandler = new RoutedEventHandler(CommandExecuted);
            AddHandler(Property.CommandExecutedEvent, _commandExecutedHandler);
        }

        private void CommandExecuted(object sender, RoutedEventArgs e)
        {
            // Only clicks whose original source is a button are handled. The selected node is
            // passed only when it exists and is still selected; otherwise null is passed.
            ButtonBase source = e.OriginalSource as ButtonBase;

            if (source != null)
            {
                StateAwareModel dataContext = source.DataContext as StateAwareModel;

                RaiseEvent(new TreeToolBarEventArgs(ToolBarCommandEvent, dataContext.Command.WParam, _model.CurrentlySelectedNode != null && _model.CurrentlySelectedNode.IsSelected ? _model.CurrentlySelectedNode : null, _model.ID));
            }
        }

        private void Model_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
        }

        private void BringIntoViewNodeExternal()
        {
            if (_model.BringIntoViewNode != null)
            {
                // BringIntoViewCompleted runs only on success. A false result, meaning the tree is
                // not loaded or is empty, leaves the request pending in the model for a later
                // load.
                if (BringIntoView(_model.BringIntoViewNode))
                {
                    _model.BringIntoViewCompleted();
                }
            }
        }

        private bool BringIntoView(BaseTreeItem nodeModel)
        {
            // The result is false only when the tree is not loaded or has no items; a walk that
            // stops early still returns true.
            bool result = true;

            _model.LockBringIntoView = false;

            if (!IsLoaded || Items.Count == 0)
            {
                result = false;
            }
            else
            {
                ParamTreeItem node = _loadedNodes.FirstOrDefault<ParamTreeItem>(new Func<ParamTreeItem, bool>(n => n.DataContext == nodeModel));

                if (node != null)
                {
                    // Fast path for a realized container: the 20-pixel-high rect asks only that
                    // the node's top edge be shown, not its whole subtree.
                    node.BringIntoView(new Rect(0, 0, 0, 20));
                }
                else
                {
                    if (nodeModel.ParentNode == null)
                    {
                        // An unrealized top-level node just scrolls the view to the start.
                        _scrollViewer?.ScrollToHome();
                    }
                    else
                    {
                        // Indices are pushed from the node up to the root, so they pop out in
                        // root-first order. For example, the third child (index 2) of the second
                        // top-level item (index 1) pushes 2 and then 1, and pops 1 and then 2.
                        // Each parent is expanded on the way so its children can be generated.
                        Stack<int> path = new Stack<int>();
                        int index = -1;

                        do
                        {
                            if (nodeModel.ParentNode == null)
                            {
                                // A node without a parent is a top-level node and is recorded by
                                // its position in Items, or as index 0 when it is not found there.
                                int topIndex = Items.IndexOf(nodeModel);
                                path.Push(topIndex >= 0 ? topIndex : 0);
                            }
                            else
                            {
                                index = nodeModel.ParentNode.Items.IndexOf(nodeModel);

                                if (index >= 0)
                                {
                                    nodeModel.ParentNode.IsExpanded = true;
                                    path.Push(index);
                                }
                                else
                                {
                                    // A node missing from its parent's Items discards the path
                                    // built so far; the walk goes on upward, so the path then only
                                    // reaches that parent.
                                    path = new Stack<int>();
                                }
                            }

                            nodeModel = nodeModel.ParentNode;
                        }
                        while (nodeModel != null);

                        // The top-level panel is found in this tree's visual tree. After that,
                        // each level uses the panel inside the container just generated.
                        VirtualizingStackPanel p = GuiUtils.VisualTreeHelper.GetChild<VirtualizingStackPanel>(this);

                        if (p != null)
                        {
                            ItemsControl c = this;

                            index = -1;
                            ItemsControl prtItem = null;
                            // An InvalidOperationException during generation ends the walk
                            // wherever it got to.
                            try
                            {
                                while (path.Count > 0)
                                {
                                    index = path.Pop();

                                    // BringIndexIntoViewPublic generates the container for that
                                    // index; if it yields none, the walk stops here.
                                    p.BringIndexIntoViewPublic(index);
                                    // The container is taken from the current level's generator,
                                    // starting with the tree itself and then each generated item.
                                    prtItem = c.ItemContainerGenerator.ContainerFromIndex(index) as ItemsControl;
                                    if (prtItem == null)
                                    {
                                        break;
                                    }

                                    // The last index has been handled, so the target container now
                                    // exists and has been scrolled to.
                                    if (path.Count <= 0)
                                    {
                                        break;
                                    }

                                    p = GuiUtils.VisualTreeHelper.GetChild<VirtualizingStackPanel>(prtItem);

                                    if (p == null)
                                    {
                                        break;
                                    }

                                    c = prtItem;
                                }
                            }
                            catch(InvalidOperationException)
                            {

                            }                            
                        }
                    }
                }
            }

            // LockBringIntoView is false only while this method runs.
            _model.LockBringIntoView = true;

            return result;
        }

        public List<BaseTreeItem> AccentedNodes
        {
            get
            {
                // Builds a new list on every read, holding the items whose ExplorerTreeItemModel
                // is accented.
                return _model.GetAllItems().Where(x => ((x as ExplorerTreeItemModel).IsAccented)).ToList();
            }
        }

        private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (_model != null)
            {
                // Every scroll is recorded, so MakeReadyToBeDisplayed can restore it later.
                _model.VerticalScrollOffset = e.VerticalOffset;
            }
        }

        private void AutoSize()
        {
            if (_panel != null)
            {
                // Needed because TransformToAncestor throws when the panel is not an ancestor.
                if (IsDescendantOf(_panel))
                {
                    double margin = 5;

                    Point relativeLocation = this.TransformToAncestor(_panel).Transform(new Point(0, 0));

                    // Fills the panel below the tree's top edge, less a 5-pixel margin. For
                    // example, a 600-pixel panel with the tree at Y=120 gives 475, which is
                    // written to the model rather than to Height.
                    double height = _panel.ActualHeight - relativeLocation.Y - margin;

                    _model.Height = height;
                }
            }
        }

        private void Panel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (_model.ParamModel.AutoSize)
            {
                AutoSize();
            }
        }

        private void GridSplitter_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // Height is pinned to the rendered height first, so adding the drag works even when
            // Height is Auto (NaN).
            this.Height = this.ActualHeight;
            // A drag is applied only if the result stays above MinHeight. For example, with
            // ActualHeight 200, MinHeight 100 and a change of -120, the result 80 is rejected and
            // the height stays 200.
            if (this.Height + e.VerticalChange > this.MinHeight)
                this.Height += e.VerticalChange;
        }
    }
}
