/*
 * Splash window that stores its header texts, picks one of several resource styles and, once
 * loaded, centres itself on a chosen monitor in device pixels. The style is the SPDS one when
 * ProductInfo reports that version; otherwise it is the first listed style or a random one. On
 * Loaded the target monitor is the one holding the window's handle. It is replaced by the monitor
 * of the saved main window position when that position lies on it. The window is then sized and
 * moved through WinAPI.MoveWindow and made visible.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using GuiElements.Common.Serialization;
using GuiElements.GuiSettings;
using GuiUtils;
using WinForms = System.Windows.Forms;

namespace GuiElements.SplashScreen
{
    public partial class SplashScreen
    {
        public static readonly DependencyProperty IsX86HeaderProperty = DependencyProperty.RegisterAttached("IsX86Header", typeof(bool), typeof(SplashScreen));
        public static readonly DependencyProperty BuildHeaderProperty = DependencyProperty.RegisterAttached("BuildHeader", typeof(string), typeof(SplashScreen));

        public SplashScreen(string header, string version, string buildHeader, bool isX86, bool randomImage)
        {
            // These values are assigned before InitializeComponent, so they are already in place
            // when the XAML content is loaded.
            IsX86Header = isX86;
            BuildHeader = buildHeader;
            Version = version;
            Header = header;
            InitializeComponent();
            if (ProductInfo.IsSPDSVersion)
            {
                Style = Resources["Splash_SPDS"] as Style;
            }
            else
            {
                var random = new Random();
                var styles = new List<Style>
                {
                    Resources["Splash_v24_2"] as Style,
                    Resources["Splash_v24_1"] as Style,
                    Resources["Splash_v23"] as Style,
                    Resources["Splash_v22_1"] as Style,
                    Resources["Splash_v22_2"] as Style,
                    Resources["Splash_v21"] as Style,
                    Resources["Splash_v20"] as Style,
                    Resources["Splash_v19"] as Style,
                    Resources["Splash_v18"] as Style
                };
                // With randomImage the index is drawn from 0 up to Count minus 1; without it the
                // first style in the list, Splash_v24_2, is used.
                Style = styles[randomImage ? random.Next(0, styles.Count) : 0];
            }
            Loaded += SplashScreen_Loaded;
        }

        private void SplashScreen_Loaded(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Normal;
            var handle = new WindowInteropHelper(this).Handle;
            WinForms.Screen screen = WinForms.Screen.FromHandle(handle);
            // A non-empty saved main window position can move the splash to the monitor that
            // position is on.
            if (!MainWindowPositionSetting.MainWindowPosition.IsEmpty)
            {
                var point = new System.Drawing.Point(MainWindowPositionSetting.MainWindowPosition.X, MainWindowPositionSetting.MainWindowPosition.Y);
                // A negative saved width is made positive before the rectangle is built, so -800
                // becomes 800.
                var width = MainWindowPositionSetting.MainWindowPosition.Width < 0 ? MainWindowPositionSetting.MainWindowPosition.Width * -1 : MainWindowPositionSetting.MainWindowPosition.Width;
                WinForms.Screen tempScreen = WinForms.Screen.FromRectangle(new System.Drawing.Rectangle(point.X, point.Y, width, MainWindowPositionSetting.MainWindowPosition.Height));
                // The saved monitor is used only when the saved top-left point lies within that
                // monitor's bounds.
                if (tempScreen.Bounds.Contains(point))
                    screen = tempScreen;
            }

            int width1 = screen.WorkingArea.Width;
            int height1 = screen.WorkingArea.Height;
            int top1 = screen.WorkingArea.Top;
            int left1 = screen.WorkingArea.Left;
            var screenDevisor = 1.0;
            var loadScale = 1.0;
            // Screen coordinates are in device pixels, so the WPF size is scaled by the horizontal
            // DPI factor; the working-area offsets are divided by that factor only on the primary
            // screen.
            loadScale = System.Windows.Media.VisualTreeHelper.GetDpi(this).DpiScaleX;
            if (screen.Primary)
                screenDevisor = loadScale;

            int width2 = (int)Math.Floor(ActualWidth * loadScale);
            int height2 = (int)Math.Floor(ActualHeight * loadScale);
            // Worked example: a working area of 1920 by 1040 at left 0 and top 0, a scale of 1.5
            // and an ActualWidth of 400 give width2 600 and x = floor((1920 - 600) / 2 + 0) = 660.
            int y = (int)Math.Floor((height1 - height2) / 2.0 + top1 / screenDevisor);
            int x = (int)Math.Floor((width1 - width2) / 2.0 + left1 / screenDevisor);

            WinAPI.MoveWindow(handle, x, y, width2, height2, true);
            // The window becomes visible only after the move, so it first appears at its final
            // position.
            Visibility = Visibility.Visible;
        }

        public bool IsX86Header
        {
            get { return (bool)(GetValue(IsX86HeaderProperty)); }
            set { SetValue(IsX86HeaderProperty, value); }
        }

        public string BuildHeader
        {
            get { return (string)(GetValue(BuildHeaderProperty)); }
            set { SetValue(BuildHeaderProperty, value); }
        }

        public string Version { get; private set; }
        public string Header { get; private set; }
    }
}
