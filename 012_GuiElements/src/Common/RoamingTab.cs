/*
 * Translucent borderless window that carries a tab while the user drags it. After it renders, it
 * moves itself so the original click point sits under the cursor and hands the move to the system
 * caption-drag loop. It reports each new location to FeedbackDrag while captured. A 100 ms timer
 * polls for button release, to drop the tab, and for focus moving to a window that is not an
 * IWindow, to cancel the drag. Pressing Escape while the window position changes hides the window
 * and cancels the drag.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Shell;
using System.Windows.Threading;
using GuiElements.LayoutManager;
using GuiUtils;
using GuiUtils.TestModels;

namespace GuiElements.Common
{
    internal class RoamingTab : RoamingWindow
    {
        #region private
        /// <summary>
        /// Created on first render and reused on later renders.
        /// </summary>
        private DispatcherTimer _dragMoveTimer;
        #endregion

        #region Properties
        /// <summary>
        /// The setter changes nothing while any element holds mouse capture. Setting true clears
        /// keyboard focus, shows the SizeAll cursor and starts the feedback drag. Setting false
        /// only clears the flag, and ReleaseCapture resets the cursor.
        /// </summary>
        public bool IsTabCaptured
        {
            get { return isCaptured; }
            set
            {
                if (System.Windows.Input.Mouse.Captured == null)
                {
                    isCaptured = value;
                    if (isCaptured)
                    {
                        System.Windows.Input.Keyboard.ClearFocus();
                        System.Windows.Input.Mouse.OverrideCursor = Cursors.SizeAll;
                        FeedbackDrag.OnDragBegin();
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Content is assigned after the private constructor runs, so everything the constructor
        /// sets up is already in place when the content arrives.
        /// </summary>
        internal static RoamingTab CreateInCoordinates(LayoutManager.LayoutManager layoutManager, FrameworkElement content, Point coordinates, Point clickPoint)
        {
            return new RoamingTab(layoutManager, coordinates, clickPoint) { Content = content };
        }

        private RoamingTab(LayoutManager.LayoutManager layoutManager, Point coordinates, Point clickPoint)
          : base(layoutManager, coordinates, true)
        {
            // ShowActivated set to false keeps the window from taking focus when it appears, and
            // the 0.4 opacity leaves what lies under the dragged tab visible.
            ShowActivated = false;
            Opacity = 0.4;
            ResizeMode = ResizeMode.CanResize;
            ClickPoint = clickPoint;

            // Engineering projects need in Visual Studio style roaming tabs
            // These roaming tabs can not depend on a modern theme that is loaded
            // only in some products, but not others.
            // Tricky WindowChrome should be used for "removing" all gui elements that
            // can be different in themes.
            WindowChrome.SetWindowChrome(this, new WindowChrome
            {
                CaptionHeight = 0,
                CornerRadius = new CornerRadius(0),
                NonClientFrameEdges = NonClientFrameEdges.None,
                GlassFrameThickness = new Thickness(0),
                ResizeBorderThickness = new Thickness(0),
                UseAeroCaptionButtons = false
            });

            // The window handle exists only after SourceInitialized, so the message hook is added
            // there and not here.
            Loaded += RoamingTab_Loaded;
            LocationChanged += RoamingTab_LocationChanged;
            SourceInitialized += RoamingTab_SourceInitialized;
        }

        /// <summary>
        /// Hooks window messages so that Escape can be checked during moves.
        /// </summary>
        private void RoamingTab_SourceInitialized(object sender, EventArgs e)
        {
            HwndSource hw = HwndSource.FromHwnd(new WindowInteropHelper(this).Handle);
            hw.AddHook(new HwndSourceHook(WndProc));
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            //Check to handle escape press
            switch (msg)
            {
                case 0x46: //WM_WINDOWPOSCHANGING
                    // Escape is checked whenever the window position is about to change, that is,
                    // during the drag. The hook never sets handled, so the message continues
                    // through normal processing.
                    if (Keyboard.IsKeyDown(Key.Escape))
                    {
                        Visibility = Visibility.Hidden;
                        FeedbackDrag.Cancel();
                    }
                    break;
                default:
                    break;
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Only while captured, every location change sends the cursor position to FeedbackDrag in
        /// physical screen pixels, without DPI scaling.
        /// </summary>
        private void RoamingTab_LocationChanged(object sender, EventArgs e)
        {
            if (isCaptured)
            {
                WinAPI.POINT mousePos;
                WinAPI.GetCursorPos(out mousePos);
                Point cursorPoint = new Point(mousePos.X, mousePos.Y);
                FeedbackDrag.OnDragMove(cursorPoint);
            }
        }
        /// <summary>
        /// Converts the physical cursor position to logical units before placing the window. For
        /// example, with the cursor at logical (500, 300) and ClickPoint (40, 10), the window lands
        /// at Left 460, Top 290, keeping the grabbed spot under the cursor.
        /// </summary>
        private void RoamingTab_Loaded(object sender, RoutedEventArgs e)
        {
            WinAPI.POINT mousePos;
            WinAPI.GetCursorPos(out mousePos);
            var cursorPoint = DPIAwareness.ScaleToLogical(new Point(mousePos.X, mousePos.Y));

            Left = cursorPoint.X - ClickPoint.X;
            Top = cursorPoint.Y - ClickPoint.Y;
        }

        /// <summary>
        /// Cancelling the drag closes this roaming window through FeedbackDrag.
        /// </summary>
        public override void DragCancelled()
        {
            FeedbackDrag.CloseRoamingWindow(null);
        }

        protected override void OnContentRendered(EventArgs e)
        {
            base.OnContentRendered(e);
            // Switching to Manual keeps later size changes from being overridden by content
            // sizing.
            SizeToContent = SizeToContent.Manual;

            // Sometimes tabs are opened in wrong place.
            // This odd code is temporary workaround. :)
            WinAPI.POINT mousePos;
            WinAPI.GetCursorPos(out mousePos);
            var cursorPoint = DPIAwareness.ScaleToLogical(new Point(mousePos.X, mousePos.Y));

            // Repeats the Loaded placement, so the window is aligned to the cursor again once its
            // content has rendered.
            Left = cursorPoint.X - ClickPoint.X;
            Top = cursorPoint.Y - ClickPoint.Y;

            const int HT_CAPTION = 0x2;
            // Sending WM_NCLBUTTONDOWN with the caption hit-test makes the system treat the press
            // as a grab of a title bar, so it moves the window with the mouse and raises
            // LocationChanged.
            WinAPI.SendMessage(new WindowInteropHelper(this).Handle, WinAPI.WM_NCLBUTTONDOWN, (IntPtr)HT_CAPTION, IntPtr.Zero);
            // The timer runs on the current dispatcher every 100 ms and is started again on each
            // render.
            if (_dragMoveTimer == null)
            {
                _dragMoveTimer = new DispatcherTimer(TimeSpan.FromMilliseconds(100), DispatcherPriority.Normal, Tick, System.Windows.Threading.Dispatcher.CurrentDispatcher);
            }
            _dragMoveTimer.Start();
        }

        private void Tick(object sender, EventArgs e)
        {
            // Stopping here does not end the tick, so the release and deactivation checks below
            // still run.
            if (!IsTabCaptured)
                _dragMoveTimer.Stop();
            // A button release while captured ends the drag and drops at the current cursor, in
            // physical screen pixels like the drag moves.
            if (IsTabCaptured && Mouse.LeftButton == MouseButtonState.Released)
            {
                _dragMoveTimer.Stop();
                ReleaseCapture(false);
                WinAPI.POINT mousePos;
                WinAPI.GetCursorPos(out mousePos);
                ReleaseDrag(new Point(mousePos.X, mousePos.Y));
            }
            // Runs on every tick, including one in which the tab was just dropped.
            if (IsDeactivated())
            {
                _dragMoveTimer.Stop();
                Visibility = Visibility.Hidden;
                FeedbackDrag.Cancel();
                return;
            }
        }

        /// <summary>
        /// Dragged tabs ask for no overlay.
        /// </summary>
        public override bool NeedOverlay()
        {
            return false;
        }

        /// <summary>
        /// The isClosing argument is not used. Releasing always clears the captured flag and
        /// removes the cursor override.
        /// </summary>
        internal override void ReleaseCapture(bool isClosing)
        {
            isCaptured = false;
            Mouse.OverrideCursor = null;
        }

        #region Private methods
        /// <summary>
        /// Deactivation does nothing here. Focus loss is detected by IsDeactivated in the timer
        /// instead.
        /// </summary>
        protected override void Wnd_Deactivated(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Returns true when the foreground window is not a WPF HwndSource, when its root visual is
        /// not a Window, or when that window does not implement IWindow. In other words, it returns
        /// true when focus has left this application's windows.
        /// </summary>
        private bool IsDeactivated()
        {
            HwndSource wnd = HwndSource.FromHwnd(WinAPI.GetForegroundWindow());
            if (wnd == null)
                return true;
            Window source = wnd.RootVisual as Window;
            if (source == null)
                return true;
            if (! (source is IWindow))
                return true;
            return false;
        }
        #endregion

        #region Data
        /// <summary>
        /// Offset of the original click inside the tab, in logical units, subtracted from the
        /// cursor when placing the window.
        /// </summary>
        public Point ClickPoint { get; set; }
        #endregion
    }
}
