/*
 * Shows docking targets inside a window's client area while a feedback drag is running. While the
 * overlay is available and loaded, it listens to the static FeedbackDrag events. On each move it
 * tests the cursor against three template rectangles (left, right, bottom) and lights at most one,
 * with a permitted or an impossible brush. That choice is kept in _dockingPermittedType and in the
 * visible highlight. The drop handler reads both to hand the dragged panel or toolbar model to the
 * matching DockingHub, and records undo steps for toolbars. The hubs are assigned from outside,
 * and if the template lacks any of the three rectangles, move and drop do nothing.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using GuiElements.ApplicationModels;
using GuiElements.Common;
using GuiResources;
using GuiElements.UICustomization;
using GuiElements.ToolBarTray.Model;
using System.Windows.Shapes;

namespace GuiElements.Docking
{
	/// <summary>
	/// Class of UI control - dockings visibility in instances of main window's client area,
	/// so dockings can be accessed from inner parts of a window instead of their borders only.
	/// </summary>
	public class DockingOverlay : Control
	{
		/// <summary>
		/// Starts false while Visibility keeps its default, so an overlay never set through
		/// IsAvailable still subscribes in Loaded if it is visible.
		/// </summary>
		private bool _isAvailable = false;

		private DockingHub _leftHub  = null;
		private DockingHub _rightHub = null;
		private DockingHub _bottomHub = null;

		/// <summary>
		/// Result of the latest DragMove, which the drop handler reads. Forbidden means a drop is
		/// ignored. It is reset at the start of every move and after a processed drop.
		/// </summary>
		private DockingPermittedType _dockingPermittedType = DockingPermittedType.Forbidden;

		/// <summary>
		/// Template parts that stay null until OnApplyTemplate finds rectangles with the matching
		/// PART_ names.
		/// </summary>
		private Rectangle _leftHighlight   = null;
		private Rectangle _rightHighlight  = null;
		private Rectangle _bottomHighlight = null;

		/// <summary>
		/// Initializes static members of the <see cref="DockingOverlay"/> class.
		/// </summary>
		static DockingOverlay()
		{
			// Makes WPF use the default style keyed by this type, which has to supply a template
			// with the three PART_ rectangles.
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(DockingOverlay), new FrameworkPropertyMetadata(typeof(DockingOverlay)));
		}
		
		internal bool IsAvailable
		{
			get
			{
				return _isAvailable;
			}
			set
			{
				// Setting the same value again neither toggles visibility nor touches the event
				// subscriptions.
				if (_isAvailable != value)
				{
					_isAvailable = value;

					if (_isAvailable)
					{
						Visibility = Visibility.Visible;
						SubscribeDragDrop();
					}
					else
					{
						Visibility = Visibility.Collapsed;
						UnsubscribeDragDrop();
					}
				}
			}
		}

		/// <inheritdoc cref="FrameworkElement.OnInitialized(EventArgs)" />
		protected override void OnInitialized(System.EventArgs e)
		{
			base.OnInitialized(e);

			// Tying subscription to Loaded and Unloaded means an overlay removed from the visual
			// tree drops its handlers from the static events, which would otherwise keep it
			// referenced.
			Loaded += DockingOverlay_Loaded;
			Unloaded += DockingOverlay_Unloaded;
		}

		private void DockingOverlay_Loaded(object sender, RoutedEventArgs e)
		{
			// An overlay collapsed by IsAvailable stays unsubscribed until it is made available.
			if (Visibility == Visibility.Visible)
				SubscribeDragDrop();
		}

		private void DockingOverlay_Unloaded(object sender, RoutedEventArgs e)
		{
			UnsubscribeDragDrop();
		}

		/// <summary>
		/// Subscribes this overlay to FeedbackDrag events.
		/// </summary>
		public void SubscribeDragDrop()
		{
			// Removing first keeps exactly one handler per event, even when both Loaded and
			// IsAvailable subscribe; removing a handler that is not attached has no effect.
			UnsubscribeDragDrop();

			FeedbackDrag.DragMove += OnFeedbackDragMove;
			FeedbackDrag.Drop += OnFeedbackDragDrop;
			FeedbackDrag.DragInterrupted += OnFeedbackDragInterrupted;
		}

		/// <summary>
		/// Unsubscribes this overlay from FeedbackDrag events.
		/// </summary>
		public void UnsubscribeDragDrop()
		{
			FeedbackDrag.DragMove -= OnFeedbackDragMove;
			FeedbackDrag.Drop -= OnFeedbackDragDrop;
			FeedbackDrag.DragInterrupted -= OnFeedbackDragInterrupted;
		}

		/// <summary>
		/// Gets or sets the left hub.
		/// </summary>
		public DockingHub LeftHub
		{
			get { return _leftHub; }
			set { _leftHub = value; }
		}

		/// <summary>
		/// Gets or sets the right hub.
		/// </summary>
		public DockingHub RightHub
		{
			get { return _rightHub; }
			set { _rightHub = value; }
		}

		/// <summary>
		/// Gets or sets the bottom hub.
		/// </summary>
		public DockingHub BottomHub
		{
			get { return _bottomHub; }
			set { _bottomHub = value; }
		}

		/// <inheritdoc cref="FrameworkElement.OnApplyTemplate()" />
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			// The `as` casts give null for a missing or non-Rectangle part, and the drag handlers
			// then return at once.
			_leftHighlight  = GetTemplateChild("PART_LeftHighlight")  as Rectangle;
			_rightHighlight = GetTemplateChild("PART_RightHighlight") as Rectangle;
			_bottomHighlight = GetTemplateChild("PART_BottomHighlight") as Rectangle;
		}

		/// <summary>
		/// Permitted uses the focused-input brush and Impossible uses the error brush; both show
		/// the rectangle and register this overlay as FeedbackDrag.HighlightElement. Any other type
		/// hides all highlights, and a null target does nothing.
		/// </summary>
		private void HighlightDocking(System.Windows.Shapes.Rectangle targetHighlight, DockingPermittedType highlightType)
		{
			if (targetHighlight != null)
			{
				if (highlightType == DockingPermittedType.Permitted)
				{
					FeedbackDrag.HighlightElement = this;

					targetHighlight.Visibility = Visibility.Visible;
					targetHighlight.Fill = System.Windows.Application.Current.Resources["InputBorderFocusedBrush"] as SolidColorBrush;
				}
				else if (highlightType == DockingPermittedType.Impossible)
				{
					FeedbackDrag.HighlightElement = this;

					targetHighlight.Visibility = Visibility.Visible;
					targetHighlight.Fill = System.Windows.Application.Current.Resources["RegaularTreeErrorBrush"] as SolidColorBrush;
				}
				else
					HighlightDockingOff();
			}
		}

		private void HighlightDockingOff()
		{
			if (_leftHighlight != null && _rightHighlight != null)
			{
				_leftHighlight.Visibility = Visibility.Hidden;
				_rightHighlight.Visibility = Visibility.Hidden;
			}

			if (_bottomHighlight != null)
				_bottomHighlight.Visibility = Visibility.Hidden;
		}

		/// <summary>
		/// Every move starts from Forbidden with all highlights hidden, so a highlight stays lit
		/// only while the cursor remains over it and the checks below pass again.
		/// </summary>
		private void OnFeedbackDragMove(Point cursorScreenCoordinates)
		{
			if (_leftHighlight == null ||
				_rightHighlight == null ||
				_bottomHighlight == null)
				return;

			_dockingPermittedType = DockingPermittedType.Forbidden;
			HighlightDockingOff();

			IWindow window = Window.GetWindow(this) as IWindow;
			FrameworkElement content = FeedbackDrag.RoamingWindow?.Content as FrameworkElement;

			// Only content from a roaming window that shares this overlay's layout manager Id is
			// considered, so an overlay does not offer targets for another window's layout. Only
			// panels and toolbars are handled.
			if (content != null && FeedbackDrag.RoamingWindow.WindowLayoutManager.Id == window.WindowLayoutManager.Id)
			{
				if (FeedbackDrag.ObjectType == DragObjectType.Panel || FeedbackDrag.ObjectType == DragObjectType.ToolBar)
				{
					Rectangle highlight = null;
					// The cursor is mapped into each rectangle's own coordinates, and it counts as
					// inside for 0 to ActualWidth and 0 to ActualHeight, inclusive. For example,
					// on a 40×300 left rectangle, (12, 150) is a hit; (-3, 150) is a miss, so the
					// right rectangle is tested next.
					Point highlightPoint = _leftHighlight.PointFromScreen(new Point(cursorScreenCoordinates.X, cursorScreenCoordinates.Y));

					// Left docking check
					if (_leftHub != null &&
						highlightPoint.X >= 0.0 && highlightPoint.X <= _leftHighlight.ActualWidth &&
						highlightPoint.Y >= 0.0 && highlightPoint.Y <= _leftHighlight.ActualHeight)
					{
						// The first rectangle that contains the cursor and has a hub wins. A hit
						// that then fails these content checks still stops the later rectangles
						// from being tested. Left and right reject
						// ExtendedPropertiesMasterDetailSubModel content and any hub with a docked
						// ribbon selector.
						if (!(content.DataContext is ExtendedPropertiesMasterDetailSubModel) && !_leftHub.IsRibbonSelectorDocked)
						{
							if (FeedbackDrag.ObjectType == DragObjectType.ToolBar)
							{
								if (_leftHub.IsToolBarDockPermitted())
									highlight = _leftHighlight;
							}
							else if (FeedbackDrag.ObjectType == DragObjectType.Panel)
								highlight = _leftHighlight;
						}
					}
					else
					{
						highlightPoint = _rightHighlight.PointFromScreen(new Point(cursorScreenCoordinates.X, cursorScreenCoordinates.Y));

						// Right docking check
						if (_rightHub != null &&
							highlightPoint.X >= 0.0 && highlightPoint.X <= _rightHighlight.ActualWidth &&
							highlightPoint.Y >= 0.0 && highlightPoint.Y <= _rightHighlight.ActualHeight)
						{
							if (!(content.DataContext is ExtendedPropertiesMasterDetailSubModel) && !_rightHub.IsRibbonSelectorDocked)
							{
								if (FeedbackDrag.ObjectType == DragObjectType.ToolBar)
								{
									if (_rightHub.IsToolBarDockPermitted())
										highlight = _rightHighlight;
								}
								else if (FeedbackDrag.ObjectType == DragObjectType.Panel)
									highlight = _rightHighlight;
							}
						}
						else
						{
							// The bottom target is the reverse of left and right: it accepts only
							// ExtendedPropertiesMasterDetailSubModel content.
							highlightPoint = _bottomHighlight.PointFromScreen(new Point(cursorScreenCoordinates.X, cursorScreenCoordinates.Y));

							// Bottom docking check
							if (_bottomHub != null &&
								highlightPoint.X >= 0.0 && highlightPoint.X <= _bottomHighlight.ActualWidth &&
								highlightPoint.Y >= 0.0 && highlightPoint.Y <= _bottomHighlight.ActualHeight &&
								content.DataContext is ExtendedPropertiesMasterDetailSubModel)
							{
								if (FeedbackDrag.ObjectType == DragObjectType.ToolBar)
								{
									if (_bottomHub.IsToolBarDockPermitted())
										highlight = _bottomHighlight;
								}
								else if (FeedbackDrag.ObjectType == DragObjectType.Panel)
									highlight = _bottomHighlight;
							}
						}
					}

					// Panels are permitted outright. A toolbar is permitted only if
					// IsAddToolBarPermitted allows it for this window; otherwise it is marked
					// Impossible and its message is kept for the drop. Without a window or toolbar
					// drag data, the state stays Forbidden and HighlightDocking hides everything.
					if (highlight != null)
					{
						switch (FeedbackDrag.ObjectType)
						{
							case DragObjectType.Panel:
								_dockingPermittedType = DockingPermittedType.Permitted;
								break;

							case DragObjectType.ToolBar:
								ToolBarDragData toolBar = FeedbackDrag.DragDropData as ToolBarDragData;

								if (window != null && toolBar != null)
								{
									if (toolBar.IsAddToolBarPermitted(window))
										_dockingPermittedType = DockingPermittedType.Permitted;
									else
									{
										_dockingPermittedType = DockingPermittedType.Impossible;
										FeedbackDrag.DropMessage = toolBar.Message_ToolBarAlreadyExist;
									}
								}
								break;
						}

						HighlightDocking(highlight, _dockingPermittedType);
					}
				}
			}
		}

		/// <summary>
		/// Acts only when the last move left a non-Forbidden state and no other handler has
		/// processed this drop. Marking DropProcessed and closing the roaming window keeps other
		/// listeners from handling the same drop.
		/// </summary>
		private void OnFeedbackDragDrop(Point cursorScreenCoordinates)
		{
			if (_leftHighlight == null ||
				_rightHighlight == null ||
				_bottomHighlight == null)
				return;

			FrameworkElement content = FeedbackDrag.RoamingWindow?.Content as FrameworkElement;

			if (content != null && _dockingPermittedType != DockingPermittedType.Forbidden && !FeedbackDrag.DropProcessed)
			{
				switch (FeedbackDrag.ObjectType)
				{
					case DragObjectType.Panel:
						AdoptModel(content.DataContext);
						break;

					case DragObjectType.ToolBar:
						// This is a direct cast, so toolbar content whose DataContext is not a
						// ToolBarSegmentModel throws here.
						ToolBarSegmentModel toolBarModel = (ToolBarSegmentModel)content.DataContext;
						OnDropToolBar(toolBarModel);
						break;
				}

				FeedbackDrag.DropProcessed = true;
				FeedbackDrag.CloseRoamingWindow(null);

				HighlightDockingOff();
				// Resetting here stops a later drop with no new move from reusing this target.
				_dockingPermittedType = DockingPermittedType.Forbidden;
			}
		}

		private void OnDropToolBar(ToolBarSegmentModel toolBarModel)
		{
			// Reads the roaming window, which is still open here because the drop handler closes
			// it only after this call.
			LayoutManager.LayoutManager windowManager = FeedbackDrag.RoamingWindow.WindowLayoutManager;
			ToolBarSetModel model = (ToolBarSetModel)windowManager.Ribbon.DataContext;
			ToolBarSetDescription desc = ResourcesManager.ResourcesData.GetToolBarSet(model.SetID);

			ToolBarDragData dragData = (ToolBarDragData)FeedbackDrag.DragDropData;

			// In the Impossible case, nothing is adopted; the message stored during the move is
			// pushed into this layout manager's message feed.
			if (_dockingPermittedType == DockingPermittedType.Permitted)
			{
				// AddUndo runs before, and AddRedo after, the adoption and the customization add,
				// so the operation captures both states before it goes onto UndoStack. A toolbar
				// ID unknown to the resources skips all of this without any message.
				if (dragData.DragFromDlg) // ToolBar is dragged from 'Edit Toolbars' dialog
				{
					ToolBarDescription toolDescription = ResourcesManager.ResourcesData.GetToolBar(toolBarModel.LayoutObjectID);

					if (toolDescription != null)
					{
						AddToolBarOperation addToolBar = new AddToolBarOperation(desc.Id, toolDescription, windowManager);
						addToolBar.AddUndo();

						AdoptModel(toolBarModel);
						ResourcesManager.Customizing_AddToolBar(desc.Id, toolDescription, windowManager);

						addToolBar.AddRedo();

						UndoStack.Add(addToolBar);
						ResourcesManager.UpdateUI(); 
					}
				}
				else // ToolBar is dragged on the window
				{
					// A layout snapshot is taken only in customize mode; outside that mode, moving
					// a toolbar on the window leaves nothing on UndoStack.
					ToolBarSetLayoutOperation recordpanelsSizes = null;
					if (UICustomization.UICustomization.IsCustomizeMode)
					{
						recordpanelsSizes = new ToolBarSetLayoutOperation(windowManager);
						recordpanelsSizes.AddUndo();
					}

					AdoptModel(toolBarModel);

					if (recordpanelsSizes != null) // Has to be after AdoptModel for UndoStack
					{
						recordpanelsSizes.AddRedo();
						UndoStack.Add(recordpanelsSizes);
					}
				}
			}
			else if (_dockingPermittedType == DockingPermittedType.Impossible)
				MessageFeedModel.Model(windowManager.Id).Push(FeedbackDrag.DropMessage);
		}

		/// <summary>
		/// The target is chosen by which highlight is visible, checked left, then right, then
		/// bottom. This relies on the move handler having lit only the current target. A null model
		/// or an unassigned hub adopts nothing.
		/// </summary>
		private void AdoptModel(object model)
		{
			if (model != null)
			{
				if (_leftHighlight != null && _leftHighlight.Visibility == Visibility.Visible)
					_leftHub?.AdoptFromOverlay(model, LayoutDockEnum.LeftHub);
				else if (_rightHighlight != null && _rightHighlight.Visibility == Visibility.Visible)
					_rightHub?.AdoptFromOverlay(model, LayoutDockEnum.RightHub);
				else if (_bottomHighlight != null && _bottomHighlight.Visibility == Visibility.Visible)
					_bottomHub?.AdoptFromOverlay(model, LayoutDockEnum.BottomHub);
			}
		}

		/// <summary>
		/// Only hides the highlights. _dockingPermittedType keeps its value until the next DragMove
		/// resets it.
		/// </summary>
		private void OnFeedbackDragInterrupted()
		{
			if (_leftHighlight != null && _rightHighlight != null)
			{
				_leftHighlight.Visibility = Visibility.Hidden;
				_rightHighlight.Visibility = Visibility.Hidden;
			}

			if (_bottomHighlight != null)
				_bottomHighlight.Visibility = Visibility.Hidden;
		}
	}
}
