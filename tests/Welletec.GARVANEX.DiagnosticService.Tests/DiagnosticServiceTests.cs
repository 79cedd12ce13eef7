using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using Akka.Actor;
using Akka.Configuration;
using Welletec.GARVANEX.DiagnosticService;
using Welletec.GARVANEX.DiagnosticService.Common;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Welletec.GARVANEX.DiagnosticService.Tests
{
    /// <summary>
    /// The service started in-process on loopback (port 17086, so as not to meet a service on 7086),
    /// with the event log stand-in and the registry file backend in a temp folder, and a
    /// "NotificationSystem" client that records what the service sends to the plug-in.
    /// </summary>
    public sealed class ServiceFixture : IDisposable
    {
        public const int Port = 17086;
        public readonly string Root = Path.Combine(Path.GetTempPath(), "diagservice-tests-" + Guid.NewGuid().ToString("N"));
        public readonly ActorSystem Client;
        public readonly IActorRef ClientActor;
        public readonly BlockingCollection<object> Received = new BlockingCollection<object>();

        public ServiceFixture()
        {
            EventLog.StoreDirectory = Path.Combine(Root, "eventlog");
            RegistryData.FileStoreRoot = Path.Combine(Root, "registry");
            DiagnosticServiceSystem.Start(Port);

            Client = ActorSystem.Create("NotificationSystem", ConfigurationFactory.ParseString(
                "akka.actor.provider = remote\nakka.remote.dot-netty.tcp { hostname = localhost, port = 0 }"));
            IActorRef supervisor = Client.ActorOf(Props.Create(() => new Recorder(Received, true)), "NotificationSupervisor");
            ClientActor = supervisor;
        }

        public ActorSelection Watcher =>
            Client.ActorSelection($"akka.tcp://DiagnosticSystem@localhost:{Port}/user/DiagnosticSupervisor/DiagnosticEventWatcher");

        public T WaitFor<T>(Func<T, bool> match, int seconds = 60)
        {
            DateTime until = DateTime.Now.AddSeconds(seconds);
            while (Received.TryTake(out object message, until - DateTime.Now > TimeSpan.Zero ? until - DateTime.Now : TimeSpan.Zero))
            {
                if (message is T typed && match(typed))
                    return typed;
            }
            throw new TimeoutException("No " + typeof(T).Name);
        }

        /// <summary>
        /// A running process with a listed product name (a copy of sleep named MEditor).
        /// </summary>
        public Process StartProductProcess(string name = "MEditor")
        {
            string exe = Path.Combine(Root, "bin", name);
            if (!File.Exists(exe))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(exe));
                File.Copy("/bin/sleep", exe);
            }
            return Process.Start(exe, "120");
        }

        public void Dispose()
        {
            Client.Terminate().Wait(TimeSpan.FromSeconds(10));
            DiagnosticServiceSystem.Stop();
            Directory.Delete(Root, true);
        }

        private class Recorder : ReceiveActor
        {
            public Recorder(BlockingCollection<object> received, bool isSupervisor)
            {
                if (isSupervisor)
                {
                    foreach (string name in new[] { "NotificationDispatcher", "ServiceTimerDispatcher", "SendReportDispatcher" })
                        Context.ActorOf(Props.Create(() => new Recorder(received, false)), name);
                }
                ReceiveAny(m => received.Add(m));
            }
        }
    }

    public class DiagnosticServiceTests : IClassFixture<ServiceFixture>
    {
        private readonly ServiceFixture service;
        private static readonly string ReportsRoot = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                                                                  "WELLETEC", "ApplicationCrashReports");

        public DiagnosticServiceTests(ServiceFixture service)
        {
            this.service = service;
            while (service.Received.TryTake(out _)) { }
        }

        [Fact]
        public void CrashEntryProducesCrashReportArchives()
        {
            using Process crashed = service.StartProductProcess();
            string reportDir = Path.Combine(ReportsRoot, "MEditor");
            string[] before = Directory.Exists(reportDir) ? Directory.GetDirectories(reportDir) : new string[0];
            // The plug-in has spoken once, so the service knows where to notify it.
            service.Watcher.Tell(new DiagnosticServerConfiguration { ServerType = 0 }, service.ClientActor);
            try
            {
                // "Application Error" 1000: the faulting process id (hex) is replacement string 8.
                EventLog.WriteEvent("Application Error", new EventInstance(1000, 100, EventLogEntryType.Error),
                                    "MEditor.exe", "1.0.0.0", "00000000", "MEditor.exe", "1.0.0.0", "00000000", "c0000005", "00001234",
                                    "0x" + crashed.Id.ToString("x"));

                SendReportData report = service.WaitFor<SendReportData>(r => r.ProcessName == "MEditor");
                Assert.True(report.IsReportCollected);
                Assert.False(report.CollectionType);
                Assert.EndsWith($" pid-{crashed.Id}", report.ReportPath);
                Assert.DoesNotContain(report.ReportPath, before);
                Assert.True(File.Exists(Path.Combine(report.ReportPath, "SDInfo.zip")));
                Assert.True(File.Exists(Path.Combine(report.ReportPath, "version.txt")));
                using (ZipArchive windows = ZipFile.OpenRead(Path.Combine(report.ReportPath, "Windows.zip")))
                using (StreamReader exported = new StreamReader(windows.GetEntry("Windows/Application.evtx").Open()))
                    Assert.Contains("MEditor.exe", exported.ReadToEnd());
                Directory.Delete(report.ReportPath, true);
            }
            finally
            {
                crashed.Kill();
            }
        }

        [Fact]
        public void PolynomCrashReportKeepsLogsFoundInTwoSourceFolders()
        {
            using Process crashed = service.StartProductProcess("Polynom");
            // Two of the folders the Polynom creator merges into one Logs folder (the owner's TEMP and
            // the machine's TEMP under the Windows folder) hold a recent log of the same name.
            string[] sources = { Path.Combine(Path.GetTempPath(), "Polynom"),
                                 Path.GetFullPath(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "TEMP", "Polynom")) };
            string dumps = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "WELLETEC", "Polynom", "Dumps");
            string dump = Path.Combine(dumps, $"Polynom.exe.{crashed.Id}.dmp");
            string[] created = sources.Append(Path.GetDirectoryName(dumps)).Where(d => !Directory.Exists(d)).ToArray();
            // the client port becomes known from any plug-in message; the destination settings stay
            service.Watcher.Tell(new DeleteDirectory { Path = new DirectoryInfo(Path.Combine(service.Root, "none")) }, service.ClientActor);
            try
            {
                foreach (string source in sources)
                {
                    Directory.CreateDirectory(Path.Combine(source, "Logs"));
                    File.WriteAllText(Path.Combine(source, "Logs", "Polynom.log"), source);
                }
                // the dump the creator waits for
                Directory.CreateDirectory(dumps);
                File.WriteAllText(dump, "dump");

                EventLog.WriteEvent("Application Error", new EventInstance(1000, 100, EventLogEntryType.Error),
                                    "Polynom.exe", "1.0.0.0", "00000000", "Polynom.exe", "1.0.0.0", "00000000", "c0000005", "00001234",
                                    "0x" + crashed.Id.ToString("x"));

                SendReportData report = service.WaitFor<SendReportData>(r => r.ProcessName == "Polynom");
                Assert.True(report.IsReportCollected);
                using (ZipArchive logs = ZipFile.OpenRead(Path.Combine(report.ReportPath, "Logs.zip")))
                using (StreamReader log = new StreamReader(logs.GetEntry("Logs/Polynom.log").Open()))
                    Assert.Equal(sources[0], log.ReadToEnd());
                Directory.Delete(report.ReportPath, true);
            }
            finally
            {
                crashed.Kill();
                foreach (string source in sources)
                    File.Delete(Path.Combine(source, "Logs", "Polynom.log"));
                File.Delete(dump);
                foreach (string folder in created)
                    Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void RequestedCollectionProducesCommonReportAndNotifiesClient()
        {
            using Process running = service.StartProductProcess();
            try
            {
                service.Watcher.Tell(new CollectMinidumps(), service.ClientActor);

                Assert.True(service.WaitFor<ServiceTimerData>(t => true).HasTimerStarted);
                SendReportData report = service.WaitFor<SendReportData>(r => true);
                Assert.True(report.IsReportCollected);
                Assert.True(report.CollectionType);
                Assert.StartsWith(Path.Combine(ReportsRoot, "CommonReports"), report.ReportPath);
                Assert.True(File.Exists(Path.Combine(report.ReportPath, "SDInfo.zip")));
                Assert.True(File.Exists(Path.Combine(report.ReportPath, "Windows.zip")));
                Assert.True(File.Exists(Path.Combine(report.ReportPath, "version.txt")));
                Directory.Delete(report.ReportPath, true);
            }
            finally
            {
                running.Kill();
            }
        }

        [Fact]
        public void RequestWithAConfiguratorOfNoKnownModuleStillGetsCommonReport()
        {
            // no creator is made for this configurator (its command line names no known module; here
            // it can't even be read), so it must not be waited for
            using Process configurator = service.StartProductProcess("Configurator");
            using Process running = service.StartProductProcess();
            try
            {
                service.Watcher.Tell(new CollectMinidumps(), service.ClientActor);

                SendReportData report = service.WaitFor<SendReportData>(r => true, 30);
                Assert.True(report.IsReportCollected);
                Directory.Delete(report.ReportPath, true);
            }
            finally
            {
                configurator.Kill();
                running.Kill();
            }
        }

        [Fact]
        public void RequestDuringAnEarlierRequestsCollectionStillGetsCommonReport()
        {
            // The first request's creator reads its log from a pipe, so it stays in CollectLogs,
            // its SDInfo written, until the pipe is closed.
            string logs = Path.Combine(Path.GetTempPath(), "Polynom", "Logs");
            string pipe = Path.Combine(logs, "Polynom.log");
            bool created = !Directory.Exists(Path.GetDirectoryName(logs));
            Directory.CreateDirectory(logs);
            Process.Start("mkfifo", pipe).WaitForExit();
            using Process running = service.StartProductProcess("Polynom");
            Task<FileStream> log = null;
            try
            {
                service.Watcher.Tell(new CollectMinidumps(), service.ClientActor);
                log = Task.Run(() => new FileStream(pipe, FileMode.Open, FileAccess.Write));
                Assert.True(log.Wait(TimeSpan.FromSeconds(30)));
                // a second request, handled after that creator's IsSDInfoComplete, before its CreatorCompleted
                while (service.Received.TryTake(out _)) { }
                service.Watcher.Tell(new CollectMinidumps(), service.ClientActor);
                Assert.True(service.WaitFor<ServiceTimerData>(t => true).HasTimerStarted);
                log.Result.Dispose();

                SendReportData report = service.WaitFor<SendReportData>(r => true, 30);
                Assert.True(report.IsReportCollected);
                Assert.True(File.Exists(Path.Combine(report.ReportPath, "SDInfo.zip")));
                Directory.Delete(report.ReportPath, true);
            }
            finally
            {
                if (log != null && log.IsCompletedSuccessfully)
                    log.Result.Dispose();
                running.Kill();
                File.Delete(pipe);
                if (created)
                    Directory.Delete(Path.GetDirectoryName(logs), true);
            }
        }

        [Fact]
        public void DestinationSettingsFromPluginAreStored()
        {
            string folder = Path.Combine(service.Root, "settings-reports");
            service.Watcher.Tell(new DiagnosticServerConfiguration { ServerType = 1, ReportPath = folder }, service.ClientActor);
            // An empty path changes the destination type only.
            service.Watcher.Tell(new DiagnosticServerConfiguration { ServerType = 0, ReportPath = "" }, service.ClientActor);

            DateTime until = DateTime.Now.AddSeconds(10);
            while (!Equals(RegistryData.GetLocalMachineReadOnly("DestinationType", "DiagnosticSettings"), 0) && DateTime.Now < until)
                System.Threading.Thread.Sleep(100);
            Assert.Equal(0, RegistryData.GetLocalMachineReadOnly("DestinationType", "DiagnosticSettings"));
            Assert.Equal(folder, RegistryData.GetLocalMachineReadOnly("ReportsPath", "DiagnosticSettings"));
        }

        [Fact]
        public void DiskDestinationCopiesReportToReportsPath()
        {
            string reportsPath = Path.Combine(service.Root, "disk-reports");
            Directory.CreateDirectory(reportsPath);
            string report = Path.Combine(service.Root, "crash", "MEditor", "2026-01-02 03-04-05 pid-42");
            Directory.CreateDirectory(report);
            File.WriteAllText(Path.Combine(report, "version.txt"), "1");
            RegistryData.SetLocalMachine("DestinationType", 1, Microsoft.Win32.RegistryValueKind.DWord, "DiagnosticSettings");
            RegistryData.SetLocalMachine("ReportsPath", reportsPath, Microsoft.Win32.RegistryValueKind.String, "DiagnosticSettings");
            // the client port becomes known from any plug-in message
            service.Watcher.Tell(new DeleteDirectory { Path = new DirectoryInfo(Path.Combine(service.Root, "none")) }, service.ClientActor);
            System.Threading.Thread.Sleep(500);

            DiagnosticEventWatcher.SendReport(report, "MEditor", "MEditor", "сбой", false);

            SendReportData sent = service.WaitFor<SendReportData>(r => true);
            string copy = Path.Combine(reportsPath, DiagnosticServiceSystem.AgentId, "MEditor", "2026-01-02 03-04-05 pid-42");
            Assert.Equal(copy, sent.ReportPath);
            Assert.False(sent.ServerType);
            Assert.True(File.Exists(Path.Combine(copy, "version.txt")));
            Assert.False(Directory.Exists(report));
        }

        [Fact]
        public void MissingDestinationTypeKeepsLocalReport()
        {
            string settings = Path.Combine(RegistryData.FileStoreRoot, "HKLM", "DiagnosticSettings.json");
            if (File.Exists(settings))
                File.Delete(settings);
            string report = Path.Combine(service.Root, "crash", "MEditor", "2026-01-02 03-04-06 pid-43");
            Directory.CreateDirectory(report);
            service.Watcher.Tell(new DeleteDirectory { Path = new DirectoryInfo(Path.Combine(service.Root, "none")) }, service.ClientActor);
            System.Threading.Thread.Sleep(500);

            DiagnosticEventWatcher.SendReport(report, "MEditor", "MEditor", "сбой", false);

            SendReportData sent = service.WaitFor<SendReportData>(r => true);
            Assert.True(sent.IsReportCollected);
            Assert.True(sent.ServerType);
            Assert.Equal(report, sent.ReportPath);
        }
    }
}
