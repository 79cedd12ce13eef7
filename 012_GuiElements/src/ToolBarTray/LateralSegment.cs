/*
 * A WPF ToolBar that shows one segment of a docked tray. It is bound to a segment model through
 * DataContext and kept by the tray model passed to its constructor. OnApplyTemplate looks up the
 * template parts. Loaded wires the context menu, the size and width handlers, command routing and
 * the monochrome binding, and Unloaded detaches most of them. Dragging the thumb can do one of
 * three things: reorder segments (a band index change while the thumb holds capture), resize them
 * (recorded for undo in customize mode), or undock the segment into a roaming window (a band
 * change, or a drag when one segment is left). A static max width is shared by every instance: the
 * first segment loaded with panel children fixes it and broadcasts it to the others.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using GuiElements.Common;
using GuiElements.Common.Models;
using GuiElements.Commands;
using GuiElements.Docking;
using GuiElements.Docking.Model;
using GuiElements.GuiSettings;
using GuiElements.LayoutManager;
using GuiElements.Properties;
using GuiElements.ToolBarTray.Model;
using GuiElements.UIControls;
using GuiElements.UICustomization;
using GuiResources;
using MenuItem = GuiElements.Common.Models.MenuItem;
using GuiUtils;
using GuiUtils.Debug;
using GuiUtils.Test;
using Binding = System.Windows.Data.Binding;
using PopupEmbedded = GuiElements.UIControls.PopupEmbedded;
using ToolBar = System.Windows.Controls.ToolBar;
using VisualTreeHelper = GuiUtils.VisualTreeHelper;

namespace GuiElements.ToolBarTray
{
	internal class LateralSegment : ToolBar, ITestDragDropProvider
	{
		// Private consts
		private const string PartToolBarPanelName = "PART_ToolBarPanel";
		private const string PartOverflowButtonName = "PART_OverflowButton";
		private const string PartThumbName = "PART_ToolBarThumb";
		private const string PartOverflowPopupName = "OverflowPopup";

		// Private data
		private bool _lockHeight;
		private ToolBarSegmentModel _segmentModel;
		private ToolBarPanel _toolBarPanel;
		private ToggleButton _overflowButton;
		private Thumb _thumb;
		private PopupEmbedded _popup;
		private ContextMenuControl _contextMenuControl;
		/// <summary>
		/// ToolButton under the cursor when the context menu last opened, or null; the
		/// RemoveCommand branch acts only when it is set.
		/// </summary>
		private ToolButton _contextMenuTarget;
		private SegmentsTrayModel _trayModel;
		/// <summary>
		/// Raised when a segment first fixes _maxWidth; each loaded instance subscribes so its own
		/// MaxWidth can shrink to the shared value.
		/// </summary>
		private static event Action<double> MaxWidthChanged;
		/// <summary>
		/// Shared by all instances: PositiveInfinity until a segment loaded with at least one panel
		/// child stores its panel's ActualWidth.
		/// </summary>
		private static double _maxWidth;
		/// <summary>
		/// Kept in a field so the same delegate instance can be passed to RemoveHandler on unload.
		/// </summary>
		private RoutedEventHandler _commandExecuted;
		
		// Public data
		public static readonly DependencyProperty OverflowItemsProperty;

		static LateralSegment()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(LateralSegment), new FrameworkPropertyMetadata(typeof(LateralSegment)));
			// Holds the items that did not fit in the panel, as recomputed by ManageCmdHeaders.
			OverflowItemsProperty = DependencyProperty.Register("OverflowItems", typeof(ToolBarItemModel[]), typeof(LateralSegment));
			_maxWidth = Double.PositiveInfinity;
		}

		/// <summary>
		/// trayModel must not be null: DockingHubColumn, the last-item check on DataContext change
		/// and Thumb_DragDelta all dereference it unchecked.
		/// </summary>
		public LateralSegment(SegmentsTrayModel trayModel)
		{
			_trayModel = trayModel;
		}

		public int DockingHubColumn
		{
			get { return _trayModel.Index; }
		}

		public ToolBarItemModel[] OverflowItems
		{
			get { return GetValue(OverflowItemsProperty) as ToolBarItemModel[]; }
			set { SetValue(OverflowItemsProperty, value); }
		}

		protected override void OnInitialized(EventArgs e)
		{
			base.OnInitialized(e);

			// Loaded and Unloaded can fire more than once as the control enters and leaves the
			// tree; each Loaded re-subscribes what Unloaded detached.
			Loaded += LateralSegment_Loaded;
			Unloaded += LateralSegment_Unloaded;
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			_toolBarPanel = GetTemplateChild(PartToolBarPanelName) as ToolBarPanel;
			_overflowButton = GetTemplateChild(PartOverflowButtonName) as ToggleButton;
			_popup = GetTemplateChild(PartOverflowPopupName) as PopupEmbedded;
			_thumb = GetTemplateChild(PartThumbName) as Thumb;
			// Removing before adding keeps a repeated template application from attaching the
			// handlers twice; the template must contain PART_ToolBarThumb, since _thumb is used
			// unchecked.
			_thumb.DragDelta -= Thumb_DragDelta;
			_thumb.DragDelta += Thumb_DragDelta;
			_thumb.DragCompleted -= Thumb_DragCompleted;
			_thumb.DragCompleted += Thumb_DragCompleted;
			_thumb.DragStarted -= Thumb_DragStarted;
			_thumb.DragStarted += Thumb_DragStarted;
		}

		protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
		{
			base.OnPropertyChanged(e);
			if (e.Property == DataContextProperty)
			{
				// Any DataContext that is not a ToolBarSegmentModel leaves _segmentModel null, and
				// the next line then throws.
				_segmentModel = DataContext as ToolBarSegmentModel;
				if (_segmentModel.ExtendedDataStruct.IsDockedHeightHasValue)
				{
					// Only when a docked height was stored: the tray's last segment gets an
					// automatic height (NaN), while every other segment gets its stored height
					// back.
					if (_trayModel.Items.LastOrDefault() == _segmentModel)
					{
						Height = Double.NaN;
					}
					else
					{
						Height = _segmentModel.ExtendedDataStruct.DockedHeight;
					}
				}
			}
			else if (e.Property == BandProperty)
			{
				// Any change of Band undocks the segment into a roaming window instead of letting
				// it sit in another band.
				Undock();
			}
			else if (e.Property == BandIndexProperty)
			{
				// Only index changes made while this segment's thumb holds capture reach the tray
				// model; for example, dragging from index 2 to 0 calls Move(2, 0).
				if (Mouse.Captured == _thumb)
				{
					var tray = VisualTreeHelper.GetParent<SegmentsTray>(this);
					if (tray != null)
					{
						var trayModel = tray.DataContext as SegmentsTrayModel;
						trayModel.Move((int) e.OldValue, (int) e.NewValue);
					}
				}
			}
			else if (e.Property == HeightProperty && !_lockHeight)
			{
				// performance opt
				_lockHeight = true;
				// A set Height is turned into MaxHeight and then cleared, so Height = 120 leaves
				// MaxHeight 120 and Height unset; _lockHeight skips the nested change raised by
				// ClearValue.
				MaxHeight = Height;
				ClearValue(HeightProperty);
				_lockHeight = false;
			}
		}

		protected override void OnContextMenuOpening(ContextMenuEventArgs e)
		{
			base.OnContextMenuOpening(e);

			// Reset on every opening so RemoveCommand never acts on a button hit by an earlier
			// menu.
			_contextMenuTarget = null;
			// Check if we are hovering a ToolButton
			var target = VisualTreeHelper.GetParent<ToolButton>(e.OriginalSource as DependencyObject);
			if (target != null)
			{
				_contextMenuTarget = target;
			}

			var menuItems = new List<MenuItem>();
			// The model fills the list; the flag tells it whether a tool button was hit.
			_segmentModel.InflateContextMenuLateral(menuItems, target != null);

			if (menuItems.Count > 0)
			{
				Window.GetWindow(this).Focus();

				_contextMenuControl.ItemsSource = menuItems;
				ContextMenu = _contextMenuControl;

				// Test support
				if (ProductInfo.IsTestMode)
				{
					foreach (var menuItem in menuItems)
					{ // important: test names must NEVER change once they are published. Therefore it's very important to keep this test-id logic!
						// Each item's Uid is "MenuItem_" followed by the string form of its
						// command.
						menuItem.ItemUid = string.Format("MenuItem_{0}", menuItem.Command);
					}
				}
			}
			else
			{
				// With no items the menu is cleared, so no empty menu opens.
				ContextMenu = null;
			}
		}

		private void Undock()
		{
			// FeedbackDrag.Lock is shared state; while it is set, repeated calls (such as further
			// DragDelta events) return without effect.
			if (!FeedbackDrag.Lock)
			{
				try
				{
					FeedbackDrag.Lock = true;

					// Test support
					if (ProductInfo.IsTestMode)
					{
						FeedbackDrag.DragElement = _thumb;
					}

					// Capture is released from the thumb before the segment leaves the tray; the
					// roaming window takes it up at the end through IsCaptured.
					Mouse.Capture(null);

					// Create toolbar to display
					FrameworkElement toolbar = _segmentModel.ProvideRoamingControl();
					toolbar.DataContext = _segmentModel;

					var parent = VisualTreeHelper.GetParent<SegmentsTray>(this);
					var window = Window.GetWindow(parent) as IWindow;
					var data = new ToolBarDragData(_segmentModel.LayoutObjectID, window.WindowLayoutManager, false);

					// Remove this segment nicely
					var trayModel = parent.DataContext as SegmentsTrayModel;
					// With other segments left, only this one is removed and the last toolbar's
					// height is reset; removing the sole segment removes the whole tray from the
					// docking hub instead.
					if (trayModel.Items.Count > 1)
					{
						trayModel.Remove(_segmentModel);
						ToolBar toolbarRemoved = parent.ToolBars.LastOrDefault();
						parent.ResetToolBarHeight(toolbarRemoved);
					}
					else
					{
						var hub = VisualTreeHelper.GetParent<DockingHub>(parent);
						var hubModel = hub.DataContext as HubModel;
						hubModel.Remove(trayModel);
					}

					// Create roaming window
					var roaming = RoamingWindow.CreateExactlyAtCursor(window.WindowLayoutManager, toolbar, true);
					roaming.Show();

					// Setup dragging
					FeedbackDrag.RoamingWindow = roaming;
					FeedbackDrag.DragDropData = data;
					roaming.IsCaptured = true;
				}
				catch (Exception ex)
				{
					// Clean up
					FeedbackDrag.CloseRoamingWindow(null);
					FeedbackDrag.Reset();

					// Log error
					Logger.Instance.Log(TraceEventType.Error, string.Format(GuiElements.Properties.Internal.Error_ToolBar_UndockHubSegmentFailed, ex.Message));
				}
			}
		}

		private void ManageCmdHeaders()
		{
			if (_toolBarPanel == null) // Not within a toolbar (ex. design-time)
				return;
			if (_segmentModel == null) // Not in a dock in a win (ex. test, design-time )
				return;

			// Panel children are the items that fit, so item i overflows when i >= Children.Count;
			// for example, 5 items with 3 children mark items 3 and 4, which become OverflowItems.
			for (int i = 0; i < _segmentModel.Items.Count; i++)
			{
				_segmentModel.Items[i].IsHeaderVisible = i > (_toolBarPanel.Children.Count) - 1;
			}
			OverflowItems = _segmentModel.Items.Where(n => n.IsHeaderVisible).ToArray();
		}

		private void LateralSegment_Unloaded(object sender, RoutedEventArgs e)
		{
			// Only DragDelta is detached from the thumb; DragStarted and DragCompleted stay wired
			// from OnApplyTemplate.
			if (_thumb != null) _thumb.DragDelta -= Thumb_DragDelta;

			if (_contextMenuControl != null) _contextMenuControl.CommandExecuted -= ContextMenu_CommandExecuted;

			SizeChanged -= LateralSegment_SizeChanged;
			MaxWidthChanged -= LateralSegment_MaxWidthChanged;

			if (_commandExecuted != null) this.RemoveHandler(Property.CommandExecutedEvent, _commandExecuted);
			if (_popup != null)
			{
				_popup.MouseRightButtonDown -= Popup_MouseRightButtonDown;
				_popup.MouseRightButtonUp -= Popup_MouseRightButtonUp;
			}
		}

		private void LateralSegment_Loaded(object sender, RoutedEventArgs e)
		{
			// Once any segment has fixed the shared width, later segments simply adopt it.
			if (_maxWidth < Double.PositiveInfinity)
			{
				MaxWidth = _maxWidth;
			}
			else if (_toolBarPanel != null && _toolBarPanel.Children.Count > 0) // Static init global
			{
				// The first segment loaded with panel children sets the shared width to its
				// panel's width and notifies the segments already loaded.
				_maxWidth = MaxWidth = _toolBarPanel.ActualWidth;
				MaxWidthChanged?.Invoke(MaxWidth);
			}

			ManageCmdHeaders();

			if (_thumb != null)
			{
				_thumb.DragDelta -= Thumb_DragDelta;
				_thumb.DragDelta += Thumb_DragDelta;
			}

			// Context menu
			_contextMenuControl = new ContextMenuControl();
			ContextMenu = _contextMenuControl;
			_contextMenuControl.CommandExecuted += ContextMenu_CommandExecuted;

			SizeChanged += LateralSegment_SizeChanged;
			MaxWidthChanged += LateralSegment_MaxWidthChanged;

			// Manage command selected -> close menu
			_commandExecuted = LateralSegmentCommand_Executed;
			this.AddHandler(Property.CommandExecutedEvent, _commandExecuted);

			BindOnIconType();

			if (_popup != null)
			{
				_popup.MouseRightButtonDown += Popup_MouseRightButtonDown;
				_popup.MouseRightButtonUp += Popup_MouseRightButtonUp;
			}
		}

		private void Popup_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
		{
			// Right-button presses and releases inside the overflow popup are marked handled so
			// they do not bubble out of it.
			e.Handled = true;
		}

		private void Popup_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
		{
			e.Handled = true;
		}

		private void LateralSegment_MaxWidthChanged(double newMaxWidth)
		{
			// MaxWidth only ever shrinks here; a larger broadcast value is ignored.
			if (MaxWidth > newMaxWidth)
			{
				MaxWidth = newMaxWidth;
			}
		}

		private void LateralSegment_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			if (e.HeightChanged)
			{
				// Relies on OverflowItems having been set by the ManageCmdHeaders call in Loaded.
				var oldLength = OverflowItems.Length;
				ManageCmdHeaders();
				// The layout is marked dirty only when a thumb drag changes how many items
				// overflow.
				if (Mouse.Captured is Thumb && oldLength != OverflowItems.Length)
				{ // Manage proportional column width
					var window = Window.GetWindow(this) as IWindow;
					window.WindowLayoutManager.SetIsDirty();
				}
			}
		}

		private void Thumb_DragDelta(object sender, DragDeltaEventArgs e)
		{
			// With one segment or none left in the tray, any thumb movement undocks instead of
			// resizing.
			if (_trayModel.Items.Count <= 1)
			{
				Undock();
			}
		}

		/// <summary>
		/// Created at drag start only in customize mode; completed and pushed to UndoStack at drag
		/// end when the drag was a resize.
		/// </summary>
		private ToolBarSetLayoutOperation _sizeChangedUndoOperation;  
		
		private void Thumb_DragStarted(object sender, DragStartedEventArgs e)
		{
			var wnd = Window.GetWindow(this) as IWindow;
			// undo operation creation
			if (GuiElements.UICustomization.UICustomization.IsCustomizeMode)
			{
				_sizeChangedUndoOperation = new ToolBarSetLayoutOperation(wnd.WindowLayoutManager);
				// AddUndo records the layout as it is before the drag.
				_sizeChangedUndoOperation.AddUndo();
			}
		}


		private void Thumb_DragCompleted(object sender, DragCompletedEventArgs e)
		{
			var tray = VisualTreeHelper.GetParent<SegmentsTray>(this);
			if (tray != null)
			{ // Manage max height based on height in a dock
				// The tray stores the new docked heights after every drag, whether resize or
				// undock.
				tray.UpdateHeightExtendedData();
			}

			// Undock sets Lock (and, in test mode, DragElement), so both being clear means the
			// drag stayed a resize.
			if ((FeedbackDrag.DragElement == null) && (!FeedbackDrag.Lock))
			{ // have resized and it is not a drag
				if (_sizeChangedUndoOperation != null)
				{
					// undo operation completion
					_sizeChangedUndoOperation.AddRedo();
					UndoStack.Add(_sizeChangedUndoOperation);
				}
				
				_sizeChangedUndoOperation = null;
			}
		}

		private void LateralSegmentCommand_Executed(object sender, RoutedEventArgs e)
		{
			// Close otherwise don't see UI behind menu
			_overflowButton.IsChecked = false;

			if (GuiElements.UICustomization.UICustomization.IsCustomizeMode)
			{ // Prevent execution in UICustomize
				e.Handled = true;
			}
		}

		private void ContextMenu_CommandExecuted(CommandParams cmd)
		{
			var window = ((IWindow)Window.GetWindow(this)).WindowLayoutManager;
			// Customization and UI configuration commands go to UICustomization; all other
			// commands are read as ContextMenuCommandEnum values taken from WParam.
			if (string.CompareOrdinal(cmd.SParam, ApplicationCommands.UILayerCommands.CMUN_UI_CUSTOMIZATION) == 0 ||
				    string.CompareOrdinal(cmd.SParam, ApplicationCommands.UILayerCommands.CMUN_UI_CUSTOMIZE) == 0 ||
				    string.CompareOrdinal(cmd.SParam, ApplicationCommands.UILayerCommands.CMUN_SAVE_UI_CONFIGURATION) == 0 ||
				    string.CompareOrdinal(cmd.SParam, ApplicationCommands.UILayerCommands.CMUN_LOAD_UI_CONFIGURATION) == 0 ||
				    string.CompareOrdinal(cmd.SParam, ApplicationCommands.UILayerCommands.CMUN_RESET_UI_CONFIGURATION) == 0)
			{ // Dispatch command
				GuiElements.UICustomization.UICustomization.CommandExecuted(cmd, window);
				return;
			}

			// Values that match no case below are ignored.
			var cmdType = (ContextMenuCommandEnum)(int)cmd.WParam;
			switch (cmdType)
			{
				case ContextMenuCommandEnum.RemoveCommand:
				{
					if (_contextMenuTarget != null)
					{ // when hovering a toolbutton remove the command
						// Removes the hovered button's model, then reapplies the customized
						// toolbar to the window.
						_segmentModel.Remove(_contextMenuTarget?.DataContext);
						ResourcesManager.ApplyCustomizingToolBar(_segmentModel, window);
					}
					break;
				}
				case ContextMenuCommandEnum.RemoveToolBar:
				{ // Remove the entire toolbar
					// Store state for undo
					ToolBarSetModel set = window.CurrentDataContext.ToolBarTrayModel.ActiveSet;
					// The operation captures state before removal (AddUndo) and after it
					// (AddRedo), so the undo stack holds both.
					var removeOperation = new RemoveToolBarOperation(set.SetID, _segmentModel.LayoutObjectID, window);
					removeOperation.AddUndo();

					// Remove toolbar
					ResourcesManager.Customizing_RemoveToolBar(set.SetID, _segmentModel.LayoutObjectID, window);
					window.SetIsDirty();
					ResourcesManager.UpdateUI();

					// Add undo command to undo stack
					removeOperation.AddRedo();
					UndoStack.Add(removeOperation);
					break;
				}
				case ContextMenuCommandEnum.RenameToolBar:
				{ // Rename this toolbar
					ShowToolBarRenameDlg();
					break;
				}
			}
		}

		private void ShowToolBarRenameDlg()
		{
			var window = ((IWindow) Window.GetWindow(this)).WindowLayoutManager;
			// Opens the rename dialog as a roaming window near the cursor, owned by the chrome
			// window.
			var dlg = RoamingWindow.CreateNearCursor(window, new ToolBarRenameDlg(_segmentModel.LayoutObjectID), true) as Window;
			dlg.Owner = window.ChromeWnd;
			dlg.Show();
		}

		private void BindOnIconType()
		{
			var wnd = Window.GetWindow(this);
			if (wnd != null)
			{
				// IsMonochrome follows the ShrinkableTray found in this window; no binding is made
				// while the segment has no window.
				var st = (VisualTreeHelper.GetChild<ShrinkableTray>(wnd));

				Binding iconSizeBinding = new Binding();
				iconSizeBinding.Source = st;
				iconSizeBinding.Path = new PropertyPath(ShrinkableTray.IsMonochromeProperty);
				SetBinding(ShrinkableTray.IsMonochromeProperty, iconSizeBinding);
			}
		}

		#region Test support
		/// <summary>
		/// Prepares lateral segment for drag and drop operation
		/// </summary>
		public void PrepareTestDragDropData()
		{
			Undock();
		}

		/// <summary>
		/// Steers the mouse from last target point to current point
		/// </summary>
		public void DragMoving(Point movingPoint)
		{
			// Not required for ToolBar
		}

		/// <summary>
		/// Does changes to drop target just before drop operation is executed
		/// </summary>
		public void PreDrop(Point dropPoint)
		{
			// Not required for ToolBar
		}
		#endregion
	}
}
