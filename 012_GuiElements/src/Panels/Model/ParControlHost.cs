using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using GuiElements.ControlHost;

namespace GuiElements.Panels.Model
{
    /// <summary>
    /// Hosts the native window of a parameter control. The host program creates the child window
    /// through the create callback and destroys it through the destroy callback with the parameter id.
    /// </summary>
    public class ParControlHost : HwndHost
    {
        private CreateControlDelegate _createChild;
        private DestroyControlDelegate<uint> _destroyChild;
        private RenderSizeChanged _renderSizeChanged;
        private uint _parameterId;
        private IntPtr _hwndChild;

        public void SetCreateChildCallback(CreateControlDelegate callback)
        {
            _createChild = callback;
        }

        public void SetDestroyChildCallback(DestroyControlDelegate<uint> callback)
        {
            _destroyChild = callback;
        }

        public void SetRenderSizeChangedCallback(RenderSizeChanged callback)
        {
            _renderSizeChanged = callback;
        }

        public void SetParameterId(uint id)
        {
            _parameterId = id;
        }

        public IntPtr GetHWND()
        {
            return _hwndChild;
        }

        protected override HandleRef BuildWindowCore(HandleRef hwndParent)
        {
            _hwndChild = _createChild != null ? _createChild(hwndParent.Handle) : IntPtr.Zero;
            return new HandleRef(this, _hwndChild);
        }

        protected override void DestroyWindowCore(HandleRef hwnd)
        {
            // The child belongs to the host program, so it is destroyed there.
            if (_destroyChild != null)
                _destroyChild(_parameterId);
            _hwndChild = IntPtr.Zero;
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            _renderSizeChanged?.Invoke();
        }
    }
}
