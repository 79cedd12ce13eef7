using System.Windows;
using System.Windows.Controls;

namespace GuiElements.Common.Events
{
	public delegate void ScrollChangedExEventHandler(object sender, ScrollChangedExEventArgs e);

	/// <summary>
	/// The scroll viewer's change re-raised as a routed event of the control that holds it.
	/// </summary>
	public class ScrollChangedExEventArgs : RoutedEventArgs
	{
		public ScrollChangedExEventArgs(ScrollChangedEventArgs e)
		{
			HorizontalChange = e.HorizontalChange;
			VerticalChange = e.VerticalChange;
		}

		public double HorizontalChange { get; }
		public double VerticalChange { get; }
	}
}
