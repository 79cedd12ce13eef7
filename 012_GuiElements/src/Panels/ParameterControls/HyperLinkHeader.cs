using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GuiElements.Panels.Model;

namespace GuiElements.Panels.ParameterControls
{
    /// <summary>
    /// Header shown as a link: a click sends the item's HyperLinkCommand to the host.
    /// </summary>
    public class HyperLinkHeader : TextBlock
    {
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            var command = (DataContext as GroupsPanelItemModel)?.HyperLinkCommand;
            if (command != null)
            {
                RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, command));
                e.Handled = true;
            }
        }
    }
}
