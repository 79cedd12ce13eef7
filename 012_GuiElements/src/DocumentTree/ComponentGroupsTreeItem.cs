/*
 * A WPF tree view item for a tree of component groups that ties each item to its owning
 * ComponentGroupsTree, turns selection changes into a bubbling NodeSelected event, and draws a
 * railing border whose top and bottom lines depend on highlight and neighbour selection.
 * OnApplyTemplate looks up the template parts, reads the model from DataContext and finds the
 * tree, then Subscribe wires the mouse handlers once everything is present. Loaded subscribes
 * again and Unloaded detaches the handlers, so an item can be unloaded and reloaded. The tree's
 * HighlightedNode is shared state: items set or clear it as their IsHighlighted changes, and a
 * selection change re-runs the railing logic on the highlighted item.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using GuiElements.ApplicationModels;
using GuiElements.Common.Models;
using GuiElements.GuiSettings;
using GuiElements.Utils;
using GuiUtils;

namespace GuiElements.DocumentTree
{
    internal partial class ComponentGroupsTreeItem : TreeViewItem
    {
        /// <summary>
        /// Bubble routing lets a handler on the tree or any ancestor receive the selection of an
        /// item at any depth.
        /// </summary>
        public static readonly RoutedEvent NodeSelectedEvent;
        /// <summary>
        /// Both properties are registered without metadata, so they default to false.
        /// </summary>
        public static readonly DependencyProperty IsHighlightedProperty;
        public static readonly DependencyProperty IsAccentedProperty;
        /// <summary>
        /// _isInitialized is true only when all five template parts were found; _isSubscribed keeps
        /// Subscribe from attaching the handlers twice and is reset on Unloaded.
        /// </summary>
        private bool _isInitialized, _isSubscribed;
        private ComponentGroupsItemModel _model;
        /// <summary>
        /// The owning tree is found by root items and copied down to nested items; it stays null
        /// when no suitable ancestor exists.
        /// </summary>
        private ComponentGroupsTree _tree;
        private Border _railing;
        private ItemsPresenter _itemsPresenter;
        private ToggleButton _expanderButton;
        private Border _itemHeader;
        private TextBlock _headerText;

        static ComponentGroupsTreeItem()
        {
            IsHighlightedProperty = DependencyProperty.Register("IsHighlighted", typeof(bool), typeof(ComponentGroupsTreeItem));
            IsAccentedProperty = DependencyProperty.Register("IsAccented", typeof(bool), typeof(ComponentGroupsTreeItem));
            NodeSelectedEvent = EventManager.RegisterRoutedEvent("NodeSelected", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ComponentGroupsTreeItem));
        }

        public ComponentGroupsTreeItem()
        {
            InitializeComponent();
            Unloaded += TreeItem_Unloaded;
            Loaded += TreeItem_Loaded;
        }

        public bool IsHighlighted
        {
            get => Convert.ToBoolean(GetValue(IsHighlightedProperty));
            set => SetValue(IsHighlightedProperty, value);
        }

        public bool IsAccented
        {
            get => Convert.ToBoolean(GetValue(IsAccentedProperty));
            set => SetValue(IsAccentedProperty, value);
        }

        public event RoutedEventHandler NodeSelected
        {
            add { AddHandler(NodeSelectedEvent, value); }
            remove { RemoveHandler(NodeSelectedEvent, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _railing = GetTemplateChild("PART_Railing") as Border;
            _itemsPresenter = GetTemplateChild("PART_ItemsHost") as ItemsPresenter;
            _itemHeader = GetTemplateChild("PART_ItemHeader") as Border;
            _headerText = GetTemplateChild("PART_Header") as TextBlock;
            _expanderButton = GetTemplateChild("PART_Expander") as ToggleButton;

            // Checked by Subscribe, so a template missing any part leaves the item with no mouse
            // handlers instead of failing on a null part.
            _isInitialized = _railing != null && _itemsPresenter != null && _itemHeader != null && _headerText != null && _expanderButton != null;
            _model = DataContext as ComponentGroupsItemModel;

            // Root models have no ParentNode and search the visual ancestors for the tree. Nested
            // items copy the parent item's _tree, which relies on the parent having applied its
            // template first.
            if (_model.ParentNode == null)
            {
                _tree = this.GetParent<ComponentGroupsTree>();
            }
            else
            {
                ComponentGroupsTreeItem parent = this.GetParent<ComponentGroupsTreeItem>();

                if (parent != null)
                {
                    _tree = parent._tree;
                }
            }
            // Subscribe does nothing while _tree is still null; TreeItem_Loaded calls it again
            // later.
            Subscribe();
        }

        /// <summary>
        /// Child containers are created as this type, so every nesting level gets the same
        /// selection and railing behaviour.
        /// </summary>
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new ComponentGroupsTreeItem();
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            // A recycled or detached container has the DisconnectedSource sentinel as its
            // DataContext, so all processing, including the base call, is skipped.
            if (BindingOperations.DisconnectedSource == DataContext)
            {
                // the item container has been disconnected from its data item
                return;
            }
            base.OnPropertyChanged(e);
            if (e.Property == IsSelectedProperty)
            {
                if (IsLoaded && _tree != null)
                {
                    // The event is raised only for a selection, not a deselection, and only when
                    // the model does not ask to suppress it. It carries the tree model's
                    // PreviouslySelectedNode.
                    if (_model.IsSelected && _tree.DataContext != null && !_model.SuppressNodeSelectedEvent)
                    {
                        // Shift is tested before Control, so Shift+Ctrl is reported as Shift.
                        if ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
                        {
                            RaiseEvent(new TreeSelectionEventArgs(NodeSelectedEvent, _model, ((BaseTreeModel)_tree.DataContext).PreviouslySelectedNode, ModifierKeys.Shift));
                        }
                        else if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
                        {
                            RaiseEvent(new TreeSelectionEventArgs(NodeSelectedEvent, _model, ((BaseTreeModel)_tree.DataContext).PreviouslySelectedNode, ModifierKeys.Control));
                        }
                        else
                        {
                            RaiseEvent(new TreeSelectionEventArgs(NodeSelectedEvent, _model, ((BaseTreeModel)_tree.DataContext).PreviouslySelectedNode, ModifierKeys.None));
                        }

                    }
                    // This runs for both selection and deselection, passing true so the
                    // highlighted item's railing is refreshed as well.
                    DetermineRailing(true);
                    return;
                }
            }
            else if (e.Property == IsHighlightedProperty)
            {
                if (IsLoaded && _tree != null)
                {
                    if (IsHighlighted)
                    {
                        // Clearing sets HighlightedNode to null even if another item has set
                        // itself in the meantime.
                        _tree.HighlightedNode = this;
                    }
                    else
                    {
                        _tree.HighlightedNode = null;
                    }
                    DetermineRailing(false);
                }
                
            }
        }

        private void Undock()
        {
           
        }

        /// <summary>
        /// A highlighted item normally gets lines above and below (0,1,0,1). The top line is
        /// dropped (0,0,0,1) when the row directly above is already drawn as selected, so two lines
        /// do not stack. Example: root items [A, B], B highlighted and A selected gives index 1,
        /// Items[0].IsSelected is true, so only the bottom line is drawn.
        /// </summary>
        private void DetermineRailing(bool checkOnHighlighted)
        {
            if (_railing == null)
            {
                return;
            }
            if (IsHighlighted)
            {
                // A selected item keeps both lines, whatever its neighbours are.
                if (_model.IsSelected)
                {
                    _railing.BorderThickness = new Thickness(0, 1, 0, 1);
                }
                else if (_model.ParentNode == null)
                {
                    BaseTreeModel root = _tree.DataContext as BaseTreeModel;
                    // The first root item (index 0) has nothing above it and keeps both lines.
                    int index = root.Items.IndexOf(_model);

                    if (index > 0)
                    {
                        if (root.Items[index - 1].IsSelected)
                        {
                            _railing.BorderThickness = new Thickness(0, 0, 0, 1);
                        }
                        else
                        {
                            _railing.BorderThickness = new Thickness(0, 1, 0, 1);
                        }
                    }
                    else
                    {
                        _railing.BorderThickness = new Thickness(0, 1, 0, 1);
                    }
                }
                else
                {
                    int index = _model.ParentNode.Items.IndexOf(_model);

                    if (index > 0)
                    {
                        // The previous sibling's row is treated as the one directly above only
                        // when it is selected and collapsed, or when its
                        // IsLastChildSelectionVisible flag is set.
                        if ((_model.ParentNode.Items[index - 1].IsSelected && !_model.ParentNode.Items[index - 1].IsExpanded) || _model.ParentNode.Items[index - 1].IsLastChildSelectionVisible)
                        {
                            _railing.BorderThickness = new Thickness(0, 0, 0, 1);
                        }
                        else
                        {
                            _railing.BorderThickness = new Thickness(0, 1, 0, 1);
                        }
                    }
                    else
                    {
                        // A first child sits directly under its parent's header, so the parent's
                        // selection decides the top line.
                        if (_model.ParentNode.IsSelected)
                        {
                            _railing.BorderThickness = new Thickness(0, 0, 0, 1);
                        }
                        else
                        {
                            _railing.BorderThickness = new Thickness(0, 1, 0, 1);
                        }
                    }
                }
            }
            else
            {
                // ClearValue falls back to the template or style thickness instead of forcing a
                // local zero.
                _railing.ClearValue(BorderThicknessProperty);

                // After a selection change, the highlighted item's neighbour may have changed, so
                // its railing is recomputed. Passing false there stops the recursion after one
                // level.
                if (checkOnHighlighted && _tree.HighlightedNode != null)
                {
                    _tree.HighlightedNode.DetermineRailing(false);
                }
            }
        }

        private void Subscribe()
        {
            // All three references must be set, because the handlers use _model, _tree and the
            // template parts.
            if (_isInitialized && _model != null && _tree != null && !_isSubscribed)
            {
                _isSubscribed = true;
                _expanderButton.Click += ExpanderButton_Click;
                _expanderButton.MouseRightButtonDown += TreeItem_MouseRightButtonDown;
                _expanderButton.MouseRightButtonUp += TreeItem_MouseRightButtonUp;
                _itemHeader.MouseRightButtonDown += TreeItem_MouseRightButtonDown;
                _itemHeader.MouseRightButtonUp += TreeItem_MouseRightButtonUp;
                _itemHeader.MouseLeftButtonDown += ItemHeader_MouseLeftButtonDown;
                _itemHeader.MouseEnter += ItemHeader_MouseEnter;
                _itemHeader.MouseLeave += ItemHeader_MouseLeave;
                _expanderButton.MouseEnter += ItemHeader_MouseEnter;
                _expanderButton.MouseLeave += ItemHeader_MouseLeave;
                // Removing before adding leaves a single tooltip handler when TreeItem_Loaded has
                // already attached one.
                ToolTipOpening -= Node_ToolTipOpening;
                ToolTipOpening += Node_ToolTipOpening;
            }
        }

        /// <summary>
        /// Detaches everything that Subscribe attached and clears the flag, so the next Loaded can
        /// subscribe again.
        /// </summary>
        private void TreeItem_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_expanderButton != null)
            {
                _expanderButton.Click -= ExpanderButton_Click;
                _expanderButton.MouseRightButtonDown -= TreeItem_MouseRightButtonDown;
                _expanderButton.MouseRightButtonUp -= TreeItem_MouseRightButtonUp;
                _expanderButton.MouseEnter -= ItemHeader_MouseEnter;
                _expanderButton.MouseLeave -= ItemHeader_MouseLeave;
            }

            if (_itemHeader != null)
            {
                _itemHeader.MouseRightButtonDown -= TreeItem_MouseRightButtonDown;
                _itemHeader.MouseRightButtonUp -= TreeItem_MouseRightButtonUp;
                _itemHeader.MouseLeftButtonDown -= ItemHeader_MouseLeftButtonDown;
                _itemHeader.MouseEnter -= ItemHeader_MouseEnter;
                _itemHeader.MouseLeave -= ItemHeader_MouseLeave;
            }
            ToolTipOpening -= Node_ToolTipOpening;
            _isSubscribed = false;
        }

        private void TreeItem_Loaded(object sender, RoutedEventArgs e)
        {
            ToolTipOpening += Node_ToolTipOpening;
            Subscribe();
            if (ProductInfo.IsTestMode)
            {
                // The tree's LastItemIndex is post-incremented. For example, a value of 3 gives
                // the Uid "|ComponentGroupsTreeItem3|" and leaves 4 for the next loaded item.
                Uid = string.Format("|ComponentGroupsTreeItem{0}|", _tree.LastItemIndex++);
            }
        }

        private void ItemHeader_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Marking the event handled stops the base TreeViewItem click handling, so selection
            // goes only through the model. Accented or already selected models are left as they
            // are.
            e.Handled = true;
            if (!_model.IsAccented && !_model.IsSelected)
            {
                _model.SetIsSelected(true, false);
            }
        }

        private void ItemHeader_MouseEnter(object sender, MouseEventArgs e)
        {
            if (!ToolTipService.GetIsEnabled(this))
            {
                // The tooltip is enabled only when the header text is clipped. The text's right
                // edge is mapped into tree coordinates and compared with the tree width. Example:
                // an edge at x=240 in a tree 200 wide enables it.
                if (_headerText.TransformToAncestor(_tree).Transform(new Point(_headerText.ActualWidth, 0)).X > _tree.ActualWidth)
                {
                    ToolTipService.SetIsEnabled(this, true);
                }
            }
        }

        private void Node_ToolTipOpening(object sender, ToolTipEventArgs e)
        {
            // Handling the event cancels the tooltip when IsMouseOverThis reports false for the
            // sender.
            if (!((FrameworkElement)sender).IsMouseOverThis())
            {
                e.Handled = true;
            }
        }

        private void ItemHeader_MouseLeave(object sender, MouseEventArgs e)
        {
            // Disabling the tooltip on leave means ItemHeader_MouseEnter measures the clipping
            // again on the next hover.
            ToolTipService.SetIsEnabled(this, false);
        }

        private void ExpanderButton_Click(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            // A click on the expander of an item with no children selects it. When the item has
            // children, the click only toggles expansion.
            if (!_model.IsSelected && Items.Count <= 0)
            {
                _model.SetIsSelected(true, false);
            }
        }

        private void TreeItem_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A right press selects the item, unless its model is accented, which happens before
            // any context menu would open.
            if (!_model.IsAccented)
            {
                _model.SetIsSelected(true, false);
            }
        }

        private void TreeItem_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
        }
    }
}
