/*
 * Hosts a parameter list in a panel that has a drag handle and a close button. On load, it gives
 * the embedded parameter list the model's ParameterListModel as its data context and hides the
 * list's splitter, extra buttons and fixed header width. It also listens for CommandExecutedEvent,
 * so that command parameters passing through the panel are marked as aimed at enumerating objects.
 * Unloading removes only the drag handler.
 */
namespace GuiElements.Common
{
	using System.Windows;
	using System.Windows.Controls;
	using GuiElements.Commands;
	using GuiElements.Panels.ParameterControls;

	/// <summary>
	/// Панель нумерации объектов.
	/// </summary>
	internal partial class EnumeratingObjectsControl : UserControl
	{
		private RoutedEventHandler _commandExecutedHandler;

		public EnumeratingObjectsControl()
		{
			this.InitializeComponent();
			this.Loaded += this.EnumeratingObjectsPanel_Loaded;
			this.Unloaded += this.EnumeratingObjectsPanel_Unloaded;
		}

		private void EnumeratingObjectsPanel_Unloaded(object sender, RoutedEventArgs e)
		{
			this.dragWidget.MouseLeftButtonDown -= this.DragWidget_MouseLeftButtonDown;
		}

		private void EnumeratingObjectsPanel_Loaded(object sender, RoutedEventArgs e)
		{
			this.dragWidget.MouseLeftButtonDown += this.DragWidget_MouseLeftButtonDown;
			// The control's DataContext must already be an EnumeratingObjectsModel when it loads,
			// or this cast throws.
			this.ParamListControl.DataContext = ((EnumeratingObjectsModel)this.DataContext).ParameterListModel;

			var paramListControl = this.ParamListControl;
			paramListControl.GridSplitter.Visibility = Visibility.Collapsed;
			paramListControl.AdditionalButtonsPlaceholder.Visibility = Visibility.Collapsed;
			paramListControl.HeaderColumnDefinition.Width = new GridLength(0, GridUnitType.Auto);

			this._commandExecutedHandler = this.CommandExecuted;
			this.AddHandler(Property.CommandExecutedEvent, this._commandExecutedHandler);
		}

		private void DragWidget_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			// A drag starts only when the shared FeedbackDrag lock is free and the hosting
			// RoamingWindow is not already captured. It then records that window and takes the
			// lock.
			if (!FeedbackDrag.Lock)
			{
				var roamingWindow = Window.GetWindow(this) as RoamingWindow;
				if (!roamingWindow.IsCaptured)
				{
					FeedbackDrag.RoamingWindow = roamingWindow;
					roamingWindow.IsCaptured = true;
					FeedbackDrag.Lock = true;
				}
			}
		}

		private void ButtonClose_OnClick(object sender, RoutedEventArgs e)
		{
			// The close request is raised on this control, so the CommandExecuted handler
			// registered on load also sees it and tags its parameters.
			this.RaiseEvent(
				new RoutedEventArgs(
					Property.CommandExecutedEvent,
					new ProcessCommandParams(ProcessMessages.NEW_VALUE, 8119u, (long)0)));
		}

		private void CommandExecuted(object sender, RoutedEventArgs e)
		{
			// Only non-visual sources are treated as command parameters. Events whose source is an
			// element in the tree are left unchanged.
			if (!(e.OriginalSource is DependencyObject))
			{
				var commandParameter = (CommandParams)e.OriginalSource;
				commandParameter.MessageTargetType = MessageTargetEnum.enumeratingObjects;
			}
		}
	}
}
