using GuiUtils;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace GuiElements.Common
{
    /// <summary>
    /// Represents an element that can be used within a <see cref="SlidingItemsControl"/>.
    ///  
    ///  Contains logic for the sliding animation, for use within a SlidingItemsControl.
    /// </summary>
    public class SlidingElement : ContentControl
    {
        /// <summary>
        /// Gets or sets a <see cref="bool"/> value indicating whether the element can be moved.
        /// </summary>
        public bool CanMove
        {
            // Convert.ToBoolean is used on the stored value; this property is registered as bool
            // with a default of true.
            get => Convert.ToBoolean(GetValue(CanMoveProperty));
            set => SetValue(CanMoveProperty, System.Convert.ToBoolean(value));
        }

        /// <summary>
        /// Gets or sets a <see cref="bool"/> value indicating whether the element is being dragged.
        /// </summary>
        public bool IsDragging
        {
            get => (bool)GetValue(IsDraggingProperty);
            set => SetValue(IsDraggingProperty, value);
        }

        /// <summary>
        /// Gets or sets a <see cref="string"/> value indicating which group the element belongs to.
        /// </summary>
        public string GroupName
        {
            get => (string)GetValue(GroupNameProperty);
            set => SetValue(GroupNameProperty, value);
        }

        /// <summary>
        /// Identifies the <see cref="CanMove"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CanMoveProperty;

        /// <summary>
        /// Identifies the <see cref="IsDragging"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsDraggingProperty;

        /// <summary>
        /// Identifies the <see cref="GroupName"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty GroupNameProperty;

        #region Private methods

        static SlidingElement()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SlidingElement),
                new FrameworkPropertyMetadata(typeof(SlidingElement)));

            // CanMove defaults to true, so elements can be moved unless a style or binding turns
            // it off.
            CanMoveProperty = DependencyProperty.Register("CanMove", typeof(bool),
                typeof(SlidingElement), new FrameworkPropertyMetadata(true));

            IsDraggingProperty = DependencyProperty.Register("IsDragging", typeof(bool),
                typeof(SlidingElement), new PropertyMetadata(false));

            GroupNameProperty = DependencyProperty.Register("GroupName", typeof(string),
                typeof(SlidingElement), new PropertyMetadata(string.Empty));
        }

        /// <summary>
        /// Instantiates a new <see cref="SlidingElement"/> object. 
        /// </summary>
        public SlidingElement()
        {
            ResetAnimationConditions();
            Loaded += _SlidingRadioButton_Loaded;
        }

        /// <summary>
        /// Occurs when the animation is complete
        /// </summary>
        internal event Action<SlidingElement> AnimationCompleted;

        /// <summary>
        /// The initial offset when the element is in it's default position.
        /// </summary>
        internal double InitialOffset;

        /// <summary>
        /// The element's origin point relative to the parent <see cref="SlidingItemsControl"/>, if any.
        /// </summary>
        private Point? _origin;

        /// <summary>
        /// Gets the element's origin point of the element transformed to the screen or parent, if any.
        /// </summary>
        internal Point PointOfOrigin
        {
            // Returns (0,0) until an origin has been captured on load or at the start of an
            // indexed slide.
            get
            {
                if (_origin.HasValue)
                    return _origin.Value;

                return new Point(0, 0);
            }
        }

        private bool _isAnimationRunning;

        /// <summary>
        /// Gets or sets a <see cref="bool"/> value indicating whether the animation is running.
        /// </summary>
        internal bool IsAnimationRunning
        {
            get => _isAnimationRunning;
            set
            {
                // Only false has an effect here; assigning true is ignored. Stopping clears the
                // held animation and resets both the displacement state and the transform to zero.
                if (value == false)
                {
                    _isAnimationRunning = value;

                    if (_animation != null)
                        _animation.Completed -= _Animation_Completed;

                    // The animation is removed through the element, using the axis from the
                    // current orientation. A slide started on the other axis before an orientation
                    // change would not be the one cleared here.
                    if (SlidingItemsControl.GetOrientation(this) == System.Windows.Controls.Orientation.Horizontal)
                        BeginAnimation(TranslateTransform.XProperty, null);
                    else
                        BeginAnimation(TranslateTransform.YProperty, null);

                    ResetAnimationConditions();
                    ResetRenderTransform();
                }
            }
        }

        private SlidingItemsControl _slidingItemsContainer = null;
        private double _dragTriggerTreshold;
        private double _animationDecelerationRatio;
        private Duration _animationDuration;
        private DoubleAnimation _animation = null;
        private int _displacementIndex;

        /// <summary>
        /// Gets the index of the element.
        /// </summary>
        internal int DisplacementIndex => _displacementIndex;

        /// <summary>
        /// Stores the restin position of each element after the animation is complete.
        /// </summary>
        private Point? _restingPoint = null;

        /// <summary>
        /// Resets the <see cref="DisplacementIndex"/>.
        /// </summary>
        internal void ResetAnimationConditions()
        {
            // -1 means no target, so it never matches a real index, and the next indexed slide is
            // never skipped as a repeat.
            _displacementIndex = -1;
            _restingPoint = null;
        }

        /// <summary>
        /// Resets the element's <see cref="TranslateTransform.X"/> and
        /// <see cref="TranslateTransform.Y"/> properties to 0.0.
        /// </summary>
        internal void ResetRenderTransform()
        {
            var translateTransform = new TranslateTransform(0.0, 0.0);
            RenderTransform = translateTransform;
        }

        /// <summary>
        /// Starts a sliding animation from the current <see cref="UIElement.RenderTransform"/> 
        /// property (the X or Y property value of the <see cref="TranslateTransform"/>)
        /// to a new value in actual pixels.
        /// </summary>
        internal void BeginSlidingAnimation()
        {
            // Clears the displacement index and resting point, so the next indexed slide is not
            // blocked by a previous target or by the cursor threshold.
            ResetAnimationConditions();
            // Animates back to zero from the current translation. If RenderTransform is not a
            // TranslateTransform, no animation starts and no completion is raised.
            if (RenderTransform is TranslateTransform tw)
            {
                // This animation is not stored in _animation. Setting IsAnimationRunning to false
                // therefore cannot detach its Completed handler.
                DoubleAnimation animation = new DoubleAnimation(0.0, _animationDuration);
                animation.DecelerationRatio = _animationDecelerationRatio;
                _isAnimationRunning = true;
                // Hook-up the event.
                animation.Completed += _Animation_Completed;

                if (SlidingItemsControl.GetOrientation(this) == System.Windows.Controls.Orientation.Horizontal)
                    tw.BeginAnimation(TranslateTransform.XProperty, animation);
                else
                    tw.BeginAnimation(TranslateTransform.YProperty, animation);
            }
        }

        /// <summary>
        /// Starts a sliding animation from the current <see cref="UIElement.RenderTransform"/> property (the X or Y
        /// property value of the <see cref="TranslateTransform"/>) to a new value in actual pixels.
        /// </summary>
        /// <param name="offset">The value to which to animate.</param>
        /// <param name="targetIndex">The index of the targeted element within the parent <see cref="SlidingItemsControl"/>.</param>
        /// <param name="p"></param>
        internal void BeginSlidingAnimation(double offset, int targetIndex, Point p)
        {
            // Nothing happens when the element is already displaced toward this target index, so
            // repeated requests for the same index during a drag do not restart the slide.
            if (targetIndex != _displacementIndex)
            {
                // After a slide has finished, the cursor must travel more than the drag trigger
                // threshold past the point recorded at completion before a new slide starts. The
                // direction of travel checked follows the sign of offset: a positive offset needs
                // the cursor to have moved back toward lower coordinates. For example, with a
                // threshold of 5 and a resting X of 100, a positive-offset slide along a
                // horizontal list starts only once p.X is below 95.
                if (_restingPoint.HasValue)
                {
                    if (offset > 0)
                    {
                        if((SlidingItemsControl.GetOrientation(this) == System.Windows.Controls.Orientation.Horizontal && (_restingPoint.Value.X - p.X) <= _dragTriggerTreshold) ||
                            SlidingItemsControl.GetOrientation(this) == System.Windows.Controls.Orientation.Vertical && (_restingPoint.Value.Y - p.Y) <= _dragTriggerTreshold)
                            return;
                    }
                    else if((SlidingItemsControl.GetOrientation(this) == System.Windows.Controls.Orientation.Horizontal && (p.X - _restingPoint.Value.X) <= _dragTriggerTreshold)||
                        SlidingItemsControl.GetOrientation(this) == System.Windows.Controls.Orientation.Vertical && (p.Y - _restingPoint.Value.Y) <= _dragTriggerTreshold)
                        return;
                }

                // The origin is captured before the new transform is applied. It therefore records
                // the element's layout position relative to the container rather than the slid
                // position. This needs a container found on Loaded, because TransformToAncestor
                // requires an ancestor.
                _origin = TransformToAncestor(_slidingItemsContainer).Transform(new Point(0, 0));

                _displacementIndex = targetIndex;

                // A new transform replaces the old one, so each slide starts from zero and not
                // from where the previous slide ended.
                TranslateTransform tw = new TranslateTransform();
                RenderTransform = tw;

                _animation = new DoubleAnimation(offset, _animationDuration);
                _animation.DecelerationRatio = _animationDecelerationRatio;
                _isAnimationRunning = true;
                // The handler is detached before it is attached again, so it is never subscribed
                // twice, even if the same animation object is reused.
                _animation.Completed -= _Animation_Completed;
                // Hook-up the event.
                _animation.Completed += _Animation_Completed;

                if (SlidingItemsControl.GetOrientation(this) == System.Windows.Controls.Orientation.Horizontal)
                    tw.BeginAnimation(TranslateTransform.XProperty, _animation);
                else
                    tw.BeginAnimation(TranslateTransform.YProperty, _animation);
            }
        }

        /// <summary>
        /// Starts a sliding animation from the current <see cref="UIElement.RenderTransform"/> property (the X or Y
        /// property value of the <see cref="TranslateTransform"/>) to a new value in actual pixels.
        /// </summary>
        /// <param name="fromValue">The value from which the animation should start.</param>
        ///<param name="offset">The value to which to animate.</param>
        internal void BeginSlidingAnimation(double fromValue, double offset)
        {
            TranslateTransform tw = new TranslateTransform();
            RenderTransform = tw;
            // Unlike the indexed overload, this one ignores the displacement index and threshold,
            // and it starts from an explicit value instead of zero.
            _animation = new DoubleAnimation(fromValue, offset, _animationDuration);
            _animation.DecelerationRatio = _animationDecelerationRatio;
            _isAnimationRunning = true;
            _animation.Completed -= _Animation_Completed;
            // Hook-up the event.
            _animation.Completed += _Animation_Completed;

            if (SlidingItemsControl.GetOrientation(this) == System.Windows.Controls.Orientation.Horizontal)
                tw.BeginAnimation(TranslateTransform.XProperty, _animation);
            else
                tw.BeginAnimation(TranslateTransform.YProperty, _animation);
        }

        private void _Animation_Completed(object sender, EventArgs e)
        {
            // The cursor position at the moment of completion becomes the resting point used by
            // the threshold check in the indexed overload.
            _isAnimationRunning = false;

            var pt = new WinAPI.POINT();

            // UI element should by in a presentation (PresentationSource).
            // Potential one-requirement of the other methods.
            // e.g. in this case a PresentationSource must exist to convert from screen dependent
            // coordinates to device independent coordinates.
            if (WinAPI.GetPhysicalCursorPos(ref pt) && PresentationSource.FromVisual(this) != null)
            {
                // The physical screen position is converted into coordinates relative to this
                // element.
                _restingPoint = PointFromScreen(new Point(pt.X, pt.Y));
            }

            AnimationCompleted?.Invoke(this);
        }        

        /// <summary>
        /// Occurs when the corresponding target <see cref="UIElement"/> is loaded and visualized on the screen.
        /// </summary>
        private void _SlidingRadioButton_Loaded(object sender, RoutedEventArgs e)
        {
            // Both application resources must exist and be boxed doubles. Otherwise these casts
            // throw when the element loads.
            _dragTriggerTreshold = (double)Application.Current.Resources["DragTriggerTreshold"];
            _animationDecelerationRatio = (double)Application.Current.Resources["DefaultAnimationDecelerationRatio"];

            try
            {
                // FindResource searches the element tree and then the application. A missing key
                // falls back to Duration.Automatic.
                _animationDuration = (Duration)FindResource("SlidingDuration");
            }
            catch (ResourceReferenceKeyNotFoundException)// the resource doesn't exist
            {
                _animationDuration = Duration.Automatic;
            }

            // This is null when the element is not hosted inside a SlidingItemsControl. In that
            // case the origin stays unset and PointOfOrigin returns (0,0).
            _slidingItemsContainer = GuiUtils.VisualTreeHelper.GetParent<SlidingItemsControl>(this, null);
            
            if (_slidingItemsContainer != null)
                _origin = TransformToAncestor(_slidingItemsContainer).Transform(new Point(0, 0));
        }

        #endregion
    }
}
