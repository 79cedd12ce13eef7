/*
 * Turns a templated content control into a resize frame for the window that hosts it, with eight
 * Thumb grips along its edges and corners. The default style's template supplies the grips under
 * PART_ names, OnApplyTemplate stores them, and the Loaded handler records the host window and
 * attaches one DragDelta handler per grip. Each handler clamps the control's own Width and Height
 * to MinWidth/MaxWidth, MinHeight/MaxHeight and the system's maximum track size. For the left and
 * top edges it also shifts the host window's Left or Top so the opposite edge stays put. After
 * each axis it calls the overridable OnSizeChangedByDrag hook.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace GuiElements.Common
{
    /// <summary>
    /// Derived classes see the host window through HostWindow and can react to each resize step by
    /// overriding OnSizeChangedByDrag.
    /// </summary>
    internal class RoamingWindowChrome : ContentControl
    {
        // --------------------------------------------------------------

        private Window _hostWindow;
        /// <summary>
        /// The eight grips are looked up from the template and stay null if the template has no
        /// part of that name or the part is not a Thumb.
        /// </summary>
        private Thumb _gripLeft;
        private Thumb _gripLeftTop;
        private Thumb _gripTop;
        private Thumb _gripRightTop;
        private Thumb _gripRight;
        private Thumb _gripRightBottom;
        private Thumb _gripBottom;
        private Thumb _gripLeftBottom;
        /// <summary>
        /// Registered in the static constructor with a default of false; it is a dependency
        /// property so that styles, templates and bindings can set it.
        /// </summary>
        public static readonly DependencyProperty IsCompatibilityModeProperty;

        // --------------------------------------------------------------

        static RoamingWindowChrome()
        {
            // Runs once per type before any instance exists, so the property is registered a
            // single time for all instances.
            IsCompatibilityModeProperty =
                DependencyProperty.Register("IsCompatibilityMode", typeof(bool), typeof(RoamingWindowChrome),
                    new FrameworkPropertyMetadata(false));

            // Makes WPF look up the theme style keyed by this type, which is where the PART_Grip
            // template parts are expected to come from.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RoamingWindowChrome),
                new FrameworkPropertyMetadata(typeof(RoamingWindowChrome)));
            return;
        }

        // --------------------------------------------------------------

        public RoamingWindowChrome()
        {
            // Loaded and Unloaded can each fire more than once as the control enters and leaves
            // the tree, so wiring is done in these handlers rather than once here.
            Loaded += RoamingWindowChrome_Loaded;
            Unloaded += RoamingWindowChrome_Unloaded;
        }

        // --------------------------------------------------------------

        public bool IsCompatibilityMode
        {
            get
            {
                return (bool)GetValue(IsCompatibilityModeProperty);
            }
            set
            {
                SetValue(IsCompatibilityModeProperty, value);
            }
        }
        /// <summary>
        /// Null until the first Loaded, and also null if the control is not inside a Window at that
        /// point.
        /// </summary>
        protected Window HostWindow { get { return _hostWindow; } }

        // --------------------------------------------------------------

        public override void OnApplyTemplate()
        {
            // The template is normally applied during the first layout pass, which comes before
            // Loaded, so the grip fields are filled by the time the Loaded handler attaches to
            // them.
            base.OnApplyTemplate();
            _gripLeft = GetTemplateChild("PART_GripLeft") as Thumb;
            _gripLeftTop = GetTemplateChild("PART_GripLeftTop") as Thumb;
            _gripTop = GetTemplateChild("PART_GripTop") as Thumb;
            _gripRightTop = GetTemplateChild("PART_GripRightTop") as Thumb;
            _gripRight = GetTemplateChild("PART_GripRight") as Thumb;
            _gripRightBottom = GetTemplateChild("PART_GripRightBottom") as Thumb;
            _gripBottom = GetTemplateChild("PART_GripBottom") as Thumb;
            _gripLeftBottom = GetTemplateChild("PART_GripLeftBottom") as Thumb;
        }

        // --------------------------------------------------------------

        protected virtual void OnSizeChangedByDrag(DragDeltaEventArgs e, WndGripEnum grip)
        {
        }

        private void RoamingWindowChrome_Loaded(object sender, RoutedEventArgs e)
        {
            // Refreshed on each Loaded so that a control moved into another window resizes the new
            // host.
            _hostWindow = Window.GetWindow(this);

            // --------------------------------------------

            if (_gripLeft == null) return;

            // Removing a handler before adding it keeps exactly one subscription per grip when
            // Loaded fires again. A duplicate subscription would apply each drag delta twice.
            _gripLeft.DragDelta -= GripLeft_DragDelta;
            _gripLeft.DragDelta += GripLeft_DragDelta;

            _gripLeftTop.DragDelta -= GripLeftTop_DragDelta;
            _gripLeftTop.DragDelta += GripLeftTop_DragDelta;

            _gripTop.DragDelta -= GripTop_DragDelta;
            _gripTop.DragDelta += GripTop_DragDelta;

            _gripRightTop.DragDelta -= GripRightTop_DragDelta;
            _gripRightTop.DragDelta += GripRightTop_DragDelta;

            _gripRight.DragDelta -= GripRight_DragDelta;
            _gripRight.DragDelta += GripRight_DragDelta;

            _gripRightBottom.DragDelta -= GripRightBottom_DragDelta;
            _gripRightBottom.DragDelta += GripRightBottom_DragDelta;

            _gripBottom.DragDelta -= GripBottom_DragDelta;
            _gripBottom.DragDelta += GripBottom_DragDelta;

            _gripLeftBottom.DragDelta -= GripLeftBottom_DragDelta;
            _gripLeftBottom.DragDelta += GripLeftBottom_DragDelta;
        }

        private void RoamingWindowChrome_Unloaded(object sender, RoutedEventArgs e)
        {
            // Only the left grip is checked; the remaining grips are assumed to come from the same
            // template.
            if (_gripLeft == null) return;

            _gripLeft.DragDelta -= GripLeft_DragDelta;
            _gripLeftTop.DragDelta -= GripLeftTop_DragDelta;
            _gripTop.DragDelta -= GripTop_DragDelta;
            _gripRightTop.DragDelta -= GripRightTop_DragDelta;
            _gripRight.DragDelta -= GripRight_DragDelta;
            _gripRightBottom.DragDelta -= GripRightBottom_DragDelta;
            _gripBottom.DragDelta -= GripBottom_DragDelta;
            _gripLeftBottom.DragDelta -= GripLeftBottom_DragDelta;
        }

        /// <summary>
        /// Dragging the left edge changes Width by the negative of the horizontal change and moves
        /// the window's Left by the same amount, so the right edge stays fixed.
        /// </summary>
        private void GripLeft_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // The handler does nothing unless this grip holds the mouse capture, which a Thumb
            // takes while it is being dragged.
            if (Mouse.Captured != _gripLeft) return;

            if (Width - e.HorizontalChange <= MinWidth)
            {
                // Example: Width 300, MinWidth 200, HorizontalChange 150 gives 150, which is at or
                // below 200. The offset is then 100, so Width becomes 200 and Left moves right by
                // 100, keeping the right edge where it was.
                double offset = Width - MinWidth;
                Width -= offset;
                _hostWindow.Left += offset;
                OnSizeChangedByDrag(new DragDeltaEventArgs(e.HorizontalChange, 0), WndGripEnum.Left);
                return;
            }
            else if (Width - e.HorizontalChange >= MaxWidth)
            {
                // Example: Width 500, MaxWidth 600, HorizontalChange -150 gives 650, which is at
                // or above 600. The offset is then 100, so Width becomes 600 and Left moves left
                // by 100.
                double offset = MaxWidth - Width;
                Width += offset;
                _hostWindow.Left -= offset;
                OnSizeChangedByDrag(new DragDeltaEventArgs(e.HorizontalChange, 0), WndGripEnum.Left);
                return;
            }
            else if (Width - e.HorizontalChange >= SystemParameters.MaximumWindowTrackWidth)
            {
                // This branch is reached only when MaxWidth is larger than the system's maximum
                // track width, for example when MaxWidth keeps its default of infinity. Width is
                // capped at the system limit and Left moves left by the amount the width grew.
                double offset = SystemParameters.MaximumWindowTrackWidth - Width;
                Width = SystemParameters.MaximumWindowTrackWidth;
                _hostWindow.Left -= offset;
            }
            else
            {
                // A negative change (dragging left) widens the control and moves the window left
                // by the same amount; a positive change does the reverse.
                Width -= e.HorizontalChange;
                _hostWindow.Left += e.HorizontalChange;
            }
            // The hook receives the raw drag change, not the amount actually applied after
            // clamping.
            OnSizeChangedByDrag(new DragDeltaEventArgs(e.HorizontalChange, 0), WndGripEnum.Left);
        }

        /// <summary>
        /// Combines the left-edge width logic with the top-edge height logic. The horizontal part
        /// never returns early, so both axes are processed on every event and the hook is called
        /// twice, once per axis with the other change set to 0.
        /// </summary>
        private void GripLeftTop_DragDelta(object sender, DragDeltaEventArgs e)
        {
            if (Mouse.Captured != _gripLeftTop) return;
            // ---------------------------------

            if (Width - e.HorizontalChange <= MinWidth)
            {
                double offset = Width - MinWidth;
                Width -= offset;
                _hostWindow.Left += offset;
                OnSizeChangedByDrag(new DragDeltaEventArgs(e.HorizontalChange, 0), WndGripEnum.TopLeft);
            }
            else if (Width - e.HorizontalChange >= MaxWidth)
            {
                double offset = MaxWidth - Width;
                Width += offset;
                _hostWindow.Left -= offset;
                OnSizeChangedByDrag(new DragDeltaEventArgs(e.HorizontalChange, 0), WndGripEnum.TopLeft);
            }
            else
            {
                // Same system track-width cap as in the left grip, applied only when neither
                // MinWidth nor MaxWidth clamped the width.
                if (Width - e.HorizontalChange >= SystemParameters.MaximumWindowTrackWidth)
                {
                    double offset = SystemParameters.MaximumWindowTrackWidth - Width;
                    Width = SystemParameters.MaximumWindowTrackWidth;
                    _hostWindow.Left -= offset;
                }
                else
                {
                    Width -= e.HorizontalChange;
                    _hostWindow.Left += e.HorizontalChange;
                }
                OnSizeChangedByDrag(new DragDeltaEventArgs(e.HorizontalChange, 0), WndGripEnum.TopLeft);
            }

            // ------------------------

            if (Height - e.VerticalChange <= MinHeight)
            {
                // Example: Height 400, MinHeight 100, VerticalChange 350 gives 50, which is at or
                // below 100. The offset is then 300, so Height becomes 100 and Top moves down by
                // 300, keeping the bottom edge fixed.
                double offset = Height - MinHeight;
                Height -= offset;
                _hostWindow.Top += offset;
                OnSizeChangedByDrag(new DragDeltaEventArgs(0, e.VerticalChange), WndGripEnum.TopLeft);
                return;
            }
            else if (Height - e.VerticalChange >= MaxHeight)
            {
                double offset = MaxHeight - Height;
                Height += offset;
                _hostWindow.Top -= offset;
                OnSizeChangedByDrag(new DragDeltaEventArgs(0, e.VerticalChange), WndGripEnum.TopLeft);
                return;
            }
            else if (Height - e.VerticalChange >= SystemParameters.MaximumWindowTrackHeight)
            {
                double offset = SystemParameters.MaximumWindowTrackHeight - Height;
                Height = SystemParameters.MaximumWindowTrackHeight;
                _hostWindow.Top -= offset;
            }
            else
            {
                Height -= e.VerticalChange;
                _hostWindow.Top += e.VerticalChange;
            }
            OnSizeChangedByDrag(new DragDeltaEventArgs(0, e.VerticalChange), WndGripEnum.TopLeft);
        }

        /// <summary>
        /// Top-edge counterpart of the left grip: Height changes by the negative of the vertical
        /// change and the window's Top moves by the same amount.
        /// </summary>
        private void GripTop_DragDelta(object sender, DragDeltaEventArgs e)
        {
            if (Mouse.Captured != _gripTop) return;

            if (Height - e.VerticalChange <= MinHeight)
            {
                double offset = Height - MinHeight;
                Height -= offset;
                _hostWindow.Top += offset;
                OnSizeChangedByDrag(new DragDeltaEventArgs(0, e.VerticalChange), WndGripEnum.Top);
                return;
            }
            else if (Height - e.VerticalChange >= MaxHeight)
            {
                double offset = MaxHeight - Height;
                Height += offset;
                _hostWindow.Top -= offset;
                OnSizeChangedByDrag(new DragDeltaEventArgs(0, e.VerticalChange), WndGripEnum.Top);
                return;
            }
            else if (Height - e.VerticalChange >= SystemParameters.MaximumWindowTrackHeight)
            {
                // Height is capped at the system track height, and Top moves up by the amount the
                // height grew, so the bottom edge stays in place.
                double offset = SystemParameters.MaximumWindowTrackHeight - Height;
                Height = SystemParameters.MaximumWindowTrackHeight;
                _hostWindow.Top -= offset;
            }
            else
            {
                Height -= e.VerticalChange;
                _hostWindow.Top += e.VerticalChange;
            }
            OnSizeChangedByDrag(new DragDeltaEventArgs(0, e.VerticalChange), WndGripEnum.Top);
        }

        /// <summary>
        /// The right half only sets Width, because the left edge stays put; the top half moves the
        /// window's Top as in the top grip.
        /// </summary>
        private void GripRightTop_DragDelta(object sender, DragDeltaEventArgs e)
        {
            if (Mouse.Captured != _gripRightTop) return;
            // ---------------------------------

            if (Width + e.HorizontalChange <= MinWidth)
            {
                // On the right side the window position is not touched when clamping. Example:
                // Width 300, MinWidth 200, HorizontalChange -150 gives 150, so Width is set to
                // 200.
                Width = MinWidth;
                OnSizeChangedByDrag(new DragDeltaEventArgs(e.HorizontalChange, 0), WndGripEnum.TopRight);
            }
            else if (Width + e.HorizontalChange >= MaxWidth)
            {
                Width = MaxWidth;
                OnSizeChangedByDrag(new DragDeltaEventArgs(e.HorizontalChange, 0), WndGripEnum.TopRight);
            }
            else
            {
                if (Width + e.HorizontalChange >= SystemParameters.MaximumWindowTrackWidth)
                {
                    Width = SystemParameters.MaximumWindowTrackWidth;
                }
                else
                {
                    Width += e.HorizontalChange;
                }
                OnSizeChangedByDrag(new DragDeltaEventArgs(e.HorizontalChange, 0), WndGripEnum.TopRight);
            }

            // ------------------------

            if (Height - e.VerticalChange <= MinHeight)
            {
                // Identical to the top grip's minimum clamp: Height becomes MinHeight and Top
                // moves down by the amount removed.
                double offset = Height - MinHeight;
                Height -= offset;
                _hostWindow.Top += offset;
                OnSizeChangedByDrag(new DragDeltaEventArgs(0, e.VerticalChange), WndGripEnum.TopRight);
                return;
            }
            else if (Height - e.VerticalChange >= MaxHeight)
            {
                double offset = MaxHeight - Height;
                Height += offset;
                _hostWindow.Top -= offset;
                OnSizeChangedByDrag(new DragDeltaEventArgs(0, e.VerticalChange), WndGripEnum.TopRight);
                return;
            }
            // A plain if here behaves the same as the else-if chains in the other handlers,
            // because both branches above return.
            if (Height - e.VerticalChange >= SystemParameters.MaximumWindowTrackHeight)
            {
                double offset = SystemParameters.MaximumWindowTrackHeight - Height;
                Height = SystemParameters.MaximumWindowTrackHeight;
                _hostWindow.Top -= offset;
            }
            else
            {
                Height -= e.VerticalChange;
                _hostWindow.Top += e.VerticalChange;
            }
            OnSizeChangedByDrag(new DragDeltaEventArgs(0, e.VerticalChange), WndGripEnum.TopRight);
        }

        /// <summary>
        /// Dragging the right edge adds the horizontal change to Width directly. Example: Width 300
        /// with HorizontalChange 50 gives 350, clamped first to MinWidth/MaxWidth and then to the
        /// system track width.
        /// </summary>
        private void GripRight_DragDelta(object sender, DragDeltaEventArgs e)
        {
            if (Mouse.Captured != _gripRight) return;

            if (Width + e.HorizontalChange <= MinWidth)
            {
                Width = MinWidth;
                OnSizeChangedByDrag(new DragDeltaEventArgs(e.HorizontalChange, 0), WndGripEnum.Right);
                return;
            }
            else if (Width + e.HorizontalChange >= MaxWidth)
            {
                Width = MaxWidth;
                OnSizeChangedByDrag(new DragDeltaEventArgs(e.HorizontalChange, 0), WndGripEnum.Right);
                return;
            }
            else if (Width + e.HorizontalChange >= SystemParameters.MaximumWindowTrackWidth)
            {
                // Reached only when MaxWidth exceeds the system's maximum track width.
                Width = SystemParameters.MaximumWindowTrackWidth;
            }
            else
            {
                Width += e.HorizontalChange;
            }
            OnSizeChangedByDrag(new DragDeltaEventArgs(e.HorizontalChange, 0), WndGripEnum.Right);
        }

        /// <summary>
        /// Neither axis moves the window, because the left and top edges stay fixed while the
        /// bottom-right corner is dragged. As with the other corners, the hook is called once per
        /// axis.
        /// </summary>
        private void GripRightBottom_DragDelta(object sender, DragDeltaEventArgs e)
        {
            if (Mouse.Captured != _gripRightBottom) return;

            if (Width + e.HorizontalChange <= MinWidth)
            {
                Width = MinWidth;
                OnSizeChangedByDrag(new DragDeltaEventArgs(e.HorizontalChange, 0), WndGripEnum.BottomRight);
            }
            else if (Width + e.HorizontalChange >= MaxWidth)
            {
                Width = MaxWidth;
                OnSizeChangedByDrag(new DragDeltaEventArgs(e.HorizontalChange, 0), WndGripEnum.BottomRight);
            }
            else
            {
                if (Width + e.HorizontalChange >= SystemParameters.MaximumWindowTrackWidth)
                {
                    Width = SystemParameters.MaximumWindowTrackWidth;
                }
                else
                {
                    Width += e.HorizontalChange;
                }
                OnSizeChangedByDrag(new DragDeltaEventArgs(e.HorizontalChange, 0), WndGripEnum.BottomRight);
            }

            // ------------------------

            if (Height + e.VerticalChange <= MinHeight)
            {
                // The early returns here end the handler after the hook has already run for the
                // width axis, so the hook is still called twice in total.
                Height = MinHeight;
                OnSizeChangedByDrag(new DragDeltaEventArgs(0, e.VerticalChange), WndGripEnum.BottomRight);
                return;
            }
            else if (Height + e.VerticalChange >= MaxHeight)
            {
                Height = MaxHeight;
                OnSizeChangedByDrag(new DragDeltaEventArgs(0, e.VerticalChange), WndGripEnum.BottomRight);
                return;
            }
            else if (Height + e.VerticalChange >= SystemParameters.MaximumWindowTrackHeight)
            {
                Height = SystemParameters.MaximumWindowTrackHeight;
            }
            else
            {
                Height += e.VerticalChange;
            }
            OnSizeChangedByDrag(new DragDeltaEventArgs(0, e.VerticalChange), WndGripEnum.BottomRight);
        }

        /// <summary>
        /// Bottom-edge counterpart of the right grip: VerticalChange is added to Height, clamped to
        /// MinHeight/MaxHeight and then to the system track height.
        /// </summary>
        private void GripBottom_DragDelta(object sender, DragDeltaEventArgs e)
        {
            if (Mouse.Captured != _gripBottom) return;

            if (Height + e.VerticalChange <= MinHeight)
            {
                Height = MinHeight;
                OnSizeChangedByDrag(new DragDeltaEventArgs(0, e.VerticalChange), WndGripEnum.Bottom);
                return;
            }
            else if (Height + e.VerticalChange >= MaxHeight)
            {
                Height = MaxHeight;
                OnSizeChangedByDrag(new DragDeltaEventArgs(0, e.VerticalChange), WndGripEnum.Bottom);
                return;
            }
            else if (Height + e.VerticalChange >= SystemParameters.MaximumWindowTrackHeight)
            {
                Height = SystemParameters.MaximumWindowTrackHeight;
            }
            else
            {
                Height += e.VerticalChange;
            }
            OnSizeChangedByDrag(new DragDeltaEventArgs(0, e.VerticalChange), WndGripEnum.Bottom);
        }

        /// <summary>
        /// Uses the left-edge logic for width, which moves the window's Left, and the bottom-edge
        /// logic for height, which leaves Top unchanged.
        /// </summary>
        private void GripLeftBottom_DragDelta(object sender, DragDeltaEventArgs e)
        {
            if (Mouse.Captured != _gripLeftBottom) return;

            // ------------------------
            if (Width - e.HorizontalChange <= MinWidth)
            {
                // Width becomes MinWidth and Left moves right by the removed amount, so the right
                // edge stays fixed as in the left grip.
                double offset = Width - MinWidth;
                Width -= offset;
                _hostWindow.Left += offset;
                OnSizeChangedByDrag(new DragDeltaEventArgs(e.HorizontalChange, 0), WndGripEnum.BottomLeft);
            }
            else if (Width - e.HorizontalChange >= MaxWidth)
            {
                double offset = MaxWidth - Width;
                Width += offset;
                _hostWindow.Left -= offset;
                OnSizeChangedByDrag(new DragDeltaEventArgs(e.HorizontalChange, 0), WndGripEnum.BottomLeft);
            }
            else 
            {
                // Applies the system track-width cap and shifts Left to match, just as the left
                // grip does.
                if (Width - e.HorizontalChange >= SystemParameters.MaximumWindowTrackWidth)
                {
                    double offset = SystemParameters.MaximumWindowTrackWidth - Width;
                    Width = SystemParameters.MaximumWindowTrackWidth;
                    _hostWindow.Left -= offset;
                }
                else
                {
                    Width -= e.HorizontalChange;
                    _hostWindow.Left += e.HorizontalChange;
                }
                OnSizeChangedByDrag(new DragDeltaEventArgs(e.HorizontalChange, 0), WndGripEnum.BottomLeft);
            }

            // ------------------------

            if (Height + e.VerticalChange <= MinHeight)
            {
                // The bottom edge moves freely, so clamping height only sets Height and never
                // changes the window's Top.
                Height = MinHeight;
                OnSizeChangedByDrag(new DragDeltaEventArgs(0, e.VerticalChange), WndGripEnum.BottomLeft);
                return;
            }
            else if (Height + e.VerticalChange >= MaxHeight)
            {
                Height = MaxHeight;
                OnSizeChangedByDrag(new DragDeltaEventArgs(0, e.VerticalChange), WndGripEnum.BottomLeft);
                return;
            }
            else if (Height + e.VerticalChange >= SystemParameters.MaximumWindowTrackHeight)
            {
                Height = SystemParameters.MaximumWindowTrackHeight;
            }
            else
            {
                Height += e.VerticalChange;
            }
            OnSizeChangedByDrag(new DragDeltaEventArgs(0, e.VerticalChange), WndGripEnum.BottomLeft);
        }
    }
}
