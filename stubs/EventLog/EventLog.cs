// Stand-in for the Windows event log (System.Diagnostics.EventLog), which exists only on Windows.
// Each log is a folder under EventLog.StoreDirectory (EVENTLOG_STANDIN_DIR, or eventlog-standin in
// the temp folder); each entry is one "*.evt" text file: source, entry type, event id, then one
// replacement string per line. A watching EventLog raises EntryWritten for every new file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace System.Diagnostics
{
    public enum EventLogEntryType
    {
        Error = 1,
        Warning = 2,
        Information = 4,
        SuccessAudit = 8,
        FailureAudit = 16
    }

    public class EventLogEntry
    {
        public string Source { get; internal set; }
        public string Message { get; internal set; }
        public EventLogEntryType EntryType { get; internal set; }
        public long InstanceId { get; internal set; }
        public DateTime TimeGenerated { get; internal set; }
        public string[] ReplacementStrings { get; internal set; }

        /// <summary>
        /// Reads an entry file. Without a message table, the message lists the replacement
        /// strings, as Windows does for a source whose message file is missing.
        /// </summary>
        internal static EventLogEntry Read(string file)
        {
            string[] lines = File.ReadAllLines(file);
            string[] strings = lines.Skip(3).ToArray();
            return new EventLogEntry
            {
                Source = lines[0],
                EntryType = Enum.Parse<EventLogEntryType>(lines[1], true),
                InstanceId = long.Parse(lines[2]),
                TimeGenerated = File.GetLastWriteTime(file),
                ReplacementStrings = strings,
                Message = $"The description for Event ID {lines[2]} from source {lines[0]} cannot be found. " +
                          $"The following information was included with the event:\r\n{string.Join("\r\n", strings)}"
            };
        }
    }

    public class EventInstance
    {
        public long InstanceId { get; set; }
        public int CategoryId { get; set; }
        public EventLogEntryType EntryType { get; set; }

        public EventInstance(long instanceId, int categoryId, EventLogEntryType entryType)
        {
            InstanceId = instanceId;
            CategoryId = categoryId;
            EntryType = entryType;
        }
    }

    public class EntryWrittenEventArgs : EventArgs
    {
        public EventLogEntry Entry { get; }

        public EntryWrittenEventArgs(EventLogEntry entry)
        {
            Entry = entry;
        }
    }

    public delegate void EntryWrittenEventHandler(object sender, EntryWrittenEventArgs e);

    public class EventLog : IDisposable
    {
        public static string StoreDirectory = Environment.GetEnvironmentVariable("EVENTLOG_STANDIN_DIR") ??
                                              Path.Combine(Path.GetTempPath(), "eventlog-standin");

        private readonly HashSet<string> seen = new HashSet<string>();
        private Timer poll;

        public string Log { get; }

        public event EntryWrittenEventHandler EntryWritten;

        public EventLog(string logName)
        {
            Log = logName;
        }

        internal static string LogDirectory(string logName) => Path.Combine(StoreDirectory, logName);

        public bool EnableRaisingEvents
        {
            get => poll != null;
            set
            {
                if (value == (poll != null))
                    return;
                if (value)
                {
                    Directory.CreateDirectory(LogDirectory(Log));
                    seen.UnionWith(Directory.GetFiles(LogDirectory(Log), "*.evt"));
                    poll = new Timer(_ => Poll(), null, 200, 200);
                }
                else
                {
                    poll.Dispose();
                    poll = null;
                }
            }
        }

        private void Poll()
        {
            if (!Monitor.TryEnter(seen))
                return;
            try
            {
                var entries = new List<EventLogEntry>();
                try
                {
                    foreach (string file in Directory.GetFiles(LogDirectory(Log), "*.evt").OrderBy(f => f))
                    {
                        if (seen.Add(file))
                            entries.Add(EventLogEntry.Read(file));
                    }
                }
                catch (IOException e) when (e is DirectoryNotFoundException || e is FileNotFoundException)
                {
                    // The log folder or an entry file was removed: no new entry from it this round.
                }
                foreach (EventLogEntry entry in entries)
                    EntryWritten?.Invoke(this, new EntryWrittenEventArgs(entry));
            }
            finally
            {
                Monitor.Exit(seen);
            }
        }

        /// <summary>
        /// Writes an entry to the Application log, the values becoming its replacement strings.
        /// </summary>
        public static void WriteEvent(string source, EventInstance instance, params object[] values)
        {
            string dir = LogDirectory("Application");
            Directory.CreateDirectory(dir);
            string temp = Path.Combine(dir, Guid.NewGuid().ToString("N") + ".tmp");
            File.WriteAllLines(temp, new[] { source, instance.EntryType.ToString(), instance.InstanceId.ToString() }
                                     .Concat(values.Select(v => Convert.ToString(v))));
            File.Move(temp, Path.Combine(dir, DateTime.UtcNow.Ticks.ToString("D20") + "-" + Path.GetFileNameWithoutExtension(temp) + ".evt"));
        }

        public void Dispose()
        {
            EnableRaisingEvents = false;
        }
    }
}
