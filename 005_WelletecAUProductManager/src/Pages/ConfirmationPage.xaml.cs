using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Welletec.AU.ProductManager.Pages
{
    /// <summary>
    /// Подтверждение изменения (/i), восстановления (/f) или удаления (/x) продукта
    /// </summary>
    public partial class ConfirmationPage : Page
    {
        /// <summary>
        /// Must be set before any button is clicked.
        /// </summary>
        public ProductManagerControl ParentControl;
        private readonly MasterProductInstallation m_product;
        private readonly string m_key;

        public string Question { get; }
        public string WarningMessage { get; }

        public ConfirmationPage(MasterProductInstallation product, string key, string warningMessage)
        {
            m_product = product;
            m_key = key;
            string action = key == "/x" ? "Удалить" : key == "/f" ? "Восстановить" : "Изменить";
            Question = action + " " + (product.IsModule ? product.ShortName : product.ProductName) + "?";
            WarningMessage = warningMessage;
            DataContext = this;
            InitializeComponent();
        }

        /// <summary>
        /// Returns to the page the command came from.
        /// </summary>
        private void NavigateBack()
        {
            if (m_product.IsModule && ParentControl.ModulesPage != null)
                ParentControl.MainFrame.Navigate(ParentControl.ModulesPage);
            else
                ParentControl.MainFrame.Navigate(ParentControl.MainPage);
        }

        private void Yes_Button_Click(object sender, RoutedEventArgs e)
        {
            NavigateBack();
            // Started after the navigation has completed, so the list is shown while the
            // installer runs and UpdateCollection sees the page on screen.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                ParentControl.StartInstallCommand(m_key);
            }));
        }

        private void No_Button_Click(object sender, RoutedEventArgs e)
        {
            NavigateBack();
        }
    }
}
