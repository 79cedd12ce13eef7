/*
 * Shows one ToolBar per segment of the bound SegmentsTrayModel and keeps that list in step with
 * the model's collection changes while the tray is available. It is also a drop target for the
 * global FeedbackDrag session. Drag-move events pick a drop band index or reorder a dragged
 * command button inside the hovered segment, and draw a TargetAdorner edge highlight. The drop
 * event then adopts the toolbar into the parent DockingHub, recording undo data where needed, or
 * applies the button drag data. Availability is switched on in Loaded and off in Unloaded; it
 * governs whether the drag events are subscribed and the toolbars are rebuilt.
 */
using GuiUtils;
using GuiElements.ApplicationModels;
using GuiElements.Common;
using GuiElements.Docking.Model;
using GuiElements.LayoutManager;
using GuiElements.ToolBarTray;
using GuiElements.ToolBarTray.Model;
using GuiElements.UICustomization;
using GuiResources;
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;

namespace GuiElements.Docking
{
    /// <summary>
    /// Interaction logic for SegmentsTray.xaml
    /// </summary>
    internal partial class SegmentsTray : System.Windows.Controls.ToolBarTray
    {
        /// <summary>
        /// Bound tray model taken from DataContext; its CollectionChanged handler is moved whenever
        /// DataContext changes, so at most this one model feeds the tray.
        /// </summary>
        private SegmentsTrayModel _model;
        /// <summary>
        /// Lazily found DockingHub ancestor; stays null until GetHub finds one, and is then kept.
        /// </summary>
        private DockingHub _hub;

        /// <summary>
        /// Outcome of the latest drag-move test; it is reset to Forbidden on every move and after a
        /// drop, and a drop is ignored while it is Forbidden.
        /// </summary>
        private DockingPermittedType _dockingPermittedType;

        /// <summary>
        /// Band index where a dragged toolbar would land: -1 when the cursor is outside the tray,
        /// otherwise a hovered band or ToolBars.Count for after the last band.
        /// </summary>
        private int _dropTargetIndex;
        /// <summary>
        /// Adorner layer fetched in Loaded; highlight adorners are added to and removed from it.
        /// </summary>
        private AdornerLayer _adornerLayer;
        private TargetAdorner _targetAdorner;

        /// <summary>
        /// Backing field for IsAvailable; the setter acts only when the value actually changes.
        /// </summary>
        private bool _isAvailable;        
        /// <summary>
        /// Last screen point handled by OnMoveButton, so repeated move events at the same position
        /// do no work.
        /// </summary>
        private Point _lastScreenPoint;


        public SegmentsTray()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Lifecycle events are attached here, after XAML initialization, so every loaded/unloaded
        /// cycle switches availability.
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            Loaded += SegmentsTray_Loaded;
            Unloaded += SegmentsTray_Unloaded;
        }

        /// <summary>
        /// Turning availability on rebuilds all toolbars from the model, subscribes to FeedbackDrag
        /// and shows the tray. Turning it off unsubscribes and collapses the tray, leaving the
        /// current ToolBars as they are.
        /// </summary>
        public bool IsAvailable
        {
            get
            {
                return _isAvailable;
            }
            set
            {
                if (_isAvailable != value)
                {
                    _isAvailable = value;
                    if (_isAvailable)
                    {
                        // ResetToolBars reads _model, so a tray model must already be set before
                        // the tray becomes available.
                        ResetToolBars();
                        SubscribeDragDrop();
                        Visibility = Visibility.Visible;
                    }
                    else
                    {
                        UnsubscribeDragDrop();
                        Visibility = Visibility.Collapsed;
                    }
                }
            }
        }

        /// <summary>
        /// Copies each toolbar's current MaxHeight into its segment model, so the model records the
        /// height the bar is limited to.
        /// </summary>
        public void UpdateHeightExtendedData()
        {
            foreach (ToolBar bar in ToolBars)
            {
                ToolBarSegmentModel model = (ToolBarSegmentModel)bar.DataContext;
                model.ExtendedDataStruct = new ToolBarExtendedData(bar.MaxHeight);
            }
        }

        /// <summary>
        /// Looks up the ToolBar bound to the given segment model; if none is bound, the overload
        /// below receives null and does nothing.
        /// </summary>
        public void ResetToolBarHeight(ToolBarSegmentModel model)
        {
            ToolBar toolBar = ToolBars.FirstOrDefault(n => n.DataContext == model);
            ResetToolBarHeight(toolBar);
        }

        /// <summary>
        /// Removes local Height and MaxHeight values so the bar sizes by its content again, and
        /// stores NaN in the model to mark that there is no fixed height.
        /// </summary>
        public void ResetToolBarHeight(ToolBar toolBar)
        {
            if (toolBar != null)
            {
                toolBar.ClearValue(MaxHeightProperty);
                toolBar.ClearValue(HeightProperty);
                ((ToolBarSegmentModel)toolBar.DataContext).ExtendedDataStruct = new ToolBarExtendedData(Double.NaN);
            }
        }

        /// <summary>
        /// Returns false both when no toolbar is bound to the model and when its bound toolbar has
        /// nothing in overflow.
        /// </summary>
        public bool HasOverflowItems(ToolBarSegmentModel model)
        {
            ToolBar toolBar = ToolBars.FirstOrDefault(n => n.DataContext == model);
            if (toolBar != null && toolBar.HasOverflowItems)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Handles DataContext changes: detaches the handler from the old model before attaching it
        /// to the new one, so a replaced model no longer drives this tray.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (e.Property == DataContextProperty)
            {
                if (_model != null)
                {
                    _model.CollectionChanged -= Model_CollectionChanged;
                }
		
		SegmentsTrayModel newModel = DataContext as SegmentsTrayModel;
                if (newModel != null)
                {
                    newModel.CollectionChanged += Model_CollectionChanged;
                }
                _model = newModel;
            }
        }

        /// <summary>
        /// Finds the DockingHub on first use and caches it; returns null when the tray has no such
        /// ancestor.
        /// </summary>
        private DockingHub GetHub()
        {
            if (_hub == null)
            {
                _hub = GuiUtils.VisualTreeHelper.GetParent<DockingHub>(this);
            }
            return _hub;
        }

        /// <summary>
        /// Changes are ignored while the tray is unavailable, because becoming available again
        /// calls ResetToolBars, which rebuilds everything from the model.
        /// </summary>
        private void Model_CollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (IsAvailable)
            {
                switch (e.Action)
                {
                case NotifyCollectionChangedAction.Add:
                {
                    // Only the first new item is used. An index at or past the end appends, and
                    // BandIndex takes the append position. For example, with 3 bars, a
                    // NewStartingIndex of 5 appends at 3.
                    if (e.NewStartingIndex >= ToolBars.Count)
                    {
                        ToolBars.Add(new LateralSegment(_model) { DataContext = e.NewItems[0], BandIndex = ToolBars.Count });
                    }
                    else
                    {
                        ToolBars.Insert(e.NewStartingIndex, new LateralSegment(_model) { DataContext = e.NewItems[0], BandIndex = e.NewStartingIndex });
                    }

                    // Measuring with unlimited space forces the tray to lay out the changed band
                    // list at once.
                    Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
                    return;
                }
                case NotifyCollectionChangedAction.Remove:
                {
                    // A removal index beyond the current bars has no matching toolbar, so it is
                    // skipped.
                    if (e.OldStartingIndex >= ToolBars.Count)
                    {
                        return;
                    }
                    ToolBars.RemoveAt(e.OldStartingIndex);
                    return;
                }
                // Move, Reset and any other action rebuild all bars from the model, so every
                // BandIndex matches its item's position again.
                case NotifyCollectionChangedAction.Move:
                    ResetToolBars();
                    return;
                case NotifyCollectionChangedAction.Reset:
                    break;
                default:
                    break;
                }
                ResetToolBars();

            }
        }

        /// <summary>
        /// Rebuilds the bar list from scratch. Walking from the last item down and inserting at 0
        /// keeps the bars in model order. For example, items [a,b,c] are inserted as c, then b
        /// before c, then a, giving [a,b,c] with BandIndex 0..2.
        /// </summary>
        private void ResetToolBars()
        {
            ToolBars.Clear();
            for (int i = _model.Items.Count - 1; i >= 0; i--)
            {
                ToolBar toolBar = new LateralSegment(_model) { DataContext = _model[i], BandIndex = i };
                ToolBars.Insert(0, toolBar);

                // When the setting is on, each segment restores its latest command as its bar is
                // rebuilt.
                if (GuiSettings.Settings.SaveLatestCommand)
                {
                    _model[i].RestoreLatestCommand(null);
                }
            }
            Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
        }

        /// <summary>
        /// Detaching from the model and clearing availability also drops the FeedbackDrag
        /// subscriptions, so an unloaded tray no longer reacts to drags.
        /// </summary>
        private void SegmentsTray_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_model != null)
            {
                _model.CollectionChanged -= Model_CollectionChanged;
            }
            IsAvailable = false;
        }

        /// <summary>
        /// Runs on every load. The handler is removed before it is added, so repeated loads never
        /// attach it twice.
        /// </summary>
        private void SegmentsTray_Loaded(object sender, RoutedEventArgs e)
        {
            if (_model != null)
            {
                _model.CollectionChanged -= Model_CollectionChanged;
                _model.CollectionChanged += Model_CollectionChanged;
            }
            _adornerLayer = AdornerLayer.GetAdornerLayer(this);
            IWindow win = GetHub() != null ? Window.GetWindow(_hub) as IWindow : null;
            // While the window's layout manager is suspended for a context switch, the tray stays
            // unavailable: hidden, with no drag handling.
            if (win != null && win.WindowLayoutManager.IsSuspendedForContextSwitch)
            {
                IsAvailable = false;
            }
            else
            {
                IsAvailable = true;
            }
        }

        /// <summary>
        /// Forbidden clears any existing highlight. Only the Top and Bottom sides with a target
        /// draw a new adorner, and each call adds one. The caller is expected to clear the previous
        /// adorner first, as OnFeedbackDragMove does.
        /// </summary>
        private void HighlightDocking(FrameworkElement targetElement, Dock side, DockingPermittedType highlightType)
        {
            if (highlightType == DockingPermittedType.Forbidden)
            {
                HighlightDockingOff();
            }
            else if (side == Dock.Top && targetElement != null)
            {
                // Registers this tray as the element currently highlighted by the drag session.
                _targetAdorner = new TargetAdorner(targetElement, Dock.Top, highlightType);
                _adornerLayer.Add(_targetAdorner);
                FeedbackDrag.HighlightElement = this;
            }
            else if (side == Dock.Bottom && targetElement != null)
            {
                _targetAdorner = new TargetAdorner(targetElement, Dock.Bottom, highlightType);
                _adornerLayer.Add(_targetAdorner);
                FeedbackDrag.HighlightElement = this;
            }
        }

        /// <summary>
        /// Paints a strip of the configured resize-widget thickness along the top or bottom edge of
        /// the adorned toolbar, marking where a dragged bar would go.
        /// </summary>
        private class TargetAdorner : Adorner
        {
            /// <summary>
            /// Strip thickness read once from application resources in the static constructor.
            /// </summary>
            private static double _size;
            private static Brush _highlightBrush;
            private static Pen _highlightPen;
            /// <summary>
            /// Edge the strip is drawn on; any side other than Top or Bottom draws nothing.
            /// </summary>
            private Dock _side;


	    static TargetAdorner()
            {
                _size = (double)Application.Current.Resources["ResizeWidgetDefaultSize"];
                _highlightPen = new Pen(_highlightBrush, 1);
            }


	    /// <summary>
	    /// Picks the fill brush from application resources by highlight type; for other types the
	    /// brush is left as it was.
	    /// </summary>
	    public TargetAdorner(UIElement adornedElement, Dock side, DockingPermittedType highlightType) : base(adornedElement)
            {
                _side = side;
                if (highlightType == DockingPermittedType.Impossible)
                {
                    _highlightBrush = Application.Current.Resources["RegaularTreeErrorBrush"] as Brush;
                }
                else if (highlightType == DockingPermittedType.Permitted)
                {
                    _highlightBrush = Application.Current.Resources["InputBorderFocusedBrush"] as Brush;
                }
            }

            /// <summary>
            /// The strip spans the full rendered width. For example, with a RenderSize height of 30
            /// and a strip size of 4, the bottom strip covers y from 26 to 30.
            /// </summary>
            protected override void OnRender(DrawingContext drawingContext)
            {
                switch (_side)
                {
                    case Dock.Top:
                        {
                            drawingContext.DrawRectangle(_highlightBrush,
                                _highlightPen, new Rect(new Point(0, 0),
                                new Size(RenderSize.Width, _size)));
                            break;
                        }
                    case Dock.Bottom:
                        {
                            drawingContext.DrawRectangle(_highlightBrush,
                                _highlightPen, new Rect(new Point(0, RenderSize.Height - _size),
                                new Size(RenderSize.Width, _size)));
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Removes the current highlight adorner if there is one; calling it with no adorner does
        /// nothing.
        /// </summary>
        private void HighlightDockingOff()
        {
            if (_targetAdorner != null)
            {
                _adornerLayer.Remove(_targetAdorner);
                _targetAdorner = null;
            }
        }

        /// <summary>
        /// Unsubscribing first keeps each handler attached only once, even if this is called
        /// repeatedly.
        /// </summary>
        private void SubscribeDragDrop()
        {
            UnsubscribeDragDrop();

            FeedbackDrag.DragMove += OnFeedbackDragMove;
            FeedbackDrag.Drop += OnFeedbackDragDrop;
            FeedbackDrag.DragInterrupted += OnFeedbackDragInterrupted;
        }

        private void UnsubscribeDragDrop()
        {
            FeedbackDrag.DragMove -= OnFeedbackDragMove;
            FeedbackDrag.Drop -= OnFeedbackDragDrop;
            FeedbackDrag.DragInterrupted -= OnFeedbackDragInterrupted;
        }

        /// <summary>
        /// Entry point for every drag move. State is reset first, so a point outside any target
        /// leaves the drop forbidden with index -1 and no highlight.
        /// </summary>
        private void OnFeedbackDragMove(Point p)
        {
            _dockingPermittedType = DockingPermittedType.Forbidden;
            _dropTargetIndex = -1;
            HighlightDockingOff();

            IWindow wnd = Window.GetWindow(this) as IWindow;
            FrameworkElement roamingElement = FeedbackDrag.RoamingWindow?.Content as FrameworkElement;
            // Only drags whose roaming window belongs to the same layout manager as this tray's
            // window are handled.
            if (roamingElement != null && FeedbackDrag.RoamingWindow.WindowLayoutManager.Id == wnd.WindowLayoutManager.Id)
            {
                switch (FeedbackDrag.ObjectType)
                {
                    case DragObjectType.ToolBar:
                        OnMoveToolBar(p);
                        break;
                    case DragObjectType.Button:
                        OnMoveButton(p, (ToolBarSplitCommandModel)roamingElement.DataContext);
                        break;
                }
            }
        }

        /// <summary>
        /// Hit-tests a dragged toolbar against the tray and its bands to choose the drop index and
        /// the highlighted edge.
        /// </summary>
        private void OnMoveToolBar(Point point)
        {
            Point localPoint = PointFromScreen(point);
            // Narrow horizontal margins on both sides are excluded. For example, with a width of
            // 200 and a margin of 5, X must lie strictly between 5 and 195, while Y may be
            // anywhere from 0 to the height.
            if (localPoint.X > DockingSplitter.DockingAdditionalMouseOverSize && localPoint.X <  ActualWidth - DockingSplitter.DockingAdditionalMouseOverSize
                && localPoint.Y >= 0 && localPoint.Y <= ActualHeight)
            {
                IWindow wnd = Window.GetWindow(this) as IWindow;
                ToolBarDragData dragData = FeedbackDrag.DragDropData as ToolBarDragData;

                if (wnd != null && dragData != null)
                {
                    FrameworkElement targetElement = null;
                    Dock targetSide = Dock.Left;

                    if (dragData.IsAddToolBarPermitted(wnd))
                    {
                        _dockingPermittedType = DockingPermittedType.Permitted;
                    }
                    else
                    {
                        _dockingPermittedType = DockingPermittedType.Impossible;
                        FeedbackDrag.DropMessage = dragData.Message_ToolBarAlreadyExist;
                    }

                    // The first band that contains the point wins; the new bar would be placed at
                    // that index, so its top edge is highlighted.
                    for (int i = 0; i < ToolBars.Count; i++)
                    {
                        Point localToolBarPoint = TransformToDescendant(ToolBars[i]).Transform(localPoint);
                        if (localToolBarPoint.X >= 0 && localToolBarPoint.X <= ToolBars[i].ActualWidth &&
                            localToolBarPoint.Y >= 0 && localToolBarPoint.Y <= ToolBars[i].ActualHeight)
                        {
                            _dropTargetIndex = i;
                            targetElement = ToolBars[i];
                            targetSide = Dock.Top;
                            break;
                        }
                    }
                    // If no band is hit, the drop appends after the last band and the bottom edge
                    // of the last bar is highlighted. With no bars, the index is 0 and nothing is
                    // highlighted.
                    if (_dropTargetIndex < 0)
                    {
                        _dropTargetIndex = ToolBars.Count;
                        targetElement = ToolBars.Count > 0 ? ToolBars[ToolBars.Count - 1] : null;
                        targetSide = Dock.Bottom;
                    }

                    if (targetElement != null)
                    {
                        HighlightDocking(targetElement, targetSide, _dockingPermittedType);
                    }
                }
            }
        }

        /// <summary>
        /// Moves a dragged command button live across segments while hovering, using the drag data
        /// to remember which segment held it on the previous move.
        /// </summary>
        private void OnMoveButton(Point point, ToolBarSplitCommandModel dragCommandModel)
        {
            // Repeated events at the same screen point are skipped so the model is not reordered
            // twice.
            if (!point.Equals(_lastScreenPoint))
            {
                _lastScreenPoint = point;
                ToolButtonDragData dragData = FeedbackDrag.DragDropData as ToolButtonDragData;
                if (dragData != null)
                {
                    _dockingPermittedType = DockingPermittedType.Permitted;
                    
                    //Поиск TasktBarSegmentModel над которым осуществляется drag эллемента
                    //в переменную toolBarSegmentModel
                    HubModel hubModel = (HubModel)GetHub().DataContext;
                    Point localPoint = PointFromScreen(point);
                    // The visual under the cursor is used to find the LateralSegment it belongs
                    // to; a hit outside any segment takes the else branch below.
                    var frameworkElement = System.Windows.Media.VisualTreeHelper.HitTest(this, localPoint)?.VisualHit as FrameworkElement;
                    LateralSegment lateralSegment = GuiUtils.VisualTreeHelper.GetParent<LateralSegment>(frameworkElement);
                    if (lateralSegment != null)
                    {
                        ToolBarSegmentModel toolBarSegmentModel = (ToolBarSegmentModel)lateralSegment.DataContext;
                        ToolBarSegmentModel lastSegmentModel = dragData.LastSegmentModel;
                        
                        dragCommandModel.IsDragDropHighlight = true;                           
                        // Entering a different segment in the same dock removes the command from
                        // the segment it was previously shown in, before this one becomes the
                        // tracked segment.
                        if (lastSegmentModel != null && !toolBarSegmentModel.Equals(lastSegmentModel) && dragData.LastSegmentDock == hubModel.LayoutDock)
                        {
                            lastSegmentModel.Remove(dragCommandModel);
                        }
                        // Records this segment together with the hub dock and tray index, which
                        // the else branch later compares against.
                        dragData.SetLastSegment(toolBarSegmentModel, hubModel.LayoutDock, _model.Index);
                        
                        // Hovering another command moves the dragged one to that command's
                        // position; the index is read from ActiveItems before the removal.
                        if (frameworkElement.DataContext is ToolBarSplitCommandModel)
                        {
                            //Если курсор над ToolBarSplitCommandModel
                            ToolBarSplitCommandModel hoverCurrent = (ToolBarSplitCommandModel)frameworkElement.DataContext;
                            if (!dragCommandModel.Equals(hoverCurrent))
                            {
                                int index = toolBarSegmentModel.ActiveItems.IndexOf(hoverCurrent);
                                toolBarSegmentModel.Remove(dragCommandModel);
                                toolBarSegmentModel.Insert(index, dragCommandModel);
                            }

                        }
                        //Проверка наличия элементов в OverflowGrid
                        else if (frameworkElement.DataContext is ToolBarSegmentModel && GuiUtils.VisualTreeHelper.GetParent<Thumb>(frameworkElement) == null)
                        {
                            ToggleButton toggleButton = GuiUtils.VisualTreeHelper.GetParent<ToggleButton>(frameworkElement);
                            if (toggleButton != null && toggleButton.Name == "PART_OverflowButton")
                            {
                                // Hovering the overflow toggle button, and not a Thumb, appends
                                // the command to the segment.
                                toolBarSegmentModel.Add(dragCommandModel);
                            }
                        }
                    }
                    else
                    {
                        // Leaving all segments takes the command out of the last tracked segment,
                        // but only when that segment lies in this hub's dock and this tray.
                        ToolBarSegmentModel lastSegmentModel = dragData.LastSegmentModel;
                        if (lastSegmentModel != null && dragData.LastSegmentDock == hubModel.LayoutDock && dragData.LastSegmentsTrayIndex == _model.Index)
                        {
                            lastSegmentModel.Remove(dragCommandModel);

                            //Если после удаления команды в OverflowGrid не осталось элементов,
                            //то возвращаем размер панели
                            if(!HasOverflowItems(lastSegmentModel)){
                                // Once overflow is empty, the bar returns to content height and
                                // every bar's stored height is refreshed.
                                ResetToolBarHeight(lastSegmentModel);
                                UpdateHeightExtendedData();
                            }
                        }
                    }
                }
            }
         }

        /// <summary>
        /// Handles a drop only when the last move allowed it and no other subscriber has processed
        /// it yet.
        /// </summary>
        private void OnFeedbackDragDrop(Point cursorScreenCoordinates)
        {
            FrameworkElement roamingElement = FeedbackDrag.RoamingWindow?.Content as FrameworkElement;
            // FeedbackDrag is shared, so every subscribed tray receives the drop; DropProcessed
            // lets only the first qualifying tray act.
            if (roamingElement != null && _dockingPermittedType != DockingPermittedType.Forbidden && !FeedbackDrag.DropProcessed)
            {
                switch (FeedbackDrag.ObjectType)
                {
                    case DragObjectType.ToolBar:
                        {
                            ToolBarSegmentModel toolBarModel = (ToolBarSegmentModel)roamingElement.DataContext;
                            OnDropToolBar(toolBarModel);
                        }
                        break;
                    case DragObjectType.Button:
                        {
                            ToolBarSplitCommandModel commandModel = (ToolBarSplitCommandModel)roamingElement.DataContext;
                            OnDropButton(commandModel);
                        }
                        break;
                }

                // Marks the drop as handled, closes the roaming window and clears this tray's
                // highlight and drop state.
                FeedbackDrag.DropProcessed = true;
                FeedbackDrag.CloseRoamingWindow(null);
                HighlightDockingOff();
                _dockingPermittedType = DockingPermittedType.Forbidden;
            }
        }

        /// <summary>
        /// Needs a drop index from the last move. Permitted adopts the toolbar into the hub at that
        /// index; Impossible reports the message set during the move.
        /// </summary>
        private void OnDropToolBar(ToolBarSegmentModel toolBarModel)
        {
            if (_dropTargetIndex >= 0 && toolBarModel != null)
            {
                LayoutManager.LayoutManager windowLayoutManager = FeedbackDrag.RoamingWindow.WindowLayoutManager;
                ToolBarDragData dragData = (ToolBarDragData)FeedbackDrag.DragDropData;
                switch (_dockingPermittedType)
                {
                    case DockingPermittedType.Permitted:
                        {
                            
                            // A toolbar dragged from the dialog is resolved through its set and
                            // toolbar descriptions; if either is missing, nothing happens.
                            if (dragData.DragFromDlg)
                            {
                                ToolBarSetModel model = (ToolBarSetModel)windowLayoutManager.Ribbon.DataContext;
                                ToolBarSetDescription toolBarSetDescription = ResourcesManager.ResourcesData.GetToolBarSet(model.SetID);
                                ToolBarDescription toolBarDescriptionAcceptor = ResourcesManager.ResourcesData.GetToolBar(toolBarModel.LayoutObjectID);
                                if (toolBarSetDescription != null && toolBarDescriptionAcceptor != null)
                                {
                                    AddToolBarOperation addToolBar = new AddToolBarOperation(toolBarSetDescription.Id,
                                        toolBarDescriptionAcceptor, windowLayoutManager);
                                    // The undo snapshot is taken before adoption and
                                    // customization, and the redo snapshot after them, so the
                                    // pushed operation can swap between both states.
                                    addToolBar.AddUndo();
                                    GetHub().Adopt(this, toolBarModel, _dropTargetIndex);
                                    ResourcesManager.Customizing_AddToolBar(toolBarSetDescription.Id,
                                        toolBarDescriptionAcceptor, windowLayoutManager);

                                    addToolBar.AddRedo();
                                    UndoStack.Add(addToolBar);

                                    ResourcesManager.UpdateUI();
                                    break;
                                }
                                break;
                            }

                            ToolBarSetLayoutOperation undoAddToolBar = null;
                            // Outside the dialog case, undo data is recorded only in customize
                            // mode; otherwise the adoption is not undoable here.
                            if (UICustomization.UICustomization.IsCustomizeMode)
                            {
                                undoAddToolBar = new ToolBarSetLayoutOperation(windowLayoutManager);
                                undoAddToolBar.AddUndo();
                            }
                            GetHub().Adopt(this, toolBarModel, _dropTargetIndex);
                            if (undoAddToolBar != null)
                            {
                                undoAddToolBar.AddRedo();
                                UndoStack.Add(undoAddToolBar);
                            }
                            break;
                        }
                    // The message was stored in OnMoveToolBar when adding the toolbar was not
                    // permitted, and is pushed to that layout manager's message feed.
                    case DockingPermittedType.Impossible:
                        {
                            MessageFeedModel.Model(windowLayoutManager.Id).Push(FeedbackDrag.DropMessage);
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Clears the button's drag highlight, then lets the drag data apply the move to this
        /// window's layout manager.
        /// </summary>
        private void OnDropButton(ToolBarSplitCommandModel commandModel)
        {
            commandModel.IsDragDropHighlight = false;
            ToolButtonDragData dragData = FeedbackDrag.DragDropData as ToolButtonDragData;
            if (dragData != null)
            {
                IWindow wnd = (IWindow)Window.GetWindow(this);
                dragData.Apply(wnd.WindowLayoutManager);
            }
        }

        /// <summary>
        /// An interrupted drag only removes this tray's highlight; model changes made while
        /// hovering are not undone here.
        /// </summary>
        private void OnFeedbackDragInterrupted()
        {
            HighlightDockingOff();
        }
    }
}
