/*
 * Report creator for a set of server processes. It copies recent log files, chosen by process
 * name, from a shared folder under common application data. It also waits for crash dumps of the
 * process, runs an external analysis tool on each dump, and copies the dumps and their analysis
 * text into TempDir. CompressReport then adds Windows.zip, Logs.zip and Dumps.zip to the base
 * report folder. All of this runs inside CreateReport, so the actor is blocked until the waits and
 * copies finish.
 */
using System;
using System.Linq;
using System.IO;
using System.Diagnostics;

namespace Welletec.GARVANEX.DiagnosticService
{
    public class DiagnosticReportCreatorLoodsman : DiagnosticReportCreatorBase
    {

        public DiagnosticReportCreatorLoodsman(int ProcessId, string ProcessName, string DisplayName)
            : base(ProcessId, ProcessName, DisplayName) { }

        public override void CollectLogs()
        {

            string Mask = "";

            // Each known process name maps to its own log prefix, for example
            // AppServerLoadBalancer reads LoadBalancer*.log; any other name leaves Mask empty.
            switch (ProcessName)
            {
                case "AppServerLoadBalancer":
                    Mask = "LoadBalancer*.log";
                    break;
                case "AppServerLoadTracker":
                    Mask = "LoadTracker*.log";
                    break;
                case "Welletec.Plm.AppServer":
                    Mask = "LoodsmanServerApplication*.log";
                    break;
                case "Welletec.Plm.AppServerNativeHost":
                    Mask = "AppServerNativeHost*.log";
                    break;
            }

            var LogsHostDir = new DirectoryInfo(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "WELLETEC", "LOODSMAN"));
            if (LogsHostDir.Exists)
            {
                // The Logs folder is created even when no file matches, so Logs.zip can still be
                // made.
                Directory.CreateDirectory(Path.Combine(TempDir.FullName, "Logs"));
                var LastLog = LogsHostDir.EnumerateFiles(Mask, SearchOption.TopDirectoryOnly);
                foreach (var log in LastLog)
                {
                    // Only logs written within the last 2 days (48 hours) are copied; File.Copy
                    // does not overwrite, so a file already in Logs makes it throw.
                    if ((DateTime.Now - log.LastWriteTime) <= TimeSpan.FromDays(2))
                    {
                        File.Copy(log.FullName, Path.Combine(TempDir.FullName, "Logs", log.Name));
                    }
                }
            }
        }

        public override void CollectDumps()
        {
            var DumpsDir = new DirectoryInfo(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "WELLETEC", "LOODSMAN", "Dumps"));
            // Dump files are expected to end in .<pid>.dmp, so pid 4242 gives the mask
            // *.*.4242.dmp; the wait gives up after two minutes even if none appeared.
            WaitForDumps(DumpsDir, "*.*." + ProcessId.ToString() + ".dmp");

            // The Dumps folder is created even when no dump is found, so Dumps.zip is made either
            // way.
            var TmpDumpsDir = new DirectoryInfo(Path.Combine(TempDir.FullName, "Dumps"));
            if (!TmpDumpsDir.Exists)
            {
                TmpDumpsDir.Create();
            }
            DiagnosticServiceSystem.Logger.Info(String.Format("Подготовка дампов для процесса {0}", ProcessId));

            if (DumpsDir.Exists)
            {
                // The folder is listed again after the wait, so dumps written during it are
                // included.
                var Dumps = DumpsDir.EnumerateFiles(String.Format("*.*.{0}.dmp", ProcessId), SearchOption.TopDirectoryOnly);
                if (Dumps.Count() > 0)
                {
                    foreach (var dump in Dumps)
                    {
                        // The analysis output goes next to the dump with the same base name, so
                        // a.b.4242.dmp gives a.b.4242.txt.
                        string Temporary = Path.Combine(Path.GetDirectoryName(dump.FullName),  Path.GetFileNameWithoutExtension(dump.Name)+".txt");
                        using (Process AeDebug = new Process())
                        {
                            AeDebug.StartInfo.FileName = "AeDebug4D.exe";
                            // The tool gets -r, the process ID, the dump path and the output path,
                            // with both paths quoted.
                            AeDebug.StartInfo.Arguments = String.Format("-r {0} \"{1}\" \"{2}\"", ProcessId, dump.FullName, Temporary);
                            AeDebug.StartInfo.UseShellExecute = false;
                            AeDebug.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                            AeDebug.StartInfo.RedirectStandardOutput = true;
                            AeDebug.StartInfo.RedirectStandardError = true;
                            // Without the tool the dump is still copied, with no analysis.
                            try
                            {
                                AeDebug.Start();
                                // Waits at most 30 seconds; the tool is not stopped, and copying
                                // goes on whether or not the text file was written.
                                AeDebug.WaitForExit(30000);
                            }
                            catch (Exception ex)
                            {
                                DiagnosticServiceSystem.Logger.Warn("Не удалось запустить AeDebug4D.exe: " + ex.Message);
                            }
                        }
                        // The dump and its analysis text are copied separately; FileCopy retries
                        // for about five minutes while a file is held open, and a missing text
                        // file counts as copied.
                        if (!FileCopy(dump.FullName, Path.Combine(TmpDumpsDir.FullName, dump.Name)))
                        {
                            DiagnosticServiceSystem.Logger.Warn("Не удалось получить доступ к файлу " + dump.FullName + " в течении 5 минут.");
                        }
                        if (!FileCopy(Temporary, Path.Combine(TmpDumpsDir.FullName, Path.GetFileName(Temporary))))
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

        /// <summary>
        /// Each of the three zips is tried on its own, so a missing Windows, Logs or Dumps folder
        /// only logs an error.
        /// </summary>
        public override void CompressReport()
        {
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
            try
            {
                System.IO.Compression.ZipFile.CreateFromDirectory(Path.Combine(TempDir.FullName, "Dumps"),
                    Path.Combine(CurrentReportDir, "Dumps.zip"), System.IO.Compression.CompressionLevel.Optimal, true);
            }
            catch (Exception ex)
            {
                DiagnosticServiceSystem.Logger.Error(ex.Message + "\r\n" + ex.StackTrace + "\r\n");
            }
        }
    }
}
