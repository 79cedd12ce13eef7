/*
 * Provides an abstract base for WPF dialogs that centers each dialog over its Win32 owner when it
 * loads and turns bubbled dialog commands, the middle mouse button and the Help command into calls
 * that subclasses implement. Subclasses supply ButtonClick and CanPositiveClose. A
 * window-procedure hook installed in OnSourceInitialized watches help, size-move and key messages.
 * In test mode the same hook, together with the Loaded, ContentRendered and SizeChanged handlers,
 * drives the shared Recorder and Player: it records resizes and snapshots and steps playback.
 */
using GuiElements.ApplicationCommands;
using GuiElements.GuiSettings;
using GuiElements.Utils;
using GuiUtils;
using GuiUtils.Test;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;

namespace GuiElements.Dialogs {
    /// <summary>
    /// Represents internal state of the dialog. 
    /// </summary>
    class DialogState {
        /// <summary>
        /// Custom state parameters for getting the dialog to be reopened
        /// properly.
        /// </summary>
        public System.Collections.Generic.Dictionary<string, string> StateParams {
            get;
            private set;
        }

        /// <summary>
        /// StateParams starts as an empty dictionary and has a private setter, so callers always
        /// get a non-null map they can fill but cannot replace.
        /// </summary>
        public DialogState() {
            StateParams = new System.Collections.Generic.Dictionary<string, string>();
        }
    }

    public abstract class DialogWindow : TestableWindow, Common.IWindow {
        /// <summary>
        /// Bubbling lets a DialogCommandRoutedEventArgs raised by any child control reach this
        /// window, which subscribes to the event itself in the constructor.
        /// </summary>
        public static readonly System.Windows.RoutedEvent DialogCommandTriggeredEvent =
            EventManager.RegisterRoutedEvent("DialogCommandTriggered", RoutingStrategy.Bubble,
            typeof(DialogCommandRoutedEventArgs), typeof(DialogWindow));

        public event RoutedEventHandler DialogCommandTriggered {
            add { AddHandler(DialogCommandTriggeredEvent, value); }
            remove { RemoveHandler(DialogCommandTriggeredEvent, value); }
        }

        /// <summary>
        /// InitWindowPosition uses the predefined rectangle only when this flag is set and the
        /// rectangle is not Empty; otherwise it reads the owner's current window rectangle.
        /// </summary>
        bool _isPredefinedOwnerPosition;
        WinAPI.RECT _predefinedOwnerPosition = WinAPI.RECT.Empty;

        /// <summary>
        /// A value of -1, or any value that is not positive, makes ShowHelp do nothing.
        /// </summary>
        private int _helpId = -1;
        /// <summary>
        /// Holds the last SizeChanged arguments seen since Loaded; WM_EXITSIZEMOVE reads its
        /// NewSize to record a resize in test mode.
        /// </summary>
        private SizeChangedEventArgs _sizeInfo;
        /// <summary>
        /// Set on WM_ENTERSIZEMOVE and cleared only in the test-mode branch of WM_EXITSIZEMOVE.
        /// </summary>
        private bool _isResizing;

        public DialogWindow() {
            CommandBindings.Add(new CommandBinding(System.Windows.Input.ApplicationCommands.Help, DialogWindow_Help));
            DialogCommandTriggered += DialogWindow_DialogCommandTriggered;
            this.Loaded += DialogWindow_Loaded;
            this.Unloaded += DialogWindow_Unloaded;
        }

        private void DialogWindow_Loaded(object sender, RoutedEventArgs e) {
            InitWindowPosition();
            // The as-cast leaves Foreground null if TextBrush is not a SolidColorBrush, whereas
            // the unboxing cast on the next line throws unless GeneralFontSize is stored as a
            // double.
            this.Foreground = (System.Windows.Application.Current.Resources["TextBrush"] as SolidColorBrush);
            this.FontSize = (double)System.Windows.Application.Current.Resources["GeneralFontSize"];
            this.FontStyle = FontStyles.Normal;
            this.FontFamily = System.Windows.Application.Current.Resources["PrincipalFont"] as FontFamily;

            // SizeChanged is hooked only after loading, so _sizeInfo never holds the sizes
            // produced by the initial layout.
            this.SizeChanged += DialogWindow_SizeChanged;

            // ContentRendered is attached here and detached in Unloaded, so the recorder wait and
            // player resume happen once for each time the dialog is loaded.
            if (ProductInfo.IsTestMode) {
                ContentRendered += DialogWindow_ContentRendered;
                Recorder.Instance.MouseListen(this);
                Recorder.Instance.KeyboardListen(this);
            }
        }

        private void DialogWindow_Unloaded(object sender, RoutedEventArgs e) {
            if (ProductInfo.IsTestMode) {
                ContentRendered -= DialogWindow_ContentRendered;
            }
        }

        private void DialogWindow_ContentRendered(object sender, EventArgs e) {
            // Create some silence time of coming next UI action
            Recorder.Instance.AddWaitAction(1500);
            Player.Log("DialogWindow_ContentRendered: WPF dialog has been shown. Will resume player now");
            Player.Instance.Resume();
        }

        private void DialogWindow_DialogCommandTriggered(object sender, RoutedEventArgs e) {

            // Arguments of any other type are ignored; Close bypasses ButtonClick, while the other
            // three commands go through the subclass's button handling.
            DialogCommandRoutedEventArgs b = e as DialogCommandRoutedEventArgs;
            if (b != null) {
                switch (b.Command) {
                    case DialogCommandEnum.Affirmative:
                        ButtonClick(BaseDialogControls.Buttons.Positive);
                        break;
                    case DialogCommandEnum.Negative:
                        ButtonClick(BaseDialogControls.Buttons.Negative);
                        break;
                    case DialogCommandEnum.Cancel:
                        ButtonClick(BaseDialogControls.Buttons.Cancel);
                        break;
                    case DialogCommandEnum.Close:
                        this.Close();
                        break;
                }
            }
        }

        protected override void OnSourceInitialized(System.EventArgs e) {
            base.OnSourceInitialized(e);
            // The hook needs the native handle, which exists only once the source is initialized.
            HwndSource h = HwndSource.FromHwnd(new System.Windows.Interop.WindowInteropHelper(this).Handle);
            h.AddHook(WndProc);
        }

        private void DialogWindow_Help(object sender, ExecutedRoutedEventArgs e) {
            ShowHelp();
        }

        protected void ShowHelp() {
            // The id is shifted by a fixed 0x20000 before it is cast to HelpCommandOffset, and it
            // is passed along with this window's handle.
            if (HelpId > 0) {
                GuiCommands.DialogHelp.
                    Execute(new System.Windows.Interop.WindowInteropHelper(this).Handle,
                            (ApplicationCommands.HelpCommandOffset)(HelpId + 0x20000));
            }
        }

        protected override void OnMouseUp(System.Windows.Input.MouseButtonEventArgs e) {
            base.OnMouseUp(e);
            // Middle-click acts like the positive button only when the subclass allows it; the
            // event is marked handled only in that case.
            if (e.ChangedButton == MouseButton.Middle && CanPositiveClose()) {
                ButtonClick(BaseDialogControls.Buttons.Positive);
                e.Handled = true;
            }
        }

        IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled) {
            switch (msg) {
                case 0x0053: // WM_HELP
                    // Marking WM_HELP handled stops it from being processed further, so help is
                    // reached only through the Help command binding.
                    handled = true;
                    break;
                case 0x0214: // WM_ENTERSIZEMOVE
                    _isResizing = true;
                    break;
                case 0x0232: // WM_EXITSIZEMOVE
                    // A resize is recorded only in test mode, after at least one SizeChanged, and
                    // only if a size-move loop was entered; the recorded position is the window's
                    // current Left and Top.
                    if (ProductInfo.IsTestMode && _sizeInfo != null && _isResizing) {
                        var element = GuiUtils.VisualTreeHelper.FindWithCondition(this, true, el => el.Uid.Contains("Resizable"));
                        if (element != null) {
                            Recorder.Instance.AddResizeAction(element, _sizeInfo.NewSize.Width,
                                _sizeInfo.NewSize.Height, new Point(this.Left, this.Top));
                        }
                        _isResizing = false;
                    }
                    break;
            }
            // In test mode, for message 0x100 the wParam value is compared with the VirtualKeyCode
            // values below.
            if (ProductInfo.IsTestMode && msg == 0x100) {
                switch ((int)wParam) {
                    case (int)VirtualKeyCode.VK_F6:
                        {
                            if ((System.Windows.Application.Current as App).IsPlayMode) {
                                // Equals requires Shift to be the only modifier held: Shift+F6
                                // runs to the breakpoint, and F6 with no modifiers or any other
                                // mix plays the next step.
                                if (Keyboard.Modifiers.Equals(ModifierKeys.Shift)) {
                                    Player.Instance.RunToBreakpoint();
                                }
                                else {
                                    Player.Instance.PlayNext();
                                }
                            }
                            break;
                        }
                    case (int)VirtualKeyCode.VK_SCROLL:
                        {
                            // Scroll Lock and F11 both take a snapshot and differ only in whether
                            // the container indent is applied.
                            Recorder.Instance.TakeSnapshot(applyContainerIndent: true);
                            break;
                        }
                    case (int)VirtualKeyCode.VK_F11:
                        {
                            Recorder.Instance.TakeSnapshot(applyContainerIndent: false);
                            break;
                        }

                    case (int)VirtualKeyCode.VK_F12:
                        Recorder.Instance.StopRecord();
                        break;

                }
            }
            // Zero is always returned; whether WPF keeps processing the message depends on the
            // handled flag.
            return IntPtr.Zero;
        }

        private enum VirtualKeyCode: int {
            VK_F6 = 0x75,
            VK_F11 = 0x7A,
            VK_F12 = 0x7B,
            VK_SCROLL = 0x91
        }

        /// <summary>
        /// Sets the Win32 owner that InitWindowPosition later reads, so it must be called before
        /// the dialog loads for centering to use it.
        /// </summary>
        public void SetOwnerHwnd(IntPtr hwnd) {
            var wih = new System.Windows.Interop.WindowInteropHelper(this);
            wih.Owner = hwnd;
        }

        internal virtual void InitWindowPosition() {
            var wih = new WindowInteropHelper(this);
            bool isIconic = false;
            // A WPF owner is checked through its Window.WindowState; for a non-WPF owner the raw
            // handle is checked with IsIconic.
            HwndSource h = (wih.Owner != IntPtr.Zero) ? HwndSource.FromHwnd(wih.Owner) : null;
            if (h != null && h.RootVisual != null) {
                isIconic = (h.RootVisual as Window).WindowState == WindowState.Minimized;
            }
            else {
                isIconic = WinAPI.IsIconic(wih.Owner);
            }
            if (!isIconic) {
                WinAPI.RECT r;
                if (_isPredefinedOwnerPosition && _predefinedOwnerPosition != WinAPI.RECT.Empty) {
                    r = _predefinedOwnerPosition;
                }
                else {
                    WinAPI.GetWindowRect(wih.Owner, out r);
                }
                this.WindowStartupLocation = WindowStartupLocation.Manual;
                // Centers over the owner in logical units; for example, at 100% scale with owner
                // left 100 and right 900 and ActualWidth 300, Left = 100 + (400 − 150) = 350. Top
                // is computed the same way, and the result is then passed to
                // CorrectWindowPosition.
                this.Left = DPIAwareness.ScaleToLogicalX(r.left) + (DPIAwareness.ScaleToLogicalX(r.right - r.left) / 2 - this.ActualWidth / 2);
                this.Top = DPIAwareness.ScaleToLogicalY(r.top) + (DPIAwareness.ScaleToLogicalY(r.bottom - r.top) / 2 - this.ActualHeight / 2);
                this.CorrectWindowPosition();
            }
            else {
                // When the owner is minimized, the dialog is centered on the screen instead.
                this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
        }

        private void DialogWindow_SizeChanged(object sender, SizeChangedEventArgs e) {
            _sizeInfo = e;
        }

        public abstract void ButtonClick(BaseDialogControls.Buttons b);

        protected void ResizeWindow(ResizeDirection direction) {
            // Subscribers are notified before the WM_SYSCOMMAND is sent, with 0xF000 plus the
            // direction value as its command.
            UserSizeChange?.Invoke();
            WinAPI.SendMessage((PresentationSource.FromVisual(this) as HwndSource).Handle, WinAPI.WM_SYSCOMMAND, (IntPtr)(0xF000 + (int)direction), IntPtr.Zero);
        }

        public void SetPredefinedOwnerPosition(WinAPI.RECT position) {
            _isPredefinedOwnerPosition = true;
            _predefinedOwnerPosition = position;
        }

        public LayoutManager.LayoutManager WindowLayoutManager {
            get {
                // Each read fetches the layout manager at index 0 afresh.
                return LayoutManager.LayoutManager.GetLayoutManager(0);
            }
        }
        public int HelpId {
            get {
                return _helpId;
            }
            set {
                _helpId = value;
            }
        }

        public event Action UserSizeChange;

        /// <summary>
        /// Returns true if dialog can be closed by positive action (for example using mouse middle button)
        /// </summary>
        /// <returns></returns>
        protected abstract bool CanPositiveClose();
    }
}
