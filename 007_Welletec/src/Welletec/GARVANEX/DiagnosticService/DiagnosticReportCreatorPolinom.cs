/*
 * Report creator that merges recent log files from three folders into TempDir\Logs and copies the
 * process's crash dumps from a shared dumps folder without analysing them. The log sources are the
 * owner's temp folder, the owner's roaming AppData and the Windows TEMP folder. CompressReport
 * adds Windows.zip and Logs.zip after the base compression.
 */
using System;
using System.IO;
using System.Linq;
using Welletec.GARVANEX.MiniDump;

namespace Welletec.GARVANEX.DiagnosticService
{
    public class DiagnosticReportCreatorPolinom : DiagnosticReportCreatorBase
    {

        public DiagnosticReportCreatorPolinom(int ProcessId, string ProcessName, string DisplayName)
            : base(ProcessId, ProcessName, DisplayName) { }

        public override void CollectLogs()
        {
            DirectoryInfo temp;
            // All three sources are merged into one Logs folder. A file name found in two of them
            // is copied only from the first source that has it.
            temp = new DirectoryInfo(Path.Combine(this.UserTempPath.FullName, "Polynom", "Logs"));
            if (temp.Exists)
            {
                CopyLast(temp, new DirectoryInfo(Path.Combine(this.TempDir.FullName, "Logs")));
            }
            // The second source lies in the owner's roaming AppData, so it depends on the profile
            // path found by GetProcessOwner.
            temp = new DirectoryInfo(Path.Combine(this.UserAppdataPath.FullName, "WELLETEC", "PARTLIB"));
            if (temp.Exists)
            {
                CopyLast(temp, new DirectoryInfo(Path.Combine(this.TempDir.FullName, "Logs")));
            }
            // The third source is under the Windows folder itself, so it does not depend on who
            // owns the process.
            temp = new DirectoryInfo(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "TEMP", "Polynom", "Logs"));
            if (temp.Exists)
            {
                CopyLast(temp, new DirectoryInfo(Path.Combine(this.TempDir.FullName, "Logs")));
            }
        }

        /// <summary>
        /// Copies top-level files changed within the last 3 days (72 hours) and skips any whose
        /// name is already in the target, so merging several sources never overwrites a file and
        /// never throws on a duplicate name.
        /// </summary>
        private void CopyLast(DirectoryInfo SourceDir, DirectoryInfo DestinitionDir)
        {
            if (!DestinitionDir.Exists)
            {
                DestinitionDir.Create();
            }
            foreach (var file in SourceDir.EnumerateFiles())
            {
                if ((DateTime.Now - file.LastWriteTime) <= TimeSpan.FromDays(3) && !File.Exists(Path.Combine(DestinitionDir.FullName, file.Name)))
                {
                    File.Copy(file.FullName, Path.Combine(DestinitionDir.FullName, file.Name));
                }
            }
        }

        /// <summary>
        /// Waits up to two minutes for files ending in .&lt;pid&gt;.dmp, then copies each one into
        /// TempDir\Dumps, retrying locked files through FileCopy.
        /// </summary>
        public override void CollectDumps()
        {
            var DumpsDir = new DirectoryInfo(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "WELLETEC", "Polynom", "Dumps"));
            DiagnosticServiceSystem.Logger.Info("Polinom CollectDumps: Файлы дампов собираются из: " + DumpsDir.FullName + "/n" + String.Format("данная папка существует? - {0}", DumpsDir.Exists));
            WaitForDumps(DumpsDir, "*.*." + ProcessId.ToString() + ".dmp");

            var TmpDumpsDir = new DirectoryInfo(Path.Combine(TempDir.FullName, "Dumps"));
            if (!TmpDumpsDir.Exists)
            {
                TmpDumpsDir.Create();
            }
            DiagnosticServiceSystem.Logger.Info(String.Format("Polinom CollectDumps: Подготовка дампов для процесса {0}", ProcessId));

            if (DumpsDir.Exists)
            {
                // The mask keeps only dumps of this process: pid 4242 matches x.y.4242.dmp but not
                // x.y.42.dmp.
                var Dumps = DumpsDir.EnumerateFiles(String.Format("*.*.{0}.dmp", ProcessId), SearchOption.TopDirectoryOnly);
                if (Dumps.Count() > 0)
                {
                    foreach (var dump in Dumps)
                    {
                        if (!FileCopy(dump.FullName, Path.Combine(TmpDumpsDir.FullName, dump.Name)))
                        {
                            DiagnosticServiceSystem.Logger.Warn("Не удалось получить доступ к файлу " + dump.FullName + " в течении 5 минут.");
                        }
                    }
                }
                else
                {
                    DiagnosticServiceSystem.Logger.Warn(String.Format("Файлы дампов для процесса \"{0}\" (ID:{1}) не обнаружены", ProcessName, ProcessId));
                    return;
                }
            }
            else
            {
                DiagnosticServiceSystem.Logger.Warn("Папка с дампами \"" + DumpsDir.FullName + "\" не обнаружена");
            }
        }

        public override void CompressReport()
        {
            // The base call comes first because it creates the report folder the zips are written
            // into; each zip fails and logs on its own.
            base.CompressReport();
            try
            {
                System.IO.Compression.ZipFile.CreateFromDirectory(Path.Combine(TempDir.FullName, "Windows"),
                    Path.Combine(CurrentReportDir, "Windows.zip"), System.IO.Compression.CompressionLevel.Optimal, true);
            }
            catch (Exception ex)
            {
                DiagnosticServiceSystem.Logger.Error(ex.Message + "\r\n" + ex.StackTrace + "\r\n");
            }
            try
            {
                System.IO.Compression.ZipFile.CreateFromDirectory(Path.Combine(TempDir.FullName, "Logs"),
                    Path.Combine(CurrentReportDir, "Logs.zip"), System.IO.Compression.CompressionLevel.Optimal, true);
            }
            catch (Exception ex)
            {
                DiagnosticServiceSystem.Logger.Error(ex.Message + "\r\n" + ex.StackTrace + "\r\n");
            }
        }
    }
}
