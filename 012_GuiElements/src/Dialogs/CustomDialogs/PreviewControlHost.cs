/*
 * Embeds a native child window in a WPF layout: the caller supplies a creation callback, and when
 * WPF builds the host window it passes the parent handle to that callback and hosts whichever
 * window handle comes back.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using System.Windows;

namespace GuiElements.Dialogs.CustomDialogs
{
    public class PreviewControlHost : System.Windows.Interop.HwndHost
    {
        ControlHost.CreateControlDelegate ccFunc_ = null;
        ControlHost.CreateControlDelegate dcFunc_ = null;
        IntPtr hwnd_ = IntPtr.Zero;

        public PreviewControlHost() { }

        protected override void OnRenderSizeChanged(SizeChangedInfo info)
        {
        }

        protected override HandleRef BuildWindowCore(HandleRef hwndParent)
        {
            // With no callback set, hwnd_ stays IntPtr.Zero and a zero handle is returned.
            if (ccFunc_ != null)
            {
                hwnd_ = ccFunc_(hwndParent.Handle);
            }

            return new HandleRef(this, hwnd_);
        }

        protected override void DestroyWindowCore(HandleRef hwnd)
        {
        }

        /// <summary>
        /// Only takes effect if called before WPF builds the host window.
        /// </summary>
        public void SetCreateChildCallback(ControlHost.CreateControlDelegate funcPtr)
        {
            ccFunc_ = funcPtr;
        }

        public void SetDestroyChildCallback(ControlHost.CreateControlDelegate funcPtr)
        {
            dcFunc_ = funcPtr;
        }
    }
}
