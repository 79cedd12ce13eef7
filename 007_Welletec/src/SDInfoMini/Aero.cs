/*
 * Reports whether desktop composition is on by calling the DWM API, returning false if the call
 * throws, including when dwmapi.dll cannot be loaded.
 */
using System.Runtime.InteropServices;

namespace SDInfoMini
{
    public static class Aero
    {
        [DllImport("dwmapi.dll", EntryPoint = "DwmIsCompositionEnabled")]
        static extern int DwmIsCompositionEnabled(out bool Enabled);
        public static bool IsEnabled()
        {
            bool enabled = false;
            try { DwmIsCompositionEnabled(out enabled); }
            catch {; }
            return enabled;
        }
    }
}
