/*
 * Runs the main window's lifecycle. On load it restores the saved placement, wires up chrome
 * buttons, layout and test-mode hooks, and starts a separate STA thread hosting the progress bar
 * window. On unload and close it detaches handlers, closes that window through its own dispatcher
 * and serializes placement. Placement flows through MainWindowPositionSetting, where a negative
 * width marks a maximized window: SetupMainWindowPosition reads it once at startup, and the size,
 * location and closing handlers rewrite it. The progress bar window follows the message feed's
 * progress model, and a UI-changes popup lists XML bundles newer than the last version the user
 * dismissed.
 */
namespace GuiMainWindow {
    using GuiElements;
    using GuiElements.ApplicationCommands;
    using GuiElements.ApplicationModels;
    using GuiElements.Common;
    using GuiElements.Common.Models;
    using GuiElements.Common.Serialization;
    using GuiElements.Common.Types;
    using GuiElements.Commands;
    using GuiElements.ContextPanel;
    using GuiElements.DocumentTree;
    using GuiElements.LayoutManager;
    using GuiElements.MessageFeed.Model;
    using GuiElements.UIControls;
    using GuiElements.VarTree;
    using GuiUtils;
    using GuiUtils.Debug;
    using GuiUtils.Test;
    using static GuiUtils.Test.VisualTree;
    using GuiUtils.TestModels;

    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Interop;
    using System.Windows.Media;
    using System.Windows.Shell;
    using System.Windows.Threading;
    using System.Xml;

    using Application = System.Windows.Application;
    using GuiSettings = GuiElements.GuiSettings;
    using Clipboard = System.Windows.Clipboard;
    using DataFormats = System.Windows.Forms.DataFormats;
    using DragDropEffects = System.Windows.DragDropEffects;
    using DragEventArgs = System.Windows.DragEventArgs;
    using MessageBox = System.Windows.MessageBox;
    using Point = System.Windows.Point;
    using Screen = System.Windows.Forms.Screen;
    using Size = System.Windows.Size;
    using Window = System.Windows.Window;

    /// <summary>
    /// Implements the main application window.
    /// </summary>
    public partial class ChromeWindow : IWindow {
        #region OnMainWindowLogic

        #region OnWindowLoad

        /// <summary>
        /// Placement is restored first, before any SizeChanged or LocationChanged handler is
        /// attached, so applying the saved bounds does not immediately overwrite the saved setting.
        /// </summary>
        private void ChromeWindow_Loaded(object sender, RoutedEventArgs e) {
            SetupMainWindowPosition();

            InitializeUIModeButton();
            InitializeUIChangesButton();

            Activated += ChromeWindow_Activated;
            Drop += ChromeWindow_Drop;
            DragEnter += ChromeWindow_DragEnter;

            // Создание кнопки для отображения рабочей области в максимальном размере.
            _layoutManager.CreateMaximizeWorkAreaButton();

            // Подписаться на обработчики всплывающих событий в MainWindow
            SubscribeToAllBubblingEvents();

            // Подписка на события Layout Manager
            SubscribeToLayoutManager();

            if (_globalSearch != null) {
                _globalSearch.EscapePressed += Locator_EscapePressed;
            }

            if (_minimizeButton != null) {
                _minimizeButton.Click += MinimizeButton_Click;
            }

            if (_restoreButton != null) {
                _restoreButton.Click += RestoreButton_Click;
            }

            if (_closeButton != null) {
                _closeButton.Click += CloseButton_Click;
            }

            StateChanged += ChromeWindow_StateChanged;

            // The logo is a template part, so it can only be looked up once the template has been
            // applied, which is why this runs in Loaded rather than in the constructor.
            var logo = GetTemplateChild("PART_Logo") as Logo;
            logo.MouseLeftButtonDown += Logo_Click;

            // This default adorner callback holds outside test mode; InitTestMode, called just
            // below, replaces it with ChooseAdorner, so the order of these two steps decides which
            // callback wins.
            TestUtil.AdornerCallback = AdornerAbc.ChooseAbcAdorner;

            PreviewMouseMove += ChromeWindow_PreviewMouseMove;

            if (GuiSettings.ProductInfo.IsTestMode) {
                InitTestMode();
            }

            SizeChanged += MainWindow_SizeChanged;
            LocationChanged += MainWindow_LocationChanged;

            // The progress model must be fetched before CreateProgressBarThread, because the
            // thread is started with _progressBarModel as its argument and uses it as the new
            // window's DataContext.
            _progressBarModel = MessageFeedModel.Model(_layoutManager.Id).ProgressMessage;
            _progressBarModel.PropertyChanged += ProgressBarModel_PropertyChanged;

            CreateProgressBarThread();
            GuiCommands.Bind_Command(CommandHandler);
        }

        #endregion

        #region OnWindowunLoad

        private void ChromeWindow_Unloaded(object sender, RoutedEventArgs e) {
            StateChanged -= ChromeWindow_StateChanged;
            PreviewMouseMove -= ChromeWindow_PreviewMouseMove;
            DragEnter -= ChromeWindow_DragEnter;

            if (_dragDropCtrl != null) {
                _dragDropCtrl.FileDropped -= DragDropCtrl_FileDropped;
                _dragDropCtrl.DragLeave -= DragDropCtrl_DragLeave;
                _dragDropCtrl.NeedCloseOverlay -= DragDropCtrl_NeedCloseOverlay;
            }

            SizeChanged -= MainWindow_SizeChanged;

            _progressBarModel.PropertyChanged -= ProgressBarModel_PropertyChanged;
            // The progress bar window belongs to its own thread, so it can only be closed through
            // its own dispatcher; its Closed handler then shuts that dispatcher down, which ends
            // Dispatcher.Run and lets the thread exit.
            _progressBarWindow.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (ThreadStart)(() => {
                _progressBarWindow.Close();
            }));
           
            GuiCommands.Unbind_Command(CommandHandler);
        }

        #endregion

        // Информация о UID - в тестовом режиме
        private void ChromeWindow_PreviewMouseMove(object sender, MouseEventArgs e) {
            // The text has the form "<uid> X:<x>  Y:<y>", with the position taken relative to the
            // application's main window. The uid stays empty when no named element lies near the
            // mouse.
            if (GuiSettings.ProductInfo.IsTestMode) {
                var elem = TestUtil.FindNearNamedElementByMouse();
                var uid = string.Empty;
                if (elem != null) {
                    uid = elem.ConstructFullUid();
                }
                var position = e.GetPosition(Application.Current.MainWindow);
                TestUtil.ViewUidInfoCallback(string.Format("{0} X:{1}  Y:{2}", uid, position.X, position.Y));
            }
        }

        /// <summary>
        /// The caption height is the bottom edge of the main menu's rectangle, mapped into
        /// _mainBorder coordinates, so everything above the menu's bottom acts as the draggable
        /// title area. Example: a menu bottom of 40 and a resize border top of 4 give 36 in the
        /// normal state; when maximized, the padded-border metric is added instead.
        /// </summary>
        private void UpdateWindowCaptionHeight(double mainMenuWidth, double mainMenuHeight) {
            //не меняем оригинальный WindowChrome для получения размеров объекта _mainMenu в системе координат MainWindow,
            //поскольку изменение размера области Caption приводит к сбою в работе пунктов меню
            var changedChromeInfo = (WindowChrome)((WindowChrome)GetValue(WindowChrome.WindowChromeProperty)).Clone();

            // The transform is needed because the menu's own size says nothing about its offset
            // inside the border; TransformBounds maps the rectangle, and its Bottom includes that
            // offset.
            GeneralTransform mainMenuTransform = _mainMenu.TransformToAncestor(_mainBorder);
            changedChromeInfo.CaptionHeight = mainMenuTransform.TransformBounds(new Rect(0, 0, mainMenuWidth, mainMenuHeight)).Bottom;

            // Достигли границы Windows - необходимо корректировать
            if (WindowState == WindowState.Normal) {
                var mainBorder = (Thickness)Application.Current.Resources["WindowResizeBorderWidth"];
                changedChromeInfo.CaptionHeight -= mainBorder.Top;
            }

            // В состоянии развернутого окна CaptionHeight задаем не от 0, а от (-16). WPF от значения -16 точку отсчета и смещает задний фон на 16 пикселей сверху.
            // Если CaptionHeight(это высота меню, открытия ленты задач...) меньше 16 то начинают появлятся губки которые закрывают функциональность.
            if (WindowState == WindowState.Maximized) {
                var bodrer = WinAPI.GetSystemMetrics(WinAPI.SystemMetric.SM_CXPADDEDBORDER);
                changedChromeInfo.CaptionHeight += bodrer;
            }

            // Setting a cloned WindowChrome replaces the whole chrome object rather than mutating
            // the one currently attached to the window.
            SetValue(WindowChrome.WindowChromeProperty, changedChromeInfo);
        }

        private void InitializeUIModeButton() {
            _uiModeButton.Visibility = Visibility.Visible;
        }

		private void InitializeUIChangesButton() {
            // The hide callback is attached only when at least one bundle newer than the last
            // dismissed version was found.
            if (CheckUIChanges())
                _uiChangesToolTip.HideUIChanges = HideUIChanges;
        }

        #region UIChangesLogic

        /// <summary>
        /// The call order matters: ReadUIChanges fills the tooltip's Bundles, and
        /// CheckChangesNewVersion then derives the highest version from them.
        /// </summary>
        private bool CheckUIChanges() {
            ReadUIChanges();
            return CheckChangesNewVersion();
        }

        private void ReadUIChanges() {
            // A missing file is silently skipped and leaves no bundles, so no UI-changes callback
            // is attached.
            if (File.Exists(GuiSettings.FilePath.UIChangesFileName)) {
                try {
                    // A null XmlResolver stops the document from resolving external DTDs or
                    // entities while loading.
                    var uiChangesXml = new XmlDocument { XmlResolver = null };
                    using (var fileStream = File.OpenRead(GuiSettings.FilePath.UIChangesFileName)) {
                        uiChangesXml.Load(fileStream);
                    }

                    var bundles = uiChangesXml.DocumentElement.SelectNodes("bundle");
                    foreach (XmlNode bundle in bundles) {
                        // The version attribute is required and must parse as an int. A missing
                        // attribute or non-numeric text throws into the catch below, and bundles
                        // already added before the failure stay in the list.
                        var bundleVersion = Convert.ToInt32(bundle.Attributes["version"].Value);
                        // Only bundles newer than the version stored by HideUIChanges are kept.
                        // Example: with a stored version of 3, bundles 2 and 3 are skipped and
                        // bundle 4 is shown.
                        if (bundleVersion > WinAPI.GetLastHiddenUIChangesVersion()) {
                            var bundleItems = GetBundleItems(bundle);
                            _uiChangesToolTip.Bundles.Add(new UIChangesBundleModel(bundle.Attributes["title"].Value, bundleVersion, bundleItems));
                        }
                    }
                } catch (Exception ex) {
                    Logger.Instance.Log(TraceEventType.Error, "Deserialization failed: " + ex.Message + ", file: " + GuiSettings.FilePath.UIChangesFileName);

                    // The error is always logged, but a dialog appears only in prerelease builds
                    // that are not running in test mode.
                    if (GuiSettings.ProductInfo.IsPrerelease && !GuiSettings.ProductInfo.IsTestMode) {
                        GuiSettings.FilePath.ShowConfigErrorMessage(GuiSettings.FilePath.LoadErrorCaption, GuiSettings.FilePath.UIChangesFileName, ex.Message);
                    }
                }
            }
		}

        /// <summary>
        /// Each item becomes one model holding the text attribute of every description child, in
        /// document order. The text attribute is required; helpid is optional and becomes null when
        /// absent.
        /// </summary>
        private List<UIChangesItemModel> GetBundleItems(XmlNode bundle) {
            var bundleItems = new List<UIChangesItemModel>();
            var items = bundle.SelectNodes("item");
            foreach (XmlNode item in items) {
                var itemTexts = new List<string>();
                var texts = item.SelectNodes("description");
                foreach (XmlNode text in texts) {
                    itemTexts.Add(text.Attributes["text"].Value);
                }

                var itemHelpId = item.Attributes["helpid"]?.Value;
                bundleItems.Add(new UIChangesItemModel(itemTexts, itemHelpId));
            }

            return bundleItems;
        }

        private bool CheckChangesNewVersion() {
            // Int32.MinValue is a sentinel for "no bundles"; the method returns true only when
            // some bundle supplied a real version.
            _lastUIChangesVersion = Int32.MinValue;
            if (_uiChangesToolTip.Bundles.Count > 0) { // проверять версии  изменений
                _lastUIChangesVersion = GetLastUIChangesVersion(_uiChangesToolTip.Bundles.ToList());
            }
            return _lastUIChangesVersion != Int32.MinValue;
        }

        /// <summary>
        /// Finds the highest version by a linear scan. Example: versions 3, 5 and 4 give 5; an
        /// empty list returns Int32.MinValue.
        /// </summary>
        private int GetLastUIChangesVersion(List<UIChangesBundleModel> bundlesList) {
            int lastUIChangesVersion = Int32.MinValue;
            foreach (var bundle in bundlesList) {
                int versionValue = bundle.Version;
                if (versionValue > lastUIChangesVersion) {
                    lastUIChangesVersion = versionValue;
                }
            }
            return lastUIChangesVersion;
        }

        private void HideUIChanges() {
            // Persisting the highest shown version makes the next ReadUIChanges skip every bundle
            // at or below it, so the same changes are not offered again.
            WinAPI.SetLastUIChangesVersion(_lastUIChangesVersion);
            _uiChangesPopup.IsOpen = false;
            _uiChangesButton.Visibility = Visibility.Collapsed;
        }

        #endregion

        #region InitTestMode

        private void InitTestMode() {
            if (GuiSettings.ProductInfo.IsTestMode) {
                // In test mode, tooltips stay up for 20000 ms.
                ToolTipService.ShowDurationProperty.OverrideMetadata(typeof(UIElement), new FrameworkPropertyMetadata(20000));
                var app = ((App)Application.Current);
                var fileName = app.TestDir;
                var testOutDir = app.TestOutDir;
                // The test case name is the last path segment of the test directory. Example: a
                // TestDir of C:\tests\Case1 gives Case1; without a backslash, LastIndexOf returns
                // -1 and the whole string is used.
                var testCaseName = fileName.Substring(fileName.LastIndexOf('\\') + 1);

                Player.Instance.MainWindow = this;
                Player.Instance.CompareWorkAreaSnapshotEvent += Player_CompareWorkAreaSnapshot;
                Player.Instance.CompareApiSnapshotEvent += Player_CompareApiSnapshot;
                Player.Instance.OpenFileEvent += Player_FileOpen;
                Player.Instance.WorkAreaClickEvent += Player_WorkAreaEvent;
                Player.Instance.SetFinSplitterEvent += SetFinSplitter;
                Player.Instance.DragTreeNodeEvent += DragTreeNode;
                Player.Instance.DropTreeNodeEvent += DropTreeNode;
                Player.Instance.PlayingStarted += Player_PlayingStarted;
                Player.Instance.PlayingFinished += Player_PlayingFinished;
                Player.Instance.SlowMotionPlayingStart += Player_SlowMotionPlayingStart;
                Player.Instance.CloseActiveForeignDialogCallback = CloseActiveForeignDialog;
                
                Recorder.Instance.WorkAreaSnapshotEvent += Recorder_WorkAreaSnapshot;
                Recorder.Instance.BeforeRecordEvent += Recorder_BeforeUIRecord;
                Recorder.Instance.RecordFinished += Instance_RecordFinished;

                // These callbacks replace the defaults set in ChromeWindow_Loaded, including the
                // adorner callback assigned just before InitTestMode runs.
                TestUtil.AdornerCallback = ChooseAdorner;
                TestUtil.RemoveTopAdornerCallBack = RemoveTopAdorner;
                TestUtil.ViewTestInfoCallback = SetTextBlockInfo;
                TestUtil.ViewUidInfoCallback = uid => TestModel.Instance.UidInfo = uid;
                TestUtil.GetCurrentScale = Recorder_ScaleCallBack;
                TestUtil.GetOpenedDocuments = DocumentsModel.Model(_layoutManager.Id).GetSerializableData;
                TestUtil.SaveOpenedDocuments = SaveOpenedDocuments;
                TestUtil.ActiveForeignDialogSnapshotCallback = ActiveForeignDialogSnapshot;

                Filter.LoadBlackFilter(app.FilterPath);

                // Playback starts only when both the test directory and the output directory are
                // non-empty. Otherwise the window is in recording mode, and only then is UID info
                // shown.
                var playingMode = !string.IsNullOrEmpty(fileName) && !string.IsNullOrEmpty(testOutDir);
                if (playingMode) {
                    Player.Instance.PlayingDrag += GuiElements.Common.FeedbackDrag.OnDragBegin;
                    Player.Instance.PlayingDragMove += GuiElements.Common.FeedbackDrag.OnDragMove;
                    Player.Instance.PlayingDrop += GuiElements.Common.FeedbackDrag.OnDrop;
                    // Errors for the run are collected in
                    // <testOutDir>\<testCaseName>\UI_Output.txt, and listening starts before Play.
                    TestUtil.StartErrorsListening(testOutDir + @"\" + testCaseName + @"\UI_Output.txt");

                    Player.Instance.Play(app.Test, testOutDir);
                }
                TestModel.Instance.CanShowUidInfo = !playingMode;
            }
        }

        #endregion

        /// <summary>
        /// Propagates the window's enabled state to roaming windows and the layout presenter. The
        /// application-level command is sent only when individual chrome windows are not enabled.
        /// </summary>
        private void ChromeWindow_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e) {
            WindowLayoutManager.EnableRoamingWindows(IsEnabled);
            ContextPresenter.LayoutPresenter.IsShrinkableTrayEnabled = IsEnabled;
            ContextPresenter.LayoutPresenter.IsWorkareaControlEnabled = IsEnabled;

            if (!LayoutManager.EnableIndividualChromeWindows) {
                new AppWindowEnabledCommand().Execute(this, IsEnabled);
            }
        }

        private void ChromeWindow_Deactivated(object sender, EventArgs e) {
            // Closes a popup that would otherwise stay open after the window loses focus.
            _layoutManager.CloseStaysOpenPopup();
        }

        private void MinimizeButton_Click(object sender, RoutedEventArgs e) {
            SystemCommands.MinimizeWindow(this);
        }

        private void RestoreButton_Click(object sender, RoutedEventArgs e) {
            // A single button toggles between restoring and maximizing, depending on the current
            // state.
            if (WindowState == WindowState.Maximized) {
                SystemCommands.RestoreWindow(this);
            } else {
                SystemCommands.MaximizeWindow(this);
            }
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e) {
            SystemCommands.CloseWindow(this);
        }

        private void Logo_Click(object sender, MouseButtonEventArgs e) {
            // Only a double click on the logo closes the window; a single click does nothing here.
            if (e.ClickCount == 2) {
                SystemCommands.CloseWindow(this);
            }
        }

        #region Closing

        private void ChromeWindow_Closing(object sender, CancelEventArgs e) {
            // While WindowClosing subscribers are running, any further close request is cancelled,
            // so a handler that closes the window cannot re-enter this method.
            if (_isClosing) {
                e.Cancel = true;
                return;
            }

            // In customizing mode, the first close request only leaves customizing and cancels the
            // close, so the user must close the window again.
            if (ContextPanelModel.IsCustomizingMode) {
                ContextPanel.ExitCustomizing();
                e.Cancel = true;
                return;
            }

            _isClosing = true;

            WindowClosing?.Invoke(this, e);

            _isClosing = false;

            // Placement is saved and serialized after the subscribers run, whether or not one of
            // them set e.Cancel.
            UpdateMainWindowPositionSetting(Size.Empty);
            MainWindowPositionSetting.Serialize();
        }

        private void ChromeWindow_Closed(object sender, EventArgs e) {
            // Unregisters this window's layout manager by its Id once the window is gone.
            LayoutManager.RemoveLayoutManager(_layoutManager.Id);
            _testInfoTextBlock.MouseLeftButtonUp -= TestInfoTextBlock_MouseLeftButtonUp;
        }

        #endregion

        private void ChromeWindow_Activated(object sender, EventArgs e) {
            // A disabled window ignores activation, so no activation command is sent while it is
            // disabled.
            if (!IsEnabled) {
                return;
            }

            new AppWindowActivatedCommand().Execute(this, true);
        }

        private void Locator_EscapePressed() {
            // Focus returns to the first visible host, in this priority: layout presenter, then
            // document preview, then start page. If none is visible, focus is left unchanged.
            if (ContextPresenter.LayoutPresenter.IsVisible) {
                ContextPresenter.LayoutPresenter.FocusMDIHost();
            } else if (ContextPresenter.DocumentPreview.IsVisible) {
                ContextPresenter.DocumentPreview.FocusPreviewHost();
            } else if (ContextPresenter.StartPageInstance.IsVisible) {
                ContextPresenter.StartPageInstance.Focus();
            }
        }

            #region ProgressBarWindow

        private void CreateProgressBarThread() {
            // The thread is created at most once. It is an STA thread because a WPF window needs
            // one, and it gives the progress bar window a message loop independent of the main
            // window's dispatcher.
            if (_progressBarThread == null) {
                _progressBarThread = new Thread(CreateProgressBarWindow) {
                    Name = "ProgressBarThread"
                };
                _progressBarThread.SetApartmentState(ApartmentState.STA);
                _progressBarThread.Start(_progressBarModel);
            }
        }

        private void CreateProgressBarWindow(object progressBarModel) {
            // Runs on the progress bar thread, so the window and its dispatcher belong to that
            // thread. Any later access to it from the main window has to go through
            // _progressBarWindow.Dispatcher.
            if (_progressBarWindow == null) {
                _progressBarWindow = new ProgressBarWindow {
                    DataContext= progressBarModel
                };

                _progressBarWindow.Closed += (s, e) => {
                    // Closed is raised on the progress bar thread, so CurrentDispatcher here is
                    // that thread's dispatcher; shutting it down ends Dispatcher.Run below.
                    Dispatcher.CurrentDispatcher.InvokeShutdown();
                };
                // Запускаем цикл обработки сообщений.
                Dispatcher.Run();
            }
        }

        /// <summary>
        /// The window is positioned only while the progress message is visible. It is placed over
        /// the bottom-right corner of the main window, inset by the border width.
        /// </summary>
        private void PositionProgressBarWindow() {
            if (_progressBarWindow == null || _progressBarModel == null || _progressBarModel.MessageVisibility != Visibility.Visible) {
                return;
            }

            // Получаем координаты окна и его размеры
            var mainWindowHWND = new WindowInteropHelper(this);
            // GetWindowRect reports physical pixels, so the corner is converted to logical units
            // to match WPF's Left and Top.
            WinAPI.GetWindowRect(mainWindowHWND.Handle, out WinAPI.RECT rect);
            var mainWindowPosition = new Point(DPIAwareness.ScaleToLogicalX(rect.left), DPIAwareness.ScaleToLogicalY(rect.top));
            // The size and border values are read here, on the UI thread, because they belong to
            // the main window and cannot be read from the progress thread's lambda.
            var mainWindowWidth = ActualWidth;
            var mainWindowHeight = ActualHeight;

            // When maximized, the frame and padded-border metrics give the border width; in the
            // normal state, the left side of the WindowResizeBorderWidth resource is used.
            var borderWidth = WindowState == WindowState.Maximized 
                ? WinAPI.GetSystemMetrics(WinAPI.SystemMetric.SM_CXSIZEFRAME) + WinAPI.GetSystemMetrics(WinAPI.SystemMetric.SM_CXPADDEDBORDER)
                : ((Thickness)Application.Current.Resources["WindowResizeBorderWidth"]).Left;

            var hwndPrev = IntPtr.Zero;
            // The z-order reference is the visible roaming work area window if there is one,
            // otherwise the main window. In either case, the window directly above it in z-order
            // is found.
            var workAreaWindow = ContextPresenter.LayoutPresenter.WorkAreaRoamingWnd;
            if (workAreaWindow != null && workAreaWindow.IsVisible) {
                var roamingWindowHwnd = new WindowInteropHelper(workAreaWindow);
                // Получаем дескриптор предыдущего окна - оно будет выше ProgressBarWindow
                hwndPrev = WinAPI.GetWindow(roamingWindowHwnd.Handle, WinAPI.GetWindow_Cmd.GW_HWNDPREV);
            } else {
                // Получаем дескриптор предыдущего окна - оно будет выше ProgressBarWindow
                hwndPrev = WinAPI.GetWindow(mainWindowHWND.Handle, WinAPI.GetWindow_Cmd.GW_HWNDPREV);
            }


            _progressBarWindow.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (ThreadStart)(() => {
                // Example: a main window at X 100 and 1200 wide, a progress window 300 wide and a
                // border of 4 give Left = 1200 - 300 + 100 - 4 = 996. Top is computed the same
                // way, using GetProgressHeight.
                _progressBarWindow.Left = mainWindowWidth - _progressBarWindow.ActualWidth + mainWindowPosition.X - borderWidth;
                _progressBarWindow.Top = mainWindowHeight - _progressBarWindow.GetProgressHeight() + mainWindowPosition.Y - borderWidth;

                var progressBarWindowHWND = new WindowInteropHelper(_progressBarWindow);
                // Положение окна будет меняться не чаще чем текущее (hwndPrev)
                _ = WinAPI.SetWindowPos(progressBarWindowHWND.Handle, hwndPrev, 0, 0, 0, 0, WinAPI.SetWindowPosFlags.SWP_NOSIZE | WinAPI.SetWindowPosFlags.SWP_NOMOVE | WinAPI.SetWindowPosFlags.SWP_NOACTIVATE);
            }));
        }

        private void ProgressBarModel_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            // Only MessageVisibility changes matter here; other property changes of the progress
            // model are ignored.
            if (e.PropertyName == "MessageVisibility") {
                if (_progressBarModel.MessageVisibility == Visibility.Visible) {
                    if (_progressBarWindow != null) {
                        // Showing and raising opacity are queued on the progress thread. The
                        // placeholder and position are then updated synchronously on the UI
                        // thread, and Invoke works whether this handler runs on the UI thread or
                        // on another thread.
                        _progressBarWindow.Dispatcher.BeginInvoke(new ThreadStart(() => {
                            _progressBarWindow.Opacity = 1.0;

                            if (!_progressBarWindow.IsVisible) {
                                _progressBarWindow.Show();
                            }
                        }));

                        this.Dispatcher.Invoke(new Action(() => {
                            ContextPresenter.AdoptProgressBarPlaceholder(Visibility.Visible);
                            PositionProgressBarWindow();
                        }));
                    }
                } else {
                    if (_progressBarWindow != null) {
                        this.Dispatcher.Invoke(new Action(() => {
                            //при потере видимости активности приходится менять и размер текущего окна
                            ContextPresenter.AdoptProgressBarPlaceholder(Visibility.Collapsed);
                        }));


                        // Hiding only sets opacity to 0; the window stays shown, so the next
                        // visible state just restores opacity and skips Show.
                        _progressBarWindow.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (ThreadStart)(() => {
                            _progressBarWindow.Opacity = 0.0;
                        }));
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// A resize moves the progress window along with the main window's bottom-right corner and
        /// records the new size.
        /// </summary>
        private void MainWindow_SizeChanged(object sender, SizeChangedEventArgs e) {
            PositionProgressBarWindow();
            UpdateMainWindowPositionSetting(e.NewSize);
        }

        private void MainWindow_LocationChanged(object sender, EventArgs e) {
            UpdateMainWindowPositionSetting(Size.Empty);
        }

        private void SetupMainWindowPosition() {
            // IsAppInit makes this run only once. Clearing it means later Loaded events leave the
            // current placement alone.
            if (!IsAppInit) {
                return;
            }

            IsAppInit = false;
            // The window is maximized when no placement is saved, or in test mode, so test runs
            // start from the same window state regardless of any saved setting.
            if (MainWindowPositionSetting.MainWindowPosition.IsEmpty || GuiSettings.ProductInfo.IsTestMode) {
                SetMaximized();
                return;
            }

            var topLeft = new System.Drawing.Point(MainWindowPositionSetting.MainWindowPosition.X, MainWindowPositionSetting.MainWindowPosition.Y);
            // If the saved top-left point lies on no connected screen, the window is maximized
            // rather than opened off-screen.
            if (!Screen.AllScreens.Any(x => x.Bounds.Contains(topLeft))) {
                SetMaximized();
                return;
            }

            Top = MainWindowPositionSetting.MainWindowPosition.Top;
            Left = MainWindowPositionSetting.MainWindowPosition.Left;
            Height = MainWindowPositionSetting.MainWindowPosition.Height;

            var width = MainWindowPositionSetting.MainWindowPosition.Width;
            // A negative saved width marks a maximized window. Example: -1280 restores a width of
            // 1280 and sets the state to Maximized.
            if (width < 0) {
                WindowState = WindowState.Maximized;
                width *= -1;
            }
            Width = width;
        }

        private void UpdateMainWindowPositionSetting(Size newSize) {
            // Это состояние окна не сохраняем, т.к после загрузки оно преобразуется в положение [-8, -8, h, w].
            // При запуске приложения окно будет распахнуто.
            if (Top == MinimizedTopWindowCoordinate) {
                return;
            }

            var forSave = new System.Drawing.Rectangle();

            // A non-empty size comes from SizeChanged. The previously saved corner is kept and
            // only the size changes; the current Left and Top are used only if nothing was saved.
            // Size.Empty, from LocationChanged and closing, records the current bounds.
            if (!newSize.IsEmpty) {
                var x = 0;
                var y = 0;

                if (MainWindowPositionSetting.MainWindowPosition.IsEmpty) {
                    x = (int)Left;
                    y = (int)Top;
                } else {
                    x = MainWindowPositionSetting.MainWindowPosition.Left;
                    y = MainWindowPositionSetting.MainWindowPosition.Top;
                }

                forSave.X = x;
                forSave.Y = y;
                forSave.Height = (int)newSize.Height;
                forSave.Width = (int)newSize.Width;
            } else {
                forSave.X = (int)Left;
                forSave.Y = (int)Top;
                forSave.Height = (int)Height;
                forSave.Width = (int)Width;
            }

            // Окно развернуто
            // Можно также добавить проверку на Left == -8, но согласно /requirement/ModelSpace/app/GUI/Приложение/Работа с окном приложения (главное окно)
            // пользователь имеет возможность передвинуть такое окно по горизонтали.
            if (WindowState == WindowState.Maximized) {
                forSave.X = (int)RestoreBounds.Left;
                forSave.Y = (int)RestoreBounds.Top;
                forSave.Width = -(int)RestoreBounds.Width;
                forSave.Height = (int)RestoreBounds.Height;
            }
            
            MainWindowPositionSetting.MainWindowPosition = forSave;
        }

        private void SetMaximized() {
            // The restore bounds are copied into the window's own bounds and recorded with a
            // negative width before the state changes to Maximized.
            Top = RestoreBounds.Top;
            Left = RestoreBounds.Left;
            Width = RestoreBounds.Width;
            Height = RestoreBounds.Height;
            MainWindowPositionSetting.MainWindowPosition = new System.Drawing.Rectangle((int)Top, (int)Left, -(int)Width, (int)Height);

            WindowState = WindowState.Maximized;
        }

        #endregion

        #region IWindow events

        /// <summary>
        /// These events share their names with the Window events KeyDown and KeyUp and hide them,
        /// so subscribers through this class or IWindow get Action&lt;KeyEventArgs&gt; delegates
        /// rather than routed events.
        /// </summary>
        public event Action<KeyEventArgs> KeyDown;
        public event Action<KeyEventArgs> KeyUp;

        public event Action<CommandParams> ParameterControlEvent;
        public event Action<CommandParams> PropertyControlEvent;
        public event Action<IStateAware> CommandCanExecute;
        public event Action<CommandParams> CommandExecuted;

        public event Action<IStateAware> TreeCommandCanExecute;
        public event Action<TreeSelectionEventArgs> TreeNodePreSelectionChanged;
        public event Action<TreeSelectionEventArgs> TreeNodeSelectionChanged;
        public event Action<BaseTreeItem> TreeNodeDoubleClick;
        public event Action<BaseTreeItem> TreeNodeContextMenuInvoked;
        public event Action<BaseTreeItem> TreeNodeRollbackStep;
        public event Action<BaseTreeItem> TreeNodeRollbackSet;
        public event Action<BaseTreeItem> TreeNodeRollbackGhost;
        public event Action<BaseTreeItem> TreeNodeErrorDescriptionInvoked;
        public event Action<BaseTreeItem> TreeNodeLoadTypeChanged;
        public event Action<BaseTreeItem> TreeNodeVisibilityChanged;
        public event Action<BaseTreeItem> TreeNodeEditModeChanged;
        public event Action<BaseTreeItem> TreeNodeEmbodimentChanged;
        public event Action<BaseTreeItem> TreeNodeProjectionChanged;
        public event Action<BaseTreeItem, uint> TreeNodeCalcChanged;
        public event Action<BaseTreeItem> TreeNodeActivityChanged;
        public event Action<TreeDragEventArgs> TreeNodeDragStarted;
        public event Action<TreeDragEventArgs> TreeNodeDragOver;
        public event Action<TreeDragEventArgs> TreeNodeDropped;
        public event Action<TreeEventArgs> TreeNodeHeaderEditRequest;
        public event Action<TreeEventArgs> TreeNodeHeaderEdited;
        public event Action<TreeEventArgs> TreeDeleteNode;
        public event Action<FeatureTreeModel> TreeCompositionChanged;
        public event Action<TreeToolBarEventArgs> TreeToolBarCommand;

        public event Action<TreeEventArgs> TreeNodeExpanded;
        public event Action<TreeEventArgs> TreeNodeCollapsed;
        public event Action<TreeStateEventArgs> TreeNodeStateCommand;

        public event Action<VarTreeItemModel, VarHeaderEnum> VarTreeSelectionChanged;
        public event Action<VarTreeItemModel, VarHeaderEnum, bool, VarTreeItemModel, VarHeaderEnum> VarTreeEditCommitted;
        #endregion
    }
}
