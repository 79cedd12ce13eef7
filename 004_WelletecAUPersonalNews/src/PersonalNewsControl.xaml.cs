/*
 * Hosts the messages tab as a plugin control. Initialize starts an hourly timer and loads once
 * right away, and UpdateCommand loads on demand. Each load, whether from Initialize, a timer tick
 * or UpdateCommand, goes through GetModel. GetModel builds a fresh PersonalNewsModel, binds it as
 * the DataContext and raises a toast when it holds messages not seen before. Hovering over the
 * control clears the new-message flags. Links are opened outside the control only when they are
 * absolute http or https addresses.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using System.Windows.Threading;
using Welletec.AU.PluginConnector;

namespace Welletec.AU.PersonalNews {
    public partial class PersonalNewsControl : UserControl, IPlugin {
        public string DisplayName { get; set; } = "Сообщения";
        public int DisplayIconCode { get; set; } = 57438;
        public string Description { get; set; } = "Сообщения";
        public string PluginID { get; set; } = "PersonalNewsPlugin";
        public string HelpLink { get; set; } = "personalnews.html";
        public string UpdateCommandDescription { get; set; } = Properties.Resources.PersonalNews_UpdateCommandDescription;
        public string ExpressPanelCommandDescription { get; set; } = Properties.Resources.PersonalNews_ExpressPanelCommandDescription;
        public string Command1Description { get; set; } = Properties.Resources.PersonalNews_Command1Description;
        public string Command2Description { get; set; } = Properties.Resources.PersonalNews_Command2Description;
        public string Command3Description { get; set; } = Properties.Resources.PersonalNews_Command3Description;
        public string Command4Description { get; set; } = Properties.Resources.PersonalNews_Command4Description;
        public string Command5Description { get; set; } = Properties.Resources.PersonalNews_Command5Description;

        public PersonalNewsControl() {
            InitializeComponent();
        }

        private PersonalNewsModel Model { get; set; }
        /// <summary>
        /// Static, so every instance of the control shares it, and each Initialize call assigns a
        /// new timer to it.
        /// </summary>
        public static DispatcherTimer NewsTimer { get; set; }
        ///<summary>
        /// Показ всплывающего сообщения
        ///</summary>
        public event EventHandler<ToastNotificationEventArgs> OnShowToastNotification;

        ///<summary>
        /// Обновление данных на вкладке
        ///</summary>
        public async void UpdateCommand() {
            // Shows the wait cursor during the load; the arrow comes back once GetModel has
            // finished.
            Cursor = Cursors.Wait;
            if (await GetModel()) {
                Cursor = Cursors.Arrow;
            }
        }

        public void ExpressPanelCommand() {
        }

        public void Command1() {
        }

        public void Command2() {
        }

        public void Command3() {
        }

        public void Command4() {
        }

        public void Command5() {
        }

        public UserControl GetPlugin() {
            return this;
        }

        ///<summary>
        /// Инициализация плагина
        ///</summary>
        public async void Initialize() {
            // DispatcherTimer ticks on the UI thread, so after the await in GetModel the
            // DataContext is set on that thread.
            NewsTimer = new DispatcherTimer();
            NewsTimer.Interval = TimeSpan.FromMinutes(60);
            NewsTimer.Tick += new EventHandler(NewsTimer_Tick);
            NewsTimer.Start();

            // Loads at once, because the timer's first tick comes only an hour after Start.
            await GetModel();
        }

        public void Terminate() {
        }

        private async void NewsTimer_Tick(object sender, EventArgs e) {
            await GetModel();
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e) {
            // Only absolute http or https addresses go to the shell; any other scheme, or a
            // relative URI, is ignored.
            if (e.Uri != null && e.Uri.IsAbsoluteUri && (e.Uri.Scheme == Uri.UriSchemeHttp || e.Uri.Scheme == Uri.UriSchemeHttps)) {
                Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true });
            }
            // Set in every case, so the control never navigates by itself.
            e.Handled = true;
        }

        private async Task<bool> GetModel() {
            // Each load replaces Model and the DataContext with a new object rather than updating
            // the old one.
            Model = await new PersonalNewsModel().GetPersonalNewsModel();
            this.DataContext = Model;

            // Because the load records each file name in the cache, a message triggers the toast
            // only on the first load that sees it.
            if (!Model.IsHTTPError && Model.HasLatestNews) {
                OnShowToastNotification?.Invoke(this, new ToastNotificationEventArgs(PluginID, "Сообщение", "Есть новые рекомендации от технической поддержки АСКОН. Для просмотра откройте Сервисы АСКОН — Сообщения.", TimeSpan.FromSeconds(10), ToastNotificationType.Information));
            }

            return true;
        }

        //Сброс признака новизны новости при наведении
        private void UserControl_MouseEnter(object sender, MouseEventArgs e) {
            (((UserControl) sender).DataContext as PersonalNewsModel)?.News.ToList().ForEach(c => { c.IsLatest = false; });
        }
    }
}
