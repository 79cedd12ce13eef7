/*
 * A WPF tree view for layers. It makes a LayersTreeItem container for each item and keeps a list
 * of the containers that are currently loaded. Its DataContext, a LayersTreeModel, is connected to
 * four template parts: a scroll viewer, a search locator with a popup, a filter and a layer combo.
 * Changes to the model's properties make the tree scroll to a node, clear the search or focus the
 * locator. Actions in the parts become bubbling routed events or GuiCommands that carry the
 * model's ID. SubscribeEvents removes every handler before adding it again, so both
 * OnApplyTemplate and Loaded can call it without doubling handlers; Unloaded removes them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using GuiElements.Common;
using GuiElements.Common.Models;
using GuiElements.Common.Types;
using GuiElements.ApplicationModels;
using GuiElements.ApplicationCommands;
using GuiElements.Utils;
using GuiUtils;
using GuiElements.UIControls.ComboBoxSearch;

namespace GuiElements.DocumentTree
{
    /// <summary>
    /// Tree control whose containers, keyboard handling and scrolling all work on the model set as
    /// DataContext, and which turns user input into routed events for hosts further up.
    /// </summary>
    class LayersTree : TreeView
    {
        internal LayersTreeItem HighlightedNode = null;
        /// <summary>
        /// While this is true, OnPreviewKeyDown and OnKeyDown do nothing, not even the base
        /// handling, so arrows, Home, End and F2 are left to the header editor.
        /// </summary>
        internal bool IsNodeBeingEdited = false;

        /// <summary>
        /// All six events are registered below with bubble routing and RoutedEventHandler. They are
        /// raised with more specific argument types such as TreeEventArgs or
        /// DraftAttrComboEventArgs.
        /// </summary>
        public static readonly RoutedEvent ToolBarCommandEvent;
        public static readonly RoutedEvent ToolBarCommandCanExecEvent;
        public static readonly RoutedEvent TreeCompositionChangedEvent;
        public static readonly RoutedEvent NodeHeaderEditRequestEvent;
        public static readonly RoutedEvent LayerChangedEvent;
        public static readonly RoutedEvent LayerLinkClickedEvent;
        /// <summary>
        /// Set to true only while BringIntoView walks the item generators, and set back to false
        /// when the walk ends, including when it stops on an InvalidOperationException.
        /// </summary>
        internal bool IsGenerating = false;

        static LayersTree()
        {
            // Points the default style key at LayersTree, so the theme style for this type
            // supplies the template with the PART_ elements read in OnApplyTemplate.
            DefaultStyleKeyProperty.OverrideMetadata(typeof (LayersTree),
                new FrameworkPropertyMetadata(typeof (LayersTree)));
            // These four attached properties inherit down the visual tree, so any item can read
            // the value from its nearest ancestor that sets it. The first three default to true
            // and IsActivityEnabled defaults to false.
            IsVisibilityModeEnabledProperty = DependencyProperty.RegisterAttached(
                    "IsVisibilityModeEnabled",
                     typeof(bool),
                     typeof(LayersTree),
                     new FrameworkPropertyMetadata(true,
                FrameworkPropertyMetadataOptions.AffectsRender |
                FrameworkPropertyMetadataOptions.Inherits
            ));
            IsEditModeEnabledProperty = DependencyProperty.RegisterAttached(
                    "IsEditModeEnabled",
                     typeof(bool),
                     typeof(LayersTree),
                     new FrameworkPropertyMetadata(true,
                FrameworkPropertyMetadataOptions.AffectsRender |
                FrameworkPropertyMetadataOptions.Inherits
            ));
            IsProjectionEnabledProperty = DependencyProperty.RegisterAttached(
                    "IsProjectionEnabled",
                     typeof(bool),
                     typeof(LayersTree),
                     new FrameworkPropertyMetadata(true,
                FrameworkPropertyMetadataOptions.AffectsRender |
                FrameworkPropertyMetadataOptions.Inherits
            ));
            IsActivityEnabledProperty = DependencyProperty.RegisterAttached(
                    "IsActivityEnabled",
                     typeof(bool),
                     typeof(LayersTree),
                     new FrameworkPropertyMetadata(false,
                FrameworkPropertyMetadataOptions.AffectsRender |
                FrameworkPropertyMetadataOptions.Inherits
            ));
            // ToolBarItems defaults to null and IsToolBarEmpty to false. Nothing in this class
            // sets either one.
            ToolBarItemsProperty = DependencyProperty.Register("ToolBarItems", typeof(ObservableItemsCollection<StateAwareModel>), typeof(LayersTree), new FrameworkPropertyMetadata(null));
            IsToolBarEmptyProperty = DependencyProperty.Register("IsToolBarEmpty", typeof(bool), typeof(LayersTree), new FrameworkPropertyMetadata(false));
            
            TreeCompositionChangedEvent = EventManager.RegisterRoutedEvent("TreeCompositionChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler),
                      typeof(LayersTree));
            ToolBarCommandEvent = EventManager.RegisterRoutedEvent("ToolBarCommand", RoutingStrategy.Bubble, typeof(RoutedEventHandler),
                      typeof(LayersTree));
            ToolBarCommandCanExecEvent = EventManager.RegisterRoutedEvent("ToolBarCommandCanExec", RoutingStrategy.Bubble, typeof(RoutedEventHandler),
                      typeof(LayersTree));
            NodeHeaderEditRequestEvent = EventManager.RegisterRoutedEvent("NodeHeaderEditRequest", RoutingStrategy.Bubble, typeof(RoutedEventHandler),
                      typeof(LayersTree));
            LayerChangedEvent = EventManager.RegisterRoutedEvent("LayerChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler),
                      typeof(LayersTree));
            LayerLinkClickedEvent = EventManager.RegisterRoutedEvent("LayerLinkClicked", RoutingStrategy.Bubble, typeof(RoutedEventHandler),
                      typeof(LayersTree));
        }

        /// <summary>
        /// Created once in the constructor, so the same delegate instances go to AddHandler in
        /// SubscribeEvents and to RemoveHandler in UnsubscribeEvents.
        /// </summary>
        private RoutedEventHandler _commandExecutedHandler;
        private RoutedEventHandler _commandCanExecuteHandler;
        /// <summary>
        /// NaN means no popup height is saved. Filter_Toggle saves the popup's original MaxHeight
        /// the first time it shrinks the popup, and SearchPopup_Closed restores it and sets this
        /// back to NaN.
        /// </summary>
        private double _popupBaseMaxHeight = double.NaN;
        public event RoutedEventHandler TreeCompositionChanged
        {
            add { AddHandler(TreeCompositionChangedEvent, value); }
            remove { RemoveHandler(TreeCompositionChangedEvent, value); }
        }
        public event RoutedEventHandler ToolBarCommand
        {
            add { AddHandler(ToolBarCommandEvent, value); }
            remove { RemoveHandler(ToolBarCommandEvent, value); }
        }
        public event RoutedEventHandler ToolBarCommandCanExec
        {
            add { AddHandler(ToolBarCommandCanExecEvent, value); }
            remove { RemoveHandler(ToolBarCommandCanExecEvent, value); }
        }
        public event RoutedEventHandler NodeHeaderEditRequest
        {
            add { AddHandler(NodeHeaderEditRequestEvent, value); }
            remove { RemoveHandler(NodeHeaderEditRequestEvent, value); }
        }
        public event RoutedEventHandler LayerChanged
        {
            add { AddHandler(LayerChangedEvent, value); }
            remove { RemoveHandler(LayerChangedEvent, value); }
        }
        public event RoutedEventHandler LayerLinkClicked
        {
            add { AddHandler(LayerLinkClickedEvent, value); }
            remove { RemoveHandler(LayerLinkClickedEvent, value); }
        }


        /// <summary>
        /// Clears any local MaxHeight whenever the render size changes. This lifts the limit of 0
        /// set in the constructor, and also any MaxHeight set later.
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            this.ClearValue(MaxHeightProperty);
            base.OnRenderSizeChanged(sizeInfo);
        }

        public LayersTree()
        {
            // The tree starts with a height limit of 0, which OnRenderSizeChanged removes.
            MaxHeight = 0;
            _loadedNodes = new List<LayersTreeItem>();
            _commandExecutedHandler = CommandExecuted;
            _commandCanExecuteHandler = CommandCanExecute;
            Loaded += LayersTree_Loaded;
            Unloaded += LayersTree_Unloaded;
        }

        /// <summary>
        /// Each generated container is a LayersTreeItem. The casts in
        /// PrepareContainerForItemOverride and ClearContainerForItemOverride depend on this.
        /// </summary>
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new LayersTreeItem();
        }

        private ScrollViewer _scrollViewer = null;
        private int _itemUid = 0;
        private ComboBoxSearch _locator = null;
        private SearchFilter _filter = null;
        private ComboWithLink _layerCombo = null;

        /// <summary>
        /// Returns the current counter and then increments it, so reads give 0, 1, 2 and so on.
        /// OnTestReset sets the counter back to 0.
        /// </summary>
        public int NextItemUid
        {
            get { return _itemUid++; }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Parts are fetched with "as", so a part that is missing or has another type leaves
            // its field null. The handlers below check most of these fields for null before use.
            _scrollViewer = GetTemplateChild("PART_ScrollViewer") as ScrollViewer;
            _locator = GetTemplateChild("PART_Locator") as ComboBoxSearch;
            _filter = GetTemplateChild("PART_Filter") as SearchFilter;
            _layerCombo = GetTemplateChild("PART_LayersCombo") as ComboWithLink;
            // Handlers can only be attached after the parts exist. SubscribeEvents first removes
            // the handlers that Loaded may already have added.
            SubscribeEvents();

            if (_model != null)
            {
                SetupTree();
            }
        }

        /// <summary>
        /// Each container subscribes when the generator prepares it and unsubscribes in
        /// ClearContainerForItemOverride when it is cleared, so the two calls come in pairs for
        /// every container.
        /// </summary>
        protected override void PrepareContainerForItemOverride(DependencyObject element, Object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            LayersTreeItem treeItem = element as LayersTreeItem;
            treeItem.Subscribe();
        }



        protected override void ClearContainerForItemOverride(DependencyObject element, Object item)
        {
            base.ClearContainerForItemOverride(element, item);
            LayersTreeItem treeItem = element as LayersTreeItem;
            treeItem.Unsubscribe();
        }

        /// <summary>
        /// When DataContext changes, the old model's SearchSource is emptied and its handler
        /// detached before the new model is attached. The locator then gets the new SearchSource.
        /// The scroll offset is restored at once only if the tree is already loaded; otherwise
        /// OnApplyTemplate restores it.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == DataContextProperty)
            {
                if (_model != null)
                {
                    _model.SearchSource.Clear();
                    _model.PropertyChanged -= Model_PropertyChanged;
                }
                _model = DataContext as LayersTreeModel;
                if (_model != null)
                {
                    _model.PropertyChanged += Model_PropertyChanged;
                    if (_locator != null)
                        _locator.DataContext = _model.SearchSource;
                    if (IsLoaded)
                        SetupTree();
                }
            }
        }

        #region TreeFeature-Properties

        public static readonly DependencyProperty IsVisibilityModeEnabledProperty;
        public static readonly DependencyProperty IsEditModeEnabledProperty;
        public static readonly DependencyProperty IsProjectionEnabledProperty;
        public static readonly DependencyProperty IsActivityEnabledProperty;
        

        /// <summary>
        /// The getters convert the stored object with Convert.ToBoolean, so the typed default
        /// values come back as plain bools.
        /// </summary>
        public static bool GetIsVisibilityModeEnabled(DependencyObject target) =>
            Convert.ToBoolean(target.GetValue(IsVisibilityModeEnabledProperty));

        public static void SetIsVisibilityModeEnabled(DependencyObject target, bool value) =>
            target.SetValue(IsVisibilityModeEnabledProperty, value);

        public static bool GetIsEditModeEnabled(DependencyObject target) =>
           Convert.ToBoolean(target.GetValue(IsEditModeEnabledProperty));

        public static void SetIsEditModeEnabled(DependencyObject target, bool value) =>
            target.SetValue(IsEditModeEnabledProperty, value);

        public static bool GetIsProjectionEnabled(DependencyObject target) =>
            Convert.ToBoolean(target.GetValue(IsProjectionEnabledProperty));

        public static void SetIsProjectionEnabled(DependencyObject target, bool value) =>
            target.SetValue(IsProjectionEnabledProperty, value);

        public static bool GetIsActivityEnabled(DependencyObject target) =>
           Convert.ToBoolean(target.GetValue(IsActivityEnabledProperty));

        public static void SetIsActivityEnabled(DependencyObject target, bool value) =>
            target.SetValue(IsActivityEnabledProperty, value);

        #endregion


        #region ToolBar-DependencyProperties
        public static readonly DependencyProperty ToolBarItemsProperty;
        public static readonly DependencyProperty IsToolBarEmptyProperty;

        public ObservableItemsCollection<StateAwareModel> ToolBarItems { get => GetValue(ToolBarItemsProperty) as ObservableItemsCollection<StateAwareModel>; set => SetValue(ToolBarItemsProperty, value); }
        public bool IsToolBarEmpty { get => Convert.ToBoolean(GetValue(IsToolBarEmptyProperty)); set => SetValue(IsToolBarEmptyProperty, value); }

        #endregion

        #region Nodes

        /// <summary>
        /// Filled and emptied by the items through AddLoadedNode and RemoveLoadedNode.
        /// BringIntoView and SetKeyboardFocusOnSelectedItem search it to find the container of a
        /// model without asking the generator.
        /// </summary>
        private List<LayersTreeItem> _loadedNodes;
        internal void ScrollUp()
        {
            _scrollViewer.LineDown();
        }
        internal void ScrollDown()
        {
            _scrollViewer.LineUp();
        }

        private BaseTreeItem _withoutShiftSelectedNode = null;
        public BaseTreeItem WithoutShiftSelectedNode { get => _withoutShiftSelectedNode; set => _withoutShiftSelectedNode = value; }


        internal void AddLoadedNode(LayersTreeItem node)
        {
            _loadedNodes.Add(node);
        }

        internal void RemoveLoadedNode(LayersTreeItem node)
        {
            _loadedNodes.Remove(node);
        }

        /// <summary>
        /// Runs later at Render priority, so that pending layout can finish before the first
        /// selected loaded container gets keyboard focus. If no loaded container is selected,
        /// nothing happens.
        /// </summary>
        internal void SetKeyboardFocusOnSelectedItem()
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.Render,
                new Action(delegate ()
                {
                    TreeViewItem tvi = _loadedNodes.FirstOrDefault(n => n.IsSelected);
                    if (tvi != null)
                    {
                        Keyboard.Focus(tvi);
                    }
                }));
        }

        /// <summary>
        /// Returns true only when the item's header is cut by an edge of the viewport. The header
        /// is a zero-width rect of HeaderHeight, mapped into scroll viewer coordinates. The result
        /// is true when exactly one of its top and bottom corners is inside the viewport. In a
        /// viewport 100 high, a header from y 90 to 110 gives true, one from 10 to 30 gives false
        /// and one that is fully outside gives false.
        /// </summary>
        internal bool IsItemSlightlyVisible(LayersTreeItem treeItem)
        {
            // A collapsed or hidden item counts as not visible at all, before any transform is
            // tried.
            if (!treeItem.IsVisible) return false;
            FrameworkElement c = _scrollViewer;
            Rect rectangle = treeItem.TransformToAncestor(c).TransformBounds(new Rect(0.0, 0.0, 0.0, treeItem.HeaderHeight));
            Rect rectangle2 = new Rect(0.0, 0.0, c.ActualWidth, c.ActualHeight);
            bool one = rectangle2.Contains(rectangle.TopLeft);
            bool two = rectangle2.Contains(rectangle.BottomLeft);
            return (one && !two) || (!one && two);
        }

        /// <summary>
        /// F2 passes to the base handler and is then marked handled. It stores the selected node's
        /// current header as HeaderBeforeEdit and raises NodeHeaderEditRequest for that node.
        /// Nothing is raised when no node is selected.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (!IsNodeBeingEdited)
            {
                if (e.Key == Key.F2)
                {
                    base.OnPreviewKeyDown(e);
                    e.Handled = true;
                    if (_model.CurrentlySelectedNode != null)
                    {
                        _model.CurrentlySelectedNode.HeaderBeforeEdit = _model.CurrentlySelectedNode.Header;
                        RaiseEvent(new TreeEventArgs(NodeHeaderEditRequestEvent, _model.CurrentlySelectedNode));
                    }
                }
                else
                    base.OnPreviewKeyDown(e);
            }
        }

        /// <summary>
        /// The arrow keys get the base TreeView navigation and are then marked handled so they stop
        /// here. Home and End select the model's top visible node or its last node. They scroll the
        /// node into view and raise NodeSelectedEvent with the previous selection, no modifiers and
        /// 0.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (!IsNodeBeingEdited)
            {
                switch (e.Key)
                {
                    case Key.Left:
                    case Key.Up:
                    case Key.Right:
                    case Key.Down:
                        {
                            // Trivialer Aufruf für den Standardfall (up/down)
                            base.OnKeyDown(e);
                            e.Handled = true;
                            break;
                        }
                    case Key.Home:
                        {
                            e.Handled = true;
                            var firstNode = this._model.GetTopVisibleNode();
                            if (firstNode != null)
                            {
                                BringIntoView(firstNode);
                                firstNode.SetIsSelected(true, true);
                                RaiseEvent(new TreeSelectionEventArgs(LayersTreeItem.NodeSelectedEvent, firstNode, this._model.PreviouslySelectedNode, ModifierKeys.None, 0));
                            }
                        }
                        break;
                    case Key.End:
                        {
                            e.Handled = true;
                            var lastNode = this._model.GetLastNode();
                            if (lastNode != null)
                            {
                                BringIntoView(lastNode);
                                lastNode.SetIsSelected(true, true);
                                RaiseEvent(new TreeSelectionEventArgs(LayersTreeItem.NodeSelectedEvent, lastNode, this._model.PreviouslySelectedNode, ModifierKeys.None, 0));
                            }
                        } 
                        break;
                    default:
                        base.OnKeyDown(e);
                        break;
                }
            }
        }

        #endregion


        #region Drawing

        /// <summary>
        /// Builds a new list on every read from all of the model's items whose IsAccented flag is
        /// set, casting each item to ExplorerTreeItemModel.
        /// </summary>
        public List<BaseTreeItem> AccentedNodes => _model.GetAllItems().Where(x => (x as ExplorerTreeItemModel).IsAccented).ToList();

        #endregion

        #region Model

        private LayersTreeModel _model = null;
        /// <summary>
        /// Runs on Loaded and whenever the model reports a new BringIntoViewNode. A null node is
        /// ignored.
        /// </summary>
        private void BringIntoViewNodeExternal()
        {
            if (_model.BringIntoViewNode != null)
            {
                BringIntoView(_model.BringIntoViewNode);
            }
        }

        /// <summary>
        /// Tries three ways in turn. A loaded container is scrolled so that its header shows. An
        /// unloaded top-level node makes the viewer scroll to the top. Any other node has a path of
        /// indexes built from it up to the root, and that path is then walked down through the
        /// virtualizing panels. The method returns false only when the tree is not loaded or has no
        /// items.
        /// </summary>
        internal bool BringIntoView(BaseTreeItem nodeModel)
        {
            // ACHTUNG!!! Maximal ein Element unterhalb des zu findenden Elements kann bereist fertig geladen sein. 
            // Deswegen nach BringIndexIntoViewPublic immer mit FirstOrDefault im Items Container das Element 
            // holen, das dieses Model enthält.
            // Das muss nicht das jeweilige Element in der NodePath Liste sein, sondern wird einfach als
            // gemeinsammer Ausgangspunkt mit einem gültigem Index verwendet.

            bool result = true;
            // LockBringIntoView is false for the length of this call and set back to true at the
            // end on every path.
            _model.LockBringIntoView = false;
            if (IsLoaded && Items.Count > 0)
            {
                LayersTreeItem nextTreeItem = _loadedNodes.FirstOrDefault(n => (n as LayersTreeItem).DataContext == nodeModel);
                if (nextTreeItem != null)
                {
                    nextTreeItem.BringIntoView(new Rect(0, 0, 0, nextTreeItem.HeaderHeight));
                }
                else
                {
                    if (nodeModel.ParentNode == null)
                    {
                        if (_scrollViewer != null)
                            _scrollViewer.ScrollToHome();
                    }
                    else
                    {
                        // Indexes are pushed from the node upward, so popping gives the root's
                        // index first. For example, node N at index 2 in P, P at index 0 in R, and
                        // R at index 5 in Items push 2, 0, 5 and pop 5, 0, 2.
                        Stack<int> indexNodePath = new Stack<int>();

                        int idx = -1;
                        do
                        {
                            if (nodeModel.ParentNode == null)
                            {
                                // Reached for the top-level ancestor, whose index is taken from
                                // the tree's own items.
                                int rootIdx = Items.IndexOf(nodeModel);
                                // A top-level node that is not found in Items falls back to index
                                // 0.
                                indexNodePath.Push(rootIdx >= 0 ? rootIdx : 0);
                            }
                            else
                            {
                                idx = nodeModel.ParentNode.Items.IndexOf(nodeModel);
                                if (idx >= 0)
                                {
                                    // Each parent is expanded so that its generator can create
                                    // child containers for the walk down.
                                    nodeModel.ParentNode.IsExpanded = true;
                                    indexNodePath.Push(idx);
                                }
                                else
                                {
                                    // If a node is not found in its parent's items, the indexes
                                    // gathered below it are dropped. The walk then goes on upward,
                                    // so scrolling only reaches the ancestor above the break.
                                    indexNodePath = new Stack<int>();
                                }
                            }
                            nodeModel = nodeModel.ParentNode;
                        } while (nodeModel != null);

                        IsGenerating = true;
                        // The walk starts from a VirtualizingStackPanel under this tree. Without
                        // one, no scrolling happens.
                        VirtualizingStackPanel vsp = VisualTreeHelper.GetChild<VirtualizingStackPanel>(this);
                        if (vsp != null)
                        {
                            ItemsControl parentContainer = this;
                            int i = -1;
                            ItemsControl container = null;
                            try
                            {
                                // At each level the panel brings the index into view, and the
                                // parent's generator is then asked for that container. Deeper
                                // levels switch to the container's own panel. The loop stops at
                                // the first missing container or panel.
                                while (indexNodePath.Count > 0)
                                {
                                    i = indexNodePath.Pop();
                                    // The generator yields a container at index i once it has been
                                    // brought into view; if it yields none, the walk stops here.
                                    vsp.BringIndexIntoViewPublic(i);
                                    container = parentContainer.ItemContainerGenerator.ContainerFromIndex(i) as ItemsControl;
                                    if (container == null) break;
                                    if (indexNodePath.Count > 0)
                                    {
                                        vsp = VisualTreeHelper.GetChild<VirtualizingStackPanel>(container);
                                        if (vsp == null) break;
                                        parentContainer = container;
                                    }
                                }
                            }
                            catch (System.InvalidOperationException)
                            {
                                // pass Collection wurde verändert
                            }
                        }
                        IsGenerating = false;
                    }
                    
                }
            }
            else
            {
                result = false;
            }
            _model.LockBringIntoView = true;
            return result;
        }


        private void SetupTree()
        {
            if (_scrollViewer != null)
            {
                // The offset is read before ScrollToHome because scroll changes are written back
                // into the model's VerticalScrollOffset by ScrollViewer_ScrollChanged.
                double verticalOffset = _model.VerticalScrollOffset;
                _scrollViewer.ScrollToHome();
                _scrollViewer.ScrollToVerticalOffset(verticalOffset);
            }
            
        }

        /// <summary>
        /// Tells the model the bring-into-view request is finished, then detaches all handlers so
        /// the parts and the model no longer call into an unloaded tree.
        /// </summary>
        void LayersTree_Unloaded(object sender, RoutedEventArgs e)
        {
            _model?.BringIntoViewCompleted();
            UnsubscribeEvents();
        }

        /// <summary>
        /// Attaches the handlers again, since Unloaded removed them. The search popup is set to
        /// stay open and to leave closing to CloseSearchPopup. Then any node the model has asked
        /// for is scrolled into view.
        /// </summary>
        void LayersTree_Loaded(object sender, RoutedEventArgs e)
        {
            SubscribeEvents();

            if (_locator != null && _locator.SearchPopup != null)
            {
                _locator.SearchPopup.CloseHandler = CloseSearchPopup;
                _locator.SearchPopup.StaysOpen = true;
            }

            if (_model != null)
            {
                BringIntoViewNodeExternal();
            }
        }

        /// <summary>
        /// Calling UnsubscribeEvents first means repeated calls never attach a handler twice.
        /// </summary>
        void SubscribeEvents()
        {
            UnsubscribeEvents();
            this.AddHandler(Property.CommandExecutedEvent, _commandExecutedHandler);
            this.AddHandler(Property.CommandCanExecuteEvent, _commandCanExecuteHandler);
            if (_model != null)
                _model.PropertyChanged += Model_PropertyChanged;
            if (_scrollViewer != null)
                _scrollViewer.ScrollChanged += ScrollViewer_ScrollChanged;
            if (_filter != null)
            {
                _filter.FilterChecked += Filter_Checked;
                _filter.FilterToggle += Filter_Toggle;
                _filter.SizeChanged += Filter_SizeChanged;
            }
            if (_locator != null)
            {
                _locator.SearchTextChanged += SearchTextInput;
                _locator.EscapePressed += Locator_EscapePressed;
                _locator.IsKeyboardFocusWithinChanged += Locator_IsKeyboardFocusWithinChanged;
                if (_locator.SearchPopup != null)
                {
                    _locator.SearchPopup.Opened += SearchPopup_Opened;
                    _locator.SearchPopup.Closed += SearchPopup_Closed;
                }
            }
            if (_layerCombo != null)
            {
                _layerCombo.AttrLinkClicked += Layer_LinkClicked;
                _layerCombo.DropDownOpened += _layerCombo_DropDownOpened;
                _layerCombo.DropDownClosed += _layerCombo_DropDownClosed;
            }
            // The test reset handler is attached only if the test player is playing when this
            // runs.
            if (GuiUtils.Test.Player.Instance.Playing)
                GuiUtils.Test.Player.Instance.ResetEvent += OnTestReset;
        }

        void UnsubscribeEvents()
        {
            this.RemoveHandler(Property.CommandExecutedEvent, _commandExecutedHandler);
            this.RemoveHandler(Property.CommandCanExecuteEvent, _commandCanExecuteHandler);
            if (_model != null)
                _model.PropertyChanged -= Model_PropertyChanged;
            if (_scrollViewer != null)
                _scrollViewer.ScrollChanged -= ScrollViewer_ScrollChanged;
            if (_filter != null)
            {
                _filter.FilterChecked -= Filter_Checked;
                _filter.FilterToggle -= Filter_Toggle;
                _filter.SizeChanged -= Filter_SizeChanged;
            }
            if (_locator != null)
            {
                _locator.SearchTextChanged -= SearchTextInput;
                _locator.EscapePressed -= Locator_EscapePressed;
                _locator.IsKeyboardFocusWithinChanged -= Locator_IsKeyboardFocusWithinChanged;
                if (_locator.SearchPopup != null)
                {
                    _locator.SearchPopup.Opened -= SearchPopup_Opened;
                    _locator.SearchPopup.Closed -= SearchPopup_Closed;
                }
            }
            if (_layerCombo != null)
            {
                _layerCombo.AttrLinkClicked -= Layer_LinkClicked;
                _layerCombo.DropDownOpened -= _layerCombo_DropDownOpened;
                _layerCombo.DropDownClosed -= _layerCombo_DropDownClosed;
            }
            if (GuiUtils.Test.Player.Instance.Playing)
                GuiUtils.Test.Player.Instance.ResetEvent -= OnTestReset;
        }

        protected override void OnMouseEnter(System.Windows.Input.MouseEventArgs e)
        {
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(System.Windows.Input.MouseEventArgs e)
        {
            base.OnMouseLeave(e);
        }

        /// <summary>
        /// While the popup is open, CloseSearchPopup is registered with GuiCommands, and the popup
        /// releases mouse capture.
        /// </summary>
        private void SearchPopup_Opened(object sender, EventArgs e)
        {
            GuiCommands.BindOnClosePopup(CloseSearchPopup);
            _locator.SearchPopup.ReleaseMouseCapture();
        }

        /// <summary>
        /// Unregisters the close callback and restores the MaxHeight that Filter_Toggle reduced, if
        /// one was saved.
        /// </summary>
        private void SearchPopup_Closed(object sender, EventArgs e)
        {
            GuiCommands.UnbindOnClosePopup(CloseSearchPopup);
            if (!double.IsNaN(_popupBaseMaxHeight) && _locator != null && _locator.SearchPopup != null)
            {
                _locator.SearchPopup.MaxHeight = _popupBaseMaxHeight;
                _popupBaseMaxHeight = double.NaN;
            }
        }

        /// <summary>
        /// Closes the popup only when the mouse is over none of the filter, the locator or the
        /// popup, so clicks inside any of them keep it open.
        /// </summary>
        private void CloseSearchPopup()
        {
            if (!_filter.IsMouseOver && !_locator.IsMouseOver && !_locator.SearchPopup.IsMouseOver)
            {
                _locator.SearchPopup.IsOpen = false;
            }
        }

        private void Filter_Toggle(object sender, bool e)
        {
            if (_filter != null && _filter.IsFilterEnable && _locator != null && _locator.SearchPopup != null && _locator.IsPopupOpen())
            {
                // Turns the keyboard-focus adornment off while the filter changes the popup size.
                // Filter_SizeChanged turns it back on.
                _locator.SetValue(Property.AdornKbdFocusProperty, false);
                // Shrinks the popup's height limit by the filter's height plus the popup offset,
                // rounded up. For example, a limit of 300, a filter 24.4 high and an offset of 2
                // give 300 - 27 = 273. The reduction is taken from the original limit each time.
                if (double.IsNaN(_popupBaseMaxHeight))
                    _popupBaseMaxHeight = _locator.SearchPopup.MaxHeight;
                _locator.SearchPopup.MaxHeight = _popupBaseMaxHeight - Math.Ceiling(_filter.DesiredSize.Height + _locator.SearchPopup.VerticalOffset);
            }
            // Sends the filter on/off command with the model's ID, whether or not the popup was
            // resized, but only when the model has events enabled.
            if (_model != null && _model.IsEnableEvent())
                GuiCommands.TreeFilterOnOff.Execute(_model.ID);
        }

        /// <summary>
        /// Allows the popup again and runs the search once more with the current text, so the
        /// results take the changed filter into account.
        /// </summary>
        private void Filter_Checked()
        {
            _locator.PopupForbidden = false;
            SearchTextInput(_locator.SearchText);
        }

        /// <summary>
        /// Turns the focus adornment back on. For an open popup, it changes VerticalOffset by one
        /// and then restores it, which makes the popup place itself again next to the resized
        /// filter while keeping the same offset.
        /// </summary>
        private void Filter_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (_locator != null)
            {
                _locator.SetValue(Property.AdornKbdFocusProperty, true);
                SearchPopup popup = _locator.SearchPopup;
                if (popup != null && popup.IsOpen)
                {
                    var offset = popup.VerticalOffset;
                    popup.VerticalOffset -= 1;
                    popup.VerticalOffset = offset;
                }
            }
        }
        
        /// <summary>
        /// Only buttons whose command SParam equals CMUN_TREE_TOOLBAR are handled here: the event
        /// is marked handled and ToolBarCommandCanExec is raised with the button's model. Other
        /// sources pass on unhandled.
        /// </summary>
        void CommandCanExecute(object sender, RoutedEventArgs e)
        {
            // Man kann davon ausgehen, dass es nur für einen ToolBar Button einen Button gibt.
            var button = e.OriginalSource as System.Windows.Controls.Primitives.ButtonBase;
            if (button != null)
            {
                var buttonModel = button.DataContext as StateAwareModel;
                if (buttonModel.Command.SParam == UILayerCommands.CMUN_TREE_TOOLBAR)
                {
                    e.Handled = true;
                    RaiseEvent(new TranspTreeToolBarCanExecEventArgs(LayersTree.ToolBarCommandCanExecEvent, buttonModel));
                }
                else
                    return;
            }
        }

        /// <summary>
        /// Any button source marks the event handled, even when its model is disabled. The selected
        /// node is passed only if it is still marked IsSelected. Commands other than
        /// CMUN_TREE_TOOLBAR raise ToolBarCommand and block the search popup; CMUN_TREE_TOOLBAR
        /// goes to TransparentTreeCmd.
        /// </summary>
        void CommandExecuted(object sender, RoutedEventArgs e)
        {
            var button = e.OriginalSource as System.Windows.Controls.Primitives.ButtonBase;
            if (button != null)
            {
                e.Handled = true;
                // Man kann davon ausgehen, dass es nur für einen ToolBar Button einen Button gibt.
                var treeModel = this.DataContext as FeatureTreeModel;
                var buttonModel = button.DataContext as StateAwareModel;
                if (buttonModel.IsEnabled)
                {
                    var selectedNode = treeModel.CurrentlySelectedNode != null && treeModel.CurrentlySelectedNode.IsSelected ? treeModel.CurrentlySelectedNode : null;
                    if (buttonModel.Command.SParam != UILayerCommands.CMUN_TREE_TOOLBAR)
                    {
                        RaiseEvent(new TreeToolBarEventArgs(LayersTree.ToolBarCommandEvent, buttonModel.Command.WParam, selectedNode, treeModel.ID));
                        _locator.PopupForbidden = true;
                    }
                    else
                    {
                        GuiCommands.TransparentTreeCmd.Execute(new TransparentTreeToolBarEventArgs(buttonModel.Command.WParam, selectedNode, treeModel.ID));
                    }
                }
                else return;
            }
        }

        /// <summary>
        /// Writes every scroll position back to the model, so that SetupTree can restore it after a
        /// template or DataContext change.
        /// </summary>
        void ScrollViewer_ScrollChanged(Object sender, ScrollChangedEventArgs e)
        {
            if (this._model != null)
            {
                _model.VerticalScrollOffset = e.VerticalOffset;
            }
        }


        /// <summary>
        /// Property names are compared with ordinal comparison. A FilterExecuted flag that is set
        /// clears the locator's search and is then reset to false. BringIntoViewNode scrolls to the
        /// node, and FocusSearch gives the locator keyboard focus.
        /// </summary>
        void Model_PropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            if (string.CompareOrdinal(e.PropertyName,  (nameof(_model.FilterExecuted))) == 0)
            {
                if (_model.FilterExecuted && _locator != null)
                {
                    _locator.Search(null); 
                    _model.FilterExecuted = false;
                }
            }
            else if (string.CompareOrdinal(e.PropertyName, (nameof(_model.BringIntoViewNode))) == 0)
                BringIntoViewNodeExternal();
            else if (string.CompareOrdinal(e.PropertyName, (nameof(_model.FocusSearch))) == 0 && _locator != null)
            {
                Keyboard.Focus(_locator);
            }
        }

        /// <summary>
        /// Raises the explorer's FilterChangedEvent with the typed text and the model's ID. Nothing
        /// is raised without a model or while its events are disabled.
        /// </summary>
        void SearchTextInput(string text)
        {
            if (_model != null && _model.IsEnableEvent())
                RaiseEvent(new TreeFilterChangedEventArgs(DraftExplorerControl.FilterChangedEvent, text, _model.ID));
        }

        /// <summary>
        /// Escape in the locator raises FocusMDIHostEvent, so the host can take focus back.
        /// </summary>
        void Locator_EscapePressed()
        {
            RaiseEvent(new RoutedEventArgs(Utils.Events.RoutedEvents.FocusMDIHostEvent));
        }

        /// <summary>
        /// The popup is blocked whenever keyboard focus leaves the locator and allowed again when
        /// focus comes back inside it.
        /// </summary>
        void Locator_IsKeyboardFocusWithinChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            _locator.PopupForbidden = !(bool)e.NewValue;
        }

        /// <summary>
        /// SelectionChanged is handled only while the drop-down is open. Selection changes made
        /// while it is closed raise no LayerChanged.
        /// </summary>
        void _layerCombo_DropDownClosed(object sender, EventArgs e)
        {
            _layerCombo.SelectionChanged -= Layer_SelectionChanged;
        }

        void _layerCombo_DropDownOpened(object sender, EventArgs e)
        {
            _layerCombo.SelectionChanged += Layer_SelectionChanged;
        }

        /// <summary>
        /// Uses the model's LayersList.SelectedIndex, not the event arguments, and raises
        /// LayerChanged only when the list allows events and the tree is loaded.
        /// </summary>
        void Layer_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_model != null)
            {
                var treeModel = this._model;
                if (treeModel != null && treeModel.LayersList.IsEnableEvent() && IsLoaded)
                {
                    RaiseEvent(new DraftAttrComboEventArgs(LayerChangedEvent, treeModel.LayersList.SelectedIndex, treeModel.ID));
                }
            }
        }

        /// <summary>
        /// Raises LayerLinkClicked with the item index that the combo reports, under the same
        /// conditions as a selection change.
        /// </summary>
        void Layer_LinkClicked(int item)
        {
            if (_model != null)
            {
                var treeModel = this._model;
                if (treeModel != null && treeModel.LayersList.IsEnableEvent() && IsLoaded)
                {
                    RaiseEvent(new DraftAttrComboEventArgs(LayerLinkClickedEvent, item, treeModel.ID));
                }
            }
        }

        #endregion
        
        /// <summary>
        /// Sets the uid counter back to 0, so that after a test reset NextItemUid starts again from
        /// 0.
        /// </summary>
        public void OnTestReset()
        {
            _itemUid = 0;
        }
    }
}
