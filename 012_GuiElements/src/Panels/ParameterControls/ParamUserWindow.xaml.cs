/*
 * Hosts a native child window for a ParamUserWindowModel inside ControlHost. On load or on a
 * data-context change, it reuses the model's ParControlHost. If the model has none but supplies a
 * create callback, it builds a new host, wires the create, destroy and render-size callbacks into
 * it, and stores it on the model. AdjustWnd records the latest clip ancestor and rectangle, and
 * each render-size change reapplies that clip to the native window. Setting the model's Destroyed
 * flag to true disposes the host, and with AutoSize on, the model's Height tracks the enclosing
 * ScrollViewer on every layout pass.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using GuiElements.Panels.Model;
using GuiElements.ControlHost;
using GuiElements.Utils;

using GuiUtils;
using GuiUtils.Debug;
using GuiElements.Properties;

namespace GuiElements.Panels.ParameterControls
{
    /// <summary>
    /// Interaction logic for ParamUserWindow.xaml
    /// </summary>
    internal partial class ParamUserWindow : GroupsPanelControlGrid, ParWndHost
    {
        private ParamUserWindowModel _model;

        /// <summary>
        /// The last clip rectangle and ancestor passed to AdjustWnd; RenderSizeChanged reuses them
        /// and does nothing until an ancestor has been given.
        /// </summary>
        private Rect prevRect;
        private FrameworkElement prevAncestor;
        /// <summary>
        /// The nearest ScrollViewer ancestor, looked up once and used as the AutoSize reference.
        /// </summary>
        private ScrollViewer _scrollView;

        public ParamUserWindow()
        {
            InitializeComponent();
            Loaded += ParamUserWindow_Loaded;
            Unloaded += ParamUserWindow_Unloaded;
        }

        public IntPtr WndHandle
        {
            get
            {
                // Zero is returned while ControlHost holds no ParControlHost, for example when the
                // model had neither a host nor a create callback.
                ParControlHost host = ControlHost.Content as ParControlHost;
                if (host == null)
                    return IntPtr.Zero;
                else
                    return host.GetHWND();
            }
            set { }
        }

        public System.Windows.Media.Visual Host
        {
            get
            {
                return ControlHost;
            }
            set { }
        }

        /// <summary>
        /// Disposes the native host and clears the model's reference to it, so a later SetupWndHost
        /// with a create callback builds a new host.
        /// </summary>
        public void ParamUserWindow_Destroy()
        {
            ParControlHost host = ControlHost.Content as ParControlHost;

            if (host != null)
            {
                host.Dispose();
            }
                
            _model.Destroyed = false;
            _model.WndHost = null;
            _model.PropertyChanged -= Model_PropertyChanged;
        }

        public void AdjustWnd(FrameworkElement ancestor, Rect rect)
        {
            // Either way, the stored ancestor and rectangle end up equal to the arguments, and the
            // clip is then reapplied at once.
            if (this.prevAncestor != ancestor)
            {
                this.prevAncestor = ancestor;
            }

            if (prevRect != rect)
            {
                prevRect = rect;
            }

            RenderSizeChanged();
        }

        private void ParamUserWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            RequestBringIntoView -= ParamUserWindow_RequestBringIntoView;
            // Loaded adds these two handlers again, so each load and unload pair leaves one
            // subscription of each.
            DataContextChanged -= ParamUserWindow_DataContextChanged;
        }

        private void ParamUserWindow_Loaded(object sender, RoutedEventArgs e)
        {
            _model = DataContext as ParamUserWindowModel;
            if (_model != null)
            {
                _model.PropertyChanged += Model_PropertyChanged;
                SetupWndHost();

                if (_model.AutoSize)
                {
                    if (_scrollView == null)
                        _scrollView = VisualTreeHelper.GetParent<ScrollViewer>(this, null);

                    // LayoutUpdated is raised after any layout pass, not only when the viewer
                    // resizes, so AutoSize runs often.
                    _scrollView.LayoutUpdated += ScrollView_LayoutUpdated;
                    AutoSize();
                }
            }
            RequestBringIntoView += ParamUserWindow_RequestBringIntoView;
            DataContextChanged += ParamUserWindow_DataContextChanged;
        }

        private void ParamUserWindow_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The old model is unsubscribed before switching, so its Destroyed changes no longer
            // reach this control.
            if(_model != null)
            {
                _model.PropertyChanged -= Model_PropertyChanged;
            }

            _model = DataContext as ParamUserWindowModel;
            if (_model != null)
            {
                _model.PropertyChanged += Model_PropertyChanged;
                SetupWndHost();
            }
        }

        private void SetupWndHost()
        {
            // An existing host on the model is reattached and clipped immediately. Otherwise a
            // host is created only when a create callback exists, and the destroy callback and
            // parameter Id are set only when a destroy callback exists as well.
            if (_model.WndHost != null)
            {
                ControlHost.Content = _model.WndHost;
                RenderSizeChanged();
            }
            else if (_model.CreateCallBack != null)
            {
                var host = new ParControlHost();
                ControlHost.Content = host;
                _model.WndHost = host;

                host.SetCreateChildCallback(_model.CreateCallBack);
                // Size changes of the host call back into RenderSizeChanged to reapply the clip.
                host.SetRenderSizeChangedCallback(RenderSizeChanged);

                if (_model.DestroyCallBack != null)
                {
                    host.SetDestroyChildCallback(_model.DestroyCallBack);
                    host.SetParameterId(_model.Id);
                }
            }
        }

        private void ParamUserWindow_RequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
        {
            // Handling the request stops ancestors from scrolling this window into view.
            e.Handled = true;
        }

        private void RenderSizeChanged()
        {
            if(prevAncestor != null)
            {
                HwndHostUtil.Clip(WndHandle, Host, prevAncestor, prevRect);
            }
        }

        private void GridSplitter_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // The height is pinned to ActualHeight so the drag has a base value; a result of zero
            // or below leaves that pinned height in place.
            ControlHost.Height = ControlHost.ActualHeight;
            var expectedHeight = ControlHost.Height + e.VerticalChange;
            if (expectedHeight > 0)
            {
                ControlHost.Height = expectedHeight;
            }
        }

        private void Model_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Destroyed")
            {
                if (_model.Destroyed)
                {
                    ParamUserWindow_Destroy();
                }
            }
        }

        private void ScrollView_LayoutUpdated(object sender, EventArgs e)
        {
            if (_model.AutoSize)
            {
                AutoSize();
            }
        }

        private void AutoSize()
        {
            if (_scrollView != null)
            {
                if (IsDescendantOf(_scrollView))
                {
                    var p = TransformToAncestor(_scrollView).Transform(new Point(0, 0));
                    // Example: a viewer 500 tall with this control's origin at Y 100 gives 500 -
                    // 100 - 5 = 395. When FixHeight is false, the ResizeWidgetHighlightSize
                    // resource is subtracted as well, and the cast requires that resource to be a
                    // double.
                    var sizeH = _scrollView.ActualHeight - p.Y - 5;

                    if (!_model.FixHeight)
                        sizeH -= (double)Application.Current.Resources["ResizeWidgetHighlightSize"];

                    _model.Height = sizeH;
                }
                else
                {
                    Logger.Instance.Log(System.Diagnostics.TraceEventType.Error, string.Format(Internal.Error_ParamUserWindow_AutoSizeFailed, "ancestor not found"));
                }
            }
        }
    }
}
