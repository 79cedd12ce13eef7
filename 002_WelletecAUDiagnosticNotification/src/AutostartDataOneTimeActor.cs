/*
 * Forwards an autostart setting to the diagnostic service. The constructor sends one AutostartData
 * message, carrying both arguments unchanged, to the remote DiagnosticEventWatcher, and the actor
 * handles no messages afterwards.
 */
using Akka.Actor;
using Welletec.GARVANEX.DiagnosticService.Common;

namespace Welletec.AU.DiagnosticNotificationPlugin
{
    public class AutostartDataOneTimeActor : ReceiveActor
    {
        public AutostartDataOneTimeActor(bool Autostart, string AutostartModule)
        {
            Context.ActorSelection("akka.tcp://DiagnosticSystem@localhost:7086/user/DiagnosticSupervisor/DiagnosticEventWatcher").Tell(
                new AutostartData()
                {
                    Autostart = Autostart,
                    AutostartModule = AutostartModule
                });
        }
    }
}
