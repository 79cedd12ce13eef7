using System;
using System.Runtime.InteropServices;

namespace Welletec.GARVANEX.DiagnosticService
{
    /// <summary>
    /// netapi32 declarations for the domain-join check.
    /// </summary>
    public static class Win32
    {
        public const int ErrorSuccess = 0;

        public enum NetJoinStatus
        {
            NetSetupUnknownStatus = 0,
            NetSetupUnjoined,
            NetSetupWorkgroupName,
            NetSetupDomainName
        }

        [DllImport("netapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern int NetGetJoinInformation(string server, out IntPtr domain, out NetJoinStatus status);

        [DllImport("netapi32.dll", SetLastError = true)]
        public static extern int NetApiBufferFree(IntPtr buffer);
    }
}
