/*
 * Hosts a native preview surface inside a WPF panel and keeps a separate overlay window positioned
 * over it. On the first Loaded it creates the preview host from the owning ChromeWindow's handle,
 * and it creates the overlay once. After that, resizes of the panel and moves of the window both
 * call AlignOverlays, which passes the panel's screen rectangle to LayoutManager. When the
 * control's visibility changes, the overlay is shown or hidden and those subscriptions are added
 * or dropped. LayoutManager must be assigned before the first load, because both the overlay
 * creation and AlignOverlays use it.
 */
using System;
using System.Windows;
using GuiElements.Common;
using System.Windows.Controls;
using PreviewHost;
using GuiElements.ApplicationModels;
using GuiElements.Utils;
using System.Windows.Threading;
using GuiElements.UIControls;
using GuiUtils;
using GuiElements.LayoutManager;
using GuiUtils.Debug;
using GuiElements.Localization;
using System.Windows.Interop;
using GuiElements.Commands;
using GuiElements.Panels;
using System.Windows.Data;

namespace GuiMainWindow
{
    /// <summary>
    /// Interaction logic for DocumentPreview.xaml
    /// </summary>
    internal partial class DocumentPreview : UserControl
    {
        /// <summary>
        /// Assigned only on the first Loaded, when the renderer panel is still empty. Later loads
        /// and unloads reuse the same window.
        /// </summary>
        private ChromeWindow _mainWindow;
        /// <summary>
        /// Наложенное окно области вывода.
        /// </summary>
        private RoamingWorkareaWindow _workareaWindow;
        private LayoutManager _layoutManager;

        public DocumentPreview()
        {
            InitializeComponent();

            Loaded += DocumentPreview_Loaded;
            Unloaded += DocumentPreview_Unloaded;
        }

        internal GroupHost GroupHost => _groupHost;

        internal GuiElements.ToolBarElements.ToolBarControl ToolBar => _toolBar;

        internal RoamingWorkareaWindow WorkareaWindow => _workareaWindow;

        internal LayoutManager LayoutManager
        {
            get
            {
                return _layoutManager;
            }
            set
            {
                _layoutManager = value;
            }
        }

        /// <summary>
        /// Both this method and FocusPreviewHost rely on the preview host created on the first
        /// Loaded being the panel's content.
        /// </summary>
        internal IntPtr PreviewHost()
        {
            var host = (global::PreviewHost.PreviewHost)_rendererPanel.Content;
            return host.HostHandle();
        }

        internal void FocusPreviewHost()
        {
            var host = (global::PreviewHost.PreviewHost)_rendererPanel.Content;
            host.SetFocus();
        }

        /// <summary>
        /// Does nothing unless the panel is in this control's tree and the control is visible. The
        /// origin is converted to logical units, and the size is multiplied by the ScaleFactor
        /// resource, which must be a boxed double. For example, with ActualWidth 800 and
        /// ScaleFactor 1.25, the width becomes 1000.
        /// </summary>
        internal void AlignOverlays()
        {
            if (_rendererPanel.IsDescendantOf(this) && Visibility == Visibility.Visible)
            {
                var screenPoint = DPIAwareness.ScaleToLogical(_rendererPanel.PointToScreen(new Point(0, 0)));
                var scaleFactor =  (double)Application.Current.Resources["ScaleFactor"];
                LayoutManager.SetWorkareaRect(new Rect(screenPoint, new Size(scaleFactor * _rendererPanel.ActualWidth, scaleFactor * _rendererPanel.ActualHeight)));
            }
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            // Skipped until the control is loaded and the overlay exists, so visibility changes
            // before the first Loaded have no effect.
            if (e.Property == IsVisibleProperty && this.IsLoaded && _workareaWindow!=null)
            {
                if (IsVisible)
                {
                    _workareaWindow.Visibility = Visibility.Visible;

                    // Each handler is removed before it is added so that it is never attached
                    // twice, because Loaded also attaches them.
                    _rendererPanel.SizeChanged -= RendererPanel_SizeChanged;
                    _rendererPanel.SizeChanged += RendererPanel_SizeChanged;

                    _mainWindow.LocationChanged -= MainWindow_LocationChanged;
                    _mainWindow.LocationChanged += MainWindow_LocationChanged;

                    // Alignment is queued on the dispatcher instead of being called inside the
                    // property-change callback.
                    this.Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(AlignOverlays));
                }
                else
                {
                    _rendererPanel.SizeChanged -= RendererPanel_SizeChanged;

                    _mainWindow.LocationChanged -= MainWindow_LocationChanged;

                    _workareaWindow.Visibility = Visibility.Hidden;
                }
            }
        }

        private void DocumentPreview_Loaded(object sender, RoutedEventArgs e)
        {
            // The host and the overlay are created once. Unloading and reloading the control, for
            // example when it is moved in the tree, keeps the same native host and overlay window.
            if (_rendererPanel.Content == null)
            {
                _mainWindow = Window.GetWindow(this) as ChromeWindow;
                var wih = new WindowInteropHelper(_mainWindow);
                var previewHost = new global::PreviewHost.PreviewHost(wih.Handle);
                _rendererPanel.Content = previewHost;
            }
            if (_workareaWindow == null)
            {
                _workareaWindow = RoamingWorkareaWindow.CreateInCoordinates(LayoutManager, new WorkareaControl(), new Point(0, 0));
                _workareaWindow.Owner = _mainWindow;
                _workareaWindow.CommandExecuted += CommandExecuted;
                // Binding IsEnabled to the main window makes the overlay become disabled whenever
                // the window is disabled.
                var binding = new Binding(nameof(IsEnabled)) { Source = _mainWindow };
                _workareaWindow.SetBinding(UIElement.IsEnabledProperty, binding);
            }
            AddHandler(GuiElements.Utils.Events.RoutedEvents.FocusMDIHostEvent, new RoutedEventHandler(OnFocusMDIHost));
            _rendererPanel.SizeChanged += RendererPanel_SizeChanged;
            _mainWindow.LocationChanged += MainWindow_LocationChanged;
        }

        private void DocumentPreview_Unloaded(object sender, RoutedEventArgs e)
        {
            // Removal works even though a new delegate is built, because delegates with the same
            // target and method compare equal. The overlay itself stays alive.
            RemoveHandler(GuiElements.Utils.Events.RoutedEvents.FocusMDIHostEvent, new RoutedEventHandler(OnFocusMDIHost));
            _rendererPanel.SizeChanged -= RendererPanel_SizeChanged;
            _mainWindow.LocationChanged -= MainWindow_LocationChanged;
        }

        private void MainWindow_LocationChanged(object sender, EventArgs e)
        {
            AlignOverlays();
        }

        private void RendererPanel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            AlignOverlays();
        }

        /// <summary>
        /// Commands raised in the overlay take the same path into ChromeWindow_CommandExecuted as
        /// routed commands do.
        /// </summary>
        private void CommandExecuted(CommandParams commandParams)
        {
            _mainWindow.ChromeWindow_CommandExecuted(commandParams, null);
        }

        private void OnFocusMDIHost(object sender, RoutedEventArgs e)
        {
            FocusPreviewHost();
        }
    }
}
