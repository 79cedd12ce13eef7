/*
 * Provides a tree view item with a check box in its template that, once loaded, attaches to the
 * CheckBoxTree that owns it and forwards selection of its CheckBoxTreeItemModel to that tree. Root
 * nodes find the tree among their visual ancestors, while child nodes take it from their parent
 * item, so a child only finds the tree if its parent item already has. Template parts are captured
 * in OnApplyTemplate, and their click handlers are wired on Loaded and removed on Unloaded. Check
 * box clicks bubble out as CheckBoxClicked, and bring-into-view requests pass through the tree's
 * LockBringIntoView flag and the PART_Railing border.
 */
using GuiElements.ApplicationModels;
using GuiUtils;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;

namespace GuiElements.Trees
{
    public class CheckBoxTreeItem : TreeViewItem
    {
        public static readonly RoutedEvent CheckBoxClickedEvent;
        public event RoutedEventHandler CheckBoxClicked
        {
            add { AddHandler(CheckBoxClickedEvent, value); }
            remove { RemoveHandler(CheckBoxClickedEvent, value); }
        }

        public static readonly RoutedEvent NodeSelectedEvent;
        public event RoutedEventHandler NodeSelected
        {
            add { AddHandler(NodeSelectedEvent, value); }
            remove { RemoveHandler(NodeSelectedEvent, value); }
        }

        public static readonly DependencyProperty IsAccentedProperty;
        public bool IsAccented
        {
            get { return Convert.ToBoolean(GetValue(IsAccentedProperty)); }
            set { SetValue(IsAccentedProperty, value); }
        }

        static CheckBoxTreeItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CheckBoxTreeItem), new FrameworkPropertyMetadata(typeof(CheckBoxTreeItem)));
            // The routed name registered here is "NodeCheckBoxClicked", which is the name XAML and
            // event tooling see, while code subscribes through the CheckBoxClicked wrapper; the
            // event bubbles up through ancestor items to the tree.
            CheckBoxClickedEvent = EventManager.RegisterRoutedEvent("NodeCheckBoxClicked", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(CheckBoxTreeItem));
            NodeSelectedEvent = EventManager.RegisterRoutedEvent("NodeSelected", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(CheckBoxTreeItem));

            IsAccentedProperty = DependencyProperty.Register("IsAccented", typeof(bool), typeof(CheckBoxTreeItem));
        }

        public CheckBoxTreeItem() : base()
        {
            this.Loaded += new RoutedEventHandler(CheckBoxTreeItem_Loaded);
            this.Unloaded += new RoutedEventHandler(CheckBoxTreeItem_Unloaded);
            this.RequestBringIntoView += new RequestBringIntoViewEventHandler(CheckBoxTreeItem_RequestBringIntoView);
		}

        /// <summary>
        /// Null until Loaded or a later DataContext change has resolved the owning tree; child
        /// items read it from their parent.
        /// </summary>
        public CheckBoxTree CheckBoxTreeInstance
        {
            get { return _tree; }
        }

		public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _railing = this.GetTemplateChild("PART_Railing") as Border;
            _itemsPresenter = this.GetTemplateChild("PART_ItemsHost") as ItemsPresenter;
            _itemCheckBox = this.GetTemplateChild("PART_ItemCheckBox") as System.Windows.Controls.CheckBox;
            _headerText = this.GetTemplateChild("PART_Header") as TextBlock;
            _expanderButton = this.GetTemplateChild("PART_Expander") as ToggleButton;
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            // When a container is detached from its item, WPF sets DataContext to
            // BindingOperations.DisconnectedSource; returning here keeps that sentinel from being
            // cast as a model or triggering selection forwarding.
            if (BindingOperations.DisconnectedSource == DataContext)
            {
                return;
            }

            // Before Loaded, the owning tree is resolved by CheckBoxTreeItem_Loaded instead; after
            // it, a new DataContext re-runs the same lookup. If the lookup fails, _tree keeps its
            // previous value, while _model becomes null for a non-CheckBoxTreeItemModel context.
            if (IsLoaded && e.Property == FrameworkElement.DataContextProperty)
            {
                _model = DataContext as CheckBoxTreeItemModel;
                if (_model != null)
                {
                    if (_model.ParentNode == null)
                    {
                        _tree = VisualTreeHelper.GetParent<CheckBoxTree>(this);
                    }
                    else
                    {
                        // A child node takes the tree from the nearest parent item, which is set
                        // only if that parent has itself resolved it.
                        CheckBoxTreeItem parent = VisualTreeHelper.GetParent<CheckBoxTreeItem>(this);
                        if (parent != null)
                        {
                            _tree = parent.CheckBoxTreeInstance;
                        }
                    }
                }
            }

            // Selection is forwarded only for a selected model, checked on the model rather than
            // on the container, and only when the tree already has a DataContext; deselection is
            // not forwarded.
            if (e.Property == TreeViewItem.IsSelectedProperty)
            {
                if (IsLoaded && _model != null && _tree != null)
                {
                    if (_model.IsSelected)
                    {
                        if (_tree.DataContext != null)
                        {
                            _tree.NodeSelected(_model);
                        }
                    }
                }
            }
        }

        protected override void OnGotFocus(RoutedEventArgs e)
        {
            base.OnGotFocus(e);
            // The scroll request passes through CheckBoxTreeItem_RequestBringIntoView, where the
            // tree's lock or the railing redirect may apply.
            this.BringIntoView();
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            // Applies only when this item itself, not a child element, has focus: checked becomes
            // unchecked, unchecked becomes checked, and the indeterminate state (null) becomes
            // unchecked. Setting IsChecked from code does not raise the check box's Click, so
            // ItemCheckBox_Click and CheckBoxClicked do not run on this path.
            if (e.Key == System.Windows.Input.Key.Space && this.IsFocused == true)
            {
                _itemCheckBox.IsChecked = _itemCheckBox.IsChecked.HasValue ? !_itemCheckBox.IsChecked : false;
                e.Handled = true;
            }
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            // Child containers are CheckBoxTreeItem too, so nested nodes get the same behaviour
            // and can take the tree from their parent item.
            return new CheckBoxTreeItem();
        }

        private void CheckBoxTreeItem_Unloaded(object sender, RoutedEventArgs e)
        {
            // Handlers are removed here and added again in Loaded, so an item that is unloaded and
            // reloaded keeps one subscription per part; removing with a new delegate works because
            // delegates compare by target and method.
            if (_expanderButton != null)
            {
                _expanderButton.Click -= new RoutedEventHandler(ExpanderButton_Click);
            }
            if (_itemCheckBox != null)
            {
                _itemCheckBox.Click -= new RoutedEventHandler(ItemCheckBox_Click);
            }

        }

        private void CheckBoxTreeItem_Loaded(object sender, RoutedEventArgs e)
        {
            // Resolves the model and owning tree the same way OnPropertyChanged does, because that
            // method ignores DataContext changes made before loading.
            _model = DataContext as CheckBoxTreeItemModel;
            if (_model != null)
            {
                if (_model.ParentNode == null)
                {
                    _tree = VisualTreeHelper.GetParent<CheckBoxTree>(this);
                }
                else
                {
                    CheckBoxTreeItem parent = VisualTreeHelper.GetParent<CheckBoxTreeItem>(this);
                    if (parent != null)
                    {
                        _tree = parent.CheckBoxTreeInstance;
                    }
                }
            }

            Binding bind = new Binding("EditMode");
            bind.Source = DataContext;
            bind.Mode = BindingMode.TwoWay;

            if (_expanderButton != null)
            {
                _expanderButton.Click += new RoutedEventHandler(ExpanderButton_Click);
            }
            if (_itemCheckBox != null)
            {
                _itemCheckBox.Click += new RoutedEventHandler(ItemCheckBox_Click);
            }

            // In test mode, each loaded item with a known tree gets a Uid built from the tree's
            // NextUid, wrapped in vertical bars.
            if (GuiSettings.ProductInfo.IsTestMode && _tree != null)
            {
                this.Uid = "|CheckBoxTreeItem" + _tree.NextUid() + "|";
            }
        }

        /// <summary>
        /// _tree is null until Loaded has found the owning tree; a request before that is not
        /// swallowed.
        /// </summary>
        private void CheckBoxTreeItem_RequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {
            // When the tree has set the lock, the first request that reaches any of its items is
            // swallowed and the flag is cleared, so exactly one scroll is suppressed.
            if (_tree != null && _tree.LockBringIntoView == true)
            {
                _tree.LockBringIntoView = false;
                e.Handled = true;
                return;
            }

            // A request raised by this item itself, when it has children, is redirected to
            // PART_Railing, so the scroll target is that border rather than the whole item with
            // its expanded children. The railing's own request bubbles back here with
            // OriginalSource equal to _railing and is let through, which keeps the redirect from
            // repeating.
            if (e.OriginalSource != _railing)
            {
                if (sender == e.OriginalSource && this.HasItems)
                {
                    e.Handled = true;
                    _railing.BringIntoView();
                }
            }
        }

        private void ExpanderButton_Click(object sender, RoutedEventArgs e)
        {
            // The click is marked handled so it does not bubble to ancestor items; for a leaf (no
            // items), an unselected node is selected by the expander click.
            e.Handled = true;

            if (!_model.IsSelected)
            {
                if (this.Items.Count <= 0)
                {
                    _model.IsSelected = true;
                }
            }
        }

        private void ItemCheckBox_Click(object sender, RoutedEventArgs e)
        {
            // Selects the node first, then raises CheckBoxClicked carrying the model and the check
            // box's new IsChecked value (null when indeterminate).
            _model.IsSelected = true;
            RaiseEvent(new TreeNodeCheckBoxEventArgs(CheckBoxClickedEvent, _model, (sender as System.Windows.Controls.CheckBox).IsChecked));
        }

        /// <summary>
        /// _model and _tree stay null until Loaded or a DataContext change resolves them; the click
        /// handlers use _model without a check, so they rely on a CheckBoxTreeItemModel
        /// DataContext.
        /// </summary>
        private CheckBoxTreeItemModel _model;
        private CheckBoxTree _tree;
        private Border _railing;
        private ItemsPresenter _itemsPresenter;
        private ToggleButton _expanderButton;
        private System.Windows.Controls.CheckBox _itemCheckBox;
        private TextBlock _headerText;
    }
}
