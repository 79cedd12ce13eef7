using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;
using System.Xml;
using GuiElements;
using GuiElements.ApplicationCommands;
using GuiElements.ApplicationModels;
using GuiElements.Common;
using GuiElements.Common.Models;
using GuiElements.DocumentTree;
using GuiElements.GuiSettings;
using GuiElements.LayoutManager;
using GuiElements.Panels.ParameterControls;
using GuiElements.UIControls;
using GuiElements.UIControls.ComboBoxSearch;
using GuiElements.UIControls.Popups;
using GuiMainWindow.Properties;
using GuiThemes;
using GuiUtils;
using GuiUtils.Debug;
using GuiUtils.Test;
using GuiUtils.TestModels;

namespace GuiMainWindow
{
	public partial class ChromeWindow : TestableWindow, IWindow, IWindowWithOverlay
	{
    // Win32: the longest path DragQueryFile fills, and the WM_SYSCOMMAND codes WndProc blocks under
    // the overlay.
    private const int MAX_PATH = 260;
    private const int SC_SIZE = 0xF000;
    private const int SC_MOVE = 0xF010;
    private const int SC_MAXIMIZE = 0xF030;

    /// <summary>
    /// Replays the start of a tree-node drag for UI tests. The uid must match an element in some
    /// application window; otherwise element stays null and the type checks throw.
    /// </summary>
    private void DragTreeNode(string uid)
    {
      FrameworkElement element = null;
      foreach (Window w in Application.Current.Windows)
      {
        element = VisualTreeHelper.FindUIElementByUid(w, uid) as FrameworkElement;
        if (element != null)
          break;
      }

      if (element.GetType() == typeof(DraftTreeItem))
      {
        DraftBaseItemModel node = element.DataContext as DraftBaseItemModel;
        DraftTreeControl node_tree = null;
        // A root node's tree is its nearest ancestor. A child node first climbs to the parent
        // item, then to the tree that contains it.
        if (node.ParentNode == null) //! Если это узел одного document
          node_tree = VisualTreeHelper.GetParent<DraftTreeControl>(element); //! (его tree)_regularTree
        else
        { //! если это узел нескольких documents
          DraftTreeItem node_item = VisualTreeHelper.GetParent<DraftTreeItem>(element);
          if (node_item != null)
            node_tree = VisualTreeHelper.GetParent<DraftTreeControl>(node_item); //! (его tree)_regularTree
        }
        // Clears the previous drag-permission result so the drag-start handler computes it again.
        node.IsDragPermitted = null;
        element.RaiseEvent(new TreeDragEventArgs(DraftTreeItem.NodeDragStartedEvent, node, node, node_tree.AccentedNodes, false));
      }

      if (element.GetType() == typeof(RegularTreeItem))
      {
        TreeItem node = element.DataContext as TreeItem;
        RegularTree node_tree = null;
        if (node.ParentNode == null) //! Если это узел одного document
          node_tree = VisualTreeHelper.GetParent<RegularTree>(element); //! (его tree)_regularTree
        else
        { //! если это узел нескольких documents
          RegularTreeItem node_item = VisualTreeHelper.GetParent<RegularTreeItem>(element);
          if (node_item != null)
            node_tree = VisualTreeHelper.GetParent<RegularTree>(node_item); //! (его tree)_regularTree
        }
        node.IsDragPermitted = null;
        element.RaiseEvent(new TreeDragEventArgs(RegularTreeItem.NodeDragStartedEvent, node, node, node_tree.AccentedNodes, false));
      }

      if (element.GetType() == typeof(ParamTreeItem))
      {
        ParamTreeNodeModel node = element.DataContext as ParamTreeNodeModel;
        ParamTree node_tree = null;
        if (node.ParentNode == null) //! Если это узел одного document
          node_tree = VisualTreeHelper.GetParent<ParamTree>(element); //! (его tree)_regularTree
        else
        { //! если это узел нескольких documents
          ParamTreeItem node_item = VisualTreeHelper.GetParent<ParamTreeItem>(element);
          if (node_item != null)
            node_tree = VisualTreeHelper.GetParent<ParamTree>(node_item); //! (его tree)_regularTree
        }
        node.IsDragPermitted = null;
        element.RaiseEvent(new TreeDragEventArgs(ParamTreeItem.NodeDragStartedEvent, node, node, node_tree.AccentedNodes, false));
      }

      if (element.GetType() == typeof(LayersTreeItem))
      {
        LayersTreeItemModel node = element.DataContext as LayersTreeItemModel;
        LayersTree node_tree = null;
        if (node.ParentNode == null) //! Если это узел одного document
          node_tree = VisualTreeHelper.GetParent<LayersTree>(element); //! (его tree)_regularTree
        else
        { //! если это узел нескольких documents
          LayersTreeItem node_item = VisualTreeHelper.GetParent<LayersTreeItem>(element);
          if (node_item != null)
            node_tree = VisualTreeHelper.GetParent<LayersTree>(node_item); //! (его tree)_regularTree
        }
        node.IsDragPermitted = null;
        element.RaiseEvent(new TreeDragEventArgs(LayersTreeItem.NodeDragStartedEvent, node, node, node_tree.AccentedNodes, false));
      }
    }

    /// <summary>
    /// Replays a drop onto the node with the given uid. It relies on the roaming feedback window
    /// from DragTreeNode still showing the dragged node.
    /// </summary>
    private void DropTreeNode(string uid)
    {
      FrameworkElement element = null;
      foreach (Window w in Application.Current.Windows)
      {
        element = VisualTreeHelper.FindUIElementByUid(w, uid) as FrameworkElement;
        if (element != null)
          break;
      }

      if (element.GetType() == typeof(RegularTreeItem))
      {
        TreeItem node = element.DataContext as TreeItem;
        DraggedNode dnode = (FeedbackDrag.RoamingWindow.Content as DraggedNode);
        RaiseEvent(new TreeDragEventArgs(RegularTreeItem.NodeDragOverEvent, node,
          dnode.DataContext as ExplorerTreeItemModel,
          null, false)
        );
      }
      if (element.GetType() == typeof(DraftTreeItem))
      {
        DraftBaseItemModel node = element.DataContext as DraftBaseItemModel;
        DraftDraggedNode dnode = (FeedbackDrag.RoamingWindow.Content as DraftDraggedNode);
        RaiseEvent(new TreeDragEventArgs(DraftTreeItem.NodeDragOverEvent, node,
          dnode.DataContext as ExplorerTreeItemModel,
          null, false)
        );
      }
      if (element.GetType() == typeof(ParamTreeItem))
      {
        ParamTreeNodeModel node = element.DataContext as ParamTreeNodeModel;
        DraggedNode dnode = (FeedbackDrag.RoamingWindow.Content as DraggedNode);
        RaiseEvent(new TreeDragEventArgs(ParamTreeItem.NodeDragOverEvent, node,
          dnode.DataContext as ExplorerTreeItemModel,
          null, false)
        );
      }
      if (element.GetType() == typeof(LayersTreeItem))
      {
        LayersTreeItemModel node = element.DataContext as LayersTreeItemModel;
        DraggedNode dnode = (FeedbackDrag.RoamingWindow.Content as DraggedNode);
        RaiseEvent(new TreeDragEventArgs(LayersTreeItem.NodeDragOverEvent, node,
          dnode.DataContext as ExplorerTreeItemModel,
          null, false)
        );
      }
      // Releases the roaming window as if the mouse button went up, which ends the replayed drag.
      FeedbackDrag.RoamingWindow.ForceRoamingWindow_MouseLeftButtonUp();
    }
    public GuiElements.UIControls.Popups.FreeContextMenu GetContextMenu()
    {
      if (_contextMenu == null)
      {
        _contextMenu = new FreeContextMenu(_commandExecutedHandler, _commandCanExecute)
        {
          Wnd = this
        };
        //! Handler for F1 context menu command
        _contextMenu.HelpEvent += Wnd_HelpEvent;
      }

      return _contextMenu;
    }
    
    public void ActivateGlobalSearch()
    {
      Keyboard.Focus(GlobalSearch);
    }

    public void ActivateMasterTreeSearch()
    {
      _layoutManager.ActivateMasterTreeSearch();
    }

    public void ToggleWorkAreaMaximization()
    {
      if (_layoutManager.CurrentDataContext.DataContextMode == DataContextModeEnum.Drawings ||
          _layoutManager.CurrentDataContext.DataContextMode == DataContextModeEnum.PolygonalModels)
      {
        var visibility = _workAreaMaximizationButton.IsChecked.Value ? Visibility.Visible : Visibility.Collapsed;
        _layoutManager.ToggleWorkAreaMaximization(visibility);
        // IsChecked.Value above already throws when IsChecked is null, so this only ever inverts a
        // non-null value. The visibility is computed from the state before the toggle.
        _workAreaMaximizationButton.IsChecked = _workAreaMaximizationButton.IsChecked == null ? (bool?) null : !_workAreaMaximizationButton.IsChecked.Value;
      }
    }

    public bool IsMaximizedWorkArea()
    {
      return _layoutManager.IsMaximizedWorkArea;
    }

    public double ModeButtonsOffsetX()
    {
      return _contextPresenter.LayoutPresenter.ModeButtonsOffsetX();
    }

		public bool IsAppInit { get; set; }

    internal Menu MainMenu => _mainMenu;
    internal ToolButton ReturnButton => _returnButton;
    internal ToolButton UiModeButton => _uiModeButton;
    internal PopupEmbedded UiModePopup => _uiModePopup;
    internal ToolButton WorkAreaMaximizationButton => _workAreaMaximizationButton;
    internal ComboBoxSearch GlobalSearch => _globalSearch;
    internal ContextPresenter ContextPresenter => _contextPresenter;

    internal void ChromeWindow_Drop(object sender, DragEventArgs args)
    {
      CloseDragDropWindowOverlay();
      args.Handled = true;
			// The drop runs later on the dispatcher so the OLE drag operation can return first.
			// The overlay is closed and the event marked handled synchronously.
			this.Dispatcher.BeginInvoke( (Action) (() => {


      if (args.Data.GetDataPresent(DataFormats.FileDrop, true))
      {
        var eventHandler = DragDropEvent;
        if (eventHandler != null)
        {
          try
          {
            Activate();
            var fileNames = args.Data.GetData(DataFormats.FileDrop, true) as string[];
            eventHandler(fileNames, _insertDragDrop);
            // Insert mode lasts for one drop only; it is reset after the handler succeeds and
            // stays set if a COMException is thrown.
            _insertDragDrop = false;
          }
          catch (System.Runtime.InteropServices.COMException exception)
          {
            Logger.Instance.Log(System.Diagnostics.TraceEventType.Warning, exception.Message);
          }
        }
      }
			}));
			return;
    }


    private void ChromeWindow_DragEnter(object sender, DragEventArgs e)
    {
      // Pre-processing the dragged event so that the drop effect accurately reflects the
      // type of operations that can be performed on the dragged information.
      DragDropArgs args = new DragDropArgs(this, e.Data.GetData(DataFormats.FileDrop, true) as string[]);
      // Send the command so that downstream components can update their DragEnter/DragOver behavior.
      if (args.FileNames != null)
        GuiCommands.DragDropRequest.Execute(args);
      // Finally, create an overlay that will appear atop the chrome window to give visual
      // feedback that the window is a drop target.
      if (args.CanDragDrop)
        CreateAndShowDragDropOverlay(args);
    }

    private void DragDropCtrl_FileDropped(DragEventArgs args, bool insert)
    {
      _insertDragDrop = insert;
      ChromeWindow_Drop(this, args);
    }

    private void DragDropCtrl_DragLeave(object sender, DragEventArgs e)
    {
      // We aren't worried about the user file-dragging all willy nilly on the drag/drop overlay. We don't need
      // and more precise behavior.
      // Unfortunately, relying on this event handler by itself can lead you to miss exit-type events such as
      // pressing Alt+Tab to task switch while this overlay is enabled.
      CloseDragDropWindowOverlay();
    }

    private void DragDropCtrl_NeedCloseOverlay()
    {
      CloseDragDropWindowOverlay();
    }

    private void CreateAndShowDragDropOverlay(DragDropArgs args)
    {
      // Lazily constructing this type helps startup performance.
      if (_dragDropCtrl == null)
      {
        _dragDropCtrl = new DragDropWindowControl();
        _dragDropCtrl.FileDropped += this.DragDropCtrl_FileDropped;
        _dragDropCtrl.DragLeave += DragDropCtrl_DragLeave;
        _dragDropCtrl.NeedCloseOverlay += DragDropCtrl_NeedCloseOverlay;
      }

      _dragDropCtrl.CanInsertFile = args.CanInsert;

      // *****************************
      // This code demonstrates how to set up your window overlay in an arbitrary but very precise way,
      // while still retaining DPI awareness.
      // Note that the P/Invoke call is the ONLY way to precisely get the top and left edge of this window.
      // Do not use Left and Top for this. They are not updated during maximize operations for chrome windows.
      WinAPI.RECT host;
      WinAPI.GetWindowRect(_windowHandle, out host);
      // The window rect is the full bounds of the window, including drop shadows.
      // The chrome rect is the bounds of the window, EXCLUDING its non-client drop shadows, on relevant edges.
      if (WindowState == WindowState.Maximized)
      {
        // A maximized window extends BorderWidth past the screen on each side, so the overlay
        // rectangle is pulled in by that amount.
        host.left += BorderWidth;
        host.top += BorderWidth;
        host.right -= BorderWidth;
        host.bottom -= BorderWidth;
      }
      // GetWindowRect gives physical pixels, while WPF sizes are in logical units; both corners
      // are scaled before the width and height are taken.
      var tl = new Point(
        DPIAwareness.ScaleToLogicalX(host.left),
        DPIAwareness.ScaleToLogicalY(host.top));
      var br = new Point(
        DPIAwareness.ScaleToLogicalX(host.right),
        DPIAwareness.ScaleToLogicalY(host.bottom));

      _dragDropWnd = RoamingWindow.CreateInCoordinates(_layoutManager, _dragDropCtrl, tl, true);
      _dragDropWnd.Owner = this;
      _dragDropWnd.ShowInTaskbar = false;
      _dragDropWnd.SizeToContent = SizeToContent.Manual;
      _dragDropWnd.Width = br.X - tl.X;
      _dragDropWnd.Height = br.Y - tl.Y;
      _dragDropWnd.ContentRendered += (object sender, EventArgs eventArgs) => {
        // To support WM_MOUSEMOVEs passing through drag/drop overlay -- which we sometimes need to
        // do to support Alt+Tabs or WM_LBUTTONUPs, we continually run a DispatcherTimer that checks which
        // window is at the cursor point and closes the overlay if it is not owned by this window.
        // This is not perfect because it makes reopening the window a bit slower than normal when
        // flicking quickly across the top of the window, but it does work.
        //
        // This cannot be done for drop windows because one window cannot own another window that was created
        // in a different process in Win32/this .Net framework/etc -- despite the type being Window
        // for both. Trying to use Window.Owner for drop windows simply throws an error.
        if (_dragMoveTimer == null)
          _dragMoveTimer = new DispatcherTimer(TimeSpan.FromMilliseconds(100), DispatcherPriority.Normal, DragMoveTimerTick, Dispatcher.CurrentDispatcher);
        // The timer is created once and restarted each time a new overlay renders. It keeps firing
        // every 100 ms until CloseDragDropWindowOverlay stops it.
        _dragMoveTimer.Start();
      };
      _dragDropWih = new WindowInteropHelper(_dragDropWnd);

      _dragDropWnd.Show();
    }


    private void DragMoveTimerTick(object sender, EventArgs e)
    {
      WinAPI.POINT p;
      p = new WinAPI.POINT();
      IntPtr windowAtPoint = IntPtr.Zero;

      if (WinAPI.GetPhysicalCursorPos(ref p))
      {
        windowAtPoint = WinAPI.WindowFromPoint(p);
        // The overlay stays open while the cursor is over the overlay itself, a child of the main
        // window, or any WPF window whose owner chain reaches a ChromeWindow.
        if (_dragDropWih.Handle.Equals(windowAtPoint) || WinAPI.IsChild(_windowHandle, windowAtPoint))
        {
          return;
        }
        else
        {
          Window wnd = HwndSource.FromHwnd(windowAtPoint)?.RootVisual as Window;
          while (wnd != null)
          {
            if (wnd is ChromeWindow)
            {
              return;
            }
            wnd = wnd.Owner;
          }
        }
      }
      // Also reached when the cursor position cannot be read.
      CloseDragDropWindowOverlay();
    }

    private void CloseDragDropWindowOverlay()
    {
      // The overlay window is closed only while the timer runs. An overlay shown but not yet
      // rendered has not started the timer, so this call leaves it open.
      if (_dragMoveTimer?.IsEnabled == true)
      {
        _dragMoveTimer.Stop();
        _dragDropWnd.Close();
      }
    }

    public void ShowDragDropOverlay(string[] files)
    {
      DragDropArgs args = new DragDropArgs(this, files);
      // Send the command so that downstream components can update their DragEnter/DragOver behavior.
      if (args.FileNames != null)
        GuiCommands.DragDropRequest.Execute(args);
      // Finally, create an overlay that will appear atop the chrome window to give visual
      // feedback that the window is a drop target.
      if (args.CanDragDrop)
        CreateAndShowDragDropOverlay(args);
    }

    protected override void OnSourceInitialized(EventArgs e)
    {
      base.OnSourceInitialized(e);
      _windowHandle = new WindowInteropHelper(this).Handle;
      // Hook up a DragDrop handler to our HWND source and let WM_DROPFILES fall through to our HwndHook.
      HwndSource hwndSource = HwndSource.FromHwnd(_windowHandle);
      // WndProc runs before the Logitech hook, and once a hook sets handled the later hooks are
      // skipped. DragAcceptFiles enables WM_DROPFILES, which HandleDropFiles processes.
      hwndSource.AddHook(WndProc);
      hwndSource.AddHook(LogitechHitTestProc);
      WinAPI.DragAcceptFiles(_windowHandle, true);
      
      Keyboard.Focus(this);
    }

    /// <summary>
    /// Enforces MinWidth and MinHeight during a resize. The SWP_NOSIZE check skips pure moves and
    /// z-order changes.
    /// </summary>
    private IntPtr HandleWindowPosChanging(IntPtr hwnd, IntPtr lParam, ref bool handled)
    {
      WinAPI.WINDOWPOS wp = (WinAPI.WINDOWPOS)Marshal.PtrToStructure(lParam, typeof(WinAPI.WINDOWPOS));

      if ((wp.flags & (int)WinAPI.SetWindowPosFlags.NOSIZE) != 0)
        return IntPtr.Zero;

      var target = (Window)HwndSource.FromHwnd(hwnd).RootVisual;

      if (target == null)
        return IntPtr.Zero;

      WinAPI.RECT clientRect;
      WinAPI.GetWindowRect(hwnd, out clientRect);

      bool changedPos = false;

      // wp.x greater than the current left edge means the left edge is being dragged. Example:
      // left 100, actual width 800, MinWidth 600 gives x = 100 + 200 = 300, so the right edge
      // stays at 900.
      if (wp.cx < MinWidth)
      {
        // Current width of the window
        var actualWidth = clientRect.right - clientRect.left;
        // If the window is being made smaller then keep the right edge anchored on resize
        // otherwise if the window is moving to the left then move the left hand side.
        if (wp.x > clientRect.left)
          wp.x = clientRect.left + (actualWidth - (int)MinWidth);
        wp.cx = (int)MinWidth;

        changedPos = true;
      }

      if (wp.cy < MinHeight)
      {
        var actualHeight = clientRect.bottom - clientRect.top;
        if (wp.y > clientRect.top)
          wp.y = clientRect.top + (actualHeight - (int)MinHeight);
        wp.cy = (int)MinHeight;

        changedPos = true;
      }

      // Nothing was clamped, so the message is left unhandled and stays-open popups are closed
      // because the window is moving or sizing.
      if (!changedPos)
      {
        _layoutManager.CloseStaysOpenPopup();
        return IntPtr.Zero;
      }

      // The clamped WINDOWPOS is written back into the message so the system applies the corrected
      // size and position.
      Marshal.StructureToPtr(wp, lParam, true);
      handled = true;

      return IntPtr.Zero;
    }

    /// <summary>
    /// Win32 WM_DROPFILES event handler.
    /// </summary>
    /// <param name="hDrop">Win32 HDROP handle.</param>
    private void HandleDropFiles(IntPtr hDrop)
    {
      // Get number of files dropped; we can actually pass (uint)-1 as fileNum and
      // we get back the total number of dropped files.
      uint totalFiles = WinAPI.DragQueryFile(hDrop, 0xFFFFFFFF, null, 0);
      // Index 0xFFFFFFFF asks DragQueryFile for the file count. With a null buffer it returns the
      // name length without the terminator, hence the + 1 below.
      string[] fileNames = new string[totalFiles];
      for (uint i = 0; i < totalFiles; i++)
      {
        // Get the length of the filename by passing null as buffer.
        uint fileNameLength = WinAPI.DragQueryFile(hDrop, i, null, 0);

        StringBuilder sb = new StringBuilder((int)fileNameLength + 1);
        WinAPI.DragQueryFile(hDrop, i, sb, MAX_PATH);
        fileNames[i] = sb.ToString();
      }
      // DragFinish frees the HDROP, so every name must be copied out before this call.
      WinAPI.DragFinish(hDrop);

      var eventHandler = DragDropEvent;
      if (eventHandler != null)
      {
        Activate();
        eventHandler(fileNames, false);
      }
    }

    /// <summary>
    /// Window hook added in OnSourceInitialized; returns IntPtr.Zero unless a case sets its own
    /// result. Messages not marked handled fall through to WPF's default processing.
    /// </summary>
    private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
    {
      int maNoActivateAndEat = 4;
      int maActivate = 1;
      // The test record/replay message is acted on only in test mode; outside it the message falls
      // through to the switch below, where no case matches it.
      if (msg == STARTRECORDMESSAGE && ProductInfo.IsTestMode)
      {
        // ReadRecordData deletes the data file after parsing, so a second identical message with
        // no new file will throw from XmlDocument.Load.
        RecordData data = ReadRecordData();
        if (data.IsResumeRecord)
        {
          Player.Instance.IsResumeRecord = data.IsResumeRecord;
          Player.Instance.PlayingStopForResumeRecord += Player_PlayingStopForResumeRecord;
          string tempReportDir = Path.Combine(Path.GetTempPath(), Properties.Resources.TempReportDir);
          Player.Instance.Play(TestCase.Load(data.TestLocation), tempReportDir);
        }
        else
        {
          Recorder.Instance.StartRecord(this, data);
        }
        TestModel.Instance.CanShowUidInfo = false;
        return IntPtr.Zero;
      }

      switch (msg)
      {
        case WinAPI.WM_SYSCOMMAND:
          // While an overlay is enabled, move, size and maximize commands are swallowed so the
          // window geometry stays fixed under the overlay.
          if (IsOverlayEnabled)
          {
            // The low four bits of the WM_SYSCOMMAND wParam are used internally by the system, so
            // they are masked off before comparing with the SC_ constants.
            int command = ((IntPtr)wParam).ToInt32() & 0xfff0;
            if ((command == SC_MOVE) || (command == SC_SIZE) ||
              (command == SC_MAXIMIZE))
            {
              handled = true;
              return IntPtr.Zero;
            }
          }
          break;
        case 0x020A: // WM_MOUSEWHEEL
          {
            WinAPI.POINT p;
            WinAPI.GetCursorPos(out p);
            IntPtr windowHandle = new WindowInteropHelper(this).Handle;
            // The wheel message goes to the window under the cursor rather than the focused one.
            // When that window is this one, the message is left unhandled for WPF.
            IntPtr whwnd = WinAPI.WindowFromPoint(p);
            if (whwnd != windowHandle && !_forwardingMouseWheel)
            {
              _forwardingMouseWheel = true;
              try
              {
                WinAPI.SendMessage(whwnd, (uint)msg, wParam, lParam);
              }
              finally
              {
                _forwardingMouseWheel = false;
              }
              handled = true;
            }
            break;
          }
        case WinAPI.WM_WINDOWPOSCHANGING:
          return HandleWindowPosChanging(hwnd, lParam, ref handled);
        case WinAPI.WM_WINDOWPOSCHANGED:
          _contextPresenter.LayoutPresenter.AlignOverlays();
          PositionProgressBarWindow();
          return IntPtr.Zero;
        // When the window is disabled, the click is neither activating nor delivered (value 4).
        // Otherwise the window activates (value 1) and the activation command runs first.
        case OpenGLForms.WM_MOUSEACTIVATE:
          if (!IsEnabled)
          {
            handled = true;
            return new IntPtr(maNoActivateAndEat);
          }
          handled = true;
          new AppWindowActivatedCommand().Execute(this, true);
          PositionProgressBarWindow();
          return new IntPtr(maActivate);
        // Message 0x0053 arrives when F1 is pressed inside a menu. Help is raised only with no
        // modifier keys held, and always with the same fixed topic number.
        case 0x0053: // Для обработки F1 при нахождении в меню
          if (HelpEvent != null)
          {
            if (Keyboard.Modifiers.Equals(ModifierKeys.None))
              HelpEvent(57670);
          }
          break;
        case WinAPI.WM_DROPFILES:
          HandleDropFiles(wParam);
          handled = true;
          break;
        // lParam is read as an ANSI string naming a command and wParam as an unsigned number, both
        // passed to WalkToToolButton. The window is raised to the top without moving, resizing or
        // activating it.
        case 0x0052:
          handled = true;
          //Bring the window to foreground
          WinAPI.SetWindowPos(new WindowInteropHelper(this).Handle, WinAPI.HwndInsertAfter.Top, 0, 0, 0, 0, WinAPI.SetWindowPosFlags.NOSIZE | WinAPI.SetWindowPosFlags.NOMOVE | WinAPI.SetWindowPosFlags.NOACTIVATE);
          if (IsEnabled)
            WalkToToolButton(Marshal.PtrToStringAnsi(lParam), (uint)(int)wParam);
          else
            MessageFeedModel.Model(WindowLayoutManager.Id).Push("Не удалось найти команду");
          break;

        case WinAPI.WM_QUERYENDSESSION:
          var cea = new CancelEventArgs(false);
          var queryEndSession = QueryEndSession;
          if (queryEndSession != null)
            queryEndSession(hwnd, wParam, lParam, cea);

          // End of session is refused only if a QueryEndSession subscriber set Cancel; with no
          // subscribers it is left unhandled.
          handled = cea.Cancel;
          break;

        case WinAPI.WM_ENDSESSION:
          var endSession = EndSession;
          if (endSession != null)
            endSession(hwnd, wParam, lParam);
          break;

        case WinAPI.WM_KEYDOWN:
          // Delete is turned into a KeyDown event only when no WPF element has keyboard focus,
          // since a focused element would already get the key through WPF routing.
          if (((IntPtr)wParam).ToInt32() == KeyInterop.VirtualKeyFromKey(Key.Delete) && Keyboard.FocusedElement == null)
          {
            var eventHandler = KeyDown;
            if (eventHandler != null)
            {
              KeyEventArgs e = new KeyEventArgs(Keyboard.PrimaryDevice, new HwndSource(0, 0, 0, 0, 0, "", IntPtr.Zero), 0, Key.Delete);
              handled = true;
              eventHandler(e);
            }
          }

          break;
      }

      return IntPtr.Zero;
    }

    /// Marks as handled a WM_NCHITTEST from the Logitech driver whose lParam does not fit 32 bits.
    private IntPtr LogitechHitTestProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
    {
      if (msg == WinAPI.WM_NCHITTEST)
      {
        try
        {
          lParam.ToInt32();
        }
        catch (System.OverflowException)
        {
          handled = true;
        }
      }
      return IntPtr.Zero;
    }

    private bool _forwardingMouseWheel;

    private RecordData ReadRecordData()
    {
      string filePath = Path.Combine(Path.GetTempPath(), Internal.RecordDataFile);
      var doc = new XmlDocument();
      doc.XmlResolver = null;
      doc.Load(filePath);
      //obtain options
      XmlNode options = doc.DocumentElement.SelectSingleNode("options");
      // optionslist, featureslist, scale, workareaoptions, hashtags, the resumerecord value and
      // comment are required; a missing node throws NullReferenceException. kompasoptions may be
      // absent.
      List<string> optionsList = options.SelectSingleNode("optionslist").Attributes["value"].Value.Split(new[]{ ";" }, StringSplitOptions.RemoveEmptyEntries).ToList();
      List<string> featuresList = options.SelectSingleNode("featureslist").Attributes["value"].Value.Split(new[] { ";" }, StringSplitOptions.RemoveEmptyEntries).ToList();
      TestOptions testOptions = new TestOptions(optionsList, featuresList);
      testOptions.Scale = options.SelectSingleNode("scale").Attributes["value"].Value;
      testOptions.WorkAreaOptions = options.SelectSingleNode("workareaoptions").Attributes["value"].Value;
      testOptions.SetHashTags(options.SelectSingleNode("hashtags").Attributes["value"].Value);
      testOptions.BraverioOptions = options.SelectSingleNode("kompasoptions")?.Attributes["value"].Value;
      RecordData data = new RecordData()
      {
        IsResumeRecord = Convert.ToBoolean(doc.DocumentElement.SelectSingleNode("resumerecord").Attributes["value"].Value),
        TestLocation = (Convert.ToBoolean(doc.DocumentElement.SelectSingleNode("resumerecord").Attributes["value"].Value) ?
                doc.DocumentElement.SelectSingleNode("caselocation").Attributes["value"].Value :
                doc.DocumentElement.SelectSingleNode("location").Attributes["value"].Value),
        Comment = doc.DocumentElement.SelectSingleNode("comment").Attributes["value"].Value,
        Options = testOptions
      };

      // kompasreg is optional; a missing node or a value that does not parse leaves NeedBraverioReg
      // at its default.
      try
      {
        data.NeedBraverioReg = Convert.ToBoolean(doc.DocumentElement.SelectSingleNode("kompasreg").Attributes["value"].Value);
      }
      catch{}

      // The file is deleted only after a successful parse, so a malformed file is left on disk.
      File.Delete(filePath);
      return data;
    }
  }
}
