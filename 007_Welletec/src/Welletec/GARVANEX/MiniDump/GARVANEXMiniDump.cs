using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;
using Welletec.GARVANEX.DiagnosticService;

namespace Welletec.GARVANEX.MiniDump
{
    /// <summary>
    /// Lists the running vendor processes (the watcher's list of names) and writes one minidump
    /// of each into &lt;MinidumpPath&gt;\MiniDumps through dbghelp (Windows only).
    /// </summary>
    public class GARVANEXMiniDump : IDisposable
    {
        public string MinidumpPath = "";
        /// <summary>
        /// One entry per process: [pid, process name as listed, product name and version].
        /// </summary>
        public List<object[]> ProcessesInfo = new List<object[]>();
        public List<string> OtputMessages = new List<string>();
        private readonly List<Process> processes = new List<Process>();

        // MiniDumpWithDataSegs | MiniDumpWithHandleData | MiniDumpWithUnloadedModules | MiniDumpWithThreadInfo
        private const int MiniDumpType = 0x0001 | 0x0004 | 0x0020 | 0x1000;

        [DllImport("dbghelp.dll", SetLastError = true)]
        private static extern bool MiniDumpWriteDump(IntPtr hProcess, int processId, SafeFileHandle hFile, int dumpType,
                                                     IntPtr exceptionParam, IntPtr userStreamParam, IntPtr callbackParam);

        public GARVANEXMiniDump()
        {
            foreach (string name in DiagnosticEventWatcher.WelletecProcesses.Distinct())
            {
                foreach (Process process in Process.GetProcessesByName(name))
                {
                    processes.Add(process);
                    ProcessesInfo.Add(new object[] { process.Id, name, GetDisplayName(process) });
                }
            }
        }

        private static string GetDisplayName(Process process)
        {
            try
            {
                FileVersionInfo vi = process.MainModule?.FileVersionInfo;
                return vi == null ? "" : vi.ProductName + " " + vi.ProductVersion;
            }
            catch
            {
                return "";
            }
        }

        public void RunCollectors()
        {
            DirectoryInfo dumpDir = new DirectoryInfo(Path.Combine(MinidumpPath, "MiniDumps"));
            foreach (Process process in processes)
            {
                if (!OperatingSystem.IsWindows())
                {
                    OtputMessages.Add($"Минидамп процесса {process.ProcessName} (ID:{process.Id}) не создан: dbghelp есть только в Windows");
                    continue;
                }
                try
                {
                    dumpDir.Create();
                    string dumpFile = Path.Combine(dumpDir.FullName, $"{process.ProcessName}.{process.Id}.dmp");
                    using (FileStream fs = new FileStream(dumpFile, FileMode.Create, FileAccess.ReadWrite, FileShare.None))
                    {
                        if (MiniDumpWriteDump(process.Handle, process.Id, fs.SafeFileHandle, MiniDumpType, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero))
                            OtputMessages.Add($"Минидамп процесса {process.ProcessName} (ID:{process.Id}) записан в {dumpFile}");
                        else
                            OtputMessages.Add($"Минидамп процесса {process.ProcessName} (ID:{process.Id}) не создан: ошибка {Marshal.GetLastWin32Error()}");
                    }
                }
                catch (Exception ex)
                {
                    OtputMessages.Add($"Минидамп процесса {process.ProcessName} (ID:{process.Id}) не создан: {ex.Message}");
                }
            }
        }

        public void Dispose()
        {
            processes.ForEach(p => p.Dispose());
            processes.Clear();
        }
    }
}
