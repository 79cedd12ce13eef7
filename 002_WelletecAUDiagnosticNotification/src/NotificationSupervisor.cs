/*
 * Creates the three notification-side dispatchers as named children, so their actor paths follow
 * from these names, and restarts any child that throws.
 */
using Akka.Actor;

namespace Welletec.AU.DiagnosticNotificationPlugin
{
    public class NotificationSupervisor : ReceiveActor
    {
        public NotificationSupervisor()
        {
            // Диспетчер ToastNotification
            Context.ActorOf(Props.Create(() => new NotificationDispatcher()), "NotificationDispatcher");
            // Диспетчер таймера
            Context.ActorOf(Props.Create(() => new ServiceTimerDispatcher()), "ServiceTimerDispatcher");
            // Диспетчер отправки отчётов
            Context.ActorOf(Props.Create(() => new SendReportDispatcher()), "SendReportDispatcher");
        }
        
        /// <summary>
        /// With -1 retries and no time window, a failing child is restarted every time it fails
        /// while its siblings keep running; each restart reruns that child's constructor.
        /// </summary>
        protected override SupervisorStrategy SupervisorStrategy()
        {
            return new OneForOneStrategy(maxNrOfRetries: -1, withinTimeRange: null, localOnlyDecider: ex =>
            {
                NLog.LogManager.GetCurrentClassLogger().Info($"AgentNotificator перезапущен, причина: {ex.Message} {ex.StackTrace}");

                return Directive.Restart;
            });
        }
    }
}
