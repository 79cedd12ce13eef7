/*
 * Passes the report destination settings to the diagnostic service. On construction it sends one
 * DiagnosticServerConfiguration, holding the server type number and the local path, to the remote
 * DiagnosticEventWatcher.
 */
using Akka.Actor;
using Welletec.GARVANEX.DiagnosticService.Common;

namespace Welletec.AU.DiagnosticNotificationPlugin
{
    public class SendReportDataOneTimeActor : ReceiveActor
    {
        public SendReportDataOneTimeActor(int ServerType, string LocalPath)
        {
            Context.ActorSelection("akka.tcp://DiagnosticSystem@localhost:7086/user/DiagnosticSupervisor/DiagnosticEventWatcher").Tell(
                new DiagnosticServerConfiguration()
                {
                    ServerType = ServerType,
                    ReportPath = LocalPath
                });
        }
    }
}
