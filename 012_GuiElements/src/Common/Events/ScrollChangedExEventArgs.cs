using System.Windows;
using System.Windows.Controls;

namespace GuiElements.Common.Events
{
	public delegate void ScrollChangedExEventHandler(object sender, ScrollChangedExEventArgs e);
}
