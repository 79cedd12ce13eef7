using System;
using System.IO;

namespace Welletec.GARVANEX.DiagnosticService
{
    /// <summary>
    /// Creator for ModNorm and CalcEditor: no collection steps of its own; the report gets
    /// SDInfo.zip from the base and Windows.zip from here.
    /// </summary>
    public class DiagnosticReportCreatorModNorm : DiagnosticReportCreatorBase
    {

        public DiagnosticReportCreatorModNorm(int ProcessId, string ProcessName, string DisplayName)
            : base(ProcessId, ProcessName, DisplayName) { }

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
        }
    }
}
