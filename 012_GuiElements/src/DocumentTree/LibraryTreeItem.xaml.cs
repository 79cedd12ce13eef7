/*
 * Renders LibraryNodeModel nodes as tree items. OnApplyTemplate resolves the named template parts
 * and finds the owning LibraryTree: root items search the visual ancestors, and nested items copy
 * their parent item's tree. OnPropertyChanged caches the model from DataContext and turns
 * selection and highlight changes into bubbling routed events and railing border updates. Loaded
 * registers the item with the tree and wires mouse and tooltip handlers; Unloaded and container
 * clearing remove them. A drag hands the node to a roaming window guarded by the shared
 * FeedbackDrag lock.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;

using GuiUtils;

using GuiElements.ApplicationModels;
using GuiElements.Common;
using GuiElements.Common.Models;
using GuiElements.Common.Types;
using GuiElements.Localization.Provider;
using GuiElements.Properties;

namespace GuiElements.DocumentTree
{
	/// <summary>
	/// Interaction logic for LibraryTreeItem.xaml
	/// </summary>
	internal partial class LibraryTreeItem : TreeViewItem
	{
		/// <summary>
		/// This is true only when all five template parts were found. Subscribe does nothing while
		/// it is false.
		/// </summary>
		private bool _isInitialized;
		/// <summary>
		/// Taken from DataContext on each DataContext change. It is null when the context is not a
		/// LibraryNodeModel, and OnApplyTemplate dereferences it, so the context must be set before
		/// the template is applied.
		/// </summary>
		private LibraryNodeModel _model;
		/// <summary>
		/// Root items find the LibraryTree among their visual ancestors, and nested items copy it
		/// from the parent LibraryTreeItem. If it stays null, selection and highlight changes are
		/// ignored and Subscribe does nothing.
		/// </summary>
		private LibraryTree _tree;

		private Border _railing;
		private ItemsPresenter _itemsPresenter;
		private ToggleButton _expanderButton;
		private Grid _itemHeader;
		private TextBlock _headerText;

		/// <summary>
		/// Dependency property for IsHighlighted flag
		/// </summary>
		public static readonly DependencyProperty IsHighlightedProperty = DependencyProperty.Register("IsHighlighted", typeof(Boolean), typeof(LibraryTreeItem));
		/// <summary>
		/// A change is handled in OnPropertyChanged: it updates the tree's HighlightedNode and
		/// recomputes this item's railing.
		/// </summary>
		public Boolean IsHighlighted
		{
			get { return (Boolean)GetValue(IsHighlightedProperty); }
			set { SetValue(IsHighlightedProperty, value); }
		}

		/// <summary>
		/// Dependency property for IsAccented flag
		/// </summary>
		public static readonly DependencyProperty IsAccentedProperty = DependencyProperty.Register("IsAccented", typeof(Boolean), typeof(LibraryTreeItem));
		public Boolean IsAccented
		{
			get { return (Boolean)GetValue(IsAccentedProperty); }
			set { SetValue(IsAccentedProperty, value); }
		}

		/// <summary>
		/// Node Selected Event
		/// </summary>
		public static readonly RoutedEvent NodeSelectedEvent = EventManager.RegisterRoutedEvent("NodeSelected",
		                                                                                        RoutingStrategy.Bubble,
		                                                                                        typeof(RoutedEventHandler),
		                                                                                        typeof(LibraryTreeItem));
		/// <summary>
		/// The event bubbles, so the LibraryTree or any ancestor can handle it. It is raised when a
		/// loaded item's model becomes selected, and it carries the previously selected node and
		/// the modifier key held.
		/// </summary>
		public event RoutedEventHandler NodeSelected
		{
			add { AddHandler(NodeSelectedEvent, value); }
			 remove { RemoveHandler(NodeSelectedEvent, value); }
		}

		/// <summary>
		/// Node Double Click Event
		/// </summary>
		public static readonly RoutedEvent NodeDoubleClickEvent = EventManager.RegisterRoutedEvent("NodeDoubleClick",
												                                                    RoutingStrategy.Bubble,
																								    typeof(RoutedEventHandler),
																								    typeof(LibraryTreeItem));
		/// <summary>
		/// Raised only from OnPreviewMouseDoubleClick, and only for a left-button double click over
		/// the header grid.
		/// </summary>
		public event RoutedEventHandler NodeDoubleClick
		{
			add { AddHandler(NodeDoubleClickEvent, value); }
			remove { RemoveHandler(NodeDoubleClickEvent, value); }
		}

		/// <summary>
		/// Node Drag Started Event
		/// </summary>
		public static readonly RoutedEvent NodeDragStartedEvent = EventManager.RegisterRoutedEvent("NodeDragStarted",
																                                   RoutingStrategy.Bubble,
																								   typeof(RoutedEventHandler),
																								   typeof(LibraryTreeItem));
		/// <summary>
		/// Raised from the header mouse-move handler once the pointer moves past the drag threshold
		/// while the left button is held on this node.
		/// </summary>
		public event RoutedEventHandler NodeDragStarted
		{
			add { AddHandler(NodeDragStartedEvent, value); }
			remove { RemoveHandler(NodeDragStartedEvent, value); }
		}

		/// <summary>
		/// Node Drag Over Event
		/// </summary>
		public static readonly RoutedEvent NodeDragOverEvent = EventManager.RegisterRoutedEvent("NodeDragOver",
		                                                                                        RoutingStrategy.Bubble,
																								typeof(RoutedEventHandler),
																								typeof(LibraryTreeItem));
		public event RoutedEventHandler NodeDragOver
		{
			add { AddHandler(NodeDragOverEvent, value); }
			remove { RemoveHandler(NodeDragOverEvent, value); }
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public LibraryTreeItem()
		{
			InitializeComponent();
			// The drag threshold comes from a resource that must exist and be a double.
			// FindResource throws when the key is missing.
			dragTriggerTreshold = (double)FindResource("DragTriggerTreshold");
			// Loaded registers the item with the tree and subscribes; Unloaded undoes both.
			Unloaded += LibraryTreeItem_Unloaded;
			Loaded += LibraryTreeItem_Loaded;
		}

		/// <summary>
		/// Carry out visual tree management only at the mement if visual tree is ready so we can find necessary elements by name
		/// </summary>
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			_railing = GetTemplateChild("PART_Railing") as Border;
			_itemsPresenter = GetTemplateChild("PART_ItemsHost") as ItemsPresenter;
			_itemHeader = GetTemplateChild("PART_ItemHeader") as Grid;
			_headerText = GetTemplateChild("PART_Header") as TextBlock;
			_expanderButton = GetTemplateChild("PART_Expander") as ToggleButton;
			// If any part is missing, the item still displays, but Subscribe never wires the mouse
			// handlers.
			_isInitialized = _railing != null && _itemsPresenter != null && _itemHeader != null && _headerText != null && _expanderButton != null;

			// A null ParentNode marks a root node, which looks for the LibraryTree itself.
			if (_model.ParentNode == null)
			{
				_tree = GuiUtils.VisualTreeHelper.GetParent<LibraryTree>(this);
			}
			else
			{
				// A nested item inherits its tree from the parent container. If the parent has not
				// resolved one, _tree stays null.
				LibraryTreeItem parentItem = GuiUtils.VisualTreeHelper.GetParent<LibraryTreeItem>(this);
				if (parentItem != null)
				{
					_tree = parentItem._tree;
				}
			}

			// If NextItemUid yields 7, the Uid becomes "TreeItem7|".
			if (_tree != null)
			{
				// UID is used for finding nodes on all document tree levels
				Uid = "TreeItem" + _tree.NextItemUid + "|";
			}
		}

		/// <summary>
		/// Returns container base for items
		/// </summary>
		/// <returns>container</returns>
		protected override DependencyObject GetContainerForItemOverride()
		{
			// Child containers are the same type, so nested nodes get the same behaviour and can
			// inherit _tree from this item.
			return new LibraryTreeItem();
		}

		/// <summary>
		/// Subscribes item to model property changes
		/// </summary>
		/// <param name="element"></param>
		/// <param name="item"></param>
		protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
		{
			// Subscribe may return without wiring anything before the child's template, model and
			// tree exist. The Loaded handler calls it again, and its detach-then-attach pattern
			// prevents duplicate handlers.
			base.PrepareContainerForItemOverride(element, item);
			(element as LibraryTreeItem).Subscribe();
		}

		/// <summary>
		/// Unsubscribes item from model property changes
		/// </summary>
		/// <param name="element"></param>
		/// <param name="item"></param>
		protected override void ClearContainerForItemOverride(DependencyObject element, object item)
		{
			// Releases model and mouse handlers when the container is cleared for a removed or
			// recycled item.
			base.ClearContainerForItemOverride(element, item);
			(element as LibraryTreeItem).Unsubscribe();
		}

		/// <summary>
		/// Triggers ListBox logic
		/// </summary>
		/// <param name="e"></param>
		protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
		{
			// While the container holds the disconnected-item placeholder, all handling is
			// skipped, including the base call.
			if (BindingOperations.DisconnectedSource == DataContext)
			{
				return;
			}
			
			base.OnPropertyChanged(e);
			if (e.Property == DataContextProperty)
			{
				_model = DataContext as LibraryNodeModel;
			}
			else if (e.Property == IsSelectedProperty)
			{
				// Only loaded items with a resolved tree react. The NodeSelected branch also
				// requires the tree's DataContext to be a BaseTreeModel, because it is cast
				// directly.
				if (IsLoaded == true && _tree != null)
				{
					if (_model.IsSelected == true)
					{
						if (_tree.DataContext != null && _model.SuppressNodeSelectedEvent == false)
						{
							// Shift is tested before Control, so Shift+Ctrl reports
							// ModifierKeys.Shift.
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
					}

					// Runs on both selection and deselection. Passing true also refreshes the
					// tree's highlighted node, whose top edge depends on its neighbours'
					// selection.
					DetermineRailing(checkOnHighlighted: true);
				}
			}
			else if (e.Property == IsHighlightedProperty)
			{
				if (IsLoaded == true && _tree != null)
				{
					if (IsHighlighted == true)
					{
						// The tree tracks one highlighted node. Unhighlighting any item sets it to
						// null.
						_tree.HighlightedNode = this;
					}
					else
					{
						_tree.HighlightedNode = null;
					}

					// Passing false keeps the railing update from spreading back to the
					// highlighted node, which is this item.
					DetermineRailing(checkOnHighlighted: false);
				}
			}
		}

		/// <summary>
		/// Propagates mouse double click into a node, not the inner controls etc. 
		/// </summary>
		/// <param name="e"></param>
		protected override void OnPreviewMouseDoubleClick(MouseButtonEventArgs e)
		{
			// Marked handled in every case, so the double click is consumed here whether or not
			// NodeDoubleClick is raised.
			e.Handled = true;
			
			// Reads _itemHeader directly, so the template must already be applied.
			if (e.LeftButton == MouseButtonState.Pressed &&
				_itemHeader.IsMouseOver == true)
			{
				RaiseEvent(new TreeEventArgs(NodeDoubleClickEvent, _model));
			}
		}

		/// <summary>
		/// Dock node (almost) back into tree and pass control to drag engine
		/// </summary>
		private void Undock()
		{
			// FeedbackDrag.Lock is shared static state that allows one undock at a time. After a
			// successful undock the lock remains set when this method returns.
			if (FeedbackDrag.Lock == false)
			{
				try
				{
					FeedbackDrag.Lock = true;

					// Provide roaming instance
					DraggedNode recreation = new DraggedNode { DataContext = DataContext };
					UInt32 accentedCount = _model.GetAccentedNodesCount();
					// The count label is set only for multi-node drags. Three accented nodes give
					// "3", and a single node leaves the label unset.
					if (accentedCount > 1)
					{
						recreation.DraggedItemsCount = accentedCount.ToString();
					}

					// Recreate node
					RoamingTreeNode window = RoamingTreeNode.CreateExactlyAtCursor((Window.GetWindow(this) as IWindow).WindowLayoutManager, recreation);
					window.Show();
					FeedbackDrag.RoamingWindow = window;

					// Display
					window.IsCaptured = true;
				}
				catch (Exception ex)
				{
					// Clearing both shared fields on failure lets a later drag start. The failure
					// is logged with the exception message.
					FeedbackDrag.RoamingWindow = null;
					FeedbackDrag.Lock = false;

					GuiUtils.Debug.Logger.Instance.Log(TraceEventType.Error, String.Format(Internal.Error_Tree_UndockNodeFailed, ex.Message));
				}
			}
		}

		/// <summary>
		/// Decides whenever the node's railing visible
		/// </summary>
		private void DetermineRailing(Boolean checkOnHighlighted)
		{
			// Before the template supplies the railing border, there is nothing to update.
			if (_railing == null)
			{
				return;
			}

			// For a highlighted node, a selected node gets top and bottom edges. Otherwise the top
			// edge is dropped when the row drawn directly above is selected: the previous root
			// item, the parent for a first child, or a previous sibling that is collapsed or shows
			// its last child's selection.
			if (IsHighlighted == true)
			{
				if (_model.IsSelected == true)
				{
					_railing.BorderThickness = new Thickness(0, 1, 0, 1);
				}
				else
				{
					if (_model.ParentNode == null)
					{
						// Root neighbours come from the tree model's root Items, so the tree's
						// DataContext must be a BaseTreeModel.
						BaseTreeModel treeModel = _tree.DataContext as BaseTreeModel;
						int index = treeModel.Items.IndexOf(_model);
						if (index > 0)
						{
							if (treeModel.Items[index - 1].IsSelected == true)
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
							// A selected previous sibling that is expanded has its children drawn
							// in between, so the top edge stays unless IsLastChildSelectionVisible
							// is set. For example, sibling selected and collapsed gives (0,0,0,1),
							// and selected and expanded gives (0,1,0,1).
							if ((_model.ParentNode.Items[index - 1].IsSelected == true && _model.ParentNode.Items[index - 1].IsExpanded == false) || _model.ParentNode.Items[index - 1].IsLastChildSelectionVisible == true)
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
							if (_model.ParentNode.IsSelected == true)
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
			}
			else
			{
				// ClearValue restores the thickness from the style or template.
				_railing.ClearValue(Border.BorderThicknessProperty);

				// A change here can alter the highlighted node's top edge, so it is recomputed
				// with false to stop recursion. If A loses selection while B below it is
				// highlighted with a bottom-only edge, B returns to top and bottom edges.
				if (checkOnHighlighted == true &&
					_tree.HighlightedNode != null)
				{
					_tree.HighlightedNode.DetermineRailing(checkOnHighlighted: false);
				}
			}
		}
		
		/// <summary>
		/// Model property changes subscription
		/// </summary>
		private void Subscribe()
		{
			// Does nothing until the template parts, model and tree are all present. Each handler
			// is removed before it is added, so repeated calls from container preparation and
			// Loaded attach it only once.
			if (_isInitialized == true && _model != null && _tree != null)
			{
				_model.PropertyChanged -= Model_PropertyChanged;
				_model.PropertyChanged += Model_PropertyChanged;

				// Important UI button protection
				_expanderButton.Click -= ExpanderButton_Click;
				_expanderButton.Click += ExpanderButton_Click;

				// RMB context menu management
				_expanderButton.MouseRightButtonDown -= RegularTreeItem_MouseRightButtonDown;
				_expanderButton.MouseRightButtonDown += RegularTreeItem_MouseRightButtonDown;
				_expanderButton.MouseRightButtonUp -= RegulartreeItem_MouseRightButtonUp;
				_expanderButton.MouseRightButtonUp += RegulartreeItem_MouseRightButtonUp;

				_itemHeader.MouseRightButtonDown -= RegularTreeItem_MouseRightButtonDown;
				_itemHeader.MouseRightButtonUp -= RegulartreeItem_MouseRightButtonUp;
				_itemHeader.MouseRightButtonDown += RegularTreeItem_MouseRightButtonDown;
				_itemHeader.MouseRightButtonUp += RegulartreeItem_MouseRightButtonUp;

				// Drag&Drop support
				_itemHeader.MouseLeftButtonDown -= ItemHeader_MouseLeftButtonDown;
				_itemHeader.MouseLeftButtonUp -= ItemHeader_MouseLeftButtonUp;
				_itemHeader.MouseLeftButtonDown += ItemHeader_MouseLeftButtonDown;
				_itemHeader.MouseLeftButtonUp += ItemHeader_MouseLeftButtonUp;
				_itemHeader.MouseMove -= ItemHeader_MouseMove;
				_itemHeader.MouseMove += ItemHeader_MouseMove;

				// Node tooltip
				ToolTipOpening -= Node_ToolTipOpening;
				ToolTipOpening += Node_ToolTipOpening;
			}
		}

		/// <summary>
		/// Model property changes unsubscription
		/// </summary>
		private void Unsubscribe()
		{
            // model can be null if item in tree view was virtualized
            if (_model != null)
            {
                // Each part is checked for null, so clearing a container that never got its
                // template is tolerated.
                _model.PropertyChanged -= Model_PropertyChanged;
            }

            if (_expanderButton != null)
			{
				_expanderButton.Click -= ExpanderButton_Click;

				_expanderButton.MouseRightButtonDown -= RegularTreeItem_MouseRightButtonDown;
				_expanderButton.MouseRightButtonUp -= RegulartreeItem_MouseRightButtonUp;
			}

			if (_itemHeader != null)
			{
				_itemHeader.MouseRightButtonDown -= RegularTreeItem_MouseRightButtonDown;
				_itemHeader.MouseRightButtonUp -= RegulartreeItem_MouseRightButtonUp;
				_itemHeader.MouseLeftButtonDown -= ItemHeader_MouseLeftButtonDown;
				_itemHeader.MouseLeftButtonUp -= ItemHeader_MouseLeftButtonUp;
				_itemHeader.MouseMove -= ItemHeader_MouseMove;
			}

			ToolTipOpening -= Node_ToolTipOpening;
		}
		
		/// <summary>
		/// Called by loading / unloading events
		/// </summary>
		private void LibraryTreeItem_Unloaded(object sender, RoutedEventArgs e)
		{
			// Detaches the same handlers as Unsubscribe, then removes the item from the tree's
			// loaded-node set.
			if (_model != null)
			{
				_model.PropertyChanged -= Model_PropertyChanged;
			}

			if (_expanderButton != null)
			{
				_expanderButton.Click -= ExpanderButton_Click;

				_expanderButton.MouseRightButtonDown -= RegularTreeItem_MouseRightButtonDown;
				_expanderButton.MouseRightButtonUp -= RegulartreeItem_MouseRightButtonUp;
			}

			if (_itemHeader != null)
			{
				_itemHeader.MouseRightButtonDown -= RegularTreeItem_MouseRightButtonDown;
				_itemHeader.MouseRightButtonUp -= RegulartreeItem_MouseRightButtonUp;
				_itemHeader.MouseLeftButtonDown -= ItemHeader_MouseLeftButtonDown;
				_itemHeader.MouseLeftButtonUp -= ItemHeader_MouseLeftButtonUp;
				_itemHeader.MouseMove -= ItemHeader_MouseMove;
			}

			ToolTipOpening -= Node_ToolTipOpening;
			
			if (_tree != null)
			{
				_tree.RemoveLoadedNode(this);
			}
		}

		private void LibraryTreeItem_Loaded(object sender, RoutedEventArgs e)
		{
			if (_tree != null)
			{
				// The item registers only when a tree was resolved in OnApplyTemplate. Subscribe
				// then attaches the handlers if everything it needs is present.
				_tree.AddLoadedNode(this);
			}

			Subscribe();
		}
	}
}
