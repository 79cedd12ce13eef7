using GuiElements.Common.Models;
using GuiElements.Common.Types;
using GuiUtils;
using System.Windows;
using System.Windows.Data;

namespace GuiElements.DocumentTree
{
	/// <summary>
	/// Projection switch of a layers (or regular) tree row. The owning item fills the states into
	/// the ModeSelectorModel data context and binds SelectedValue to the node's ProjectionMode; a
	/// change is reported to the host as ProjectionChanged with the row's node.
	/// </summary>
	internal class ProjectionSelector : ModeSelectorButton
	{
		private const uint PROJECTION_ON = 2u;
		private const uint PROJECTION_OFF = 3u;

		public static readonly RoutedEvent ProjectionChangedEvent =
			EventManager.RegisterRoutedEvent(nameof(ProjectionChanged), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ProjectionSelector));

		public ProjectionSelector()
		{
			this.model = new ModeSelectorModel();
			this.DataContext = this.model;
		}

		public event RoutedEventHandler ProjectionChanged
		{
			add { this.AddHandler(ProjectionChangedEvent, value); }
			remove { this.RemoveHandler(ProjectionChangedEvent, value); }
		}

		/// <summary>
		/// A short click switches projection on and off; in any other state the choice is offered
		/// in the popup.
		/// </summary>
		protected override void OnShortClick()
		{
			if (SelectedValue == PROJECTION_ON || SelectedValue == PROJECTION_OFF)
			{
				SelectedValue = SelectedValue == PROJECTION_ON ? PROJECTION_OFF : PROJECTION_ON;
				this.model.EnumValue = SelectedValue;
				NotifyValueChanged();
			}
			else if (popup != null)
				OpenPopup();
		}

		protected override void CommandExecuted(object sender, RoutedEventArgs e)
		{
			base.CommandExecuted(sender, e);
			NotifyValueChanged();
		}

		private void NotifyValueChanged()
		{
			FrameworkElement item = (FrameworkElement)VisualTreeHelper.GetParent<RegularTreeItem>(this) ?? VisualTreeHelper.GetParent<LayersTreeItem>(this);
			if (item != null && item.DataContext != BindingOperations.DisconnectedSource && item.DataContext is BaseTreeItem node)
				this.RaiseEvent(new TreeEventArgs(ProjectionChangedEvent, node));
		}
	}
}
