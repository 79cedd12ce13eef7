/*
 * Shows a window for sending one diagnostic report and records the outcome. The constructor reads
 * the destination type, reports folder and e-mail from the registry. It then builds a
 * SendInfoDlgViewModel around the report container and starts its timer. The send handler writes
 * UserInformation.txt into the report directory and calls SendToFtp; the send counts as completed
 * only when that call returns without an exception. Both closing paths, CloseSendWindow and
 * Window_Closed, call RecordCompletedSend, so the container is flagged as sent whichever way the
 * window closes. CloseSendWindow also opens the error solution popup when the report carries a
 * nonzero ErrorID.
 */
using Welletec.AU.DiagnosticNotificationPlugin.ViewModels;
using Welletec.GARVANEX.DiagnosticService.Common;
using Microsoft.WindowsAPICodePack.Dialogs;
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Mail;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Welletec.AU.DiagnosticNotificationPlugin.Properties;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using NLog;
using static Welletec.GARVANEX.DiagnosticService.Common.SendReport;

namespace Welletec.AU.DiagnosticNotificationPlugin.Controls
{
    /// <summary>
    /// Логика взаимодействия для SendSDReportWindow.xaml
    /// </summary>
    public partial class SendSDReportWindow : Window
    {
        #region Dependency Properties

        /// <summary>
        /// Registered as a nullable bool with no default, so it is null until the constructor fails
        /// or a send attempt ends; each change moves focus to the close button through
        /// OnPropertyChanged.
        /// </summary>
        public static readonly DependencyProperty IsSuccessProperty
            = DependencyProperty.Register("IsSuccess", typeof(bool?), typeof(SendSDReportWindow),
            new FrameworkPropertyMetadata((PropertyChangedCallback)null));

        /// <summary>
        /// The details link turns this on and the back link turns it off.
        /// </summary>
        public static readonly DependencyProperty ShowDetailsProperty
            = DependencyProperty.Register("ShowDetails", typeof(bool), typeof(SendSDReportWindow),
            new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty IsAgreeProperty
            = DependencyProperty.Register("IsAgree", typeof(bool), typeof(SendSDReportWindow),
            new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty EMailProperty
            = DependencyProperty.Register("EMail", typeof(string), typeof(SendSDReportWindow),
            new FrameworkPropertyMetadata(""));

        /// <summary>
        /// Recomputed on every text change of the e-mail box by trying to parse the text with
        /// MailAddress.
        /// </summary>
        public static readonly DependencyProperty EMailValidProperty
            = DependencyProperty.Register("EMailValid", typeof(bool), typeof(SendSDReportWindow),
            new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty ProblemDetailsProperty
            = DependencyProperty.Register("ProblemDetails", typeof(string), typeof(SendSDReportWindow),
            new FrameworkPropertyMetadata(""));

        public static readonly DependencyProperty ProcessNameProperty
            = DependencyProperty.Register("ProcessName", typeof(string), typeof(SendSDReportWindow),
            new FrameworkPropertyMetadata(""));

        #endregion

        /// <summary>
        /// Typed view of DataContext, which the constructor sets to a new SendInfoDlgViewModel; the
        /// handlers reach the timer, the failure text and the report container through it.
        /// </summary>
        public SendInfoDlgViewModel dlgModel => (SendInfoDlgViewModel)DataContext;
        public DirectoryInfo ReportPath { get; set; }
        /// <summary>
        /// Read from DestinationType, where a missing value converts to 0; only the value 1 makes
        /// the send handler require an existing local folder.
        /// </summary>
        public int ServerType { get; set; }
        /// <summary>
        /// Folder handed to SendToFtp; the send handler may replace it with a picked folder and
        /// store that folder in the registry.
        /// </summary>
        public string LocalPath = "";
        /// <summary>
        /// Set only after SendToFtp returns without throwing; closing the window then marks the
        /// report container as sent.
        /// </summary>
        private bool ReportSended = false;
        /// <summary>
        /// When true, a recorded send is also pushed to the notification control's view model
        /// through UpdateReportSentFlag.
        /// </summary>
        private bool IsUponClick { get; set; } = false;

        #region Properties

        public bool IsSuccess
        {
            get => (bool)GetValue(IsSuccessProperty);
            set => SetValue(IsSuccessProperty, value);
        }

        public bool ShowDetails
        {
            get => (bool)GetValue(ShowDetailsProperty);
            set => SetValue(ShowDetailsProperty, value);
        }

        public bool IsAgree
        {
            get => (bool)GetValue(IsAgreeProperty);
            set => SetValue(IsAgreeProperty, value);
        }

        public string EMail
        {
            get => (string)GetValue(EMailProperty);
            set => SetValue(EMailProperty, value);
        }

        public bool EMailValid
        {
            get => (bool)GetValue(EMailValidProperty);
            set => SetValue(EMailValidProperty, value);
        }

        public string ProblemDetails
        {
            get => (string)GetValue(ProblemDetailsProperty);
            set => SetValue(ProblemDetailsProperty, value);
        }

        public string ProcessName
        {
            get => (string)GetValue(ProcessNameProperty);
            set => SetValue(ProcessNameProperty, value);
        }

        #endregion

        static SendSDReportWindow()
        {
            // Points the default style key at this type, so a theme style keyed by this type
            // applies to it.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SendSDReportWindow), new FrameworkPropertyMetadata(typeof(SendSDReportWindow)));
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="Data">Данные отчета <see cref="DiagnosticReportContainer"/></param>
        public SendSDReportWindow(DiagnosticReportContainer Data, bool IsUponClick = false)
        {
            InitializeComponent();
            try
            {
                LogManager.GetCurrentClassLogger().Info("Инициализация окна оправки отчета...");
                LogManager.GetCurrentClassLogger().Info($"Параметры отчета:{nameof(Data.ProcessName)}={Data.ProcessName}\\n{Data.CollectionType}");
                DataContext = new SendInfoDlgViewModel();
                dlgModel.Timer.Start();
                // Convert.ToInt32 turns a missing (null) registry value into 0.
                ServerType = Convert.ToInt32(RegistryData.GetLocalMachineReadOnly("DestinationType", "DiagnosticSettings"));
                // A missing value leaves LocalPath empty, so sending to disk asks for a folder.
                LocalPath = RegistryData.GetLocalMachineReadOnly("ReportsPath", "DiagnosticSettings")?.ToString() ?? "";
                EMail = RegistryData.Get("EMail", "", Microsoft.Win32.RegistryValueKind.String, "DiagnosticSettings")?.ToString();
                this.IsUponClick = IsUponClick;
                ReportPath = new DirectoryInfo(Data.ReportPath);
                ProcessName = Data.ProcessName ?? "";
                // Windows for the kStudy process get a height and minimum height of 400 units.
                if (ProcessName == "kStudy")
                {
                    MinHeight = 400;
                    Height = 400;

                }
                dlgModel.ReportInformation = Data.ReportInformation ?? "";
                dlgModel.ReportContainer = Data;
                dlgModel.ProcessName = ProcessName;
                dlgModel.DetailsInformation = Properties.Resources.SendReport_LicenseMessage;
            }
            catch (Exception e)
            {
                // A failure during setup does not stop the window from opening: the window is
                // marked unsuccessful and the exception message is appended to the failure text.
                IsSuccess = false;
                dlgModel.FailureText += "\n" + e.Message;
                LogManager.GetCurrentClassLogger().Error(e.Message + e.StackTrace);
            }
            finally
            {
                LogManager.GetCurrentClassLogger().Info("Инициализация окна завершена.");
            }
        }

        private void SendInfoDlg_Loaded(object sender, RoutedEventArgs e)
        {
            int idxPrimScreen = 0, //Индекс основного монитора
                tempI = 0; //Временный счетчик
            // Finds the index of the primary screen; the index stays 0 when no screen reports
            // itself as primary.
            foreach (var item in System.Windows.Forms.Screen.AllScreens)
            {
                if (item.Primary)
                {
                    idxPrimScreen = tempI;
                    break;
                }
                tempI++;
            }

            var adjustScrn = System.Windows.Forms.Screen.AllScreens[idxPrimScreen];

            // _btnClose is the template part btn_Close, cached by OnApplyTemplate.
            _btnClose.Focus();
        }

        #region Template Processing
        Button _btnClose = null;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The as-cast leaves _btnClose null when the template has no Button named btn_Close;
            // OnPropertyChanged guards against that with ?.
            _btnClose = GetTemplateChild("btn_Close") as Button;
        }

        /// <summary>
        /// Обработчик события IsSuccessChanged
        /// </summary>
        /// <param name="e">Данные свойства</param>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == IsSuccessProperty)
            {
                _btnClose?.Focus();
            }
        }

        #endregion


        private void CloseSendWindow()
        {
            LogManager.GetCurrentClassLogger().Info("Закрытие окна оправки отчета...");
            // Runs before Close(), which raises Window_Closed; that second call finds ReportSended
            // already cleared, so the container is marked only once.
            RecordCompletedSend();

            try
            {
                dlgModel.Timer.Stop();
            }
            catch (Exception e)
            {
                LogManager.GetCurrentClassLogger().Error(e.Message + e.StackTrace);
            }

            // A nonzero ErrorID means the container's setter looked up a message, link and header;
            // these are shown in an ExpressSolutionWindow unless the quiet-mode registry key is
            // present.
            if (dlgModel.ReportContainer.ErrorID != 0)
            {
                if (!RegistryData.CheckQuietModeKey())
                {
                    // Dispatcher.Invoke builds and shows the popup on the application's UI thread.
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        Window popup = new ExpressSolutionWindow(dlgModel.ReportContainer.ErrorMessage, dlgModel.ReportContainer.ErrorUrl, dlgModel.ReportContainer.ErrorHeader);
                        popup.Show();
                    }));
                }
            }
            LogManager.GetCurrentClassLogger().Info("Закрытие завершено.");
            Close();
        }

        #region Event handlers

        /// <summary>
        /// Отправка отчета
        /// </summary>
        private void SendButton_Click(object sender, RoutedEventArgs e)
        {
            LogManager.GetCurrentClassLogger().Info("Отправка отчета...");
            //Проверяем наличие локальной папки для отчетов
            if (!Directory.Exists(LocalPath) && ServerType == 1)
            {
                LogManager.GetCurrentClassLogger().Info("Директория " + LocalPath + " не существует. Запущено создание директории.");
                // Topmost is turned off while the prompt and picker are open and turned back on
                // only when a folder is chosen; every other path closes the window.
                Topmost = false;
                if (MessageBox.Show("Папка для отчётов недоступна или не выбрана.\n\nНастроить папку?"
                                    , "Внимание!", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                {
                    using (var dialog = new CommonOpenFileDialog())
                    {
                        LogManager.GetCurrentClassLogger().Info("Вызвано диалоговое окно выбора директории.");
                        dialog.IsFolderPicker = true;
                        dialog.InitialDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyComputer);
                        dialog.Multiselect = false;
                        dialog.RestoreDirectory = true;
                        if (dialog.ShowDialog() == CommonFileDialogResult.Ok)
                        {
                            LogManager.GetCurrentClassLogger().Info("Выбрана директория " + dialog.FileName + ".");
                            LocalPath = dialog.FileName;
                            // Stored under ReportsPath, the same value the constructor reads, so
                            // the next window starts with this folder.
                            RegistryData.Set("ReportsPath", LocalPath, Microsoft.Win32.RegistryValueKind.String, "DiagnosticSettings");
                            Topmost = true;
                        }
                        else
                        {
                            LogManager.GetCurrentClassLogger().Info("Выбор директории отменен.");
                            CloseSendWindow();
                            return;
                        }
                    }

                }
                else
                {
                    LogManager.GetCurrentClassLogger().Info("Создание директории отменено. Завершение отправки.");
                    CloseSendWindow();
                    return;
                }
            }
            // The wait cursor is reset after the try block, so it is restored after a failure too.
            Cursor = Cursors.Wait;
            try
            {
                LogManager.GetCurrentClassLogger().Info("Подготовка отправки отчета по ftp...");
                //Создаем каталог отчетов
                if (!Directory.Exists(ReportPath.FullName))
                    Directory.CreateDirectory(ReportPath.FullName);
                //Запись информации в отчет
                LogManager.GetCurrentClassLogger().Info("Запись информации о проблеме в UserInformation.txt");
                // Overwrites UserInformation.txt with three lines: the e-mail, a separator, and
                // the problem details.
                System.IO.File.WriteAllLines(Path.Combine(ReportPath.FullName, "UserInformation.txt")
                                            , new String[] { EMail, "-----------------------------------------", ProblemDetails });

                //Инициируем процесс отправки
                LogManager.GetCurrentClassLogger().Info("Отправка отчета по ftp...");

                // An exception here skips the success flags below, so a failed send is never
                // recorded as sent and the e-mail is not saved.
                SendToFtp(DiagnosticNotificationControl.ViewModel.AgentId, LocalPath, ReportPath);
                IsSuccess = true;
                ReportSended = true;
                LogManager.GetCurrentClassLogger().Info("Запись Email в реестр...");
                // The e-mail is stored only after a successful send, and the constructor reads it
                // back the next time the window opens.
                if (EMail != null)
                    RegistryData.Set("EMail", EMail, Microsoft.Win32.RegistryValueKind.String, "DiagnosticSettings");
                LogManager.GetCurrentClassLogger().Info("Остановка таймера...");

                //остановим таймер закрытия окна в случае успешной отправки
                try
                {
                    dlgModel.Timer.Stop();
                }
                catch (Exception ex)
                {
                    LogManager.GetCurrentClassLogger().Error(ex.Message + ex.StackTrace);
                }

            }

            catch (Exception ex)
            {
                // Nothing closes the window on failure: IsSuccess becomes false and the exception
                // message is appended to FailureText.
                IsSuccess = false;
                dlgModel.FailureText += "\n" + ex.Message;
                LogManager.GetCurrentClassLogger().Error(ex.Message + ex.StackTrace);
            }

            Cursor = Cursors.Arrow;
            LogManager.GetCurrentClassLogger().Info("Отправка отчета завершена.");

        }

        /// <summary>
        /// Проверка корректности EMail адреса
        /// </summary>
        private bool EmailValidate(string email)
        {
            return false;
        }


        /// <summary>
        /// Закрытие окна
        /// </summary>
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            // Writes UserInformation.txt even when nothing was sent, overwriting any copy from a
            // send, then closes through CloseSendWindow so that a completed send is still
            // recorded.
            LogManager.GetCurrentClassLogger().Info("Закрытие окна отправки отчета по кнопке...");
            //Создаем каталог отчетов
            if (!Directory.Exists(ReportPath.FullName))
                Directory.CreateDirectory(ReportPath.FullName);

            System.IO.File.WriteAllLines(Path.Combine(ReportPath.FullName, "UserInformation.txt"), new String[] { EMail, "-----------------------------------------", ProblemDetails });
            CloseSendWindow();
        }

        private void DetailsLinkRun_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ShowDetails = true;
        }

        private void BackLinkRun_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ShowDetails = false;
        }

        private void EMailTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // MailAddress throws for malformed or empty text; for example "user@host" parses
                // and "user@" does not.
                new MailAddress(((TextBox)sender).Text);
                EMailValid = true;
            }
            catch
            {
                EMailValid = false;
            }
        }

        #endregion

        /// <summary>
        /// Marks the report container as sent after a completed send, once: the flag is cleared.
        /// </summary>
        private void RecordCompletedSend()
        {
            if (ReportSended)
            {
                dlgModel.ReportContainer.IsSent = true;
                // The send time is the local time at closing, not the moment SendToFtp returned.
                dlgModel.ReportContainer.SendingDateTime = DateTime.Now;
                // Only a window opened with IsUponClick pushes the flag to the notification
                // control's view model; otherwise only this container object changes.
                if (IsUponClick)
                {
                    DiagnosticNotificationControl.ViewModel.UpdateReportSentFlag(dlgModel.ReportContainer);
                }
                ReportSended = false;
            }
        }

        /// <summary>
        /// Closing through the title bar bypasses CloseSendWindow, so a completed send is recorded
        /// and the timer is stopped here; the Enabled check skips a second Stop.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            try
            {
                RecordCompletedSend();
                if (dlgModel.Timer.Enabled)
                {
                    dlgModel.Timer.Stop();
                }
            }
            catch (Exception ex)
            {
                LogManager.GetCurrentClassLogger().Error(ex.Message + ex.StackTrace);
            }
        }
    }
}
