using System;
using System.IO;
using System.Net;

namespace Welletec.GARVANEX.DiagnosticService.Common
{
    /// <summary>
    /// Delivers a report folder (&lt;process&gt;\&lt;time pid&gt;) under the agent's id: to a folder
    /// on disk, or to the diagnostic FTP server.
    /// </summary>
    public static class SendReport
    {
        /// <summary>
        /// Copies the report folder to path\agentId\&lt;dir.Parent.Name&gt;\&lt;dir.Name&gt;.
        /// </summary>
        public static void SendToDisk(string agentId, string path, DirectoryInfo dir)
        {
            CopyDirectory(dir, new DirectoryInfo(Path.Combine(path, agentId ?? "", dir.Parent.Name, dir.Name)));
        }

        /// <summary>
        /// Uploads the report folder to the FTP server named by HKLM ...\DiagnosticSettings\FtpServer
        /// (for example ftp://localhost:2121/) into agentId/&lt;dir.Parent.Name&gt;/&lt;dir.Name&gt;.
        /// When the destination is a folder (DestinationType 1), the report is copied to localPath
        /// instead. Throws on failure.
        /// </summary>
        public static void SendToFtp(string agentId, string localPath, DirectoryInfo dir)
        {
            object destinationType = RegistryData.GetLocalMachineReadOnly("DestinationType", "DiagnosticSettings");
            if (destinationType != null && Convert.ToInt32(destinationType) == 1)
            {
                SendToDisk(agentId, localPath, dir);
                return;
            }

            string server = RegistryData.GetLocalMachineReadOnly("FtpServer", "DiagnosticSettings")?.ToString();
            if (string.IsNullOrEmpty(server))
                throw new InvalidOperationException("Не задан адрес FTP-сервера диагностики (DiagnosticSettings\\FtpServer)");

            Uri target = new Uri(new Uri(server.TrimEnd('/') + "/"), (agentId ?? "") + "/");
            MakeFtpDirectory(target);
            target = new Uri(target, Uri.EscapeDataString(dir.Parent.Name) + "/");
            MakeFtpDirectory(target);
            UploadDirectory(dir, new Uri(target, Uri.EscapeDataString(dir.Name) + "/"));
        }

        private static void CopyDirectory(DirectoryInfo source, DirectoryInfo target)
        {
            target.Create();
            foreach (FileInfo file in source.GetFiles())
                file.CopyTo(Path.Combine(target.FullName, file.Name), true);
            foreach (DirectoryInfo sub in source.GetDirectories())
                CopyDirectory(sub, new DirectoryInfo(Path.Combine(target.FullName, sub.Name)));
        }

        private static void UploadDirectory(DirectoryInfo source, Uri target)
        {
            MakeFtpDirectory(target);
            foreach (FileInfo file in source.GetFiles())
            {
#pragma warning disable SYSLIB0014 // FtpWebRequest is the framework's FTP client
                FtpWebRequest request = (FtpWebRequest)WebRequest.Create(new Uri(target, Uri.EscapeDataString(file.Name)));
#pragma warning restore SYSLIB0014
                request.Method = WebRequestMethods.Ftp.UploadFile;
                using (Stream upload = request.GetRequestStream())
                using (FileStream local = file.OpenRead())
                    local.CopyTo(upload);
                using (request.GetResponse()) { }
            }
            foreach (DirectoryInfo sub in source.GetDirectories())
                UploadDirectory(sub, new Uri(target, Uri.EscapeDataString(sub.Name) + "/"));
        }

        /// <summary>
        /// Creates the folder; an existing folder (reply 550) is not an error.
        /// </summary>
        private static void MakeFtpDirectory(Uri folder)
        {
#pragma warning disable SYSLIB0014
            FtpWebRequest request = (FtpWebRequest)WebRequest.Create(folder);
#pragma warning restore SYSLIB0014
            request.Method = WebRequestMethods.Ftp.MakeDirectory;
            try
            {
                using (request.GetResponse()) { }
            }
            catch (WebException ex) when (ex.Response is FtpWebResponse response && response.StatusCode == FtpStatusCode.ActionNotTakenFileUnavailable)
            {
            }
        }
    }
}
