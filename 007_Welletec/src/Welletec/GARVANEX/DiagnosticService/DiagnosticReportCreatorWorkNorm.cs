/*
 * Report creator that adds nothing to the base except Windows.zip, built after the base
 * compression from the event logs in TempDir\Windows.
 */
using System;
using System.IO;
using Welletec.GARVANEX.MiniDump;

namespace Welletec.GARVANEX.DiagnosticService
{
    public class DiagnosticReportCreatorWorkNorm : DiagnosticReportCreatorBase
    {

        public DiagnosticReportCreatorWorkNorm(int ProcessId, string ProcessName, string DisplayName)
            : base(ProcessId, ProcessName, DisplayName) { }

        public override void CompressReport()
        {
            base.CompressReport();
            try
            {
                // The base call has already set CurrentReportDir; a missing Windows folder makes
                // this zip fail and only an error is logged.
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
