// Stand-in for the native MDI host of the CAD program (MDIHost.dll): the child window that holds the
// document views of the work area. The CAD program tells it which view is active.
using System;

namespace MDIHost
{
    public class MDIHost : NativeHosts.ChildWindowHost
    {
        private IntPtr _activeView;

        public MDIHost()
        {
        }

        public MDIHost(IntPtr parent) : base(parent)
        {
        }

        public IntPtr GetActiveViewHandle()
        {
            return _activeView;
        }

        public void SetActiveViewHandle(IntPtr handle)
        {
            _activeView = handle;
        }
    }
}
