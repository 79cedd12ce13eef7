using Akka.Actor;
using Welletec.AU.DiagnosticNotificationPlugin.ViewModels;
using Welletec.AU.PluginConnector;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Welletec.AU.DiagnosticNotificationPlugin.Controls
{
    /// <summary>
    /// Плагин диагностики: журнал отчётов о сбоях, сбор информации по запросу, настройки
    /// </summary>
    public partial class DiagnosticNotificationControl : UserControl, IPlugin
    {
        /// <summary>
        /// Модель представления плагина; к ней обращаются акторы и окна плагина
        /// </summary>
        public static DiagnosticNotificationViewModel ViewModel;

        #region Свойства

        /// <summary>
        /// Имя плагина
        /// </summary>
        public string DisplayName { get; set; } = "Диагностика";

        /// <summary>
        /// Описание плагина
        /// </summary>
        public string Description { get; set; } = "Описание";

        /// <summary>
        /// Уникальный ID плагина
        /// </summary>
        public string PluginID { get; set; } = "DiagnosticNotification-Id";

        /// <summary>
        /// Код иконки плагина
        /// </summary>
        public int DisplayIconCode { get; set; } = 59151;

        /// <summary>
        /// Ссылка на раздел справки по плагину
        /// </summary>
        public string HelpLink { get; set; } = "diagnosticnotification.html";

        #endregion

        #region Описание действий

        /// <summary>
        /// Описание для команды обновления
        /// </summary>
        public string UpdateCommandDescription { get; set; } = "Обновить журнал";

        /// <summary>
        /// Описание для команды экспресс-панели
        /// </summary>
        public string ExpressPanelCommandDescription { get; set; } = "Собрать информацию по запросу";

        public string Command1Description { get; set; }
        public string Command2Description { get; set; }
        public string Command3Description { get; set; }
        public string Command4Description { get; set; }
        public string Command5Description { get; set; }

        #endregion

        /// <summary>
        /// Сведения о плагине для панели «Сведения»
        /// </summary>
        public InformationViewModel Information { get; private set; }

        /// <summary>
        /// Регистрация события отправки сообщений
        /// </summary>
        public event EventHandler<ToastNotificationEventArgs> OnShowToastNotification;

        public DiagnosticNotificationControl()
        {
            // The view model (and its actor system) must exist before InitializeComponent: the
            // settings panel in the XAML sends the settings through it while being built.
            ViewModel = new DiagnosticNotificationViewModel();
            ViewModel.Owner = this;
            NotificationDispatcher.ParentControl = this;
            ViewModel.StartReportDateTime = DateTime.Today.AddMonths(-1);
            ViewModel.EndReportDateTime = DateTime.Today;
            // The journal is read before any report can arrive, so AddReport finds the list.
            ViewModel.ReadDatabaseReports();

            InitializeComponent();
            DataContext = ViewModel;
            Information = new InformationViewModel
            {
                AgentId = ViewModel.AgentId,
                AssemblyVersion = ViewModel.AssemblyVersion,
                PluginVersion = ViewModel.PluginVersion,
                WelletecPublicInfo = "Служба диагностики собирает сведения о сбоях приложений и по вашему согласию передаёт их в техническую поддержку."
            };
            pnl_Information.DataContext = Information;
        }

        /// <summary>
        /// Получение основного WPF контрола плагина
        /// </summary>
        public UserControl GetPlugin()
        {
            return this;
        }

        /// <summary>
        /// Отправляет "тост"-сообщение
        /// </summary>
        public void ShowMessage(string Title, string Message, TimeSpan ExpirationTime, ToastNotificationType Type)
        {
            Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                OnShowToastNotification?.Invoke(this, new ToastNotificationEventArgs(PluginID, Title, Message, ExpirationTime, Type));
            }));
        }

        /// <summary>
        /// Инициализирует плагин
        /// </summary>
        public void Initialize()
        {
            if (!ViewModel.IsInitialized)
                ShowMessage("Диагностика", "Не удалось запустить обмен сообщениями со службой диагностики", TimeSpan.FromSeconds(10), ToastNotificationType.Error);
        }

        /// <summary>
        /// Выполняется при отправке команды обновления: перечитывает журнал
        /// </summary>
        public void UpdateCommand()
        {
            ReadReports();
        }

        /// <summary>
        /// Выполняется при вызове команды экспресс-панели: сбор информации по запросу
        /// </summary>
        public void ExpressPanelCommand()
        {
            if (ViewModel.Enabled)
                ViewModel.CollectDiagnosticUponRequest();
        }

        public void Command1()
        { }

        public void Command2()
        { }

        public void Command3()
        { }

        public void Command4()
        { }

        public void Command5()
        { }

        /// <summary>
        /// НЕ НУЖНО УДАЛЯТЬ! Обязательно должен присутствовать в плагине. Вызывается при закрытии приложения
        /// </summary>
        public void Terminate()
        {
            ViewModel.Timer.Stop();
            PluginMutex.RemoveWorkMutex(ViewModel.onwork);
            ViewModel.onwork = null;
            ViewModel.NotificationSystem?.Terminate().Wait(TimeSpan.FromSeconds(5));
        }

        #region Обработчики событий

        private void ReadReports()
        {
            int limit = (cmb_Period.SelectedItem as PeriodContainer)?.Period ?? -1;
            ViewModel.ReadDatabaseReports(limit);
        }

        private void Filter_Changed(object sender, RoutedEventArgs e)
        {
            // Handlers fire while InitializeComponent sets the initial values.
            if (IsLoaded)
                ReadReports();
        }

        private void btn_Collect_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.CollectDiagnosticUponRequest();
        }

        private static DiagnosticReportContainer GetReport(object sender)
        {
            return (DiagnosticReportContainer)((FrameworkElement)sender).DataContext;
        }

        private void btn_Open_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.OpenReportFolder(GetReport(sender));
        }

        private void btn_Send_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.SendReport(GetReport(sender));
        }

        /// <summary>
        /// Удаляет отчёт из журнала; папку, которую плагин удалить не может (она принадлежит
        /// службе), удаляет служба
        /// </summary>
        private void btn_Remove_Click(object sender, RoutedEventArgs e)
        {
            var report = GetReport(sender);
            ViewModel.RemoveReport(report);
            if (!string.IsNullOrEmpty(report.ReportPath) && Directory.Exists(report.ReportPath))
            {
                var path = new DirectoryInfo(report.ReportPath);
                ViewModel.NotificationSystem.ActorOf(Props.Create(() => new DeleteDirectoryOneTimeActor(path)), null);
            }
        }

        #endregion
    }
}
