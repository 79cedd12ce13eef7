/*
 * Backs the settings panel. The constructor reads the autostart state from the machine's Run key,
 * and the destination type and reports folder from the registry. ServerType and AutoStart save on
 * every set, and LocalPath recomputes IsValid on every set. Save hands the current values on by
 * spawning two one-time actors in the notification control's actor system.
 */
using Akka.Actor;
using Welletec.AU.DiagnosticNotificationPlugin.Controls;
using Welletec.GARVANEX.DiagnosticService.Common;
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;

namespace Welletec.AU.DiagnosticNotificationPlugin.ViewModels
{
    /// <summary>
    /// ViewModel данных объекта, реализующего конфигурацию
    /// </summary>
    public class SettingsViewModel : BaseViewModel
    {
        private bool isvalid { get; set; } = false;
        public bool IsValid
        {
            get
            {
                return isvalid;
            }
            set
            {
                isvalid = value;
                OnPropertyChanged("IsValid");
            }
        }

        private int servertype;
        public int ServerType
        {
            get => servertype;
            set
            {
                servertype = value;
                Save();
                OnPropertyChanged("ServerType");
            }
        }
        /// <summary>
        /// Only the constructor sets IsFtp and IsDisk, from ServerType; later changes to ServerType
        /// do not update them.
        /// </summary>
        private bool isftp;
        public bool IsFtp
        {
            get => isftp;
            set
            {
                isftp = value;
                OnPropertyChanged("IsFtp");
            }
        }
        private bool isdisk;
        public bool IsDisk
        {
            get => isdisk;
            set
            {
                isdisk = value;
                OnPropertyChanged("IsDisk");
            }
        }
        /// <summary>
        /// The setter saves at once, so the autostart check box reaches the service.
        /// </summary>
        private bool autostart;
        public bool AutoStart
        {
            get => autostart;
            set
            {
                autostart = value;
                Save();
                OnPropertyChanged("AutoStart");
            }
        }

        private string localPath { get; set; }
        public string LocalPath
        {
            get
            {
                return localPath;
            }
            set
            {
                localPath = value;
                // A path is valid only if it has no invalid characters, is rooted, is shorter than
                // 150 characters and exists. For example, an existing C:\Reports is valid, while
                // the relative Reports is not.
                IsValid = CheckInvalidPathChars(value) && Path.IsPathRooted(value) && value.Length < 150 && Directory.Exists(value);
                OnPropertyChanged("LocalPath");
            }
        }
        private bool CheckInvalidPathChars(string path)
        {
            // Returns false at the first character of the path that appears in
            // Path.GetInvalidPathChars.
            foreach (char Char in Path.GetInvalidPathChars())
            {
                if (path.Contains(Char)) return false;
            }
            return true;
        }

        /// <summary>
        /// The control that created this view model, passed in through the constructor.
        /// </summary>
        public SettingsControl Parent { get; set; }

        public SettingsViewModel(SettingsControl Parent)
        {
            this.Parent = Parent;
            //Автозапуск компонента
            // Read before the Saves below, which send this value to the service. True when the
            // machine's Run key holds the value the service writes,
            // Welletec.GARVANEX.AgentNotification.
            RegistryKey rk = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", false);
            autostart = rk.GetValue("Welletec.GARVANEX.AgentNotification") != null;
            object typeInReg = RegistryData.GetLocalMachineReadOnly("DestinationType", "DiagnosticSettings");
            // Setting ServerType already calls Save while LocalPath is still unset; the explicit
            // Save after LocalPath sends both values together.
            ServerType = typeInReg == null ? 0 : Convert.ToInt32(typeInReg);
            object idobj = RegistryData.GetLocalMachineReadOnly("ReportsPath", "DiagnosticSettings");
            // A missing or empty ReportsPath falls back to WELLETEC\ApplicationCrashReports under
            // the common application data folder.
            LocalPath = idobj == null || idobj?.ToString() == "" ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"WELLETEC\ApplicationCrashReports") : idobj.ToString();
            Save();

            if (ServerType == 0)
            {
                IsFtp = true;
                IsDisk = false;
            }
            else
            {
                IsFtp = false;
                IsDisk = true;
            }

        }

        /// <summary>
        /// Each call creates two new actors rather than reusing any. One is built with the
        /// destination type and folder, the other with the autostart flag and this process's
        /// executable path, and nothing here waits for either of them.
        /// </summary>
        public void Save()
        {


            //записываем информацию о типе сервера получателя отчетов
            DiagnosticNotificationControl.ViewModel.NotificationSystem.ActorOf(Props.Create(() => new SendReportDataOneTimeActor(ServerType, LocalPath)));
            // записываем информацию о автозапуске компонента
            DiagnosticNotificationControl.ViewModel.NotificationSystem.ActorOf(Props.Create(() => new AutostartDataOneTimeActor(AutoStart, Process.GetCurrentProcess().MainModule.FileName)));
        }

    }
}
