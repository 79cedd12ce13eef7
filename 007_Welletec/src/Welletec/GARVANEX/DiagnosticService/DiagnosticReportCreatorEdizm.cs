/*
 * Report creator that, after the base compression, adds the exported Windows event logs as
 * Windows.zip; it collects no logs or dumps of its own.
 */
using System;
using System.IO;

namespace Welletec.GARVANEX.DiagnosticService
{
    public class DiagnosticReportCreatorEdizm : DiagnosticReportCreatorBase
    {

        public DiagnosticReportCreatorEdizm(int ProcessId, string ProcessName, string DisplayName)
            : base(ProcessId, ProcessName, DisplayName) { }

        public override void CompressReport()
        {
            base.CompressReport();
            try
            {
                // The Windows folder exists only when the first report exported event logs;
                // without it this zip fails and is only logged.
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
