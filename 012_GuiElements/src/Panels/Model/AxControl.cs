using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace GuiElements.Panels.Model
{
    /// <summary>
    /// Hosts the ActiveX control of a plug-in parameter, created by its class id.
    /// </summary>
    internal class AxControl : AxHost
    {
        public AxControl(string clsid) : base(clsid)
        {
        }

        /// <summary>
        /// IUnknown of the created control, handed to the host program; Zero before creation.
        /// </summary>
        public IntPtr GetIUnknown()
        {
            object ocx = GetOcx();
            return ocx != null ? Marshal.GetIUnknownForObject(ocx) : IntPtr.Zero;
        }
    }
}
