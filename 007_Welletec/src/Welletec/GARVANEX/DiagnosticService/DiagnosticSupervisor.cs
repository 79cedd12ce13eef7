using System;
using Akka.Actor;

namespace Welletec.GARVANEX.DiagnosticService
{
    /// <summary>
    /// Parent of the DiagnosticEventWatcher, created under that exact name because the creators
    /// and the plug-in address /user/DiagnosticSupervisor/DiagnosticEventWatcher.
    /// </summary>
    public class DiagnosticSupervisor : ReceiveActor
    {
        public DiagnosticSupervisor()
        {
            Context.ActorOf(Props.Create(() => new DiagnosticEventWatcher()), "DiagnosticEventWatcher");
        }

        /// <summary>
        /// The watcher is resumed after an exception: a restart would subscribe a second handler
        /// to the event log.
        /// </summary>
        protected override SupervisorStrategy SupervisorStrategy()
        {
            return new OneForOneStrategy(ex =>
            {
                DiagnosticServiceSystem.Logger.Error($"Наблюдатель журнала выдал исключение\r\n{ex.Message}\r\n{ex.StackTrace}");
                return Directive.Resume;
            });
        }
    }
}
