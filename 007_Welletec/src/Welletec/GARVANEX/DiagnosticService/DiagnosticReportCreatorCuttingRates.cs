/*
 * Report creator that adds the owner's application log files to the report and, after the base
 * compression, zips the exported event logs and those logs. CollectOtherData picks the log folder
 * by process name, and CompressReport then reads the Windows and Logs folders that CreateReport
 * and CollectOtherData filled.
 */
using System;
using System.IO;
using Welletec.GARVANEX.MiniDump;

namespace Welletec.GARVANEX.DiagnosticService
{
    public class DiagnosticReportCreatorCuttingRates : DiagnosticReportCreatorBase
    {

        public DiagnosticReportCreatorCuttingRates(int ProcessId, string ProcessName, string DisplayName)
            : base(ProcessId, ProcessName, DisplayName) { }

        public override void CollectOtherData()
        {
            // A process name containing WeldingConfig reads Welding\Logs in the owner's temp
            // folder; every other name reads CuttingModes\Logs.
            if (ProcessName.Contains(@"WeldingConfig"))
            {
                var UserLogsDir = new DirectoryInfo(Path.Combine(UserTempPath.FullName, "Welding", "Logs"));
                if (UserLogsDir.Exists)
                {
                    CopyRecursive(UserLogsDir, new DirectoryInfo(Path.Combine(TempDir.FullName, "Logs")));
                }
            }
            else
            {
                var UserLogsDir = new DirectoryInfo(Path.Combine(UserTempPath.FullName, "CuttingModes", "Logs"));
                if (UserLogsDir.Exists)
                {
                    CopyRecursive(UserLogsDir, new DirectoryInfo(Path.Combine(TempDir.FullName, "Logs")));
                }
            }
        }

        /// <summary>
        /// Copies only the files directly inside SourceDir, without overwriting; a name already
        /// present in the target makes File.Copy throw, and CreateReport's catch then ends the run.
        /// </summary>
        private void CopyRecursive(DirectoryInfo SourceDir, DirectoryInfo DestinitionDir)
        {
            if (!DestinitionDir.Exists)
            {
                DestinitionDir.Create();
            }
            foreach (var file in SourceDir.EnumerateFiles("*.*"))
            {
                File.Copy(file.FullName, Path.Combine(DestinitionDir.FullName, file.Name));
            }
        }

        public override void CompressReport()
        {
            // The base call runs first because it sets CurrentReportDir; each zip has its own try,
            // so a missing folder only logs an error and the next zip is still made.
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
