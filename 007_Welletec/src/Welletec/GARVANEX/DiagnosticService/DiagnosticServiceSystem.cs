using System;
using Akka.Actor;
using Akka.Configuration;
using NLog;
using Welletec.GARVANEX.DiagnosticService.Common;

namespace Welletec.GARVANEX.DiagnosticService
{
    /// <summary>
    /// The service's globals: the actor system "DiagnosticSystem" (remote, localhost:7086), the
    /// logger, the agent id and the port of the plug-in's actor system, learnt from its messages.
    /// </summary>
    public static class DiagnosticServiceSystem
    {
        public const int DefaultPort = 7086;

        public static ActorSystem actorSystem;
        public static Logger Logger = LogManager.GetLogger("Welletec.GARVANEX.DiagnosticService");
        public static int CurrentClientPort;
        public static string AgentId;

        /// <summary>
        /// Creates the actor system, listening on localhost only, and the DiagnosticSupervisor.
        /// </summary>
        public static ActorSystem Start(int port = DefaultPort)
        {
            // The same id the plug-in reads; a missing value gets a new one, as in the plug-in.
            AgentId = RegistryData.GetLocalMachineReadOnly("AgentSupervisor", "")?.ToString() ?? Guid.NewGuid().ToString("B");

            Config config = ConfigurationFactory.ParseString($@"
                akka {{
                    actor.provider = remote
                    remote.dot-netty.tcp {{
                        hostname = localhost
                        port = {port}
                    }}
                }}");
            actorSystem = ActorSystem.Create("DiagnosticSystem", config);
            actorSystem.ActorOf(Props.Create(() => new DiagnosticSupervisor()), "DiagnosticSupervisor");
            Logger.Info($"Служба диагностики запущена: akka.tcp://DiagnosticSystem@localhost:{port}");
            return actorSystem;
        }

        public static void Stop()
        {
            actorSystem?.Terminate().Wait(TimeSpan.FromSeconds(10));
            Logger.Info("Служба диагностики остановлена");
        }
    }
}
