/*
 * Implements a WPF dialog window that hosts one IBaseDialogControl inside a DialogContent area,
 * surrounded by a title, a menu, left and right toolbars and a button bar. The constructor looks
 * up these named parts and subscribes to the window lifecycle events. OnSourceInitialized chooses
 * the initial focus and positions the window, and during its base call a Win32 hook is added that
 * forwards parent-notify messages to the content. Loaded wires the routed command events, binds
 * the menu and strips the system menu and the minimize and maximize boxes. Each close button lets
 * the content veto closing before ResultButton is recorded.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Controls;
using System.Windows.Shell;

using GuiElements.Common;
using GuiElements.Common.Models;
using GuiElements.Dialogs.BaseDialogControls;
using GuiElements.UIControls;
using GuiElements.ToolBarElements;
using GuiElements.Commands;

using MessageBox = GuiElements.Dialogs.Messages.MessageBox;
using MenuItem = GuiElements.Common.Models.MenuItem;
using GuiUtils;
using GuiUtils.Test;
using GuiElements.GuiSettings;
using System.Windows.Threading;
using System.Threading;
using System.Collections.Generic;
using Separator = System.Windows.Controls.Separator;

namespace GuiElements.Dialogs
{
    /// <summary>
    /// Interaction logic for ContentDialog.xaml
    /// </summary>
    public partial class ContentDialog : DialogWindow, ITestResizeProvider
    {
        /// <summary>
        /// Standard Win32 window-style constants: the style index for GetWindowLong/SetWindowLong,
        /// the style bits cleared in ContentDialog_Loaded, and the message intercepted in WndProc.
        /// </summary>
        private const int GWL_STYLE = -16;
        private const int WS_SYSMENU = 0x80000;
        private const int WS_MINIMIZEBOX = 0x20000;
        private const int WS_MAXIMIZEBOX = 0x10000;
        private const int WM_PARENTNOTIFY = 0x0210;

        private Menu _mainMenu;
        private DialogTitle _title;
        private ToolBarControl _leftToolBar;
        private ToolBarControl _rightToolBar;
        private DialogContent _dlgContent;
        private DialogButtonBar _buttonBar;
        /// <summary>
        /// Kept so the same delegate instances are passed to AddHandler for the command routed
        /// events.
        /// </summary>
        private RoutedEventHandler _commandExecuted = null;
        private RoutedEventHandler _commandCanExecute = null;

        /// <summary>
        /// Stays Cancel unless ButtonClick sets it, so a dialog closed any other way reports
        /// Cancel.
        /// </summary>
        private Buttons _resultButton = Buttons.Cancel;

        public ContentDialog()
        {
            InitializeComponent();

            // The parts come from the XAML names; a missing or differently typed element leaves
            // its field null.
            _title = FindName("DlgTitle") as DialogTitle;
            _buttonBar = FindName("DlgButtonBar") as DialogButtonBar;
            _dlgContent = FindName("ContentCtrl") as DialogContent;
            _mainMenu = FindName("DlgMenu") as Menu;

            _leftToolBar = FindName("LeftPanel") as ToolBarControl;
            _rightToolBar = FindName("RightPanel") as ToolBarControl;

            DialogMenuModel = new MenuModel();

            Loaded += new RoutedEventHandler(ContentDialog_Loaded);
            // SourceInitialized is raised before Loaded, so the message hook is subscribed here.
            SourceInitialized += ContentDialog_SourceInitialized;
            Closing += new CancelEventHandler(ContentDialog_Closing);
        }

        /// <summary>
        /// Reactivates the owner so focus returns to it rather than to another application window.
        /// </summary>
        void ContentDialog_Closing(object sender, CancelEventArgs e)
        {
            if (Owner != null)
                Owner.Activate();
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
        }

        /// <summary>
        /// A positive close is allowed only while the Positive button is shown in the button bar.
        /// </summary>
        protected override bool CanPositiveClose()
        {
            return _buttonBar.IsButtonVisible(Buttons.Positive);
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            if (_dlgContent != null)
            {
                UIElement elementToFocus = null;
                // Initial focus goes first to the element chosen by the hosted control, if it
                // provides one.
                IBaseDialogControl baseDialogControl = _dlgContent.Content as IBaseDialogControl;
                if (baseDialogControl != null)
                {
                    elementToFocus = baseDialogControl.GetElementToFocus();
                }

                // Otherwise focus falls back to the first button with a non-empty caption, in the
                // order Positive, Negative, Cancel, Additional.
                if (elementToFocus == null && ButtonBar != null)
                {
                    if (!string.IsNullOrEmpty(ButtonBar.PositiveCaption))
                        elementToFocus = ButtonBar.PositiveButton;
                    else if (!string.IsNullOrEmpty(ButtonBar.NegativeCaption))
                        elementToFocus = ButtonBar.NegativeButton;
                    else if (!string.IsNullOrEmpty(ButtonBar.CancelCaption))
                        elementToFocus = ButtonBar.CancelButton;
                    else if (!string.IsNullOrEmpty(ButtonBar.AdditionalCaption))
                        elementToFocus = ButtonBar.AdditionalButton;
                }

                if (elementToFocus != null)
                    elementToFocus.Focus();
            }

            // The base call raises SourceInitialized, so the WndProc hook is added only after
            // focus has been chosen.
            base.OnSourceInitialized(e);

            // The layout is brought up to date first so that InitWindowPosition works with
            // measured sizes.
            UpdateLayout();
            InitWindowPosition();
        }

        private void ContentDialog_Loaded(object sender, RoutedEventArgs e)
        {
            _commandExecuted = new RoutedEventHandler(ContentDialog_CommandExecuted);
            // Command events raised inside the dialog are handled here rather than bubbling
            // further.
            AddHandler(Property.CommandExecutedEvent, _commandExecuted);

            _commandCanExecute = new RoutedEventHandler(ContentDialog_CommandCanExecute);
            AddHandler(Property.CommandCanExecuteEvent, _commandCanExecute);

            if (_mainMenu != null)
            {
                // The menu shows the items of DialogMenuModel, which the constructor creates.
                _mainMenu.ItemsSource = DialogMenuModel.MenuItems;
            }

            // Unsubscribing first keeps a single subscription if Loaded is raised more than once.
            PreviewMouseMove -= ContentDialog_PreviewMouseMove;
            PreviewMouseMove += ContentDialog_PreviewMouseMove;
            if (ProductInfo.IsTestMode)
            {
                int index = 0;
                // In test mode, menu items get automation Uids before use.
                NameMenuItems(DialogMenuModel.MenuItems.ToList(), ref index);
            }
            // Remove the system menu, minimize and maximize boxes
            var hwnd = new WindowInteropHelper(this).Handle;
            int wl = WinAPI.GetWindowLong(hwnd, GWL_STYLE);
            // Clears the three style bits and keeps all other bits unchanged.
            wl &= ~(WS_SYSMENU | WS_MINIMIZEBOX | WS_MAXIMIZEBOX);
            WinAPI.SetWindowLong(hwnd, GWL_STYLE, (IntPtr)wl);
        }

        private void ContentDialog_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (ProductInfo.IsTestMode)
            {
                // The MainWindow and the test callback belong to the application thread, so a
                // dialog running on another dispatcher thread reports nothing.
                if (Application.Current.Dispatcher.Thread != Dispatcher.Thread)
                    return;
                var element = TestUtil.FindNearNamedElementByMouse();
                string uid = string.Empty;
                if (element != null)
                {
                    uid = element.ConstructFullUid();
                }
                var mainPos = e.GetPosition(Application.Current.MainWindow);
                // Reports the Uid of the nearest named element under the mouse together with the
                // position relative to the main window.
                TestUtil.ViewUidInfoCallback(string.Format("{0} X:{1}  Y:{2}", uid, mainPos.X, mainPos.Y));
            }
        }

        /// <summary>
        /// Walks the menu tree depth first, and the shared ref counter keeps numbers unique across
        /// all levels: two top items where the first has one child are numbered 0, then its child
        /// 1, then the second top item 2.
        /// </summary>
        private void NameMenuItems(List<MenuItem> menuItems, ref int currentIndex)
        {
            for (int i = 0; i < menuItems.Count; i++)
            {
                // Items with an empty Uid or an earlier generated name are renamed; any other Uid
                // is kept.
                if (menuItems[i].ItemUid == string.Empty || menuItems[i].ItemUid.Contains("DlgMenuItem"))
                    menuItems[i].ItemUid = string.Format("LongDelayItem_DlgMenuItem{0}", currentIndex++);
                NameMenuItems(menuItems[i].MenuItems.ToList(), ref currentIndex);
            }
        }

        private void ContentDialog_SourceInitialized(object sender, EventArgs e)
        {
            InvalidateMeasure();
            // The hook can be added only here, because the window handle exists from
            // SourceInitialized onwards.
            var source = HwndSource.FromHwnd(new WindowInteropHelper(this).Handle);
            source.AddHook(new HwndSourceHook(WndProc));
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_PARENTNOTIFY)
            {
                // WM_PARENTNOTIFY is passed to the content and marked handled, so the default
                // window procedure never sees it.
                _dlgContent.OnParentNotify(wParam, lParam);
                handled = true;
            }

            return IntPtr.Zero;
        }

        internal void ContentDialog_CommandExecuted(object sender, RoutedEventArgs e)
        {
            // The event is marked handled even when it is then ignored, so it stops at the dialog.
            e.Handled = true;
            ToolButton toolButton = e.OriginalSource as ToolButton;
            // Clicks on tool buttons that are not accessible are dropped.
            if (toolButton is ToolButton && !toolButton.IsAccessible)
                return;

            DependencyObject dependencyObject = e.OriginalSource as DependencyObject;
            // Command parameters are read from the attached command property of the source
            // element, or taken from the source itself when it is not a DependencyObject.
            CommandParams commandParams = dependencyObject == null ? e.OriginalSource as CommandParams : (CommandParams)(dependencyObject.GetValue(Property.CommandProperty));
            if (commandParams != null)
            {
                Action<CommandParams> handler = CommandExecuted;
                if (handler != null)
                    handler(commandParams);
            }
        }

        /// <summary>
        /// Can be called directly with a null event argument, in which case the sender itself is
        /// taken as the state model.
        /// </summary>
        internal void ContentDialog_CommandCanExecute(object sender, RoutedEventArgs e)
        {
            if (e != null)
                e.Handled = true;

            Action<IStateAware> handler = CommandCanExecute;
            if (handler != null)
            {
                IStateAware stateAware = null;
                if (e == null)
                {
                    stateAware = sender as IStateAware;
                }
                else
                {
                    FrameworkElement frameworkElement = e.OriginalSource as FrameworkElement;
                    // For a routed event, the model is the DataContext of the originating element.
                    stateAware = frameworkElement.DataContext as IStateAware;
                }
                if (stateAware != null)
                {
                    handler(stateAware);
                    // Subscribers are called for the model and then once for each child model it
                    // returns.
                    foreach (IStateAware child in stateAware.GetChildStateAwareModels())
                        handler(child);
                }

            }

        }

        public event Action<CommandParams> CommandExecuted;
        public event Action<IStateAware> CommandCanExecute;

        /// <summary>
        /// For Positive, Negative, Cancel and Additional the content is asked first; only when it
        /// returns true, or when there is no content, is the result recorded and the dialog closed.
        /// Help never closes the dialog.
        /// </summary>
        public override void ButtonClick(Buttons b)
        {
            switch (b)
            {
                case Buttons.Positive:
                    if (_dlgContent == null || (_dlgContent != null && _dlgContent.ButtonClick(b)))
                    {
                        ResultButton = Buttons.Positive;
                        Close();
                    }
                    break;

                case Buttons.Negative:
                    if (_dlgContent == null || (_dlgContent != null && _dlgContent.ButtonClick(b)))
                    {
                        ResultButton = Buttons.Negative;
                        Close();
                    }
                    break;

                case Buttons.Cancel:
                    if (_dlgContent == null || (_dlgContent != null && _dlgContent.ButtonClick(b)))
                    {
                        ResultButton = Buttons.Cancel;
                        Close();
                    }
                    break;

                case Buttons.Additional:
                    if (_dlgContent == null || (_dlgContent != null && _dlgContent.ButtonClick(b)))
                    {
                        ResultButton = Buttons.Additional;
                        Close();
                    }
                    break;

                case Buttons.Help:
                    ShowHelp();
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Returns an empty size when DialogBorder is not available; otherwise its actual, rendered
        /// size.
        /// </summary>
        internal Size GetDialogSpace()
        {
            Size space = new Size();
            if (DialogBorder != null)
            {
                space = new Size(DialogBorder.ActualWidth, DialogBorder.ActualHeight);
            }
            return space;
        }

        internal Size GetContentSpace()
        {
            Size space = new Size();
            if (ContentCtrl != null)
            {
                space = new Size(ContentCtrl.ActualWidth, ContentCtrl.ActualHeight);
            }
            return space;
        }

        /// <summary>
        /// Changes the WPF ResizeMode, whereas SetWindowResizable changes only the WindowChrome
        /// resize border.
        /// </summary>
        public void MakeResizable(bool resize)
        {
            ResizeMode = resize ? ResizeMode.CanResize : ResizeMode.NoResize;
        }

        public void SetWindowResizable(bool resize)
        {
            var wndChrome = WindowChrome.GetWindowChrome(this);
            if (wndChrome != null)
            {
                // A 7-pixel resize border when enabled, none when disabled.
                wndChrome.ResizeBorderThickness = new Thickness(resize ? 7 : 0);
            }
        }

        public void SetContent(IBaseDialogControl cnt)
        {
            if (_dlgContent != null)
                _dlgContent.Content = cnt;
            if (ProductInfo.IsTestMode)
            {
                var uiCnt = cnt as UIElement;
                // In test mode the window takes the content Uid, prefixed with "Resizable_" unless
                // ResizeMode is NoResize or CanMinimize, and the content Uid is cleared; for
                // example content "Foo" with CanResize gives the window "Resizable_Foo".
                // ResizeMode must therefore be set before this call.
                var testMode = ResizeMode == ResizeMode.NoResize || ResizeMode == ResizeMode.CanMinimize ? string.Empty : "Resizable_";
                Uid = testMode + uiCnt.Uid;
                uiCnt.Uid = string.Empty;
            }
        }

        public object GetData()
        {
            return _dlgContent.GetData();
        }

        public void AddLeftToolButton(ToolBarElementModel toolBarElement)
        {
            _leftToolBar.Items.Add(toolBarElement);
        }

        public void AddLeftSeparator()
        {
            _leftToolBar.Items.Add(new Separator());
        }

        public ToolBarElementModel GetLeftButton(int commandID)
        {
            // Matches the command WParam, cast to uint, against commandID; First throws
            // InvalidOperationException when no item matches.
            return _leftToolBar.Items.Cast<ToolBarElementModel>().Where(item => (uint)item.Command.WParam == commandID).First();
        }

        public void ClearLeftToolBar()
        {
            _leftToolBar.Items.Clear();
        }


        public void AddRightToolButton(ToolBarElementModel toolBarElement)
        {
            _rightToolBar.Items.Add(toolBarElement);
        }

        public void AddRightSeparator()
        {
            _rightToolBar.Items.Add(new Separator());
        }

        public ToolBarElementModel GetRightButton(int commandID)
        {
            return _rightToolBar.Items.Cast<ToolBarElementModel>().Where(item => (uint)item.Command.WParam == commandID).First();
        }

        public void ClearRightToolBar()
        {
            _rightToolBar.Items.Clear();
        }

        public DialogTitle TitleDlg
        {
            get { return _title; }
        }

        public DialogButtonBar ButtonBar
        {
            get { return _buttonBar; }
        }

        #region ITestResizeProvider Members

        /// <summary>
        /// Moves and resizes the window only while the test player is playing; otherwise the
        /// request is ignored.
        /// </summary>
        public void Resize(ResizeInfo resizeInfo)
        {
            if (!Player.Instance.Playing)
                return;

            base.Top = resizeInfo.NewTopLeft.Y;
            base.Left = resizeInfo.NewTopLeft.X;
            base.Width = resizeInfo.NewWidth;
            base.Height = resizeInfo.NewHeight;
        }

        public MenuModel DialogMenuModel { get; private set; }

        public Buttons ResultButton 
        { 
            get => _resultButton; 
            set => _resultButton = value; }

        #endregion
    }
}
