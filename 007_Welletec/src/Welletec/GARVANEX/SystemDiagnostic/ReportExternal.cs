using System.IO;
using System.Linq;
using System.Xml;
using SDInfoMini;

namespace Welletec.GARVANEX.SystemDiagnostic
{
    /// <summary>
    /// System information report for the diagnostic service: SDInfoMini's report whose DxDiag part
    /// comes from a file collected beforehand (in the user's session) instead of a dxdiag run.
    /// </summary>
    public class SystemReport : SDInfo
    {
        public bool Identification = true;
        public bool System = true;
        public bool Hardware = true;
        public bool Software = true;
        public bool WindowsUpdates = true;
        public bool RunDxDiag = false;
        public string DxDiagFile;

        public override XmlDocument GetDXDiag()
        {
            if (!string.IsNullOrEmpty(DxDiagFile) && File.Exists(DxDiagFile))
            {
                XmlDocument xmldoc = new XmlDocument();
                xmldoc.Load(DxDiagFile);
                return xmldoc;
            }
            return RunDxDiag ? base.GetDXDiag() : null;
        }
    }

    public static class ReportExternal
    {
        /// <summary>
        /// Prepares the report: which sections to collect, dxdiag run or read from dxDiagFile,
        /// console mode (the report describes the account running the process). A string owner
        /// names that account instead.
        /// </summary>
        public static SystemReport GetReport(bool identification, bool system, bool hardware, bool software, bool windowsUpdates,
                                             bool runDxDiag, bool isConsoleApp, object owner, string dxDiagFile)
        {
            SystemReport report = new SystemReport
            {
                Identification = identification,
                System = system,
                Hardware = hardware,
                Software = software,
                WindowsUpdates = windowsUpdates,
                RunDxDiag = runDxDiag,
                IsConsoleApp = isConsoleApp,
                DxDiagFile = dxDiagFile
            };
            if (owner is string name)
                report.ProcessOwnerName = name;
            return report;
        }
    }

    public static class XmlReport
    {
        /// <summary>
        /// Writes the report to fileName, keeping only the sections chosen both here and in
        /// GetReport.
        /// </summary>
        public static void CreateReport(SystemReport report, string fileName, bool identification, bool system, bool netFx,
                                        bool windowsUpdates, bool hardware, bool dxDiag, bool software)
        {
            report.CreateReport(fileName);

            XmlDocument xml = new XmlDocument();
            xml.Load(fileName);
            XmlNode root = xml.DocumentElement;
            Drop(root, "Identification", identification && report.Identification);
            Drop(root, "System", system && report.System);
            Drop(root, "System/Microsoft.NET", netFx);
            Drop(root, "System/WindowsUpdates", windowsUpdates && report.WindowsUpdates);
            Drop(root, "Hardware", hardware && report.Hardware);
            Drop(root, "Hardware/DxDiag", dxDiag);
            Drop(root, "Software", software && report.Software);
            xml.Save(fileName);
        }

        private static void Drop(XmlNode root, string path, bool keep)
        {
            if (keep)
                return;
            foreach (XmlNode node in root.SelectNodes(path).Cast<XmlNode>().ToList())
                node.ParentNode.RemoveChild(node);
        }
    }

    public static class DxDiagInfoExternal
    {
        /// <summary>
        /// Where the service reads the DxDiag snapshot.
        /// </summary>
        public static string DxDiagFile => Path.Combine(global::System.Environment.GetFolderPath(global::System.Environment.SpecialFolder.CommonApplicationData),
                                                        "WELLETEC", "DiagnosticService", "SD_Info_dxdiag.xml");

        /// <summary>
        /// Runs dxdiag as the calling user and stores its XML where the service reads it.
        /// </summary>
        public static void WriteDxDiagIntoFile()
        {
            XmlDocument dxdiag = new SDInfo().GetDXDiag();
            if (dxdiag?.DocumentElement == null)
                return;
            Directory.CreateDirectory(Path.GetDirectoryName(DxDiagFile));
            dxdiag.Save(DxDiagFile);
        }
    }
}
