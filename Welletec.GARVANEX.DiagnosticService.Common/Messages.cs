using System;
using System.IO;
using Newtonsoft.Json;

namespace Welletec.GARVANEX.DiagnosticService.Common
{
    /// <summary>
    /// Balloon (toast) request from the service to the plug-in.
    /// </summary>
    public class ShowBalloonMessage
    {
        public string Header { get; set; }
        public string Message { get; set; }
        /// <summary>
        /// 0 none, 1 info, 2 warning, 3 error (the ToolTipIcon codes).
        /// </summary>
        public int Icon { get; set; }
        /// <summary>
        /// null leaves the plug-in's progress flag as it is.
        /// </summary>
        public bool? IsServiceDone { get; set; }

        public override string ToString() => $"{Header}\r\n{Message}";
    }

    /// <summary>
    /// Starts or stops the plug-in's wait for the service.
    /// </summary>
    public class ServiceTimerData
    {
        public bool HasTimerStarted { get; set; }
        public string Reason { get; set; }

        public override string ToString() => Reason;
    }

    /// <summary>
    /// A report is ready (or could not be collected).
    /// </summary>
    public class SendReportData
    {
        public string ReportPath { get; set; }
        public string InterfaceMessage { get; set; }
        public string ProcessName { get; set; }
        public string ErrorInformation { get; set; }
        public DateTime CollectionTime { get; set; }
        /// <summary>
        /// true when the report was collected on request.
        /// </summary>
        public bool CollectionType { get; set; }
        public bool IsReportCollected { get; set; }
        /// <summary>
        /// true when the destination is the server (DestinationType 0).
        /// </summary>
        public bool ServerType { get; set; }

        public override string ToString() => $"{ProcessName}: {ReportPath}";
    }

    /// <summary>
    /// Report destination chosen in the plug-in: 0 server, 1 folder on disk.
    /// </summary>
    public class DiagnosticServerConfiguration
    {
        public int ServerType { get; set; }
        public string ReportPath { get; set; }

        public override string ToString() => $"{ServerType}: {ReportPath}";
    }

    /// <summary>
    /// Turns the agent's start at logon on or off.
    /// </summary>
    public class AutostartData
    {
        public bool Autostart { get; set; }
        public string AutostartModule { get; set; }

        public override string ToString() => $"{Autostart}: {AutostartModule}";
    }

    /// <summary>
    /// Asks the service to delete a report folder. The folder travels as its path, because
    /// a DirectoryInfo does not survive remoting.
    /// </summary>
    public class DeleteDirectory
    {
        public string DirectoryPath { get; set; }

        [JsonIgnore]
        public DirectoryInfo Path
        {
            get => DirectoryPath == null ? null : new DirectoryInfo(DirectoryPath);
            set => DirectoryPath = value?.FullName;
        }

        public override string ToString() => DirectoryPath;
    }

    /// <summary>
    /// Asks the service for minidumps and a common report of the running applications.
    /// </summary>
    public class CollectMinidumps
    {
    }

    /// <summary>
    /// The system information of a report has been written.
    /// </summary>
    public class IsSDInfoComplete
    {
        public bool IsComplete { get; set; }
    }
}
