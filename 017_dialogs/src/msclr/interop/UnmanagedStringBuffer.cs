/*
 * Copies a managed string into unmanaged memory as UTF-16, writes the raw pointer into the
 * caller's location, and frees that memory on disposal.
 */
using System;
using System.Runtime.InteropServices;

namespace msclr.interop
{
    internal class UnmanagedStringBuffer : context_node_base, IDisposable
    {
        private IntPtr _ip;

        public unsafe UnmanagedStringBuffer(ushort** _to_object, string _from_object)
        {
            // A null string gives a zero handle, which FreeBuffer then skips.
            _ip = Marshal.StringToHGlobalUni(_from_object);
            *_to_object = (ushort*)_ip.ToPointer();
        }

        private void FreeBuffer()
        {
            if (_ip != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(_ip);
                // Zeroing the handle makes a second Dispose call free nothing twice.
                _ip = IntPtr.Zero;
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                FreeBuffer();
            }
            else
            {
                FreeBuffer();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
