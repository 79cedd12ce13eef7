using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Welletec.AU.ProductManager.Pages
{
    /// <summary>
    /// Логика взаимодействия для MainPage.xaml
    /// </summary>
    public partial class MainPage : Page, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string prop = "") =>
    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));

        /// <summary>
        /// Must be set before any button is clicked; every handler dereferences it.
        /// </summary>
        public ProductManagerControl ParentControl;
        private bool m_isCancelButton;

        public ObservableCollection<MasterProductInstallation> ProductCollection { get; }

        public MainPage(ObservableCollection<MasterProductInstallation> products)
        {
            ProductCollection = products;
            DataContext = this;
            InitializeComponent();
        }

        public bool IsCancelButton
        {
            get { return m_isCancelButton; }
            set
            {
                m_isCancelButton = value;
                OnPropertyChanged("IsCancelButton");
            }
        }

        /// <summary>
        /// Selects the row's product and asks for confirmation; only one install operation may run
        /// at a time.
        /// </summary>
        private void InvokeCommand(object sender, string key, string warningMessage)
        {
            try
            {
                if (ParentControl.CurrentModifyProduct != null && ParentControl.CurrentModifyProduct.IsActionLine)
                {
                    throw new Microsoft.Deployment.WindowsInstaller.InstallerException("Уже запущена другая копия процесса установки. " +
                        "Завершите уже начатую установку, прежде чем запускать новую.");
                }

                ParentControl.CurrentModifyProduct = ParentControl.GetSelectedProduct(sender);
                ParentControl.InvokeConfPage(ParentControl.CurrentModifyProduct, key, warningMessage);
            }
            catch (Microsoft.Deployment.WindowsInstaller.InstallerException ex)
            {
                ParentControl.InstallerExceptionHandler(ex, null);
            }
        }

        /// <summary>
        /// Обработчик нажатия кнопки "Modify"
        /// </summary>
        private void Change_Button_Click(object sender, RoutedEventArgs e)
        {
            InvokeCommand(sender, "/i", "");
        }

        /// <summary>
        /// Обработчик нажатия кнопки "Repair"; модули продукта восстанавливаются вместе с ним
        /// </summary>
        private void Repair_Button_Click(object sender, RoutedEventArgs e)
        {
            var product = (sender as Button).DataContext as MasterProductInstallation;
            InvokeCommand(sender, "/f", product != null && product.IsModulesAvailable ? "Модули продукта также будут восстановлены." : "");
        }

        /// <summary>
        /// Обработчик нажатия кнопки "Remove"; модули продукта удаляются вместе с ним
        /// </summary>
        private void Remove_Button_Click(object sender, RoutedEventArgs e)
        {
            var product = (sender as Button).DataContext as MasterProductInstallation;
            InvokeCommand(sender, "/x", product != null && product.IsModulesAvailable ? "Модули продукта также будут удалены." : "");
        }

        /// <summary>
        /// Переход к модулям продукта
        /// </summary>
        private void Modules_Button_Click(object sender, RoutedEventArgs e)
        {
            ParentControl.CurrentModulesProduct = ParentControl.GetSelectedProduct(sender);
            ParentControl.ModulesPage = new ModulesPage(ParentControl.CurrentModulesProduct) { ParentControl = ParentControl };
            ParentControl.MainFrame.Navigate(ParentControl.ModulesPage);
        }

        /// <summary>
        /// Обработчик нажатия кнопки "Cancel"
        /// </summary>
        private void Cancel_Button_Click(object sender, RoutedEventArgs e)
        {
            ParentControl.CurrentModifyProduct = ParentControl.GetSelectedProduct(sender);
            ParentControl.CurrentModifyProduct.ActionProduct = "";
            ParentControl.CurrentModifyProduct.Action = "Отмена...";
            IsCancelButton = true;
            ParentControl.IsCancel = true;
            ParentControl.IsCancelFurtherInstallations = true;
        }
    }
}
