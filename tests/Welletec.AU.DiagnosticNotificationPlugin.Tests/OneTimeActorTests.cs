using System;
using System.Collections.Concurrent;
using System.IO;
using Akka.Actor;
using Akka.Configuration;
using Welletec.GARVANEX.DiagnosticService;
using Welletec.GARVANEX.DiagnosticService.Common;
using Xunit;

namespace Welletec.AU.DiagnosticNotificationPlugin.Tests
{
    /// <summary>
    /// The diagnostic service (007) on localhost:7086, where the plug-in's one-time actors send, and
    /// the plug-in's actor system "NotificationSystem" with its configuration. The plug-in's three
    /// dispatchers need WPF; here they are replaced by actors that collect what they receive.
    /// </summary>
    public sealed class ServiceAndPluginSystems : IDisposable
    {
        public readonly string Root = Path.Combine(Path.GetTempPath(), "au-actors-" + Guid.NewGuid().ToString("N"));
        public readonly BlockingCollection<object> Received = new BlockingCollection<object>();
        public readonly ActorSystem NotificationSystem;

        public ServiceAndPluginSystems()
        {
            Directory.CreateDirectory(Root);
            // The service's registry (HKLM ...\DiagnosticSettings) is its file backend here.
            Environment.SetEnvironmentVariable("WELLETEC_REGISTRY_DIR", Path.Combine(Root, "registry"));
            RegistryData.FileStoreRoot = Path.Combine(Root, "registry");
            DiagnosticServiceSystem.Start();

            // As DiagnosticNotificationViewModel.CreateActorSystem (logger: stubs/AkkaLoggerNLog).
            NotificationSystem = ActorSystem.Create("NotificationSystem", ConfigurationFactory.ParseString(@"
                akka
                {
                    stdout-loglevel = WARNING
                    loglevel = WARNING
                    loggers = [""Akka.Logger.NLog.NLogLogger, Akka.Logger.NLog""]
                    actor.provider = remote
                    remote
                    {
                        dot-netty.tcp
                        {
                            maximum-frame-size = 4000000b
                            hostname = localhost
                            port = 0
                        }
                    }
                }"));
            var received = Received;
            NotificationSystem.ActorOf(Props.Create(() => new CollectingSupervisor(received)), "NotificationSupervisor");
        }

        public T WaitFor<T>(Func<T, bool> match)
        {
            DateTime end = DateTime.Now.AddSeconds(20);
            while (DateTime.Now < end)
            {
                if (Received.TryTake(out object m, 500) && m is T t && match(t))
                    return t;
            }
            throw new TimeoutException("No " + typeof(T).Name);
        }

        public void Dispose()
        {
            NotificationSystem.Terminate().Wait(TimeSpan.FromSeconds(5));
            DiagnosticServiceSystem.Stop();
            try { Directory.Delete(Root, true); } catch { }
        }

        private class CollectingSupervisor : ReceiveActor
        {
            public CollectingSupervisor(BlockingCollection<object> received)
            {
                foreach (string name in new[] { "NotificationDispatcher", "ServiceTimerDispatcher", "SendReportDispatcher" })
                    Context.ActorOf(Props.Create(() => new Collector(received)), name);
            }
        }

        private class Collector : ReceiveActor
        {
            public Collector(BlockingCollection<object> received)
            {
                ReceiveAny(m => received.Add(m));
            }
        }
    }

    public class OneTimeActorTests : IClassFixture<ServiceAndPluginSystems>
    {
        private readonly ServiceAndPluginSystems systems;

        public OneTimeActorTests(ServiceAndPluginSystems systems)
        {
            this.systems = systems;
        }

        private static void Eventually(Func<bool> condition)
        {
            DateTime end = DateTime.Now.AddSeconds(20);
            while (!condition())
            {
                Assert.True(DateTime.Now < end, "condition not reached");
                System.Threading.Thread.Sleep(100);
            }
        }

        [Fact]
        public void SendReportData_StoresDestinationInTheService()
        {
            string folder = Path.Combine(systems.Root, "reports");
            Directory.CreateDirectory(folder);
            systems.NotificationSystem.ActorOf(Props.Create(() => new SendReportDataOneTimeActor(1, folder)), null);

            Eventually(() => folder.Equals(RegistryData.GetLocalMachineReadOnly("ReportsPath", "DiagnosticSettings")?.ToString()));
            Assert.Equal(1, Convert.ToInt32(RegistryData.GetLocalMachineReadOnly("DestinationType", "DiagnosticSettings")));
        }

        [Fact]
        public void CollectMinidumpsUponRequest_MarksProgressAndGetsTheServiceAnswer()
        {
            systems.NotificationSystem.ActorOf(Props.Create(() => new CollectMinidumpsUponRequestOneTimeActor()), null);

            ShowBalloonMessage started = systems.WaitFor<ShowBalloonMessage>(m => m.IsServiceDone == false);
            Assert.Equal(1, started.Icon);
            // The service answers at the plug-in's own port: its timeout timer starts (the report
            // itself follows only after the products' data are collected).
            ServiceTimerData timer = systems.WaitFor<ServiceTimerData>(m => m.HasTimerStarted);
            Assert.False(string.IsNullOrEmpty(timer.Reason));
        }

        [Fact]
        public void DeleteDirectory_LetsTheServiceRemoveAReportFolder()
        {
            string folder = Path.Combine(systems.Root, "CommonReports", "2024-01-01 10-00-00");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "version.txt"), "1");

            systems.NotificationSystem.ActorOf(Props.Create(() => new DeleteDirectoryOneTimeActor(new DirectoryInfo(folder))), null);

            Eventually(() => !Directory.Exists(folder));
        }
    }
}
