/*
 * Base for tool bar segments: an ItemsControl that follows its ToolBarSegmentModel through
 * DataContext, finds its ShrinkableTray on load, and can be torn out of the tray into a roaming
 * window for dragging. Loaded and Unloaded work as a pair, adding the command routed-event
 * handlers while the segment is in the tree and removing them when it leaves. Title and IconSymbol
 * are inheritable attached properties, so a value set on a segment is seen by the elements inside
 * it.
 */
using System.Windows;
using System.Windows.Controls;
using GuiElements.Common;
using GuiElements.LayoutManager;
using GuiElements.ToolBarTray.Model;
using GuiUtils;

namespace GuiElements.ToolBarTray
{
	public abstract class BaseSegment : ItemsControl, IUndockable
	{
		public static readonly DependencyProperty TitleProperty;
		public static readonly DependencyProperty IconSymbolProperty;

		protected ToolBarSegmentModel _segmentModel;
		protected ShrinkableTray _tray;
		private RoutedEventHandler _commandExecuted;
		private RoutedEventHandler _commandCanExecute;

		static BaseSegment()
		{
			// Inherits makes a Title set on an ancestor visible to every descendant with no value
			// of its own; the default is an empty string.
			TitleProperty = DependencyProperty.RegisterAttached(
				"Title",
				typeof(string),
				typeof(ShrinkableSegment),
				new FrameworkPropertyMetadata(
					string.Empty,
					FrameworkPropertyMetadataOptions.Inherits));

			// Inherits the same way as Title, but the default is null, so an element with no icon
			// set above it reads null.
			IconSymbolProperty = DependencyProperty.RegisterAttached(
				"IconSymbol",
				typeof(string),
				typeof(ShrinkableSegment),
				new FrameworkPropertyMetadata(
					null,
					FrameworkPropertyMetadataOptions.Inherits));
		}

		protected BaseSegment()
		{
			Loaded += BaseSegment_Loaded;
			Unloaded += BaseSegment_Unloaded;
		}

		public virtual void Undock()
		{
			// FeedbackDrag.Lock stops a second undock while one is running; the flag is set before
			// any other step, so a call that comes in during the steps below returns at once.
			if (FeedbackDrag.Lock)
			{
				return;
			}

			FeedbackDrag.Lock = true;

			try
			{
				var contextMenuHost = Window.GetWindow(this) as IWindow;
				var dragDropData = new ToolBarDragData(_segmentModel.LayoutObjectID, contextMenuHost.WindowLayoutManager, false);
				// The tray removes the segment model and returns the roaming window that now holds
				// it; the window is marked captured only after the drag state is stored in
				// FeedbackDrag.
				var roamingWindow = _tray.RemoveSegment(_segmentModel);
				FeedbackDrag.RoamingWindow = roamingWindow;
				FeedbackDrag.DragDropData = dragDropData;
				roamingWindow.IsCaptured = true;
			}
			catch (System.Exception)
			{
				// On any failure the partly built drag state is dropped: any roaming window is
				// closed and FeedbackDrag is reset before the exception is rethrown.
				FeedbackDrag.CloseRoamingWindow(null);
				FeedbackDrag.Reset();
				throw;
			}
		}

		#region Methods protected

		protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
		{
			base.OnPropertyChanged(e);

			if (e.Property == DataContextProperty)
			{
				// Kept in step with DataContext; it is null whenever the new DataContext is not a
				// ToolBarSegmentModel.
				_segmentModel = DataContext as ToolBarSegmentModel;
			}
		}

		/// <summary>
		/// Empty hook for Property.CommandExecutedEvent, attached on load; derived classes can
		/// override it, and Command_CanExecute works the same way for the can-execute event.
		/// </summary>
		protected virtual void Command_Executed(object sender, RoutedEventArgs e)
		{
		}

		protected virtual void Command_CanExecute(object sender, RoutedEventArgs e)
		{
		}
		#endregion

		#region Event handlers

		private void BaseSegment_Unloaded(object sender, RoutedEventArgs e)
		{
			// Отказываемся от подписки на внешние события управления,
			// для предотвращения утечки памяти.
			if (_commandExecuted != null)
			{
				// The same delegate instances stored on load are removed, so RemoveHandler matches
				// the handlers that were added.
				RemoveHandler(Property.CommandExecutedEvent, _commandExecuted);
			}

			if (_commandCanExecute != null)
			{
				RemoveHandler(Property.CommandCanExecuteEvent, _commandCanExecute);
			}
		}

		private void BaseSegment_Loaded(object sender, RoutedEventArgs e)
		{
			// Clears any local MinHeight so the value comes from styles or defaults again.
			ClearValue(MinHeightProperty);

			if (_tray == null)
			{
				// Looked up only while unset, so later loads reuse the tray found the first time.
				_tray = VisualTreeHelper.GetParent<ShrinkableTray>(this);
			}

			// Подписываемся на внешние события управления.
			_commandExecuted = Command_Executed;
			// The delegates are stored in fields so Unloaded can remove these exact handlers; a
			// segment that is unloaded and loaded again therefore ends up with one subscription
			// per event.
			AddHandler(Property.CommandExecutedEvent, _commandExecuted);
			_commandCanExecute = Command_CanExecute;
			AddHandler(Property.CommandCanExecuteEvent, _commandCanExecute);
		}
		#endregion

		#region Attached properties

		public static string GetTitle(DependencyObject target)
		{
			return (string)target.GetValue(TitleProperty);
		}

		public static void SetTitle(DependencyObject target, string value)
		{
			target.SetValue(TitleProperty, value);
		}

		public static string GetIconSymbol(DependencyObject target)
		{
			return (string)target.GetValue(IconSymbolProperty);
		}

		public static void SetIconSymbol(DependencyObject target, string value)
		{
			target.SetValue(IconSymbolProperty, value);
		}
		#endregion
	}
}
