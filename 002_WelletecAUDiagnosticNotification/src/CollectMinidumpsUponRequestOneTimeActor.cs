/*
 * Starts on-demand collection. The constructor first tells the local NotificationDispatcher to
 * show a start balloon with IsServiceDone false, which marks the view model as in progress, and
 * then sends a CollectMinidumps request to the remote DiagnosticEventWatcher.
 */
using Akka.Actor;
using Welletec.GARVANEX.DiagnosticService.Common;

namespace Welletec.AU.DiagnosticNotificationPlugin
{
    public class CollectMinidumpsUponRequestOneTimeActor : ReceiveActor
    {
        public CollectMinidumpsUponRequestOneTimeActor()
        {
            Context.ActorSelection("akka://NotificationSystem/user/NotificationSupervisor/NotificationDispatcher").Tell(
                 new ShowBalloonMessage()
                 {
                     Header = @"Сбор информации по запросу",
                     Message = @"Запуск процесса",
                     Icon = 1,
                     IsServiceDone = false
                 });

            Context.ActorSelection("akka.tcp://DiagnosticSystem@localhost:7086/user/DiagnosticSupervisor/DiagnosticEventWatcher").Tell(
                new CollectMinidumps());
        }
    }
}
