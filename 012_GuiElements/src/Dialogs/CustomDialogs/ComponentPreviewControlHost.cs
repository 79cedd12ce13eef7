/*
 * Hosts a native child window inside WPF: when WPF builds the host, the stored create callback is
 * called with the parent window handle, and the handle it returns becomes the hosted window.
 * Callbacks must be set before the host is first built, since BuildWindowCore reads them only
 * then.
 */
using GuiElements.ControlHost;
using System;
using System.Windows;
using System.Windows.Interop;
using System.Runtime.InteropServices;

namespace GuiElements.Dialogs.CustomDialogs
{
    public class ComponentPreviewControlHost : HwndHost
    {
        #region Attributes
        CreateControlDelegate ccFunc_ = null;
        CreateControlDelegate dcFunc_ = null;
        IntPtr hwnd_ = IntPtr.Zero;
        #endregion

        #region Constructors
        public ComponentPreviewControlHost() : base()
        {
        }
        #endregion

        #region Functions
        /// <summary>
        /// Empty override, so the base class's size-change handling does not run.
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo info) { }

        protected override HandleRef BuildWindowCore(HandleRef hwndParent)
        {
            if (ccFunc_ != null)
            {
                hwnd_ = ccFunc_(hwndParent.Handle);
            }
            return new HandleRef(this, hwnd_);
        }

        protected override void DestroyWindowCore(HandleRef hwnd) { }

        public void SetCreateChildCallback(CreateControlDelegate funcPtr)
        {
            ccFunc_ = funcPtr;
        }

        public void SetDestroyChildCallback(CreateControlDelegate funcPtr)
        {
            dcFunc_ = funcPtr;
        }
        #endregion
    }
}
