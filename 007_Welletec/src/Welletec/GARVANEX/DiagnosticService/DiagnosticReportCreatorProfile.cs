/*
 * Report creator whose only addition to the base is Windows.zip, made from the event logs that the
 * first report exported into TempDir\Windows.
 */
using System;
using System.IO;
using Welletec.GARVANEX.MiniDump;

namespace Welletec.GARVANEX.DiagnosticService
{
    public class DiagnosticReportCreatorProfile : DiagnosticReportCreatorBase
    {

        public DiagnosticReportCreatorProfile(int ProcessId, string ProcessName, string DisplayName)
            : base(ProcessId, ProcessName, DisplayName) { }

        public override void CompressReport()
        {
            base.CompressReport();
            try
            {
                // If there is no Windows folder, as on a report that skipped event log export, the
                // zip fails and only an error is logged.
                System.IO.Compression.ZipFile.CreateFromDirectory(Path.Combine(TempDir.FullName, "Windows"),
                    Path.Combine(CurrentReportDir, "Windows.zip"), System.IO.Compression.CompressionLevel.Optimal, true);
            }
            catch (Exception ex)
            {
                DiagnosticServiceSystem.Logger.Error(ex.Message + "\r\n" + ex.StackTrace + "\r\n");
            }
        }
    }
}
