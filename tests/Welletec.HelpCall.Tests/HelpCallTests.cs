using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace Welletec.HelpCall.Tests
{
    // The launcher reads its configuration and starts the help server at fixed system paths, so these
    // tests put a config file and a server there (as root, as CI runs) and restore what was there.
    public class HelpCallTests : IDisposable
    {
        const string ConfigPath = "/etc/welletec/HelpServer/config.xml";
        const string ServerPath = "/usr/bin/Welletec.HelpServer";
        readonly string _dir = Directory.CreateTempSubdirectory("helpcall").FullName;
        readonly string _savedConfig = File.Exists(ConfigPath) ? File.ReadAllText(ConfigPath) : null;

        public void Dispose()
        {
            if (_savedConfig == null)
                File.Delete(ConfigPath);
            else
                File.WriteAllText(ConfigPath, _savedConfig);
            Directory.Delete(_dir, true);
        }

        void WriteConfig(string port, bool onlineHelp)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(ConfigPath));
            File.WriteAllText(ConfigPath, $"<config><port>{port}</port><onlineHelp>{onlineHelp}</onlineHelp></config>");
        }

        // Runs the launcher with the xdg-open stand-in first on PATH and returns what it printed.
        string RunHelpCall(params string[] args)
        {
            string xdgOpen = Path.Combine(AppContext.BaseDirectory, "xdg-open");
            File.SetUnixFileMode(Path.Combine(xdgOpen, "xdg-open"), (UnixFileMode)0b111_101_101);
            string output = Path.Combine(_dir, "out.txt");
            var info = new ProcessStartInfo("/bin/sh", new[] { "-c", "dotnet \"$0\" \"$@\" > \"" + output + "\"", Path.Combine(AppContext.BaseDirectory, "Welletec.HelpCall.dll") });
            foreach (var arg in args)
                info.ArgumentList.Add(arg);
            info.Environment["PATH"] = xdgOpen + ":" + Environment.GetEnvironmentVariable("PATH");
            using (var process = Process.Start(info))
                process.WaitForExit();
            return File.ReadAllText(output).Trim();
        }

        [Fact]
        public void OnlineHelp_OpensTheSitePage_WithKStudyFiledUnderBraverio()
        {
            WriteConfig("8100", true);
            Assert.Equal("http://help.example/BRAVERIO/24/ru-RU", RunHelpCall("/a=kStudy", "/c=ru-RU", "/v=24"));
            Assert.Equal("http://help.example/kDraft/24/en-US", RunHelpCall("/v=24", "/a=kDraft", "/c=en-US"));
        }

        [Fact]
        public void MissingArgument_OpensNothing()
        {
            WriteConfig("8100", true);
            Assert.Equal("", RunHelpCall("/a=kStudy", "/v=24", "/c"));
        }

        [Fact]
        public void LocalHelp_StartsTheHelpServerAndOpensItsPage()
        {
            var listener = new TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            string port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port.ToString();
            listener.Stop();
            WriteConfig(port, false);
            string page = Path.Combine(_dir, "help", "kStudy", "24", "ru-RU");
            Directory.CreateDirectory(page);
            File.WriteAllText(Path.Combine(page, "index.html"), "<h1>kStudy</h1>");
            string pidFile = Path.Combine(_dir, "server.pid");
            // An installed server (a program, or a link to one) is moved aside, not read as text.
            string savedServer = ServerPath + ".saved";
            if (File.Exists(ServerPath))
                File.Move(ServerPath, savedServer, true);
            File.WriteAllText(ServerPath, $"#!/bin/sh\necho $$ > \"{pidFile}\"\nWELLETEC_HELP_ROOT=\"{_dir}/help\" exec dotnet \"{Path.Combine(AppContext.BaseDirectory, "Welletec.HelpServer.dll")}\" \"$@\"\n");
            File.SetUnixFileMode(ServerPath, (UnixFileMode)0b111_101_101);
            try
            {
                string url = RunHelpCall("/a=kStudy", "/c=ru-RU", "/v=24");
                Assert.Equal($"http://localhost:{port}/kStudy/24/ru-RU", url);
                using var client = new HttpClient();
                string body = null;
                for (int i = 0; i < 100 && body == null; i++)
                {
                    try { body = client.GetStringAsync(url).Result; }
                    catch (AggregateException) { Thread.Sleep(100); }
                }
                Assert.Equal("<h1>kStudy</h1>", body);
            }
            finally
            {
                if (File.Exists(pidFile))
                    Process.GetProcessById(int.Parse(File.ReadAllText(pidFile))).Kill();
                File.Delete(ServerPath);
                if (File.Exists(savedServer))
                    File.Move(savedServer, ServerPath);
            }
        }
    }
}
