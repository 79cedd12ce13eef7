/*
 * Serves as the container for each SimpleTreeItemModel in a SimpleTree, resolving on Loaded which
 * tree owns it and forwarding its model's selection to that tree's NodeSelected. Root items look
 * the tree up among their visual ancestors, while child items take it from their parent item,
 * which must have resolved it first. Template parts are captured in OnApplyTemplate, and the
 * expander's click handler is attached on Loaded and removed on Unloaded. Bring-into-view requests
 * consult the tree's LockBringIntoView flag and are redirected to the PART_Railing border for
 * items with children.
 */
using GuiElements.ApplicationModels;
using GuiUtils;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace GuiElements.Trees
{
	public class SimpleTreeItem : TreeViewItem
    {
        #region ctors and events
        /// <summary>
        /// Registered with Bubble routing, so handlers on any ancestor, including the tree, receive
        /// these events.
        /// </summary>
        public static readonly RoutedEvent NodeSelectedEvent;
        public event RoutedEventHandler NodeSelected
		{
            add { AddHandler(NodeSelectedEvent, value); }
            remove { RemoveHandler(NodeSelectedEvent, value); }
		}


		public static readonly RoutedEvent SelectedNodeClickedEvent;
        public event RoutedEventHandler SelectedNodeClicked
        {
            add { AddHandler(SelectedNodeClickedEvent, value); }
            remove { RemoveHandler(SelectedNodeClickedEvent, value); }
        }

        public static readonly RoutedEvent NodeDoubleClickEvent;
        public event RoutedEventHandler NodeDoubleClick
        {
            add { AddHandler(NodeDoubleClickEvent, value); }
            remove { RemoveHandler(NodeDoubleClickEvent, value); }
        }

        static SimpleTreeItem()
        {
          DefaultStyleKeyProperty.OverrideMetadata(typeof(SimpleTreeItem), new FrameworkPropertyMetadata(typeof(SimpleTreeItem)));
          NodeSelectedEvent = EventManager.RegisterRoutedEvent("NodeSelected", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SimpleTreeItem));
          SelectedNodeClickedEvent = EventManager.RegisterRoutedEvent("SelectedNodeClicked", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SimpleTreeItem));
          NodeDoubleClickEvent = EventManager.RegisterRoutedEvent("NodeDoubleClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SimpleTreeItem));

          IsHighlightedProperty = DependencyProperty.Register("IsHighlighted", typeof(bool), typeof(SimpleTreeItem));
          IsAccentedProperty = DependencyProperty.Register("IsAccented", typeof(bool), typeof(SimpleTreeItem));
      }

        /// <summary>
        /// Initializes a new instance of the <see cref="SimpleTreeItem"/> class.
        /// </summary>
        public SimpleTreeItem()
            : base()
        {
            this.Loaded += new RoutedEventHandler(SimpleTreeItem_Loaded);
            this.Unloaded += new RoutedEventHandler(SimpleTreeItem_Unloaded);
            this.RequestBringIntoView += new RequestBringIntoViewEventHandler(SimpleTreeItem_RequestBringIntoView);
		}

        #endregion

        #region public methods
        #region overrides
		public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _railing = this.GetTemplateChild("PART_Railing") as Border;
            _itemsPresenter = this.GetTemplateChild("PART_ItemsHost") as ItemsPresenter;
            _headerText = this.GetTemplateChild("PART_Header") as TextBlock;
            _expanderButton = this.GetTemplateChild("PART_Expander") as ToggleButton;
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            // Both branches act only after Loaded; before that, SimpleTreeItem_Loaded resolves the
            // model and tree itself.
            if(IsLoaded == true)
            {
                if (e.Property == FrameworkElement.DataContextProperty)
                {
                    // A new DataContext re-resolves the owning tree; if the lookup fails, _tree
                    // keeps its earlier value, while _model becomes null for a
                    // non-SimpleTreeItemModel context.
                    _model = DataContext as SimpleTreeItemModel;
                    if (_model != null)
                    {
                        if (_model.ParentNode == null)
                        {
                            _tree = VisualTreeHelper.GetParent<SimpleTree>(this);
                        }
                        else
                        {
                            SimpleTreeItem parent = VisualTreeHelper.GetParent<SimpleTreeItem>(this);
                            if (parent != null)
                            {
                                _tree = parent.SimpleTreeInstance;
                            }
                        }
                    }
                }
                else if (e.Property == TreeViewItem.IsSelectedProperty)
                {
                    // Forwards only when the model reports selected and the tree has a
                    // DataContext; SimpleTree.NodeSelected then updates the accented set.
                    // Deselection is not forwarded.
                    if (_model != null && _tree != null)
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

        }

        protected override void OnGotFocus(RoutedEventArgs e)
        {
            base.OnGotFocus(e);
            // The request goes through SimpleTreeItem_RequestBringIntoView, so it is subject to
            // the tree's lock and may be swallowed when keyboard focus has just entered the tree.
            this.BringIntoView();
        }
        #endregion

        private void SimpleTreeItem_Unloaded(object sender, RoutedEventArgs e)
        {
            // Removes the handler attached in Loaded, so load and unload cycles keep a single
            // subscription; a new delegate matches because delegates compare by target and method.
            if (_expanderButton != null)
            {
                _expanderButton.Click -= new RoutedEventHandler(ExpanderButton_Click);
            }
        }

        private void SimpleTreeItem_Loaded(object sender, RoutedEventArgs e)
        {
            // Same resolution as the DataContext branch of OnPropertyChanged, done here because
            // that branch ignores changes made before loading.
            _model = DataContext as SimpleTreeItemModel;
            if (_model != null)
            {
                if(_model.ParentNode == null)
                {
                    _tree = VisualTreeHelper.GetParent<SimpleTree>(this);
                }
                else
                {
                    SimpleTreeItem parent = VisualTreeHelper.GetParent<SimpleTreeItem>(this);
                    if( parent != null)
                    {
                        _tree = parent.SimpleTreeInstance;
                    }
                }
            }

            if (GuiElements.GuiSettings.ProductInfo.IsTestMode && _tree != null)
            {
                // ItemIndex increments on each read, so items get "|TreeItem0|", "|TreeItem1|" and
                // so on in the order they load with a known tree, and a reloaded item takes a new
                // number.
                this.Uid = "|TreeItem" + _tree.ItemIndex.ToString() + "|";
            }

            Binding bind = new Binding("EditMode");
            bind.Source = DataContext;
            bind.Mode = BindingMode.TwoWay;

            if (_expanderButton != null)
            {
                _expanderButton.Click += new RoutedEventHandler(ExpanderButton_Click);
            }
        }

        private void SimpleTreeItem_RequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {
            // _tree is null until Loaded has found it; the first request after keyboard focus enters
            // the tree is swallowed once, and the lock then clears.
            if(_tree != null && _tree.LockBringIntoView == true)
            {
                _tree.LockBringIntoView = false;
                e.Handled = true;
                return;
            }

            // A request raised by this item itself, when it has children, is redirected to
            // PART_Railing, so the scroll target is that border instead of the item with its
            // expanded subtree. The railing's own request comes back with OriginalSource equal to
            // _railing and passes on up unhandled.
            if (e.OriginalSource != _railing)
            {
                if (sender == e.OriginalSource && this.HasItems)
                {
                    e.Handled = true;
                    _railing.BringIntoView();
                }
            }
        }

        #endregion

        #region protected methods
        protected override DependencyObject GetContainerForItemOverride()
        {
            // Nested containers are SimpleTreeItem too, so children can take the tree from their
            // parent item.
            return new SimpleTreeItem();
        }
        #endregion

        private void ExpanderButton_Click(object sender, RoutedEventArgs e)
        {
            // The click is kept from bubbling to ancestor items; for a leaf item, an unselected
            // model becomes selected.
            e.Handled = true;

            if (!_model.IsSelected)
            {
                if (this.Items.Count <= 0)
                {
                    _model.IsSelected = true;
                }
            }
        }

        #region properties
        /// <summary>
        /// Plain bool dependency properties with default false and no change callbacks, so setting
        /// them only affects bindings and triggers.
        /// </summary>
        public static DependencyProperty IsHighlightedProperty;
        public bool IsHighlighted
		{
            get { return System.Convert.ToBoolean(GetValue(IsHighlightedProperty)); }
            set { SetValue(IsHighlightedProperty, value); }
        }


        public static readonly DependencyProperty IsAccentedProperty;
        public bool IsAccented
		{
            get { return System.Convert.ToBoolean(GetValue(IsAccentedProperty)); }
            set { SetValue(IsAccentedProperty, value); }
        }

        /// <summary>
        /// Null until Loaded or a later DataContext change resolves the tree; child items read this
        /// from their parent.
        /// </summary>
        public SimpleTree SimpleTreeInstance
        {
            get { return _tree; }
        }

        #endregion

        #region members
        /// <summary>
        /// _model is used by ExpanderButton_Click without a null check, so an expander click relies
        /// on a SimpleTreeItemModel DataContext.
        /// </summary>
        private SimpleTreeItemModel _model;
        private SimpleTree _tree;
        private Border _railing;
        private ItemsPresenter _itemsPresenter;
        private ToggleButton _expanderButton;
        private TextBlock _headerText;
        #endregion
    }
}
