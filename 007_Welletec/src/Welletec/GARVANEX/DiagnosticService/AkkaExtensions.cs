/*
 * Adds an ActorSystem extension that logs the target path and the message at Info level, then
 * sends it to that actor selection with no sender; any exception is logged instead of rethrown.
 */
using System;
using Akka.Actor;
using NLog;

namespace Welletec.GARVANEX.DiagnosticService
{
    public static class AkkaExtensions
    {
        public static void SendMessageWithLogging(this ActorSystem system, string address, object message, ILogger logger)
        {
            try
            {
                logger.Info(string.Format("На адрес \"{0}\" отправлено сообщение:\r\n{1}", address, message));
                system.ActorSelection(address).Tell(message, ActorRefs.NoSender);
            }
            catch (Exception e)
            {
                logger.Error(e);
            }
        }
    }
}
