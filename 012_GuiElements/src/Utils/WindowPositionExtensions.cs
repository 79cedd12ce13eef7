using System;
using System.Windows;
using GuiUtils;

namespace GuiElements.Utils
{
    /// <summary>
    /// Keeps windows inside the working area of the screen they are on.
    /// </summary>
    public static class WindowPositionExtensions
    {
        /// <summary>
        /// Moves the window back into the working area of the screen nearest to its top-left
        /// corner. A window larger than that area is aligned to its left and top edges.
        /// </summary>
        public static void CorrectWindowPosition(this Window window)
        {
            var screen = System.Windows.Forms.Screen.FromPoint(new System.Drawing.Point(
                (int)DPIAwareness.ScaleToPhysicalX(window.Left), (int)DPIAwareness.ScaleToPhysicalY(window.Top)));
            var area = screen.WorkingArea;
            double left = DPIAwareness.ScaleToLogicalX(area.Left);
            double top = DPIAwareness.ScaleToLogicalY(area.Top);
            double right = DPIAwareness.ScaleToLogicalX(area.Right);
            double bottom = DPIAwareness.ScaleToLogicalY(area.Bottom);

            double width = double.IsNaN(window.ActualWidth) || window.ActualWidth <= 0 ? window.Width : window.ActualWidth;
            double height = double.IsNaN(window.ActualHeight) || window.ActualHeight <= 0 ? window.Height : window.ActualHeight;
            if (double.IsNaN(width)) width = 0;
            if (double.IsNaN(height)) height = 0;

            window.Left = Math.Max(left, Math.Min(window.Left, right - width));
            window.Top = Math.Max(top, Math.Min(window.Top, bottom - height));
        }
    }
}
