/*
 * Hosts an ActiveX control for a ParamUserControlModel inside the ControlHost element. On load it
 * reuses the control the model already holds, or creates one from the model's ClsID, stores it and
 * its IUnknown in the model, and announces OCX_CREATED. Setting the model's Destroyed flag to true
 * runs the teardown, which announces OCX_DESTROY and releases the control. With AutoSize on, the
 * model's Height follows the enclosing tab control or group host as it resizes, and the ParWndHost
 * members let callers clip the native window to a visible rectangle.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Forms.Integration;

using GuiElements.Panels.Model;
using GuiElements.Commands;
using GuiElements.ControlHost;
using GuiElements.Utils;

using GuiUtils;
using GuiElements.Docking;
using GuiElements.Properties;
using GuiUtils.Debug;

namespace GuiElements.Panels.ParameterControls
{
    /// <summary>
    /// Interaction logic for ParamUserControl.xaml
    /// </summary>
    internal partial class ParamUserControl : GroupsPanelControlGrid, ParWndHost
    {
        /// <summary>
        /// The ActiveX control shown in ControlHost; it is also kept on the model, so a later load
        /// reattaches it instead of creating another.
        /// </summary>
        private AxControl _axControl;
        /// <summary>
        /// The container whose height drives AutoSize; its SizeChanged handler is detached before
        /// switching to another container and on destroy.
        /// </summary>
        private ItemsControl _host;

        private ParamUserControlModel _model;

        public ParamUserControl()
        {
            InitializeComponent();
            Loaded += Control_Loaded;

        }

        public IntPtr WndHandle
        {
            get
            {
                return ControlHost.Handle;
            }
            // The setter ignores its value; the handle is always read from ControlHost.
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
        /// Clipping is delegated to HwndHostUtil, using this control's native handle and host
        /// visual.
        /// </summary>
        public void AdjustWnd(FrameworkElement ancestor, Rect rect)
        {
            HwndHostUtil.Clip(WndHandle, Host, ancestor, rect);
        }

        private void Control_Loaded(object sender, RoutedEventArgs e)
        {
            _model = DataContext as ParamUserControlModel;

            if (_model != null)
            {
                // A control already on the model, for example one from an earlier load, is
                // reattached without raising OCX_CREATED again.
                if (_model.ActiveXCtrl != null)
                {
                    _axControl = _model.ActiveXCtrl;
                    ControlHost.Child = _axControl;
                }
                else
                {
                    Type type = null;

                    try
                    {
                        // ClsID is tried first as a ProgID; if that yields no type it is parsed as
                        // a GUID. A malformed string throws, which is only logged and leaves no
                        // control to attach.
                        type = Type.GetTypeFromProgID(_model.ClsID);
                        if (type == null)
                        {
                            type = Type.GetTypeFromCLSID(new Guid(_model.ClsID));
                        }

                        if (type != null)
                        {
                            _axControl = new AxControl(type.GUID.ToString());
                        }
                    }
                    catch (Exception exc)
                    {
                        Logger.Instance.Log(TraceEventType.Error, exc.Message);
                    }

                    try
                    {
                        if (_axControl != null)
                        {
                            ControlHost.Child = _axControl;
                            _model.ActiveXCtrl = _axControl;
                            _axControl.Enabled = true;
                            _axControl.Visible = true;

                            // The IUnknown pointer stored on the model is released in
                            // UserControlDestroy.
                            _model.IUnknown = _axControl.GetIUnknown();
                            RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, new ProcessCommandParams(ProcessMessages.OCX_CREATED, _model.Id, 0)));
                        }
                    }
                    catch (Exception exc)
                    {
                        Logger.Instance.Log(TraceEventType.Error, exc.Message);
                    }
                }

                // Removing before adding keeps repeated Loaded events from subscribing the handler
                // more than once.
                _model.PropertyChanged -= Model_PropertyChanged;
                _model.PropertyChanged += Model_PropertyChanged;

                if (_model.AutoSize)
                {
                    if (_host != null)
                    {
                        _host.SizeChanged -= Host_SizeChanged;
                    }
                    // A DockingTabControl ancestor is preferred, with a GroupHostBase ancestor as
                    // the fallback.
                    _host = VisualTreeHelper.GetParent<DockingTabControl>(this, null) ??
                           (ItemsControl)VisualTreeHelper.GetParent<GroupHostBase>(this, null);
                    _host.SizeChanged += Host_SizeChanged;

                    AutoSize();
                }
            }
        }

        public void UserControlDestroy()
        {
            // OCX_DESTROY is raised before the control is disposed. The stored IUnknown is then
            // released and zeroed, so another pass skips the release.
            RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, new ProcessCommandParams(ProcessMessages.OCX_DESTROY, _model.Id, 0)));

            if(_axControl != null)
            {
                _axControl.Dispose();
            }

            if (_model.IUnknown != IntPtr.Zero)
            {
                System.Runtime.InteropServices.Marshal.Release(_model.IUnknown);
                _model.IUnknown = IntPtr.Zero;
            }

            // Clearing Destroyed and ActiveXCtrl means a later load builds a new control rather
            // than reusing the disposed one.
            _model.Destroyed = false;
            _model.ActiveXCtrl = null;
            _model.PropertyChanged -= Model_PropertyChanged;
            if (_host != null)
            {
                _host.SizeChanged -= Host_SizeChanged;
                _host = null;
            }
        }

        private void AutoSize()
        {
            if (_host != null)
            {
                if (IsDescendantOf(_host))
                {
                    // Height fills the host from this control's top edge downward, less a 5-pixel
                    // gap. For example, a host 400 tall with this control's origin at Y 120 gives
                    // 400 - 120 - 5 = 275.
                    var gap = 5.0;
                    var p = TransformToAncestor(_host).Transform(new Point(0, 0));
                    var sizeH = _host.ActualHeight - p.Y - gap; ;
                    _model.Height = sizeH;
                }
                else
                {
                    Logger.Instance.Log(TraceEventType.Error, string.Format(Internal.Error_ParamUserControl_AutoSizeFailed, "ancestor not found"));
                }
            }
        }

        private void Host_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (_model.AutoSize)
            {
                AutoSize();
            }
        }

        private void Model_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only a change of Destroyed to true starts teardown; setting it back to false does
            // nothing here.
            if (e.PropertyName == "Destroyed")
            {
                if (_model.Destroyed)
                {
                    UserControlDestroy();
                }
            }
        }

        private void GridSplitter_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // The height is first pinned to ActualHeight to give the drag an explicit base. A drag
            // that would reach zero or below is ignored: at 200 tall with a change of -250, the
            // height stays 200.
            ControlHost.Height = ControlHost.ActualHeight;
            var expectedHeight = ControlHost.Height + e.VerticalChange;
            if (expectedHeight > 0)
            {
                ControlHost.Height = expectedHeight;
            }
        }
    }
}
