using System;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using GuiElements.ControlHost;

namespace GuiElements.ApplicationCommands
{
    /// <summary>
    /// Hosts the native document view in WPF. The host's callbacks create the view under the
    /// WPF parent window and destroy it with the host.
    /// </summary>
    public class DocumentViewControlHost : HwndHost
    {
        private readonly CreateControlDelegate _create;
        private readonly DestroyControlDelegate<IntPtr> _destroy;

        public DocumentViewControlHost(CreateControlDelegate create, DestroyControlDelegate<IntPtr> destroy)
        {
            _create = create;
            _destroy = destroy;
        }

        protected override HandleRef BuildWindowCore(HandleRef hwndParent)
        {
            IntPtr hwnd = _create != null ? _create(hwndParent.Handle) : IntPtr.Zero;
            return new HandleRef(this, hwnd);
        }

        protected override void DestroyWindowCore(HandleRef hwnd)
        {
            _destroy?.Invoke(hwnd.Handle);
        }
    }
}
