/*
 * Reads /a=, /c= and /v= command-line arguments, picks a help host and opens the matching help
 * page in the default browser. GetHost reads an optional XML config for a port and an onlineHelp
 * flag. In online mode it targets a remote site; otherwise it starts a local help server on that
 * port and targets localhost. Main then joins host, application, version and context into the page
 * URL and shows any exception in a warning message box.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace Welletec.HelpCall
{
    internal class Program
    {
        /// <summary>
        /// The path is not checked for existence here, so a missing executable only surfaces when
        /// Process.Start fails in GetHost.
        /// </summary>
        private static string GetServerPath()
        {
            const string relativePath = "WELLETEC Shared\\HelpServer\\Welletec.HelpServer.exe";

            string basePath = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles);

            return Path.Combine(basePath, relativePath);
        }

        /// <summary>
        /// Can rewrite appl, because online help files kStudy and kHome under BRAVERIO, and the
        /// caller builds the URL from the changed value.
        /// </summary>
        private static string GetHost(ref string appl)
        {
            const string defaultPort = "8100";
            const string relativeConfigPath = "WELLETEC\\HelpServer\\config.xml";

            string host;
            // Stays 8100 when the config file or its port node is absent.
            string port = defaultPort;
            bool onlineHelp = false;

            // Получение пути к файлу конфигурации и чтение конфигурации, если такой есть
            string configPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)
                                + "\\" + relativeConfigPath;
            if (File.Exists(configPath))
            {
                XmlDocument doc = new XmlDocument();
                // Malformed XML throws here, and the message reaches the user through Main's
                // catch.
                doc.Load(configPath);

                XmlNode portNode = doc.DocumentElement.SelectSingleNode("port");
                if (portNode != null)
                {
                    // Taken unvalidated and used both in the server arguments and in the URL.
                    port = portNode.InnerText;
                }

                XmlNode onlineHelpNode = doc.DocumentElement.SelectSingleNode("onlineHelp");
                if (onlineHelpNode != null)
                {
                    // Convert.ToBoolean accepts "true" or "false" in any case and throws
                    // FormatException for other text.
                    onlineHelp = Convert.ToBoolean(onlineHelpNode.InnerText);
                }
            }

            // Установка пути к хосту
            if (onlineHelp)
            {
                appl = (appl == "kStudy" || appl == "kHome") ? "BRAVERIO" : appl;
                host = "http://help.welletec.ru";
            }
            else
            {
                string path = GetServerPath();
                try
                {
                    // Starts the server hidden with "-p 8100" by default, and does not wait for
                    // the process.
                    Process.Start(new ProcessStartInfo(path, "-p " + port) { WindowStyle = ProcessWindowStyle.Hidden });
                }
                catch (Exception exc)
                {
                    // Appends the executable path so that the message box shows which file failed
                    // to start.
                    throw new Exception(exc.Message + Environment.NewLine + path);
                }
                host = "http://localhost:" + port;
            }

            return host;
        }

        private static void Main(string[] args)
        {
            try
            {
                // Получение значений аргументов
                string application = "";
                string context = "";
                string version = "";
                foreach (var arg in args)
                {
                    // Values containing '=' split into more than two parts, so that argument is
                    // ignored.
                    var kv = arg.Split('=');
                    if (kv.Length == 2)
                    {
                        // Unknown keys are skipped, and a repeated key overwrites the earlier
                        // value.
                        if (String.Compare(kv[0], "/a") == 0)
                        {
                            application = kv[1];
                        }
                        else if (String.Compare(kv[0], "/c") == 0)
                        {
                            context = kv[1];
                        }
                        else if (String.Compare(kv[0], "/v") == 0)
                        {
                            version = kv[1];
                        }
                    }
                }

                // All three values are required, and the program exits silently otherwise.
                if (application.Length == 0 ||
                    context.Length == 0 ||
                    version.Length == 0)
                {
                    return;
                }

                // Установка пути к хосту
                string host = GetHost(ref application);

                // Запуск страницы справки
                string page = host + "/" + application + "/" + version + "/" + context;
                Process.Start(new ProcessStartInfo(page) { UseShellExecute = true });
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, @"Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }
    }
}
