/*
 * Builds a diagnostic report for one monitored process inside an Akka actor. The constructor finds
 * the process owner's temp and roaming AppData folders through WMI. A Go message then runs
 * CreateReport synchronously and stops the actor, and a Break message scheduled 35 minutes after
 * start stops it if no Go came first. CreateReport fills a temp folder in a fixed order: event
 * logs and system info on the first report only, then the virtual CollectLogs, CollectDumps and
 * CollectOtherData hooks that subclasses override. Automatic runs then zip the data into a
 * timestamped report folder, send it and delete the temp folder; requested runs skip dumps and
 * zipping and hand the temp folder to the event watcher instead.
 */
using System;
using System.Diagnostics.Eventing.Reader;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security;
using System.Security.Principal;
using System.Management;
using Akka.Actor;
using Welletec.GARVANEX.DiagnosticService.Common;
using Welletec.GARVANEX.SystemDiagnostic;

namespace Welletec.GARVANEX.DiagnosticService
{
    /// <summary>
    /// Message that starts report creation; the receiving actor runs CreateReport with these fields
    /// and then stops itself.
    /// </summary>
    public class Go
    {
        /// <summary>
        /// When true the run was asked for rather than caused by an error: there is no notification
        /// balloon, no dumps and no zipping, and the temp folder is passed on instead of deleted.
        /// </summary>
        public bool IsUponRequest = false;

        /// <summary>
        /// индикатор первого формирования рапорта - true = первое формировнаие рапорта
        /// </summary>
        public bool IsOnce = true;

        /// <summary>
        /// если у процесса инициированы несколько событий ошибки - то у всех них сборка рапорта происходит в одну и туже папку, 
        /// дабы избежать сбора одной и той же инфы несоклько раз
        /// </summary>
        public String TempDirName = "";
        /// <summary>
        /// Passed unchanged to SendReport on automatic runs or to CreatorCompleted on requested
        /// ones; null when not set.
        /// </summary>
        public string ErrorInformation = null;
    }

    public class TimingGo
    {
    }

    /// <summary>
    /// Stops the creator actor; PreStart schedules one to arrive 35 minutes after the actor starts.
    /// </summary>
    public class Break
    {
    }

    public class DiagnosticReportCreatorBase : ReceiveActor
    {
        /// <summary>
        /// Identity of the monitored process, set once by the constructor; -1 and the empty strings
        /// are only the values before it runs.
        /// </summary>
        public int ProcessId = -1;
        public string ProcessName = "";
        public string DisplayName = "";
        /// <summary>
        /// Owner's account and domain as returned by WMI GetOwner; they stay empty if the lookup
        /// failed, and CollectSDInfo uses them to build the impersonated identity.
        /// </summary>
        private string UserName = "";
        private string UserDomain = "";
        /// <summary>
        /// Owner's TEMP folder, or the service's own temp folder when the owner's could not be
        /// read; subclasses read their logs from here.
        /// </summary>
        public DirectoryInfo UserTempPath;
        /// <summary>
        /// Owner's profile path plus AppData\Roaming; if no profile was found the profile part is
        /// empty and this is just the relative path AppData\Roaming.
        /// </summary>
        public DirectoryInfo UserAppdataPath;
        /// <summary>
        /// Empty until CompressReport creates the timestamped folder; subclass zips are written
        /// into it and SendReport points at it.
        /// </summary>
        public string CurrentReportDir = "";
        /// <summary>
        /// Set at the start of the first CreateReport and never cleared, so a later call on the
        /// same actor only logs and returns.
        /// </summary>
        private bool IsRunning;
        /// <summary>
        /// Becomes true when CollectSDInfo finishes or when CreateReport fails, and lets the wait
        /// in CreateReport's finally block end.
        /// </summary>
        private bool IsSDInfoComplete = false;
        /// <summary>
        /// Handle of the scheduled Break, kept so PostStop can cancel it.
        /// </summary>
        private ICancelable RegisterTaskBreak;
        public DirectoryInfo TempDir;       //директория во временном каталоге, у каждого файла ошибки своя, т.е. несколько кадле событий AE.exe - создадут несклько таких дирректорий
        public DirectoryInfo ReportDir;

        /// <summary>
        /// GetProcessOwner runs here, before any message is handled, so UserTempPath and
        /// UserAppdataPath are ready when CreateReport needs them. The Go handler stops the actor
        /// even when CreateReport returned early, so each actor makes at most one report.
        /// </summary>
        public DiagnosticReportCreatorBase(int ProcessId, string ProcessName, string DisplayName)
        {
            this.ProcessId = ProcessId;
            this.ProcessName = ProcessName;
            this.DisplayName = DisplayName;
            DiagnosticServiceSystem.Logger.Info(string.Format("Current Process: {0}, {1}, {2}", ProcessId, ProcessName, DisplayName));
            GetProcessOwner(ProcessId);
            Receive<Go>(g =>
            {
                CreateReport(g.IsUponRequest, g.IsOnce, g.TempDirName, g.ErrorInformation);
                Context.Stop(Self);
            });

            Receive<Break>(b =>
            {
                Context.Stop(Self);
            });
        }

        /// <summary>
        /// Akka handles one message at a time, so a Break that arrives while Go is being handled
        /// waits until CreateReport returns; the 35-minute limit only ends an actor that never got
        /// a Go.
        /// </summary>
        protected override void PreStart() =>
            RegisterTaskBreak = Context.System.Scheduler.ScheduleTellOnceCancelable(TimeSpan.FromMinutes(35), Context.Self, new Break(), ActorRefs.NoSender);

        /// <summary>
        /// Cancelling keeps the pending Break from being delivered after the actor has already
        /// stopped.
        /// </summary>
        protected override void PostStop() =>
            RegisterTaskBreak.Cancel();

        /// <summary>
        /// Runs the whole collection on the actor's thread, blocking it for the five-second pause
        /// plus any dump and file waits. The steps run in a fixed order, so the later hooks and
        /// CompressReport find the Windows and SDInfo folders already in TempDir.
        /// </summary>
        public void CreateReport(bool IsUponRequest, bool IsOnce, string TempDirName, string ErrorInformation = null)
        {
            if (IsRunning)
            {
                DiagnosticServiceSystem.Logger.Info("CreateReport: Создание рапорта уже запущено");
                return;
            }
            DiagnosticServiceSystem.Logger.Info("CreateReport: Начало создание рапорта");

            // Only automatic runs show a balloon, sent to the notification dispatcher on the local
            // client port, telling the user that data is being collected.
            if (!IsUponRequest)
            {
                AkkaExtensions.SendMessageWithLogging(DiagnosticServiceSystem.actorSystem, $"akka.tcp://NotificationSystem@localhost:{DiagnosticServiceSystem.CurrentClientPort}/user/NotificationSupervisor/NotificationDispatcher", new ShowBalloonMessage
                {
                    Header = "Ошибка приложения" + "\r\n" + DisplayName,
                    Message = "Идет сбор диагностических данных " + ProcessName + ".exe",
                    Icon = 3,
                    IsServiceDone = false
                }, DiagnosticServiceSystem.Logger);

            }

            // An empty TempDirName gives a new randomly named folder under the service's temp
            // path; a given name reuses that folder, which may already hold data from an earlier
            // report.
            TempDir = new DirectoryInfo(string.IsNullOrEmpty(TempDirName) ? Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()) : TempDirName);
            if (!TempDir.Exists)
            {
                TempDir.Create();
            }
            // Reports go to WELLETEC\ApplicationCrashReports under the common application data
            // folder, which all users share.
            ReportDir = new DirectoryInfo(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),"WELLETEC", "ApplicationCrashReports"));
            if (!ReportDir.Exists)
            {
                ReportDir.Create();
            }

            try
            {
                IsRunning = true;
                System.Threading.Thread.Sleep(5000);
                // Event logs and system info are gathered only when IsOnce is true; later reports
                // into the same temp folder skip them.
                if (IsOnce)
                {
                    // A failed export must not skip CollectSDInfo, which sets the flag the
                    // finally block waits for.
                    try
                    {
                        CollectEventLogs();
                    }
                    catch (Exception ex)
                    {
                        DiagnosticServiceSystem.Logger.Error("Ошибка экспорта журналов: " + ex.Message + "\n\r" + ex.StackTrace);
                    }
                    CollectSDInfo();                    
                }
                // The hooks run in this order: logs, dumps (automatic runs only), then other data;
                // each subclass fills only the ones it overrides.
                CollectLogs();
                if (!IsUponRequest)
                {
                    CollectDumps();
                }
                CollectOtherData();
                // A requested run returns here without zipping or sending; the finally block still
                // runs and passes TempDir on to the event watcher.
                if (!IsUponRequest)
                {
                    CompressReport();
                }
                else
                {
                    return;
                }
                // CompressReport has just set CurrentReportDir, so the sent report points at the
                // folder holding the zips.
                DiagnosticEventWatcher.SendReport(CurrentReportDir, DisplayName ?? "", ProcessName ?? "", "При работе приложения " + ProcessName + ".exe возник сбой.", IsUponRequest, ErrorInformation);
            }
            catch (Exception ex)
            {
                DiagnosticServiceSystem.Logger.Error("Ошибка создания архива диагностики: " + ex.Message + "\n\r" + ex.StackTrace);
                // Marks SD info as done so the wait loop in finally cannot spin forever when the
                // failure came before or inside CollectSDInfo.
                IsSDInfoComplete = true;
            }
            finally
            {
                // Any exception from deletion or from sending is dropped here and never leaves
                // CreateReport.
                try
                {
                    if (!IsUponRequest)
                    {
                        // SD info is written into TempDir, so deletion waits for CollectSDInfo to
                        // set the flag, checking once a second; only a first report (IsOnce) runs it.
                        while (IsOnce && !IsSDInfoComplete)
                            System.Threading.Thread.Sleep(1000);
                        // Removes the temp folder and everything in it once its contents have been
                        // zipped into the report folder.
                        TempDir.Delete(true);
                    } 
                    else
                    { 
                        // The temp folder is kept and sent as ReportDir in CreatorCompleted, so
                        // its contents stay on disk after this actor stops.
                        AkkaExtensions.SendMessageWithLogging(DiagnosticServiceSystem.actorSystem, "/user/DiagnosticSupervisor/DiagnosticEventWatcher", new CreatorCompleted { ReportDir = TempDir, UserAppdataPath = UserAppdataPath, IsUponRequest = IsUponRequest, ErrorInformation = ErrorInformation }, DiagnosticServiceSystem.Logger);
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Makes a value usable inside a single-quoted WQL string: each backslash is doubled and
        /// each single quote gets a backslash before it, so a'b\c becomes a\'b\\c; null gives an
        /// empty string.
        /// </summary>
        private static string EscapeWql(string value)
        {
            return value == null ? "" : value.Replace("\\", "\\\\").Replace("'", "\\'");
        }

        /// <summary>
        /// Runs three WMI queries. Win32_Process by ID gives the owner's name and domain,
        /// Win32_UserProfile by the owner's SID gives the profile's LocalPath, and
        /// Win32_Environment for that user gives the TEMP variable. Any failure along the way is
        /// swallowed, and the fallbacks after the try still set both paths.
        /// </summary>
        public void GetProcessOwner(int processId)
        {
            String UserPath = "";
            String TempPath = "";
            try
            {
                SelectQuery sq = new SelectQuery(string.Format("Select * From Win32_Process Where ProcessID = {0}", processId));
                ManagementObjectSearcher searcher = new ManagementObjectSearcher(sq);
                ManagementObjectCollection moc = searcher.Get();
                foreach (ManagementObject mo in moc)
                {
                    string[] name = new string[] { string.Empty, string.Empty };
                    string[] sidArray = new string[] { string.Empty };
                    // GetOwner puts the user name at index 0 and the domain at index 1; a return
                    // value of 0 means success, and any other value leaves the user and profile
                    // unset.
                    int err = Convert.ToInt32(mo.InvokeMethod("GetOwner", name));
                    Convert.ToInt32(mo.InvokeMethod("GetOwnerSid", sidArray));
                    if (err == 0)
                    {
                        UserName = name[0];
                        UserDomain = name[1];
                        // The account is turned into its SID because Win32_UserProfile is looked
                        // up by SID, not by name.
                        var sid = (SecurityIdentifier)new NTAccount(name[1], name[0]).Translate(typeof(SecurityIdentifier));
                        SelectQuery sq2 = new SelectQuery(@"Select * From Win32_UserProfile Where SID = '" + EscapeWql(sid.Value) + "'");
                        ManagementObjectSearcher searcher2 = new ManagementObjectSearcher(sq2);
                        foreach (ManagementObject mo2 in searcher2.Get())
                        {
                            foreach (PropertyData pr in mo2.Properties)
                            {
                                if (pr.Name.Equals("LocalPath", StringComparison.InvariantCultureIgnoreCase))
                                {
                                    UserPath = pr.Value.ToString();
                                }
                            }
                        }
                        SelectQuery sq3 = new SelectQuery(@"Select * From Win32_Environment Where UserName = '" + EscapeWql(name[1]) + @"\\" + EscapeWql(name[0]) + "'");
                        foreach (ManagementObject mo3 in new ManagementObjectSearcher(sq3).Get())
                        {
                            // Only the TEMP variable is kept; if several rows match, the last one
                            // wins.
                            if (mo3["Name"].ToString().Equals("TEMP", StringComparison.CurrentCultureIgnoreCase))
                            {
                                TempPath = mo3["VariableValue"].ToString();
                            }
                        }
                    }
                }

            }
            catch { }
            // Without the owner's TEMP (WMI failed or found nothing), the service's own temp
            // folder is used.
            if (string.IsNullOrEmpty(TempPath))
                TempPath = Path.GetTempPath();
            if (TempPath.Contains(@"%USERPROFILE%"))
            {
                UserTempPath = new DirectoryInfo(TempPath.Replace(@"%USERPROFILE%", UserPath));
            }
            else
            {
                UserTempPath = new DirectoryInfo(TempPath);
            }
            UserAppdataPath = new DirectoryInfo(Path.Combine(UserPath, "AppData", "Roaming"));
        }

        /// <summary>
        /// Writes a system information report to SDInfo\SDInfoReport.xml in TempDir, run as the
        /// process owner when possible. Its finally block sets IsSDInfoComplete and tells the event
        /// watcher, whether generation succeeded or not.
        /// </summary>
        public void CollectSDInfo()
        {
            DiagnosticServiceSystem.Logger.Info("Экспорт SDInfo для процесса " + ProcessId.ToString());
            DirectoryInfo SDDir = new DirectoryInfo(Path.Combine(TempDir.FullName, "SDInfo"));
            if (!SDDir.Exists)
            {
                SDDir.Create();
            }
            // An empty report file is written first, so the SDInfo folder holds the file even if
            // generation below fails.
            File.WriteAllText(Path.Combine(SDDir.FullName, "SDInfoReport.xml"), "");
            try
            {
                WindowsIdentity windowsIdentity;
                // On a domain machine the identity is built from the owner's user@domain;
                // otherwise the service's own token is reused, so the report runs under the
                // service account.
                if (DomainMembership.IsInDomain())
                {                                       
                    windowsIdentity = new WindowsIdentity(UserName + "@" + UserDomain);                        
                }
                else
                {
                    windowsIdentity = new WindowsIdentity(WindowsIdentity.GetCurrent(false).Token);                
                }
                WindowsIdentity.RunImpersonated(windowsIdentity.AccessToken, () =>
                {
                    // The last argument names an XML file kept in the DiagnosticService folder
                    // under common application data.
                    XmlReport.CreateReport(ReportExternal.GetReport(true, true, true, true, true, false, false, null, Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "WELLETEC", "DiagnosticService", "SD_Info_dxdiag.xml")), Path.Combine(SDDir.FullName, "SDInfoReport.xml"), true, true, true, true, true, true, true);
                });
            }
            catch (SecurityException ex)
            {
                // If the identity cannot be used, the report is generated again without
                // impersonation and without that extra XML file.
                DiagnosticServiceSystem.Logger.Error(ex.GetType().Name + " " + ex.Message + "\r\n" + ex.StackTrace + "\r\n" + UserName + "@" + UserDomain);
                XmlReport.CreateReport(ReportExternal.GetReport(true, true, true, true, true, false, false, null, null), Path.Combine(SDDir.FullName, "SDInfoReport.xml"), true, true, true, true, true, true, true);
            }
            catch (Exception exc)
            {
                DiagnosticServiceSystem.Logger.Error(exc.Message + "\r\n" + exc.StackTrace);
            }
            finally
            {
                // Set even after a failure, so CreateReport's wait loop always ends.
                IsSDInfoComplete = true;
                AkkaExtensions.SendMessageWithLogging(DiagnosticServiceSystem.actorSystem, "/user/DiagnosticSupervisor/DiagnosticEventWatcher", new IsSDInfoComplete() { IsComplete = true}, DiagnosticServiceSystem.Logger);
            }
            
        }

        /// <summary>
        /// Exports recent critical and error events from the Application and System logs into
        /// TempDir\Windows, together with the local standard UTC offset.
        /// </summary>
        public virtual void CollectEventLogs()
        {
            DiagnosticServiceSystem.Logger.Info("Экспорт журналов для процесса " + ProcessId.ToString());
            DirectoryInfo EvLogDir = new DirectoryInfo(Path.Combine(TempDir.FullName, "Windows"));
            if (!EvLogDir.Exists)
            {
                EvLogDir.Create();
            }
            using (EventLogSession ELS = new EventLogSession())
            {
                // Application events are limited to the .NET Runtime, Application Error and
                // Application Hang providers, levels 1 (critical) and 2 (error), created within
                // 3600000 ms, which is the last hour.
                string NamesQuery = $"<QueryList><Query Id=\"0\" Path=\"Application\"><Select Path=\"Application\">*[System[Provider[@Name='.NET Runtime' or @Name='Application Error' or @Name='Application Hang'] and (Level=1 or Level=2) and TimeCreated[timediff(@SystemTime) &lt;=3600000]]]</Select></Query></QueryList>";
                ELS.ExportLog("Application", PathType.LogName, NamesQuery, Path.Combine(EvLogDir.FullName, "Application.evtx"));
                // System events use the same level and one-hour filter but come from any provider.
                NamesQuery = $"<QueryList><Query Id=\"0\" Path=\"System\"><Select Path=\"System\">*[System[(Level=1 or Level=2) and TimeCreated[timediff(@SystemTime) &lt;=3600000]]]</Select></Query></QueryList>";
                ELS.ExportLog("System", PathType.LogName, NamesQuery, Path.Combine(EvLogDir.FullName, "System.evtx"));
                // BaseUtcOffset ignores daylight saving, so a UTC+3 zone writes 03:00:00 in any
                // season.
                File.WriteAllText(Path.Combine(EvLogDir.FullName, "TimeZone.info"), TimeZoneInfo.Local.BaseUtcOffset.ToString());
            }
        }

        /// <summary>
        /// Empty hooks; subclasses override the ones their application needs, and the base adds
        /// nothing.
        /// </summary>
        public virtual void CollectLogs()
        {
        }

        public virtual void CollectOtherData()
        {
        }

        /// <summary>
        /// Called only on automatic runs, so overrides can wait for crash dumps here.
        /// </summary>
        public virtual void CollectDumps()
        {
            
        }        

        /// <summary>
        /// Checks every 2 seconds, for up to 2 minutes (about 60 checks), whether DumpsDir holds at
        /// least one file matching DumpMask. It returns on success and on timeout alike, so callers
        /// must look at the folder again themselves.
        /// </summary>
        internal void WaitForDumps(DirectoryInfo DumpsDir, String DumpMask)
        {
            DateTime TimeStart = DateTime.Now;
            while (true)
            {
                Int32 Timeout_Minute = 2;      //таймаут на ожидание дампов
                if (DateTime.Now - TimeStart >= TimeSpan.FromMinutes(Timeout_Minute))
                {
                    DiagnosticServiceSystem.Logger.Warn(String.Format("Файлы дампов для процесса \"{0}\" (ID:{1}) не были созданы в течении {2} минут.", ProcessName, ProcessId, Timeout_Minute));
                    return;
                }
                else
                {
                    if (DumpsDir.Exists && DumpsDir.EnumerateFiles(DumpMask).Count() > 0)
                    {
                        return;
                    }
                    else
                    {
                        System.Threading.Thread.Sleep(2000);
                    }
                }
            }
        }

        /// <summary>
        /// сжимает сконфигурированный дополнительным функционалом рапорта 
        /// </summary>
        public virtual void CompressReport()
        {
            DiagnosticServiceSystem.Logger.Info("Создание отчета для процесса " + ProcessId.ToString());
            // Reports for the CuttingRates process are filed under CuttingModes; every other
            // process uses its own name.
            string pName = (ProcessName == "CuttingRates" ? "CuttingModes" : ProcessName);
            // Each report gets its own folder ReportDir\<name>\<yyyy-MM-dd HH-mm-ss> pid-<id>,
            // ending for example in pid-1234; a second report for the same pid within the same
            // second would reuse it.
            DirectoryInfo pidDir = new DirectoryInfo(Path.Combine(ReportDir.FullName, pName, DateTime.Now.ToString("yyyy-MM-dd HH-mm-ss") + $" pid-{ProcessId}"));
            if (!pidDir.Exists)
            {
                pidDir.Create();
            }
            CurrentReportDir = pidDir.FullName;
            try
            {
                // Zips TempDir\SDInfo with the folder name kept as the top entry; failures, such
                // as a missing SDInfo folder on a report that skipped it, are ignored.
                System.IO.Compression.ZipFile.CreateFromDirectory(Path.Combine(TempDir.FullName, "SDInfo"),
                    Path.Combine(CurrentReportDir, "SDInfo.zip"), System.IO.Compression.CompressionLevel.Optimal, true);
            }
            catch { }
            try
            {
                // Writes executable version data into the report folder; a failure is only logged
                // as a warning.
                DiagnosticEventWatcher.CollectExeVersion(CurrentReportDir);
            }
            catch (Exception ex)
            {
                DiagnosticServiceSystem.Logger.Warn(ex.Message + "\r\n" + ex.StackTrace + "\r\n");
            }
            
        }

        /// <summary>
        /// пытается за 5 минут скопировать файл дампа и аналитики с диска AppData - при этом файл на диске может быть открыт на запись, поэтому копируем хитро
        /// </summary>
        /// <param name="source"></param>
        /// <param name="target"></param>
        /// <returns>true - файл успешно выгружен</returns>
        public bool FileCopy(string source, string target)
        {
            // A missing source counts as success, so a caller can pass optional files without
            // getting a warning.
            if (!File.Exists(source))
                return true;
            // Only an IOException, such as the file being held open for writing, is retried, once
            // a second. TimeOut is checked before it grows, so false comes after 301 failed
            // attempts, about five minutes; any other exception leaves the method.
            int TimeOut = 0;
            while (true)
            {
                try
                {
                    File.Copy(source, target);
                    return true;
                }
                catch (IOException)
                {
                    System.Threading.Thread.Sleep(1000);
                    if (TimeOut++ >= 300)
                    {
                        return false;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Tells whether the local computer is joined to a domain.
    /// </summary>
    public class DomainMembership
    {
        public static bool IsInDomain()
        {
            Win32.NetJoinStatus status = Win32.NetJoinStatus.NetSetupUnknownStatus;
            IntPtr pDomain = IntPtr.Zero;
            // A null server name asks about the local computer; the returned name buffer is freed
            // whenever one was allocated, before the result is checked.
            int result = Win32.NetGetJoinInformation(null, out pDomain, out status);
            if (pDomain != IntPtr.Zero)
                Win32.NetApiBufferFree(pDomain);
            // Only a domain join gives true; a workgroup or unjoined machine gives false, and a
            // failed call throws.
            if (result == Win32.ErrorSuccess)
                return status == Win32.NetJoinStatus.NetSetupDomainName;
            else
                throw new Exception("Domain Info Get Failed", new System.ComponentModel.Win32Exception());
        }
    }
}
