/*
 * A WPF tree item container that turns mouse, keyboard and drag input into bubbling routed events
 * carrying its bound ExplorerTreeItemModel, for handlers on a DraftTreeControl ancestor. On Loaded
 * it finds the owning tree, registers itself, assigns a Uid and subscribes to template parts,
 * model notifications, the static FeedbackDrag events and theme changes; Unloaded and container
 * clearing undo this. Selection events come either from the IsSelected property change or from the
 * mouse button handlers, and _isLmbDownOnThisNode with _wasSelectedEventOnMouseDown keeps one
 * click from raising NodeSelected twice. Header renaming starts on the model's
 * IsHeaderEditModeStarted notification and ends on Enter, Escape, focus loss or a click outside
 * the editor. A drag starts once the mouse moves past a threshold, which raises NodeDragStarted; a
 * later IsDragPermitted value of true shows a roaming window, and every visible item then colours
 * its header on each drag move and raises NodeDropped on drop.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using GuiElements.ApplicationModels;
using GuiElements.Common;
using GuiElements.Common.Models;
using GuiElements.Common.Types;
using GuiElements.UIControls;
using GuiElements.Utils;
using GuiThemes;
using GuiUtils;
using GuiUtils.Debug;
using GuiUtils.Test;
using Point = System.Windows.Point;

namespace GuiElements.DocumentTree
{
	#region class DraftTreeItem

	/// <summary>
	/// Besides the routed events, the item keeps per-item state for editing, clicking and dragging,
	/// and reaches the tree only through _draftTree, so nearly every handler assumes Loaded has
	/// already run.
	/// </summary>
	internal class DraftTreeItem : TreeViewItem, ITestHintable
	{
		#region Routed event handlers

		/// <summary>
		/// Every event below uses bubble routing, so a handler on the tree or any ancestor receives
		/// it from items at any depth. The declared handler type is RoutedEventHandler, but the
		/// arguments raised are TreeEventArgs, TreeSelectionEventArgs, TreeDragEventArgs or
		/// TreeStateEventArgs, depending on the event. NodePreSelected is raised on mouse down
		/// instead of NodeSelected when the node is already accented and Shift is not held.
		/// </summary>
		public static readonly RoutedEvent NodePreSelectedEvent = EventManager.RegisterRoutedEvent("NodePreSelected", RoutingStrategy.Bubble, typeof (RoutedEventHandler), typeof (DraftTreeItem));

		public event RoutedEventHandler NodePreSelected
		{
			add { AddHandler(NodePreSelectedEvent, value); }
			remove { RemoveHandler(NodePreSelectedEvent, value); }
		}

		public static readonly RoutedEvent NodeSelectedEvent = EventManager.RegisterRoutedEvent("NodeSelected", RoutingStrategy.Bubble, typeof (RoutedEventHandler), typeof (DraftTreeItem));

		public event RoutedEventHandler NodeSelected
		{
			add { AddHandler(NodeSelectedEvent, value); }
			remove { RemoveHandler(NodeSelectedEvent, value); }
		}

		public static readonly RoutedEvent NodeDoubleClickEvent = EventManager.RegisterRoutedEvent("NodeDoubleClick", RoutingStrategy.Bubble, typeof (RoutedEventHandler), typeof (DraftTreeItem));

		public event RoutedEventHandler NodeDoubleClick
		{
			add { AddHandler(NodeDoubleClickEvent, value); }
			remove { RemoveHandler(NodeDoubleClickEvent, value); }
		}

		public static readonly RoutedEvent NodeIconDoubleClickEvent = EventManager.RegisterRoutedEvent("NodeIconDoubleClick", RoutingStrategy.Bubble, typeof (RoutedEventHandler), typeof (DraftTreeItem));

		public event RoutedEventHandler NodeIconDoubleClick
		{
			add { AddHandler(NodeIconDoubleClickEvent, value); }
			remove { RemoveHandler(NodeIconDoubleClickEvent, value); }
		}

		public static readonly RoutedEvent ContextMenuInvokedEvent = EventManager.RegisterRoutedEvent("ContextMenuInvoked", RoutingStrategy.Bubble, typeof (RoutedEventHandler), typeof (DraftTreeItem));

		public event RoutedEventHandler ContextMenuInvoked
		{
			add { AddHandler(ContextMenuInvokedEvent, value); }
			remove { RemoveHandler(ContextMenuInvokedEvent, value); }
		}

		public static readonly RoutedEvent ErrorDescriptionInvokedEvent = EventManager.RegisterRoutedEvent("ErrorDescriptionInvoked", RoutingStrategy.Bubble, typeof (RoutedEventHandler), typeof (DraftTreeItem));

		public event RoutedEventHandler ErrorDescriptionInvoked
		{
			add { AddHandler(ErrorDescriptionInvokedEvent, value); }
			remove { RemoveHandler(ErrorDescriptionInvokedEvent, value); }
		}

		public static readonly RoutedEvent NodeDragStartedEvent = EventManager.RegisterRoutedEvent("NodeDragStarted", RoutingStrategy.Bubble, typeof (RoutedEventHandler), typeof (DraftTreeItem));

		public event RoutedEventHandler NodeDragStarted
		{
			add { AddHandler(NodeDragStartedEvent, value); }
			remove { RemoveHandler(NodeDragStartedEvent, value); }
		}

		public static readonly RoutedEvent NodeDragOverEvent = EventManager.RegisterRoutedEvent("NodeDragOver", RoutingStrategy.Bubble, typeof (RoutedEventHandler), typeof (DraftTreeItem));

		public event RoutedEventHandler NodeDragOver
		{
			add { AddHandler(NodeDragOverEvent, value); }
			remove { RemoveHandler(NodeDragOverEvent, value); }
		}

		public static readonly RoutedEvent NodeDroppedEvent = EventManager.RegisterRoutedEvent("NodeDropped", RoutingStrategy.Bubble, typeof (RoutedEventHandler), typeof (DraftTreeItem));

		public event RoutedEventHandler NodeDropped
		{
			add { AddHandler(NodeDroppedEvent, value); }
			remove { RemoveHandler(NodeDroppedEvent, value); }
		}

		public static readonly RoutedEvent NodeHeaderEditedEvent = EventManager.RegisterRoutedEvent("NodeHeaderEdited", RoutingStrategy.Bubble, typeof (RoutedEventHandler), typeof (DraftTreeItem));

		public event RoutedEventHandler NodeHeaderEdited
		{
			add { AddHandler(NodeHeaderEditedEvent, value); }
			remove { RemoveHandler(NodeHeaderEditedEvent, value); }
		}

		public static readonly RoutedEvent DeleteNodeEvent = EventManager.RegisterRoutedEvent("DeleteNode", RoutingStrategy.Bubble, typeof (RoutedEventHandler), typeof (DraftTreeItem));

		public event RoutedEventHandler DeleteNode
		{
			add { AddHandler(DeleteNodeEvent, value); }
			remove { RemoveHandler(DeleteNodeEvent, value); }
		}

		public static readonly RoutedEvent NodeExpandedEvent = EventManager.RegisterRoutedEvent("NodeExpanded", RoutingStrategy.Bubble, typeof (RoutedEventHandler), typeof (DraftTreeItem));

		public event RoutedEventHandler NodeExpanded
		{
			add { AddHandler(NodeExpandedEvent, value); }
			remove { RemoveHandler(NodeExpandedEvent, value); }
		}

		public static readonly RoutedEvent NodeCollapsedEvent = EventManager.RegisterRoutedEvent("NodeCollapsed", RoutingStrategy.Bubble, typeof (RoutedEventHandler), typeof (DraftTreeItem));

		public event RoutedEventHandler NodeCollapsed
		{
			add { AddHandler(NodeCollapsedEvent, value); }
			remove { RemoveHandler(NodeCollapsedEvent, value); }
		}

		/// <summary>
		/// Raised from CommandExecuted when a ToggleButtonBase inside the item runs its command,
		/// carrying that command's WParam.
		/// </summary>
		public static readonly RoutedEvent NodeStateCommandEvent = EventManager.RegisterRoutedEvent("NodeStateCommand", RoutingStrategy.Bubble, typeof (RoutedEventHandler), typeof (DraftTreeItem));

		public event RoutedEventHandler NodeStateCommand
		{
			add { AddHandler(NodeStateCommandEvent, value); }
			remove { RemoveHandler(NodeStateCommandEvent, value); }
		}

		#endregion

		/// <summary>
		/// Changes to this property set or clear the tree's single HighlightedNode reference and
		/// recompute the railing border.
		/// </summary>
		public static readonly DependencyProperty IsHighlightedProperty = DependencyProperty.Register(
			"IsHighlighted", typeof (bool), typeof (DraftTreeItem));

		public static readonly DependencyProperty IsAccentedProperty = DependencyProperty.Register(
			"IsAccented", typeof (bool), typeof (DraftTreeItem));

		/// <summary>
		/// Copied into each child container when it is created, so a subtree takes the value its
		/// parent had at that moment; when true, DetermineRailing leaves the railing untouched.
		/// </summary>
		public static readonly DependencyProperty IsOverlayProperty = DependencyProperty.Register(
			"IsOverlay", typeof (bool), typeof (DraftTreeItem), new FrameworkPropertyMetadata(false));

		/// <summary>
		/// Distance in device-independent units from the tree's top or bottom edge within which
		/// hovering during a drag scrolls the tree.
		/// </summary>
		private static readonly double _AUTO_SCROLL_TRESHOLD = 30;
		/// <summary>
		/// Refreshed on every DataContext change; most handlers dereference it without a null
		/// check, so they expect the item to be bound.
		/// </summary>
		private ExplorerTreeItemModel _nodeModel;
		/// <summary>
		/// Stays null until Loaded finds the owning tree; Subscribe does nothing while it is null.
		/// </summary>
		private DraftTreeControl _draftTree;
		private bool _isInEditHeaderMode;
		private Border _railing;
		private ItemsPresenter _itemsPresenter;
		private ToggleButton _expander;
		private DraftAttributesBar _attributesBar;
		private Border _errorIndicator;
		private Grid _itemHeader;
		private TextBlock _headerHeight, _headerText, _headerGlyph;
		private TextBoxElementary _headerEditor;
		/// <summary>
		/// Set when Enter commits an edit, so that the matching KeyUp is marked handled as well,
		/// then cleared on that KeyUp.
		/// </summary>
		private bool _suppressEnterKeyUp;
		/// <summary>
		/// True between a left button press on this item and its release; also cleared when a drag
		/// answer arrives, so the release after a drag does not select.
		/// </summary>
		private bool _isLmbDownOnThisNode;
		private bool _wasSelectedEventOnMouseDown;
		private readonly double _dragTriggerTreshold;
		/// <summary>
		/// Screen point recorded on the first mouse move after a press; null while no drag is
		/// pending.
		/// </summary>
		private Point? _dragTrigger;
		/// <summary>
		/// The same delegate instance is kept so that RemoveHandler in Subscribe and Unsubscribe
		/// can match the one that was added.
		/// </summary>
		private RoutedEventHandler _commandExecuted;

		static DraftTreeItem()
		{
			DefaultStyleKeyProperty.OverrideMetadata(
				typeof (DraftTreeItem),
				new FrameworkPropertyMetadata(typeof (DraftTreeItem)));
		}

		public DraftTreeItem()
		{
			// FindResource throws if the key is missing, and the cast requires the resource to be
			// a double.
			_dragTriggerTreshold = (double)FindResource("DragTriggerTreshold");
		}

		#region public

		/// <summary>
		/// Null until the DataContext is an ExplorerTreeItemModel.
		/// </summary>
		public BaseTreeItem Model
		{
			get { return _nodeModel; }
		}

		public bool IsOverlay
		{
			get { return Convert.ToBoolean(GetValue(IsOverlayProperty)); }
			set { SetValue(IsOverlayProperty, value); }
		}

		public bool IsHighlighted
		{
			get { return Convert.ToBoolean(GetValue(IsHighlightedProperty)); }
			set { SetValue(IsHighlightedProperty, value); }
		}

		public bool IsAccented
		{
			get { return Convert.ToBoolean(GetValue(IsAccentedProperty)); }
			set { SetValue(IsAccentedProperty, value); }
		}

		#endregion

		#region query

		/// <summary>
		/// Returns 0 before the template is applied or when the template has no PART_HeaderHeight.
		/// </summary>
		internal double HeaderHeight
		{
			get
			{
				if (_headerHeight == null)
				{
					return 0;
				}
				return _headerHeight.ActualHeight;
			}
		}

		#endregion

		#region TreeViewItem override

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			// Parts are fetched with "as", so a missing or mistyped part leaves its field null.
			// Subscribe checks these fields for null, but the drag, edit and tooltip handlers use
			// _errorIndicator, _expander, _itemHeader, _itemsPresenter, _headerEditor and
			// _headerText without checking.
			_railing = GetTemplateChild("PART_Railing") as Border;
			_itemsPresenter = GetTemplateChild("PART_ItemsHost") as ItemsPresenter;
			_attributesBar = GetTemplateChild("PART_Attributes") as DraftAttributesBar;
			_errorIndicator = GetTemplateChild("PART_ErrorIndicator") as Border;
			_expander = GetTemplateChild("ExpanderButton") as ToggleButton;
			_itemHeader = GetTemplateChild("Header") as Grid;
			_headerEditor = GetTemplateChild("PART_HeaderEditor") as TextBoxElementary;
			_headerText = GetTemplateChild("PART_Header") as TextBlock;
			_headerHeight = GetTemplateChild("PART_HeaderHeight") as TextBlock;
			_headerGlyph = GetTemplateChild("PART_Glyph") as TextBlock;
		}

		protected override DependencyObject GetContainerForItemOverride()
		{
			// Children are created as DraftTreeItem and inherit IsOverlay only at creation; a
			// later change on the parent does not reach containers that already exist.
			DraftTreeItem item = new DraftTreeItem
			{
				IsOverlay = IsOverlay
			};
			return item;
		}

		protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
		{
			// Subscribe returns at once while _draftTree is null, so for a new container the
			// effective subscription happens later, in the Loaded handler.
			base.PrepareContainerForItemOverride(element, item);

			(element as DraftTreeItem).Subscribe();
		}

		protected override void ClearContainerForItemOverride(DependencyObject element, object item)
		{
			base.ClearContainerForItemOverride(element, item);

			(element as DraftTreeItem).Unsubscribe();
		}

		protected override void OnInitialized(EventArgs e)
		{
			base.OnInitialized(e);

			// Loaded resolves the tree and subscribes; Unloaded unsubscribes and unregisters from
			// the tree.
			Loaded += DraftBaseItem_Loaded;
			Unloaded += DraftBaseItem_Unloaded;
		}

		protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
		{
			// When WPF detaches a container from its item, it sets the DataContext to the
			// DisconnectedSource sentinel, and every change is then ignored, including the base
			// handling.
			if (BindingOperations.DisconnectedSource == DataContext)
			{
				return;
			}
			// If the base handling throws ArgumentOutOfRangeException, the rest of this method is
			// skipped for that change.
			try
			{
				base.OnPropertyChanged(e);
			}
			catch (ArgumentOutOfRangeException)
			{
				return;
			}
			if (e.Property == DataContextProperty)
			{
				_nodeModel = DataContext as ExplorerTreeItemModel;
			}
			else if (e.Property == IsSelectedProperty)
			{
				// Please DO NOT USE external IF and/or combining to this one for above optimization purposes.
				if (IsLoaded && _draftTree != null && _draftTree.IsVisible)
				{
					BaseTreeModel treeModel = _draftTree.DataContext as BaseTreeModel;
					// Only a change to selected does anything here. A selection made without Shift
					// becomes the anchor. NodeSelected is raised only when the change did not come
					// from a left press on this item, because the mouse handlers raise their own.
					// For example, after clicking A and pressing Shift+Down twice to reach C, the
					// event carries C together with the anchor A.
					if (_nodeModel.IsSelected && treeModel != null)
					{
						if ((Keyboard.Modifiers & ModifierKeys.Shift) != ModifierKeys.Shift)
						{
							_draftTree.WithoutShiftSelectedNode = _nodeModel;
						}
						if (!_isLmbDownOnThisNode && !_nodeModel.SuppressNodeSelectedEvent)
						{
							if ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
							{
								// With no anchor recorded yet, the first top-level item of the
								// tree model becomes the anchor.
								if (_draftTree.WithoutShiftSelectedNode == null)
								{
									_draftTree.WithoutShiftSelectedNode = treeModel.Items.FirstOrDefault();
								}
								RaiseEvent(new TreeSelectionEventArgs(NodeSelectedEvent, _nodeModel, _draftTree.WithoutShiftSelectedNode, Keyboard.Modifiers, 0));
							}
							else
							{
								RaiseEvent(new TreeSelectionEventArgs(NodeSelectedEvent, _nodeModel, treeModel.PreviouslySelectedNode, Keyboard.Modifiers, 0));
							}
						}
						// Scrolls the selected item into full view when only part of it is
						// visible.
						if (_draftTree.IsItemSlightlyVisible(this))
						{
							_draftTree.BringIntoView(_nodeModel);
						}
					}
					// Runs for deselection too, so the highlighted item's railing, which depends
					// on its neighbours' selection, is recomputed.
					DetermineRailing(true);
				}
			}
			else if (e.Property == IsHighlightedProperty)
			{
				if (IsLoaded && _draftTree != null)
				{
					if (IsHighlighted)
					{
						// The tree holds a single highlighted item. Clearing sets it to null
						// whether or not this item was the one recorded.
						_draftTree.HighlightedNode = this;
					}
					else
					{
						_draftTree.HighlightedNode = null;
					}
					DetermineRailing(false);
				}
			}
			else if (e.Property == IsExpandedProperty)
			{
				// A root DraftBaseItemModel cannot stay collapsed: any collapse after load is
				// immediately reverted.
				if (IsLoaded && !IsExpanded)
				{
					DraftBaseItemModel model = _nodeModel as DraftBaseItemModel;
					if (model != null && model.IsRoot)
					{
						IsExpanded = true;
					}
				}
			}
		}

		protected override void OnExpanded(RoutedEventArgs e)
		{
			base.OnExpanded(e);

			// NodeExpanded is raised only when the tree model allows events and the tree is known,
			// while collapsing always raises NodeCollapsed.
			if (_draftTree != null)
			{
				BaseTreeModel treeModel = _draftTree.DataContext as BaseTreeModel;
				if (treeModel != null && treeModel.EventsAllowed)
				{
					RaiseEvent(new TreeEventArgs(NodeExpandedEvent, _nodeModel));
				}
			}
		}

		protected override void OnCollapsed(RoutedEventArgs e)
		{
			base.OnCollapsed(e);

			RaiseEvent(new TreeEventArgs(NodeCollapsedEvent, _nodeModel));
		}

		protected override void OnPreviewMouseDoubleClick(MouseButtonEventArgs e)
		{
			// Every double click is marked handled here. Only a left-button double click over the
			// glyph or the header text raises an event; anywhere else in the item nothing is
			// raised.
			e.Handled = true;

			if (e.LeftButton == MouseButtonState.Pressed)
			{
				if (_headerGlyph.IsMouseOver)
				{
					RaiseEvent(new TreeEventArgs(NodeIconDoubleClickEvent, _nodeModel));
				}
				else if (_headerText.IsMouseOver)
				{
					RaiseEvent(new TreeEventArgs(NodeDoubleClickEvent, _nodeModel));
				}
			}
		}

		protected override void OnKeyUp(KeyEventArgs e)
		{
			base.OnKeyUp(e);

			if (e.Key == Key.Return)
			{
				if (_suppressEnterKeyUp)
				{
					e.Handled = true;
				}
				_suppressEnterKeyUp = false;
			}
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			switch (e.Key)
			{
				// Delete runs the base handling first and then asks listeners to delete this node;
				// nothing is removed here.
				case Key.Delete:
					base.OnKeyDown(e);
					e.Handled = true;

					RaiseEvent(new TreeEventArgs(DeleteNodeEvent, _nodeModel));
					break;

				// Cancels a running edit and restores HeaderBeforeEdit; EndEditHeader does nothing
				// when no edit is running.
				case Key.Escape:
					base.OnKeyDown(e);
					e.Handled = true;

					EndEditHeader(false);
					break;

				case Key.Return:
					base.OnKeyDown(e);
					if (_isInEditHeaderMode) // to suppress keyboard selection/unselection, but also original node's events
					{
						e.Handled = true;
						_suppressEnterKeyUp = true;
						EndEditHeader(true);
					}
					break;

				case Key.Right:
					// For an items holder whose children are not loaded yet, the base would have
					// no items to expand, so the model is expanded and NodeExpanded is raised
					// directly.
					if (_nodeModel.IsItemsHolder && !HasItems)
					{
						e.Handled = true;

						_nodeModel.IsExpanded = true;
						RaiseEvent(new TreeEventArgs(NodeExpandedEvent, _nodeModel));
					}
					else
					{
						base.OnKeyDown(e);
					}
					break;

				case Key.Up:
				case Key.Down:
					// Bring-into-view is unlocked on the basis model only while the base arrow-key
					// navigation runs, and it is left locked afterwards whatever its earlier
					// value.
					_nodeModel.BasisModel.LockBringIntoView = false;
					base.OnKeyDown(e);
					_nodeModel.BasisModel.LockBringIntoView = true;
					break;

				case Key.Add:
				case Key.Subtract: // don't call base to prevent unwanted expansion/collapse
					break;

				default:
					base.OnKeyDown(e);
					break;
			}
		}

		protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			// Set before the base call, so that the IsSelected change the base may cause sees the
			// flag and leaves event raising to this method.
			_isLmbDownOnThisNode = true;
			base.OnMouseLeftButtonDown(e);

			// Presses that bubble up from a child item through the ItemsPresenter are ignored,
			// because that child handles its own.
			if (!(e.Source is ItemsPresenter))
			{
				// Direct cast: this requires a loaded item whose tree has a BaseTreeModel
				// DataContext.
				BaseTreeModel treeModel = (BaseTreeModel)_draftTree.DataContext;
				// Pressing an already accented node without Shift raises only NodePreSelected. The
				// final NodeSelected then comes on mouse up, unless a drag starts first. For
				// example, with three accented nodes, pressing one and dragging keeps all three
				// for the drag.
				if (AllowedSelectEventOnMouseDown())
				{
					_wasSelectedEventOnMouseDown = true;
					// Shift extends the selection from the anchor, or from the first top-level
					// item if there is none, and leaves the anchor unchanged.
					if ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
					{
						if (_draftTree.WithoutShiftSelectedNode == null)
						{
							_draftTree.WithoutShiftSelectedNode = treeModel.Items.FirstOrDefault();
						}
						RaiseEvent(new TreeSelectionEventArgs(NodeSelectedEvent, _nodeModel, _draftTree.WithoutShiftSelectedNode, Keyboard.Modifiers, 0));
						return;
					}
					RaiseEvent(new TreeSelectionEventArgs(NodeSelectedEvent, _nodeModel, treeModel.PreviouslySelectedNode, Keyboard.Modifiers, 0));
					// A plain or Ctrl click makes this node the new anchor.
					_draftTree.WithoutShiftSelectedNode = _nodeModel;
					return;
				}
				RaiseEvent(new TreeSelectionEventArgs(NodePreSelectedEvent, _nodeModel, treeModel.PreviouslySelectedNode, Keyboard.Modifiers, 0));
			}
		}

		protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
		{
			base.OnMouseLeftButtonUp(e);

			if (!(e.Source is ItemsPresenter))
			{
				// Any release cancels a pending drag detection.
				_dragTrigger = null;

				// This completes the deferred selection of an accented node that was pressed
				// without a drag. The previous node it reports is CurrentlySelectedNode, not
				// PreviouslySelectedNode.
				if (_nodeModel.IsAccented && _isLmbDownOnThisNode && !_wasSelectedEventOnMouseDown)
				{
					RaiseEvent(new TreeSelectionEventArgs(NodeSelectedEvent, _nodeModel, ((BaseTreeModel)_draftTree.DataContext).CurrentlySelectedNode, Keyboard.Modifiers, 0));
					_draftTree.WithoutShiftSelectedNode = _nodeModel;
				}

				_wasSelectedEventOnMouseDown = false;
			}

			// Cleared for every release, including ones that bubble from children.
			_isLmbDownOnThisNode = false;
		}

		protected override void OnMouseRightButtonDown(MouseButtonEventArgs e)
		{
			base.OnMouseRightButtonDown(e);

			if (!(e.Source is ItemsPresenter))
			{
				// A right click on an unaccented node selects it through the model first; an
				// accented node keeps the current multi-selection.
				if (!_nodeModel.IsAccented)
				{
					_nodeModel.SetIsSelected(true, false);
				}
			}
		}

		protected override void OnMouseRightButtonUp(MouseButtonEventArgs e)
		{
			base.OnMouseRightButtonUp(e);

			if (!(e.Source is ItemsPresenter) && !_isInEditHeaderMode)
			{
				// Records the header so that an edit started from the context menu can be reverted
				// by EndEditHeader(false).
				_nodeModel.HeaderBeforeEdit = _nodeModel.Header;
				RaiseEvent(new TreeEventArgs(ContextMenuInvokedEvent, _nodeModel));
			}
		}

		#endregion

		#region operation

		/// <summary>
		/// Requires the template parts and _draftTree. UpdateTarget reloads the editor text from
		/// its binding. Subtree capture routes clicks outside the editor to its PreviewMouseDown
		/// handler, which then commits the edit.
		/// </summary>
		private void BeginEditHeader()
		{
			_headerEditor.GetBindingExpression(TextBox.TextProperty).UpdateTarget();
			_headerText.Visibility = Visibility.Collapsed;
			_headerEditor.Visibility = Visibility.Visible;
			Mouse.Capture(_headerEditor, CaptureMode.SubTree);
			_headerEditor.Focus();
			_headerEditor.SelectAll();

			_draftTree.IsNodeBeingEdited = _isInEditHeaderMode = true;
		}

		private void EndEditHeader(bool save)
		{
			if (_isInEditHeaderMode)
			{
				// The flags are cleared before capture is released and the editor hidden. Those
				// steps can raise focus and capture handlers that call EndEditHeader again, and
				// the cleared flag makes such calls return at once.
				_draftTree.IsNodeBeingEdited = _isInEditHeaderMode = false;
				_headerEditor.ReleaseMouseCapture();
				_headerEditor.Visibility = Visibility.Collapsed;
				_headerText.Visibility = Visibility.Visible;

				// Text is trimmed, and blank text reverts like a cancel. For example, "  Plan B "
				// is saved as "Plan B" and raises NodeHeaderEdited, while "   " restores
				// HeaderBeforeEdit without raising anything.
				string newHeader = _headerEditor.Text.Trim();
				if (save && !string.IsNullOrEmpty(newHeader))
				{
					_nodeModel.Header = newHeader;
					RaiseEvent(new TreeEventArgs(NodeHeaderEditedEvent, _nodeModel));
				}
				else
				{
					_nodeModel.Header = _nodeModel.HeaderBeforeEdit;
				}
			}
		}

		/// <summary>
		/// For a highlighted item, the railing gets top and bottom lines, except that the top line
		/// is dropped when the item above already shows a selection edge. For example, with
		/// top-level items [A selected, B highlighted], B has index 1, A is selected, and B gets
		/// Thickness(0,0,0,1).
		/// </summary>
		private void DetermineRailing(bool checkOnHighlighted)
		{
			if (_railing != null && !IsOverlay)
			{
				if (IsHighlighted)
				{
					if (_nodeModel.IsSelected)
					{
						_railing.BorderThickness = new Thickness(0, 1, 0, 1);
					}
					else
					{
						if (_nodeModel.ParentNode == null) // Root level
						{
							BaseTreeModel dc = _draftTree.DataContext as BaseTreeModel;
							// IndexOf returns -1 when the model is not in the list, which falls
							// through to the full border.
							int rootNodeIndex = dc.Items.IndexOf(_nodeModel);
							if (rootNodeIndex > 0)
							{
								if (dc.Items[rootNodeIndex - 1].IsSelected)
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
							int nodeIndex = _nodeModel.ParentNode.Items.IndexOf(_nodeModel);
							if (nodeIndex > 0)
							{
								// && binds tighter than ||, so the top line is dropped when the
								// previous sibling is selected and collapsed, or when it reports
								// IsLastChildSelectionVisible regardless of its own state.
								if (_nodeModel.ParentNode.Items[nodeIndex - 1].IsSelected &&
									!_nodeModel.ParentNode.Items[nodeIndex - 1].IsExpanded ||
									_nodeModel.ParentNode.Items[nodeIndex - 1].IsLastChildSelectionVisible)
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
								if (_nodeModel.ParentNode.IsSelected)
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
					// A non-highlighted item goes back to the style's thickness. After a selection
					// change, the highlighted item is recomputed as well, with false passed so
					// that the call does not recurse.
					_railing.ClearValue(BorderThicknessProperty);
					if (checkOnHighlighted && _draftTree.HighlightedNode != null)
					{
						_draftTree.HighlightedNode.DetermineRailing(false);
					}
				}
			}
		}

		/// <summary>
		/// Removing before adding makes repeated calls leave one subscription per handler. This
		/// method is called from container preparation and from Loaded, and it does nothing until
		/// both the model and the tree are known.
		/// </summary>
		internal void Subscribe()
		{
			if (_nodeModel != null && _draftTree != null)
			{
				RequestBringIntoView -= OnRequestBringIntoView;
				RequestBringIntoView += OnRequestBringIntoView;

				_nodeModel.PropertyChanged -= Model_PropertyChanged;
				_nodeModel.PropertyChanged += Model_PropertyChanged;

				if (_attributesBar != null)
				{
					_attributesBar.MouseLeftButtonDown -= AttributesBar_MouseLeftButtonDown;
					_attributesBar.MouseLeftButtonDown += AttributesBar_MouseLeftButtonDown;

					_attributesBar.MouseRightButtonDown -= AttributesBar_MouseRightButtonDown;
					_attributesBar.MouseRightButtonDown += AttributesBar_MouseRightButtonDown;

					_attributesBar.MouseRightButtonUp -= AttributesBar_MouseRightButtonUp;
					_attributesBar.MouseRightButtonUp += AttributesBar_MouseRightButtonUp;
				}

				if (_itemHeader != null)
				{
					_itemHeader.MouseMove -= ItemHeader_MouseMove;
					_itemHeader.MouseMove += ItemHeader_MouseMove;
				}

				if (_headerEditor != null)
				{
					_headerEditor.PreviewMouseDown -= HeaderEditor_PreviewMouseDown;
					_headerEditor.PreviewMouseDown += HeaderEditor_PreviewMouseDown;
					_headerEditor.PreviewLostKeyboardFocus -= HeaderEditor_PreviewLostKeyboardFocus;
					_headerEditor.PreviewLostKeyboardFocus += HeaderEditor_PreviewLostKeyboardFocus;
					Mouse.AddLostMouseCaptureHandler(_headerEditor, HeaderEditor_LostMouseCapture);
				}

				if (_errorIndicator != null)
				{
					_errorIndicator.MouseDown -= ErrorIndicator_MouseDown;
					_errorIndicator.MouseDown += ErrorIndicator_MouseDown;
				}

				if (_commandExecuted == null)
				{
					_commandExecuted = CommandExecuted;
				}
				RemoveHandler(Property.CommandExecutedEvent, _commandExecuted);
				AddHandler(Property.CommandExecutedEvent, _commandExecuted);

				// FeedbackDrag events are static, so every subscribed item receives each drag move
				// and drop, and each one tests the cursor against its own bounds.
				FeedbackDrag.DragMove -= FeedbackDrag_DragMove;
				FeedbackDrag.DragMove += FeedbackDrag_DragMove;

				FeedbackDrag.Drop -= FeedbackDrag_Drop;
				FeedbackDrag.Drop += FeedbackDrag_Drop;

				FeedbackDrag.DragInterrupted -= FeedbackDrag_DragInterrupted;
				FeedbackDrag.DragInterrupted += FeedbackDrag_DragInterrupted;

				if (_headerText != null)
				{
					_headerText.ToolTipOpening -= HeaderText_ToolTipOpening;
					_headerText.ToolTipOpening += HeaderText_ToolTipOpening;
				}

				ThemesHelper.UnsubscribeOnThemeChanged(AttributeBrushChanged);
				ThemesHelper.SubscribeOnThemeChanged(AttributeBrushChanged);
			}
		}

		/// <summary>
		/// Removes everything regardless of whether Subscribe ran; removing a handler that was
		/// never added has no effect.
		/// </summary>
		internal void Unsubscribe()
		{
			RequestBringIntoView -= OnRequestBringIntoView;

			if (_nodeModel != null)
			{
				_nodeModel.PropertyChanged -= Model_PropertyChanged;
			}

			if (_attributesBar != null)
			{
				_attributesBar.MouseLeftButtonDown -= AttributesBar_MouseLeftButtonDown;

				_attributesBar.MouseRightButtonDown -= AttributesBar_MouseRightButtonDown;

				_attributesBar.MouseRightButtonUp -= AttributesBar_MouseRightButtonUp;
			}

			if (_itemHeader != null)
			{
				_itemHeader.MouseMove -= ItemHeader_MouseMove;
			}

			if (_errorIndicator != null)
			{
				_errorIndicator.MouseDown -= ErrorIndicator_MouseDown;
			}

			if (_headerEditor != null)
			{
				_headerEditor.PreviewMouseDown -= HeaderEditor_PreviewMouseDown;
				_headerEditor.PreviewLostKeyboardFocus -= HeaderEditor_PreviewLostKeyboardFocus;
				Mouse.RemoveLostMouseCaptureHandler(_headerEditor, HeaderEditor_LostMouseCapture);
			}

			if (_commandExecuted != null)
			{
				RemoveHandler(Property.CommandExecutedEvent, _commandExecuted);
			}

			FeedbackDrag.DragMove -= FeedbackDrag_DragMove;

			FeedbackDrag.Drop -= FeedbackDrag_Drop;

			FeedbackDrag.DragInterrupted -= FeedbackDrag_DragInterrupted;

			if (_headerText != null)
			{
				_headerText.ToolTipOpening -= HeaderText_ToolTipOpening;
			}

			ThemesHelper.UnsubscribeOnThemeChanged(AttributeBrushChanged);
		}

		/// <summary>
		/// FeedbackDrag.Lock allows only one roaming window at a time. The dragged visual shares
		/// this item's DataContext and shows a count only when more than one node is accented. On
		/// any exception, the lock and the roaming window are reset and the error is logged, so a
		/// later drag can try again.
		/// </summary>
		private void Undock()
		{
			if (!FeedbackDrag.Lock)
			{
				try
				{
					FeedbackDrag.Lock = true;

					DraftDraggedNode draftDraggedNode = new DraftDraggedNode {DataContext = DataContext};
					uint count = (uint)_draftTree.AccentedNodes.Count();
					if (count > 1)
					{
						draftDraggedNode.DraggedDraftItemsCount = count.ToString();
					}

					// If the window is not an IWindow, the dereference throws, and the catch below
					// resets the drag state.
					RoamingTreeNode roamingWindow = RoamingTreeNode.CreateExactlyAtCursor((Window.GetWindow(this) as IWindow).WindowLayoutManager, draftDraggedNode);
					roamingWindow.Show();
					FeedbackDrag.RoamingWindow = roamingWindow;
					roamingWindow.IsCaptured = true;

					if (GuiSettings.ProductInfo.IsTestMode)
					{
						Recorder.Instance.AddTreeNodeDragAction(this);
					}
				}
				catch (Exception ex)
				{
					FeedbackDrag.RoamingWindow = null;
					FeedbackDrag.Lock = false;
					Logger.Instance.Log(TraceEventType.Error, string.Format(Properties.Internal.Error_Tree_UndockNodeFailed, ex.Message));
				}
			}
		}

		#endregion

		#region event handler

		private void DraftBaseItem_Unloaded(object sender, RoutedEventArgs e)
		{
			Unsubscribe();
			_draftTree?.RemoveLoadedNode(this);
		}

		private void DraftBaseItem_Loaded(object sender, RoutedEventArgs e)
		{
			// Containers detached from their item are ignored.
			if (BindingOperations.DisconnectedSource != DataContext)
			{
				// A top-level model finds the tree by walking up the visual tree, while a nested
				// model copies the tree from its nearest parent item. If the parent's field is
				// still null, this item stays unregistered and unsubscribed.
				if (_nodeModel.ParentNode == null)
				{
					_draftTree = GuiUtils.VisualTreeHelper.GetParent<DraftTreeControl>(this);
				}
				else
				{
					DraftTreeItem draftParentNode = GuiUtils.VisualTreeHelper.GetParent<DraftTreeItem>(this);
					if (draftParentNode != null)
					{
						_draftTree = draftParentNode._draftTree;
					}
				}
				if (_draftTree != null)
				{
					_draftTree.AddLoadedNode(this);
					// A node that is already selected when loaded becomes the Shift anchor.
					if (_nodeModel.IsSelected)
					{
						_draftTree.WithoutShiftSelectedNode = _nodeModel;
					}
					if (string.IsNullOrEmpty(Uid))
					{
						// Assigned only when empty, so the Uid survives unloading and reloading,
						// e.g. "TreeItem" + NextUid() + "|".
						Uid = "TreeItem" + _draftTree.NextUid() + "|";
					}
					Subscribe();

					// Brings the attribute label backgrounds up to date with the current theme
					// right away.
					AttributeBrushChanged(null, null);
				}
			}
		}

		private void HeaderEditor_PreviewLostKeyboardFocus(object sender, RoutedEventArgs e)
		{
			// The edit is committed only when the editor's context menu exists and is closed. With
			// no context menu, null == false is false, so nothing happens here.
			if (_headerEditor?.ContextMenu?.IsOpen == false)
			{
				EndEditHeader(true);
			}
		}

		private void HeaderEditor_LostMouseCapture(object sender, MouseEventArgs e)
		{
			// Capture is taken back while the pointer is over the editor and its menu is closed.
			// When capture moved to the editor's own context menu, both capture and focus are
			// restored.
			if (_headerEditor?.ContextMenu?.IsOpen == false && _headerEditor.IsMouseOverThis())
			{
				Mouse.Capture(_headerEditor, CaptureMode.SubTree);
			}
			else if (e.OriginalSource == _headerEditor?.ContextMenu)
			{
				Mouse.Capture(_headerEditor, CaptureMode.SubTree);
				_headerEditor?.Focus();
			}
		}

		protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
		{
			base.OnLostKeyboardFocus(e);

			if (_headerEditor?.ContextMenu?.IsOpen == false)
			{
				// Commits only when focus has left this item and everything inside it.
				if (!IsKeyboardFocusWithin)
				{
					EndEditHeader(true);
				}
			}
		}

		private void HeaderEditor_PreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			// With subtree capture, clicks anywhere outside the editor still arrive here and
			// commit the edit.
			if (!_headerEditor.IsMouseOverThis())
			{
				EndEditHeader(true);
			}
		}

		private void FeedbackDrag_DragMove(Point cursorScreenCoordinates)
		{
			// Only the item whose header band is under the cursor reacts, and only while the
			// roaming window belongs to the same window layout. Every other branch clears the
			// colours and resets DropPermission.
			if (IsVisible && !_draftTree.IsOverlay)
			{
				if (FeedbackDrag.RoamingWindow != null)
				{
					IWindow thisWindow = Window.GetWindow(this) as IWindow;
					if (FeedbackDrag.RoamingWindow.WindowLayoutManager.Id == thisWindow.WindowLayoutManager.Id)
					{
						DraftDraggedNode sourceNode = (FeedbackDrag.RoamingWindow.Content as DraftDraggedNode);
						if (sourceNode != null)
						{
							_nodeModel.RequiredDropAfter = false;
							Point relativePoint = this.PointFromScreen(new Point(cursorScreenCoordinates.X, cursorScreenCoordinates.Y));
							// The header band runs from Y = 1 to the item height minus the
							// children's height. For example, an item 120 high with 100 of
							// children has a band from 1 to 20.
							if (relativePoint.X >= 0
								&& relativePoint.X <= this.ActualWidth
								&& relativePoint.Y >= 1
								&& relativePoint.Y <= this.ActualHeight - _itemsPresenter.ActualHeight)
							{
								// loc is the item's top edge relative to the tree: within 30 of
								// the tree's top ScrollDown is called, and within 30 of its bottom
								// ScrollUp is called.
								Point loc = TransformToAncestor(_draftTree).Transform(new Point(0, 0));
								if (loc.Y < _AUTO_SCROLL_TRESHOLD)
								{
									_draftTree.ScrollDown();
								}
								else if (loc.Y > _draftTree.ActualHeight - _AUTO_SCROLL_TRESHOLD)
								{
									_draftTree.ScrollUp();
								}
								_errorIndicator.ClearValue(BackgroundProperty);
								_expander.ClearValue(BackgroundProperty);
								_itemHeader.ClearValue(BackgroundProperty);

								// DropPermission is set to Expected just before NodeDragOver is
								// raised, so the colour shown on each move reflects the answer the
								// handlers gave on the previous move.
								if (_nodeModel.DropPermission == DropPermissionEnum.Forbidden)
								{
									Brush errorBrush = FindResource("PopupErrorBckgndBrush") as Brush;
									// An item with an error keeps its own indicator background.
									if (!_nodeModel.HasError)
									{
										_errorIndicator.Background = errorBrush;
									}
									_expander.Background = _itemHeader.Background = errorBrush;
									sourceNode.Tag = null;
								}
								else if (_nodeModel.DropPermission == DropPermissionEnum.Into)
								{
									Brush allowedBrush = FindResource("TreeDropAllowedBrush") as Brush;
									if (!_nodeModel.HasError)
									{
										_errorIndicator.Background = allowedBrush;
									}
									_expander.Background = _itemHeader.Background = allowedBrush;
								}

								_nodeModel.DropPermission = DropPermissionEnum.Expected;
								// Marks a drop after the node when the cursor is in the lowest
								// fifth of the header band, e.g. Y above 16 for a band 20 high.
								_nodeModel.RequiredDropAfter = relativePoint.Y > (ActualHeight - _itemsPresenter.ActualHeight) * 0.8;
								RaiseEvent(new TreeDragEventArgs(NodeDragOverEvent, _nodeModel, sourceNode.DataContext as ExplorerTreeItemModel, null, (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control));
							}
							else
							{
								_errorIndicator.ClearValue(BackgroundProperty);
								_expander.ClearValue(BackgroundProperty);
								_itemHeader.ClearValue(BackgroundProperty);
								_nodeModel.DropPermission = DropPermissionEnum.Undefined;
							}
						}
						else
						{
							_errorIndicator.ClearValue(BackgroundProperty);
							_expander.ClearValue(BackgroundProperty);
							_itemHeader.ClearValue(BackgroundProperty);
							_nodeModel.DropPermission = DropPermissionEnum.Undefined;
						}
					}
					else
					{
						_errorIndicator.ClearValue(BackgroundProperty);
						_expander.ClearValue(BackgroundProperty);
						_itemHeader.ClearValue(BackgroundProperty);
						_nodeModel.DropPermission = DropPermissionEnum.Undefined;
					}
				}
				else
				{
					_errorIndicator.ClearValue(BackgroundProperty);
					_expander.ClearValue(BackgroundProperty);
					_itemHeader.ClearValue(BackgroundProperty);
					_nodeModel.DropPermission = DropPermissionEnum.Undefined;
				}
			}
		}

		private void FeedbackDrag_Drop(Point cursorScreenCoordinates)
		{
			// Reset first on every item, whether or not it receives the drop.
			_nodeModel.DropPermission = DropPermissionEnum.Undefined;

			if (IsVisible && !_draftTree.IsOverlay)
			{
				if (FeedbackDrag.RoamingWindow != null)
				{
					IWindow thisWindow = Window.GetWindow(this) as IWindow;
					if (FeedbackDrag.RoamingWindow.WindowLayoutManager.Id == thisWindow.WindowLayoutManager.Id)
					{
						DraftDraggedNode sourceNode = (FeedbackDrag.RoamingWindow.Content as DraftDraggedNode);
						if (sourceNode != null)
						{
							Point relativePoint = this.PointFromScreen(new Point(cursorScreenCoordinates.X, cursorScreenCoordinates.Y));
							if (relativePoint.X >= 0
								&& relativePoint.X <= this.ActualWidth
								&& relativePoint.Y >= 1
								&& relativePoint.Y <= this.ActualHeight - _itemsPresenter.ActualHeight)
							{
								// In test mode, the drop is recorded when the roaming window
								// closes.
								if (GuiSettings.ProductInfo.IsTestMode)
								{
									FeedbackDrag.RoamingWindow.Closed += delegate { Recorder.Instance.AddTreeNodeDropAction(this); };
								}
								// The roaming window is closed before NodeDropped is raised, and
								// only by the item under the cursor.
								FeedbackDrag.CloseRoamingWindow(_draftTree);
								RaiseEvent(new TreeDragEventArgs(NodeDroppedEvent, _nodeModel, sourceNode.DataContext as BaseTreeItem, null, (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control));
							}
						}
					}
				}

				// Every visible, non-overlay item clears its drop colours, whether or not it
				// received the drop.
				_errorIndicator.ClearValue(BackgroundProperty);
				_expander.ClearValue(BackgroundProperty);
				_itemHeader.ClearValue(BackgroundProperty);
			}
		}

		private void FeedbackDrag_DragInterrupted()
		{
			// Clears the drop state and colours on every subscribed item, with no visibility
			// check.
			_nodeModel.DropPermission = DropPermissionEnum.Undefined;
			_errorIndicator.ClearValue(BackgroundProperty);
			_expander.ClearValue(BackgroundProperty);
			_itemHeader.ClearValue(BackgroundProperty);
		}

		private void HeaderText_ToolTipOpening(object sender, ToolTipEventArgs e)
		{
			// If the transform fails, the tooltip is shown as usual.
			if (_headerText.TransformToAncestor(_draftTree).TryTransform(new Point(_headerText.ActualWidth, 0), out var point))
			{
				if (point.X <= _draftTree.ActualWidth) // To prevent showing the tooltip when the whole header fits into the tree
				{
					e.Handled = true;
				}
			}
		}

		private void ErrorIndicator_MouseDown(object sender, MouseButtonEventArgs e)
		{
			// Clicks on the indicator of a node without an error pass through.
			if (_nodeModel.HasError)
			{
				e.Handled = true;
				RaiseEvent(new TreeEventArgs(ErrorDescriptionInvokedEvent, _nodeModel));
			}
		}

		private void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// This is the answer to NodeDragStarted. The press flag is cleared so the coming
			// release does not select, true undocks, and the value is always reset to null
			// afterwards. Nothing happens while the tree is hidden.
			if (string.CompareOrdinal(e.PropertyName, "IsDragPermitted") == 0)
			{
				if (_draftTree != null && _draftTree.IsVisible)
				{
					_isLmbDownOnThisNode = false;
					if (_nodeModel.IsDragPermitted.HasValue)
					{
						if (_nodeModel.IsDragPermitted.Value)
						{
							Undock();
						}
					}
					_nodeModel.IsDragPermitted = null;
				}
			}
			else if (string.CompareOrdinal(e.PropertyName, "IsHeaderEditModeStarted") == 0)
			{
				// The edit starts only while the tree is visible.
				if (_draftTree != null && _draftTree.IsVisible)
				{
					BeginEditHeader();
				}
			}
		}

		private void ItemHeader_MouseMove(object sender, MouseEventArgs e)
		{
			// Overlay trees need Ctrl held to start a drag.
			if (_isLmbDownOnThisNode && e.LeftButton == MouseButtonState.Pressed)
			{
				if (!_draftTree.IsOverlay || (_draftTree.IsOverlay && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control))
				{
					Point relativePoint = e.GetPosition(this);
					if (_dragTrigger == null)
					{
						_dragTrigger = this.PointToScreen(relativePoint);
					}
					else
					{
						Point screenPoint = this.PointToScreen(relativePoint);
						// Either axis exceeding the threshold starts the drag. For example, with a
						// threshold of 4, moving from (100,100) to (103,105) starts one, because 5
						// > 4.
						if (Math.Abs(_dragTrigger.Value.X - screenPoint.X) > _dragTriggerTreshold
							|| Math.Abs(_dragTrigger.Value.Y - screenPoint.Y) > _dragTriggerTreshold)
						{
							this._dragTrigger = null;
							// Any earlier answer is cleared before asking listeners whether the
							// drag may start.
							_nodeModel.IsDragPermitted = null;
							RaiseEvent(new TreeDragEventArgs(NodeDragStartedEvent, _nodeModel, _nodeModel, _draftTree.AccentedNodes,(Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control));
						}
					}
				}
			}
		}

		private void CommandExecuted(object sender, RoutedEventArgs e)
		{
			// Every executed command in the item is stopped here, but only toggle buttons are
			// forwarded; the cast requires the toggle's DataContext to be a StateAwareModel.
			e.Handled = true;

			ToggleButtonBase toggle = e.OriginalSource as ToggleButtonBase;
			if (toggle != null)
			{
				RaiseEvent(new TreeStateEventArgs(NodeStateCommandEvent, _nodeModel, ((StateAwareModel)toggle.DataContext).Command.WParam));
			}
		}

		/// <summary>
		/// Called on load and on theme change. It re-reads the Background binding of each label
		/// whose DataContext is an attribute model; the arguments are not used.
		/// </summary>
		private void AttributeBrushChanged(object sender, EventArgs e)
		{
			DraftAttributesBar attributesBar = GuiUtils.VisualTreeHelper.GetChild<DraftAttributesBar>(this);
			if (attributesBar != null)
			{
				IEnumerable<FrameworkElement> labels
					= GuiUtils.VisualTreeHelper.GetChildren<FrameworkElement>(attributesBar).Where(el => el.DataContext is IDraftAttribute || el.DataContext is EmptyAttributeModel || el.DataContext is PageNumberAttributeModel);
				foreach (FrameworkElement label in labels)
				{
					label.GetBindingExpression(BackgroundProperty)?.UpdateTarget();
				}
			}
		}

		private void AttributesBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// These three handlers mark the bar's mouse events handled, so clicks on the
			// attributes bar stop there as handled events.
			e.Handled = true;
		}

		private void AttributesBar_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
		{
			e.Handled = true;
		}

		private void AttributesBar_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
		{
			e.Handled = true;
		}

		private void OnRequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
		{
			// While the tree model's lock is set, scroll requests from this item are swallowed;
			// arrow-key navigation lifts the lock on the basis model only while the base key
			// handling runs.
			if (((BaseTreeModel)_draftTree.DataContext).LockBringIntoView)
			{
				e.Handled = true;
			}
		}

		private bool AllowedSelectEventOnMouseDown()
		{
			// False only for an accented node clicked without Shift, which defers selection to
			// mouse up.
			if (_nodeModel.IsAccented && (Keyboard.Modifiers & ModifierKeys.Shift) != ModifierKeys.Shift)
			{
				return false;
			}

			return true;
		}

		#endregion
		
		#region Implementation of ITestHintable

		public string GetHint()
		{
			// The hint is the header's text form, so it requires a non-null Header.
			return Header.ToString();
		}

		#endregion
	}

	#endregion
}
