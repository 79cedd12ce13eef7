using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

using GuiElements.ApplicationModels;
using GuiElements.Common.Models;
using GuiElements.Common.Types;
using GuiElements.UIControls;
using GuiUtils;

namespace GuiElements.DocumentTree
{
    /// <summary>
    /// Item container of the regular document trees (feature, dependencies, shell ...). It turns
    /// mouse and keyboard input on a node into the routed events the host listens to, edits the
    /// node header in place and shows the rollback ghost of the tree on its bottom edge.
    /// Template parts: PART_Header (TextBlock), PART_HeaderEditor (TextBoxElementary),
    /// PART_HeaderHeight (FrameworkElement), PART_ErrorIndicator (FrameworkElement).
    /// </summary>
    public class RegularTreeItem : TreeViewItem
    {
        #region Routed events

        public static readonly RoutedEvent NodePreSelectedEvent = EventManager.RegisterRoutedEvent("NodePreSelected", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(RegularTreeItem));
        public static readonly RoutedEvent NodeSelectedEvent = EventManager.RegisterRoutedEvent("NodeSelected", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(RegularTreeItem));
        public static readonly RoutedEvent NodeDoubleClickEvent = EventManager.RegisterRoutedEvent("NodeDoubleClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(RegularTreeItem));
        public static readonly RoutedEvent ContextMenuInvokedEvent = EventManager.RegisterRoutedEvent("ContextMenuInvoked", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(RegularTreeItem));
        public static readonly RoutedEvent ErrorDescriptionInvokedEvent = EventManager.RegisterRoutedEvent("ErrorDescriptionInvoked", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(RegularTreeItem));
        public static readonly RoutedEvent RollbackFinGhostEvent = EventManager.RegisterRoutedEvent("RollbackFinGhost", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(RegularTreeItem));
        public static readonly RoutedEvent NodeDragStartedEvent = EventManager.RegisterRoutedEvent("NodeDragStarted", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(RegularTreeItem));
        public static readonly RoutedEvent NodeDragOverEvent = EventManager.RegisterRoutedEvent("NodeDragOver", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(RegularTreeItem));
        public static readonly RoutedEvent NodeDroppedEvent = EventManager.RegisterRoutedEvent("NodeDropped", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(RegularTreeItem));
        public static readonly RoutedEvent NodeHeaderEditedEvent = EventManager.RegisterRoutedEvent("NodeHeaderEdited", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(RegularTreeItem));
        public static readonly RoutedEvent DeleteNodeEvent = EventManager.RegisterRoutedEvent("DeleteNode", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(RegularTreeItem));
        public static readonly RoutedEvent NodeExpandedEvent = EventManager.RegisterRoutedEvent("NodeExpanded", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(RegularTreeItem));
        public static readonly RoutedEvent NodeCollapsedEvent = EventManager.RegisterRoutedEvent("NodeCollapsed", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(RegularTreeItem));
        public static readonly RoutedEvent NodeStateCommandEvent = EventManager.RegisterRoutedEvent("NodeStateCommand", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(RegularTreeItem));

        #endregion

        private const string DragDataFormat = "GuiElements.RegularTreeItem";
        private BaseTreeItem _nodeModel;
        private RegularTree _tree;
        private TextBlock _headerText;
        private TextBoxElementary _headerEditor;
        private FrameworkElement _headerHeight;
        private FrameworkElement _errorIndicator;
        private bool _isInEditHeaderMode;
        private Point? _dragTrigger;

        static RegularTreeItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RegularTreeItem), new FrameworkPropertyMetadata(typeof(RegularTreeItem)));
        }

        public RegularTreeItem()
        {
            AllowDrop = true;
        }

        /// <summary>
        /// Height of the node's own row, without its children; 0 before the template is applied.
        /// </summary>
        internal double HeaderHeight
        {
            get { return _headerHeight != null ? _headerHeight.ActualHeight : 0; }
        }

        /// <summary>
        /// Shows the tree's rollback ghost under this node (and reports it to the host) or hides it.
        /// </summary>
        internal bool IsFinGhostVisible
        {
            get { return (_nodeModel as TreeItem)?.IsFinGhostVisible == true; }
            set
            {
                if (_nodeModel is TreeItem item)
                    item.IsFinGhostVisible = value;

                if (_tree == null)
                    return;

                if (value)
                {
                    _tree.SetFinGhost(this, HeaderHeight);
                    RaiseEvent(new TreeEventArgs(RollbackFinGhostEvent, _nodeModel));
                }
                else
                    _tree.HideFinGhost();
            }
        }

        public override void OnApplyTemplate()
        {
            if (_errorIndicator != null)
                _errorIndicator.MouseDown -= ErrorIndicator_MouseDown;

            base.OnApplyTemplate();

            _headerText = GetTemplateChild("PART_Header") as TextBlock;
            _headerEditor = GetTemplateChild("PART_HeaderEditor") as TextBoxElementary;
            _headerHeight = GetTemplateChild("PART_HeaderHeight") as FrameworkElement;
            _errorIndicator = GetTemplateChild("PART_ErrorIndicator") as FrameworkElement;

            if (_errorIndicator != null)
                _errorIndicator.MouseDown += ErrorIndicator_MouseDown;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new RegularTreeItem();
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            (element as RegularTreeItem).Subscribe();
        }

        protected override void ClearContainerForItemOverride(DependencyObject element, object item)
        {
            base.ClearContainerForItemOverride(element, item);
            (element as RegularTreeItem).Unsubscribe();
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            Loaded += RegularTreeItem_Loaded;
            Unloaded += RegularTreeItem_Unloaded;
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            // A recycled container carries the disconnected sentinel; it must not be taken as a model.
            if (BindingOperations.DisconnectedSource == DataContext)
                return;

            base.OnPropertyChanged(e);

            if (e.Property == DataContextProperty)
                _nodeModel = DataContext as BaseTreeItem;
            else if (e.Property == IsSelectedProperty && IsSelected && IsLoaded && _tree != null && _nodeModel != null)
            {
                // Keyboard or programmatic selection; a mouse selection was already reported on the press.
                if (Mouse.LeftButton == MouseButtonState.Released && !_nodeModel.SuppressNodeSelectedEvent)
                    RaiseSelected(NodeSelectedEvent);
            }
        }

        protected override void OnExpanded(RoutedEventArgs e)
        {
            base.OnExpanded(e);

            BaseTreeModel treeModel = _tree?.DataContext as BaseTreeModel;
            if (treeModel == null || treeModel.EventsAllowed)
                RaiseEvent(new TreeEventArgs(NodeExpandedEvent, _nodeModel));
        }

        protected override void OnCollapsed(RoutedEventArgs e)
        {
            base.OnCollapsed(e);
            RaiseEvent(new TreeEventArgs(NodeCollapsedEvent, _nodeModel));
        }

        protected override void OnPreviewMouseDoubleClick(MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed && IsOwnHeader(e.OriginalSource))
            {
                e.Handled = true;
                RaiseEvent(new TreeEventArgs(NodeDoubleClickEvent, _nodeModel));
            }
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);

            if (!(e.Source is ItemsPresenter) && IsOwnHeader(e.OriginalSource) && _nodeModel != null)
            {
                _dragTrigger = e.GetPosition(this);
                RaiseSelected(NodePreSelectedEvent);
                RaiseSelected(NodeSelectedEvent);
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            _dragTrigger = null;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            if (_dragTrigger == null || e.LeftButton != MouseButtonState.Pressed || _isInEditHeaderMode || _nodeModel == null)
                return;

            Vector shift = e.GetPosition(this) - _dragTrigger.Value;
            if (Math.Abs(shift.X) < SystemParameters.MinimumHorizontalDragDistance && Math.Abs(shift.Y) < SystemParameters.MinimumVerticalDragDistance)
                return;

            _dragTrigger = null;
            RaiseEvent(new TreeDragEventArgs(NodeDragStartedEvent, _nodeModel, _nodeModel, null, IsCtrlPressed));
            DragDrop.DoDragDrop(this, new DataObject(DragDataFormat, _nodeModel), DragDropEffects.Move | DragDropEffects.Copy);
        }

        protected override void OnDragOver(DragEventArgs e)
        {
            base.OnDragOver(e);

            BaseTreeItem dragged = e.Data.GetData(DragDataFormat) as BaseTreeItem;
            e.Effects = DragDropEffects.None;
            if (dragged != null && _nodeModel != null && dragged != _nodeModel)
            {
                e.Effects = IsCtrlPressed ? DragDropEffects.Copy : DragDropEffects.Move;
                RaiseEvent(new TreeDragEventArgs(NodeDragOverEvent, _nodeModel, dragged, null, IsCtrlPressed));
            }
            e.Handled = true;
        }

        protected override void OnDrop(DragEventArgs e)
        {
            base.OnDrop(e);

            BaseTreeItem dragged = e.Data.GetData(DragDataFormat) as BaseTreeItem;
            if (dragged != null && _nodeModel != null && dragged != _nodeModel)
                RaiseEvent(new TreeDragEventArgs(NodeDroppedEvent, _nodeModel, dragged, null, IsCtrlPressed));
            e.Handled = true;
        }

        protected override void OnMouseRightButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseRightButtonDown(e);

            // Right click selects an unaccented node so its context menu acts on it.
            if (!(e.Source is ItemsPresenter) && IsOwnHeader(e.OriginalSource) && _nodeModel is ExplorerTreeItemModel model && !model.IsAccented)
                _nodeModel.SetIsSelected(true, false);
        }

        protected override void OnMouseRightButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseRightButtonUp(e);

            if (!(e.Source is ItemsPresenter) && IsOwnHeader(e.OriginalSource) && !_isInEditHeaderMode && _nodeModel != null)
            {
                e.Handled = true;
                _nodeModel.HeaderBeforeEdit = _nodeModel.Header;
                RaiseEvent(new TreeEventArgs(ContextMenuInvokedEvent, _nodeModel));
            }
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);

            // In a rollback tree the ghost follows the node under the mouse.
            if (_tree != null && _nodeModel is TreeItem && (_tree.DataContext as FeatureTreeModel)?.IsRollbackTree == true && IsOwnHeader(e.OriginalSource))
                IsFinGhostVisible = true;
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Delete:
                    if (_isInEditHeaderMode)
                    {
                        base.OnKeyDown(e);
                        break;
                    }
                    e.Handled = true;
                    RaiseEvent(new TreeEventArgs(DeleteNodeEvent, _nodeModel));
                    break;

                case Key.F2:
                    e.Handled = true;
                    BeginEditHeader();
                    break;

                case Key.Escape:
                    base.OnKeyDown(e);
                    if (_isInEditHeaderMode)
                    {
                        e.Handled = true;
                        EndEditHeader(false);
                    }
                    break;

                case Key.Return:
                    base.OnKeyDown(e);
                    if (_isInEditHeaderMode)
                    {
                        e.Handled = true;
                        EndEditHeader(true);
                    }
                    break;

                // Numpad + and - must not expand or collapse through the TreeViewItem.
                case Key.Add:
                case Key.Subtract:
                    break;

                default:
                    base.OnKeyDown(e);
                    break;
            }
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);

            if (_isInEditHeaderMode && _headerEditor != null && !_headerEditor.IsKeyboardFocusWithin)
                EndEditHeader(true);
        }

        /// <summary>
        /// Starts the in-place edit of the node header (F2, or the tree's edit request).
        /// </summary>
        internal void BeginEditHeader()
        {
            if (_headerEditor == null || _headerText == null || _nodeModel == null || _isInEditHeaderMode)
                return;

            _nodeModel.HeaderBeforeEdit = _nodeModel.Header;
            _headerEditor.Text = _nodeModel.Header;
            _headerText.Visibility = Visibility.Collapsed;
            _headerEditor.Visibility = Visibility.Visible;
            _headerEditor.Focus();
            _headerEditor.SelectAll();

            _isInEditHeaderMode = true;
            if (_tree != null)
                _tree.IsNodeBeingEdited = true;
        }

        private void EndEditHeader(bool save)
        {
            if (!_isInEditHeaderMode)
                return;

            _isInEditHeaderMode = false;
            if (_tree != null)
                _tree.IsNodeBeingEdited = false;
            _headerEditor.Visibility = Visibility.Collapsed;
            _headerText.Visibility = Visibility.Visible;

            // A blank name is never saved: the header before the edit comes back.
            string newHeader = _headerEditor.Text.Trim();
            if (save && !string.IsNullOrEmpty(newHeader))
            {
                _nodeModel.Header = newHeader;
                RaiseEvent(new TreeEventArgs(NodeHeaderEditedEvent, _nodeModel));
            }
            else
                _nodeModel.Header = _nodeModel.HeaderBeforeEdit;
        }

        internal void Subscribe()
        {
            Unsubscribe();
            AddHandler(GuiElements.Property.CommandExecutedEvent, new RoutedEventHandler(StateCommand_Executed));
        }

        internal void Unsubscribe()
        {
            RemoveHandler(GuiElements.Property.CommandExecutedEvent, new RoutedEventHandler(StateCommand_Executed));
        }

        /// <summary>
        /// A state toggle inside the node (StateAwareModel) ran its command: the host gets the
        /// command id for this node.
        /// </summary>
        private void StateCommand_Executed(object sender, RoutedEventArgs e)
        {
            if ((e.OriginalSource as FrameworkElement)?.DataContext is StateAwareModel state && state.Command != null
                && VisualTreeHelper.GetParent<RegularTreeItem>(e.OriginalSource as DependencyObject) == this)
            {
                e.Handled = true;
                RaiseEvent(new TreeStateEventArgs(NodeStateCommandEvent, _nodeModel, state.Command.WParam));
            }
        }

        private void ErrorIndicator_MouseDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            RaiseEvent(new TreeEventArgs(ErrorDescriptionInvokedEvent, _nodeModel));
        }

        private void RegularTreeItem_Loaded(object sender, RoutedEventArgs e)
        {
            if (_tree == null)
                _tree = VisualTreeHelper.GetParent<RegularTree>(this);

            _tree?.AddLoadedNode(this);
            Subscribe();

            if (GuiElements.GuiSettings.ProductInfo.IsTestMode && _tree != null)
                Uid = "|RegularTreeItem" + _tree.NextItemUid + "|";
        }

        private void RegularTreeItem_Unloaded(object sender, RoutedEventArgs e)
        {
            Unsubscribe();
            _tree?.RemoveLoadedNode(this);
        }

        private void RaiseSelected(RoutedEvent routedEvent)
        {
            BaseTreeModel treeModel = _tree?.DataContext as BaseTreeModel;
            BaseTreeItem previous = treeModel?.PreviouslySelectedNode;

            // A Shift selection extends from the last node picked without Shift.
            if ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift && _tree != null)
                previous = _tree.WithoutShiftSelectedNode ?? previous;
            else if (_tree != null && routedEvent == NodeSelectedEvent)
                _tree.WithoutShiftSelectedNode = _nodeModel;

            RaiseEvent(new TreeSelectionEventArgs(routedEvent, _nodeModel, previous, Keyboard.Modifiers, 0));
        }

        /// <summary>
        /// True when the element belongs to this node's own row and not to a child node.
        /// </summary>
        private bool IsOwnHeader(object originalSource)
        {
            DependencyObject element = originalSource as DependencyObject;
            return element != null && VisualTreeHelper.GetParent<RegularTreeItem>(element) == this;
        }

        private static bool IsCtrlPressed
        {
            get { return (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control; }
        }
    }
}
