using System;
using System.Collections.Specialized;
using System.IO;
using System.IO.Compression;
using System.ComponentModel;
using System.Threading;
using System.Xml.Linq;

using Welletec.Toolkit;
using Welletec.BraverioRPC;

namespace Welletec.KDPackageBuilder
{
    /// <summary>
    /// Performs building kdpckg files in a background process.
    /// </summary>
    public sealed class BackgroundKDPackageBuilder : BackgroundWorker
    {
        /// <summary>
        /// Gets the pathname of the html report (empty if the report was not created).
        /// </summary>
        public string HtmlReportPathname
        {
            get { return _htmlReportPathname.GetCopy(); }
            // Null is stored as an empty string so the getter never returns null.
            private set { _htmlReportPathname.Assign(value ?? ""); }
        }

        /// <summary>
        /// Hides the base overload: the worker is started only with build parameters.
        /// </summary>
        private new void RunWorkerAsync(object argument)
        {
        }

        /// <summary>
        /// Hides the base overload: the worker is started only with build parameters.
        /// </summary>
        private new void RunWorkerAsync()
        {
        }

        /// <summary>
        /// Pathname of the html report
        /// </summary>
        private StringThreadSafeSlim _htmlReportPathname = new StringThreadSafeSlim();

        /// <summary>
        /// Initializes an instance of the <see cref="T:BackgroundKDPackageBuilder"/> class.
        /// </summary>
        public BackgroundKDPackageBuilder()
        {
            //
            // Support progress reporting
            // 
            WorkerReportsProgress = true;

            //
            // Support cancelation
            //
            WorkerSupportsCancellation = true;

            //
            // Initializes the BraverioRPC API for managed language
            //
            XMessage.LoadTypes();
        }

        /// <summary>
        /// Executes a background operation.
        /// </summary>
        /// <param name="kdPackageBuildParameters">The kdpckg builds parameters.</param>
        /// <param name="settings">The settings of KDocPackageBuilder</param>
        /// <param name="enableUITester">The switch of the KomInterfaceTester window (if it need)</param>
        public void RunWorkerAsync(KDPackageBuildParameters kdPackageBuildParameters, BuilderSettings settings, bool enableUITester)
        {
            var asyncArguments = new BuildParameters(kdPackageBuildParameters, settings, enableUITester);
            base.RunWorkerAsync(asyncArguments);
        }

        /// <summary>
        /// Runs on the worker thread. Every failure ends by throwing, so RunWorkerCompleted sees
        /// Error set; details go out earlier through ReportProgress, hence the empty exception
        /// messages.
        /// </summary>
        protected override void OnDoWork(DoWorkEventArgs eArgs)
        {
            var buildParams = (BuildParameters)eArgs.Argument;

            var message = new XMessage();
            var log = new BuildLogWriter();
            try
            {
                // The log must be open before anything else, because later steps write to it and
                // close it on each exit path.
                log.Open(buildParams.LogPathname);
            }
            catch (Exception e)
            {
                throw new SystemException(e.Message);
            }

            message.Cast(MessageType.BraverioRpcController_try_create_KServer);
            ReportProgress(1, message.XmlString);

            //
            // Starts the K-RPC Server and make the connection to it
            //
            var kController = new KController();
            // If the server cannot be started, the log is closed to keep its XML well formed
            // before failing.
            if (!kController.CreateKServer(buildParams.KControllerTracerLogPathname,
                                            buildParams.KServerTracerLogPathname,
                                            buildParams.TraceBufferingMode,
                                            buildParams.BraverioRPC_WaitStartTimeoutInSec,
                                            buildParams.BraverioRPC_WaitExitTimeoutInSec,
                                            buildParams.EnabledUITester))
            {
                message.Cast(MessageType.BraverioRpcServer_complete_abnormally);
                message["str_What"] = kController.LastErrorMessageText;
                ReportProgress(2, message.XmlString);
                log.Close();
                throw new SystemException("");
            }

            //
            // Sends the initial message.
            //
            message.Deserialize(buildParams.InitialMessage);
            // The same XMessage instance is reused for every receive and report, so its XmlString
            // must be taken before the next Cast or receive.
            kController.SendMessage(message);

            //  this code waits for "exit" messages only
            var state = BuildState.buildingContinues;
            try
            {
                // Polls until an exit title arrives or cancellation is requested; there is no time
                // limit here, only in the cancel wait below.
                while (state == BuildState.buildingContinues)
                {
                    if (CancellationPending)
                    {
                        state = BuildState.Cancel;
                        continue;
                    }

                    // message receive
                    if (kController.TryReceiveMessage(message))
                    {
                        var xmlString = message.XmlString;
                        log.Write(xmlString);
                        ReportProgress(2, xmlString);

                        // A title in both lists counts as a normal exit because the normal list is
                        // checked first.
                        if (buildParams.NormallyExitMessagesTitles.Contains(message.Title))
                            state = BuildState.normallyExit;
                        else if (buildParams.AbnormallyExitMessagesTitles.Contains(message.Title))
                            state = BuildState.abnormallyExit;
                    }
                }
            }
            catch (Exception e)
            {
                message.Cast(MessageType.KDPackageBuilder_complete_abnormally);
                message["str_What"] = e.Message;
                ReportProgress(2, message.XmlString);
                kController.TerminateKServer();
                log.Close();
                throw new SystemException("");
            }

            // On abnormal exit the server is shut down and the worker fails; no report or archive
            // is produced.
            if (state == BuildState.abnormallyExit)
            {
                kController.ShutdownKServer();
                log.Close();
                throw new SystemException("");
            }

            if (state == BuildState.Cancel)
            {
                try
                {
                    // Cancel is set before sending so the result is reported as cancelled even if
                    // a later step throws.
                    eArgs.Cancel = true;
                    kController.SendCancellationMessage();

                    // Waiting loop for "normal exit" message or "abnormal exit" message
                    message.Cast(MessageType.BackgroundKDPackageBuilder_cancel_build_start);
                    message["uint_remaining_time"] = buildParams.BraverioRPC_WaitExitTimeoutInSec.ToString();
                    ReportProgress(2, message.XmlString);
                    // After the cancel request, the server gets up to
                    // BraverioRPC_WaitExitTimeoutInSec to answer with an exit message. Example: with
                    // a 30 s timeout and 12 s elapsed, 18 is reported as remaining.
                    var startTime = DateTime.Now;
                    var waitMessage = true;
                    var remainigTimeMessage = new XMessage(MessageType.BackgroundKDPackageBuilder_cancel_build_wait);
                    var elapsed = DateTime.Now - startTime;
                    while (waitMessage && elapsed.TotalSeconds <= buildParams.BraverioRPC_WaitExitTimeoutInSec)
                    {
                        // Elapsed seconds never exceed the timeout inside the loop, so this
                        // unsigned subtraction cannot wrap.
                        remainigTimeMessage["uint_remaining_time"] = (buildParams.BraverioRPC_WaitExitTimeoutInSec - (int)elapsed.TotalSeconds).ToString();
                        ReportProgress(2, remainigTimeMessage.XmlString);
                        if (kController.TryReceiveMessage(message))
                        {
                            log.Write(message.XmlString);
                            waitMessage = !buildParams.NormallyExitMessagesTitles.Contains(message.Title)
                                            && !buildParams.AbnormallyExitMessagesTitles.Contains(message.Title);
                        }
                        // Short sleep keeps the wait loop from spinning while reporting progress
                        // about every 50 ms.
                        Thread.Sleep(50);
                        elapsed = DateTime.Now - startTime;
                    }

                    // Creating message about canceling by user and console output
                    message.Cast(MessageType.KDPackageBuilder_complete_abnormally);
                    message["str_What"] = "CanceledByUser";
                    
                    // No exit message within the timeout means the server is forcibly terminated
                    // instead of shut down; only then is the cancel record added to the log.
                    if (waitMessage)
                    {
                        kController.TerminateKServer();
                        log.Write(message.XmlString);
                    }
                    else
                        kController.ShutdownKServer();
                    
                    ReportProgress(2, message.XmlString);
                }
	            catch (Exception e)
	            {
	                message.Cast(MessageType.KDPackageBuilder_complete_abnormally);
	                message["str_What"] = e.Message;
	                ReportProgress(2, message.XmlString);
	                kController.TerminateKServer();
	                throw new SystemException("");
                }
	            finally
	            {
	                log.Close();
                }
                throw new SystemException("");
            }

            // The server is shut down and the log closed before the XSLT step, since the transform
            // reads the finished log file.
            kController.ShutdownKServer();
            log.Close();

            try
            {
                //
                // Creates the html report (transform the log xml file with xslt file)
                //
                message.Cast(MessageType.KDPackageBuilder_build_report);
                ReportProgress(3, message.XmlString);
                if (File.Exists(buildParams.LogPathname))
                {
                    var htmlPathname = Path.ChangeExtension(buildParams.LogPathname, ".html");
                    // The report sits next to the log with the same name and an .html extension.
                    buildParams.LogTransformator.Transform(buildParams.LogPathname, htmlPathname);
                    HtmlReportPathname = htmlPathname;
                }
                else
                    HtmlReportPathname = "";

                //
                // Creates the archive of kdpackage
                //
                if (buildParams.EnableArchiving)
                {
                    // The file list comes from the closed log: each completed-document and
                    // completed-file record adds one pathname to archive.
                    var xmlDoc = XDocument.Load(buildParams.LogPathname);

                    var pathnameSet = new StringCollection();
                    foreach (XElement xe in xmlDoc.Element("KDPackageBuilderLog").Elements("KDPackageBuilder_KDoc_processing_complete"))
                        pathnameSet.Add(xe.Element("str_PackageKDocPathname").Value);
                    
                    foreach (XElement xe in xmlDoc.Element("KDPackageBuilderLog").Elements("KDPackageBuilder_NotKDocFile_processing_complete"))
                        pathnameSet.Add(xe.Element("str_PackageFilePathname").Value);

                    message.Cast(MessageType.KDPackageBuilder_archive_start);
                    message["uint_Number_of_files"] = pathnameSet.Count.ToString();
                    ReportProgress(4, message.XmlString);

                    var basedDirectoryPathname = Path.GetDirectoryName(buildParams.LogPathname);
                    // Entry names are the pathnames relative to the log's folder; this assumes
                    // every packaged file lies under that folder, or Substring gives a wrong name
                    // or throws.
                    var ind = basedDirectoryPathname.Length + 1;
                    using (var archive = ZipFile.Open(buildParams.ArchivePathname, ZipArchiveMode.Create))
                    {
                        message.Cast(MessageType.KDPackageBuilder_archive_continue);

                        var i = pathnameSet.Count;
                        foreach (string pathname in pathnameSet)
                        {
                            archive.CreateEntryFromFile(pathname, pathname.Substring(ind));
                            i--;
                            message["uint_Number_of_files"] = i.ToString();
                            ReportProgress(4, message.XmlString);
                            // Cancelling mid-archive stops adding entries; the partial archive is
                            // disposed first and then deleted below.
                            if (CancellationPending)
                                    break;
                        }
                    }
                    //если нажали Cancel, уже созданный архив удаляется
                    if (CancellationPending)
                        File.Delete(buildParams.ArchivePathname);
                }
            }
            catch (Exception e)
            {
                message.Cast(MessageType.KDPackageBuilder_complete_abnormally);
                message["str_What"] = e.Message;
                ReportProgress(2, message.XmlString);
                throw new SystemException("");
            }
        }

        /// <summary>
        /// Field indicates building state of <see cref="KDPackageBuilder.exe"/>.</summary>
        private enum BuildState : byte
        {
            /// <summary>
            /// Use this field for set state when building continues
            /// </summary>
            buildingContinues = 0,
            /// <summary>
            /// Use this if user wants to break operation
            /// </summary>
            Cancel = 1,
            /// <summary>
            /// Use this variable for set state when building has finished normally
            /// </summary>
            normallyExit = 2,
            /// <summary>
            /// Use this variable for set state when building has finished abnormally
            /// </summary>
            abnormallyExit = 3
        }
    }

    /// <summary>
    /// The building parameters.
    /// </summary>
    internal sealed class BuildParameters
    {
        /// <summary>
        /// Gets the initial message.
        /// </summary>
        /// <value>The initial message.</value>
        public string InitialMessage { get; private set; }

        /// <summary>
        /// Gets a value indicating whether trace buffering mode is enabled.
        /// </summary>
        /// <value><c>true</c> if trace buffering mode is enabled; otherwise, <c>false</c>.</value>
        public bool TraceBufferingMode { get; private set; }

        /// <summary>
        /// Gets a value indicating whether archiving is enabled.
        /// </summary>
        /// <value><c>true</c> if archiving is enabled; otherwise, <c>false</c>.</value>
        public bool EnableArchiving { get; private set; }

        /// <summary>
        /// Gets the log pathname.
        /// </summary>
        /// <value>The log pathname.</value>
        public string LogPathname { get; private set; }

        /// <summary>
        /// Gets the archive pathname.
        /// </summary>
        /// <value>The archive pathname.</value>
        public string ArchivePathname { get; private set; }

        /// <summary>
        /// Gets the K-Controller tracer log pathname.
        /// </summary>
        /// <value>The K-Controller tracer log pathname.</value>
        public string KControllerTracerLogPathname { get; private set; }

        /// <summary>
        /// Gets the K-Server tracer log pathname.
        /// </summary>
        /// <value>The K-Server tracer log pathname.</value>
        public string KServerTracerLogPathname { get; private set; }

        /// <summary>
        /// Gets the braverio RPC_ wait start timeout in sec.
        /// </summary>
        /// <value>The braverio RPC_ wait start timeout in sec.</value>
        public uint BraverioRPC_WaitStartTimeoutInSec { get; private set; }

        /// <summary>
        /// Gets the braverio RPC_ wait exit timeout in sec.
        /// </summary>
        /// <value>The braverio RPC_ wait exit timeout in sec.</value>
        public uint BraverioRPC_WaitExitTimeoutInSec { get; private set; }

        /// <summary>
        /// Gets the XSLT compiled transform.
        /// </summary>
        /// <value>The XSLT compiled transform.</value>
        public System.Xml.Xsl.XslCompiledTransform LogTransformator { get; private set; }

        /// <summary>
        /// Gets the normally exit messages titles.
        /// </summary>
        /// <value>The normally exit messages titles.</value>
        public StringCollection NormallyExitMessagesTitles { get; private set; }

        /// <summary>
        /// Gets the abnormally exit messages titles.
        /// </summary>
        /// <value>The abnormally exit messages titles.</value>
        public StringCollection AbnormallyExitMessagesTitles { get; private set; }
        
        /// <summary>
        /// Gets a value indicating whether enable UI tester.
        /// This variable is get only for <see cref="BraverioRPC_Wrapper.dll"/>.
        /// If it is equals <c>true</c> the BraverioRPC UI task force is shown.
        /// </summary>
        /// <value><c>true</c> if enable UI tester parametr; otherwise <c>false</c>.</value>
        public bool EnabledUITester { get; private set; }

        /// <summary>
        /// Initializes instance of the <see cref="T:BuildParameters"/> class.
        /// </summary>
        /// <param name="kdPackageBuildParameters">The KDock Package parameters.</param>
        /// <param name="settings">The <see cref="KDPackageBuilder"/> settings.</param>
        /// <param name="enableUITester">if set to <c>true</c> [enable UI tester].</param>
        public BuildParameters(KDPackageBuildParameters kdPackageBuildParameters, BuilderSettings settings, bool enableUITester)
        {
            // The build parameters are sent to the server as one unformatted XML string.
            InitialMessage = kdPackageBuildParameters.ToXml().ToString(SaveOptions.DisableFormatting);
            TraceBufferingMode = kdPackageBuildParameters.TraceBufferingMode;

            // One builder is reused for the log, archive and tracer names, so all share one time
            // stamp and differ only by prefix and extension.
            var pathnameBuilder = new PathnameWithDateTimeStampBuilder(kdPackageBuildParameters.KDPackageSettings.PackageFolderPathname,
                                                                        settings.PackageBuilder_LogNamePrefix,
                                                                        ".xml",
                                                                        settings.LogName_DateTimeStampFormat);

            // Create xml log file
            LogPathname = pathnameBuilder.ToString();

            EnableArchiving = kdPackageBuildParameters.EnableArchiving;
            if (EnableArchiving)
            {
                // Create archive pathname
                pathnameBuilder.FilenamePrefix = settings.Package_ArchiveNamePrefix;
                pathnameBuilder.ExtWithDot = ".zip";
                ArchivePathname = pathnameBuilder.ToString();
            }

            // Create tracer log pathnames
            KControllerTracerLogPathname = "";
            // Empty tracer pathnames are passed on when tracing is off.
            KServerTracerLogPathname = "";
            if (kdPackageBuildParameters.EnableTracer)
            {
                pathnameBuilder.ExtWithDot = ".txt";

                // Create tracer log pathname for KC
                pathnameBuilder.FilenamePrefix = settings.BraverioRPC_ControllerTracer_LogNamePrefix;
                KControllerTracerLogPathname = pathnameBuilder.ToString();

                // Create tracer log pathname for KS
                pathnameBuilder.FilenamePrefix = settings.BraverioRPC_ServerTracer_LogNamePrefix;
                KServerTracerLogPathname = pathnameBuilder.ToString();
            }


            BraverioRPC_WaitStartTimeoutInSec = settings.BraverioRPC_WaitStartTimeoutInSec;
            BraverioRPC_WaitExitTimeoutInSec = settings.BraverioRPC_WaitExitTimeoutInSec;

            LogTransformator = new System.Xml.Xsl.XslCompiledTransform();
            // The XSLT is compiled once per build from the settings text; invalid XSLT makes this
            // constructor throw before the worker starts.
            using (var reader = new StringReader(settings.ReportXSLTrasformation))
            using (var xmlReader = System.Xml.XmlReader.Create(reader))
                LogTransformator.Load(xmlReader);

            // Titles are copied so later changes to the settings collections do not affect a
            // running build.
            NormallyExitMessagesTitles = new StringCollection();
            foreach (string title in settings.NormallyExitMessagesTitles)
                NormallyExitMessagesTitles.Add(title);

            AbnormallyExitMessagesTitles = new StringCollection();
            foreach (string title in settings.AbnormallyExitMessagesTitles)
                AbnormallyExitMessagesTitles.Add(title);

            EnabledUITester = enableUITester;
        }
    }

    /// <summary>
    /// The log writer.
    /// </summary>
    internal class BuildLogWriter
    {
        /// <summary>
        /// Initializes instance of the <see cref="T:BuildLogWriter"/> class.
        /// </summary>
        public BuildLogWriter()
        {
           _xmlWriter = null;
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="T:BuildLogWriter"/> class.
        /// </summary>
        ~BuildLogWriter()
        {
            if(_xmlWriter != null)
                _xmlWriter.Close();
        }

        /// <summary>
        /// Opens the specified log pathname.
        /// </summary>
        /// <param name="logPathname">The log pathname.</param>
        public void Open(string logPathname)
        {
            var settings = new System.Xml.XmlWriterSettings();
            settings.Indent = true;
            settings.Encoding = System.Text.Encoding.Unicode;

            // The document is written with UTF-16 encoding and indentation; the root element stays
            // open until Close.
            _xmlWriter = System.Xml.XmlWriter.Create(logPathname, settings);
            _xmlDoc = new System.Xml.XmlDocument();
            _xmlWriter.WriteStartElement("KDPackageBuilderLog");
        }

        /// <summary>
        /// Writes the specified XML string.
        /// </summary>
        /// <param name="xmlString">The XML string.</param>
        public void Write(string xmlString)
        {
            _xmlDoc.LoadXml(xmlString);
            // Messages carrying a notForReport attribute on their root are left out of the log.
            if (_xmlDoc.DocumentElement.Attributes["notForReport"] == null)
            {
                _xmlDoc.DocumentElement.WriteTo(_xmlWriter);
                // Flushing after each record keeps the log on disk current during a long build.
                _xmlWriter.Flush();
            }
        }

        /// <summary>
        /// Closes this instance.
        /// </summary>
        public void Close()
        {
            // Close ends the root element, so calling it twice or before Open throws on the null
            // writer.
            _xmlWriter.WriteEndElement();
            _xmlWriter.WriteEndDocument();
            _xmlWriter.Flush();
            _xmlWriter.Close();
            _xmlWriter = null;
            _xmlDoc = null;
        }
        
        /// <summary>
        /// XML writer for the build report
        /// </summary>
        private System.Xml.XmlWriter _xmlWriter;

        /// <summary>
        /// XML document for the build report
        /// </summary>
        private System.Xml.XmlDocument _xmlDoc;
    }
}
