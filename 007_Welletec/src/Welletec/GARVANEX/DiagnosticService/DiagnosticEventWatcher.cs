/*
 * Turns Windows Application-log crash events and on-request collection messages for a fixed set of
 * desktop and server processes into diagnostic report archives, then reports the result to a local
 * notification system over Akka remoting. The constructor subscribes to the event log and
 * registers one handler per message type. Each report is produced by a child creator actor, made
 * in CreateReportInstace and started with a Go message. A CollectMinidumps request counts the
 * creators it starts in ProcessesCount; each CreatorCompleted raises ProcessesComplited, and the
 * last one zips the collected folders into a timestamped CommonReports folder and hands it to
 * SendReport.
 */
using Akka.Actor;
using Welletec.GARVANEX.DiagnosticService.Common;
using Welletec.GARVANEX.MiniDump;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Management;
using System.Reflection;

namespace Welletec.GARVANEX.DiagnosticService
{
    /// <summary>
    /// The actor is addressed by path as /user/DiagnosticSupervisor/DiagnosticEventWatcher, both
    /// from its own event-log callback and from the collection handler, so those paths must match
    /// where it is actually created.
    /// </summary>
    public class DiagnosticEventWatcher : ReceiveActor
    {
        /// <summary>
        /// Watches the "Application" log; its EntryWritten events arrive on an event-log thread,
        /// not on the actor's message thread.
        /// </summary>
        private EventLog log;
        /// <summary>
        /// Number of creators started by the current on-request collection; CreatorCompleted
        /// packages the report when ProcessesComplited reaches it.
        /// </summary>
        private int ProcessesCount = 0;
        /// <summary>
        /// Count of CreatorCompleted messages received since the last CollectMinidumps reset it to
        /// zero.
        /// </summary>
        private int ProcessesComplited = 0;
        /// <summary>
        /// Set by CreateReportInstace when a creator for one of the BRAVERIO-family process names
        /// is made; it decides whether the user's BRAVERIO-3D folder is added to the report.
        /// </summary>
        private bool IsProcessBRAVERIO = false;
        /// <summary>
        /// Updated by IsSDInfoComplete messages and read by the wait in the CreatorCompleted
        /// handler.
        /// </summary>
        private bool IsSDInfoComplete = false;
        public static string UserName = "";
        public static string SDTempPath = "";
        public static string SDExceptionMessage = "";
        /// <summary>
        /// The default DateTime value means "not set"; CreatorCompleted replaces it with the
        /// current time when building the report folder name and resets it afterwards.
        /// </summary>
        public static DateTime ReportTime = new DateTime();

        /// <summary>
        /// TimeGenerated values of "Application Error" entries already handled today, used to
        /// ignore the same entry when it is raised again.
        /// </summary>
        List<DateTime> logEntriProcessed = new List<DateTime>();
        /// <summary>
        /// Day that logEntriProcessed belongs to; once the date moves on, the list is cleared.
        /// </summary>
        DateTime dayNow = DateTime.Now.Date;

        /// <summary>
        /// Process names without ".exe". IsWelletecProcess checks them in this order and returns
        /// the first match, and many of them are also case labels in CreateReportInstace.
        /// </summary>
        public static string[] WelletecProcesses;

        public DiagnosticEventWatcher()
        {
            WelletecProcesses = new string[] { "BRAVERIO",
                                            "kHome",
                                            "kStudy",
                                            "kPro",
                                            "kSPDS",
                                            "ksinvisible",
                                            "kViewer",
                                            "Loodsman",
                                            "LoodsmanAgent",
                                            "Configurator",
                                            "LWFDesign",
                                            "WinImport",
                                            "ImportDesigner",
                                            "AppServerLoadBalancer",
                                            "AppServerLoadTracker",
                                            "Welletec.Plm.AppServer",
                                            "Welletec.Plm.AppServerNativeHost",
                                            "LoodsmanMailService",
                                            "LWFAuditSvc",
                                            "Polynom",
                                            "ReferencesEditor",
                                            "DataImport",
                                            "Administrator",
                                            "PartLib",
                                            "PolynomApiService",
                                            "RepairDatabase",
                                            "EDA.Sync",
                                            "CloneDatabase",
                                            "Vertical",
                                            "Configurator",
                                            "MigrationAssistant",
                                            "BuildReport",
                                            "ReportManager",
                                            "Reports",
                                            "ProfilesEditor",
                                            "ModNorm",
                                            "CalcEditor",
                                            "WorkNorm",
                                            "NormConfig",
                                            "CuttingModes",
                                            "CuttingRates",
                                            "WeldingConfig",
                                            "MEditor" };

            //Создаем объект класса EventLog, который позволит читать логи Windows
            log = new EventLog("Application");
            // Once EnableRaisingEvents is set, the handler fires for each new entry written to the
            // Application log.
            log.EntryWritten += new EntryWrittenEventHandler(Log_EntryWritten); // добавляем обработчик события (данный обработчик срабатывает при добавлении в лог новых записей)
            //Сообщаем объекту, что необходимо следить за новыми записями в логе 
            log.EnableRaisingEvents = true;

            // Makes sure the common crash-report root under CommonApplicationData exists before
            // any report subfolder is created beneath it.
            DirectoryInfo reportTempDir = new DirectoryInfo(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "WELLETEC",
                                                                "ApplicationCrashReports"));
            if (!reportTempDir.Exists)
                reportTempDir.Create();


            // Stores the completion flag reported for the SDInfo part of a collection.
            Receive<IsSDInfoComplete>(sd =>
            {
                IsSDInfoComplete = sd.IsComplete;
            });

            // Deletes a folder on request; a folder that is missing is left alone, and any failure
            // is logged rather than thrown.
            Receive<DeleteDirectory>(d =>
            {
                // Each remote request records the sender's port in CurrentClientPort. Every later
                // message to the notification system is addressed to localhost at that port, so
                // replies go to whichever client spoke last.
                if (Sender.Path.Address.Port.HasValue)
                    DiagnosticServiceSystem.CurrentClientPort = Sender.Path.Address.Port.Value;

                try
                {
                    if (d.Path.Exists)
                        d.Path.Delete(true);
                }
                catch (Exception ex)
                {
                    DiagnosticServiceSystem.Logger.Error($"Ошибка удаления временной папки \"{d.Path.FullName}\"\r\n{ex.Message}");
                }
            });

            // Adds or removes the "Welletec.GARVANEX.AgentNotification" value under the
            // machine-wide Run key, so the given module starts at logon or no longer does.
            Receive<AutostartData>(a =>
            {
                if (Sender.Path.Address.Port.HasValue)
                    DiagnosticServiceSystem.CurrentClientPort = Sender.Path.Address.Port.Value;

                try
                {
                    // Writing under HKEY_LOCAL_MACHINE needs administrative rights. Without them,
                    // or when deleting a value that does not exist, an exception is thrown and
                    // only logged.
                    Microsoft.Win32.RegistryKey LMKey = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Default);
                    Microsoft.Win32.RegistryKey rk = LMKey.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", true);
                    if (a.Autostart)
                        rk.SetValue("Welletec.GARVANEX.AgentNotification", a.AutostartModule);
                    else
                        rk.DeleteValue("Welletec.GARVANEX.AgentNotification");
                }
                catch (Exception ex)
                {
                    DiagnosticServiceSystem.Logger.Error($"Ошибка записи в раздел \"HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run\"\r\n{ex.Message}");
                }
            });

            // Saves the report destination settings under DiagnosticSettings; SendReport reads
            // DestinationType and ReportsPath back from there.
            Receive<DiagnosticServerConfiguration>(s =>
            {
                int? port = Sender.Path.Address.Port;
                if (port.HasValue)
                {
                    port = Sender.Path.Address.Port;
                    DiagnosticServiceSystem.CurrentClientPort = port.Value;
                }

                if (s != null)
                {
                    int valContent = s.ServerType;
                    // DestinationType is stored as a DWord. SendReport treats 0 as "keep the
                    // report locally" and 1 as "copy it to ReportsPath".
                    RegistryData.SetLocalMachine("DestinationType", s?.ServerType, Microsoft.Win32.RegistryValueKind.DWord,
                                                 "DiagnosticSettings");

                    // An empty ReportPath leaves any previously stored ReportsPath unchanged.
                    if (!string.IsNullOrEmpty(s.ReportPath))
                    {
                        RegistryData.SetLocalMachine("ReportsPath", s?.ReportPath, Microsoft.Win32.RegistryValueKind.String,
                                                     "DiagnosticSettings");
                    }
                }
            });

            // Full on-request collection. It starts the client's service timer, takes a process
            // snapshot through GARVANEXMiniDump, starts one creator per supported process and
            // waits for their CreatorCompleted messages. If nothing can be collected it reports
            // straight away.
            Receive<CollectMinidumps>(c =>
            {
                if (Sender.Path.Address.Port.HasValue)
                    DiagnosticServiceSystem.CurrentClientPort = Sender.Path.Address.Port.Value;

                string reason = "Получен запрос на создание минидампов и сбор информации";
                DiagnosticServiceSystem.Logger.Info(reason);
                // Describes the request being served, not an earlier one.
                IsProcessBRAVERIO = false;

                using (GARVANEXMiniDump dumpCreator = new GARVANEXMiniDump())
                {
                    // A fresh, randomly named folder under the user's temp path, passed to every
                    // creator of this request as TempDirName.
                    string tempdir = System.IO.Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
                    dumpCreator.MinidumpPath = tempdir;

                    // Starts the client's service timer. Every path below ends it through
                    // SendReport, which sends HasTimerStarted = false.
                    DiagnosticServiceSystem.actorSystem.SendMessageWithLogging($"akka.tcp://NotificationSystem@localhost:" +
                                                                               $"{DiagnosticServiceSystem.CurrentClientPort}/user/NotificationSupervisor/ServiceTimerDispatcher",
                                                                               new ServiceTimerData
                                                                               {
                                                                                   HasTimerStarted = true,
                                                                                   Reason = reason
                                                                               }, DiagnosticServiceSystem.Logger);

                    // ProcessesInfo entries are read below as [0] process id, [1] process name and
                    // [2] display name.
                    if (dumpCreator.ProcessesInfo.Count > 0)
                    {
                        DiagnosticServiceSystem.actorSystem.SendMessageWithLogging($"akka.tcp://NotificationSystem@localhost:{DiagnosticServiceSystem.CurrentClientPort}/user/" +
                                                                                   $"NotificationSupervisor/NotificationDispatcher",
                                                                                   new ShowBalloonMessage()
                                                                                   {
                                                                                       Header = "Сбор информации по запросу",
                                                                                       Message = "Запущен процесс сбора",
                                                                                       Icon = 1, //ToolTipIcon.Info
                                                                                       IsServiceDone = false
                                                                                   }, DiagnosticServiceSystem.Logger);

                        // Runs the dump creator's collectors; their non-empty output messages are
                        // written to the debug log.
                        dumpCreator.RunCollectors();

                        dumpCreator.OtputMessages.ForEach(m => { if (!string.IsNullOrEmpty(m)) DiagnosticServiceSystem.Logger.Debug(m); });

                        // Starts from the snapshot size and is lowered for each process that gets
                        // no creator, so it ends up equal to the number of CreatorCompleted
                        // messages expected.
                        ProcessesCount = dumpCreator.ProcessesInfo.Count;
                        // Counts only the creators actually started, so IsOnce goes to the first
                        // process that has a creator. Example: with three processes where the
                        // first has an unsupported name, ProcessesCount goes from 3 to 2 and the
                        // second process receives IsOnce = true.
                        int step = 0;
                        ProcessesComplited = 0;
                        dumpCreator.ProcessesInfo.ForEach(p =>
                        {
                            // Called directly rather than by message, so the child already exists,
                            // or is known to be missing, when Context.Child is checked below. The
                            // lookup assumes the child was named Creator plus the process id p[0].
                            CreateReportInstace(new CreateReport(Convert.ToInt32(p[0]), p[1].ToString(), p[2].ToString()));
                            // A process without a creator never completes, so it is not counted.
                            if (Context.Child($"Creator{p[0]}").IsNobody())
                            {
                                ProcessesCount--;
                                return;
                            }
                            // Blocks the actor for one second per started creator, and no other
                            // message is handled during that time.
                            System.Threading.Thread.Sleep(1000); // Time
                            // Sent by local path to this actor's child, with IsUponRequest set so
                            // the creator's CreatorCompleted is handled as part of this request.
                            DiagnosticServiceSystem.actorSystem.SendMessageWithLogging($"/user/DiagnosticSupervisor/DiagnosticEventWatcher/Creator{p[0]}", new Go()
                            {
                                IsUponRequest = true,
                                IsOnce = step == 0, //Создание общих отчетов (например системыной информации) нужно выполнить единожды
                                TempDirName = tempdir
                            }, DiagnosticServiceSystem.Logger);

                            step++;
                        });

                        // If no snapshot entry produced a creator, no CreatorCompleted will ever
                        // arrive. Calling SendReport with an empty folder stops the timer and
                        // shows a warning instead.
                        if (ProcessesCount == 0)
                            SendReport("", "Запрос", "Запрос", "Нет запущенных приложений АСКОН", true, null);
                    }
                    else
                    {
                        // Ends the service timer explicitly and then reports an empty result,
                        // which shows a warning balloon.
                        string reason1 = "Процессы АСКОН не найдены";
                        DiagnosticServiceSystem.Logger.Info(reason1);
                        DiagnosticServiceSystem.actorSystem.SendMessageWithLogging($"akka.tcp://NotificationSystem@localhost:" +
                                                                                   $"{DiagnosticServiceSystem.CurrentClientPort}/user/NotificationSupervisor/ServiceTimerDispatcher",
                                                                                   new ServiceTimerData
                                                                                   {
                                                                                       HasTimerStarted = false,
                                                                                       Reason = reason1
                                                                                   }, DiagnosticServiceSystem.Logger);

                        SendReport("", "Запрос", "Запрос", "Нет запущенных приложений АСКОН", true, null);
                    }
                }
            });

            // Packages the report once the last expected creator has finished. Each archive step
            // catches and logs its own failure, so a missing subfolder only leaves its archive
            // out.
            Receive<CreatorCompleted>(c =>
            {
                // Example: after a request that started two creators, the first CreatorCompleted
                // makes the count 1 and nothing happens; the second makes it 2, which equals
                // ProcessesCount, and packaging starts.
                ProcessesComplited += 1;
                if (ProcessesComplited == ProcessesCount)
                {
                    DiagnosticServiceSystem.actorSystem.SendMessageWithLogging($"akka.tcp://NotificationSystem@localhost:{DiagnosticServiceSystem.CurrentClientPort}/user/" +
                                                                               $"NotificationSupervisor/NotificationDispatcher",
                                                                               new ShowBalloonMessage()
                                                                               {
                                                                                   Header = "Сбор информации по запросу",
                                                                                   Message = "Подготовка отчета",
                                                                                   Icon = 1, //ToolTipIcon.Info
                                                                                   IsServiceDone = false
                                                                               }, DiagnosticServiceSystem.Logger);



                    // A ReportTime set beforehand by other code names the folder; otherwise the
                    // current time is used.
                    if (ReportTime == new DateTime())
                        ReportTime = DateTime.Now;

                    // The folder name comes from the format "yyyy-MM-dd HH-mm-ss", so two reports
                    // finished within the same second share one folder.
                    DirectoryInfo dirCommonReport = new DirectoryInfo(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                                                                      "WELLETEC", "ApplicationCrashReports", "CommonReports", ReportTime.ToString("yyyy-MM-dd HH-mm-ss")));
                    if (!dirCommonReport.Exists)
                        dirCommonReport.Create();
                    // Reset so that the next report gets a new timestamp.
                    ReportTime = new DateTime();

                    // All creators have completed, the first one after its CollectSDInfo, so SDInfo is written. A
                    // creator that failed before reporting it sends no IsSDInfoComplete, and no message can set the
                    // flag while this wait blocks the actor.
                    IsSDInfoComplete = true;
                    // The loop exits at once, because the flag has just been set to true.
                    while (!IsSDInfoComplete)
                        System.Threading.Thread.Sleep(1000);

                    try
                    {
                        // The passed-in ReportDir is expected to hold the subfolders SDInfo,
                        // Windows, Logs and MiniDumps. Each one becomes its own archive, with the
                        // folder name as the top-level entry because includeBaseDirectory is true.
                        ZipFile.CreateFromDirectory(Path.Combine(c.ReportDir.FullName, "SDInfo"), Path.Combine(dirCommonReport.FullName, "SDInfo.zip"),
                            CompressionLevel.Optimal, true);
                    }
                    catch (Exception ex)
                    {
                        DiagnosticServiceSystem.Logger.Warn($"{ex.Message}\r\n{ex.StackTrace}\r\n");
                    }

                    try
                    {
                        ZipFile.CreateFromDirectory(Path.Combine(c.ReportDir.FullName, "Windows"),
                            Path.Combine(dirCommonReport.FullName, "Windows.zip"), CompressionLevel.Optimal, true);
                    }
                    catch (Exception ex)
                    {
                        DiagnosticServiceSystem.Logger.Warn($"{ex.Message}\r\n{ex.StackTrace}\r\n");
                    }

                    try
                    {
                        ZipFile.CreateFromDirectory(Path.Combine(c.ReportDir.FullName, "Logs"),
                        Path.Combine(dirCommonReport.FullName, "Logs.zip"), CompressionLevel.Optimal, true);
                    }
                    catch (Exception ex)
                    {
                        DiagnosticServiceSystem.Logger.Warn($"{ex.Message}\r\n{ex.StackTrace}\r\n");
                    }
                    

                    // Only when a BRAVERIO-family creator was made during this request, since
                    // IsProcessBRAVERIO is cleared at the start of each CollectMinidumps.
                    if (IsProcessBRAVERIO)
                    {
                        try
                        {
                            /*
                            Добавил т.к. если указан старый архив DestinationFileName, то Zip.CreateEntryFromFile
                            добавляет файлы к архиву, что замедляет процесс архивирования поразительно
                            */
                            DirectoryInfo ksUser = new DirectoryInfo(Path.Combine(c.UserAppdataPath.FullName, "Welletec", "BRAVERIO-3D"));

                            // Uses the local CreateFromDirectory so that any file whose full path
                            // passes through a folder named SHAFT is left out of WELLETEC.zip.
                            CreateFromDirectory(ksUser.FullName, Path.Combine(dirCommonReport.FullName, "WELLETEC.zip"), CompressionLevel.Optimal, true,
                                (fileName) => (!fileName.Contains(Path.DirectorySeparatorChar + "SHAFT" + Path.DirectorySeparatorChar)));

                        }
                        catch (Exception ex)
                        {
                            DiagnosticServiceSystem.Logger.Warn($"{ex.Message}\r\n{ex.StackTrace}\r\n");
                        }
                    }

                    try
                    {
                        // The minidumps are stored in the common report as Dumps.zip.
                        ZipFile.CreateFromDirectory(Path.Combine(c.ReportDir.FullName, "MiniDumps"),
                            Path.Combine(dirCommonReport.FullName, "Dumps.zip"), CompressionLevel.Optimal, true);
                    }
                    catch (Exception ex)
                    {
                        DiagnosticServiceSystem.Logger.Warn($"{ex.Message}\r\n{ex.StackTrace}\r\n");
                    }

                    try
                    {
                        // Adds version.txt with this service's file version.
                        CollectExeVersion(dirCommonReport.FullName);
                    }
                    catch (Exception ex)
                    {
                        DiagnosticServiceSystem.Logger.Warn($"{ex.Message}\r\n{ex.StackTrace}\r\n");
                    }

                    // The creator's working folder is removed after archiving, so only the zipped
                    // copies remain under CommonReports.
                    c.ReportDir.Delete(true);

                    // Passes the creator's IsUponRequest and ErrorInformation through to the
                    // client's SendReportData.
                    SendReport(dirCommonReport.FullName, "Запрос", "Запрос", "Выполнен сбор информации о запущенных приложениях АСКОН.", c.IsUponRequest, c.ErrorInformation);
                }
            });

            // Sent by Log_EntryWritten from the event-log thread, so creators for crashed
            // processes are made on the actor's own thread.
            Receive<CreateReport>(r => CreateReportInstace(r));

            // Logs the path and termination details of any actor whose Terminated message reaches
            // this actor.
            Receive<Terminated>(t => DiagnosticServiceSystem.Logger.Error($"Актор {t.ActorRef.Path} был уничтожен, AddressTerminated = {t.AddressTerminated}, Existence confirmed = {t.ExistenceConfirmed}"));
        }

        /// <summary>
        /// Chooses the creator actor type from the process name and creates it as a child named
        /// Creator plus ReportId. Akka throws InvalidActorNameException when a child with that name
        /// already exists, and it is swallowed here, so a repeated request for the same process
        /// keeps the existing creator. Names with no matching case create nothing.
        /// </summary>
        private void CreateReportInstace(CreateReport r)
        {
            try
            {
                switch (r.ProcessName)
                {
                    // A Configurator process is classified by its command line, read through WMI.
                    // The checks run in order, so a command line containing both "Loodsman" and
                    // "Vertical" gets the Loodsman creator. If none of the three words matches, no
                    // creator is made.
                    case "Configurator":
                        try
                        {
                            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher($"SELECT CommandLine FROM Win32_Process WHERE ProcessId = {r.ProcessId}"))
                            {
                                using (ManagementObjectCollection results = searcher.Get())
                                {
                                    // SingleOrDefault works here because the query selects a
                                    // single process id.
                                    ManagementBaseObject result = results
                                                  .Cast<ManagementBaseObject>()
                                                  .SingleOrDefault();
                                    string CommandLine = result?["CommandLine"]?.ToString();
                                    if (CommandLine.Contains("Loodsman"))
                                        Context.ActorOf(Props.Create(() => new DiagnosticReportCreatorLoodsman(r.ProcessId, r.ProcessName, r.DisplayName)), $"Creator{r.ReportId}");
                                    else if (CommandLine.Contains("Vertical"))
                                        Context.ActorOf(Props.Create(() => new DiagnosticReportCreatorVertical(r.ProcessId, r.ProcessName, r.DisplayName)), $"Creator{r.ReportId}");
                                    else if (CommandLine.Contains("CuttingModes")) // Этот блок для конфигуратора
                                        Context.ActorOf(Props.Create(() => new DiagnosticReportCreatorCuttingRates(r.ProcessId, r.ProcessName, r.DisplayName)), $"Creator{r.ReportId}");
                                }
                            }
                        }
                        catch
                        {
                            // Any failure in the WMI lookup abandons this process without making a
                            // creator.
                            break;
                        }
                        break;
                    case "BRAVERIO":
                    case "kStudy":
                    case "kHome":
                    case "kSPDS":
                    case "kPro":
                    case "ksinvisible":
                    case "kViewer":
                        // This whole family shares one creator type and sets the flag that adds
                        // the BRAVERIO-3D user folder to the common report.
                        Context.ActorOf(Props.Create(() => new DiagnosticReportCreatorBRAVERIO(r.ProcessId, r.ProcessName, r.DisplayName)), $"Creator{r.ReportId}");
                        IsProcessBRAVERIO = true;
                        break;
                    case "LWFAuditSvc":
                    case "Loodsman":
                    case "LoodsmanAgent":
                    case "LWFDesign":
                    case "WinImport":
                    case "ImportDesigner":
                    case "AppServerLoadBalancer":
                    case "AppServerLoadTracker":
                    case "Welletec.Plm.AppServer":
                    case "LoodsmanMailService":
                    case "Welletec.Plm.AppServerNativeHost":
                        Context.ActorOf(Props.Create(() => new DiagnosticReportCreatorLoodsman(r.ProcessId, r.ProcessName, r.DisplayName)), $"Creator{r.ReportId}");
                        break;
                    case "Polynom":
                    case "PartLib":
                    case "EDA.Sync":
                    case "Administrator":
                    case "CloneDatabase":
                    case "RepairDatabase":
                    case "ReferencesEditor":
                    case "DataImport":
                    case "PolynomApiService":
                        Context.ActorOf(Props.Create(() => new DiagnosticReportCreatorPolinom(r.ProcessId, r.ProcessName, r.DisplayName)), $"Creator{r.ReportId}");
                        break;
                    case "BuildReport":
                    case "Reports":
                    case "Vertical":
                    case "ReportManager":
                    case "MigrationAssistant":
                        Context.ActorOf(Props.Create(() => new DiagnosticReportCreatorVertical(r.ProcessId, r.ProcessName, r.DisplayName)), $"Creator{r.ReportId}");
                        break;
                    case "ProfilesEditor":
                        Context.ActorOf(Props.Create(() => new DiagnosticReportCreatorProfile(r.ProcessId, r.ProcessName, r.DisplayName)), $"Creator{r.ReportId}");
                        break;
                    case "ModNorm":
                    case "CalcEditor":
                        Context.ActorOf(Props.Create(() => new DiagnosticReportCreatorModNorm(r.ProcessId, r.ProcessName, r.DisplayName)), $"Creator{r.ReportId}");
                        break;
                    case "WorkNorm":
                    case "NormConfig":
                        Context.ActorOf(Props.Create(() => new DiagnosticReportCreatorWorkNorm(r.ProcessId, r.ProcessName, r.DisplayName)), $"Creator{r.ReportId}");
                        break;
                    case "CuttingRates":
                    case "CuttingModes":
                    case "WeldingConfig":
                        Context.ActorOf(Props.Create(() => new DiagnosticReportCreatorCuttingRates(r.ProcessId, r.ProcessName, r.DisplayName)), $"Creator{r.ReportId}");
                        break;
                    case "MEditor":
                        Context.ActorOf(Props.Create(() => new DiagnosticReportCreatorEdizm(r.ProcessId, r.ProcessName, r.DisplayName)), $"Creator{r.ReportId}");
                        break;
                    default:
                        break;
                }
            }
            catch (InvalidActorNameException) { }
            catch (Exception ex)
            {
                DiagnosticServiceSystem.Logger.Error($"{ex.Message}\r\n{ex.StackTrace}");
            }
        }
        /// <summary>
        /// Ends a collection: it decides where the report goes, then always sends the notification
        /// client a timer stop, a balloon and a SendReportData in the finally block. An empty
        /// CurrentReportDir means nothing was collected. On any exception the notification turns
        /// into an error, ReportPath is cleared and the interface message becomes the error title.
        /// </summary>
        public static void SendReport(string CurrentReportDir, string ReportDisplayName, string ReportProcessName,
            string InterfaceMessage, bool IsUponRequest, string ErrorInformation = null)
        {
            string NotifyHeaderTitle = "";
            string NotifyBody = "";
            string ReportPath = "";
            string interfaceMessage = InterfaceMessage;
            int notificationType = 0;
            bool isReportCollected = true;

            int destinationType = 0;

            try
            {
                // A missing or non-numeric registry value leaves destinationType at 0, which is
                // the keep-locally case.
                int.TryParse(RegistryData.GetLocalMachineReadOnly("DestinationType", "DiagnosticSettings")?.ToString(), out destinationType);

                // The no-report case uses warning icon 2 and sends IsReportCollected = false.
                if (string.IsNullOrEmpty(CurrentReportDir))
                {
                    NotifyHeaderTitle = "Сбор информации по запросу";
                    NotifyBody = InterfaceMessage;
                    ReportPath = CurrentReportDir;
                    notificationType = 2; // ToolTipIcon.Warning
                    isReportCollected = false;
                }
                else
                {
                    // Values other than 0 and 1 fall through with empty titles and icon 0, and the
                    // report stays where it is.
                    switch (destinationType)
                    {
                        // Case 0 leaves the report in place and points the user at it.
                        case 0:

                            NotifyHeaderTitle = "Отчет готов для отправки";
                            NotifyBody = $"Локальная копия сохранена в \"{CurrentReportDir}\"";
                            ReportPath = CurrentReportDir;
                            notificationType = 1; // ToolTipIcon.Info
                            break;
                        case 1:

                            // Case 1 copies the report to ReportsPath. If that path is unset or
                            // does not exist, it uses the common ApplicationCrashReports folder,
                            // creating it if needed.
                            string strPath = RegistryData.GetLocalMachineReadOnly("ReportsPath", "DiagnosticSettings")?.ToString();
                            if (string.IsNullOrEmpty(strPath) || !Directory.Exists(strPath))
                            {
                                string defaultReportPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "WELLETEC",
                                                            "ApplicationCrashReports");
                                if (!Directory.Exists(defaultReportPath))
                                    Directory.CreateDirectory(defaultReportPath);

                                strPath = defaultReportPath;
                            }

                            Welletec.GARVANEX.DiagnosticService.Common.SendReport.SendToDisk(DiagnosticServiceSystem.AgentId, strPath, new DirectoryInfo(CurrentReportDir));
                            NotifyHeaderTitle = $"Отчет для {ReportDisplayName} сохранен";
                            // Built on the assumption that SendToDisk stores the report as
                            // strPath, then AgentId, then the report's parent folder name, then
                            // its own name. For a report in ...\CommonReports\<timestamp>, that
                            // gives strPath\<AgentId>\CommonReports\<timestamp>.
                            ReportPath = Path.Combine(strPath, DiagnosticServiceSystem.AgentId, (new DirectoryInfo(CurrentReportDir).Parent).Name, (new DirectoryInfo(CurrentReportDir).Name));

                            NotifyHeaderTitle = "Данные записаны в папку";
                            NotifyBody = strPath;
                            notificationType = 1; // ToolTipIcon.Info

                            // The local copy is deleted only after SendToDisk has returned without
                            // throwing.
                            Directory.Delete(CurrentReportDir, true);

                            break;
                    }
                }

            }
            catch (Exception ex)
            {
                DiagnosticServiceSystem.Logger.Error("Ошибка копирования архива диагностики: " + ex.Message + "\n\r" + ex.StackTrace);
                NotifyHeaderTitle = "Ошибка сохранения отчета";
                NotifyBody = ex.Message ?? "";
                notificationType = 3; // ToolTipIcon.Error
                isReportCollected = false;
                ReportPath = "";
                interfaceMessage = NotifyHeaderTitle;
            }
            finally
            {
                // Stops the client's service timer and gives the outcome title and body as the
                // reason.
                DiagnosticServiceSystem.actorSystem.SendMessageWithLogging($"akka.tcp://NotificationSystem@localhost:" +
                                                                           $"{DiagnosticServiceSystem.CurrentClientPort}/user/NotificationSupervisor/ServiceTimerDispatcher",
                                                                           new ServiceTimerData
                                                                           {
                                                                               HasTimerStarted = false,
                                                                               Reason = NotifyHeaderTitle + "\r\n" + NotifyBody
                                                                           }, DiagnosticServiceSystem.Logger);

                DiagnosticServiceSystem.actorSystem.SendMessageWithLogging($"akka.tcp://NotificationSystem@localhost:" +
                                                                               $"{DiagnosticServiceSystem.CurrentClientPort}/user/NotificationSupervisor/NotificationDispatcher",
                                                                               new ShowBalloonMessage()
                                                                               {
                                                                                   Header = NotifyHeaderTitle,
                                                                                   Message = NotifyBody,
                                                                                   Icon = notificationType,
                                                                                   IsServiceDone = true
                                                                               }, DiagnosticServiceSystem.Logger);


                // ServerType is true only for destination 0; the client receives the path of the
                // report, or an empty path when nothing was collected or saving failed.
                DiagnosticServiceSystem.actorSystem.SendMessageWithLogging($"akka.tcp://NotificationSystem@localhost:" +
                                                                          $"{DiagnosticServiceSystem.CurrentClientPort}/user/NotificationSupervisor/SendReportDispatcher",
                                                                          new SendReportData
                                                                          {
                                                                              ReportPath = ReportPath,
                                                                              InterfaceMessage = interfaceMessage,
                                                                              CollectionTime = DateTime.Now,
                                                                              CollectionType = IsUponRequest,
                                                                              IsReportCollected = isReportCollected,
                                                                              ServerType = destinationType == 0,
                                                                              ProcessName = ReportProcessName,
                                                                              ErrorInformation = ErrorInformation
                                                                          }, DiagnosticServiceSystem.Logger);
            }
            
        }
        /// <summary>
        /// Any exception in a creator child is logged and that child is stopped rather than
        /// restarted, so the retry count never comes into play. Once stopped, its name is free, and
        /// a later CreateReport can make a new creator for the same process.
        /// </summary>
        protected override SupervisorStrategy SupervisorStrategy()
        {
            return new OneForOneStrategy(maxNrOfRetries: -1, // -1 - количество попыток перезапуска в случае исключения. -1 - бесконечное количество попыток
                withinTimeRange: null,
                localOnlyDecider: ex =>
                {
                    DiagnosticServiceSystem.Logger.Error($"Сборщик данных выдал исключение\r\n{ex.Message}\r\n{ex.StackTrace}");
                    return Directive.Stop; // Stop - останавливаем актора, выдавшего исключение
                });
        }
        /// <summary>
        /// Runs on the event-log thread. It keeps only today's Error entries from ".NET Runtime" or
        /// "Application Error" whose message names a known executable. It then queues a
        /// CreateReport for every running instance of that program, and for "Application Error"
        /// entries it also starts the creator of the exact crashed process with a Go.
        /// </summary>
        private void Log_EntryWritten(object sender, EntryWrittenEventArgs e)
        {
            if (e.Entry.Source.Equals(".NET Runtime") || e.Entry.Source.Equals("Application Error")) // Перехватываем ошибки .NET Runtime
            {
                if (!string.IsNullOrEmpty(IsWelletecProcess(e.Entry.Message)) && e.Entry.EntryType == EventLogEntryType.Error)  //процесс асконовский?
                {
                    if (e.Entry.TimeGenerated.Date == DateTime.Now.Date) // сообщение пришло сегодня?
                    {
                        // The duplicate check runs before the daily reset, so an entry from the
                        // new day is compared against the previous day's list just once before
                        // that list is cleared.
                        foreach (DateTime dg in logEntriProcessed) // обработано ли уже событие?
                            if (dg == e.Entry.TimeGenerated)
                            {
                                DiagnosticServiceSystem.Logger.Info($"Log_EntryWritten: " +
                                    $"Попытка обработать событие {e.Entry.Source} 2й или более раз, произошедшее {e.Entry.TimeGenerated.ToString()}");
                                return;
                            }

                        if (dayNow.Date < DateTime.Now.Date)
                        {
                            dayNow = DateTime.Now.Date;
                            logEntriProcessed.Clear();
                            DiagnosticServiceSystem.Logger.Info($"Log_EntryWritten: Список logEntriProcessed очищен.. {DateTime.Now.ToString()}");
                        }


                        // Only "Application Error" times are remembered; ".NET Runtime" entries
                        // are never treated as duplicates.
                        if (!e.Entry.Source.Equals(".NET Runtime"))  // Событие .NET Runtime процесса более 1го раза в сутки не приходит (связано с настройкой работы Watson)
                                                                     // Поэтому добавляем список только для событий Application Error
                        {
                            logEntriProcessed.Add(e.Entry.TimeGenerated);
                        }

                        DiagnosticServiceSystem.Logger.Info($"Log_EntryWritten: Перехвачено событие: {e.Entry.Source} произошедшее {e.Entry.TimeGenerated.ToString()}");

                        // The name is taken without ".exe", as Process.GetProcessesByName expects.
                        string Process = IsWelletecProcess(e.Entry.Message);

                        // Every running instance of the program is queued, not only the one that
                        // crashed; CreateReportInstace ignores instances that already have a
                        // creator.
                        foreach (int id in GetProcessId(Process)) // КОЛЛЕКЦИЯ ID ПРОЦЕССОВ С ОДИНАКОВЫМ ИМЕНЕМ Process. Заведомо неверно считать, 
                                                                  // что при одновременном запуске нескольких экземпляров АСКОН
                                                                  // сработает обработчик события Log_EntryWritten и будет записано как 
                                                                  // минимум одно событие. Косноязычно вышло..
                        {
                            // An empty string if the process has ended or its main module cannot
                            // be read.
                            string DisplayName = GetProcessDisplayName(id);                                         // Получаем для процесса DisplayName для вставки
                                                                                                                    // в текст пустого SD
                            DiagnosticServiceSystem.actorSystem.SendMessageWithLogging($"/user/DiagnosticSupervisor/DiagnosticEventWatcher",
                                new CreateReport(id, Process, DisplayName), DiagnosticServiceSystem.Logger);
                        }

                        if (e.Entry.Source.Equals("Application Error")) // Перехватываем ошибки "Application Error" (например  "appcrash" или "clrbackgroundthreadunhandledexception"..)
                                                                          
                        {
                            // The crashed process id comes from the entry's ninth replacement
                            // string, read as hexadecimal.
                            int ProcessId = GetProcessId(e.Entry.ReplacementStrings); // В случае "Application Error" приходит входной параметр с нужным для идентификации процесса
                                                                                      // номером процесса, экземпляр которого аварийно завершился 
                            if (ProcessId != -1) // "-1" если вдруг не получилось интерпретировать параметр, получаем -1
                            {
                                // Go is sent by path to Creator plus the process id. The pause
                                // gives the actor time to handle the CreateReport messages queued
                                // above, so that child exists before Go arrives.
                                System.Threading.Thread.Sleep(1000); // Без sleep не срабатывает!

                                DiagnosticServiceSystem.actorSystem.SendMessageWithLogging($"akka.tcp://NotificationSystem@localhost:" +
                                                                                           $"{DiagnosticServiceSystem.CurrentClientPort}/user/NotificationSupervisor/ServiceTimerDispatcher",
                                                                                           new ServiceTimerData
                                                                                           {
                                                                                               HasTimerStarted = true,
                                                                                               Reason = e.Entry.Message
                                                                                           }, DiagnosticServiceSystem.Logger);

                                // Without IsUponRequest, this Go is a crash-driven run, and the
                                // event message is passed along as its ErrorInformation.
                                DiagnosticServiceSystem.actorSystem.SendMessageWithLogging($"/user/DiagnosticSupervisor/DiagnosticEventWatcher/Creator{ProcessId.ToString()}",
                                                                                            new Go() { ErrorInformation = e.Entry.Message }, DiagnosticServiceSystem.Logger);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Returns the ids of all running processes with this name, or an empty list when none is
        /// running.
        /// </summary>
        private List<int> GetProcessId(string ProcessName)
        {
            List<int> ProcessIdList = new List<int>();

            Process[] processes = Process.GetProcessesByName(ProcessName);
            foreach (Process process in processes)
                ProcessIdList.Add(process.Id);

            return ProcessIdList;
        }
        /// <summary>
        /// Example: a replacement string "0x1f4" converts to 500, because base-16 conversion
        /// accepts the 0x prefix. Too few strings or a value that is not valid hex returns -1.
        /// </summary>
        private int GetProcessId(string[] ReplacementStrings)
        {
            try
            {
                return Convert.ToInt32(ReplacementStrings[8], 16);
            }
            catch { }
            return -1;
        }
        /// <summary>
        /// Builds "ProductName ProductVersion" from the main module's version info. It returns an
        /// empty string when the process has exited, the module cannot be read, or it has no
        /// version info.
        /// </summary>
        private string GetProcessDisplayName(int ProcessId)
        {
            string DisplayName = "";
            try
            {
                Process process = Process.GetProcessById(ProcessId);
                FileVersionInfo vi = process.MainModule?.FileVersionInfo;

                if (vi != null)
                {
                    DisplayName = vi.ProductName + " " + vi.ProductVersion;
                }
            }
            catch (ArgumentException) { }                              // процесс уже завершился
            catch (InvalidOperationException) { }                      // процесс завершился до чтения MainModule
            catch (System.ComponentModel.Win32Exception) { }           // нет доступа к MainModule
            return DisplayName;
        }
        private string IsWelletecProcess(string Message)
        {
            foreach (string ProcessName in WelletecProcesses)
            {
                // The match is case-insensitive and needs the name to be followed directly by
                // ".EXE", so "LOODSMAN.EXE" does not match inside "LOODSMANAGENT.EXE".
                if (Message.ToUpper().Contains(ProcessName.ToUpper() + ".EXE"))
                    return ProcessName;
            }

            // An empty result means the message names no listed program; Log_EntryWritten tests
            // for this with IsNullOrEmpty.
            return "";
        }
        /// <summary>
        /// Writes the file version of the running service assembly to version.txt in the report
        /// folder, overwriting any existing file.
        /// </summary>
        internal static void CollectExeVersion(string ReportDir)
        {
            string agentVersion = FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).FileVersion;

            string filepath = Path.Combine(ReportDir, "version.txt");
            File.WriteAllText(filepath, agentVersion);
        }
        /// <summary>
        /// Like ZipFile.CreateFromDirectory, but each file's full path is first passed to filter
        /// and only accepted files are added. Only files get entries, so empty subfolders are not
        /// stored. A file that cannot be added is logged and skipped, and the archive is still
        /// completed.
        /// </summary>
        public static void CreateFromDirectory(string sourceDirectoryName, string destinationArchiveFileName, CompressionLevel compressionLevel,
                                               bool includeBaseDirectory, Predicate<string> filter)
        {
            // Empty strings are rejected here as well as null.
            if (string.IsNullOrEmpty(sourceDirectoryName))
                throw new ArgumentNullException("sourceDirectoryName");

            if (string.IsNullOrEmpty(destinationArchiveFileName))
                throw new ArgumentNullException("destinationArchiveFileName");

            // All files in the folder and its subfolders are listed before the archive is opened,
            // and entryNames[i] matches files[i] by index.
            string[] files = Directory.GetFiles(sourceDirectoryName, "*", SearchOption.AllDirectories);
            string[] entryNames = GetEntryNames(files, sourceDirectoryName, includeBaseDirectory);

            // FileMode.Create truncates an existing archive, so entries are never appended to an
            // old report of the same name.
            using (FileStream f = new FileStream(destinationArchiveFileName, FileMode.Create))
            {
                using (var archive = new ZipArchive(f, ZipArchiveMode.Create))
                {
                    for (int i = 0; i < files.Length; i++)
                    {
                        if (filter(files[i]))
                        {
                            try
                            {
                                archive.CreateEntryFromFile(files[i], entryNames[i], compressionLevel);
                            }
                            catch (Exception ex)
                            {
                                DiagnosticServiceSystem.Logger.Error($"{ex.Message}\r\n{ex.StackTrace}\r\n");
                            }
                        }

                    }
                }
            }
        }
        /// <summary>
        /// Turns full file paths into archive entry names by cutting off the source folder prefix
        /// and the separator after it. Example: with source "C:\A\B" and includeBaseName true, the
        /// prefix becomes "C:\A", the length is 4 plus 1 for the separator, and "C:\A\B\x.txt"
        /// becomes "B\x.txt". With includeBaseName false it becomes "x.txt".
        /// </summary>
        private static string[] GetEntryNames(string[] names, string sourceFolder, bool includeBaseName)
        {
            if (names == null || names.Length == 0)
                return new string[0];

            // When the source is a root folder, GetDirectoryName returns null and the length below
            // stays 0, so the full paths become the entry names.
            if (includeBaseName)
                sourceFolder = Path.GetDirectoryName(sourceFolder);

            int length = string.IsNullOrEmpty(sourceFolder) ? 0 : sourceFolder.Length;
            // The separator is counted only when the folder path does not already end with one, so
            // "C:\A\" and "C:\A" both give entries that start after the backslash.
            if (length > 0 && sourceFolder != null && sourceFolder[length - 1] != Path.DirectorySeparatorChar && sourceFolder[length - 1] != Path.AltDirectorySeparatorChar)
                length++;

            string[] result = new string[names.Length];
            for (int i = 0; i < names.Length; i++)
            {
                // Relies on every listed file lying under the source folder, as Directory.GetFiles
                // guarantees for its results.
                result[i] = names[i].Substring(length);
            }

            return result;
        }
    }
}
