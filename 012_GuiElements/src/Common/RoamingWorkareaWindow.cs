/*
 * Roaming window that hosts a WorkareaControl and is added to the layout manager as soon as it is
 * created. It takes its bounds from the work area geometry and hides or shows its owned roaming
 * windows to match its own state. In test mode it binds a template part to the test model. A
 * window-message hook drops any move whose new left edge is more than 5 physical pixels from the
 * work area's left edge.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using GuiElements.LayoutManager;
using GuiElements.UIControls;
using GuiUtils;
using GuiUtils.TestModels;

namespace GuiElements.Common
{
    internal class RoamingWorkareaWindow : RoamingWindow
    {
        private Border _uidInfo;

        /// <summary>
        /// Null when the content is not a WorkareaControl, which is why callers use
        /// null-conditional access.
        /// </summary>
        internal WorkareaControl WorkareaControl => Content as WorkareaControl;

        static RoamingWorkareaWindow()
        {
            // The default style (Common/Common.Generic.xaml) holds the template part PART_UidInfo.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RoamingWorkareaWindow), new FrameworkPropertyMetadata(typeof(RoamingWorkareaWindow)));
        }

        private RoamingWorkareaWindow(LayoutManager.LayoutManager layoutManager, Point coordinates)
            : base(layoutManager, coordinates, true)
        {
            SizeToContent = SizeToContent.Manual;

            Loaded += OnLoaded;
            SourceInitialized += OnSourceInitialized;
            SizeChanged += OnSizeChanged;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Null if the template has no Border named PART_UidInfo. OnLoaded uses it in test
            // mode, so the template must provide that part.
            _uidInfo = GetTemplateChild("PART_UidInfo") as Border;
        }

        /// <summary>
        /// Minimizing hides every owned RoamingWindow, while Normal and Maximized show them again.
        /// Owned windows of other types are left alone.
        /// </summary>
        internal void SetChildrenState(WindowState state)
        {
            foreach (var roamingWindow in OwnedWindows.OfType<RoamingWindow>())
            {
                switch (state)
                {
                    case WindowState.Minimized:
                        roamingWindow.Hide();
                        break;

                    case WindowState.Maximized:
                    case WindowState.Normal:
                        roamingWindow.Show();
                        break;
                }
            }
        }

        internal static RoamingWorkareaWindow CreateInCoordinates(LayoutManager.LayoutManager layoutManager, FrameworkElement content, Point coordinates)
        {
            RoamingWorkareaWindow rwrk = new RoamingWorkareaWindow(layoutManager, coordinates) { Content = content };
            // The window is registered with the layout manager before it is returned, so callers
            // always receive a managed window.
            layoutManager.Add(rwrk, true);
            return rwrk;
        }

        /// <summary>
        /// An empty Rect leaves the window unchanged. Otherwise the window takes the rect exactly,
        /// and the workarea control then recomputes its clear area.
        /// </summary>
        internal void WorkAreaGeometryChanged(Rect rect)
        {
            if (!rect.IsEmpty)
            {
                Left = rect.Left;
                Top = rect.Top;
                Width = rect.Width;
                Height = rect.Height;
                WorkareaControl?.UpdateClearWorkareaRect();
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (GuiSettings.ProductInfo.IsTestMode)
            {
                _uidInfo.DataContext = TestModel.Instance;
            }
        }

        private void OnSourceInitialized(object sender, EventArgs e)
        {
            HwndSource hw = HwndSource.FromHwnd(new WindowInteropHelper(this).Handle);
            hw.AddHook(new HwndSourceHook(WndProc));
        }

        /// <summary>
        /// Any resize asks the hosted control to adjust its content position.
        /// </summary>
        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            var wc = WorkareaControl;

            // control can be closed automatically, we need to check it
            wc?.AdjustContentPosition();
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                case 0x46: //WM_WINDOWPOSCHANGING
                    return HandleWindowPosChanging(hwnd, lParam, ref handled);
                default:
                    break;
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// Keeps the window near the work area. For example, if ScaleToPhysical maps the work
        /// area's left edge to 150, a proposed x of 153 (a difference of 3) is allowed. A proposed
        /// x of 200 (a difference of 50) is replaced by the window's current rectangle, so the
        /// window neither moves nor resizes.
        /// </summary>
        private IntPtr HandleWindowPosChanging(IntPtr hwnd, IntPtr lParam, ref bool handled)
        {
            //Marshal lParam to a WINDOWPOS structure:
            WinAPI.WINDOWPOS wp = (WinAPI.WINDOWPOS)
                Marshal.PtrToStructure(lParam, typeof(WinAPI.WINDOWPOS));

            const int SWP_NOMOVE = 0x0002;

            // With SWP_NOMOVE set, the position is not changing, so the message is left untouched.
            if ((wp.flags & SWP_NOMOVE) != 0) return IntPtr.Zero;

            Window window = HwndSource.FromHwnd(hwnd).RootVisual as Window;
            if (window == null) return IntPtr.Zero;

            WinAPI.GetWindowRect(hwnd, out WinAPI.RECT rect);
            // WINDOWPOS coordinates are in physical pixels, so the logical work area corner is
            // converted before the comparison.
            Point topLeft = DPIAwareness.ScaleToPhysical(WindowLayoutManager.WorkAreaRect.TopLeft);

            var deltaLeft = Math.Abs(topLeft.X - wp.x);

            if (deltaLeft > 5)
            {
                wp.x = rect.left;
                wp.y = rect.top;
                wp.cx = rect.Width;
                wp.cy = rect.Height;

                // Writing the altered structure back into lParam is what makes the system use the
                // current rectangle instead of the proposed one.
                Marshal.StructureToPtr(wp, lParam, true);
                handled = true;
            }

            return IntPtr.Zero;
        }
    }
}
