/*
 * Observable record of one diagnostic report: its collection and server types, directory, process
 * name, timestamps and send state. Each setter stores its value and raises PropertyChanged with
 * the property's name. Setting a nonzero ErrorID also queries the notification control's SQLite
 * engine for that error's message, header and link. The send window shows these in a popup when it
 * closes.
 */
using Welletec.AU.DiagnosticNotificationPlugin.Controls;
using System;
using System.Data;
using System.Data.SQLite;

namespace Welletec.AU.DiagnosticNotificationPlugin.ViewModels
{
    /// <summary>
    /// Информация об отчете
    /// </summary>
    public class DiagnosticReportContainer : BaseViewModel
    {
        public DiagnosticReportContainer() { }

        private DiagnosticCollectionType collectiontype;
        /// <summary>
        /// The send window's constructor writes CollectionType to the log.
        /// </summary>
        public DiagnosticCollectionType CollectionType
        {
            get => collectiontype;
            set
            {
                collectiontype = value;
                OnPropertyChanged("CollectionType");
            }
        }

        private DiagnosticServerType servertype;
        public DiagnosticServerType ServerType
        {
            get => servertype;
            set
            {
                servertype = value;
                OnPropertyChanged("ServerType");
            }
        }


        /// <summary>
        /// Directory path of the report; the send window wraps it in a DirectoryInfo and creates
        /// the directory if it is missing.
        /// </summary>
        private string reportparh;
        public string ReportPath
        {
            get => reportparh;
            set
            {
                reportparh = value;
                OnPropertyChanged("ReportPath");
            }
        }

        /// <summary>
        /// The send window sets this to true only after a send has returned without an exception.
        /// </summary>
        private bool issent;
        public bool IsSent
        {
            get => issent;
            set
            {
                issent = value;
                OnPropertyChanged("IsSent");
            }
        }

        private bool iscollected;
        public bool IsCollected
        {
            get => iscollected;
            set
            {
                iscollected = value;
                OnPropertyChanged("IsCollected");
            }
        }

        private DateTime reportdatetime;
        public DateTime ReportDateTime
        {
            get => reportdatetime;
            set
            {
                reportdatetime = value;
                OnPropertyChanged("ReportDateTime");
            }
        }

        private string reportinformation;
        public string ReportInformation
        {
            get => reportinformation;
            set
            {
                reportinformation = value;
                OnPropertyChanged("ReportInformation");
            }
        }


        private string processname;
        public string ProcessName
        {
            get => processname;
            set
            {
                processname = value;
                OnPropertyChanged("ProcessName");
            }
        }

        /// <summary>
        /// id ошибки, вызвавшей создание отчета. (0 - нет ошибки, >0 - коды ошибок) 
        /// </summary>
        private int errorid;
        /// <summary>
        /// Stores the id first; for any nonzero value it then loads columns 0, 1 and 2 of the first
        /// result row as message, header and link. Any failure, including an empty result, is
        /// swallowed and leaves the three error properties unchanged. Setting 0 does not clear them
        /// either. PropertyChanged for ErrorID is raised only after the lookup.
        /// </summary>
        public int ErrorID
        {
            get => errorid;
            set
            {
                errorid = value;
                if (value != 0)
                {
                    try
                    {
                        DataTable CurDT = DiagnosticNotificationControl.ViewModel.SQLEngine.ExecuteReader(Properties.Resources.MessageAndErrorTables_SelectMessage
                                                     , new SQLiteParameter("@errorid", value));
                        // The literal phrase "по ссылке." is removed from the message text.
                        ErrorMessage = CurDT.Rows[0].ItemArray[0].ToString().Replace("по ссылке.", "");
                        ErrorUrl = CurDT.Rows[0].ItemArray[2].ToString(); ;
                        ErrorHeader = CurDT.Rows[0].ItemArray[1].ToString(); ;
                    }
                    catch
                    { }
                }
                OnPropertyChanged("ErrorID");
            }
        }
        private bool isnew;
        public bool IsNew
        {
            get => isnew;
            set
            {
                isnew = value;
                OnPropertyChanged("IsNew");
            }
        }
        /// <summary>
        /// Set to the local time when the send window records a completed send.
        /// </summary>
        private DateTime sendingdatetime;
        public DateTime SendingDateTime
        {
            get => sendingdatetime;
            set
            {
                sendingdatetime = value;
                OnPropertyChanged("SendingDateTime");
            }
        }

        private string errorMessage;
        public string ErrorMessage
        {
            get => errorMessage;
            set
            {
                errorMessage = value;
                OnPropertyChanged("ErrorMessage");
            }
        }
        private string errorUrl;
        public string ErrorUrl
        {
            get => errorUrl;
            set
            {
                errorUrl = value;
                OnPropertyChanged("ErrorUrl");
            }
        }

        private string errorHeader;
        public string ErrorHeader
        {
            get => errorHeader;
            set
            {
                errorHeader = value;
                OnPropertyChanged("ErrorHeader");
            }
        }
    }
}
