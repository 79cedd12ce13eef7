/*
 * Builds a help URL from command-line switches and opens it in the default browser. Main collects
 * the /a=, /c= and /v= values and returns silently unless all three are non-empty. GetHost reads
 * an optional XML config and either picks a fixed online host or starts a local help server on the
 * configured port. GetHost can rewrite the application name through its ref parameter before Main
 * composes host/application/version/culture. Exceptions end as a console message.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Xml;

namespace Welletec.HelpCall
{
    class Program
    {
        static string GetServerPath()
        {
            if (OperatingSystem.IsWindows())
            {
                return Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles) + "\\WELLETEC Shared\\HelpServer\\Welletec.HelpServer.exe";
            }
            else
            {
                return "//usr//bin//Welletec.HelpServer";
            }
        }

        static string GetConfigXMLPath()
        {
            if (OperatingSystem.IsWindows())
            {
                return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\WELLETEC\\HelpServer\\config.xml";
            }
            else
            {
                return "//etc//welletec//HelpServer/config.xml";
            }
        }

        /// <summary>
        /// Defaults are online help on port 8100, and a missing config file or missing port or
        /// onlineHelp elements keep them. In online mode two application names are replaced by one
        /// shared name, which then appears in the URL path.
        /// </summary>
        static string GetHost(ref string appl)
        {
            string host;
            string port = "8100";
            bool onlineHelp = true;
            var configPath = GetConfigXMLPath();
            if (File.Exists(configPath))
            {
                XmlDocument xml = new XmlDocument();
                xml.Load(configPath);
                if (xml.DocumentElement != null)
                {
                    XmlNode? portNode = xml.DocumentElement.SelectSingleNode("port");
                    if (portNode != null)
                    {
                        port = portNode.InnerText;
                    }
                    XmlNode? onlineHelpNode = xml.DocumentElement.SelectSingleNode("onlineHelp");
                    if (onlineHelpNode != null)
                    {
                        // Text that does not parse as a boolean throws here and is reported by
                        // Main's handler.
                        onlineHelp = Convert.ToBoolean(onlineHelpNode.InnerText);
                    }
                }
            }
            if (onlineHelp)
            {
                appl = appl == "kStudy" || appl == "kHome" ? "BRAVERIO" : appl;
                host = "http://help.example";
            }
            else
            {
                string exePath = GetServerPath();
                try
                {
                    // Passes the port with -p so the server listens where the localhost URL built
                    // below points.
                    Process.Start(new ProcessStartInfo(exePath, "-p " + port) { WindowStyle = ProcessWindowStyle.Hidden });
                }
                catch (Exception ex)
                {
                    // Adds the executable path to the message so the output shows which path
                    // failed to launch.
                    throw new Exception(ex.Message + Environment.NewLine + exePath);
                }
                host = "http://localhost:" + port;
            }
            return host;
        }

        static void Main(string[] args)
        {
            try
            {
                string application = "";
                string culture = "";
                string version = "";
                foreach (string item in args)
                {
                    // Each argument must look like /a=value. A value containing '=' splits into
                    // more than two parts and is skipped, as are unknown keys, and a repeated key
                    // overwrites the earlier value.
                    var param = item.Split('=');
                    if (param.Length == 2)
                    {
                        if (string.Compare(param[0], "/a") == 0)
                        {
                            application = param[1];
                        }
                        else if (string.Compare(param[0], "/c") == 0)
                        {
                            culture = param[1];
                        }
                        else if (string.Compare(param[0], "/v") == 0)
                        {
                            version = param[1];
                        }
                    }
                }
                if (application.Length == 0 || culture.Length == 0 || version.Length == 0)
                    return;

                var host = GetHost(ref application);
                // For example, /a=kHome /c=en /v=2 with online help gives the host, then the
                // substituted name, then /2/en.
                string url = $"{host}/{application}/{version}/{culture}";
                if (OperatingSystem.IsWindows())
                {
                    // On Windows a URL opens through the shell only with UseShellExecute;
                    // elsewhere xdg-open hands it to the desktop's default handler.
                    Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
                }
                else
                {
                    Process.Start("xdg-open", url);
                }

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
    }
}
