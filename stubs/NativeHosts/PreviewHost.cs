// Stand-in for the native preview host of the CAD program (OGLHost.dll): the child window in which the
// CAD program draws the document preview.
using System;

namespace PreviewHost
{
    public class PreviewHost : NativeHosts.ChildWindowHost
    {
        public PreviewHost(IntPtr parent) : base(parent)
        {
        }
    }
}
