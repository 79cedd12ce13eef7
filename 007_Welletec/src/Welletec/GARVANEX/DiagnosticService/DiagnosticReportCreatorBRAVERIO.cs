using System;
using System.IO;
using System.Linq;

namespace Welletec.GARVANEX.DiagnosticService
{
    /// <summary>
    /// Creator for the CAD application's processes (BRAVERIO, kStudy, kHome, kSPDS, kPro, kViewer,
    /// ksinvisible): the recent logs of the owner's BRAVERIO-3D profile folder, the crash dumps
    /// Windows Error Reporting leaves in the owner's AppData\Local\CrashDumps, and Windows, Logs and
    /// Dumps archives.
    /// </summary>
    public class DiagnosticReportCreatorBRAVERIO : DiagnosticReportCreatorBase
    {

        public DiagnosticReportCreatorBRAVERIO(int ProcessId, string ProcessName, string DisplayName)
            : base(ProcessId, ProcessName, DisplayName) { }

        /// <summary>
        /// Copies the *.log files of the last 2 days from the top of the profile folder.
        /// </summary>
        public override void CollectLogs()
        {
            DirectoryInfo source = new DirectoryInfo(Path.Combine(UserAppdataPath.FullName, "Welletec", "BRAVERIO-3D"));
            if (!source.Exists)
                return;
            DirectoryInfo target = new DirectoryInfo(Path.Combine(TempDir.FullName, "Logs"));
            target.Create();
            foreach (var log in source.EnumerateFiles("*.log", SearchOption.TopDirectoryOnly))
            {
                if ((DateTime.Now - log.LastWriteTime) <= TimeSpan.FromDays(2))
                    File.Copy(log.FullName, Path.Combine(target.FullName, log.Name), true);
            }
        }

        /// <summary>
        /// Dumps are named &lt;exe&gt;.&lt;pid&gt;.dmp, for example kViewer.exe.1234.dmp.
        /// </summary>
        public override void CollectDumps()
        {
            var DumpsDir = new DirectoryInfo(Path.Combine(UserAppdataPath.Parent?.FullName ?? "", "Local", "CrashDumps"));
            WaitForDumps(DumpsDir, "*.*." + ProcessId.ToString() + ".dmp");

            var TmpDumpsDir = new DirectoryInfo(Path.Combine(TempDir.FullName, "Dumps"));
            TmpDumpsDir.Create();
            if (!DumpsDir.Exists)
            {
                DiagnosticServiceSystem.Logger.Warn("Папка с дампами \"" + DumpsDir.FullName + "\" не обнаружена");
                return;
            }
            var Dumps = DumpsDir.EnumerateFiles(String.Format("*.*.{0}.dmp", ProcessId), SearchOption.TopDirectoryOnly).ToList();
            if (Dumps.Count == 0)
                DiagnosticServiceSystem.Logger.Warn(String.Format("Файлы дампов для процесса \"{0}\" (ID:{1}) не обнаружены", ProcessName, ProcessId));
            foreach (var dump in Dumps)
            {
                if (!FileCopy(dump.FullName, Path.Combine(TmpDumpsDir.FullName, dump.Name)))
                    DiagnosticServiceSystem.Logger.Warn("Не удалось получить доступ к файлу " + dump.FullName + " в течении 5 минут.");
            }
        }

        public override void CompressReport()
        {
            base.CompressReport();
            foreach (string part in new[] { "Windows", "Logs", "Dumps" })
            {
                try
                {
                    System.IO.Compression.ZipFile.CreateFromDirectory(Path.Combine(TempDir.FullName, part),
                        Path.Combine(CurrentReportDir, part + ".zip"), System.IO.Compression.CompressionLevel.Optimal, true);
                }
                catch (Exception ex)
                {
                    DiagnosticServiceSystem.Logger.Error(ex.Message + "\r\n" + ex.StackTrace + "\r\n");
                }
            }
        }
    }
}
