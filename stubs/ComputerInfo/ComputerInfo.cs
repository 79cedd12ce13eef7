// Stand-in for Microsoft.VisualBasic.Devices.ComputerInfo, which .NET has only on Windows (Windows
// Forms). Used by SDInfoMini's net10.0 build; the memory figures come from /proc/meminfo.
using System;
using System.IO;

namespace Microsoft.VisualBasic.Devices
{
    public class ComputerInfo
    {
        public ulong TotalPhysicalMemory => ReadMemInfo("MemTotal:");

        public ulong AvailablePhysicalMemory => ReadMemInfo("MemAvailable:");

        private static ulong ReadMemInfo(string field)
        {
            foreach (string line in File.ReadLines("/proc/meminfo"))
            {
                if (line.StartsWith(field, StringComparison.Ordinal))
                    return ulong.Parse(line.Substring(field.Length).Trim().Split(' ')[0]) * 1024;
            }
            return 0;
        }
    }
}
