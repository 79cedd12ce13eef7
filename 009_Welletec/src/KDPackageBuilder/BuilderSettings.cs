using System;
using System.Collections.Specialized;
using System.Linq;
using System.IO;
using System.Xml.Serialization;

using Welletec.Toolkit;


namespace Welletec.KDPackageBuilder
{
    /// <summary>
    /// Contains builder settings
    /// </summary>
    [Serializable]
    public class BuilderSettings
    {
        private bool IsValidNamePrefix(string namePrefix)
        {
            // A prefix must be non-empty and fit in a file name; null makes this throw.
            return namePrefix.Length > 0 && !InvalidPathnameChars.ContainsInvalidPathnameChar(namePrefix);
        }

        [XmlIgnore]
        public string ReportXSLTrasformation { get; set; }

        /// <summary>
        /// Logfile name prefix: [LogFilePrefix]_dateTimeStamp.xml (default := "_KDPackageBuilderLog_".)
        /// </summary>
        string _PackageBuilder_LogNamePrefix;
        public string PackageBuilder_LogNamePrefix
        {
            get 
            {
                return _PackageBuilder_LogNamePrefix;
            }
            set
            {
                // Invalid values are replaced by the default rather than rejected, so a bad
                // settings file still yields usable names.
                _PackageBuilder_LogNamePrefix = IsValidNamePrefix(value) ? value
                                                                         : "_KDPackageBuilderLog_";
            }
        }

        /// <summary>
        /// Archive file name prefix: [ArchivePrefix]_dateTimeStamp.zip (default := "_KDPackageArchive_".)
        /// </summary>
        string _Package_ArchiveNamePrefix;
        public string Package_ArchiveNamePrefix
        {
            get
            {
                return _Package_ArchiveNamePrefix;
            }
            set
            {
                _Package_ArchiveNamePrefix = IsValidNamePrefix(value) ? value
                                                                      : "_KDPackageArchive_";
            }
        }

        /// <summary>
        /// Tracer log file name prefix of the K-Controller module when trace mode is enabled : [LogFilePrefix]_dateTimeStamp.txt (default := "_KControllerTraceLog_".)
        /// </summary>
        string _BraverioRPC_ControllerTracer_LogNamePrefix;
        public string BraverioRPC_ControllerTracer_LogNamePrefix
        {
            get
            {
                return _BraverioRPC_ControllerTracer_LogNamePrefix;
            }
            set
            {
                _BraverioRPC_ControllerTracer_LogNamePrefix = IsValidNamePrefix(value) ? value
                                                                                     : "_KControllerTraceLog_";
            }
        }

        /// <summary>
        /// Tracer log file name prefix of the K-Server module when trace mode is enabled : [LogFilePrefix]_dateTimeStamp.txt (default := "_KServerTraceLog_".)
        /// </summary>
        string _BraverioRPC_ServerTracer_LogNamePrefix;
        public string BraverioRPC_ServerTracer_LogNamePrefix
        {
            get
            {
                return _BraverioRPC_ServerTracer_LogNamePrefix;
            }
            set
            {
                _BraverioRPC_ServerTracer_LogNamePrefix = IsValidNamePrefix(value) ? value
                                                                                 : "_KServerTraceLog_";
            }
        }

        /// <summary>
        /// Format string for DateTime.ToString(). (default := "{dd-MM-yyyy}_{HH-mm-ss}".)
        /// </summary>
        string _LogName_DateTimeStampFormat;
        public string LogName_DateTimeStampFormat
        {
            get
            {
                return _LogName_DateTimeStampFormat;
            }
            set
            {
                // The format must contain all six date and time fields, so each stamp is unique to
                // the second; anything else falls back to the default.
                _LogName_DateTimeStampFormat = IsValidNamePrefix(value)
                                               && value.Contains("dd")
                                               && value.Contains("MM")
                                               && value.Contains("yyyy")
                                               && value.Contains("HH")
                                               && value.Contains("mm")
                                               && value.Contains("ss")
                                                ? value
                                                : "{dd-MM-yyyy}_{HH-mm-ss}";
            }
        }

        /// <summary>
        /// Minimal time in seconds for waiting the KDPackageBuilder process start (default = 15sec, min = 15sec).
        /// </summary>
        uint _braverioRPC_WaitStartTimeoutInSec;
        public uint BraverioRPC_WaitStartTimeoutInSec
        {
            get
            {
                return _braverioRPC_WaitStartTimeoutInSec;
            }
            set
            {
                // Values below 15 s are raised to 15 s.
                _braverioRPC_WaitStartTimeoutInSec = value < 15 ? 15 : value;
            }
        }

        /// <summary>
        /// Minimal time in seconds for waiting the KDPackageBuilder process exit (default = 30sec, min = 30sec).
        /// </summary>
        uint _braverioRPC_WaitExitTimeoutInSec;
        public uint BraverioRPC_WaitExitTimeoutInSec
        {
            get
            {
                return _braverioRPC_WaitExitTimeoutInSec;
            }
            set
            {
                // Values below 30 s are raised to 30 s; this also bounds the wait after a cancel.
                _braverioRPC_WaitExitTimeoutInSec = value < 30 ? 30 : value;
            }
        }

        /// <summary>
        /// Not read from the settings file; these lists must be filled in code after Load.
        /// </summary>
        [XmlIgnore]
        public StringCollection NormallyExitMessagesTitles { get; private set; }

        [XmlIgnore]
        public StringCollection AbnormallyExitMessagesTitles { get; private set; }

        /// <summary>
        /// Initializes a new instance of the class BuilderSettings
        /// </summary>
        public BuilderSettings()
        {
            //
            // General section
            //
            PackageBuilder_LogNamePrefix = "_KDPackageBuilderLog_";
            Package_ArchiveNamePrefix = "_KDPackageArchive_";

            BraverioRPC_ControllerTracer_LogNamePrefix = "_KControllerTraceLog_";
            BraverioRPC_ServerTracer_LogNamePrefix = "_KServerTraceLog_";

            LogName_DateTimeStampFormat = "{dd-MM-yyyy}_{HH-mm-ss}";
            BraverioRPC_WaitStartTimeoutInSec = 15;
            BraverioRPC_WaitExitTimeoutInSec = 30;

            NormallyExitMessagesTitles = new System.Collections.Specialized.StringCollection();
            AbnormallyExitMessagesTitles = new System.Collections.Specialized.StringCollection();
        }

        /// <summary>
        /// Performs loading the <see cref="BuilderSettings"/>.
        /// </summary>
        /// <param name="filename">a file name for read.</param>
        /// <returns></returns>
        public static BuilderSettings Load(string filename)
        {
            // XmlSerializer calls the constructor first, so defaults hold for any element missing
            // from the file, and each value read goes through the validating setters.
            var xmlSerializer = new XmlSerializer(typeof(BuilderSettings));
            using (var sr = File.OpenRead(filename))
                return (BuilderSettings)xmlSerializer.Deserialize(sr);
        }
    }
}
