/*
 * Reminds the user about unsent reports by sending one informational balloon to the local
 * NotificationDispatcher when constructed. IsServiceDone is null, so the in-progress flag in the
 * view model stays as it is.
 */
using Akka.Actor;
using Welletec.GARVANEX.DiagnosticService.Common;

namespace Welletec.AU.DiagnosticNotificationPlugin
{
    /// <summary>
    /// Сообщение о наличии неотправленных отчётов
    /// </summary>
    public class UnsentReportTimedEventOneTimeActor : ReceiveActor
    {
        public UnsentReportTimedEventOneTimeActor()
        {
            Context.ActorSelection("akka://NotificationSystem/user/NotificationSupervisor/NotificationDispatcher").Tell(
                new ShowBalloonMessage
                {
                    Header = @"Диагностика",
                    Message = @"У вас есть неотправленные отчёты",
                    Icon = 1,
                    IsServiceDone = null
                });
        }
    }
}
