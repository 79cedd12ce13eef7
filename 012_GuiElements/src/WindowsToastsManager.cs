/*
 * Shows Windows toast notifications for the running executable through one shared instance,
 * created when the type initializes. The constructor derives the app id from the main module's
 * path, rewriting a prefix that matches one of two known folders into that folder's GUID form.
 * ShowAsync first checks, once per process and off the calling thread, that the output of a
 * command run through cmd lists this app id. It then builds toast XML from the message and an icon
 * file beside the assembly, and shows the toast under the app id.
 */
using GuiUtils;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Windows.Data.Xml.Dom;
using Windows.UI.Notifications;

namespace GuiElements {
    /// <summary>
    /// Класс, который управляет отображением оповещений
    /// Singleton
    /// </summary>
    public sealed class WindowsToastsManager {
        /// <summary>
        /// Null until the first check, then caches the result for every later ShowAsync call.
        /// </summary>
        private bool? _hasShortcut = null;
        /// <summary>
        /// The app id passed to CreateToastNotifier and matched against the command output.
        /// </summary>
        private string _braverioAppId;
        /// <summary>
        /// Объект блокировки
        /// </summary>
        private readonly object hasShortcutLock = new object();

        /// <summary>
        /// Конструктор
        /// </summary>
        private WindowsToastsManager() {
            // Known-folder ids are tried in order; the first folder that prefixes the executable
            // path is used.
            Guid[] wellKnowPaths = new Guid[] {
                new Guid("6D809377-6AF0-444B-8957-A3773F02200E"),
                new Guid("7C5A40EF-A0FB-4BFC-874A-C0F2E0B9FA8E")
            };
            string app_id = Process.GetCurrentProcess().MainModule.FileName;
            // Path.Combine returns the second part unchanged when it is already rooted, as a
            // module file name is, so this resolves to the full path of the process executable.
            string exePath = Path.GetFullPath(
                Path.Combine(
                    Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
                    app_id
                )
            );
            _braverioAppId = exePath;
            IntPtr outPath = IntPtr.Zero;
            foreach (Guid g in wellKnowPaths) {
                // SHGetKnownFolderPath returns 0 on success. The string is copied and its memory
                // freed with FreeCoTaskMem, and a trailing backslash is added so only whole folder
                // names match.
                if (WinAPI.SHGetKnownFolderPath(g, 0, IntPtr.Zero, out outPath) == 0) {
                    string wellKnowPath = Marshal.PtrToStringUni(outPath) + "\\";
                    Marshal.FreeCoTaskMem(outPath);
                    if (exePath.StartsWith(wellKnowPath, StringComparison.OrdinalIgnoreCase)) {
                        // The folder prefix is replaced by the GUID in braces, so
                        // <folder>\Sub\app.exe becomes {guid}\Sub\app.exe. The folder path is
                        // regex-escaped and matched ignoring case.
                        _braverioAppId = Regex.Replace(
                            exePath,
                            Regex.Escape(wellKnowPath),
                            @"{" + g.ToString() + "}\\",
                            RegexOptions.IgnoreCase
                        );
                        break;
                    }
                }
            }
        }

        public static WindowsToastsManager Instance { get { return _instance; } }

        public async Task<bool> ShowAsync(string message) {
            try {
                // The check runs on the thread pool because it starts a process and waits for its
                // output; if no matching entry is found, nothing is shown and false is returned.
                if (!await Task.Run(() => { return CheckShortcutForAsync(); })) {
                    return false;
                }
                string icon = Path.Combine(
                    Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
                    Properties.Resources.BraverioIconFile
                );
                string xml =
                    @"<toast><visual><binding template='ToastGeneric'>" +
                    @"<text id='1'>" + message + "</text>" +
                    @"<image src='" + icon + @"' placement='appLogoOverride'/>" +
                    @"</binding></visual></toast>";
                XmlDocument xmlDocument = new XmlDocument();
                xmlDocument.LoadXml(xml);

                ToastNotification toastNotification = new ToastNotification(xmlDocument);
                ToastNotifier notifier = ToastNotificationManager.CreateToastNotifier(_braverioAppId);
                notifier.Show(toastNotification);
                // Returns true only if notifications are enabled for this app id after Show; any
                // exception along the way gives false.
                return notifier.Setting == NotificationSetting.Enabled;
            } catch (Exception) {
                return false;
            }
        }

        /// <summary>
        /// Проверяет есть ли запись в реестре для отображения уведомлений
        /// </summary>
        /// <returns></returns>
        private bool CheckShortcutForAsync() {
            // The lock ensures concurrent first calls run the command only once; later calls reuse
            // the cached value.
            lock (hasShortcutLock) {
                if (!_hasShortcut.HasValue) {
                    _hasShortcut = CheckShortcut();
                }
            }
            return _hasShortcut.Value;
        }

        /// <summary>
        /// Проверяет запись в реестре для уведомлений
        /// </summary>
        /// <returns></returns>
        private bool CheckShortcut() {
            ProcessStartInfo info = new ProcessStartInfo("cmd");
            info.CreateNoWindow = true;
            info.RedirectStandardOutput = true;
            info.RedirectStandardInput = true;
            // Output is read in the current culture's OEM code page, the code page cmd writes its
            // console output in.
            info.StandardOutputEncoding = Encoding.GetEncoding(System.Globalization.CultureInfo.CurrentCulture.TextInfo.OEMCodePage);
            info.UseShellExecute = false;
            string searchResult = String.Empty;
            using (Process p = Process.Start(info)) {
                p.StandardInput.WriteLine(Properties.Internal.GetStartAppsCommand);
                // Closing standard input ends the cmd session after the command, so ReadToEnd can
                // return.
                p.StandardInput.Dispose();
                searchResult = p.StandardOutput.ReadToEnd();
                p.StandardOutput.Dispose();
            }
            // True when some output line, with trailing spaces and carriage returns removed,
            // equals the app id ignoring case.
            return !String.IsNullOrEmpty(searchResult.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault(line => line.TrimEnd(' ', '\r').ToLower() == _braverioAppId.ToLower()));
        }

        #region Singleton

        /// <summary>
        /// Created once when the type initializes; the private constructor keeps it the only
        /// instance.
        /// </summary>
        private static readonly WindowsToastsManager _instance = new WindowsToastsManager();

        #endregion
    }
}
