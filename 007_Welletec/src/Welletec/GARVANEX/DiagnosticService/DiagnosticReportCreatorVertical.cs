using System;
using System.IO;

namespace Welletec.GARVANEX.DiagnosticService
{
    /// <summary>
    /// Creator for Vertical and its report tools (BuildReport, Reports, ReportManager,
    /// MigrationAssistant): the owner's Vertical logs, and Windows and Logs archives.
    /// </summary>
    public class DiagnosticReportCreatorVertical : DiagnosticReportCreatorBase
    {

        public DiagnosticReportCreatorVertical(int ProcessId, string ProcessName, string DisplayName)
            : base(ProcessId, ProcessName, DisplayName) { }

        /// <summary>
        /// Copies the top-level files of the owner's TEMP\Vertical\Logs written in the last 3 days.
        /// </summary>
        public override void CollectLogs()
        {
            DirectoryInfo source = new DirectoryInfo(Path.Combine(UserTempPath.FullName, "Vertical", "Logs"));
            if (!source.Exists)
                return;
            DirectoryInfo target = new DirectoryInfo(Path.Combine(TempDir.FullName, "Logs"));
            target.Create();
            foreach (var file in source.EnumerateFiles())
            {
                if ((DateTime.Now - file.LastWriteTime) <= TimeSpan.FromDays(3))
                    File.Copy(file.FullName, Path.Combine(target.FullName, file.Name), true);
            }
        }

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
        }
    }
}
