/*
 * A message carrying a process's id, name and display name. ReportId is simply the process id as
 * text, so two requests for the same process share one report id.
 */
namespace Welletec.GARVANEX.DiagnosticService
{
    public class CreateReport
    {
        public int ProcessId { get; set; }
        public string ProcessName { get; set; }
        public string DisplayName { get; set; }
        public string ReportId
        {
            get { return ProcessId.ToString(); }
        }

        public CreateReport(int ProcessId, string ProcessName, string DisplayName)
        {
            this.ProcessId = ProcessId;
            this.ProcessName = ProcessName;
            this.DisplayName = DisplayName;
        }
    }
}
