/*
 * Backs the diagnostic notification window. The constructor starts a local Akka.NET actor system
 * with a supervisor actor, reads the agent id from the registry and file versions from disk, and
 * starts a DxDiag dump in the background. Reports is an observable list of report records backed
 * by a SQLite table through the shared SQLEngine. An on-demand collection spawns a one-time actor,
 * marks the model busy and starts a five-minute one-shot timer; if that timer expires, a timeout
 * actor is spawned. Adding, soft-deleting and reading reports change Reports and run parameterized
 * SQL from Resources, and the sent-flag update runs SQL only; most errors are logged rather than
 * thrown.
 */
using Welletec.AU.DiagnosticNotificationPlugin.Controls;
using Welletec.AU.DiagnosticNotificationPlugin.Properties;
using Welletec.AU.PluginConnector;
using Welletec.GARVANEX.DiagnosticService.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Windows;
using System.IO;
using Microsoft.Win32;
using System.Diagnostics;
using System.Data.SQLite;
using System.Data;
using NLog;
using Akka.Actor;
using Akka.Configuration;
using System.Threading.Tasks;
using System.Threading;
using Welletec.GARVANEX.SystemDiagnostic;
using System.Runtime.InteropServices;
using System.Windows.Interop;

namespace Welletec.AU.DiagnosticNotificationPlugin.ViewModels
{
    /// <summary>
    /// Модель представления окна информации об ошибке
    /// </summary>
    public class DiagnosticNotificationViewModel: BaseViewModel
    {
        #region Поля

        /// <summary>
        /// Assigned by CreateActorSystem and left null if creation failed, in which case later
        /// ActorOf calls on it throw NullReferenceException.
        /// </summary>
        public ActorSystem NotificationSystem;
        private DiagnosticNotificationControl owner;
        /// <summary>
        /// One-shot timeout for an on-demand collection, 5 * 60 * 1000 = 300000 ms, armed by
        /// CollectDiagnosticUponRequest.
        /// </summary>
        public System.Timers.Timer Timer;
        /// <summary>
        /// Holds the mutex returned by PluginMutex.AddWorkMutex when a collection starts; null
        /// until the first collection.
        /// </summary>
        public Mutex onwork = null;
        /// <summary>
        /// Created once in the constructor and shared by every report database operation below.
        /// </summary>
        public DiagnosticSQLiteEngine SQLEngine;

        private string agentId;
        private string assemblyversion;
        private string pluginversion;
        private bool inProgress;
        private string messageheader;
        private string messagetext;
        private bool isinitialized;
        private ObservableCollection<DiagnosticReportContainer> reports;
        private bool enabled = true;
        /// <summary>
        /// Bounds used by ReadDatabaseReports; they stay at default DateTime until a caller sets
        /// them.
        /// </summary>
        private DateTime startreportdatetime;
        private DateTime endreportdatetime;

        #endregion

        #region Свойства

        /// <summary>
        /// Fetches the logger on every access instead of caching it in a field.
        /// </summary>
        private Logger Logger { get { return LogManager.GetCurrentClassLogger(); } }

        /// <summary>
        /// Модель представления управляющего элемента окна
        /// </summary>
        public DiagnosticNotificationControl Owner { get => owner; set { owner = value; OnPropertyChanged("Owner"); } }

        /// <summary>
        /// Id агента
        /// </summary>
        public string AgentId { get => agentId; set { agentId = value; OnPropertyChanged("AgentId"); } }

        /// <summary>
        /// Версия агента
        /// </summary>
        public string AssemblyVersion { get => assemblyversion; set { assemblyversion = value; OnPropertyChanged("AssemblyVersion"); } }

        /// <summary>
        /// Версия плагина
        /// </summary>
        public string PluginVersion { get => pluginversion; set { pluginversion = value; OnPropertyChanged("PluginVersion"); } }

        /// <summary>
        /// Флаг, указывающий, что выполнение программы в данный момент занято
        /// </summary>
        public bool InProgress
        {
            get => inProgress;
            set
            {
                inProgress = value;
                // Busy and enabled are kept opposite, so setting InProgress true disables the
                // controls bound to Enabled and setting it false turns them back on.
                Enabled = !value;
                OnPropertyChanged("InProgress");
            }
        }

        /// <summary>
        /// Пометка для элементов управления, которые недоступны до завершения запроса
        /// </summary>
        public bool Enabled { get => enabled; set { enabled = value; OnPropertyChanged("Enabled"); } }

        /// <summary>
        /// Текст заголовка текущего сообщения
        /// </summary>
        public string MessageHeader { get => messageheader; set { messageheader = value; OnPropertyChanged("MessageHeader"); } }

        /// <summary>
        /// Текст текущего сообщения
        /// </summary>
        public string MessageText { get => messagetext; set { messagetext = value; OnPropertyChanged("MessageText"); } }

        /// <summary>
        /// Флаг, обозначающий факт инициализации ViewModel
        /// </summary>
        public bool IsInitialized { get => isinitialized; set { isinitialized = value; OnPropertyChanged("IsInitialized"); } }

        /// <summary>
        /// Список отчетов, полученных из базы данных
        /// </summary>
        public ObservableCollection<DiagnosticReportContainer> Reports
        {
            get => reports;
            set
            {
                reports = value;
                OnPropertyChanged("Reports");
            }
        }

        /// <summary>
        /// Группы количества записей
        /// </summary>
        public List<PeriodContainer> Periods
        {
            // Builds a new list on every read. Period -1 is the entry labelled for all records and
            // matches ReadDatabaseReports' default LimitSize of -1; the other entries are record
            // counts.
            get => new List<PeriodContainer>
            {
                new PeriodContainer() { Period = -1, PeriodText = "Все" },
                new PeriodContainer() { Period = 10, PeriodText = "записей" },
                new PeriodContainer() { Period = 50, PeriodText = "записей" },
                new PeriodContainer() { Period = 100, PeriodText = "записей" },
            };
        }

        /// <summary>
        /// Дата и время левой границы интервала чтения отчетов
        /// </summary>
        public DateTime StartReportDateTime { get => startreportdatetime; set { startreportdatetime = value; OnPropertyChanged("StartReportDateTime"); } }

        /// <summary>
        /// Дата и время правой границы интервала чтения отчетов
        /// </summary>
        public DateTime EndReportDateTime { get => endreportdatetime; set { endreportdatetime = value; OnPropertyChanged("EndReportDateTime"); } }

        #endregion

        #region Конструктор

        /// <summary>
        /// Модель представления окна
        /// </summary>
        public DiagnosticNotificationViewModel() : base()
        {
            Logger.Info("Инициализация класса " + GetType().Name + "...");
            InProgress = false;
            // Must follow InProgress = false, whose setter turns Enabled back on; the controls
            // stay disabled until GetDxDiagAsync finishes.
            Enabled = false;
            SQLEngine = new DiagnosticSQLiteEngine();
            try
            {
                // CreateActorSystem catches its own errors and returns false, so a failed start
                // leaves IsInitialized false rather than throwing here.
                IsInitialized = CreateActorSystem();
            }
            catch(Exception ex)
            {
                Logger.Error(ex.Message + ex.StackTrace);
                throw;
            }
            // If the key is absent, key is null and AgentId ends up null.
            var key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\WELLETEC\\GARVANEX3.0");
            // A missing AgentSupervisor value falls back to a new GUID in braced "B" form, so that
            // fallback differs on each construction.
            AgentId = key?.GetValue("AgentSupervisor", Guid.NewGuid().ToString("B")).ToString();
            //Определяем версию библиотеки диагностического сервиса
            try
            {
                // The path resolves against the directory of the entry executable, not the
                // plugin's own location; a missing file or an unreadable version leaves
                // AssemblyVersion empty.
                var location = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
                FileVersionInfo ver = FileVersionInfo.GetVersionInfo(Path.Combine(location, @"Plugins\DiagnosticServicePlugin\Welletec.GARVANEX.DiagnosticService.exe"));
                AssemblyVersion = "Версия службы: " + ver.FileVersion;
            }
            catch (Exception ex)
            {
                AssemblyVersion = "";
                Logger.Error(ex.Message + ex.StackTrace);
            }
            //Определяем версию плагина
            try
            {
                // Same lookup for the plugin DLL; any failure leaves PluginVersion empty.
                var location = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
                FileVersionInfo ver = FileVersionInfo.GetVersionInfo(Path.Combine(location, @"Plugins\DiagnosticServicePlugin\Welletec.AU.DiagnosticNotificationPlugin.dll"));
                PluginVersion = "Версия плагина: " + ver.FileVersion;
            }
            catch (Exception ex)
            {
                PluginVersion = "";
                Logger.Error(ex.Message + ex.StackTrace);
            }
            try
            {
                // The call is not awaited and returns at its first await, so this catch sees only
                // errors raised before the background work starts; errors inside that work are
                // logged by GetDxDiagAsync itself.
                GetDxDiagAsync();
            }
            catch(Exception ex)
            {
                Enabled = true;
                Logger.Error(ex.Message + ex.StackTrace);
            }
            // AutoReset false makes it fire once per Start; the constructor only creates it.
            Timer = new System.Timers.Timer()
            {
                Interval = 5 * 60 * 1000,
                AutoReset = false
            };
            Timer.Elapsed += new System.Timers.ElapsedEventHandler(TimedEvent);
            Logger.Info("Инициализация класса " + GetType().Name + " завершена.");
        }

        /// <summary>
        /// Fire-and-forget async void. It runs the DxDiag dump on a thread-pool thread and always
        /// ends by setting Enabled true, even when the dump failed, so the window becomes usable
        /// either way.
        /// </summary>
        private async void GetDxDiagAsync()
        {
            await Task.Run(() =>
            {
                try
                {
                    DxDiagInfoExternal.WriteDxDiagIntoFile();
                }
                catch (Exception ex)
                {
                    Logger.Error(ex.Message + ex.StackTrace);
                }
                Enabled = true;
            });
        }

        /// <summary>
        /// Raised on a thread-pool thread when the collection timeout expires without the timer
        /// being stopped; it only logs and spawns a timeout actor, and does not change InProgress
        /// or onwork itself.
        /// </summary>
        private void TimedEvent(Object Source, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                Logger.Error("Истекло время ожидания сбора отчета (" + Timer.Interval + " мсек.)");
                // A null name lets Akka generate a unique one, so repeated timeouts create actors
                // without name clashes.
                NotificationSystem.ActorOf(Props.Create(() => new DiagErrorTimeoutTimedEventOneTimeActor()), null);
            }
            catch(Exception ex)
            {
                Logger.Error(ex.Message + ex.StackTrace);
            }
        }

        #endregion

        #region Методы

        /// <summary>
        /// Создаем систему акторов NotificationSystem и супервизора в ней
        /// </summary>
        private bool CreateActorSystem()
        {
            try
            {
                // Remote provider bound to localhost with port 0, so the OS picks a free port on
                // each start. Frames of up to 4000000 bytes are allowed, and Akka logging goes
                // through NLog at WARNING with the debug switches on.
                NotificationSystem = ActorSystem.Create("NotificationSystem", ConfigurationFactory.ParseString(@"
                akka 
                { 
                    stdout-loglevel = WARNING
                    loglevel = WARNING
                    log-config-on-start = on
                    loggers = [""Akka.Logger.NLog.NLogLogger, Akka.Logger.NLog""]
                    actor.provider = remote
                    remote 
                    {
                        dot-netty.tcp 
                        {
                            maximum-frame-size = 4000000b
                            hostname = localhost
                            port = 0         
                        }
                    }
                    actor
                    {
                        debug 
                        {
                            receive = on # log any received message
                            autoreceive= on # log automatically received messages, e.g. PoisonPill
                            lifecycle = on # log actor lifecycle changes
                            event-stream = on # log subscription changes for Akka.NET event stream
                            unhandled = on # log unhandled messages sent to actors
                        }
                    }
                }"));
                // The supervisor gets a fixed name, so it can be addressed at
                // /user/NotificationSupervisor within this system.
                NotificationSystem.ActorOf(Props.Create(() => new NotificationSupervisor()), "NotificationSupervisor");
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message + ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Запустить сбор отчета по требованию
        /// </summary>
        public void CollectDiagnosticUponRequest()
        {
            try
            {
                Logger.Info($"Запущен сбор отчета по требованию");
                // The collecting actor is spawned first; if that throws, the mutex, the busy state
                // and the timer are left untouched.
                NotificationSystem.ActorOf(Props.Create(() => new CollectMinidumpsUponRequestOneTimeActor()), null);
                onwork = PluginMutex.AddWorkMutex();
                // Disables the bound controls and clears the previous message before arming the
                // five-minute timeout.
                InProgress = true;
                MessageHeader = "";
                MessageText = "";
                Timer.Start();
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message + ex.StackTrace);
            }
        }

        /// <summary>
        /// Добавление нового отчета в коллекцию отчетов и в базу данных
        /// </summary>
        public void AddReport(DiagnosticReportContainer Report)
        {
            try
            {
                //Добавляем в начало списка и вносим данные в базу
                Logger.Info("Добавление отчета " + Report.ReportPath + " в базу данных...");
                // Newest first. The UI list changes before the database, so a failed insert leaves
                // the report shown but not stored; if Reports is still null, Insert throws, the
                // error is logged and nothing is written.
                Reports.Insert(0, Report);
                // ReadDatabaseReports reads CollectionType and ServerType back with Enum.Parse,
                // which accepts either a name such as Manual or a numeric string such as 1.
                SQLEngine.ExecuteNonQuery(Resources.ReportTable_Insert,
                    new SQLiteParameter("@collectiontype", Report.CollectionType),
                    new SQLiteParameter("@servertype", Report.ServerType),
                    new SQLiteParameter("@reportdatetime", Report.ReportDateTime),
                    new SQLiteParameter("@path", Report.ReportPath),
                    new SQLiteParameter("@errorid", Report.ErrorID),
                    new SQLiteParameter("@sentflag", Report.IsSent),
                    new SQLiteParameter("@result", Report.IsCollected),
                    new SQLiteParameter("@processname", Report.ProcessName),
                    new SQLiteParameter("@info", Report.ReportInformation),
                    new SQLiteParameter("isdeleted", false));
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message + ex.StackTrace);
            }
            finally
            {
                Logger.Info("Добавление отчета " + Report.ReportPath + " завершено.");
            }
        }

        /// <summary>
        /// Удаление отчета
        /// </summary>
        public void RemoveReport(DiagnosticReportContainer Report)
        {
            try
            {
                Logger.Info("Удаление отчета " + Report.ReportPath + " из базы данных...");
                // A soft delete: the command receives the deleted flag together with path, process
                // name, info and report time, not an id.
                Reports.Remove(Report);
                SQLEngine.ExecuteNonQuery(Resources.ReportTable_Remove, 
                    new SQLiteParameter("@isdeleted", true),
                    new SQLiteParameter("@path", Report.ReportPath),
                    new SQLiteParameter("@processname", Report.ProcessName),
                    new SQLiteParameter("@info", Report.ReportInformation),
                    new SQLiteParameter("@reportdatetime", Report.ReportDateTime));
                // The folder is deleted recursively only after the list and database steps
                // succeed; an empty path or a missing folder skips this step.
                if (!string.IsNullOrEmpty(Report.ReportPath) && Directory.Exists(Report.ReportPath))
                {
                    Directory.Delete(Report.ReportPath, true);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message + ex.StackTrace);
            }
            finally
            {
                Logger.Info("Удаление отчета " + Report.ReportPath + " завершено.");
            }
        }

        /// <summary>
        /// Чтение отчетов из базы данных
        /// </summary>
        public void ReadDatabaseReports(int LimitSize = -1)
        {
            Logger.Info($"Чтение отчетов из базы данных за интервал от {StartReportDateTime} до {EndReportDateTime}...");
            // A reversed interval returns without touching Reports, so the previously shown list
            // stays.
            if (EndReportDateTime < StartReportDateTime)
            {
                Logger.Info("Время начала интервала отображения отчетов больше времени его завершения. Выход из метода.");
                return;
            }
            // This call is outside any try, so a failing query propagates to the caller.
            DataTable results = SQLEngine.ExecuteReader(
                Resources.ReportTable_SelectAll,
                    new SQLiteParameter("@limitsize", LimitSize),
                    new SQLiteParameter("@endreportdatetime", EndReportDateTime),
                    new SQLiteParameter("@startreportdatetime", StartReportDateTime));
            // A fresh collection replaces the old one with a single Reports notification; rows are
            // then added to it one by one.
            Reports = new ObservableCollection<DiagnosticReportContainer>();
            foreach (DataRow result in results.Rows)
            {
                // Each row is converted on its own; a row that fails to parse is logged and
                // skipped while the rest still load.
                try
                {
                    DateTime reportDateTime = DateTime.Parse(result["ReportDateTime"].ToString());
                    // Drops milliseconds, e.g. 12:30:45.678 becomes 12:30:45.000.
                    reportDateTime = new DateTime(reportDateTime.Year, reportDateTime.Month, reportDateTime.Day, reportDateTime.Hour, reportDateTime.Minute, reportDateTime.Second, 0);
                    DateTime sendingDateTime;
                    try
                    {
                        sendingDateTime = DateTime.Parse(result["SendingDateTime"].ToString());
                        sendingDateTime = new DateTime(sendingDateTime.Year, sendingDateTime.Month, sendingDateTime.Day, sendingDateTime.Hour, sendingDateTime.Minute, sendingDateTime.Second, 0);
                    }
                    catch
                    {
                        // An empty or unparseable SendingDateTime becomes DateTime.MinValue
                        // instead of causing the row to be skipped.
                        sendingDateTime = default(DateTime);
                    }
                    // Result and SentFlag map 1 to true and any other integer to false, while a
                    // non-integer value throws and skips the row; an empty ErrorID becomes 0.
                    Reports.Add(
                        new DiagnosticReportContainer()
                        {
                            IsCollected = int.Parse(result["Result"].ToString()) == 1,
                            IsSent = int.Parse(result["SentFlag"].ToString()) == 1,
                            ProcessName = result["ProcessName"].ToString(),
                            ReportDateTime = reportDateTime,
                            SendingDateTime = sendingDateTime,
                            ErrorID = string.IsNullOrEmpty(result["ErrorID"].ToString()) ? 
                            default(int) : 
                            int.Parse(result["ErrorID"].ToString()),
                            ReportInformation = result["Info"].ToString(),
                            ReportPath = result["Path"].ToString(),
                            CollectionType = (DiagnosticCollectionType)Enum.Parse(typeof(DiagnosticCollectionType), result["CollectionType"].ToString()),
                            ServerType = (DiagnosticServerType)Enum.Parse(typeof(DiagnosticServerType), result["ServerType"].ToString()),
                            IsNew = false
                        });
                }
                catch (Exception ex)
                {
                    Logger.Error(ex.Message + ex.StackTrace);
                }
            }
            Logger.Info($"Чтение отчетов завершено.");
        }

        public void OpenReportFolder(DiagnosticReportContainer Report)
        {
            try
            {
                Logger.Info("Открытие директории с отчетом " + Report.ReportPath + "...");
                // The quotes keep a path that contains spaces together as a single argument to
                // explorer.
                Process.Start("explorer.exe", "\"" + Report.ReportPath + "\"");
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message + ex.StackTrace);
            }
            finally
            {
                Logger.Info("Открытие завершено.");
            }
        }

        public void SendReport(DiagnosticReportContainer Report)
        {
            try
            {
                Logger.Info("Открытие окна отправки отчета " + Report.ReportPath + "...");
                // Opened modelessly with Show, so this method returns before the user acts in the
                // window.
                SendSDReportWindow window = new SendSDReportWindow(Report, true);
                window.Show();
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message + ex.StackTrace);
            }
            finally
            {
                Logger.Info("Открытие завершено.");
            }
        }

        public void UpdateReportSentFlag(DiagnosticReportContainer Report)
        {
            try
            {
                Logger.Info("Обновление статуса отправки отчета " + Report.ReportPath + "...");
                // Passes the new sent flag and sending time together with the report's other
                // fields; unlike AddReport, the enums are cast to int here.
                SQLEngine.ExecuteNonQuery(Resources.ReportTable_UpdateSentFlag,
                    new SQLiteParameter("@sentflag", Report.IsSent),
                    new SQLiteParameter("@sendingdatetime", Report.SendingDateTime),
                    new SQLiteParameter("@collectiontype", (int)Report.CollectionType),
                    new SQLiteParameter("@servertype", (int)Report.ServerType),
                    new SQLiteParameter("@path", Report.ReportPath),
                    new SQLiteParameter("@result", Report.IsCollected),
                    new SQLiteParameter("@processname", Report.ProcessName),
                    new SQLiteParameter("@info", Report.ReportInformation));
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message + ex.StackTrace);
            }
            finally
            {
                Logger.Info("Обновление завершено.");
            }
        }
        #endregion
    }
}
