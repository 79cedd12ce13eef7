using Welletec.AU.DiagnosticNotificationPlugin.ViewModels;
using NLog;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Navigation;

namespace Welletec.AU.DiagnosticNotificationPlugin.Controls
{
    /// <summary>
    /// Окно быстрого решения известной ошибки: заголовок, описание решения и ссылка
    /// </summary>
    public partial class ExpressSolutionWindow : Window
    {
        public ExpressSolutionWindow(string message, string url, string header)
        {
            InitializeComponent();
            DataContext = new ExpressViewModel(message, url, header);
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                if (e.Uri != null && (e.Uri.Scheme == Uri.UriSchemeHttp || e.Uri.Scheme == Uri.UriSchemeHttps))
                    Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                LogManager.GetCurrentClassLogger().Error(ex.Message + ex.StackTrace);
            }
            e.Handled = true;
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
