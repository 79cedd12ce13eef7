using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;
using GuiElements.ControlHost;
using GuiElements.Panels.ParameterControls;

namespace GuiElements.Panels.Model
{
    /// <summary>
    /// Hosts the native rich-text editor of a text property. The window is made by the host
    /// program through CreateChildWindowDelegate; enabling is passed on through EnabledChangedDelegate.
    /// </summary>
    internal class PropertyBraverioTextHwndHost : ParControlHost
    {
        private CreateControlDelegate _createChildWindow;

        public CreateControlDelegate CreateChildWindowDelegate
        {
            get { return _createChildWindow; }
            set
            {
                _createChildWindow = value;
                SetCreateChildCallback(value);
            }
        }

        public EnabledChangedDelegate EnabledChangedDelegate { get; set; }

        /// <summary>
        /// Element whose bounds the native window is clipped to.
        /// </summary>
        public Visual Host { get; set; }

        public PropertyBraverioTextHwndHost()
        {
            IsEnabledChanged += (s, e) => EnabledChangedDelegate?.Invoke((bool)e.NewValue);
        }

        public void AdjustWnd(FrameworkElement ancestor, Rect rect)
        {
            HwndHostUtil.Clip(GetHWND(), Host ?? this, ancestor, rect);
        }
    }
}
