/*
 * TreeViewItem container for vertical tree nodes that reports selection through a bubbling
 * NodeSelected event and raises NodeMouseDoubleClick after the base double-click handling. It also
 * reshapes bring-into-view requests. UpdateModel resolves the VerticalTreeItemModel and owning
 * VerticalTree, first from OnApplyTemplate and again when IsSelected changes before they are
 * known. The expander is hooked on Loaded and unhooked on Unloaded.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using GuiElements.ApplicationModels;
using GuiElements.DocumentTree;
using GuiUtils;

namespace GuiElements.Trees
{
	internal class VerticalTreeItem : TreeViewItem
	{
		public static readonly RoutedEvent NodeSelectedEvent;
		public static readonly RoutedEvent NodeMouseDoubleClickEvent;

		public event RoutedEventHandler NodeSelected
		{
			add { this.AddHandler(NodeSelectedEvent, value); }
			remove { this.RemoveHandler(NodeSelectedEvent, value); }
		}

		public event RoutedEventHandler NodeMouseDoubleClick
		{
			add { this.AddHandler(NodeMouseDoubleClickEvent, value); }
			remove { this.RemoveHandler(NodeMouseDoubleClickEvent, value); }
		}

		public static DependencyProperty IsHighlightedProperty;

		public bool IsHighlighted
		{
			get { return Convert.ToBoolean(GetValue(IsHighlightedProperty)); }
			set { SetValue(IsHighlightedProperty, value); }
		}

		static VerticalTreeItem()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(VerticalTreeItem), new FrameworkPropertyMetadata(typeof(VerticalTreeItem)));
			NodeSelectedEvent = EventManager.RegisterRoutedEvent("NodeSelected", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(VerticalTreeItem));
			NodeMouseDoubleClickEvent = EventManager.RegisterRoutedEvent("NodeMouseDoubleClick", RoutingStrategy.Bubble, typeof(MouseButtonEventHandler), typeof(VerticalTreeItem));
			IsHighlightedProperty = DependencyProperty.Register("IsHighlighted", typeof(bool), typeof(VerticalTreeItem));
		}

		public VerticalTreeItem()
		{
			this.Loaded += VerticalTreeItem_Loaded;
			this.Unloaded += VerticalTreeItem_Unloaded;
			this.RequestBringIntoView += VerticalTreeItem_RequestBringIntoView;
		}

		protected VerticalTreeItemModel _model;
		protected VerticalTree _tree;

		private Border _railing;
		private ItemsPresenter _itemsPresenter;
		private ToggleButton _expanderButton;
		private TextBlock _headerText;

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			_railing = GetTemplateChild("PART_Railing") as Border;
			_itemsPresenter = GetTemplateChild("PART_ItemsHost") as ItemsPresenter;
			_headerText = GetTemplateChild("PART_Header") as TextBlock;
			_expanderButton = GetTemplateChild("PART_Expander") as ToggleButton;
			UpdateModel();
		}
		protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
		{
			base.OnPropertyChanged(e);

			// Containers detached from their item carry the disconnected placeholder as
			// DataContext, so their property changes raise nothing.
			if (BindingOperations.DisconnectedSource == DataContext)
				return;

			if (e.Property == IsSelectedProperty)
			{
				if (_model == null)
				{
					UpdateModel();
				}

				// Fires only while the model reports selected, so deselection raises nothing. The
				// event carries the model and the previously selected node, and requires the
				// tree's DataContext to be a BaseTreeModel.
				if (_model != null && _model.IsSelected && _tree != null && _tree.DataContext != null)
				{
					RaiseEvent(new TreeSelectionEventArgs(NodeSelectedEvent, _model, ((BaseTreeModel)_tree.DataContext).PreviouslySelectedNode, ModifierKeys.None));
				}
			}

		}
		private void VerticalTreeItem_Unloaded(object sender, RoutedEventArgs e)
		{
			if (_expanderButton != null)
			{
				_expanderButton.Click -= ExpanderButton_Click;
			}
		}

		private void VerticalTreeItem_Loaded(object sender, RoutedEventArgs e)
		{

			if (_expanderButton != null)
			{
				_expanderButton.Click += ExpanderButton_Click;
			}
		}

		private void VerticalTreeItem_RequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
		{
			// A lock set when the tree gets keyboard focus cancels exactly one request and is then
			// cleared.
			if (_tree.LockBringIntoView)
			{
				_tree.LockBringIntoView = false;
				e.Handled = true;
				return;
			}

			// When an item with children raises a request itself, PART_Railing is scrolled
			// instead, because the item's bounds span its child items. Requests from descendants
			// or the railing pass unchanged.
			if (e.OriginalSource != _railing && sender == e.OriginalSource && this.HasItems)
			{
				e.Handled = true;
				_railing.BringIntoView();
			}			
		}

		protected override DependencyObject GetContainerForItemOverride()
		{
			return new VerticalTreeItem();
		}

		// Исправление бага с передачей фокуса элементам дерева
		// Он заключается в том, что при клике на кнопку Extender фокус устанавливается корневому элементу Border
		// при этом нет реакции на KeyDown, т.е. не работают кнопки навигации и не включается свойство BringIntoView
		// Хотя у VerticalTreeItem проставляется правильное свойство IsSelected
		// Однако, работает фокус корректно, если у узла нет дочерних узлов
		// Это исправление убирает эти минусы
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

		protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
		{
			base.OnMouseDoubleClick(e);
			RaiseEvent(new RoutedEventArgs(NodeMouseDoubleClickEvent, this));
		}

		/// <summary>
		/// Root models (no ParentNode) find the VerticalTree in the visual tree. Other nodes, and a
		/// missing model, take TreeInstance from the nearest ancestor item, so the reference passes
		/// down level by level.
		/// </summary>
		private void UpdateModel()
		{
			_model = DataContext as VerticalTreeItemModel;
			if (_model != null && _model.ParentNode == null)
			{
				_tree = VisualTreeHelper.GetParent<VerticalTree>(this);
			}
			else
			{
				var root = VisualTreeHelper.GetParent<VerticalTreeItem>(this);
				if (root != null)
				{
					_tree = root.TreeInstance;
				}
			}
		}

		public VerticalTree TreeInstance
		{
			get { return _tree; }
		}
	}
}
