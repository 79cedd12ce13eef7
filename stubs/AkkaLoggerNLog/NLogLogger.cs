// Stand-in: replaces the Akka.NET NLog logging adapter, which the package registry does not serve.
// The plug-in's HOCON names it as "Akka.Logger.NLog.NLogLogger, Akka.Logger.NLog"; this logger actor
// answers the logger handshake and forwards every Akka log event to NLog (logger named by the log source).
using System;
using Akka.Actor;
using Akka.Dispatch;
using Akka.Event;
using NLog;

namespace Akka.Logger.NLog
{
    public class NLogLogger : ReceiveActor, IRequiresMessageQueue<ILoggerMessageQueueSemantics>
    {
        public NLogLogger()
        {
            Receive<InitializeLogger>(m => Sender.Tell(new LoggerInitialized()));
            Receive<Error>(e => Write(e, global::NLog.LogLevel.Error, e.Cause));
            Receive<Warning>(e => Write(e, global::NLog.LogLevel.Warn, null));
            Receive<Info>(e => Write(e, global::NLog.LogLevel.Info, null));
            Receive<Debug>(e => Write(e, global::NLog.LogLevel.Debug, null));
        }

        private static void Write(LogEvent e, global::NLog.LogLevel level, Exception cause)
        {
            var logger = LogManager.GetLogger(string.IsNullOrEmpty(e.LogSource) ? e.LogClass?.FullName ?? "Akka" : e.LogSource);
            var info = new LogEventInfo(level, logger.Name, e.Message?.ToString()) { Exception = cause, TimeStamp = e.Timestamp };
            info.Properties["Thread"] = e.Thread?.ManagedThreadId;
            logger.Log(info);
        }
    }
}
