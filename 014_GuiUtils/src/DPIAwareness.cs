using System.Windows;

namespace GuiUtils
{
    /// <summary>
    /// Converts between physical (device) pixels, which Win32 and the native host use, and WPF's
    /// logical units, with the DPI of the main window (of the system when there is none).
    /// </summary>
    public static class DPIAwareness
    {
        private static double ScaleX => Dpi.DpiScaleX;
        private static double ScaleY => Dpi.DpiScaleY;

        private static DpiScale Dpi
        {
            get
            {
                var window = Application.Current?.MainWindow;
                return window != null ? System.Windows.Media.VisualTreeHelper.GetDpi(window) : new DpiScale(1.0, 1.0);
            }
        }

        public static double ScaleToLogicalX(double x) => x / ScaleX;
        public static double ScaleToLogicalY(double y) => y / ScaleY;
        public static double ScaleToPhysicalX(double x) => x * ScaleX;
        public static double ScaleToPhysicalY(double y) => y * ScaleY;

        public static Point ScaleToLogical(Point p) => new Point(ScaleToLogicalX(p.X), ScaleToLogicalY(p.Y));
        public static Point ScaleToPhysical(Point p) => new Point(ScaleToPhysicalX(p.X), ScaleToPhysicalY(p.Y));
    }
}
