using System;
using System.Windows;
using System.Windows.Media;

namespace GuiElements.Panels.ParameterControls
{
    /// <summary>
    /// Clips a hosted native window to the visible part of a scrolling ancestor, because a native
    /// child window is not clipped by WPF.
    /// </summary>
    internal static class HwndHostUtil
    {
        /// <summary>
        /// rect is the visible area in the ancestor's coordinates. The part of the host outside it
        /// is cut off; a host wholly inside gets no region.
        /// </summary>
        public static void Clip(IntPtr hwnd, Visual host, FrameworkElement ancestor, Rect rect)
        {
            if (hwnd == IntPtr.Zero || host == null || ancestor == null || !ancestor.IsAncestorOf(host))
                return;

            var element = host as FrameworkElement;
            var size = element != null ? new Size(element.ActualWidth, element.ActualHeight) : Size.Empty;
            if (size.IsEmpty)
                return;

            Rect bounds = host.TransformToAncestor(ancestor).TransformBounds(new Rect(size));
            Rect visible = Rect.Intersect(bounds, rect);
            if (visible == bounds)
            {
                GuiUtils.WinAPI.SetWindowRgn(hwnd, IntPtr.Zero, true);
                return;
            }
            if (visible.IsEmpty)
                visible = new Rect(bounds.Location, new Size(0, 0));

            // The region is in the window's own coordinates, with device pixels.
            var source = PresentationSource.FromVisual(host);
            Matrix toDevice = source?.CompositionTarget?.TransformToDevice ?? Matrix.Identity;
            Point topLeft = toDevice.Transform(new Point(visible.Left - bounds.Left, visible.Top - bounds.Top));
            Point bottomRight = toDevice.Transform(new Point(visible.Right - bounds.Left, visible.Bottom - bounds.Top));
            GuiUtils.WinAPI.SetWindowRgn(hwnd, GuiUtils.WinAPI.CreateRectRgn((int)topLeft.X, (int)topLeft.Y, (int)bottomRight.X, (int)bottomRight.Y), true);
        }
    }
}
