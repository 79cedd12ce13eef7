/*
 * Serves as the WPF tab header for one open document. It watches the Document in its DataContext
 * and turns clicks, middle clicks and context-menu choices into bubbling routed events that carry
 * the document's ContextId. Ancestors that listen for those events do the closing, switching and
 * window work. Mouse handlers are attached on Loaded and detached on Unloaded, while the Document
 * subscription follows DataContext changes. Hovering starts a timer whose tick raises
 * MouseOverTabItem so the parent DocTabPanel can show a preview. Undock turns the tab into a
 * floating RoamingTab at the cursor and removes the document from the panel's DocumentsModel.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Threading;
using GuiElements.ApplicationCommands;
using GuiElements.ApplicationModels;
using GuiElements.Common;
using GuiUtils;
using GuiUtils.Debug;

namespace GuiElements.DocumentTabControl
{
	/// <summary> Логика взаимодействия для DocTabItem.xaml
	/// </summary>
	public partial class DocTabItem : IUndockable
	{
		/// <summary>
		/// Backs IsSubstitute; it is registered without metadata or a change callback, so setting
		/// it only stores the value and nothing in this class reacts to it.
		/// </summary>
		internal static readonly DependencyProperty IsSubstituteProperty =
			DependencyProperty.Register("IsSubstitute", typeof (bool), typeof (DocTabItem));

		/// <summary>
		/// Hover delay for the preview: TabItem_MouseEnter attaches RaiseMouseOverTabItem and
		/// starts it, TabItem_MouseLeave stops and detaches it, and the tick handler stops it so
		/// the event fires once per hover.
		/// </summary>
		private readonly DispatcherTimer _timer = new DispatcherTimer();

		/// <summary> Событие, сообщающее о том, что изменилась активная вкладка документа.
		/// </summary>
		public static RoutedEvent SelTabChangedEvent;

		/// <summary> Событие, сообщающее о том, что нужно закрыть вкладку документа.
		/// </summary>
		public static RoutedEvent TabCloseEvent;

		/// <summary> Событие, сообщающее о том, что нужно создать новую вкладку документа.
		/// </summary>
		public static RoutedEvent NewTabForThisDocEvent;

		/// <summary> Событие, сообщающее о том, что указатель мыши находится над вкладкой документа.
		/// </summary>
		public static RoutedEvent MouseOverTabItemEvent;

		/// <summary> Событие, сообщающее о том, что нужно закрыть операционное окно документов.
		/// </summary>
		public static RoutedEvent AllTabCloseEvent;

		/// <summary> Событие, сообщающее о том, закрыть остальные окна операционного вида, не являющиеся текущим, кроме запрещенных окон.
		/// </summary>
		public static RoutedEvent CloseOthersDocumentWindowEvent;

		/// <summary>
		/// Position inside this tab of the last left-button press, passed by Undock to
		/// RoamingTab.CreateInCoordinates; it stays at (0,0) if no left press has happened yet.
		/// </summary>
		private Point _clickPoint;

		/// <summary>
		/// Document currently in DataContext; OnPropertyChanged moves the PropertyChanged
		/// subscription whenever the DataContext changes, so only one model is listened to at a
		/// time.
		/// </summary>
		private Document _documentModel;
		/// <summary>
		/// Ancestor panel looked up on Loaded; it is null before the first load, which is why
		/// DocumentModel_PropertyChanged checks it.
		/// </summary>
		private DocTabPanel _docTabPanel;

		/// <summary>
		/// Registers all six routed events with Bubble strategy, so a handler on any ancestor, such
		/// as the panel or the window, receives them from this tab.
		/// </summary>
		static DocTabItem()
		{
			AllTabCloseEvent = EventManager.RegisterRoutedEvent("AllTabClose",
				RoutingStrategy.Bubble, typeof (RoutedEventHandler),
				typeof (DocTabItem));
			MouseOverTabItemEvent =
				EventManager.RegisterRoutedEvent("MouseOverTabItem", RoutingStrategy.Bubble,
					typeof (RoutedEventHandler), typeof (DocTabItem));
			SelTabChangedEvent =
				EventManager.RegisterRoutedEvent("SelTabChanged", RoutingStrategy.Bubble, typeof (RoutedEventHandler),
					typeof (DocTabItem));
			TabCloseEvent = EventManager.RegisterRoutedEvent("TabClose", RoutingStrategy.Bubble,
				typeof (RoutedEventHandler), typeof (DocTabItem));
			NewTabForThisDocEvent =
				EventManager.RegisterRoutedEvent("NewTabForThisDoc", RoutingStrategy.Bubble,
					typeof (RoutedEventHandler), typeof (DocTabItem));
			CloseOthersDocumentWindowEvent =
				EventManager.RegisterRoutedEvent("CloseOthersDocumentWindow", RoutingStrategy.Bubble,
					typeof (RoutedEventHandler), typeof (DocTabItem));
		}

		public DocTabItem()
		{
			InitializeComponent();
			Loaded += DocTabItem_Loaded;
			Unloaded += DocTabItem_Unloaded;
		}

		public void Undock()
		{
			// FeedbackDrag.Lock is shared drag state; while it is set, a second Undock returns
			// without doing anything.
			if (FeedbackDrag.Lock)
				return;

			try
			{
				// The lock is taken before any work; the catch block clears it on failure, while
				// on success it stays set here.
				FeedbackDrag.Lock = true;
				WinAPI.POINT tmp;
				WinAPI.GetCursorPos(out tmp);
				// GetCursorPos returns physical screen pixels, and ScaleToLogical converts them to
				// WPF device-independent units before the floating tab is positioned.
				Point point = DPIAwareness.ScaleToLogical(new Point(tmp.X, tmp.Y));
				var parent = Window.GetWindow(this) as IWindow;

				// DraggedTab records the source window, the panel and the document's index, which
				// must be read before the Remove below takes the document out of the model. The
				// window is placed 10 units up and left of the cursor: a cursor at (500,300) gives
				// (490,290).
				var roamingTab =
					RoamingTab.CreateInCoordinates(parent.WindowLayoutManager,
						new DraggedTab(Window.GetWindow(this), _docTabPanel,
							((DocumentsModel) _docTabPanel.DataContext).IndexOf((Document) DataContext))
						{DataContext = DataContext}, new Point(point.X - 10, point.Y - 10), _clickPoint);

				roamingTab.Show();
				FeedbackDrag.RoamingWindow = roamingTab;
				roamingTab.IsTabCaptured = true;
				var docWindowModel = (DocumentsModel) _docTabPanel.DataContext;
				var doc = (Document) DataContext;
				// The document is removed by ContextId only after the floating tab is shown,
				// registered and captured; ResetDisplayNames then recomputes display names for it.
				docWindowModel.Remove(doc.ContextId);
				DocumentsModel.ResetDisplayNames(doc);
			}
			catch (Exception e)
			{
				// Any failure resets the shared drag state so later undocks are not blocked, then
				// logs the message and returns.
				FeedbackDrag.RoamingWindow = null;
				FeedbackDrag.Lock = false;
				Logger.Instance.Log(
					System.Diagnostics.TraceEventType.Error,
					string.Format(Properties.Internal.Error_Tree_UndockTabFailed, e.Message));
				return;
			}
		}

		protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
		{
			base.OnPropertyChanged(e);
			// Only DataContext changes matter; a DataContext that is not a Document leaves
			// _documentModel null and unsubscribed.
			if (e.Property == FrameworkElement.DataContextProperty)
			{
				if (_documentModel != null)
				{
					_documentModel.PropertyChanged -= DocumentModel_PropertyChanged;
				}

				_documentModel = DataContext as Document;
				if (_documentModel != null)
				{
					_documentModel.PropertyChanged += DocumentModel_PropertyChanged;
				}
			}
		}

		private void DocumentModel_PropertyChanged(object sender,
			System.ComponentModel.PropertyChangedEventArgs e)
		{
			// Reacts only when the Active property becomes true. It then hides the panel's preview
			// and calls ManageSubstitutes(false) on the panel's Scroll.
			if (string.CompareOrdinal(e.PropertyName, "Active") == 0 && _documentModel.Active && _docTabPanel != null)
			{
				_docTabPanel.HidePreview();
				_docTabPanel.Scroll.ManageSubstitutes(false);
			}
		}

		private void DocTabItem_Unloaded(object sender, RoutedEventArgs e)
		{
			if (_documentModel != null)
			{
				_documentModel.PropertyChanged -= DocumentModel_PropertyChanged;
			}

			MouseEnter -= TabItem_MouseEnter;
			MouseLeave -= TabItem_MouseLeave;
			MouseRightButtonDown -= DocTabItem_MouseRightButtonDown;
			MouseLeftButtonUp -= DocTabItem_Clicked;
			MouseEnter -= TabItem_MouseEnter;
			MouseLeave -= TabItem_MouseLeave;
			MouseRightButtonDown -= DocTabItem_MouseRightButtonDown;
		}

		/// <summary>
		/// Re-attaches the mouse handlers each time the tab is loaded, because Unloaded detaches
		/// them.
		/// </summary>
		private void DocTabItem_Loaded(object sender, RoutedEventArgs e)
		{
			MouseLeftButtonUp += DocTabItem_Clicked;
			MouseRightButtonDown += DocTabItem_MouseRightButtonDown;
			MouseEnter += TabItem_MouseEnter;
			MouseLeave += TabItem_MouseLeave;

			if (_documentModel != null)
			{
				// Removing before adding guarantees exactly one subscription, whether or not
				// OnPropertyChanged already attached it.
				_documentModel.PropertyChanged -= DocumentModel_PropertyChanged;
				_documentModel.PropertyChanged += DocumentModel_PropertyChanged;
			}

			// Starts with an empty item collection; OnContextMenuOpening fills it each time the
			// menu opens.
			var contextMenu = new UIControls.ContextMenuControl();
			contextMenu.ItemsSource = new ObservableItemsCollection<Common.Models.MenuItem>();
			contextMenu.CommandExecuted += DocTabItem_ContextMenuCommandExecuted;
			ContextMenu = contextMenu;
			_docTabPanel = VisualTreeHelper.GetParent<DocTabPanel>(this);
		}

		protected override void OnMouseDown(MouseButtonEventArgs e)
		{
			base.OnMouseDown(e);
			// A middle click closes the tab. The synthetic MouseLeave that follows makes
			// TabItem_MouseLeave stop the timer and hide the preview even though the pointer has
			// not left.
			if (e.ChangedButton == MouseButton.Middle && e.MiddleButton == MouseButtonState.Pressed)
			{
				RaiseEvent(new DocumentRoutedEventArgs(TabCloseEvent, _documentModel.ContextId));
				RaiseEvent(new MouseEventArgs(Mouse.PrimaryDevice, Environment.TickCount)
				{
					RoutedEvent = UIElement.MouseLeaveEvent
				});
				return;
			}
			if (e.ChangedButton != MouseButton.Left)
			{
				return;
			}
			_clickPoint = e.GetPosition(this);
		}

		/// <summary>
		/// Rebuilds the menu on every opening: Close, CloseAll, a separator and the
		/// move-to-new-window item. The folder and path items are added only when PathName names an
		/// existing file. Each item's WParam is the code read by
		/// DocTabItem_ContextMenuCommandExecuted.
		/// </summary>
		protected override void OnContextMenuOpening(ContextMenuEventArgs e)
		{
			base.OnContextMenuOpening(e);
			var items = (ContextMenu as UIControls.ContextMenuControl).ItemsSource as ObservableItemsCollection<Common.Models.MenuItem>;
			items.Clear();
			items.Add(new Common.Models.MenuItem
			{
				Text = Localization.Provider.Utils.LocText(Properties.Resources.String_Close),
				Command =
					new Commands.WpfCommandParams((uint) UILayerCommands.DocumentTabItemCommands.Close,
						0, UILayerCommands.CMUN_DOCUMENT_TAB)
			});
			items.Add(new Common.Models.MenuItem
			{
				Text = Localization.Provider.Utils.LocText(Properties.Resources.String_CloseAll),
				Command =
					new Commands.WpfCommandParams((uint) UILayerCommands.DocumentTabItemCommands.CloseAll,
						0, UILayerCommands.CMUN_DOCUMENT_TAB)
			});
			items.Add(new Common.Models.Separator());
			// The move-to-new-window caption is one of two localized strings, chosen by
			// GuiSettings.ProductInfo.IsViewerVersion.
			string MenuStr = GuiSettings.ProductInfo.IsViewerVersion
				? Localization.Provider.Utils.LocText(Properties.Resources.Menu_MoveToNewViewerWindow)
				: Localization.Provider.Utils.LocText(Properties.Resources.Menu_MoveToNewBraverioWindow);
			items.Add(new Common.Models.MenuItem
			{
				Text = MenuStr,
				Command =
					new Commands.WpfCommandParams(
						(uint) UILayerCommands.DocumentTabItemCommands.MoveToNewWin, 0,
						UILayerCommands.CMUN_DOCUMENT_TAB)
			});
			if (_documentModel != null && System.IO.File.Exists(_documentModel.PathName))
			{
				items.Add(new Common.Models.Separator());
				items.Add(new Common.Models.MenuItem
				{
					Text = Localization.Provider.Utils.LocText(Properties.Resources.String_OpenFolderWithFile),
					Command =
						new Commands.WpfCommandParams(
							(uint) UILayerCommands.DocumentTabItemCommands.OpenFolderWithFile, 0,
							UILayerCommands.CMUN_DOCUMENT_TAB)
				});
				items.Add(new Common.Models.MenuItem
				{
					Text = Localization.Provider.Utils.LocText(Properties.Resources.String_CopyFullPath),
					Command =
						new Commands.WpfCommandParams(
							(uint) UILayerCommands.DocumentTabItemCommands.CopyFullPath, 0,
							UILayerCommands.CMUN_DOCUMENT_TAB)
				});
			}
			Window.GetWindow(this).Focus();
			// In test mode each item gets an ItemUid built from its command's string form.
			if (GuiSettings.ProductInfo.IsTestMode)
				foreach (Common.Models.MenuItem item in items)
					item.ItemUid = $"TabContextMenu_{item.Command}";
		}

		/// <summary>
		/// Does the same as a middle click, and also clears the panel's IsEntered so the next hover
		/// waits for the timer again.
		/// </summary>
		private void _Close_Click(object sender, RoutedEventArgs e)
		{
			RaiseEvent(new DocumentRoutedEventArgs(TabCloseEvent, _documentModel.ContextId));
			RaiseEvent(new MouseEventArgs(Mouse.PrimaryDevice, Environment.TickCount)
			{
				RoutedEvent = UIElement.MouseLeaveEvent
			});
			var panel = VisualTreeHelper.GetParent<DocTabPanel>(this);
			if (panel != null)
				panel.IsEntered = false;
		}

		private void TabItem_MouseEnter(object sender, RoutedEventArgs e)
		{
			var panel = VisualTreeHelper.GetParent<DocTabPanel>(this);

			// Nothing restarts if the preview is already open for this tab. If the pointer is
			// coming from another tab (IsEntered true), the event is raised at once. Otherwise it
			// waits ShowPreviewTimeout, so the first hover is delayed and moving between tabs is
			// not.
			if (!panel.IsEntered || !panel.Preview.IsOpen || this != panel.Preview.PlacementTarget)
			{
				panel.HidePreview();
				if (panel.IsEntered)
					RaiseEvent(new RoutedEventArgs(MouseOverTabItemEvent));
				else
				{
					_timer.Tick += RaiseMouseOverTabItem;
					// The application resources must hold ShowPreviewTimeout as a TimeSpan; the
					// unboxing cast throws if the key is missing.
					_timer.Interval = (TimeSpan) Application.Current.Resources["ShowPreviewTimeout"];
					_timer.Start();
				}
			}
			panel.IsEntered = true;
		}

		/// <summary>
		/// Detaching the tick here keeps each hover to one attached handler.
		/// </summary>
		private void TabItem_MouseLeave(object sender, RoutedEventArgs e)
		{
			_timer.Stop();
			_timer.Tick -= RaiseMouseOverTabItem;

			var panel = VisualTreeHelper.GetParent<DocTabPanel>(this);
			if (panel != null)
			{
				panel.HidePreview();
				// IsEntered stays true while the pointer is over some tab item, which lets the
				// next tab's MouseEnter show its preview without delay.
				if (!panel.IsMouseOverSmthTabItem)
					panel.IsEntered = false;
			}
		}

		private void RaiseMouseOverTabItem(object sender, EventArgs e)
		{
			RaiseEvent(new RoutedEventArgs(MouseOverTabItemEvent));
			// Stopping after raising makes the timer one-shot per hover.
			_timer.Stop();
		}

		/// <summary> Щелчок по вкладке документа.
		/// <para> Переключение активного документа на тот, по вкладке которого был сделан щелчок.</para>
		/// </summary>
		/// <param name="sender"> Отправитель.</param>
		/// <param name="e"> Аргументы события.</param>
		private void DocTabItem_Clicked(object sender, MouseButtonEventArgs e)
		{
			// Only an inactive tab raises SelTabChanged; clicking the active tab does nothing.
			if (!_documentModel.Active)
				RaiseEvent(new DocumentRoutedEventArgs(SelTabChangedEvent, _documentModel.ContextId));
		}

		/// <summary> Щелчок правой кнопкой по вкладке документа.
		/// </summary>
		/// <param name="sender"> Отправитель.</param>
		/// <param name="e"> Аргументы события.</param>
		private void DocTabItem_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
		{
			// Marking the press handled stops it from bubbling to ancestors.
			e.Handled = true;
		}

		/// <summary> Реакция контекстного меню на результат выбора команды пользователем.
		/// <para> Проверяется каждый код команды (Close/NewTabForThisDoc и т.п.)</para>
		/// <para> Для каждой команды вызывается соответствующее событие.</para>
		/// </summary>
		/// <param name="param">Параметры команды</param>
		private void DocTabItem_ContextMenuCommandExecuted(Commands.CommandParams param)
		{
			// Close, CloseAll, NewDocWindow and CloseOthersDocumentWindow raise events for
			// ancestors to act on. MoveToNewWin, OpenFolderWithFile and CopyFullPath act directly.
			// Codes that match no case are ignored.
			switch (param.WParam)
			{
				case (int) UILayerCommands.DocumentTabItemCommands.Close:
					RaiseEvent(new DocumentRoutedEventArgs(TabCloseEvent, _documentModel.ContextId));
					break;
				case (int) UILayerCommands.DocumentTabItemCommands.CloseAll:
					RaiseEvent(new RoutedEventArgs(AllTabCloseEvent));
					break;
				case (int) UILayerCommands.DocumentTabItemCommands.NewDocWindow:
					RaiseEvent(new DocumentRoutedEventArgs(NewTabForThisDocEvent,
						_documentModel.ContextId));
					break;
				case (int) UILayerCommands.DocumentTabItemCommands.MoveToNewWin:
					var newDoc = new OpenExternalWindowCommand();
					newDoc.Execute(Window.GetWindow(this), _documentModel.ContextId, false, -1, -1, -1, -1);
					break;
				case (int) UILayerCommands.DocumentTabItemCommands.OpenFolderWithFile:
					// The explorer /select switch opens the containing folder with the file
					// highlighted; the quotes keep paths with spaces as one argument.
					System.Diagnostics.Process.Start("explorer.exe",
						"/select, \"" + _documentModel.PathName + "\"");
					break;
				case (int) UILayerCommands.DocumentTabItemCommands.CopyFullPath:
					ClipboardUtils.SetDataObject(_documentModel.PathName, true);
					break;
				case (int) UILayerCommands.DocumentTabItemCommands.CloseOthersDocumentWindow:
					RaiseEvent(new DocumentRoutedEventArgs(CloseOthersDocumentWindowEvent,
						_documentModel.ContextId));
					break;
			}
		}

		internal bool IsSubstitute
		{
			get { return (bool) GetValue(IsSubstituteProperty); }
			set { SetValue(IsSubstituteProperty, value); }
		}
	}
}
