using System.Windows;

namespace GuiElements.Utils.Events
{
	/// <summary>
	/// Routed events shared by the panels. FocusMDIHostEvent bubbles up from a control that has
	/// finished its input to the roaming window, which hands the keyboard focus back to the
	/// document view.
	/// </summary>
	public static class RoutedEvents
	{
		public static readonly RoutedEvent FocusMDIHostEvent = EventManager.RegisterRoutedEvent("FocusMDIHost", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(RoutedEvents));
	}
}
