/*
 * Shows the modules of one installed product and routes each row's Modify, Repair, Remove and
 * Cancel buttons to the owning ProductManagerControl. The constructor takes the product's name and
 * module collection and makes the page its own DataContext, so the XAML binds to these properties.
 * ParentControl is a public field that must be set before any button is clicked, because every
 * handler dereferences it. Repair and Remove share a guard on the control's CurrentModifyProduct:
 * while that product has IsActionLine set, they raise an InstallerException that the control's
 * handler reports instead of starting a new run.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Welletec.AU.ProductManager.Pages
{
    /// <summary>
    /// Логика взаимодействия для ModulesPage.xaml
    /// </summary>
    public partial class ModulesPage : Page, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills prop with the caller's name when no argument is given, though the
        /// setters here pass the name explicitly.
        /// </summary>
        public void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string prop = "") =>
    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));

        public ProductManagerControl ParentControl;
        private string m_productName;
        private bool m_isCancelButton;

        /// <summary>
        /// The setter raises no change notification, so bindings only see changes made inside the
        /// collection, not a replacement of the collection itself.
        /// </summary>
        public ObservableCollection<MasterProductInstallation> ModulesCollection
        {
            get { return m_modulesCollection; }
            set { m_modulesCollection = value; }
        }
        private ObservableCollection<MasterProductInstallation> m_modulesCollection = new ObservableCollection<MasterProductInstallation>();
        public ModulesPage(MasterProductInstallation product)
        {
            ProductName = product.ProductName;
            // The page holds the product's own Modules instance, so items added to or removed from
            // it there appear in this list.
            ModulesCollection = product.Modules;
            // DataContext is set before InitializeComponent, so the bindings created while the
            // XAML loads already resolve against this page.
            DataContext = this;
            InitializeComponent();
        }

        public string ProductName
        {
            get { return m_productName; }
            set
            {
                m_productName = value;
                OnPropertyChanged("ProductName");
            }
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
        /// Переход на главную страницу
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnCloseModal_Click(object sender, RoutedEventArgs e)
        {
            // Only navigates back to the control's main page; no selection or cancel state is
            // reset.
            ParentControl.MainFrame.Navigate(ParentControl.MainPage);
        }

        /// <summary>
        /// Обработчик нажатия кнопки "Modify"
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Change_Module_Button_Click(object sender, RoutedEventArgs e)
        {
            var currentModule = ParentControl.GetSelectedProduct(sender);
            // Unlike Repair and Remove, Modify neither checks nor sets CurrentModifyProduct; "/i",
            // "/f" and "/x" match the msiexec install, repair and uninstall switches.
            ParentControl.InvokeConfPage(currentModule, "/i", "");
        }

        /// <summary>
        /// Обработчик нажатия кнопки "Repair"
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Repair_Module_Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // For example, if a repair is still running for another product, clicking Repair
                // here throws at once and the catch below reports it.
                if (ParentControl.CurrentModifyProduct != null && ParentControl.CurrentModifyProduct.IsActionLine)
                {
                    throw new Microsoft.Deployment.WindowsInstaller.InstallerException("Уже запущена другая копия процесса установки. " +
                        "Завершите уже начатую установку, прежде чем запускать новую.");
                }

                // The clicked product is recorded only after the guard passes, so a rejected click
                // leaves the running product in CurrentModifyProduct.
                ParentControl.CurrentModifyProduct = ParentControl.GetSelectedProduct(sender);
                ParentControl.InvokeConfPage(ParentControl.CurrentModifyProduct, "/f", "");
            }
            catch (Microsoft.Deployment.WindowsInstaller.InstallerException ex)
            {
                ParentControl.InstallerExceptionHandler(ex, null);
            }
        }

        /// <summary>
        /// Обработчик нажатия кнопки "Remove"
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Remove_Module_Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (ParentControl.CurrentModifyProduct != null && ParentControl.CurrentModifyProduct.IsActionLine)
                {
                    throw new Microsoft.Deployment.WindowsInstaller.InstallerException("Уже запущена другая копия процесса установки. " +
                        "Завершите уже начатую установку, прежде чем запускать новую.");
                }

                // Same sequence as Repair, but with the "/x" switch.
                ParentControl.CurrentModifyProduct = ParentControl.GetSelectedProduct(sender);
                ParentControl.InvokeConfPage(ParentControl.CurrentModifyProduct, "/x", "");
            }
            catch (Microsoft.Deployment.WindowsInstaller.InstallerException ex)
            {
                ParentControl.InstallerExceptionHandler(ex, null);
            }
        }

        /// <summary>
        /// Обработчик нажатия кнопки "Cancel"
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Cancel_Button_Click(object sender, RoutedEventArgs e)
        {
            // Cancel skips the running-action guard and makes the clicked row's product the
            // current one before marking it as cancelling.
            ParentControl.CurrentModifyProduct = ParentControl.GetSelectedProduct(sender);
            ParentControl.CurrentModifyProduct.ActionProduct = "";
            ParentControl.CurrentModifyProduct.Action = "Отмена...";
            // Raises IsCancelButton for the bindings, then sets both of the control's cancel
            // flags.
            IsCancelButton = true;
            ParentControl.IsCancel = true;
            ParentControl.IsCancelFurtherInstallations = true;
        }
    }
}
