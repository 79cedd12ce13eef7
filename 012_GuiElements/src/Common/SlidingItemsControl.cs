/*
 * Lets users drag the items of an ItemsControl to reorder them, using a Panel found by the part
 * name PART_SlidingHost. A single item can be dragged, or every item that shares a GroupName moves
 * as a run. A press arms sliding only if it reaches both the preview and the bubbling mouse-down
 * handlers. Mouse moves past a threshold taken from resources then start a WPF DoDragDrop loop,
 * and on each PreviewQueryContinueDrag call _SlideItems moves the dragged element and slides
 * neighbours aside once it crosses their midpoints. When the loop returns,
 * WaitForSlidingToComplete derives the drop index from the displaced neighbours, animates the
 * dragged element(s) and counts the running animations; the completion that brings the count to
 * zero calls _SwapAndReset, which reorders the data through ISwappable (or undocks) and clears the
 * drag state. Every step shares the cached _items array and its group dictionary, which are
 * rebuilt from the container whenever no drag candidate is held.
 */
namespace GuiElements.Common
{
    using GuiUtils;
    using GuiUtils.Debug;
    using GuiUtils.Test;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using VisualTreeHelper = GuiUtils.VisualTreeHelper;


    /// <summary>
    /// Implements ITestSlidingProvider, so test code can pick the dragged element from a widget
    /// with StartTestSliding and commit a move with SlidingMove, bypassing the mouse and animation
    /// path.
    /// </summary>
    public class SlidingItemsControl : ItemsControl, ITestSlidingProvider
    {
        /// <summary>
        /// Attached and inherited, so elements below this control can read the layout direction;
        /// every geometry branch here reads it through GetOrientation(this), and Vertical is the
        /// default.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty =
            DependencyProperty.RegisterAttached("Orientation",
                                                typeof(Orientation),
                                                typeof(SlidingItemsControl),
                                                new FrameworkPropertyMetadata(Orientation.Vertical, FrameworkPropertyMetadataOptions.Inherits));
        /// <summary>
        /// When true, moving the cursor outside the control's bounds during a drag cancels the
        /// drag, and instead of reordering, the dragged content is undocked if it implements
        /// IUndockable.
        /// </summary>
        public static readonly DependencyProperty ReleaseOnMouseLeaveProperty =
            DependencyProperty.Register("ReleaseOnMouseLeave",
                                        typeof(bool),
                                        typeof(SlidingItemsControl),
                                        new FrameworkPropertyMetadata(false));

#pragma warning disable SA1401 // Fields must be private
#pragma warning disable SA1310 // Field names must not contain underscore
        /// <summary>
        /// MouseMove refuses to start a drag while this is false; Loaded and every ResetDrag
        /// restore it through the overridable ResetIsSlidingAllowed.
        /// </summary>
        internal bool IsSlidingAllowed = true;

        /// <summary>
        /// Panel hosting the item containers; its Children order matches _items, so an index into
        /// _items also picks the container whose z-order is raised or lowered.
        /// </summary>
        protected Panel SlidingItemsContainer;

        /// <summary>
        /// Position in _items of the grabbed element; it is the source index passed to
        /// ISwappable.Move and picks which container is lifted.
        /// </summary>
        private int DraggedIndex;
        /// <summary>
        /// Position in _items of the first member of the dragged group; it is set only when the
        /// grabbed element has a GroupName.
        /// </summary>
        private int DraggedGroupIndex;
        /// <summary>
        /// Armed by a press that passed through both PreviewMouseDown and MouseDown; cleared on
        /// mouse-up and on any move that does not start a drag.
        /// </summary>
        private bool _isSlidingInitiated = false;
        /// <summary>
        /// Minimum screen distance, on either axis, between the first qualifying mouse move and a
        /// later one before a drag starts; it is read from application resources on Loaded.
        /// </summary>
        private double _dragTriggerTreshold;
        /// <summary>
        /// Screen point of the first qualifying mouse move; null until then, and reset after every
        /// drag or failed attempt.
        /// </summary>
        private Point? _dragTrigger = null;
        /// <summary>
        /// Element being dragged; code in this control writes it through the DraggedItem setter, so
        /// its IsDragging flag follows it.
        /// </summary>
        private SlidingElement _draggedItem = null;

        ////////////////////////////
        /// GroupSliding
        ////////////////////////////
        private List<SlidingElement> _draggedGroup;

        /// <summary>
        /// Maps each non-empty GroupName to its elements in container order; it is rebuilt with
        /// _items, and its first and last entries give a group's outer edges during hit testing.
        /// </summary>
        private Dictionary<string, List<SlidingElement>> _itemsGroups;

        ////////////////////////////
        private Point _dragCursorStartPoint;
        /// <summary>
        /// Backing field of DropIndex; -1 means there is no drop target.
        /// </summary>
        private int _dropIndex;
        /// <summary>
        /// Number of SlidingElement animations still running after the drop; the completion that
        /// brings it to zero commits the move.
        /// </summary>
        private int _animatedTabsCounter = 0;
        /// <summary>
        /// Elements of the container's children, rebuilt by AcquireSlidingItemsFromContainer when
        /// null or when no candidate is held, and set to null when the item collection becomes
        /// empty.
        /// </summary>
        private SlidingElement[] _items = null;

        /// <summary>
        /// Element under the mouse, chosen on the first qualifying move; while it is set the cache
        /// is not rebuilt, and it becomes DraggedItem once the threshold is passed.
        /// </summary>
        private SlidingElement _dragCandidate = null;
        /// <summary>
        /// Set by QueryContinueDrag when ReleaseOnMouseLeave is on and the cursor leaves the
        /// bounds; it decides between undocking and reordering.
        /// </summary>
        private bool _isDraggedOverboard = false;
        /// <summary>
        /// Top-left of the dragged element (or of the first group member) relative to this control
        /// at drag start; animation offsets are measured from it, and the group animation advances
        /// it member by member.
        /// </summary>
        private Point _draggedItemInitialPos;
        /// <summary>
        /// Opacity taken from the RoamingWindowDefaultOpacity resource; it is applied to dragged
        /// elements and later removed with ClearValue.
        /// </summary>
        private double _opacity;
        /// <summary>
        /// Set by PreviewMouseDown so that MouseDown can tell the same press also reached the
        /// bubbling handler.
        /// </summary>
        private bool _mouseDownPreview = false;
#pragma warning restore SA1310 // Field names must not contain underscore
#pragma warning restore SA1401 // Fields must be private

        /// <summary>
        /// Points the default style key at this type, so the control takes its own theme style;
        /// SetSlidingItemsContainer later looks for a Panel named PART_SlidingHost in the resulting
        /// visual tree.
        /// </summary>
        static SlidingItemsControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SlidingItemsControl), new FrameworkPropertyMetadata(typeof(SlidingItemsControl)));
        }

        private string _slidingGroupName = string.Empty;

        /// <summary>
        /// Starts with no drop target and empty group collections; mouse handlers are attached only
        /// on Loaded and are removed again on Unloaded.
        /// </summary>
        public SlidingItemsControl()
        {
            DropIndex = -1;

            _draggedGroup = new List<SlidingElement>();

            _itemsGroups = new Dictionary<string, List<SlidingElement>>();

            Loaded += SlidingItemsControl_Loaded;

            Unloaded += SlidingItemsControl_Unloaded;
        }

        public static Orientation GetOrientation(System.Windows.DependencyObject target)
        {
            return (Orientation)target.GetValue(OrientationProperty);
        }
        public static void SetOrientation(System.Windows.DependencyObject target, Orientation value)
        {
            target.SetValue(OrientationProperty, value);
        }
        /// <summary>
        /// Wraps ReleaseOnMouseLeaveProperty; Convert.ToBoolean turns the boxed value back into a
        /// bool.
        /// </summary>
        public bool ReleaseOnMouseLeave
        {
            get => Convert.ToBoolean(GetValue(ReleaseOnMouseLeaveProperty));
            set => SetValue(ReleaseOnMouseLeaveProperty, value);
        }

        // this function is fired when user swaps 2 items
        public event Action<int, int> ItemsSwapped;

        /// <summary>
        /// Dropping the cache when the collection becomes empty makes the next
        /// AcquireSlidingItemsFromContainer rebuild it rather than index stale elements.
        /// </summary>
        protected override void OnItemsChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);

            if (Items.Count == 0)
            {
                _items = null;
            }
        }

        /// <summary>
        /// Looks up the host panel by part name only while none is set, so later calls keep the
        /// first panel found; derived controls can override it to supply another panel.
        /// </summary>
        protected virtual void SetSlidingItemsContainer()
        {
            if (SlidingItemsContainer == null)
            {
                SlidingItemsContainer = VisualTreeHelper.GetChild<Panel>(this, "PART_SlidingHost");
            }
        }

        /// <summary>
        /// Called on Loaded and at the end of every drag; a derived class can override it to
        /// compute the permission instead of always granting it.
        /// </summary>
        protected virtual void ResetIsSlidingAllowed()
        {
            IsSlidingAllowed = true;
        }

        /// <summary>
        /// Hook that runs right before DoDragDrop, after the dragged element has been lifted and
        /// its start position recorded.
        /// </summary>
        protected virtual void OnSlidingStarted()
        {
            // Dummy - designated for children
        }

        /// <summary>
        /// Commits a single-item drop: it moves the data item from DraggedIndex to DropIndex
        /// through the DataContext's ISwappable, marks the window layout dirty when the window is
        /// an IWindow, then raises ItemsSwapped with the same two indices; nothing happens while
        /// DropIndex is -1.
        /// </summary>
        protected virtual void Swap()
        {
            if (DropIndex >= 0)
            {
                (DataContext as ISwappable).Move(DraggedIndex, DropIndex);
                (Window.GetWindow(this) as IWindow)?.WindowLayoutManager.SetIsDirty();

                // set is dirty - color management
                ItemsSwapped?.Invoke(DraggedIndex, DropIndex);
            }
        }

        /// <summary>
        /// Commits a group drop with one ISwappable.Move per group member; each call takes whatever
        /// item currently sits at the group's edge slot.
        /// </summary>
        protected virtual void SwapGroup()
        {
            if (DropIndex >= 0)
            {
                var list = DataContext as ISwappable;
                // Forward drop: the item at the group's first index is moved to DropIndex once per
                // member, so a group of 3 starting at index 1 and dropped at 6 gives Move(1, 6)
                // three times.
                if (DraggedIndex < _dropIndex)
                {
                    for (int i = 0; i < _draggedGroup.Count; i++)
                    {
                        list.Move(DraggedGroupIndex, DropIndex);
                    }
                }
                else if (DraggedIndex > _dropIndex)
                {
                    // Backward drop: the source is the group's last slot, so a group of 2 at
                    // indices 4 and 5 gives Move(5, DropIndex) twice. When DraggedIndex equals the
                    // drop index neither loop runs, but the layout is still marked dirty and
                    // ItemsSwapped still fires.
                    int positionShift = _draggedGroup.Count - 1;
                    for (int i = 0; i < _draggedGroup.Count; i++)
                    {
                        list.Move(DraggedGroupIndex + positionShift, DropIndex);
                    }
                }

                (Window.GetWindow(this) as IWindow)?.WindowLayoutManager.SetIsDirty();

                // set is dirty - color management
                ItemsSwapped?.Invoke(DraggedIndex, DropIndex);
            }
        }

        /// <summary>
        /// Returns the cached element array and rebuilds it, along with the group dictionary, only
        /// when the cache is null or no candidate is held, so the set stays fixed during a drag.
        /// </summary>
        protected SlidingElement[] AcquireSlidingItemsFromContainer()
        {
            if ((_items == null) || (_dragCandidate == null))
            {
                if (SlidingItemsContainer == null)
                {
                    SetSlidingItemsContainer();
                }

                try
                {
                    // Each child container is mapped to the SlidingElement found inside it, so
                    // _items[i] lines up with SlidingItemsContainer.Children[i].
                    _items = SlidingItemsContainer.Children.OfType<UIElement>().Where(n => n != null)?
                                                                                .Select(n => { return VisualTreeHelper.GetChild<SlidingElement>(n); })?.ToArray();

                    // Groups are recomputed from scratch, so a renamed or removed group does not
                    // linger.
                    _itemsGroups.Clear();

                    //Update group containers
                    foreach (SlidingElement slidingElement in _items)
                    {
                        if (!string.IsNullOrEmpty(slidingElement.GroupName))
                        {
                            if (_itemsGroups.ContainsKey(slidingElement.GroupName))
                            {
                                _itemsGroups[slidingElement.GroupName].Add(slidingElement);
                            }
                            else
                            {
                                _itemsGroups.Add(slidingElement.GroupName, new List<SlidingElement>() { slidingElement });
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // On failure the cache becomes empty rather than null, so the candidate search
                    // in MouseMove finds nothing and no drag starts; because no candidate is then
                    // held, the next call tries to rebuild.
                    _items = new SlidingElement[0];
                    Logger.Instance.Log(TraceEventType.Error, string.Format(GuiElements.Properties.Internal.Error_SlidingItemsControl_FailedAcquireItems, ex.Message));
                    // swallow, and let it try to 'recover' on next try
                }
            }

            return _items;
        }

        /// <summary>
        /// Detaches the completion handler from every element and stops its animation, so no late
        /// completion can commit; it then resets the counter, DropIndex and the outside flag.
        /// _SwapAndReset runs in halted mode, where DropIndex -1 means no data moves and render
        /// transforms are left as they are.
        /// </summary>
        private void HaltAnimations()
        {
            if (_items != null)
            {
                if (GetOrientation(this) == Orientation.Horizontal)
                {
                    foreach (var item in _items)
                    {
                        item.AnimationCompleted -= SlidingItem_AnimationCompleted;
                        item.IsAnimationRunning = false;
                    }
                }
                else
                {
                    foreach (var item in _items)
                    {
                        item.AnimationCompleted -= SlidingItem_AnimationCompleted;
                        item.IsAnimationRunning = false;
                    }
                }
            }

            _animatedTabsCounter = 0;
            DropIndex = -1;
            _isDraggedOverboard = false;
            _SwapAndReset(isHalted: true);
        }
        /// <summary>
        /// A group drag needs at least two members; a GroupName held by only one element behaves
        /// like a single-item drag.
        /// </summary>
        private bool IsGroupDrag()
        {
            return _draggedGroup.Count > 1;
        }
        /// <summary>
        /// Runs after DoDragDrop returns. It derives the drop index from the displaced elements,
        /// animates the dragged element or group to its final place (or back home), and registers
        /// for animation completion so that _SwapAndReset runs once everything settles.
        /// </summary>
        private void WaitForSlidingToComplete(int dropIndex = -1)
        {
            if (IsDraggingItem || dropIndex != -1)
            {
                var displacedItemsIndices = DisplacedItemsIndices;
                // No displaced neighbours, or a drop outside the control with ReleaseOnMouseLeave
                // set, means no reorder.
                if (displacedItemsIndices == null || displacedItemsIndices.Length == 0 || (ReleaseOnMouseLeave && _isDraggedOverboard))
                {
                    DropIndex = -1;
                }
                else if (DraggedIndex < displacedItemsIndices.Min())
                {
                    // Dragged forward past neighbours: the drop index is the farthest displaced
                    // one. For DraggedIndex 1 with displaced {2, 3}, DropIndex is 3, and a
                    // two-member group gets DropGroupIndex 3 - 1 = 2, the slot where its first
                    // member lands.
                    DropIndex = displacedItemsIndices.Max();
                    DropGroupIndex = DropIndex - (_draggedGroup.Count - 1);
                }
                else if (DraggedIndex > displacedItemsIndices.Max())
                {
                    // Dragged backward: the lowest displaced index. For DraggedIndex 5 with
                    // displaced {2, 3, 4}, DropIndex is 2, which is also where a group's first
                    // member lands.
                    DropIndex = displacedItemsIndices.Min();
                    DropGroupIndex = DropIndex;
                }

                // If DraggedIndex lies between the lowest and highest displaced index, neither
                // branch above runs and DropIndex keeps the value it already had.
                if (DropIndex >= 0)
                {
                    // An element flagged as dragged outside commits at once, without any settle
                    // animation.
                    if (_isDraggedOverboard)
                    {
                        _SwapAndReset();
                        return;
                    }

                    if (IsGroupDrag())
                    {
                        // Index of the group's first member; its resting origin anchors a forward
                        // group drop.
                        int DraggedItemBaseIndex = Array.IndexOf(_items, _draggedGroup[0]);

                        if (GetOrientation(this) == Orientation.Horizontal)
                        {
                            // Running width of the members already placed, so each member lands
                            // right after the previous one.
                            double itemPosition = 0;

                            // Total width of the displaced neighbours; a forward drop shifts the
                            // group this far past its own start.
                            double endPosition = 0;
                            foreach (var item in displacedItemsIndices)
                            {
                                endPosition += _items[item].Width;
                            }

                            for (int i = 0; i < _draggedGroup.Count; i++)
                            {
                                Point currentPosition = _draggedGroup[i].TransformToAncestor(this).Transform(new Point(0, 0));

                                //I need those strange calculations because when dragging oprion,
                                //ActualWidth (or other) doesnt give correct values
                                Point endPositions = _items[DropGroupIndex].PointOfOrigin;
                                // Backward drop: members line up from the origin of the element at
                                // DropGroupIndex, each one offset by the widths before it.
                                Point endPoint = new Point(endPositions.X + itemPosition, 0);

                                if (DropIndex > DraggedIndex)
                                {
                                    // Forward example: with a base origin X of 100, displaced
                                    // widths summing to 120 and members 50 and 30 wide, the
                                    // members end at 220 and 270.
                                    endPositions = _items[DraggedItemBaseIndex].PointOfOrigin;
                                    endPoint = new Point(endPositions.X + endPosition + itemPosition, 0);
                                }

                                itemPosition += _draggedGroup[i].Width;

                                // Both offsets are relative to _draggedItemInitialPos, which is
                                // then advanced by this member's width so that the next member's
                                // offsets are measured from its own start.
                                _draggedGroup[i].BeginSlidingAnimation(currentPosition.X - _draggedItemInitialPos.X, endPoint.X - _draggedItemInitialPos.X);
                                _draggedItemInitialPos.X += _draggedGroup[i].ActualWidth;

                            }
                        }
                        else
                        {
                            // Same placement along Y as the horizontal branch, except that on a
                            // forward drop every member targets the base origin plus the total
                            // displaced height, without adding itemPosition.
                            double itemPosition = 0;

                            double endPosition = 0;
                            foreach (var item in displacedItemsIndices)
                            {
                                endPosition += _items[item].Height;
                            }

                            for (int i = 0; i < _draggedGroup.Count; i++)
                            {
                                Point currentPosition = _draggedGroup[i].TransformToAncestor(this).Transform(new Point(0, 0));

                                //I need those strange ccalculations because when dragging oprion,
                                //ActualWidth (or other) doesnt give correct values
                                Point endPositions = _items[DropGroupIndex].PointOfOrigin;
                                Point endPoint = new Point(0, endPositions.Y + itemPosition);

                                if (DropIndex > DraggedIndex)
                                {
                                    endPositions = _items[DraggedItemBaseIndex].PointOfOrigin;
                                    endPoint = new Point(0, endPositions.Y + endPosition);
                                }

                                itemPosition += _draggedGroup[i].Height;

                                _draggedGroup[i].BeginSlidingAnimation(currentPosition.Y - _draggedItemInitialPos.Y, endPoint.Y - _draggedItemInitialPos.Y);
                                _draggedItemInitialPos.Y += _draggedGroup[i].ActualHeight;
                            }
                        }
                    }
                    else
                    {
                        // animate the _draggedItem to its final resting position
                        var draggedItemCurrentPos = _draggedItem.TransformToAncestor(this).Transform(new Point(0, 0));
                        // Backward drop: the dragged element's near edge goes to the drop
                        // element's origin.
                        Point dropIndexTabPos = _items[DropIndex].PointOfOrigin;
                        if (DropIndex > DraggedIndex)
                        {
                            // Forward drop aligns the far edges: a drop origin X of 200, a drop
                            // width of 80 and a dragged width of 60 give a target X of 220.
                            if (GetOrientation(this) == Orientation.Horizontal)
                            {
                                dropIndexTabPos = _items[DropIndex].PointOfOrigin;
                                dropIndexTabPos = new Point(dropIndexTabPos.X + _items[DropIndex].ActualWidth - _draggedItem.ActualWidth, 0);
                            }
                            else
                            {
                                dropIndexTabPos = _items[DropIndex].PointOfOrigin;
                                dropIndexTabPos = new Point(0, dropIndexTabPos.Y + _items[DropIndex].ActualHeight - _draggedItem.ActualHeight);
                            }
                        }

                        if (GetOrientation(this) == Orientation.Horizontal)
                        {
                            // The animation runs from the element's current displacement to the
                            // target displacement, both taken relative to where it stood when the
                            // drag began.
                            _draggedItem.BeginSlidingAnimation(draggedItemCurrentPos.X - _draggedItemInitialPos.X, dropIndexTabPos.X - _draggedItemInitialPos.X);
                        }
                        else
                        {
                            _draggedItem.BeginSlidingAnimation(draggedItemCurrentPos.Y - _draggedItemInitialPos.Y, dropIndexTabPos.Y - _draggedItemInitialPos.Y);
                        }
                    }

                    // Counts every element still animating, displaced neighbours included, so the
                    // commit waits for all of them.
                    foreach (var item in _items.Where(n => n.IsAnimationRunning))
                    {
                        _animatedTabsCounter++;
                        item.AnimationCompleted += SlidingItem_AnimationCompleted;
                    }
                }
                else if (dropIndex == -1)
                {
                    // Released outside with no drop index: the content is undocked with no return
                    // animation.
                    if (ReleaseOnMouseLeave && _isDraggedOverboard)
                    {
                        _SwapAndReset();
                        return;
                    }

                    // The no-argument BeginSlidingAnimation sends each member back toward its
                    // not-dragged position, as in the single-item case below.
                    if (IsGroupDrag())
                    {
                        foreach (var item in _draggedGroup)
                        {
                            item.BeginSlidingAnimation();

                            _animatedTabsCounter++;
                            item.AnimationCompleted += SlidingItem_AnimationCompleted;
                        }
                    }
                    else
                    {
                        // animate the _draggedItem to its initial, not-dragged position
                        _draggedItem.BeginSlidingAnimation();

                        _animatedTabsCounter++;
                        _draggedItem.AnimationCompleted += SlidingItem_AnimationCompleted;

                        // DropIndex stays -1 here, so once this animation completes, _SwapAndReset
                        // moves no data.
                        return;
                    }
                }
                else
                {
                    // A caller-supplied drop index is used when none was derived from the
                    // displaced elements, and the commit waits for whatever is still animating.
                    DropIndex = dropIndex;
                    foreach (var item in _items.Where(n => n.IsAnimationRunning))
                    {
                        _animatedTabsCounter++;
                        item.AnimationCompleted += SlidingItem_AnimationCompleted;
                    }
                }
            }
        }

        /// <summary>
        /// Each completion detaches itself and decrements the counter, and the one that reaches
        /// zero commits; with three running animations, the third completion triggers
        /// _SwapAndReset.
        /// </summary>
        private void SlidingItem_AnimationCompleted(SlidingElement sender)
        {
            sender.AnimationCompleted -= SlidingItem_AnimationCompleted;

            _animatedTabsCounter--;
            if (_animatedTabsCounter == 0)
            {
                _SwapAndReset();
            }
        }

        /// <summary>
        /// Final step of every drag: it restores the lifted container's z-order, commits the move
        /// or undocks, and unless halted resets every element's transform and animation state; the
        /// finally block clears the drag state even when committing throws.
        /// </summary>
        private void _SwapAndReset(bool isHalted = false)
        {
            try
            {
                // Puts the grabbed element's container back at z-index 0, undoing the lift made
                // when the drag started.
                Panel.SetZIndex(SlidingItemsContainer.Children[DraggedIndex], 0);

                if (ReleaseOnMouseLeave && _isDraggedOverboard)
                {
                    if (_draggedItem.Content is IUndockable undockable)
                    {
                        undockable.Undock();
                    }
                }
                else
                {
                    if (IsGroupDrag())
                    {
                        SwapGroup();
                    }
                    else
                    {
                        Swap();
                    }

                    // In test mode the drop is recorded with the drop index, against the element
                    // whose Uid contains DragWidget, or against the dragged element when none is
                    // found.
                    if (GuiSettings.ProductInfo.IsTestMode)
                    {
                        var dragWidget = VisualTreeHelper.FindWithCondition(_draggedItem, true, c => c.Uid.Contains("DragWidget"));
                        Recorder.Instance.AddSlidingAction(dragWidget ?? _draggedItem, _dropIndex);
                    }
                }

                // When halted, render transforms and animation conditions are left untouched.
                if (!isHalted)
                {
                    if (_items != null)
                    {
                        foreach (var item in _items)
                        {
                            (item as SlidingElement).ResetRenderTransform();
                            (item as SlidingElement).ResetAnimationConditions();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Log(TraceEventType.Error, string.Format(GuiElements.Properties.Internal.Error_SlidingItemsControl_SwapFailed, ex.Message));
            }
            finally
            {
                ResetDrag();
            }
        }
        /// <summary>
        /// Clears all per-drag state: it allows sliding again, returns keyboard focus to the
        /// element saved at drag start, removes the drag opacity from the dragged element and the
        /// group members, and sets DropIndex back to -1.
        /// </summary>
        private void ResetDrag()
        {
            ResetIsSlidingAllowed();
            Keyboard.Focus(ElementToReturnFocus);
            ElementToReturnFocus = null;
            _draggedItem?.ClearValue(UIElement.OpacityProperty);
            foreach (var item in _draggedGroup)
            {
                item.ClearValue(UIElement.OpacityProperty);
            }
            _draggedGroup.Clear();
            _dragTrigger = null;
            _dragCandidate = null;

            DropIndex = -1;
            // InitialOffset is zeroed before the reference is cleared; the DraggedItem setter then
            // removes the element's IsDragging flag.
            DraggedItem.InitialOffset = 0;
            DraggedItem = null;
        }
        /// <summary>
        /// Called on each drag-loop tick with the cursor in control coordinates. It moves the
        /// dragged element(s) with the cursor, then tests every other movable, non-animating
        /// element against the dragged bounds to decide whether it slides aside or goes back.
        /// </summary>
        private void _SlideItems(Point cursorInTabControl)
        {
            try
            {
                if (GetOrientation(this) == Orientation.Horizontal)
                {
                    // assure dragged item cannot be dragged outside the tab control domain
                    double translateX = cursorInTabControl.X - _dragCursorStartPoint.X;
                    // The offset applied is the cursor's travel since the drag started, added to
                    // the element's InitialOffset; outside the control's width the transform is
                    // not updated, so the element stays where it last was.
                    if (cursorInTabControl.X > 0 && cursorInTabControl.X < this.ActualWidth)
                    {
                        if (IsGroupDrag())
                        {
                            foreach (var item in _draggedGroup)
                            {
                                item.RenderTransform = new TranslateTransform(item.InitialOffset + translateX, 0);
                            }
                        }
                        else
                        {
                            _draggedItem.RenderTransform = new TranslateTransform(_draggedItem.InitialOffset + translateX, 0);
                        }
                    }
                }
                else
                {
                    // The vertical branch moves only _draggedItem, even during a group drag.
                    double translateY = cursorInTabControl.Y - _dragCursorStartPoint.Y;
                    if (cursorInTabControl.Y > 0 && cursorInTabControl.Y < this.ActualHeight)
                    {
                        var transfrom = new TranslateTransform(0, _draggedItem.InitialOffset + translateY);
                        _draggedItem.RenderTransform = transfrom;
                    }
                }

                // Outer corners of the dragged element or group in container coordinates; for a
                // group, the first member gives the top-left and the last member the bottom-right.
                Point _draggedTopLeft;
                Point _draggedBottomRight;
                if (IsGroupDrag())
                {
                    SlidingElement lastDraggedItem = _draggedGroup[_draggedGroup.Count - 1];

                    _draggedTopLeft = _draggedGroup[0].TransformToAncestor(SlidingItemsContainer).Transform(new Point(0, 0));
                    _draggedBottomRight = lastDraggedItem.TransformToAncestor(SlidingItemsContainer).Transform(new Point(lastDraggedItem.ActualWidth, lastDraggedItem.ActualHeight));
                }
                else
                {
                    _draggedTopLeft = _draggedItem.TransformToAncestor(SlidingItemsContainer).Transform(new Point(0, 0));
                    _draggedBottomRight = _draggedItem.TransformToAncestor(SlidingItemsContainer).Transform(new Point(_draggedItem.ActualWidth, _draggedItem.ActualHeight));
                }

                double translation = 0;
                double halfItem = 0;

                // Neighbour loop: it skips the dragged element and the group members, and leaves
                // elements that cannot move or are mid-animation for a later tick.
                for (int i = 0; i < _items.Length; i++)
                {
                    if (i == DraggedIndex)
                    {
                        continue;
                    }
                    else
                    {
                        if (IsGroupDrag() && _draggedGroup.Contains(_items[i]))
                        {
                            continue;
                        }
                        else
                        {

                            if (_items[i].CanMove && (!_items[i].IsAnimationRunning))
                            {
                                Point _itemTopLeft;
                                Point _itemBottomRight;

                                // The corners are mapped into the neighbour's own coordinates, so
                                // comparing them with half its size tests overlap with its
                                // midpoint; for a grouped neighbour the top-left maps through its
                                // group's first member and the bottom-right through its last, so
                                // the group is passed as a unit.
                                if (String.IsNullOrEmpty(_items[i].GroupName))
                                {
                                    _itemTopLeft = this.TransformToDescendant(_items[i]).Transform(_draggedTopLeft);
                                    _itemBottomRight = this.TransformToDescendant(_items[i]).Transform(_draggedBottomRight);
                                }
                                else
                                {
                                    _itemTopLeft = this.TransformToDescendant(_itemsGroups[_items[i].GroupName][0]).Transform(_draggedTopLeft);
                                    _itemBottomRight = this.TransformToDescendant(_itemsGroups[_items[i].GroupName][_itemsGroups[_items[i].GroupName].Count - 1]).Transform(_draggedBottomRight);
                                }

                                if (GetOrientation(this) == Orientation.Horizontal)
                                {
                                    halfItem = _items[i].ActualWidth * 0.5;
                                    if (IsGroupDrag())
                                    {
                                        double widthGroup = 0;
                                        foreach (SlidingElement item in _draggedGroup)
                                        {
                                            widthGroup += item.ActualWidth;
                                        }

                                        // The slide distance is the whole dragged run plus its
                                        // outer margins; members 50 and 30 wide with margins of 2
                                        // and 2 give 84.
                                        translation = widthGroup + _draggedGroup[0].Margin.Left + _draggedGroup[_draggedGroup.Count - 1].Margin.Right;
                                    }
                                    else
                                    {
                                        translation = _draggedItem.ActualWidth + _draggedItem.Margin.Left + _draggedItem.Margin.Right;
                                    }

                                    // Neighbour after the dragged element: once the dragged
                                    // bottom-right passes its midpoint, it slides by -translation
                                    // and records index i. For a width of 80, halfItem is 40, so a
                                    // mapped X of 45 displaces it. A displaced neighbour gets the
                                    // no-argument animation when the top-left is also before the
                                    // midpoint, or when the bottom-right falls back before it.
                                    if (DraggedIndex < i)
                                    {
                                        if (_itemBottomRight.X > halfItem)
                                        {
                                            if (_items[i].DisplacementIndex < 0)
                                            {
                                                _items[i].BeginSlidingAnimation(-translation, i, _itemBottomRight);
                                            }
                                            else if (_itemTopLeft.X < halfItem)
                                            {
                                                _items[i].BeginSlidingAnimation();
                                            }
                                        }
                                        else if (_items[i].DisplacementIndex >= 0)
                                        {
                                            _items[i].BeginSlidingAnimation();
                                        }
                                    }
                                    else
                                    {
                                        // Neighbour before the dragged element: the mirror case,
                                        // keyed on the dragged top-left passing the midpoint, with
                                        // a slide of +translation.
                                        if (_itemTopLeft.X < halfItem)
                                        {
                                            if (_items[i].DisplacementIndex < 0)
                                            {
                                                _items[i].BeginSlidingAnimation(translation, i, _itemTopLeft);
                                            }
                                            else if (_itemBottomRight.X > halfItem)
                                            {
                                                _items[i].BeginSlidingAnimation();
                                            }
                                        }
                                        else if (_items[i].DisplacementIndex >= 0)
                                        {
                                            _items[i].BeginSlidingAnimation();
                                        }
                                    }
                                }
                                else
                                {
                                    // Vertical tests use the same rules along Y, with translation
                                    // taken from _draggedItem alone.
                                    halfItem = _items[i].ActualHeight / 2;
                                    translation = _draggedItem.ActualHeight + _draggedItem.Margin.Top + _draggedItem.Margin.Bottom;

                                    if (DraggedIndex < i)
                                    {
                                        if (_itemBottomRight.Y > halfItem)
                                        {
                                            if (_items[i].DisplacementIndex < 0)
                                            {
                                                _items[i].BeginSlidingAnimation(-translation, i, _itemBottomRight);
                                            }
                                            else if (_itemTopLeft.Y < halfItem)
                                            {
                                                _items[i].BeginSlidingAnimation();
                                            }
                                        }
                                        else if (_items[i].DisplacementIndex >= 0)
                                        {
                                            _items[i].BeginSlidingAnimation();
                                        }
                                    }
                                    else
                                    {
                                        if (_itemTopLeft.Y < halfItem)
                                        {
                                            if (_items[i].DisplacementIndex < 0)
                                            {
                                                _items[i].BeginSlidingAnimation(translation, i, _itemTopLeft);
                                            }
                                            else if (_itemBottomRight.Y > halfItem)
                                            {
                                                _items[i].BeginSlidingAnimation();
                                            }
                                        }
                                        else if (_items[i].DisplacementIndex >= 0)
                                        {
                                            _items[i].BeginSlidingAnimation();
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure while sliding stops all animations and resets without moving data.
                Logger.Instance.Log(TraceEventType.Error, string.Format(GuiElements.Properties.Internal.Error_SlidingItemsControl_SlidingFailed, ex.Message));
                HaltAnimations();
            }
        }

        /// <summary>
        /// Both resources are read on every load and cast directly, so they must exist as doubles.
        /// The mouse handlers are attached here and detached in Unloaded.
        /// </summary>
        private void SlidingItemsControl_Loaded(object sender, RoutedEventArgs e)
        {
            _dragTriggerTreshold = (double)Application.Current.Resources["DragTriggerTreshold"];
            _opacity = (double)Application.Current.Resources["RoamingWindowDefaultOpacity"];

            ResetIsSlidingAllowed();
            SetSlidingItemsContainer();

            MouseMove += SlidingItemsControl_MouseMove;
            MouseDown += SlidingItemsControl_MouseDown;
            PreviewMouseDown += SlidingItemsControl_PreviewMouseDown;
            MouseUp += SlidingItemsControl_MouseUp;
        }

        /// <summary>
        /// Also detaches the drag handlers that MouseMove and ForceSliding attach.
        /// </summary>
        private void SlidingItemsControl_Unloaded(object sender, RoutedEventArgs e)
        {
            MouseMove -= SlidingItemsControl_MouseMove;
            MouseDown -= SlidingItemsControl_MouseDown;
            PreviewMouseDown -= SlidingItemsControl_PreviewMouseDown;
            MouseUp -= SlidingItemsControl_MouseUp;
            PreviewQueryContinueDrag -= SlidingItemsControl_QueryContinueDrag;
            GiveFeedback -= SlidingItemsControl_GiveFeedback;
        }

        /// <summary>
        /// PreviewMouseDown tunnels before any child sees the press, so this flag records that a
        /// press started inside the control.
        /// </summary>
        private void SlidingItemsControl_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            _mouseDownPreview = true;
        }

        /// <summary>
        /// Turning off default cursors stops the standard drag-drop cursors from being shown while
        /// an element slides.
        /// </summary>
        private void SlidingItemsControl_GiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            e.UseDefaultCursors = false;
            e.Handled = true;
        }

        /// <summary>
        /// Runs repeatedly while the DoDragDrop loop lasts, and is where the visual sliding is
        /// driven from.
        /// </summary>
        private void SlidingItemsControl_QueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {
            if (_draggedItem != null && e.Action == DragAction.Continue)
            {
                WinAPI.POINT p = new WinAPI.POINT();
                if (WinAPI.GetPhysicalCursorPos(ref p))
                {
                    // The physical cursor position from Win32 is converted from screen coordinates
                    // into this control's coordinates.
                    Point mcphysical = this.PointFromScreen(new Point(p.X, p.Y));

                    // Reset on each tick, so only the last tick before the loop ends decides
                    // whether the drop counts as outside.
                    _isDraggedOverboard = false;
                    GuiElements.ToolBarTray.CustomizingSegment customizingSegment = _draggedItem.Content as GuiElements.ToolBarTray.CustomizingSegment;

                    if (ReleaseOnMouseLeave)
                    {
                        // Outside means beyond any edge of the control or, for CustomizingSegment
                        // content, lower than that segment's height; cancelling ends DoDragDrop,
                        // and nothing slides on this tick.
                        if (mcphysical.X < 0 || mcphysical.X > this.ActualWidth
                            || mcphysical.Y < 0 || mcphysical.Y > this.ActualHeight
                            || (customizingSegment != null && mcphysical.Y > customizingSegment.ActualHeight))
                        {
                            e.Action = DragAction.Cancel;
                            e.Handled = true;
                            _isDraggedOverboard = true;

                            return;
                        }
                    }

                    _SlideItems(mcphysical);
                }
            }
        }

        private void SlidingItemsControl_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Releasing the button disarms sliding, so a later move without a new press never
            // starts a drag.
            _isSlidingInitiated = false;
            _mouseDownPreview = false;
        }

        /// <summary>
        /// Reached only when no child handled the press, since a plain += handler skips handled
        /// events; together with the preview flag this arms sliding.
        /// </summary>
        private void SlidingItemsControl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (_mouseDownPreview)
            {
                _isSlidingInitiated = true;
            }

            _mouseDownPreview = false;
        }

        /// <summary>
        /// Each qualifying move attaches the drag handlers once (removed, then re-added), caches
        /// the elements and picks the element under the mouse. The first move records a screen
        /// trigger point, and a later move more than the threshold away on either axis starts the
        /// drag: with a trigger at (100, 50) and a threshold of 4, a move to (103, 55) gives a Y
        /// distance of 5 and starts it.
        /// </summary>
        private void SlidingItemsControl_MouseMove(object sender, MouseEventArgs e)
        {
            if (!FeedbackDrag.Lock && _isSlidingInitiated && (e.LeftButton == MouseButtonState.Pressed) && IsSlidingAllowed && (_draggedItem == null) && !IsAnimationRunning)
            {
                PreviewQueryContinueDrag -= SlidingItemsControl_QueryContinueDrag;
                PreviewQueryContinueDrag += SlidingItemsControl_QueryContinueDrag;

                GiveFeedback -= SlidingItemsControl_GiveFeedback;
                GiveFeedback += SlidingItemsControl_GiveFeedback;

                AcquireSlidingItemsFromContainer();

                if (_dragCandidate == null)
                {
                    _dragCandidate = _items.Where(n => n != null && n.IsMouseOver).FirstOrDefault();
                }

                if ((_dragCandidate != null) && (_dragCandidate.CanMove))
                {
                    // The focused element is saved for ResetDrag to restore, and focus is cleared
                    // for the duration of the drag.
                    if (Keyboard.FocusedElement != null)
                    {
                        ElementToReturnFocus = Keyboard.FocusedElement;
                    }

                    Keyboard.ClearFocus();

                    Point mouseDown = e.GetPosition(this);

                    if (!_dragTrigger.HasValue)
                    {
                        _dragTrigger = PointToScreen(mouseDown);
                    }
                    else
                    {
                        Point dragAbsolute = PointToScreen(mouseDown);
                        if (Math.Abs(_dragTrigger.Value.X - dragAbsolute.X) > _dragTriggerTreshold ||
                            Math.Abs(_dragTrigger.Value.Y - dragAbsolute.Y) > _dragTriggerTreshold)
                        {

                            try
                            {
                                DraggedItem = _dragCandidate;
                                DraggedIndex = Array.IndexOf(_items, _draggedItem);

                                // A grouped element drags every element that shares its GroupName
                                // (ordinal match), in container order, and DraggedGroupIndex is
                                // the first one's index.
                                if (!String.IsNullOrEmpty(_draggedItem.GroupName))
                                {
                                    _draggedGroup.AddRange(_items.Where(n => String.Compare(n.GroupName, _draggedItem.GroupName, StringComparison.Ordinal) == 0).ToList());

                                    DraggedGroupIndex = Array.IndexOf(_items, _draggedGroup[0]);
                                }
                                // Every dragged element is dimmed, and its container is raised to
                                // z-index 1 so it draws over the neighbours it passes.
                                if (_draggedGroup.Count > 1)
                                {
                                    foreach (var item in _draggedGroup)
                                    {
                                        item.Opacity = _opacity;
                                        Panel.SetZIndex(SlidingItemsContainer.Children[Array.IndexOf(_items, item)], 1);
                                    }
                                }
                                else
                                {
                                    DraggedItem.Opacity = _opacity;
                                    Panel.SetZIndex(SlidingItemsContainer.Children[DraggedIndex], 1);
                                }

                                _dragCursorStartPoint = mouseDown;
                                if (_draggedGroup.Count > 1)
                                {
                                    _draggedItemInitialPos = _draggedGroup[0].TransformToAncestor(this).Transform(new Point(0, 0));
                                }
                                else
                                {
                                    _draggedItemInitialPos = _draggedItem.TransformToAncestor(this).Transform(new Point(0, 0));
                                }

                                OnSlidingStarted();
                                // DoDragDrop blocks until the drag loop ends;
                                // WaitForSlidingToComplete then settles the drop from the
                                // displacements _SlideItems left behind.
                                DragDrop.DoDragDrop(this, _draggedItem, DragDropEffects.All);
                                WaitForSlidingToComplete();
                            }
                            catch (Exception ex)
                            {
                                // A failed start disarms sliding and forgets the candidate and the
                                // trigger point.
                                _isSlidingInitiated = false;
                                _mouseDownPreview = false;
                                _dragCandidate = null;
                                _dragTrigger = null;

                                Logger.Instance.Log(TraceEventType.Error, string.Format(GuiElements.Properties.Internal.Error_SlidingItemsControl_FailedBeginDrag, ex.Message));
                            }
                        }
                    }
                }
            }
            else
            {
                // Any move that does not meet the start conditions disarms sliding, so a drag
                // needs a new press; it also drops the candidate, which lets the next attempt
                // rebuild the cache.
                _isSlidingInitiated = false;
                _mouseDownPreview = false;
                _dragCandidate = null;
                _dragTrigger = null;
            }
        }

        /// <summary>
        /// Starts a drag on a given element without the threshold check or the group collection;
        /// the caller's position becomes the animation origin, and the current mouse position
        /// becomes the cursor start.
        /// </summary>
        internal void ForceSliding(SlidingElement dragCandidate, Point itemInitialPos)
        {
            PreviewQueryContinueDrag -= SlidingItemsControl_QueryContinueDrag;
            PreviewQueryContinueDrag += SlidingItemsControl_QueryContinueDrag;

            GiveFeedback -= SlidingItemsControl_GiveFeedback;
            GiveFeedback += SlidingItemsControl_GiveFeedback;

            AcquireSlidingItemsFromContainer();
            Point mouseDown = Mouse.GetPosition(this);

            try
            {
                _dragCandidate = dragCandidate;
                DraggedItem = _dragCandidate;

                DraggedItem.Opacity = _opacity;

                DraggedIndex = Array.IndexOf(_items, _draggedItem);

                Panel.SetZIndex(SlidingItemsContainer.Children[DraggedIndex], 1);
                _dragCursorStartPoint = mouseDown;
                _draggedItemInitialPos = itemInitialPos;

                OnSlidingStarted();
                DragDrop.DoDragDrop(this, _draggedItem, DragDropEffects.All);
                WaitForSlidingToComplete();
            }
            catch (Exception ex)
            {
                _isSlidingInitiated = false;
                _mouseDownPreview = false;
                _dragCandidate = null;
                _dragTrigger = null;

                Logger.Instance.Log(TraceEventType.Error, string.Format(GuiElements.Properties.Internal.Error_SlidingItemsControl_FailedBeginDrag, ex.Message));
            }
        }

        /// <summary>
        /// Test entry point: it finds the SlidingElement around the widget and records its index,
        /// writing the field directly, so IsDragging is not set.
        /// </summary>
        public void StartTestSliding(UIElement dragWidget)
        {
            AcquireSlidingItemsFromContainer();
            this._draggedItem = VisualTreeHelper.FindWithCondition(dragWidget, false, p => p is SlidingElement) as SlidingElement;
            DraggedIndex = Array.IndexOf(_items, _draggedItem);
        }

        /// <summary>
        /// Test commit: it moves the data straight to dropIndex without animation, marks the layout
        /// dirty, raises ItemsSwapped, then clears the drag state.
        /// </summary>
        public void SlidingMove(int dropIndex)
        {
            (DataContext as ISwappable).Move(DraggedIndex, dropIndex);
            (Window.GetWindow(this) as IWindow).WindowLayoutManager.SetIsDirty();

            // set is dirty - color management
            ItemsSwapped?.Invoke(DraggedIndex, dropIndex);

            ResetDrag();
        }

        private bool IsDraggingItem => (_draggedItem != null);

        /// <summary>
        /// Collects the DisplacementIndex values of the elements marked displaced (values of zero
        /// or more); it returns null when there is no cache and an empty array when nothing is
        /// displaced.
        /// </summary>
        private int[] DisplacedItemsIndices
        {
            get
            {
                int[] indices = null;
                if (_items != null)
                {
                    indices = _items.Where(n => n.DisplacementIndex >= 0).Select(n => n.DisplacementIndex)?.ToArray();
                }

                return indices;
            }
        }

        /// <summary>
        /// True while any cached element is animating; MouseMove refuses to start a drag during
        /// that time.
        /// </summary>
        internal bool IsAnimationRunning
        {
            get => _items != null ? _items.Any(n => n != null && n.IsAnimationRunning) : false;
        }
        /// <summary>
        /// Setting moves the IsDragging flag from the previous element to the new one, so at most
        /// one element set through here is marked as dragging.
        /// </summary>
        internal SlidingElement DraggedItem
        {
            get => _draggedItem;
            private set
            {
                if (_draggedItem != null)
                {
                    _draggedItem.IsDragging = false;
                }
                _draggedItem = value;
                if (_draggedItem != null)
                {
                    _draggedItem.IsDragging = true;
                }
            }
        }

        /// <summary>
        /// -1 means no drop; the drag flow sets it privately, and Swap and SwapGroup read it.
        /// </summary>
        internal int DropIndex
        {
            get => _dropIndex;
            private set => _dropIndex = value;
        }

        /// <summary>
        /// Slot where the first member of a dragged group lands; it is only meaningful while
        /// DropIndex is valid.
        /// </summary>
        private int DropGroupIndex { get; set; }

        /// <summary>
        /// Element that had keyboard focus when the drag started; ResetDrag refocuses it and then
        /// clears this.
        /// </summary>
        internal IInputElement ElementToReturnFocus { get; set; }
    }
}
