// Stand-in for System.Diagnostics.Eventing.Reader.EventLogSession (Windows only): exports the
// entries of a stand-in log (see EventLog.cs) as text, filtered as the query asks by provider
// name, level (1 critical, 2 error) and age in milliseconds.
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace System.Diagnostics.Eventing.Reader
{
    public enum PathType
    {
        LogName = 1,
        FilePath = 2
    }

    public class EventLogSession : IDisposable
    {
        public void ExportLog(string path, PathType pathType, string query, string targetFilePath)
        {
            string[] providers = Regex.Matches(query ?? "", "@Name='([^']+)'").Select(m => m.Groups[1].Value).ToArray();
            bool errorsOnly = Regex.IsMatch(query ?? "", @"Level=[12]\b");
            Match age = Regex.Match(query ?? "", @"timediff\(@SystemTime\)\s*(?:&lt;|<)=\s*(\d+)");

            string dir = EventLog.LogDirectory(path);
            var entries = (Directory.Exists(dir) ? Directory.GetFiles(dir, "*.evt").OrderBy(f => f) : Enumerable.Empty<string>())
                .Select(EventLogEntry.Read)
                .Where(e => providers.Length == 0 || providers.Contains(e.Source))
                .Where(e => !errorsOnly || e.EntryType == EventLogEntryType.Error)
                .Where(e => !age.Success || (DateTime.Now - e.TimeGenerated).TotalMilliseconds <= double.Parse(age.Groups[1].Value));

            File.WriteAllLines(targetFilePath, entries.Select(e => $"{e.TimeGenerated:o}\t{e.EntryType}\t{e.Source}\t{e.InstanceId}\t{e.Message.Replace("\r\n", " | ")}"));
        }

        public void Dispose()
        {
        }
    }
}
