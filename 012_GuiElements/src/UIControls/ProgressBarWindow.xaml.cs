/*
 * Hosts a progress window that stays out of the way: once it is loaded it gains the tool-window
 * extended style, and a message hook stops mouse clicks from activating it. Both steps need the
 * native handle, so they run from SourceInitialized and Loaded, when the native window already
 * exists.
 */
using System;
using System.Windows;
using System.Windows.Interop;

namespace GuiElements.UIControls
{
    public partial class ProgressBarWindow : Window
    {
        public ProgressBarWindow()
        {
            InitializeComponent();

            SourceInitialized += ProgressBarWindow_SourceInitialized;
            Loaded += ProgressBarWindow_Loaded;
        }

        private void ProgressBarWindow_Loaded(object sender, RoutedEventArgs e)
        {
            WindowInteropHelper helper = new WindowInteropHelper(this);
            // Reads the current extended style and ORs in the flag, so the existing style bits are
            // kept.
            int pExStyle = GuiUtils.WinAPI.GetWindowLong(helper.Handle, GuiUtils.WinAPI.GWL_EXSTYLE);
            pExStyle |= 0x80; // WS_EX_TOOLWINDOW
            GuiUtils.WinAPI.SetWindowLong(helper.Handle, GuiUtils.WinAPI.GWL_EXSTYLE, (IntPtr)pExStyle);
        }

        internal double GetProgressHeight()
        {
            return ActualHeight;
        }

        private void ProgressBarWindow_SourceInitialized(object sender, EventArgs e)
        {
            IntPtr handle = (new WindowInteropHelper(this)).Handle;
            HwndSource.FromHwnd(handle).AddHook(new HwndSourceHook(WndProc));
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            int HTTRANSPARENT = 3;

            switch (msg)
            {
                case 0x21: // WM_MOUSEACTIVATE
                    handled = true;
                    // For WM_MOUSEACTIVATE the value 3 is MA_NOACTIVATE, so a click does not take
                    // focus from the active window.
                    return new IntPtr(HTTRANSPARENT);
                default:
                    return IntPtr.Zero;
            }
        }
    }
}
