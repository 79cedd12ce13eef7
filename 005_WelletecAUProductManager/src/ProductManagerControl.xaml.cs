/*
 * Hosts a plugin control that lists installed products and runs modify, repair and uninstall
 * actions on them through the Windows Installer API or a product's own Setup.exe. A host calls
 * Initialize to load the product list, show the main page and create an EventSupervisor. A command
 * goes from StartInstallCommand to ProcessMaster and then to Start, once per module and once for
 * the product. Installer messages come back through MyExternalUIHandler, which shows dialogs on
 * the UI thread. The IsCancel and IsCancelFurtherInstallations flags, shared across this chain,
 * stop the modules still waiting in a run.
 */
using Welletec.AU.PluginConnector;
using Welletec.AU.ProductManager.Pages;
using Microsoft.Deployment.WindowsInstaller;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Welletec.AU.ProductManager
{
    /// <summary>
    /// Interaction logic for ProductManagerControl.xaml
    /// </summary>
    public partial class ProductManagerControl : UserControl, IPlugin, INotifyPropertyChanged
    {
        /// <summary>
        /// Pages are rebuilt by UpdateCollection and InvokeConfPage rather than reused; a null
        /// ModulesPage tells UpdateCollection that no modules view exists yet.
        /// </summary>
        public MainPage MainPage;
        public ModulesPage ModulesPage;
        public ConfirmationPage ConfirmationPage;

        #region Свойства

        /// <summary>
        /// Имя плагина
        /// </summary>
        public string DisplayName { get; set; } = "Приложения";

        /// <summary>
        /// Описание плагина
        /// </summary>
        public string Description { get; set; } = "Описание";

        /// <summary>
        /// Уникальный ID плагина 
        /// </summary>
        public string PluginID { get; set; } = "Productmanager-Id";

        /// <summary>
        /// Код иконки плагина
        /// </summary>
        public int DisplayIconCode { get; set; } = 57453;

        /// <summary>
        /// Ссылка на раздел справки по плагину
        /// </summary>
        public string HelpLink { get; set; } = "productmanager.html";

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills prop with the calling property's name when no argument is given.
        /// </summary>
        public void OnPropertyChanged([CallerMemberName] string prop = "")
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(prop));
        }
        #endregion
        /// <summary>
        /// The same collection instance is handed to the pages and refilled in place by
        /// UpdateCollection, so pages built from it share one list.
        /// </summary>
        ObservableCollection<MasterProductInstallation> m_productCollection = new ObservableCollection<MasterProductInstallation>();

        /// <summary>
        /// Value returned to the installer by MyExternalUIHandler after an error dialog closes;
        /// StartInstallCommand resets it to None before each run.
        /// </summary>
        public MessageResult ReturnedValueResult;

        private EventSupervisor eventSupervisor;

        public ProductManagerControl()
        {
            InitializeComponent();
            // Makes the control its own binding source, so the XAML binds straight to properties
            // such as ProductCollection, IsCancel and the current products.
            DataContext = this;
        }

        #region Описание действий

        /// <summary>
        /// Описание для команды обновления
        /// </summary>
        public string UpdateCommandDescription { get; set; }

        /// <summary>
        /// Описание для команды экспресс-панели
        /// </summary>
        public string ExpressPanelCommandDescription { get; set; }
       
        /// <summary>
        /// Описание для Command1
        /// </summary>
        public string Command1Description { get; set; }
        
        /// <summary>
        /// Описание для Command2
        /// </summary>
        public string Command2Description { get; set; }
        
        /// <summary>
        /// Описание для Command3
        /// </summary>
        public string Command3Description { get; set; }
       
        /// <summary>
        /// Описание для Command4
        /// </summary>
        public string Command4Description { get; set; }
        
        /// <summary>
        /// Описание для Command5
        /// </summary>
        public string Command5Description { get; set; }
        #endregion

        /// <summary>
        /// Регистрация события отправки сообщений
        /// </summary>
        public event EventHandler<ToastNotificationEventArgs> OnShowToastNotification;

        /// <summary>
        /// Получение основного WPF контрола плагина
        /// </summary>
        /// <returns>Основной WPF контрол плагина</returns>
        public UserControl GetPlugin()
        {
            return this;
        }

        /// <summary>
        /// Отправляет "тост"-сообщение
        /// </summary>
        /// <param name="Title">Заголовок сообщения</param>
        /// <param name="Message">Сообщение</param>
        /// <param name="ExpirationTime">Таймаут закрытия сообщения</param>
        public void ShowMessage(string Title, string Message, TimeSpan ExpirationTime, ToastNotificationType Type)
        {
            // BeginInvoke queues the event raise on the control's dispatcher, so callers on any
            // thread return at once and handlers run on the UI thread.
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
            // Both branches of UpdateCollection assign MainPage, so it exists by the time it is
            // navigated to on the next line.
            UpdateCollection();
            MainFrame.Navigate(MainPage);
            // The supervisor gets its parent right after creation; StartInstallCommand disposes it
            // for the length of an install and then builds a new one the same way.
            eventSupervisor = new EventSupervisor();
            eventSupervisor.ParentControl = this;
        }
        
        /// <summary>
        /// Выполняется при отправке команды обновления
        /// </summary>
        public void UpdateCommand()
        {
            UpdateCollection();
        }

        /// <summary>
        /// Выполняется при вызове команды экспресс-панели
        /// </summary>
        public void ExpressPanelCommand()
        {
        }

        /// <summary>
        /// Выполняется при нажатии на кнопку Command1
        /// </summary>
        public void Command1()
        {}

        /// <summary>
        /// Выполняется при нажатии на кнопку Command2
        /// </summary>
        public void Command2()
        {}

        /// <summary>
        /// Выполняется при нажатии на кнопку Command3
        /// </summary>
        public void Command3()
        { }

        /// <summary>
        /// Выполняется при нажатии на кнопку Command4
        /// </summary>
        public void Command4()
        {}

        /// <summary>
        /// Выполняется при нажатии на кнопку Command5
        /// </summary>
        public void Command5()
        {}

        /// <summary>
        /// НЕ НУЖНО УДАЛЯТЬ! Обязательно должен присутствовать в плагине. Вызывается при закрытии приложения
        /// </summary>
        public void Terminate()
        {
            if (eventSupervisor != null)
            {
                eventSupervisor.Dispose();
                // Clearing the reference makes a second Terminate call do nothing.
                eventSupervisor = null;
            }
        }

        public MasterProductInstallation CurrentModifyProduct
        {
            get
            {
                // Each read of this property raises PropertyChanged, and the setter raises
                // nothing, so bindings pick up a new value on the next read.
                OnPropertyChanged(nameof(CurrentModifyProduct));
                return m_currentModifyProduct;
            }
            set
            {
                m_currentModifyProduct = value;
            }
        }
        private MasterProductInstallation m_currentModifyProduct;
        public MasterProductInstallation CurrentModulesProduct
        {
            get
            {
                OnPropertyChanged(nameof(CurrentModulesProduct));
                return m_currentModulesProduct;
            }
            set
            {
                m_currentModulesProduct = value;
            }
        }
        private MasterProductInstallation m_currentModulesProduct;
        public ObservableCollection<MasterProductInstallation> ProductCollection
        {
            get
            {
                return m_productCollection;
            }
            
            set
            {
                m_productCollection = value;
            }
        }
        /// <summary>
        /// Reloads installed products and rebuilds the pages so that they match the new list.
        /// </summary>
        public void UpdateCollection()
        {
            // GetMainProducts is handed the shared collection, and BuildFeatureTree then runs on
            // each item it holds.
            CollectionInstalledProducts.GetMainProducts(ProductCollection);
            foreach (var item in ProductCollection)
            {
                CollectionInstalledProducts.BuildFeatureTree(item);
            }
            
            // A non-null ModulesPage means a modules view was built before, so the current
            // selections and the visible page need restoring.
            if (ModulesPage != null)
            {

                // The reload puts new objects in the list, so each current selection is re-pointed
                // to the item with the same ProductCode; a selection with no match keeps its old
                // object.
                foreach (var item in ProductCollection)
                {
                    if (CurrentModifyProduct != null)
                        if (item.ProductCode == CurrentModifyProduct.ProductCode) { CurrentModifyProduct = item; }
                    if (CurrentModulesProduct != null)
                        if (item.ProductCode == CurrentModulesProduct.ProductCode) { CurrentModulesProduct = item; }
                }

                MainPage = new MainPage(ProductCollection) { ParentControl = this};
                // An empty list leaves nothing to select, so both selections and the modules page
                // are dropped and the main page is shown.
                if (ProductCollection.Count == 0)
                {
                    CurrentModifyProduct = CurrentModulesProduct = null; // так как продуктов нет удаляем ссылки на CurrentModifyProduct && CurrentModulesProduct
                    ModulesPage = null;
                    MainFrame.Navigate(MainPage);
                    return;
                }

                // When modules are available and the frame is not on a ModulesPage, no navigation
                // happens and the frame keeps its current page.
                if (CurrentModulesProduct.IsModulesAvailable)
                {
                    ModulesPage = new ModulesPage(CurrentModulesProduct) { ParentControl = this };

                    if (MainFrame.Content.GetType() == typeof(ModulesPage))
                    {
                        MainFrame.Navigate(ModulesPage);
                        return;
                    }
                }
                else { MainFrame.Navigate(MainPage); return; }
            }
            else
            {
                MainPage = new MainPage(ProductCollection) { ParentControl = this };
                MainPage.ParentControl = this;
                MainFrame.Navigate(MainPage);
            }
        }

        /// <summary>
        /// Флаг отмены основной установки
        /// </summary>
        public bool IsCancel
        {
            get
            {
                return m_isCancel;
            }
            set
            {
                m_isCancel = value;
                OnPropertyChanged("IsCancel");
            }
        }
        bool m_isCancel;
       

        /// <summary>
        /// Флаг исключания последующих действий
        /// </summary>
        public bool IsCancelFurtherInstallations
        {
            get
            {
                return m_isCancelFurtherInstallations;
            }
            set
            {
                m_isCancelFurtherInstallations = value;
                OnPropertyChanged("IsCancelFurtherInstallations");
            }
        }
        bool m_isCancelFurtherInstallations = false;

        /// <summary>
        /// Only the Setup.exe branch awaits, so its task completes when Setup.exe exits. The
        /// installer branch has no await and runs to the end on the calling thread.
        /// </summary>
        private async Task Start(MasterProductInstallation product, string key, bool isSetup = false, string comLine = "")
        {
            if (isSetup)
            {
                // InstallLocation is joined to the file name by plain concatenation, so it needs a
                // trailing separator: a location of C:\App\ gives C:\App\Setup.exe.
                string fileName = product.InstallLocation + "Setup.exe";
                // Setup.exe is given /modify in place of the installer's /i; with key /i the
                // arguments become "/modify", a space and the product code.
                if (key == "/i")
                    key = "/modify";
                // Process start and wait run on a pool thread, so the awaiting caller resumes only
                // after Setup.exe exits; a failed start is swallowed.
                await Task.Run(() =>
                {
                    try
                    {
                        using (Process myProcess = new Process())
                        {
                            myProcess.StartInfo.FileName = fileName;
                            myProcess.StartInfo.UseShellExecute = false;
                            myProcess.StartInfo.Arguments = key + " " + product.ProductCode;
                            myProcess.Start();
                            myProcess.WaitForExit();
                        }
                    }
                    catch (Exception)
                    {}
                });
            }
            else
            {
                try
                {
                    // Once a cancel or an installer error has set this flag, each later call for
                    // the remaining modules skips all installer work.
                    if (!IsCancelFurtherInstallations)
                    {
                        // With no extra command line, /i on an installed product opens the
                        // installer's own full UI; with one, it runs silently and routes messages
                        // to MyExternalUIHandler.
                        if (key == "/i" && product.IsInstalled && string.IsNullOrWhiteSpace(comLine))
                        {
                            Installer.SetInternalUI(InstallUIOptions.Full);
                            Installer.ConfigureProduct(product.ProductCode, 0, InstallState.Default, comLine);
                        }
                        else if (key == "/i" && product.IsInstalled)
                        {
                            Installer.SetInternalUI(InstallUIOptions.Silent | InstallUIOptions.SourceResolutionOnly);
                            Installer.SetExternalUI(MyExternalUIHandler, InstallLogModes.FatalExit | InstallLogModes.Error | InstallLogModes.Warning | InstallLogModes.FilesInUse | InstallLogModes.Progress | InstallLogModes.RMFilesInUse);
                            Installer.ConfigureProduct(product.ProductCode, 0, InstallState.Default, comLine);
                        }


                        // Only /i, /f and /x do anything here; /modify, /repair and /uninstall
                        // reach this branch without effect. The keys exclude each other, so at
                        // most one block runs.
                        if (key == "/f")
                        {
                            Installer.SetInternalUI(InstallUIOptions.Silent | InstallUIOptions.SourceResolutionOnly);
                            Installer.SetExternalUI(MyExternalUIHandler, InstallLogModes.FatalExit | InstallLogModes.Error | InstallLogModes.Warning | InstallLogModes.FilesInUse | InstallLogModes.Progress | InstallLogModes.RMFilesInUse);
                            // Repair reinstalls all features, with REBOOT=R keeping the installer
                            // from restarting the machine on its own.
                            Installer.ConfigureProduct(product.ProductCode, 0, InstallState.Default, "REBOOT=R REINSTALL=ALL");
                        }

                        if (key == "/x")
                        {
                            Installer.SetInternalUI(InstallUIOptions.Silent | InstallUIOptions.SourceResolutionOnly);
                            // Unlike the /i and /f blocks, uninstall does not ask for RMFilesInUse
                            // messages.
                            Installer.SetExternalUI(MyExternalUIHandler, InstallLogModes.FatalExit | InstallLogModes.Error | InstallLogModes.Warning | InstallLogModes.FilesInUse | InstallLogModes.Progress);
                            Installer.ConfigureProduct(product.ProductCode, 0, InstallState.Absent, "REBOOT=R REMOVE=ALL");
                        }

                    }
                }
                catch (InstallerException ex)
                {
                    // Setting the flag before the handler runs makes it show the dialog for error
                    // code 1618, and it makes the remaining modules skip their work.
                    IsCancelFurtherInstallations = true; // устанавливаем флаг отмены дальнейших действий

                    InstallerExceptionHandler(ex, null);
                    return;
                }
                catch (Exception)
                {
                    return;
                }
                finally
                {
                    // Runs on every exit, including the early returns, putting the process-wide
                    // installer UI back to full with no external handler messages.
                    Installer.SetInternalUI(InstallUIOptions.Full);
                    Installer.SetExternalUI(MyExternalUIHandler, InstallLogModes.None);
                }
            }
        }
        /// <summary>
        /// Marshals to the UI thread with a blocking Invoke and shows a modal ErrorWindow titled
        /// with CurrentModifyProduct's name, so that product must be set. Installer errors show
        /// only for code 0, or code 1618 with further installations cancelled; a general exception
        /// always shows.
        /// </summary>
        public void InstallerExceptionHandler(InstallerException iex = null, Exception ex = null)
        {
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Input, new Action(() =>
            {
                if (iex != null)
                {
                    if (iex.ErrorCode == 1618)
                    {
                        if (IsCancelFurtherInstallations)
                        {
                            ErrorWindow errWindow = new ErrorWindow(this, CurrentModifyProduct.ProductName, iex.Message, MessageButtons.OK, MessageIcon.Error);
                            errWindow.ShowDialog();
                        }
                    }
                    if (iex.ErrorCode == 0)
                    {
                        ErrorWindow errWindow = new ErrorWindow(this, CurrentModifyProduct.ProductName, iex.Message, MessageButtons.OK, MessageIcon.Error);
                        errWindow.ShowDialog();
                    }

                }
                if (ex != null)
                {
                    ErrorWindow errWindow = new ErrorWindow(this, CurrentModifyProduct.ProductName, ex.Message, MessageButtons.OK, MessageIcon.Error);
                    errWindow.ShowDialog();
                }
            }));
        }
        /// <summary>
        /// Callback the installer invokes for each message, chosen by the InstallLogModes given to
        /// SetExternalUI; its return value tells the installer how to go on.
        /// </summary>
        public MessageResult MyExternalUIHandler(InstallMessage messageType, string message, MessageButtons buttons, MessageIcon icon, MessageDefaultButton defaultButton)
        {
            // IsCancel set by the UI is consumed once here: it is cleared, further installs are
            // cancelled, and Cancel goes back to the installer.
            if (!IsCancel)
            {
                if (messageType == InstallMessage.Error ||
                    messageType == InstallMessage.FatalExit ||
                    messageType == InstallMessage.Warning ||
                    messageType == InstallMessage.FilesInUse)
                {
                    // The blocking Invoke holds the installer callback until the user closes the
                    // dialog, so ReturnedValueResult is read only after that.
                    Application.Current.Dispatcher.Invoke(DispatcherPriority.Input, new Action(() =>
                    {
                        ErrorWindow errWindow = new ErrorWindow(this, CurrentModifyProduct.ProductName, message,
                                                                buttons, icon);
                        errWindow.ShowDialog();

                        // Choosing Cancel in the dialog also stops the remaining modules of a
                        // multi-module run.
                        if (ReturnedValueResult == MessageResult.Cancel) { IsCancelFurtherInstallations = true; }
                    }));

                    return ReturnedValueResult;
                }
                // Progress and other message types get None, which lets the installer treat them
                // its own way.
                return MessageResult.None;
            }
            else
            {
                IsCancel = false;
                IsCancelFurtherInstallations = true; // устанавливаем флаг отмены дальнейших действий
                return MessageResult.Cancel;
            }
        }

        /// <summary>
        /// Логика продуктов
        /// </summary>
        /// <param name="key"></param>
        private async Task ProcessMaster(string key, string comLine = "")
        {
            // mod records whether a module's parent entry in CurrentModulesProduct must mirror the
            // progress labels.
            bool mod = false;
            // Action labels in Russian: Изменение for modify, Восстановление for repair, Удаление
            // for removal; the short and long forms of each key map to the same label.
            if (key == "/i" || key == "/modify") { CurrentModifyProduct.Action = "Изменение"; }
            if (key == "/f" || key == "/repair") { CurrentModifyProduct.Action = "Восстановление"; }
            if (key == "/x" || key == "/uninstall") { CurrentModifyProduct.Action = "Удаление"; }

            CurrentModifyProduct.ActionProduct = CurrentModifyProduct.IsModule ? CurrentModifyProduct.ShortName : CurrentModifyProduct.ProductName; // важно ожидать ProductName

            if (CurrentModifyProduct.IsModule && CurrentModulesProduct != null)
            {
                mod = true;
                CurrentModulesProduct.Action = CurrentModifyProduct.Action;
                CurrentModulesProduct.ActionProduct = CurrentModifyProduct.ActionProduct;
            }

            // Setup.exe is used only for plain /i with no extra command line and only when the
            // file exists; any other case goes through the Windows Installer calls in Start.
            if (File.Exists(CurrentModifyProduct.InstallLocation + "Setup.exe") && key == "/i" && string.IsNullOrWhiteSpace(comLine)) //запуск Setup.exe
            {
                await Start(CurrentModifyProduct, key, true);
            }
            else //стандартный процесс установки
            {
                // For repair or removal of a main product, each module is processed first in list
                // order, then the product itself. For example, /f on a product with modules A and
                // B repairs A, then B, then the product.
                if (CurrentModifyProduct.IsMainProduct && CurrentModifyProduct.IsModulesAvailable && key != "/i")
                {
                    foreach (var module in CurrentModifyProduct.Modules)
                    {
                        module.Action = CurrentModifyProduct.Action;
                        module.ActionProduct = module.ShortName; // тут тоже лучше ShortName
                        // While a module runs, the main product's label shows that module's short
                        // name, so the list row shows which part is being processed.
                        CurrentModifyProduct.ActionProduct = module.ActionProduct;

                        if (mod)
                        {
                            CurrentModulesProduct.Action = CurrentModifyProduct.Action;
                            CurrentModulesProduct.ActionProduct = module.ShortName;
                        }

                        // Each Start call finishes before the next module starts, since the
                        // installer branch has no await; a cancel flag set during one call makes
                        // the later ones skip their work.
                        await Start(module, key);
                        module.Action = "";
                        module.ActionProduct = "";
                    }
                }
                // The label goes back to the product's own name before the product itself is
                // processed.
                CurrentModifyProduct.ActionProduct = CurrentModifyProduct.ProductName;
                await Start(CurrentModifyProduct, key, false, comLine);
            }
            if (mod)
            {
                CurrentModulesProduct.Action = "";
                CurrentModulesProduct.ActionProduct = "";
            }
            // Labels are cleared on every path, so an idle row shows no action text.
            CurrentModifyProduct.ActionProduct = "";
            CurrentModifyProduct.Action = "";
        }
       
        /// <summary>
        /// Entry point for modify, repair and remove commands; async void, so callers cannot await
        /// it. CurrentModifyProduct must be set before the call.
        /// </summary>
        public async void StartInstallCommand(string key, string comLine = "")
        {
            try
            {
                if (!CurrentModifyProduct.IsInstalled)
                {
                    // An uninstalled product returns here before the flag resets and the
                    // supervisor rebuild at the end.
                    return;
                }

                if (CurrentModifyProduct.IsActionLine)
                {
                    // Thrown so the catch below shows the message through
                    // InstallerExceptionHandler like any other installer error.
                    throw new InstallerException("Уже запущена другая копия процесса установки. Завершите уже начатую установку, прежде чем запускать новую.");
                }

                ReturnedValueResult = MessageResult.None;
                // The supervisor is disposed for the length of the run and rebuilt at the end of
                // this method.
                eventSupervisor.Dispose();
                await ProcessMaster(key, comLine);
                // A cancelled or failed run skips the reload, and the list keeps its pre-run
                // state.
                if (!IsCancelFurtherInstallations)
                {
                    UpdateCollection();
                }
            }
            catch (InstallerException ex)
            {
                InstallerExceptionHandler(ex);
            }

            // Both cancel flags and the page cancel buttons are reset after every run that passes
            // the installed check, so the next command starts clean.
            IsCancel = false;
            IsCancelFurtherInstallations = false;
            MainPage.IsCancelButton = false;

            if (ModulesPage != null)
            {
                ModulesPage.IsCancelButton = false;
            }

            eventSupervisor = new EventSupervisor();
            eventSupervisor.ParentControl = this;
        }

        internal void InvokeConfPage(MasterProductInstallation product, string key, string warningMessage = "")
        {
            // BeginInvoke queues navigation on the UI thread, so this returns before the
            // confirmation page is shown; a new page is built on each call.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Input, new Action(() =>
            {
                ConfirmationPage = new ConfirmationPage(product, key, warningMessage) { ParentControl = this };
                MainFrame.Navigate(ConfirmationPage);
            }));
        }
        /// <summary>
        /// Reads the product bound to the clicked Button; null or uninstalled entries are removed
        /// from the list but still returned, so callers must check the result.
        /// </summary>
        public MasterProductInstallation GetSelectedProduct(Object sender)
        {
            Button button = sender as Button;
            var pr = button.DataContext as MasterProductInstallation;

            if (pr == null || !pr.IsInstalled)
                ProductCollection.Remove(pr);

            return pr;
        }
    }
}
