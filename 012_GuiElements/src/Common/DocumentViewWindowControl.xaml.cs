/*
 * Shows a document view by hosting a native child window in _host and placing a separate owned
 * RoamingWindow over it. That overlay window holds a DocViewWorkareaControl that shares this
 * control's model. On Loaded it attaches routed command handlers, builds the native host from the
 * model's create and destroy callbacks, and creates or repositions the overlay. Unloaded reverses
 * those steps and closes the overlay. When the owner moves, the host resizes or the owner's
 * visibility changes, the overlay follows. A window hook on the overlay decides how mouse clicks
 * activate windows, and routed command events from child elements become calls on the two provider
 * dependency properties.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using GuiElements.ApplicationCommands;
using GuiElements.Commands;
using GuiElements.ControlHost;
using GuiElements.GuiSettings;
using GuiElements.LayoutManager;
using GuiElements.UIControls;
using GuiUtils;

namespace GuiElements.Common
{
    /// <summary>
    /// Interaction logic for DocumentViewWindowControl.xaml
    /// </summary>
    public partial class DocumentViewWindowControl : UserControl
    {
        #region Properties
        /// <summary>
        /// Dependency properties so the provider delegates can be bound. They are read only when a
        /// command event arrives, so a rebinding takes effect on the next event.
        /// </summary>
        public static readonly DependencyProperty CommandExecutedProviderProperty =
            DependencyProperty.Register("CommandExecutedProvider", typeof(DocumentViewWindowModel.CommandExecutedDelegate), typeof(DocumentViewWindowControl));
        public DocumentViewWindowModel.CommandExecutedDelegate CommandExecutedProvider
        {
            get
            {
                return (DocumentViewWindowModel.CommandExecutedDelegate)GetValue(CommandExecutedProviderProperty);
            }
            set
            {
                SetValue(CommandExecutedProviderProperty, value);
            }
        }
        public static readonly DependencyProperty CommandCanExecuteProviderProperty =
            DependencyProperty.Register("CommandCanExecuteProvider", typeof(DocumentViewWindowModel.CommandCanExecuteDelegate), typeof(DocumentViewWindowControl));
        public DocumentViewWindowModel.CommandCanExecuteDelegate CommandCanExecuteProvider
        {
            get
            {
                return (DocumentViewWindowModel.CommandCanExecuteDelegate)GetValue(CommandCanExecuteProviderProperty);
            }
            set
            {
                SetValue(CommandCanExecuteProviderProperty, value);
            }
        }
        #endregion
        #region Members
        /// <summary>
        /// Handlers are kept in fields so that the same delegate instances added on Loaded can be
        /// removed on Unloaded.
        /// </summary>
        private RoutedEventHandler _commandExecuted;
        private RoutedEventHandler _commandCanExecute;
        /// <summary>
        /// The overlay content is created once and reused. The overlay window itself is created on
        /// Loaded and set to null on Unloaded.
        /// </summary>
        private RoamingWindow _workareaWindow;
        private DocViewWorkareaControl _workareaControl;
        #endregion
        public DocumentViewWindowControl()
        {
            InitializeComponent();
            Loaded += DocumentViewWindowControl_Loaded;
            Unloaded += DocumentViewWindowControl_Unloaded;
            _commandExecuted = Property_CommandExecuted;
            _commandCanExecute = Property_CommandCanExecute;
        }

        private void DocumentViewWindowControl_Loaded(object sender, RoutedEventArgs e)
        {
            AddHandler(Property.CommandExecutedEvent, _commandExecuted);
            AddHandler(Property.CommandCanExecuteEvent, _commandCanExecute);

            // A new native host is built on every Loaded because Unloaded disposes the previous
            // one. DataContext must already be a DocumentViewWindowModel at this point, or the
            // cast throws.
            _host.Child = new DocumentViewControlHost(
                    ((DocumentViewWindowModel)this.DataContext).CreateCallBack,
                    ((DocumentViewWindowModel)this.DataContext).DestroyCallBack);

            if (ProductInfo.IsTestMode)
            {
                GuiUtils.Test.Recorder.Instance.MouseListen(this);
            }

            // The content is reused across load cycles. Its DataContext stays fixed to the model
            // that was current on the first load.
            if (_workareaControl == null)
            {
                _workareaControl = new DocViewWorkareaControl()
                {
                    DataContext = this.DataContext as DocumentViewWindowModel,
                };
            }
            // создание окна перекрывающего хост-контрол (ребенок отдельно стоящего окна)
            if (_workareaWindow == null)
            {
                // Window.GetWindow must return a RoamingWindow, or this cast throws.
                RoamingWindow ownerWindow = (RoamingWindow)Window.GetWindow(this);
                LayoutManager.LayoutManager lm = ownerWindow.WindowLayoutManager;
                // The overlay starts exactly over the host's screen rectangle. Manual sizing keeps
                // that rectangle instead of sizing the window to its content.
                Rect rect = CalcHostRect();
                _workareaWindow = RoamingWindow.CreateInCoordinates(lm, _workareaControl, new Point(rect.Left, rect.Top));
                _workareaWindow.Owner = ownerWindow;
                _workareaWindow.SizeToContent = SizeToContent.Manual;
                _workareaWindow.Width = rect.Width;
                _workareaWindow.Height = rect.Height;
                // Subscribed before Show, because Show creates the window handle and raises
                // SourceInitialized, which is where WndProc gets installed.
                _workareaWindow.SourceInitialized += OnWorkAreaWindowSourceInitialized;
                // These three subscriptions keep the overlay aligned with the host and visible
                // with the owner. Unloaded removes each of them.
                _host.SizeChanged += HwndHost_SizeChanged;
                ownerWindow.LocationChanged += Owner_LocationChanged;
                ownerWindow.IsVisibleChanged += Owner_IsVisibleChanged;
                ownerWindow.SubscribeChildActivated(_workareaWindow);
                ownerWindow.SubscribeChildDeactivated(_workareaWindow);
                _workareaWindow.Show();
                lm.SubscribeToRoamingEvents(_workareaWindow);
            }
            else
            {
                // On a repeated Loaded while the overlay is still open, only its position and size
                // are refreshed.
                ArrangeOverlay();
            }
        }
        private void DocumentViewWindowControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // Teardown mirrors Loaded: handlers first, then the native host, then the overlay.
            this.RemoveHandler(Property.CommandExecutedEvent, _commandExecuted);
            this.RemoveHandler(Property.CommandCanExecuteEvent, _commandCanExecute);
            (_host.Child as System.Windows.Interop.HwndHost).Dispose();
            _host.SizeChanged -= HwndHost_SizeChanged;
            // закрываем перекрывающее окно
            if (_workareaWindow != null)
            {
                // Unsubscribing needs the same owner window, which is taken from the overlay's
                // Owner.
                RoamingWindow ownerWindow = (RoamingWindow)_workareaWindow.Owner;
                LayoutManager.LayoutManager lm = ownerWindow.WindowLayoutManager;
                lm.UnSubscribeFromRoamingEvents(_workareaWindow);
                ownerWindow.UnsubscribeChildActivated(_workareaWindow);
                ownerWindow.UnsubscribeChildDeactivated(_workareaWindow);
                ownerWindow.LocationChanged -= Owner_LocationChanged;
                ownerWindow.IsVisibleChanged -= Owner_IsVisibleChanged;
                _workareaWindow.SourceInitialized -= OnWorkAreaWindowSourceInitialized;
                // Clearing Content detaches the reused workarea control so the next Loaded can put
                // it into a new window. A WPF element can be the content of only one window at a
                // time.
                _workareaWindow.Content = null;
                _workareaWindow.Close();
                _workareaWindow = null;
            }
        }
        /// <summary>
        /// Управление видимостью перекрывающего окна
        /// </summary>
        private void Owner_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The overlay follows the owner's visibility. The IsVisible comparison skips Show or
            // Hide calls that would change nothing.
            bool isVisible = Convert.ToBoolean(e.NewValue);
            if (_workareaWindow != null && isVisible != _workareaWindow.IsVisible)
            {
                if (isVisible)
                {
                    _workareaWindow.Show();
                }
                else
                {
                    _workareaWindow.Hide();
                }
            }
        }
        /// <summary>
        /// Расчет координат хост-контрола
        /// </summary>
        private Rect CalcHostRect()
        {
            try
            {
                // The top-left corner comes from PointToScreen converted to logical units, while
                // width and height are multiplied by ScaleFactor. For example, ScaleFactor 1.25
                // and a 400×300 host give a 500×375 rectangle.
                Point scThumbPointTopLeft = GuiUtils.DPIAwareness.ScaleToLogical(_host.PointToScreen(new Point(0.0, 0.0)));
                double systemZoomScale = (double)System.Windows.Application.Current.Resources["ScaleFactor"];
                return new Rect(
                    scThumbPointTopLeft,
                    new Size(systemZoomScale * _host.ActualWidth, systemZoomScale * _host.ActualHeight));
            }
            catch(InvalidOperationException) // when VisualSource == null
            { }
            // Reached when PointToScreen throws because the host has no presentation source. The
            // result is then a Rect with zero position and zero size.
            return default;
        }
        /// <summary>
        /// Располагаем перекрывающее окно поверх хост-контрола
        /// </summary>
        private void ArrangeOverlay()
        {
            if (_workareaWindow != null)
            {
                Rect rect = CalcHostRect();
                _workareaWindow.Left = rect.Left;
                _workareaWindow.Top = rect.Top;
                _workareaWindow.Width = rect.Width;
                _workareaWindow.Height = rect.Height;
            }
        }
        /// <summary>
        /// Перестраиваем оверлей при изменении состояния главного окна
        /// </summary>
        private void Owner_LocationChanged(object sender, EventArgs e)
        {
            ArrangeOverlay();
        }
        /// <summary>
        /// Перестраиваем оверлей при изменении размера хост-контрола
        /// </summary>
        private void HwndHost_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            ArrangeOverlay();
        }
        /// <summary>
        /// Добавляем механику акстивации при нажатии кнопки мыши
        /// </summary>
        private void OnWorkAreaWindowSourceInitialized(object sender, EventArgs e)
        {
            (PresentationSource.FromVisual(_workareaWindow) as HwndSource).AddHook(new HwndSourceHook(WndProc));
        }

        private IntPtr WndProc(
            IntPtr hwnd,
            int msg,
            IntPtr wParam,
            IntPtr lParam,
            ref bool handled)
        {
            // Win32 return values: 4 is MA_NOACTIVATE. The other branch returns 1, which for
            // WM_MOUSEACTIVATE requests activation.
            int WA_ACTIVE = 1;
            int MA_NOACTIVATE = 4;
            // The layout manager and chrome window are looked up on every message. The window
            // containing this control must implement IWindow.
            LayoutManager.LayoutManager layoutManager = (Window.GetWindow(this) as IWindow).WindowLayoutManager;
            IWindowWithOverlay windowWithOverlay = layoutManager.ChromeWnd as IWindowWithOverlay;

            // WM_MOUSEACTIVATE is sent when a mouse button is pressed over an inactive window
            if (msg == WinApiConstants.WM_MOUSEACTIVATE)
            {
                // With the chrome window's overlay mode on, the click is consumed and the overlay
                // is not activated. Otherwise the chrome window is raised to the top of the
                // z-order without moving, sizing or activating it, and AppWindowActivatedCommand
                // runs for it.
                if (windowWithOverlay.IsOverlayEnabled)
                {
                    handled = true;
                    return new IntPtr(MA_NOACTIVATE);
                }
                else
                {
                    handled = true;
                    WinAPI.SetWindowPos(
                        new WindowInteropHelper(layoutManager.ChromeWnd).Handle,
                        WinAPI.HwndInsertAfter.Top,
                        0,
                        0,
                        0,
                        0,
                        WinAPI.SetWindowPosFlags.SWP_NOSIZE | WinAPI.SetWindowPosFlags.SWP_NOMOVE | WinAPI.SetWindowPosFlags.SWP_NOACTIVATE);
                    new AppWindowActivatedCommand().Execute(layoutManager.ChromeWnd, true);
                    return new IntPtr(WA_ACTIVE);
                }
            }
            // All other messages return zero with handled left false, so normal processing
            // continues.
            return IntPtr.Zero;
        }
        internal void Property_CommandExecuted(object sender, RoutedEventArgs e)
        {
            // Marked handled before any check, so the event stops here even when no command or
            // provider is found.
            e.Handled = true;
            DependencyObject depObject = e.OriginalSource as DependencyObject;
            if (depObject != null)
            {
                CommandParams p = (CommandParams)depObject.GetValue(Property.CommandProperty);
                if (p != null)
                {
                    // The command id passed to the provider is the WParam of the source element's
                    // CommandParams, cast to int.
                    CommandExecutedProvider?.Invoke((int)p.WParam);
                }
            }
        }
        internal void Property_CommandCanExecute(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            // The original source must be a FrameworkElement. Only button models that have a
            // Command reach the provider.
            IStateAware buttonModel = (e.OriginalSource as FrameworkElement).DataContext as IStateAware;
            if (buttonModel != null && buttonModel.Command != null)
            {
                CommandCanExecuteProvider?.Invoke(buttonModel);
            }
        }
    }
}
