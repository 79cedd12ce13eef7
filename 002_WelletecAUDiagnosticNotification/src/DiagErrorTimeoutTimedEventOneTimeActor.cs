/*
 * Reports a data-collection timeout by sending one balloon to the local NotificationDispatcher on
 * construction.
 */
using Akka.Actor;
using Welletec.GARVANEX.DiagnosticService.Common;

namespace Welletec.AU.DiagnosticNotificationPlugin
{
    /// <summary>
    /// Актор отправляет сообщение об неудачной диагностики
    /// </summary>
    public class DiagErrorTimeoutTimedEventOneTimeActor : ReceiveActor
    {
        public DiagErrorTimeoutTimedEventOneTimeActor()
        {
            // IsServiceDone null makes the dispatcher leave the in-progress flag unchanged, and
            // Icon 3 goes through the dispatcher's enum parse rather than its fixed Information
            // case.
            Context.ActorSelection("akka://NotificationSystem/user/NotificationSupervisor/NotificationDispatcher").Tell(
                new ShowBalloonMessage
                {
                    Header = @"Ошибка диагностики",
                    Message = @"Истекло время ожидания сбора данных",
                    Icon = 3,
                    IsServiceDone = null
                });
        }
    }
}
