/*
 * TreeViewItem container for handbook tree nodes that exposes three bubbling routed events, a
 * highlight flag and a link to the owning HandbookTree. On Loaded it takes its model from
 * DataContext, resolves the tree and hooks the expander button found by OnApplyTemplate. Unloaded
 * unhooks the button, so repeated loads do not stack handlers. Child containers are the same type,
 * so every level behaves alike.
 */
using System;
using GuiElements.ApplicationModels;
using GuiUtils;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace GuiElements.Trees
{
	internal partial class HandbookTreeItem : TreeViewItem
	{
		/// <summary>
		/// Registered in the static constructor as bubbling, so handlers on any ancestor, including
		/// the tree, receive them from nested items.
		/// </summary>
		public static readonly RoutedEvent NodeSelectedEvent;
		public static readonly RoutedEvent SelectedNodeClickedEvent;
		public static readonly RoutedEvent NodeDoubleClickEvent;

		public event RoutedEventHandler NodeSelected
		{
			add { this.AddHandler(NodeSelectedEvent, value); }
			remove { this.RemoveHandler(NodeSelectedEvent, value); }
		}

		public event RoutedEventHandler SelectedNodeClicked
		{
			add { this.AddHandler(SelectedNodeClickedEvent, value); }
			remove { this.RemoveHandler(SelectedNodeClickedEvent, value);}
		}

		public event RoutedEventHandler NodeDoubleClick
		{
			add { this.AddHandler(NodeDoubleClickEvent, value); }
			remove { this.RemoveHandler(NodeDoubleClickEvent, value); }
		}

		public static DependencyProperty IsHighlightedProperty = DependencyProperty.Register("IsHighlighted", typeof(bool), typeof(HandbookTreeItem));
		public bool IsHighlighted
		{
			get { return Convert.ToBoolean(GetValue(IsHighlightedProperty)); }
			set { SetValue(IsHighlightedProperty, value); }
		}

		static HandbookTreeItem()
		{
			NodeSelectedEvent = EventManager.RegisterRoutedEvent("NodeSelected", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(HandbookTreeItem));
			SelectedNodeClickedEvent = EventManager.RegisterRoutedEvent("SelectedNodeClicked", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(HandbookTreeItem));
			NodeDoubleClickEvent = EventManager.RegisterRoutedEvent("NodeDoubleClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(HandbookTreeItem));
		}

		public HandbookTreeItem()
		{
			InitializeComponent();
			this.Loaded += HandbookTreeItem_Loaded;
			this.Unloaded += HandbookTreeItem_Unloaded;
		}

		private HandbookTreeItemModel _model;
		private HandbookTree _tree;

		private Border _railing;
		private ItemsPresenter _itemsPresenter;
		private ToggleButton _expanderButton;
		private TextBlock _headerText;

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			// Parts are looked up by name; a missing expander leaves its field null, and the
			// hookup then skips it.
			_railing = GetTemplateChild("PART_Railing") as Border;
			_itemsPresenter = GetTemplateChild("PART_ItemsHost") as ItemsPresenter;
			_headerText = GetTemplateChild("PART_Header") as TextBlock;
			_expanderButton = GetTemplateChild("PART_Expander") as ToggleButton;
		}

		private void HandbookTreeItem_Unloaded(object sender, RoutedEventArgs e)
		{
			if (_expanderButton != null) 
			{
				_expanderButton.Click -= ExpanderButton_Click;
			}
		}

		private void HandbookTreeItem_Loaded(object sender, RoutedEventArgs e)
		{
			_model = DataContext as HandbookTreeItemModel;

			// Root-level nodes find the HandbookTree in the visual tree. Nested nodes copy the
			// reference from the nearest ancestor item, so they get only what that ancestor has
			// resolved.
			if (_model.ParentNode == null)
			{
				_tree = VisualTreeHelper.GetParent<HandbookTree>(this);
			}
			else
			{
				var root = VisualTreeHelper.GetParent<HandbookTreeItem>(this);
				if (root != null)
				{
					_tree = root.HandbookTreeInstance;
				}
			}

			// The test-mode Uid embeds the tree's ItemIndex and is skipped when no tree was found.
			if (GuiSettings.ProductInfo.IsTestMode && _tree != null) Uid = "|TreeItem" + _tree.ItemIndex + "|";

			Binding bind = new Binding("EditMode");
			bind.Source = DataContext;
			bind.Mode = BindingMode.TwoWay;

			if (_expanderButton != null)
			{
				_expanderButton.Click += ExpanderButton_Click;
			}
		}

		protected override DependencyObject GetContainerForItemOverride()
		{
			// Nested items use this type too, so they also resolve the tree and raise these
			// events.
			return new HandbookTreeItem();
		}

		// Исправление бага с передачей фокуса элементам дерева
		private void ExpanderButton_Click(object sender, RoutedEventArgs e)
		{
			// Marked handled so ancestors ignore the click; an unselected node with no child items
			// is selected through its model.
			e.Handled = true;

			if (!_model.IsSelected && Items.Count <= 0) 
			{
				_model.IsSelected = true;
			}
		}

		public HandbookTree HandbookTreeInstance
		{
			get { return _tree; }
		}
	}
}
