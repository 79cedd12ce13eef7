/*
 * Code-behind for a small window that places itself toward the bottom right of the main window
 * when loaded and handles the minimize, maximize/restore and close commands. Closing only
 * collapses it, so the same instance can be shown again.
 */
using System.Windows;
using System.Windows.Input;

namespace GuiUtils.Test
{
    /// <summary>
    /// Interaction logic for SlowMotionWindow.xaml
    /// </summary>
    public partial class SlowMotionWindow : Window
    {
        public SlowMotionWindow()
        {
            InitializeComponent();
            Loaded += SlowMotionWindow_Loaded;
        }

        private void SlowMotionWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Example: main window 1920 wide, this window 300 wide, border 8 gives Left = 1920 -
            // 300 - 16 = 1604; the offset uses the main window's size, not its screen position.
            Left = Application.Current.MainWindow.ActualWidth - ActualWidth - BorderWidth * 2;
            Top = Application.Current.MainWindow.ActualHeight - ActualHeight - BorderWidth * 2;
        }

        /// <summary>
        /// The window content must be a SlowMotionDlg for this call to work.
        /// </summary>
        public void SetSaveEnable(bool isEnable)
        {
            (Content as SlowMotionDlg).IsEnableSave = isEnable;
        }

        public int BorderWidth
        {
            get
            {
                // Sizing frame plus padded border width from the system metrics; callers double it
                // to cover both sides.
                return WinAPI.GetSystemMetrics(WinAPI.SystemMetric.CXSIZEFRAME)
                    + WinAPI.GetSystemMetrics(WinAPI.SystemMetric.CXPADDEDBORDER);
            }
        }

        #region Описание правил обработки CommandBinding
        private void MinimizeWindow_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            SystemCommands.MinimizeWindow(this);
        }

        private void RestoreWindow_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (WindowState == WindowState.Maximized)
            {
                SystemCommands.RestoreWindow(this);
            }
            else
            {
                SystemCommands.MaximizeWindow(this);
            }
        }

        private void CloseWindow_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Collapsing instead of closing keeps the window and its state for later display.
            Visibility = Visibility.Collapsed;
        }
        #endregion Описание правил обработки CommandBinding
    }
}
