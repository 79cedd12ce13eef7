/*
 * View model for the dialog about sending an error report. It holds the process name, report and
 * details texts, failure text and the report container, and raises change notifications for
 * bindings. A ten-minute repeating timer, once started, spawns a one-time unsent-report actor on
 * each tick in the actor system of the static DiagnosticNotificationControl.ViewModel.
 */
using Welletec.AU.DiagnosticNotificationPlugin.Controls;
using Welletec.GARVANEX.DiagnosticService.Common;
using System;
using System.Timers;

namespace Welletec.AU.DiagnosticNotificationPlugin.ViewModels
{
    /// <summary>
    /// Модель представления окна информации об отправке сообщения с ошибкой
    /// </summary>
    public class SendInfoDlgViewModel : BaseViewModel
    {
        public Timer Timer;

        /// <summary>
        /// Констуструктор класса
        /// </summary>
        public SendInfoDlgViewModel()
        {
            // 10 * 60 * 1000 = 600000 ms; AutoReset true repeats it every ten minutes after Start,
            // which this constructor does not call.
            Timer = new Timer()
            {
                Interval = 10 * 60 * 1000,
                AutoReset = true
            };
            Timer.Elapsed += new System.Timers.ElapsedEventHandler(TimedEvent);
        }

        #region Поля

        private string _failureText;
        private string _processName;
        private string _reportInformation;
        private string _detailsInformation;
        private DiagnosticReportContainer _reportContainer;

        #endregion

        #region Методы

        private void TimedEvent(Object Source, System.Timers.ElapsedEventArgs e)
        {
            // Reaches the main view model's NotificationSystem through the static
            // DiagnosticNotificationControl.ViewModel and has no exception handler; a null name
            // lets Akka pick a unique actor name.
            DiagnosticNotificationControl.ViewModel.NotificationSystem.ActorOf(Akka.Actor.Props.Create(() => new UnsentReportTimedEventOneTimeActor()), null);
        }

        #endregion

        #region Свойства

        /// <summary>
        /// Имя процесса
        /// </summary>
        public string ProcessName
        {
            get { return _processName; }
            set
            {
                // The equality check suppresses a notification when the same value is assigned
                // again; ReportContainer below raises one on every set.
                if (_processName != value)
                {
                    _processName = value;
                    OnPropertyChanged("ProcessName");
                }
            }
        }

        /// <summary>
        /// Текст сообщения о сбое
        /// </summary>
        public string ReportInformation
        {
            get { return _reportInformation; }
            set
            {
                if (_reportInformation != value)
                {
                    _reportInformation = value;
                    OnPropertyChanged("ReportInformation");
                }
            }
        }

        /// <summary>
        /// Текст сообщения о сбое
        /// </summary>
        public string DetailsInformation
        {
            get { return _detailsInformation; }
            set
            {
                if (_detailsInformation != value)
                {
                    _detailsInformation = value;
                    OnPropertyChanged("DetailsInformation");
                }
            }
        }

        public DiagnosticReportContainer ReportContainer { get => _reportContainer; set { _reportContainer = value; OnPropertyChanged("ReportContainer"); } }

        /// <summary>
        /// Сообщение об относительно корректной отправке файлов
        /// </summary>
        public string FailureText
        {
            get { return _failureText; }
            set
            {
                if (_failureText != value)
                {
                    _failureText = value;
                    OnPropertyChanged("FailureText");
                }
            }
        }

        #endregion
    }
}
