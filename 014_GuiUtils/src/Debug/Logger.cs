using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace GuiUtils.Debug
{
    /// <summary>
    /// Application logger: a trace source that keeps its messages in memory while SaveLog is on,
    /// so that they can be written to a file later. Instance is the application log, Player the
    /// log of the UI-test player.
    /// </summary>
    public class Logger
    {
        private static Logger _instance;
        private static Logger _player;
        private readonly TraceSource _source;
        private readonly List<string> _messages = new List<string>();
        private readonly object _lock = new object();

        private Logger(string name)
        {
            _source = new TraceSource(name, SourceLevels.All);
        }

        public static Logger Instance => _instance ?? (_instance = new Logger("GuiElements"));

        public static Logger Player => _player ?? (_player = new Logger("Player"));

        /// <summary>
        /// While set, messages are also kept in memory for WriteLogToFile; clearing it drops them.
        /// </summary>
        public bool SaveLog
        {
            get => _saveLog;
            set
            {
                _saveLog = value;
                if (!value)
                    lock (_lock)
                        _messages.Clear();
            }
        }
        private bool _saveLog;

        public TraceListenerCollection Listeners => _source.Listeners;

        public SourceSwitch Switch
        {
            get => _source.Switch;
            set => _source.Switch = value;
        }

        public void Log(TraceEventType eventType, string message)
        {
            _source.TraceEvent(eventType, 0, message);
            _source.Flush();
            if (SaveLog)
                lock (_lock)
                    _messages.Add($"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} {eventType}: {message}");
        }

        /// <summary>
        /// Appends the kept messages to the file.
        /// </summary>
        public void WriteLogToFile(string path)
        {
            lock (_lock)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
                File.AppendAllLines(path, _messages);
            }
        }
    }
}
