/*
 * A WPF tree node container for the properties tree that keeps a PropertiesTreeNodeModel (its
 * DataContext) and the visual TreeViewItem in step: expansion, selection and focus flow both ways
 * between them. Template parts are fetched in OnApplyTemplate, and event wiring happens in
 * Subscribe, which runs both when the parent prepares the container and again on Loaded;
 * Unsubscribe undoes it on container clearing and Unloaded. The enclosing PropertiesTree and
 * PropertiesTreeMain are looked up from the visual tree and cached, so selector bindings and tree
 * notifications only work once the node is inside a loaded tree. Keyboard handling adds Home/End
 * navigation over the whole tree and routes Delete to a toolbar remove command.
 */
using GuiElements.ApplicationModels;
using GuiElements.Common.Models;
using GuiElements.Common.Types;
using GuiElements.DocumentTree.PropertiesTree.Cells;
using GuiElements.DocumentTree.PropertiesTree.Models;
using GuiElements.UIControls;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace GuiElements.DocumentTree.PropertiesTree
{
    /// <summary>
    /// Each child item gets a container of this same type, so every level of the tree has the same
    /// behaviour and template parts.
    /// </summary>
    public class PropertiesTreeNodeMain : TreeViewItem, IPropertiesTreeNode
    {
        public static readonly RoutedEvent NodeExpandedEvent;
        public static readonly RoutedEvent NodeCollapsedEvent;
        /// <summary>
        /// Registered as an attached property with a false default, so it can also be set on
        /// elements other than this node.
        /// </summary>
        public static readonly DependencyProperty IsReadOnlyProperty;

        /// <summary>
        /// Cached DataContext as a node model; null when the DataContext is anything else, and most
        /// handlers check it before use.
        /// </summary>
        private PropertiesTreeNodeModel _model;
        private PropertiesTreeMain _treeMain;
        /// <summary>
        /// Filled on Loaded or lazily by the Tree property; Subscribe skips the selector bindings
        /// and the attribute-width hook while it is still null.
        /// </summary>
        private PropertiesTree _tree;
        private Border _nodeBorder;
        private PrudentGrid _attributesGrid;
        private ToggleButton _expanderButton;
        private ItemsPresenter _itemsHost;
        private Subject2CompositionSelector _compSelector;
        private Subject2SpecDescrSelector _specDescrSelector;
        internal bool needBringIntoView;

        /// <summary>
        /// Held in a field so that the exact same delegate instance added with handledEventsToo on
        /// Loaded can be removed on Unloaded.
        /// </summary>
        private KeyEventHandler _keyDownHandler;
        /// <summary>
        /// Created once in OnInitialized and returned by every OnCreateAutomationPeer call, so
        /// automation clients always see the same peer for this node.
        /// </summary>
        private AutomationPeer _automationPeer;

        public event RoutedEventHandler NodeExpanded
        {
            add
            {
                this.AddHandler(PropertiesTreeNodeMain.NodeExpandedEvent, (Delegate)value);
            }
            remove
            {
                this.RemoveHandler(PropertiesTreeNodeMain.NodeExpandedEvent, (Delegate)value);
            }
        }

        public event RoutedEventHandler NodeCollapsed
        {
            add
            {
                this.AddHandler(PropertiesTreeNodeMain.NodeCollapsedEvent, (Delegate)value);
            }
            remove
            {
                this.RemoveHandler(PropertiesTreeNodeMain.NodeCollapsedEvent, (Delegate)value);
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return (bool)this.GetValue(PropertiesTreeNodeMain.IsReadOnlyProperty);
            }
            set
            {
                this.SetValue(PropertiesTreeNodeMain.IsReadOnlyProperty, (object)value);
            }
        }

        static PropertiesTreeNodeMain()
        {
            // Overriding the default style key makes WPF look up the theme style keyed by this
            // type instead of the TreeViewItem style, which supplies the PART_ template parts used
            // below.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(PropertiesTreeNodeMain), (PropertyMetadata)new FrameworkPropertyMetadata((object)typeof(PropertiesTreeNodeMain)));
            PropertiesTreeNodeMain.IsReadOnlyProperty = DependencyProperty.RegisterAttached("IsReadOnly", typeof(bool), typeof(PropertiesTreeNodeMain), new FrameworkPropertyMetadata(false));
            // Both events bubble, so an ancestor such as the tree can listen once for expand and
            // collapse of any node.
            PropertiesTreeNodeMain.NodeExpandedEvent = EventManager.RegisterRoutedEvent("NodeExpanded", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(PropertiesTreeNodeMain));
            PropertiesTreeNodeMain.NodeCollapsedEvent = EventManager.RegisterRoutedEvent("NodeCollapsed", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(PropertiesTreeNodeMain));
        }

        public PropertiesTreeNodeMain()
        {
            // The method group resolves to the private (object, KeyEventArgs) overload, not the
            // protected OnKeyDown override, because only that one matches KeyEventHandler.
            _keyDownHandler = OnKeyDown;
        }

        #region Override Methods

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            // When a container is detached from its item, WPF sets its DataContext to the
            // DisconnectedSource sentinel; property changes in that state are ignored so the model
            // is not touched.
            if (BindingOperations.DisconnectedSource == DataContext)
                return;

            try
            {
                // An ArgumentOutOfRangeException from the base handler ends processing here, so
                // the model rewiring and HasItems logic below do not run for that change.
                base.OnPropertyChanged(e);
            }
            catch (ArgumentOutOfRangeException)
            {
                return;
            }
            if (e.Property == FrameworkElement.DataContextProperty)
            {
                // Unhooking the previous model before switching keeps an old model from driving
                // this container after the DataContext changes.
                if (_model != null)
                    _model.PropertyChanged -= Model_PropertyChanged;

                _model = (DataContext as PropertiesTreeNodeModel);

                if (_model != null)
                {
                    _model.PropertyChanged += Model_PropertyChanged;
                    // Returning after a successful model switch means a DataContext change never
                    // reaches the HasItems check below in the same call.
                    return;
                }
            }

            if (e.Property == ItemsControl.HasItemsProperty && _model != null)
            {
                // If the node lost its last child, for example a holder going from 1 item to 0,
                // the model is forced collapsed so it does not stay marked expanded with nothing
                // to show.
                if (_model.IsItemsHolder || _model.IsExpanded)
                    if (HasItems == false)
                        _model.IsExpanded = false;
            }
        }

        protected override void OnExpanded(RoutedEventArgs e)
        {
            base.OnExpanded(e);

            if (_model != null)
            {
                _model.IsExpanded = true;

                // The model is updated regardless, but the bubbling NodeExpanded event is only
                // raised while the tree model allows events, so programmatic bulk changes can stay
                // silent.
                if (_model.TreeModel.EventsAllowed)
                    this.RaiseEvent(new TreeEventArgs(PropertiesTreeNodeMain.NodeExpandedEvent, _model));
            }
        }

        protected override void OnCollapsed(RoutedEventArgs e)
        {
            base.OnCollapsed(e);

            if (_model != null)
            {
                _model.IsExpanded = false;

                // Same rule as OnExpanded: IsExpanded is always written back, the NodeCollapsed
                // notification only when the tree model allows events.
                if (_model.TreeModel.EventsAllowed)
                    this.RaiseEvent(new TreeEventArgs(PropertiesTreeNodeMain.NodeCollapsedEvent, _model));
            }
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new PropertiesTreeNodeMain();
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            // Subscribe runs here right after the base prepares the container; at this point _tree
            // may still be null, so only the model, border and expander hooks can take effect
            // until Loaded calls Subscribe again.
            base.PrepareContainerForItemOverride(element, item);
            (element as PropertiesTreeNodeMain).Subscribe();
        }

        protected override void ClearContainerForItemOverride(DependencyObject element, object item)
        {
            base.ClearContainerForItemOverride(element, item);
            (element as PropertiesTreeNodeMain).Unsubscribe();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Home:
                    {
                        // Home first scrolls the enclosing ScrollViewer to the top so the target
                        // node is realized, then moves focus to the tree model's top visible node.
                        var parent = GuiUtils.VisualTreeHelper.GetParent<ScrollViewer>(this, null);
                        parent?.ScrollToHome();

                        if (_model != null && _model.TreeModel != null)
                        {
                            var model = _model.TreeModel.GetTopVisibleNode() as PropertiesTreeNodeModel;
                            var tree = GuiUtils.VisualTreeHelper.GetParent<PropertiesTreeMain>(this, null);

                            // Focus only moves when BringIntoView reports success, because the
                            // container for the model may not exist otherwise; the key is marked
                            // handled either way.
                            if (tree?.BringIntoView(model) == true)
                            {
                                var newFocus = tree.GetTreeNodeByModel(model) as PropertiesTreeNodeMain;
                                newFocus?.Focus();
                            }
                        }
                        e.Handled = true;
                        break;
                    }

                case Key.End:
                    {
                        var parent = GuiUtils.VisualTreeHelper.GetParent<ScrollViewer>(this, null);
                        parent?.ScrollToEnd();

                        if (_model != null && _model.TreeModel != null)
                        {
                            // End mirrors Home, using the tree model's last node and scrolling to
                            // the end of the ScrollViewer.
                            var model = _model.TreeModel.GetLastNode() as PropertiesTreeNodeModel;
                            var tree = GuiUtils.VisualTreeHelper.GetParent<PropertiesTreeMain>(this, null);

                            if (tree?.BringIntoView(model) == true)
                            {
                                var newFocus = tree.GetTreeNodeByModel(model) as PropertiesTreeNodeMain;
                                newFocus?.Focus();
                            }
                        }
                        e.Handled = true;
                        break;
                    }

                // Numpad plus and minus skip base handling, so TreeViewItem's own response to
                // these keys does not run for this node.
                case Key.Add:
                case Key.Subtract:
                    break;

                default:
                    base.OnKeyDown(e);
                    break;
            }
        }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // Called before the base handler processes the click, so the tree gets this
            // notification ahead of any focus or selection change the click causes.
            if (Tree != null)
                Tree.FocusNodeThrough(null);

            base.OnPreviewMouseLeftButtonDown(e);
        }

        protected override void OnMouseRightButtonUp(MouseButtonEventArgs e)
        {
            // The clicked element may be the PropertyCell itself or something inside it, so the
            // cell is found by walking up from the event source.
            PropertyCell cell = e.Source is PropertyCell ? e.Source as PropertyCell : GuiUtils.VisualTreeHelper.GetParent<PropertyCell>(e.Source as DependencyObject, null);

            if (cell != null)
            {
                string columnId = string.Empty;

                // A cell holding a HeaderCell maps to the name column and one holding a
                // DesignationCell maps to the designation column; a cell in edit mode leaves
                // columnId empty so its own context menu is not replaced.
                HeaderCell header = GuiUtils.VisualTreeHelper.GetChild<HeaderCell>(cell, null);
                if (header != null)
                {
                    if (!header.IsEditMode)
                        columnId = _model.NameColumnID;
                }
                else
                {
                    DesignationCell desCell = GuiUtils.VisualTreeHelper.GetChild<DesignationCell>(cell, null);
                    if (desCell?.IsEditMode == false)
                        columnId = _model.DesignationColumnID;
                }
                
                // Only with a resolved column on a writable node is the tree's context-menu
                // request raised and the click handled; otherwise the base right-click handling
                // runs.
                if (!string.IsNullOrEmpty(columnId) && !_model.IsReadOnly)
                {
                    RaiseEvent(new PropertyNodeEventArgs(PropertiesTree.ContextMenuRequestEvent, _model.NodeData, columnId));
                    e.Handled = true;
                    return;
                }
            }

            base.OnMouseRightButtonUp(e);
        }

        protected override void OnGotFocus(RoutedEventArgs e)
        {
            base.OnGotFocus(e);
            // Requiring both mouse buttons to be released limits this to focus arriving from the
            // keyboard or code; mouse clicks reach selection through other handlers.
            if (Mouse.LeftButton == MouseButtonState.Released && Mouse.RightButton == MouseButtonState.Released)
                Tree?.NodeSelected(_model, false);
        }

        #endregion

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Any part missing from the template is left null, and every user of these fields
            // checks for null first.
            _nodeBorder = GetTemplateChild("PART_NodeBorder") as Border;
            _attributesGrid = GetTemplateChild("PART_Attributes") as PrudentGrid;
            _expanderButton = GetTemplateChild("PART_ExpanderButton") as ToggleButton;
            _itemsHost = GetTemplateChild("PART_ItemsHost") as ItemsPresenter;
            _compSelector = GetTemplateChild("PART_Composition") as Subject2CompositionSelector;
            _specDescrSelector = GetTemplateChild("PART_SpcDescr") as Subject2SpecDescrSelector;

        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // The Loaded and Unloaded handlers attach and detach tree registration, model
            // subscriptions and the Delete key handler as the node enters and leaves the visual
            // tree.
            this.Loaded += new RoutedEventHandler(PropertiesTreeNode_Loaded);
            this.Unloaded += new RoutedEventHandler(PropertiesTreeNode_Unloaded);

            _automationPeer = new FrameworkElementAutomationPeer(this);
        }

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return _automationPeer;
        }

        private void PropertiesTreeNodeMain_Loaded(object sender, RoutedEventArgs e)
        {
            this.RequestBringIntoView += PropertiesTreeNodeMain_RequestBringIntoView;
        }

        private void PropertiesTreeNodeMain_Unloaded(object sender, RoutedEventArgs e)
        {
            this.RequestBringIntoView -= PropertiesTreeNodeMain_RequestBringIntoView;
        }

        private void PropertiesTreeNodeMain_RequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {
            var scroll = GuiUtils.VisualTreeHelper.GetParent<ScrollViewer>(this, "PART_ScrollViewerMain");
            if (scroll != null)
            {
                var pt = _nodeBorder.TransformToAncestor(scroll).Transform(new Point(0, 0));
                if (!needBringIntoView && pt.Y >= 0 && pt.Y + _nodeBorder.ActualHeight < scroll.ActualHeight)
                {
                    e.Handled = true;
                    return;
                }

                if (needBringIntoView)
                    needBringIntoView = false;

                var parent = GuiUtils.VisualTreeHelper.GetParent<PropertiesTreeNodeMain>(this, null);
                if (parent != null)
                    parent.needBringIntoView = true;
            }
        }

        private PropertiesTreeNodeMain GetNextNode(PropertiesTreeNodeMain startNode)
        {
            var parent = GuiUtils.VisualTreeHelper.GetParent<PropertiesTreeNodeMain>(startNode, null);

            if (parent != null)
            {
                var parentItem = parent.DataContext as PropertiesTreeNodeModel;
                var item = startNode.DataContext as PropertiesTreeNodeModel;

                int index = parentItem.Items.IndexOf(item);

                if (index >= 0 && index < parentItem.Items.Count - 1)
                    return parent.ItemContainerGenerator.ContainerFromIndex(index + 1) as PropertiesTreeNodeMain;
                else
                {
                    var grandParent = GuiUtils.VisualTreeHelper.GetParent<PropertiesTreeNodeMain>(parent, null);

                    if (grandParent != null)
                    {
                        var grandParentItem = grandParent.DataContext as PropertiesTreeNodeModel;
                        index = grandParentItem.Items.IndexOf(parentItem);

                        if (index >= 0 && index < grandParentItem.Items.Count - 1)
                            return grandParent.ItemContainerGenerator.ContainerFromIndex(index + 1) as PropertiesTreeNodeMain;
                        else
                            return GetNextNode(grandParent);
                    }
                }
            }

            return null;
        }

        internal void Subscribe()
        {
            if (_model != null)
            {
                // Removing before adding keeps a single model subscription even though Subscribe
                // runs both from PrepareContainerForItemOverride and from Loaded.
                _model.PropertyChanged -= Model_PropertyChanged;
                _model.PropertyChanged += Model_PropertyChanged;
            }

            if (_model != null && _tree != null)
            {
                // The selector's model receives the current value first and then gets a two-way
                // binding to the node model, so user changes in the selector are written back to
                // Subject2Composition.
                if (_compSelector != null)
                {
                    ((ModeSelectorModel)_compSelector.DataContext).EnumValue = _model.Subject2Composition;

                    Binding stateBind = new Binding("Subject2Composition")
                    {
                        Source = this.DataContext,
                        Mode = BindingMode.TwoWay
                    };

                    _compSelector.SetBinding(ModeSelectorButton.SelectedValueProperty, stateBind);
                }

                if (_specDescrSelector != null)
                {
                    ((ModeSelectorModel)_specDescrSelector.DataContext).EnumValue = _model.Subject2SpecDescr;

                    Binding stateBind = new Binding("Subject2SpecDescr")
                    {
                        Source = this.DataContext,
                        Mode = BindingMode.TwoWay
                    };

                    _specDescrSelector.SetBinding(ModeSelectorButton.SelectedValueProperty, stateBind);
                }

                if (_attributesGrid != null)
                    _attributesGrid.SizeChanged += new SizeChangedEventHandler(Attributes_SizeChanged);
            }

            if (_nodeBorder != null)
                _nodeBorder.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(NodeBorder_PreviewMouseLeftButtonDown);

            if (_expanderButton != null)
                _expanderButton.Click += new RoutedEventHandler(ExpanderButton_Click);
        }

        internal void Unsubscribe()
        {
            if (_model != null)
                _model.PropertyChanged -= Model_PropertyChanged;

            if (_attributesGrid != null)
                _attributesGrid.SizeChanged -= new SizeChangedEventHandler(Attributes_SizeChanged);

            if (_nodeBorder != null)
                _nodeBorder.PreviewMouseLeftButtonDown -= new MouseButtonEventHandler(NodeBorder_PreviewMouseLeftButtonDown);

            if (_expanderButton != null)
                _expanderButton.Click -= new RoutedEventHandler(ExpanderButton_Click);
        }

        private void Attributes_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Width is pushed to the model only for visible nodes and only when the width actually
            // changed; height-only changes are ignored.
            if (_model != null && IsVisible && e.WidthChanged)
                _model.AttributesWidth = e.NewSize.Width;
        }

        private void NodeBorder_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only a press landing directly on the attributes grid itself, not on a child cell,
            // selects the node through the tree.
            if (e.OriginalSource == _attributesGrid)
                Tree?.NodeSelected(_model, false);
        }

        private void ExpanderButton_Click(object sender, RoutedEventArgs e)
        {
            // The expander click writes its checked state straight to the model, so the model sees
            // the new state from the button.
            if (_model != null)
                _model.IsExpanded = _expanderButton.IsChecked.Value;
        }

        internal double GetAttributesWidth()
        {
            // Returns 0 until the template provides the attributes grid.
            if (_attributesGrid == null)
                return default(double);

            return _attributesGrid.ActualWidth;
        }

        AdornerSelection IPropertiesTreeNode.CreateSelectionAdroner()
        {
            AdornerSelection result = null;
            if (_itemsHost != null)
            {
                // The top offset is the header part of the node: total height minus the children
                // area, for example 120 minus 96 gives 24.
                double topOffset = ActualHeight - _itemsHost.ActualHeight;
                double bottomOffset = 0;
                // The first root item of the tree model gets a 1-unit bottom offset; every other
                // node uses 0.
                if (_model != null && _model.TreeModel.Items[0] == DataContext)
                    bottomOffset = 1;

                result = new AdornerSelection(this, topOffset, bottomOffset);
            }

            return result;
        }

        private void PropertiesTreeNode_Loaded(object sender, RoutedEventArgs e)
        {
            // The ancestors are looked up only once; later Loaded events reuse the cached
            // references.
            if (_tree == null)
                _tree = GuiUtils.VisualTreeHelper.GetParent<PropertiesTree>(this, null);

            if (_treeMain == null)
                _treeMain = GuiUtils.VisualTreeHelper.GetParent<PropertiesTreeMain>(this, null);

            if (_treeMain != null)
                _treeMain.AddLoadedNode(this);

            // Calling Subscribe here completes the wiring that needs _tree, and the initial
            // attributes width is then copied into the model.
            Subscribe();

            if (_model != null)
                _model.AttributesWidth = GetAttributesWidth();

            // Registering with handledEventsToo set to true lets the Delete handling run even when
            // an inner control already marked the key event handled.
            this.AddHandler(UIElement.KeyDownEvent, _keyDownHandler, true);
        }

        private void PropertiesTreeNode_Unloaded(object sender, RoutedEventArgs e)
        {
            Unsubscribe();

            if (_treeMain != null)
                _treeMain.RemoveLoadedNode(this);

            this.RemoveHandler(UIElement.KeyDownEvent, _keyDownHandler);
        }

        private void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (string.CompareOrdinal(e.PropertyName, "IsSelected") == 0)
            {
                // The result is null when the node has no window, false when the window lacks
                // keyboard focus and true when it has it; only false takes the first branch.
                bool? isKeyBoardFocusWithin = Window.GetWindow(this)?.IsKeyboardFocusWithin;

                if (isKeyBoardFocusWithin == false)
                {
                    if (_model.IsSelected && Tree != null)
                    {
                        // Without keyboard focus in the window the selection came from code, so
                        // the node becomes the anchor, takes focus through the tree and reports
                        // itself selected.
                        _model.TreeModel.AnchorNode = _model;

                        Tree.FocusNodeThrough(this);
                        Tree.NodeSelected(_model, true);
                    }
                }
                else
                {
                    // With focus in the window, the check is posted at Background priority so it
                    // runs after the current selection processing; if this node still holds focus
                    // but was deselected, keyboard focus is cleared.
                    this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(
                        delegate
                        {
                            if (_nodeBorder.IsKeyboardFocusWithin)
                            {
                                if (!_model.IsSelected)
                                    Keyboard.ClearFocus();
                            }
                        }));
                }
            }
        }

        internal PropertiesTreeNodeMain GetTreeNodeByModel(PropertiesTreeNodeModel modelToFind)
        {
            // Depth-first search over generated containers only: indexes whose container is not
            // realized yield null and are skipped, so nodes that were never generated cannot be
            // found.
            for (int i = 0; i < Items.Count; i++)
            {
                if (this.ItemContainerGenerator.ContainerFromIndex(i) is PropertiesTreeNodeMain node)
                {
                    if (modelToFind == node.DataContext)
                        return node;

                    PropertiesTreeNodeMain result = node.GetTreeNodeByModel(modelToFind);
                    if (result != null)
                        return result;
                }
            }

            return null;
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
            {
                // Delete is left alone while any of the listed cell types is being edited, so the
                // key goes to the editor instead of removing a product part.
                BoolCell boolCell = e.Source as BoolCell;

                if (boolCell?.IsEditMode == true)
                    return;

                DesignationCell desigCell = e.Source as DesignationCell;

                if (desigCell?.IsEditMode == true)
                    return;

                DigitalCell digitalCell = e.Source as DigitalCell;

                if (digitalCell?.IsEditMode == true)
                    return;

                HeaderCell headerCell = e.Source as HeaderCell;

                if (headerCell?.IsEditMode == true)
                    return;

                LinkButtonCell linkButtonCell = e.Source as LinkButtonCell;

                if (linkButtonCell?.IsEditMode == true)
                    return;

                ListCell listCell = e.Source as ListCell;

                if (listCell?.IsEditMode == true)
                    return;

                MaterialCell materialCell = e.Source as MaterialCell;

                if (materialCell?.IsEditMode == true)
                    return;

                TextCell textCell = e.Source as TextCell;

                if (textCell?.IsEditMode == true)
                    return;

                TitleCell titleCell = e.Source as TitleCell;

                if (titleCell?.IsEditMode == true)
                    return;

                // Keys coming from the children's ItemsPresenter are also ignored here, so an
                // ancestor node does not act on them again.
                if (e.Source is ItemsPresenter)
                    return;

                var _treeModel = _tree.DataContext as PropertiesTreeModel;

                // The remove command is only raised when the tree's toolbar has an item with the
                // CM_REMOVE_PRODUCTPART command and that item is currently Visible.
                bool delete = _treeModel.ToolBarItems.FirstOrDefault(x => (x as StateAwareModel).Command.WParam == MainWindowCommands.CM_REMOVE_PRODUCTPART)?.Visibility == Visibility.Visible;

                if (delete == true)
                {
                    e.Handled = true;
                    // The toolbar command event carries the tree model's ID and TreePtr, and the
                    // key is marked handled so nothing else acts on this Delete.
                    this.RaiseEvent(new PropertiesTreeToolBarEventArgs(PropertiesTree.ToolBarCommandEvent, MainWindowCommands.CM_REMOVE_PRODUCTPART,
                    _treeModel.ID, _treeModel.TreePtr));
                }

            }            
        }

        internal double HeaderHeight
        {
            get
            {
                // Before the template is applied there is no border to measure, so the header
                // height is reported as 0.
                if (_nodeBorder == null)
                    return 0;

                return _nodeBorder.ActualHeight;
            }
        }

        private PropertiesTree Tree
        {
            get
            {
                // Looked up lazily and cached in the same field that the Loaded handler fills, so
                // both paths share one reference.
                if (_tree == null)
                    _tree = GuiUtils.VisualTreeHelper.GetParent<PropertiesTree>(this, null);

                return _tree;
            }
        }
    }
}
