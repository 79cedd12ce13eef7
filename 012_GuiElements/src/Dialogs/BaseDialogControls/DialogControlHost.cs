using System;
using System.Runtime.InteropServices;
using System.Windows.Input;
using System.Windows.Interop;
using GuiElements.ControlHost;

namespace GuiElements.Dialogs.BaseDialogControls
{
    /// <summary>
    /// Hosts the native body of a dialog (ContentDlg): the host's callbacks create the child window
    /// under the given parent, destroy it, and get the keyboard messages first.
    /// </summary>
    public class DialogControlHost : HwndHost
    {
        private CreateControlDelegate _ccFunc;
        private DestroyControlDelegate<IntPtr> _dcFunc;
        private TranslateAcceleratorDelegate _taFunc;
        private IntPtr _hwnd = IntPtr.Zero;

        public void SetCreateChildCallback(CreateControlDelegate funcPtr)
        {
            _ccFunc = funcPtr;
        }

        public void SetDestroyChildCallback(DestroyControlDelegate<IntPtr> funcPtr)
        {
            _dcFunc = funcPtr;
        }

        public void SetTranslateAcceleratorCallback(TranslateAcceleratorDelegate funcPtr)
        {
            _taFunc = funcPtr;
        }

        protected override HandleRef BuildWindowCore(HandleRef hwndParent)
        {
            if (_ccFunc != null)
            {
                _hwnd = _ccFunc(hwndParent.Handle);
            }
            return new HandleRef(this, _hwnd);
        }

        protected override void DestroyWindowCore(HandleRef hwnd)
        {
            _dcFunc?.Invoke(hwnd.Handle);
            _hwnd = IntPtr.Zero;
        }

        protected override bool TranslateAcceleratorCore(ref MSG msg, ModifierKeys modifiers)
        {
            if (_taFunc != null && _taFunc(ref msg, modifiers))
            {
                return true;
            }
            return base.TranslateAcceleratorCore(ref msg, modifiers);
        }
    }

    /// <summary>
    /// Hosts the native dimension-text editor of DimTextDlg; the host's callbacks create the child
    /// window and are told of its destruction.
    /// </summary>
    public class DimTextControlHost : HwndHost
    {
        private CreateControlDelegate _ccFunc;
        private CreateControlDelegate _dcFunc;
        private IntPtr _hwnd = IntPtr.Zero;

        public void SetCreateChildCallback(CreateControlDelegate funcPtr)
        {
            _ccFunc = funcPtr;
        }

        public void SetDestroyChildCallback(CreateControlDelegate funcPtr)
        {
            _dcFunc = funcPtr;
        }

        protected override HandleRef BuildWindowCore(HandleRef hwndParent)
        {
            if (_ccFunc != null)
            {
                _hwnd = _ccFunc(hwndParent.Handle);
            }
            return new HandleRef(this, _hwnd);
        }

        protected override void DestroyWindowCore(HandleRef hwnd)
        {
            _dcFunc?.Invoke(hwnd.Handle);
            _hwnd = IntPtr.Zero;
        }
    }
}
