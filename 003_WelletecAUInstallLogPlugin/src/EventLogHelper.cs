/*
 * Watches the Windows Application event log for MsiInstaller entries and reacts when an
 * installation error is followed by a matching informational entry. It waits, then finds the
 * temp-folder MSI*.LOG file whose lifetime covers that entry, and parses the product from it. On
 * the UI dispatcher it shows the report windows and inserts the product into the parent control's
 * collection. The handler keeps the error/end entries and flags between calls, guarded by a lock.
 * ParentControl must be set before such a sequence completes. A separate static method exports the
 * Application and System logs for a recording window to .evtx files.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.Eventing.Reader;
using System.Diagnostics;
using System.Threading;
using System.Windows;
using System.Windows.Forms;
using System.IO;
using System.Linq;
using Welletec.AU.InstallLogPlugin.SdControls;
using System.Windows.Threading;

namespace Welletec.AU.InstallLogPlugin
{
    class EventLogHelper : IDisposable
    {
        /// <summary>
        /// Dereferenced by PrepareWindow and CollectInformation, so it must be assigned before the
        /// first failure sequence is handled.
        /// </summary>
        public InstallLogMainControl ParentControl;
        EventLog log;
        /// <summary>
        /// Latest TimeGenerated of an entry with InstanceId 1040; the handler drops entries
        /// generated before it.
        /// </summary>
        DateTime lastTimeGenerated = DateTime.MinValue;
        private readonly object locker = new object();
        /// <summary>
        /// Argument objects created without parameters have a null Entry, which the handler's
        /// eventError.Entry null check relies on after a reset.
        /// </summary>
        private EntryWrittenEventArgs eventStart = new EntryWrittenEventArgs();
        private EntryWrittenEventArgs eventError = new EntryWrittenEventArgs();
        private EntryWrittenEventArgs eventEnd = new EntryWrittenEventArgs();
        /// <summary>
        /// Set by the handler as the error and end entries arrive; ResetEvent clears all three.
        /// </summary>
        bool isStartEvent;
        bool isErrorEvent;
        bool isEndEvent;
        List<long> successEventId = new List<long>() { 11707, 11724, 11728, 1042 };
        /// <summary>
        /// Only this list is consulted by the handler, to recognise the informational entry that
        /// closes a failure sequence.
        /// </summary>
        List<long> failEventId = new List<long>() { 11708, 11725, 11728, 1042 };

        public EventLogHelper()
        {
            log = new EventLog("Application");
            log.EntryWritten += new EntryWrittenEventHandler(log_EntryWritten);
            // Enabled after subscribing, so every new Application log entry raises
            // log_EntryWritten.
            log.EnableRaisingEvents = true;
        }

        public void Dispose()
        {
            log.EntryWritten -= new EntryWrittenEventHandler(log_EntryWritten);
            log.Dispose();
            log = null;
        }

        /// <summary>
        /// Each bound is widened by one minute and converted to UTC for the SystemTime filter.
        /// Example: a StartRecording of 10:15:30 local at UTC+3 becomes 07:14:30 UTC, giving the
        /// lower bound ...T07:14:30.000Z.
        /// </summary>
        public static void CollectEventLogs(ProductLogFile product, DirectoryInfo logTempDir)
        {
            using (EventLogSession session = new EventLogSession())
            {
                DateTime start = product.StartRecording.AddMinutes(-1).ToUniversalTime();
                DateTime end = product.EndRecording.AddMinutes(1).ToUniversalTime();
                string dateStart = start.Date.ToString("yyyy-MM-dd");
                string timeStart = start.TimeOfDay.ToString();
                string dateEnd = end.Date.ToString("yyyy-MM-dd");
                string timeEnd = end.TimeOfDay.ToString();

                // The comparison operators are written as &gt; and &lt; because the XPath sits
                // inside XML.
                string queryText = "<QueryList><Query Id=\"0\" Path=\"Application\"><Select Path=\"Application\">*[System[TimeCreated[@SystemTime&gt;='" + dateStart + "T" + timeStart + ".000Z' and @SystemTime&lt;='" + dateEnd + "T" + timeEnd + ".999Z']]]</Select></Query></QueryList>";

                session.ExportLog("Application",
                    PathType.LogName,
                    queryText, Path.Combine(logTempDir.FullName, "Application.evtx"));

                queryText = "<QueryList><Query Id=\"0\" Path=\"System\"><Select Path=\"System\">*[System[TimeCreated[@SystemTime&gt;='" + dateStart + "T" + timeStart + ".000Z' and @SystemTime&lt;='" + dateEnd + "T" + timeEnd + ".999Z']]]</Select></Query></QueryList>";

                session.ExportLog("System",
                    PathType.LogName,
                    queryText, Path.Combine(logTempDir.FullName, "System.evtx"));
                // BaseUtcOffset excludes any daylight-saving adjustment, so this records the
                // zone's standard offset next to the UTC-filtered logs.
                File.WriteAllText(Path.Combine(logTempDir.FullName, "TimeZone.info"), TimeZoneInfo.Local.BaseUtcOffset.ToString());
            }
        }

        private void ResetEvent()
        {
            eventStart = new EntryWrittenEventArgs();
            eventError = new EntryWrittenEventArgs();
            eventEnd = new EntryWrittenEventArgs();

            isStartEvent = false;
            isErrorEvent = false;
            isEndEvent = false;
        }

        /// <summary>
        /// Runs on the UI thread via the dispatcher. In a non-interactive session the report is
        /// still prepared but no window is shown, and IsSent is read straight from the window.
        /// </summary>
        private void PrepareWindow(ProductLogFile selectedProduct, bool userInteractive)
        {
            ReportWindow reportWindow = new ReportWindow(selectedProduct);
            // The timer is static, so each call adds another Tick handler that closes its own
            // window.
            timer.Tick += new EventHandler((e, f) => { reportWindow.Close(); });
            reportWindow.PreparingOfReport(selectedProduct);

            SuccessWindow successWindow = new SuccessWindow(selectedProduct);
            if (userInteractive)
            {
                // 1800000 ms is 30 minutes before the report window is closed by the timer.
                timer.Interval = 1800000;
                timer.Start();
                //костыль для КОМПАС-3D Study
                if (selectedProduct.ProductFamily == "КОМПАС-3D Study")
                {
                    reportWindow.MinHeight = 400;
                    reportWindow.Height = 400;
                }
                reportWindow.ShowDialog();
                selectedProduct.IsSent = reportWindow.reportSentSuccess;
                if (!String.IsNullOrEmpty(successWindow.RecomendationText))
                {
                    successWindow.ShowDialog();
                }
                if (!timer.Enabled)
                    reportWindow.Close();
            }
            selectedProduct.IsSent = reportWindow.reportSentSuccess;
            selectedProduct.IsAutoColl = true;
            if (selectedProduct.IsSent)
            {
                ParentControl.ShowMessage("Отправка журнала", "Успешно", TimeSpan.FromSeconds(10), PluginConnector.ToastNotificationType.Information);
            }
        }

        /// <summary>
        /// Shared by all instances and never cleared of handlers.
        /// </summary>
        static System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
        private async void CollectInformation(EntryWrittenEventArgs e)
        {
            var searchInfo = new SearchInfoProduct();
            string fileWIthMsiLog = null;
            var userInteractive = Environment.UserInteractive;
            var eventTimeWritten = e.Entry.TimeWritten;
            ProductLogFile certainLog = new ProductLogFile();
            ObservableCollection<ProductLogFile> ProductCollection = new ObservableCollection<ProductLogFile>();
            // Candidates are temp-folder MSI*.LOG files last written on the event's day and month,
            // newest first.
            var orederedFiles = Directory.GetFiles(Path.GetTempPath(), "MSI*.LOG", SearchOption.TopDirectoryOnly).Where(path => File.GetLastWriteTime(path).Day == eventTimeWritten.Day && File.GetLastWriteTime(path).Month == eventTimeWritten.Month).OrderByDescending(f => File.GetLastWriteTime(f)).ToList();
            foreach (var file in orederedFiles)
            {
                DateTime fileCreationTime = File.GetCreationTime(file);
                DateTime fileLastWriteTime = File.GetLastWriteTime(file);
                // The first file whose creation-to-last-write span contains the event time is
                // taken as the log that was open when the entry was written.
                if (fileLastWriteTime >= eventTimeWritten && fileCreationTime <= eventTimeWritten)
                {
                    fileWIthMsiLog = file;
                    break;
                }
            }
            if (!string.IsNullOrWhiteSpace(fileWIthMsiLog))
            {
                await searchInfo.ProductDefinition(fileWIthMsiLog, "-", ProductCollection, true);
            }
            if (ProductCollection.Count > 0)
            {
                // Only the first parsed product is used.
                certainLog = ProductCollection[0];
                certainLog.IsAutoColl = true;
                ParentControl.ShowMessage($"Ошибка при инсталляции {certainLog.Name}", "Идёт сбор информации", TimeSpan.FromSeconds(10), PluginConnector.ToastNotificationType.Warning);
                // Windows and ParentControl's collection are UI objects, so the work is marshalled
                // to the application dispatcher at Input priority.
                await System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Input, new Action(() =>
                {
                    PrepareWindow(certainLog, userInteractive);
                    // The insertion index is computed over the whole collection, and the product
                    // is inserted and serialized only if it is not already present.
                    var newIndex = SearchInfoProduct.BinarySearch(ParentControl.ProductCollection, certainLog, 0, ParentControl.ProductCollection.Count);
                    if (ParentControl.ProductCollection.IndexOf(certainLog) == -1)
                    {
                        ParentControl.ProductCollection.Insert(newIndex, certainLog);
                        ParentControl.TrySerializeCollection(true);
                    }
                }));
            }
        }

        private void log_EntryWritten(object sender, EntryWrittenEventArgs e)
        
        {
            // Serializes concurrent EntryWritten callbacks, because they read and update the
            // shared event state.
            Monitor.Enter(locker);
            try
            {
                if (e.Entry.Source.Equals("MsiInstaller"))
                {
                    // Only entries generated on today's local date are considered.
                    if (e.Entry.TimeGenerated.Date == DateTime.Now.Date)
                    {
                        // Older entries are discarded. An entry with InstanceId 1040 moves the
                        // watermark forward.
                        if (e.Entry.TimeGenerated < lastTimeGenerated)
                            return;
                        else if (e.Entry.InstanceId == 1040)
                            lastTimeGenerated = e.Entry.TimeGenerated;
                        // Any MsiInstaller error replaces the stored error, so the latest error is
                        // the one a later end entry is compared with.
                        if (e.Entry.EntryType == EventLogEntryType.Error && e.Entry.Source.Equals("MsiInstaller"))
                        {
                            eventError = e;
                            isErrorEvent = true;
                        }
                        // An informational entry with an id from failEventId that is generated
                        // after the stored error completes the sequence.
                        if (eventError.Entry != null && failEventId.Contains(e.Entry.InstanceId) && e.Entry.TimeGenerated > eventError.Entry.TimeGenerated && e.Entry.EntryType == EventLogEntryType.Information)
                        {
                            eventEnd = e;
                            isEndEvent = true;
                        }
                        if (!isErrorEvent && isEndEvent)
                            ResetEvent();
                        // State is reset before collecting so the next failure starts fresh.
                        // Example: an error at 12:00:05 and an 11708 entry at 12:00:07 trigger
                        // collection about 5 seconds later, using 12:00:07 to find the MSI log.
                        if (isEndEvent 
                            && isErrorEvent)
                        {
                            //ожидаем записи логов
                            Thread.Sleep(5000);
                            ResetEvent();
                            CollectInformation(e);
                        }
                    }
                }
            }
            finally
            {
                // Released in finally so the early return also frees the lock.
                Monitor.Exit(locker);
            }
        }
    }
}
