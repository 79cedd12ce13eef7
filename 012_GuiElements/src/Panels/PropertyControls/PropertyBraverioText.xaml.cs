/*
 * Embeds a pooled native child window in a WPF control for a text property. On load it takes an
 * unused window host from the model, or builds one with the model's delegates, shows it in the
 * content control and registers it as used. On unload it clears the content and returns the host
 * to the model's pool. Placement requests that arrive while the control is hidden or has no host
 * are saved and replayed when it becomes visible.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

using GuiElements.Commands;
using GuiElements.ControlHost;
using GuiElements.Panels.Model;
using GuiElements.Panels.ParameterControls;

namespace GuiElements.Panels.PropertyControls
{
    /// <summary>
    /// Логика взаимодействия для PropertyBraverioText.xaml
    /// </summary>
    internal partial class PropertyBraverioText : UserControl, ParWndHost
    {
        public PropertyBraverioText()
        {
            InitializeComponent();

            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
            IsVisibleChanged += OnIsVisibleChanged;
        }

        public IntPtr WndHandle
        {
            get
            {
                // Without a host, as before loading or after unloading clears the content, the
                // handle is IntPtr.Zero.
                ParControlHost wndHost = _contentControl.Content as ParControlHost;
                if (wndHost == null)
                    return IntPtr.Zero;

                return wndHost.GetHWND();
            }
        }

        public Visual Host
        {
            get { return _contentControl; }
        }

        public void AdjustWnd(FrameworkElement ancestor, Rect rect)
        {
            if (_wndHost != null && IsVisible)
                _wndHost.AdjustWnd(ancestor, rect);
            else
            {
                // Only the latest deferred request is kept. Because the field is read when the
                // request runs, a host attached later in OnLoaded is still used.
                _adjustWndOnLoad = () =>
                    {
                        if (_wndHost != null)
                            _wndHost.AdjustWnd(ancestor, rect);
                    };
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // The cast throws if DataContext is another type. A null DataContext skips setup, so
            // no host is attached.
            _model = (PropertyBraverioTextModel)DataContext;
            if (_model != null)
            {
                _wndHost = _model.GetUnusedWndHost();
                if (_wndHost == null)
                {
                    _wndHost = new PropertyBraverioTextHwndHost()
                    {
                        CreateChildWindowDelegate = _model.CreateChildWindowDelegate,
                        EnabledChangedDelegate = _model.EnabledChangedDelegate
                    };
                }

                _wndHost.MouseLeftButtonDown += WndHost_MouseLeftButtonDown;
                _contentControl.Content = _wndHost;
                _wndHost.Host = _contentControl;
                _model.RegisterUsedWndHost(_wndHost);
            }
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            if (_model != null && _wndHost != null)
            {
                _contentControl.Content = null;
                _model.RegisterUnusedWndHost(_wndHost);
                // Detaching the handler stops a pooled host from raising clicks into this control
                // after another control reuses it.
                _wndHost.MouseLeftButtonDown -= WndHost_MouseLeftButtonDown;
            }
        }

        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((Boolean)e.NewValue && _adjustWndOnLoad != null)
            {
                _adjustWndOnLoad();
                // Clearing the action makes a saved request run only once.
                _adjustWndOnLoad = null;
            }
        }

        private void WndHost_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // This handler is attached only after _model is set in OnLoaded.
            if (_model.IsEnabled && !_model.IsReadOnly)
                RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, new PropertyCommandParams(_model.Id)));
        }

        private PropertyBraverioTextModel _model;
        private PropertyBraverioTextHwndHost _wndHost;

        private Action _adjustWndOnLoad;
    }
}
