using System;
using System.Data;
using System.Data.SQLite;
using System.IO;
using Welletec.AU.DiagnosticNotificationPlugin;
using Welletec.AU.DiagnosticNotificationPlugin.Properties;
using Welletec.AU.DiagnosticNotificationPlugin.ViewModels;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Welletec.AU.DiagnosticNotificationPlugin.Tests
{
    /// <summary>
    /// The plug-in's report journal (SQLite under %LocalAppData%\Welletec.AU.MetaData) on a temporary
    /// folder, driven with the same statements and parameters as DiagnosticNotificationViewModel.
    /// </summary>
    public class ReportJournalTests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "au-journal-" + Guid.NewGuid().ToString("N"));
        private readonly string oldDataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");

        public ReportJournalTests()
        {
            // LocalApplicationData follows XDG_DATA_HOME here; the host creates the MetaData folder.
            // (GetFolderPath gives "" for a folder that does not exist yet.)
            Directory.CreateDirectory(root);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", root);
            Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Welletec.AU.MetaData"));
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", oldDataHome);
            SQLiteConnection.ClearAllPools();
            try { Directory.Delete(root, true); } catch { }
        }

        // DiagnosticReportContainer.ErrorID of a report without a known error (an int, not a literal 0,
        // which C# would take for a DbType).
        private static readonly int NoError = 0;

        // As DiagnosticNotificationViewModel.AddReport.
        private static void Add(DiagnosticSQLiteEngine engine, DateTime time, string path, DiagnosticCollectionType collection, bool collected)
        {
            engine.ExecuteNonQuery(Resources.ReportTable_Insert,
                new SQLiteParameter("@collectiontype", collection),
                new SQLiteParameter("@servertype", DiagnosticServerType.Ftp),
                new SQLiteParameter("@reportdatetime", time),
                new SQLiteParameter("@path", path),
                new SQLiteParameter("@errorid", NoError),
                new SQLiteParameter("@sentflag", false),
                new SQLiteParameter("@result", collected),
                new SQLiteParameter("@processname", "kStudy"),
                new SQLiteParameter("@info", "Сбой"),
                new SQLiteParameter("isdeleted", false));
        }

        // As DiagnosticNotificationViewModel.ReadDatabaseReports.
        private static DataTable Read(DiagnosticSQLiteEngine engine, int limit)
        {
            return engine.ExecuteReader(Resources.ReportTable_SelectAll,
                new SQLiteParameter("@limitsize", limit),
                new SQLiteParameter("@endreportdatetime", DateTime.Today),
                new SQLiteParameter("@startreportdatetime", DateTime.Today.AddMonths(-1)));
        }

        [Fact]
        public void Journal_AddsReadsMarksSentAndRemovesReports()
        {
            var engine = new DiagnosticSQLiteEngine();
            // The table scripts run at every start: a second engine on the same file must work.
            engine = new DiagnosticSQLiteEngine();
            DateTime t = DateTime.Now.Date.AddHours(1).AddMilliseconds(678);
            Add(engine, t.AddMinutes(-2), "/r/1", DiagnosticCollectionType.Automatic, true);
            Add(engine, t.AddMinutes(-1), "/r/2", DiagnosticCollectionType.Manual, true);
            Add(engine, t, "/r/3", DiagnosticCollectionType.Manual, false);
            Add(engine, t.AddMonths(-2), "/r/old", DiagnosticCollectionType.Manual, true);

            DataTable limited = Read(engine, 2);
            Assert.Equal(2, limited.Rows.Count);
            Assert.Equal("/r/3", limited.Rows[0]["Path"].ToString());
            Assert.Equal(0, int.Parse(limited.Rows[0]["Result"].ToString()));
            Assert.Equal(DiagnosticCollectionType.Manual, (DiagnosticCollectionType)Enum.Parse(typeof(DiagnosticCollectionType), limited.Rows[0]["CollectionType"].ToString()));
            Assert.Equal(3, Read(engine, -1).Rows.Count);

            // UpdateReportSentFlag (values from a report container, as the view model passes them)
            DiagnosticCollectionType collection = DiagnosticCollectionType.Manual;
            DiagnosticServerType server = DiagnosticServerType.Ftp;
            engine.ExecuteNonQuery(Resources.ReportTable_UpdateSentFlag,
                new SQLiteParameter("@sentflag", true),
                new SQLiteParameter("@sendingdatetime", t),
                new SQLiteParameter("@collectiontype", (int)collection),
                new SQLiteParameter("@servertype", (int)server),
                new SQLiteParameter("@path", "/r/2"),
                new SQLiteParameter("@result", true),
                new SQLiteParameter("@processname", "kStudy"),
                new SQLiteParameter("@info", "Сбой"));
            DataTable all = Read(engine, -1);
            Assert.Equal(1, int.Parse(all.Rows[1]["SentFlag"].ToString()));
            Assert.Equal(0, int.Parse(all.Rows[0]["SentFlag"].ToString()));

            // RemoveReport gets the time as ReadDatabaseReports left it: cut to the second.
            DateTime read = DateTime.Parse(all.Rows[0]["ReportDateTime"].ToString());
            read = new DateTime(read.Year, read.Month, read.Day, read.Hour, read.Minute, read.Second, 0);
            int removed = engine.ExecuteNonQuery(Resources.ReportTable_Remove,
                new SQLiteParameter("@isdeleted", true),
                new SQLiteParameter("@path", "/r/3"),
                new SQLiteParameter("@processname", "kStudy"),
                new SQLiteParameter("@info", "Сбой"),
                new SQLiteParameter("@reportdatetime", read));
            Assert.Equal(1, removed);
            DataTable left = Read(engine, -1);
            Assert.Equal(2, left.Rows.Count);
            Assert.Equal("/r/2", left.Rows[0]["Path"].ToString());
        }

        [Fact]
        public void ErrorLookup_MatchesCrashTextByRegexpAndGivesItsSolution()
        {
            var engine = new DiagnosticSQLiteEngine();
            // As SendReportDispatcher: the event-log text of the crash against the error patterns.
            object id = engine.ExecuteScalar(Resources.ErrorTable_SelectErrorID,
                new SQLiteParameter[] { new SQLiteParameter("@errormsg", "Application: kStudy.exe\r\nException Info: System.OutOfMemoryException\r\n   at X.Y()") });
            Assert.NotNull(id);
            Assert.Null(engine.ExecuteScalar(Resources.ErrorTable_SelectErrorID,
                new SQLiteParameter[] { new SQLiteParameter("@errormsg", "Exception Info: System.InvalidOperationException") }));

            // As DiagnosticReportContainer.ErrorID: 0 message, 1 header, 2 link.
            DataTable message = engine.ExecuteReader(Resources.MessageAndErrorTables_SelectMessage, new SQLiteParameter("@errorid", int.Parse(id.ToString())));
            Assert.Single(message.Rows);
            Assert.Contains("памяти", message.Rows[0].ItemArray[0].ToString());
            Assert.StartsWith("https://", message.Rows[0].ItemArray[2].ToString());
        }
    }
}
