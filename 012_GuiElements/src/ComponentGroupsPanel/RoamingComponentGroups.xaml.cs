/*
 * Hosts a component-groups panel in a roaming window. It binds a menu to items from the groups
 * control's data context, updates menu item view models when menu commands run, and starts a
 * window drag from a drag widget. The routed command handler and the mouse handler are attached on
 * Loaded and detached on Unloaded, so each load adds them once.
 */
using GuiElements.Properties;
using GuiElements.Common;
using GuiElements.Common.Models;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MenuItem = System.Windows.Controls.MenuItem;
using GuiElements.Commands;
using GuiElements.GuiSettings;

namespace GuiElements.ComponentGroupsPanel
{
	internal partial class RoamingComponentGroups
	{	
		/// <summary>
		/// The same delegate instance is kept so that RemoveHandler on unload matches the one
		/// passed to AddHandler.
		/// </summary>
		private RoutedEventHandler _commandExecutedHandler;

		public RoamingComponentGroups()
		{
			InitializeComponent();
			Loaded += RoamingComponentGroups_Loaded;
			Unloaded += RoamingComponentGroups_Unloaded;
		}

		private void RoamingComponentGroups_Unloaded(object sender, RoutedEventArgs e)
		{
			if (_commandExecutedHandler != null)
				RemoveHandler(GuiElements.Property.CommandExecutedEvent, _commandExecutedHandler);
			dragWidget.MouseLeftButtonDown -= DragWidget_MouseLeftButtonDown;
		}

		private void RoamingComponentGroups_Loaded(object sender, RoutedEventArgs e)
		{
			var provider = _groupsControl.DataContext as IMenuProvider;
			if (provider != null)
			{
				// When the data context is not an IMenuProvider, the menu keeps whatever data
				// context it already has.
				_menu.DataContext = provider.MenuItems;
			}
			dragWidget.MouseLeftButtonDown += DragWidget_MouseLeftButtonDown;
			_commandExecutedHandler = CommandExecuted;
			AddHandler(GuiElements.Property.CommandExecutedEvent, _commandExecutedHandler);
		}

		private void CommandExecuted(object sender, RoutedEventArgs e)
		{
			var button = e.OriginalSource as MenuItem;
			if (button != null)
			{
				// Commands targeted at wpf are marked handled so the event stops here; any other
				// command keeps routing after the view model is updated below.
				if ((button.GetValue(GuiElements.Property.CommandProperty) as CommandParams).MessageTargetType == MessageTargetEnum.wpf)
				{
					e.Handled = true; // do not handle the RoutedEvent further, it is handled in WPF domain
				}

				var viewModel = button.DataContext as GuiElements.Common.Models.MenuItem;
				// Checkable items flip their checked state and leave the popup open; any other
				// style records the click and closes the popup by unchecking its toggle button.
				if (viewModel.CheckStyle == MenuItemStyleEnum.Checkable)
				{
					viewModel.IsChecked = !viewModel.IsChecked;
				}
				else
				{
					viewModel.IsClicked = true;
					_popupButton.IsChecked = false;
				}
			}
		}

		private void DragWidget_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// Lock is shared static state in FeedbackDrag; while it is set, a press does nothing,
			// and this method never clears it.
			if (!FeedbackDrag.Lock)
			{
				var parent = Window.GetWindow(this) as RoamingWindow;
				// Only a window that is not already captured starts a drag: it is stored in
				// FeedbackDrag, marked captured and the lock is taken.
				if (!parent.IsCaptured)
				{
					FeedbackDrag.RoamingWindow = parent;
					parent.IsCaptured = true;
					FeedbackDrag.Lock = true;
					if (ProductInfo.IsTestMode)
						FeedbackDrag.DragElement = dragWidget;
				}
			}
		}
	}
}
