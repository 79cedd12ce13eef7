// Stand-in for the native render hosts of the CAD program (MDIHost.dll, OGLHost.dll): the common part.
// A plain Win32 child window inside the WPF tree, into which the CAD program would put its views.
using System;
using System.Runtime.InteropServices;
using System.Windows.Interop;

namespace NativeHosts
{
    public abstract class ChildWindowHost : HwndHost
    {
        private const int WS_CHILD = 0x40000000;
        private const int WS_VISIBLE = 0x10000000;
        private const int WS_CLIPSIBLINGS = 0x04000000;
        private const int WS_CLIPCHILDREN = 0x02000000;

        private IntPtr _hwnd;

        protected ChildWindowHost()
        {
        }

        /// <summary>
        /// The window is made at once under the given parent, so its handle can be handed to the
        /// CAD program before WPF lays the host out.
        /// </summary>
        protected ChildWindowHost(IntPtr parent)
        {
            _hwnd = Create(parent);
        }

        /// <summary>The child window's handle, IntPtr.Zero until it exists.</summary>
        public IntPtr HostHandle()
        {
            return _hwnd;
        }

        public void SetFocus()
        {
            if (_hwnd != IntPtr.Zero)
            {
                SetFocus(_hwnd);
            }
        }

        protected override HandleRef BuildWindowCore(HandleRef hwndParent)
        {
            if (_hwnd == IntPtr.Zero)
            {
                _hwnd = Create(hwndParent.Handle);
            }
            else
            {
                SetParent(_hwnd, hwndParent.Handle);
            }
            return new HandleRef(this, _hwnd);
        }

        protected override void DestroyWindowCore(HandleRef hwnd)
        {
            DestroyWindow(hwnd.Handle);
            _hwnd = IntPtr.Zero;
        }

        private static IntPtr Create(IntPtr parent)
        {
            return CreateWindowEx(0, "STATIC", string.Empty, WS_CHILD | WS_VISIBLE | WS_CLIPSIBLINGS | WS_CLIPCHILDREN,
                0, 0, 0, 0, parent, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
        }

        [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr CreateWindowEx(int exStyle, string className, string windowName, int style,
            int x, int y, int width, int height, IntPtr parent, IntPtr menu, IntPtr instance, IntPtr param);

        [DllImport("user32.dll")]
        private static extern bool DestroyWindow(IntPtr hwnd);

        [DllImport("user32.dll")]
        private static extern IntPtr SetParent(IntPtr child, IntPtr newParent);

        [DllImport("user32.dll")]
        private static extern IntPtr SetFocus(IntPtr hwnd);
    }
}
