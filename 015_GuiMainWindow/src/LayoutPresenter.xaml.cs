/*
 * Hosts the MDI renderer panel inside a ChromeWindow and manages the floating windows around it: a
 * docking-feedback overlay window and a workarea window, both owned by the chrome window. Loaded
 * takes the chrome window and its layout manager and wires window, drag and routed events;
 * Unloaded removes that wiring. The IsLayoutAvailable setter shows or hides everything and creates
 * the two windows the first time, after which AlignOverlays keeps the overlay over the renderer
 * panel. Docking hubs are cached per Documents-mode data context in a static dictionary and handed
 * to the overlay, workarea control and layout manager. Drag callbacks decide whether a dragged
 * tree item is over the work area, and ClipRendererPanel clips the native MDI host window to the
 * layout manager's clear workarea rectangle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

using GuiElements.ApplicationCommands;
using GuiElements.ApplicationModels;
using GuiElements.Common;
using GuiElements.Docking;
using GuiElements.DocumentTree;
using GuiElements.LayoutManager;
using GuiElements.ToolBarTray;
using GuiElements.UIControls;
using GuiUtils;

using static GuiUtils.WinAPI;

namespace GuiMainWindow
{
    internal partial class LayoutPresenter : UserControl
    {
        #region Public constructors

        public LayoutPresenter()
        {
            InitializeComponent();

            // All chrome-window wiring waits for Loaded, because Window.GetWindow can only find
            // the owning window once the control is in a window's tree.
            Loaded += LayoutPresenter_Loaded;
            Unloaded += LayoutPresenter_Unloaded;
        }

        #endregion

        #region Public and Internal properties, indexers

        internal bool IsLayoutAvailable
        {
            get => _isLayoutAvailable;
            set
            {
                // Before Loaded has set _chromeWnd the setter returns without storing the value,
                // so a value set before loading is dropped rather than applied later.
                if (_chromeWnd == null)
                {
                    return;
                }

                if (_isLayoutAvailable != value)
                {
                    _isLayoutAvailable = value;

                    if (_isLayoutAvailable)
                    {
                        Visibility = Visibility.Visible;

                        _ribbonTray.IsAvailable = true;
                        _dockingOverlay.IsAvailable = true;
                        _rendererPanel.Visibility = Visibility.Visible;

                        // The overlay window is created only once, at the panel's screen origin
                        // converted to logical units; if PointToScreen throws because the panel
                        // has no presentation source yet, it starts at (0,0) and the deferred
                        // AlignOverlays moves it.
                        if (_overlayWnd == null)
                        {
                            var rendererPanelPoint = new Point(0, 0);

                            try
                            {
                                rendererPanelPoint = _rendererPanel.PointToScreen(new Point(0, 0));
                            } catch (InvalidOperationException) { }

                            _overlayWnd = RoamingWindow.CreateInCoordinates(_layoutManager, _dockingOverlay,
                              DPIAwareness.ScaleToLogical(rendererPanelPoint), true);
                            _overlayWnd.Owner = _chromeWnd;
                            // ShowActivated is false so that showing the overlay during a drag
                            // does not take activation from the chrome window.
                            _overlayWnd.ShowActivated = false;

                            _dockingOverlay.SubscribeDragDrop();
                        }

                        if (_workareaWindow == null)
                        {
                            _workareaWindow = RoamingWorkareaWindow.CreateInCoordinates(_layoutManager, _workareaControl, new Point(0, 0));
                            _workareaWindow.Owner = _chromeWnd;
                            // The hook is subscribed before Show so that WndProc is attached as
                            // soon as the native window is created.
                            _workareaWindow.SourceInitialized += OnWorkAreaWindowSourceInitialized;

                            // Binding IsEnabled to the chrome window means that disabling the main
                            // window also disables the workarea window.
                            var isEnabledBinding = new Binding("IsEnabled") { Source = _chromeWnd };
                            _workareaWindow.SetBinding(IsEnabledProperty, isEnabledBinding);

                            if (_chromeWnd.IsVisible)
                            {
                                _workareaWindow.Show();
                            }

                            _layoutManager.SubscribeToRoamingEvents(_workareaWindow);
                        }
                        else
                        {
                            if (_chromeWnd.IsVisible)
                            {
                                _workareaWindow.Visibility = Visibility.Visible;
                            }
                        }

                        // Forces a measure and arrange pass for an MDI host that has not been
                        // loaded yet, so that it has a layout before the overlays are aligned.
                        if (_mdiHost != null && !_mdiHost.IsLoaded)
                        {
                            _mdiHost.UpdateLayout();
                        }

                        // Alignment is queued at Render priority so that it runs after the panel
                        // has been laid out and has a real size and screen position.
                        Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Render, new Action(AlignOverlays));
                    }
                    else
                    {
                        // Becoming unavailable only hides the windows; they are kept and reused
                        // when the layout becomes available again.
                        Visibility = Visibility.Collapsed;

                        _ribbonTray.IsAvailable = false;
                        _dockingOverlay.IsAvailable = false;
                        _rendererPanel.Visibility = Visibility.Hidden;

                        _overlayWnd?.Hide();
                        _workareaWindow?.Hide();
                    }
                }
            }
        }

        internal ShrinkableTray Ribbon => _ribbonTray;
        internal DockingHub LeftHub => _leftHubContent.Content as DockingHub;
        internal DockingHub RightHub => _rightHubContent.Content as DockingHub;
        internal DockingHub BottomHub => _bottomHubContent.Content as DockingHub;
        internal RoamingWorkareaWindow WorkareaWindow => _workareaWindow;
        internal bool IsShrinkableTrayEnabled
        {
            set => _ribbonTray.IsEnabled = value;
        }

        internal bool IsWorkareaControlEnabled
        {
            set
            {
                if (_workareaWindow != null)
                {
                    // Disables both the native window, through EnableWindow, and the WPF IsEnabled
                    // flag; this does nothing while no workarea window exists.
                    WinAPI.EnableWindow(new System.Windows.Interop.WindowInteropHelper(_workareaWindow).Handle, value);
                    _workareaWindow.IsEnabled = value;
                }
            }
        }

        internal RoamingWorkareaWindow WorkAreaRoamingWnd => _workareaWindow;

        #endregion

        #region Internal functions

        /// <summary>
        /// Only a context in Documents mode gets hubs. The first call for a context id creates
        /// three new hubs and caches them, and later calls reuse the same instances. For a null
        /// context or any other mode all three are null, which clears the hubs from every consumer
        /// below.
        /// </summary>
        internal void SetDockingHub(DataContext context)
        {
            DockingHub leftHub = null;
            DockingHub rightHub = null;
            DockingHub bottomHub = null;

            if (context != null && context.DataContextMode == DataContextModeEnum.Documents)
            {
                if (!_dockingHubDictionary.ContainsKey(context.Id))
                {
                    _dockingHubDictionary.Add(context.Id, new(new(), new(), new()));
                }

                leftHub = _dockingHubDictionary[context.Id].leftHub;
                rightHub = _dockingHubDictionary[context.Id].rightHub;
                bottomHub = _dockingHubDictionary[context.Id].bottomHub;
            }

            if (leftHub != null)
            {
                // Hubs are collapsed while the work area is maximized; left and right reapply
                // their width, while the bottom hub restores its height.
                leftHub.Visibility = _layoutManager.IsMaximizedWorkArea ? Visibility.Collapsed : Visibility.Visible;
                leftHub.ApplyWidthTabControl();
            }

            if (rightHub != null)
            {
                rightHub.Visibility = _layoutManager.IsMaximizedWorkArea ? Visibility.Collapsed : Visibility.Visible;
                rightHub.ApplyWidthTabControl();
            }

            if (bottomHub != null)
            {
                bottomHub.Visibility = _layoutManager.IsMaximizedWorkArea ? Visibility.Collapsed : Visibility.Visible;
                bottomHub.RestoreHeightTabControl();
            }

            // The same hub instance goes to the content host, the overlay, the workarea control
            // and the layout manager so that all four stay in step.
            _leftHubContent.Content = leftHub;
            _dockingOverlay.LeftHub = leftHub;
            _workareaControl.LeftHub = leftHub;
            _layoutManager.LeftHub = leftHub;

            _rightHubContent.Content = rightHub;
            _dockingOverlay.RightHub = rightHub;
            _workareaControl.RightHub = rightHub;
            _layoutManager.RightHub = rightHub;

            _bottomHubContent.Content = bottomHub;
            _dockingOverlay.BottomHub = bottomHub;
            _workareaControl.BottomHub = bottomHub;
            _layoutManager.BottomHub = bottomHub;
        }

        internal void RemoveDockingHub(int contextId)
        {
            // After removal, the next SetDockingHub for this id builds fresh hubs; an unknown id
            // is ignored because Dictionary.Remove then returns false.
            _ = _dockingHubDictionary.Remove(contextId);
        }

        internal double ModeButtonsOffsetX()
        {
            return _workareaControl.ModeButtonsOffsetX();
        }

        internal IntPtr MDIHost()
        {
            // This, FocusMDIHost and the workarea view callbacks read the panel's current content,
            // so after CreateMDIHost they act on the new host; if the content is not an MDIHost,
            // the as cast yields null and the call throws.
            return (_rendererPanel.Content as global::MDIHost.MDIHost).HostHandle();
        }

        internal void FocusMDIHost()
        {
            (_rendererPanel.Content as global::MDIHost.MDIHost).SetFocus();
        }

        internal void CreateMDIHost(IntPtr parent)
        {
            // Replaces the panel content with a host built for the given parent handle; the
            // _mdiHost field keeps referring to the host created in OnInitialized.
            _rendererPanel.Content = new global::MDIHost.MDIHost(parent);
        }

        internal void AdoptProgressBarPlaceholder(Visibility visibility)
        {
            _workareaControl.AdoptProgressBarPlaceholder(visibility);
        }

        #endregion

        #region Protected functions

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            // Runs once the XAML-defined elements exist, so _rendererPanel can receive a default
            // host before any parent handle is known.
            _mdiHost = new global::MDIHost.MDIHost();
            _rendererPanel.Content = _mdiHost;
        }

        #endregion

        #region Private functions

        private void OnWorkAreaWindowSourceInitialized(object sender, EventArgs e)
        {
            // The hook can only be added here, once the workarea window has a native handle and an
            // HwndSource.
            var source = PresentationSource.FromVisual(_workareaWindow) as System.Windows.Interop.HwndSource;
            source.AddHook(WndProc);
        }

        #region WndProc

        /// <summary>
        /// Handles WM_MOUSEACTIVATE only; for every other message it returns zero and leaves
        /// handled false so WPF processes the message normally.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            int MA_ACTIVATE = 1;
            int MA_NOACTIVATE = 4;

            if (msg == WinAPI.WM_MOUSEACTIVATE)
            {
                // If overlay needs to be shown, do not activate mainFrame
                if (_chromeWnd.IsOverlayEnabled)
                {
                    handled = true;
                    return new IntPtr(MA_NOACTIVATE);
                }

                handled = true;
                // Activate MainFrame
                WinAPI.SetWindowPos(new System.Windows.Interop.WindowInteropHelper(_chromeWnd).Handle, HwndInsertAfter.Top, 0, 0, 0, 0,
                  SetWindowPosFlags.SWP_NOMOVE | SetWindowPosFlags.SWP_NOSIZE | SetWindowPosFlags.SWP_NOACTIVATE);
                new AppWindowActivatedCommand().Execute(_chromeWnd, true);

                return new IntPtr(MA_ACTIVATE);
            }
            else
            {
                return IntPtr.Zero;
            }
        }

        #endregion

        #region WorkareaViewHandle

        /// <summary>
        /// This method and QueryWorkareaView are passed to LayoutManager.Initialize in Loaded, so
        /// the layout manager gets and sets the active view handle through the MDI host.
        /// </summary>
        private void UpdateWorkareaView(IntPtr handle)
        {
            (_rendererPanel.Content as global::MDIHost.MDIHost).SetActiveViewHandle(handle);
        }

        private IntPtr QueryWorkareaView()
        {
            return (_rendererPanel.Content as global::MDIHost.MDIHost).GetActiveViewHandle();
        }

        #endregion

        /// <summary>
        /// Does nothing while the layout is unavailable; when it is available, the setter has
        /// already created _overlayWnd. Example: for an 800x600 panel and a ScaleFactor of 1.25,
        /// the overlay becomes 1000x750 and the layout manager receives a rect of that size at the
        /// panel's logical screen origin. An InvalidOperationException from PointToScreen, raised
        /// when the panel is not connected to a presentation source, is swallowed.
        /// </summary>
        public void AlignOverlays()
        {
            if (_isLayoutAvailable)
            {
                try
                {
                    var location = DPIAwareness.ScaleToLogical(_rendererPanel.PointToScreen(new Point(0, 0)));
                    _overlayWnd.Left = location.X;
                    _overlayWnd.Top = location.Y;

                    var scaling = (double)Application.Current.Resources["ScaleFactor"];
                    _dockingOverlay.Width = scaling * _rendererPanel.ActualWidth;
                    _dockingOverlay.Height = scaling * _rendererPanel.ActualHeight;

                    _layoutManager.SetWorkareaRect(new Rect(location, new Size(scaling * _rendererPanel.ActualWidth,
                      scaling * _rendererPanel.ActualHeight)));
                } catch (InvalidOperationException) { }
            }
        }

        private void LayoutPresenter_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_workareaWindow != null)
            {
                // Reverses the subscriptions made in Loaded and in the IsLayoutAvailable setter.
                _layoutManager.UnSubscribeFromRoamingEvents(_workareaWindow);
                _workareaWindow.SourceInitialized -= OnWorkAreaWindowSourceInitialized;
            }

            _chromeWnd.StateChanged -= ChromeWnd_StateChanged;
            _chromeWnd.IsVisibleChanged -= ChromeWnd_IsVisibleChanged;
            _chromeWnd.LocationChanged -= ChromeWnd_LocationChanged;
            _rendererPanel.SizeChanged -= RendererPanel_SizeChanged;

            FeedbackDrag.DragBegin -= FeedbackDrag_DragBegin;
            FeedbackDrag.DragMove -= FeedbackDrag_DragMove;
            FeedbackDrag.Drop -= FeedbackDrag_Drop;

            RemoveHandler(GuiElements.Utils.Events.RoutedEvents.FocusMDIHostEvent, new RoutedEventHandler(LayoutPresenter_FocusMDIHost));

            GuiCommands.UnbindOnClearWorkareaChanged(ClipRendererPanel);
            if (_workareaWindow != null)
            {
                // The workarea window is closed and set to null before IsLayoutAvailable is set to
                // false, so the setter hides only the overlay, and a later availability creates a
                // new workarea window.
                _workareaWindow.Close();
                _workareaWindow = null;
            }

            IsLayoutAvailable = false;
        }

        private void LayoutPresenter_Loaded(object sender, RoutedEventArgs e)
        {
            // The as cast gives null if the host window is not a ChromeWindow, and the next line
            // would then throw.
            _chromeWnd = Window.GetWindow(this) as ChromeWindow;
            _layoutManager = _chromeWnd.WindowLayoutManager;
            // The layout manager gets its view callbacks before any of the commands or events
            // below can reach it.
            _layoutManager.Initialize(QueryWorkareaView, UpdateWorkareaView);

            _chromeWnd.UiModePopup.DataContext = _layoutManager.UIMenu.MenuItems;
            _chromeWnd.ReturnButton.DataContext = _layoutManager.ReturnCommand;
            _chromeWnd.StateChanged += ChromeWnd_StateChanged;
            _chromeWnd.WorkAreaMaximizationButton.DataContext = _layoutManager.MaximizeWorkAreaCommand;
            _chromeWnd.IsVisibleChanged += ChromeWnd_IsVisibleChanged;
            _chromeWnd.LocationChanged += ChromeWnd_LocationChanged;
            _rendererPanel.SizeChanged += RendererPanel_SizeChanged;

            FeedbackDrag.DragBegin += FeedbackDrag_DragBegin;
            FeedbackDrag.DragMove += FeedbackDrag_DragMove;
            FeedbackDrag.Drop += FeedbackDrag_Drop;

            // Re-subscribes only if a workarea window still exists at this point; after Unloaded
            // it is null, and the IsLayoutAvailable setter subscribes the new one.
            if (_workareaWindow != null)
            {
                _layoutManager.SubscribeToRoamingEvents(_workareaWindow);
                _workareaWindow.SourceInitialized += OnWorkAreaWindowSourceInitialized;
            }

            AddHandler(GuiElements.Utils.Events.RoutedEvents.FocusMDIHostEvent, new RoutedEventHandler(LayoutPresenter_FocusMDIHost));

            // Runs last, after the callbacks, bindings and handlers above are in place.
            _layoutManager.TriggerDataContextChanged();
            GuiCommands.BindOnClearWorkareaChanged(ClipRendererPanel);
        }

        private void LayoutPresenter_FocusMDIHost(object sender, RoutedEventArgs e)
        {
            FocusMDIHost();
        }

        private void FeedbackDrag_DragBegin()
        {
            // Only drags started from a roaming window of this layout manager, in Documents mode,
            // and needing an overlay show the overlay.
            if (FeedbackDrag.RoamingWindow.WindowLayoutManager.Id == _layoutManager.Id &&
                _layoutManager.CurrentDataContext.DataContextMode == DataContextModeEnum.Documents)
            {
                if (!FeedbackDrag.RoamingWindow.NeedOverlay())
                {
                    return;
                }

                var scaling = (double)Application.Current.Resources["ScaleFactor"];
                _overlayWnd.Show();
                _dockingOverlay.Width = scaling * _rendererPanel.ActualWidth;
                _dockingOverlay.Height = scaling * _rendererPanel.ActualHeight;

                var wih = new System.Windows.Interop.WindowInteropHelper(_overlayWnd);
                var wndHandle = wih.Handle;
                var wndPosition = IntPtr.Zero;

                // Walks the Z order below the overlay through GW_HWNDNEXT until GetWindow returns
                // zero, keeping the last, lowest, roaming handle of this layout manager that it
                // meets.
                while (wndHandle != IntPtr.Zero)
                {
                    wndHandle = GetWindow(wndHandle, GetWindow_Cmd.GW_HWNDNEXT);

                    if (_layoutManager.RoamingHandles.Contains(wndHandle))
                    {
                        wndPosition = wndHandle;
                    }
                }

                // Inserting after that handle places the overlay behind every roaming window of
                // this layout manager while it stays above the windows below them; if none was
                // found, its Z position is left as it is.
                if (wndPosition != IntPtr.Zero)
                {
                    _ = SetWindowPos(wih.Handle, wndPosition, 0, 0, 0, 0,
                      SetWindowPosFlags.SWP_NOMOVE | SetWindowPosFlags.SWP_NOSIZE | SetWindowPosFlags.SWP_NOACTIVATE);
                }
            }
        }

        private void FeedbackDrag_DragMove(Point cursorScreenCoordinates)
        {
            if (FeedbackDrag.RoamingWindow != null)
            {
                // Only drags whose roaming window content has an ExplorerTreeItemModel as its
                // DataContext are tracked.
                if (((FrameworkElement)FeedbackDrag.RoamingWindow.Content).DataContext is ExplorerTreeItemModel treeItem)
                {
                    if (FeedbackDrag.RoamingWindow.WindowLayoutManager.Id == _layoutManager.Id)
                    {
                        if (IsWorkAreaUnderCursor(cursorScreenCoordinates))
                        {
                            // The IsDragInsideWorkArea flag makes the chrome window hear about
                            // entering the work area once per entry and not on every move; the
                            // Ctrl key state is passed along as a flag.
                            if (!treeItem.IsDragInsideWorkArea)
                            {
                                treeItem.IsDragInsideWorkArea = true;
                                treeItem.DropPermission = DropPermissionEnum.Control;

                                _chromeWnd.WorkArea_NodeDragged(new TreeDragEventArgs(null, null, treeItem, null,
                                  (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control));
                            }
                        }
                        else
                        {
                            // Leaving the work area, or dragging from another layout manager,
                            // resets the flag so that the next entry notifies again.
                            treeItem.DropPermission = DropPermissionEnum.OutofWorkarea;
                            treeItem.IsDragInsideWorkArea = false;
                        }
                    }
                    else
                    {
                        treeItem.DropPermission = DropPermissionEnum.OutofWorkarea;
                        treeItem.IsDragInsideWorkArea = false;
                    }
                }
            }
        }

        private void FeedbackDrag_Drop(Point cursorScreenCoordinates)
        {
            if (_overlayWnd != null)
            {
                // The overlay is hidden on every drop, whatever its source; without an overlay
                // window, meaning the layout never became available, nothing happens at all.
                _overlayWnd.Hide();

                if (FeedbackDrag.RoamingWindow != null && FeedbackDrag.RoamingWindow.WindowLayoutManager.Id == _layoutManager.Id)
                {
                    if (IsWorkAreaUnderCursor(cursorScreenCoordinates))
                    {
                        if (((FrameworkElement)FeedbackDrag.RoamingWindow.Content).DataContext is ExplorerTreeItemModel treeItem)
                        {
                            // The roaming window is closed before the drop is forwarded, and the
                            // drop goes through only if some valid permission was recorded during
                            // the drag.
                            FeedbackDrag.CloseRoamingWindow(null);

                            if (treeItem.LatestValidPermission != DropPermissionEnum.NotDefined)
                            {
                                _chromeWnd.WorkArea_NodeDropped(new TreeDragEventArgs(null, null, treeItem, null,
                                (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control));
                            }
                        }
                    }
                }
            }
        }

        private bool IsWorkAreaUnderCursor(Point cursorScreenCoordinates)
        {
            // Converts the screen point into panel coordinates; the bounds check is inclusive, so
            // with an 800-wide panel both x = 0 and x = 800 count as inside.
            var wndCoordinates = _rendererPanel.PointFromScreen(new Point(cursorScreenCoordinates.X, cursorScreenCoordinates.Y));

            // the cursor is over mdi host (!), the inner wnd coordindates are >= 0
            var isUnderMdiHost = wndCoordinates.X >= 0 && wndCoordinates.X <= _rendererPanel.ActualWidth &&
              wndCoordinates.Y >= 0 && wndCoordinates.Y <= _rendererPanel.ActualHeight;

            // A point inside the panel still does not count if it lies over a roaming window,
            // checked in logical units, or over a docking hub, checked with the raw screen point.
            return isUnderMdiHost &&
              !_layoutManager.IsPointWithinRoamingWindow(DPIAwareness.ScaleToLogical(cursorScreenCoordinates)) &&
              !_layoutManager.IsPointWithinHubs(new Point(cursorScreenCoordinates.X, cursorScreenCoordinates.Y));
        }

        private void ChromeWnd_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Owned windows follow the chrome window's visibility through the recursive walk
            // below.
            SetChildrenVisibility(_chromeWnd, _chromeWnd.IsVisible);
        }

        private void SetChildrenVisibility(Window parent, bool visible)
        {
            // Walks the owned roaming windows recursively, so windows owned by roaming windows are
            // covered as well.
            var children = parent.OwnedWindows.OfType<RoamingWindow>();

            foreach (var child in children)
            {
                if (visible)
                {
                    // Context panel windows are left as they are when showing, but their own owned
                    // windows are still visited by the recursive call.
                    if (IsExceptionWindow(child))
                    {
                        continue;
                    }

                    // outside Documents mode show only non-document windows
                    if (_layoutManager.CurrentDataContext.DataContextMode != DataContextModeEnum.Documents)
                    {
                        if (IsNonDocumentWindow(child))
                        {
                            child.Show();
                        }
                    }
                    // show any Roaming wnd while in Documents mode
                    else
                    {
                        child.Show();
                    }
                }
                else
                {
                    // Hiding applies to every owned roaming window with no exceptions.
                    child.Hide();
                }

                SetChildrenVisibility(child, visible);
            }
        }

        private void ChromeWnd_StateChanged(object sender, EventArgs e)
        {
            // The chrome window's state is passed to the workarea window's children only while
            // customizing mode is on.
            if (_workareaWindow != null && ContextPanelModel.IsCustomizingMode)
            {
                _workareaWindow.SetChildrenState(_chromeWnd.WindowState);
            }
        }

        // this roaming wnd (context panel) does not match any other criteria
        private bool IsExceptionWindow(RoamingWindow child)
        {
            if (child is RoamingAuxWindow auxWnd && auxWnd.Content is GuiElements.ContextPanel.ContextPanel)
            {
                return true;
            }

            return false;
        }

        // window is neither Feedback overlay, nor Floatable workarea window
        private bool IsNonDocumentWindow(Window child)
        {
            return child != _overlayWnd && child != _workareaWindow;
        }

        private void RendererPanel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (IsLayoutAvailable)
            {
                // AlignOverlays checks availability itself as well; this check only skips the call
                // early.
                AlignOverlays();
            }
        }

        private void ClipRendererPanel(Window w)
        {
            var host = MDIHost();
            var frameworkElement = _rendererPanel;

            // Nothing is changed when the panel has no size, no presentation source or root
            // visual, or is not under that root.
            if (frameworkElement.ActualWidth > 0 && frameworkElement.ActualHeight > 0)
            {
                var presentationSource = PresentationSource.FromVisual(frameworkElement);
                if (presentationSource == null)
                {
                    return;
                }

                var root = presentationSource.RootVisual;
                if (root == null)
                {
                    return;
                }

                if (!IsDescendantOf(root))
                {
                    return;
                }

                // ClearWorkareaRect is treated as being in panel coordinates and moved into root
                // coordinates, like the panel's own bounds, which are offset by padding when the
                // panel is a Control.
                var clearWorkareaRectClipped = frameworkElement.TransformToAncestor(root).TransformBounds(_layoutManager.ClearWorkareaRect);

                var transform = frameworkElement.TransformToAncestor(root);
                var rendererPanelRect = transform.TransformBounds(new Rect(
                  (frameworkElement is Control ? (frameworkElement as Control).Padding.Left : 0),
                  (frameworkElement is Control ? (frameworkElement as Control).Padding.Top : 0),
                  frameworkElement.RenderSize.Width, frameworkElement.RenderSize.Height));

                var intersection = Rect.Intersect(clearWorkareaRectClipped, rendererPanelRect);

                IntPtr region = IntPtr.Zero;

                // When the panel lies wholly inside the clear rect, region stays zero and
                // SetWindowRgn with a zero region removes any clipping.
                if (rendererPanelRect != intersection)
                {
                    // all of the values must be converted to physical size
                    int left = 0, top = 0, width = 0, height = 0;
                    if (intersection != Rect.Empty)
                    {
                        // CreateRectRgn takes left, top, right and bottom, so width and height
                        // here hold the right and bottom edges relative to the panel origin, in
                        // physical pixels. Example at scale 1: panel at x 100, intersection from x
                        // 300 to 700 and down to y 500 gives the region (200, 0, 600, 500). An
                        // empty intersection gives (0, 0, 0, 0), which hides the host entirely.
                        left = Convert.ToInt32(DPIAwareness.ScaleToPhysicalX(intersection.TopLeft.X - rendererPanelRect.TopLeft.X));
                        top = 0;
                        width = Convert.ToInt32(DPIAwareness.ScaleToPhysicalX(intersection.BottomRight.X - rendererPanelRect.TopLeft.X));
                        height = Convert.ToInt32(DPIAwareness.ScaleToPhysicalY(intersection.BottomRight.Y - rendererPanelRect.TopLeft.Y));
                    }

                    _ = region = CreateRectRgn(left, top, width, height);
                }

                // On success the system owns the region; SetWindowRgn returns zero on failure, and
                // the region is then still ours to delete.
                if (SetWindowRgn(host, region, true) == 0)
                {
                    _ = DeleteObject(region);
                }
            }
        }

        private void ChromeWnd_LocationChanged(object sender, EventArgs e)
        {
            if (_chromeWnd != null)
            {
                // Location changes are forwarded as a command only after Loaded has found the
                // chrome window.
                GuiCommands.MainWindowLocationChanged.Execute(_chromeWnd);
            }
        }

        #endregion

        #region Fields and constants
        /// <summary>
        /// Static, so all presenters share one cache keyed by data context id; entries stay until
        /// RemoveDockingHub is called.
        /// </summary>
        private static Dictionary<int, (DockingHub leftHub, DockingHub rightHub, DockingHub bottomHub)> _dockingHubDictionary = new();

        /// <summary>
        /// Created with the presenter and placed into the overlay and workarea windows that the
        /// IsLayoutAvailable setter creates.
        /// </summary>
        private readonly DockingOverlay _dockingOverlay = new();
        private readonly WorkareaControl _workareaControl = new();

        private LayoutManager _layoutManager;
        private bool _isLayoutAvailable;

        private ChromeWindow _chromeWnd;
        private RoamingWindow _overlayWnd;
        private RoamingWorkareaWindow _workareaWindow;

        /// <summary>
        /// Holds the host created in OnInitialized and is used only for the IsLoaded check in the
        /// IsLayoutAvailable setter.
        /// </summary>
        private global::MDIHost.MDIHost _mdiHost;
        #endregion
    }
}
