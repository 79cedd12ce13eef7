/*
 * Asks the diagnostic service to delete a report directory by sending one DeleteDirectory message
 * with the given DirectoryInfo to the remote DiagnosticEventWatcher when the actor is constructed.
 */
using Akka.Actor;
using Welletec.GARVANEX.DiagnosticService.Common;
using System.IO;

namespace Welletec.AU.DiagnosticNotificationPlugin
{
    public class DeleteDirectoryOneTimeActor : ReceiveActor
    {
        public DeleteDirectoryOneTimeActor(DirectoryInfo ReportPath)
        {
            Context.ActorSelection("akka.tcp://DiagnosticSystem@localhost:7086/user/DiagnosticSupervisor/DiagnosticEventWatcher").Tell(
                new DeleteDirectory()
                {
                    Path = ReportPath
                });
        }
    }
}
