using System.Windows;
using System.Windows.Controls.Primitives;
using GuiElements.Common.Models;

namespace GuiElements.Panels.ParameterControls
{
    /// <summary>
    /// One button of a multi-button parameter (or a button parameter); a click sends the model's command to the
    /// host through Property.CommandExecutedEvent.
    /// </summary>
    public class MultiButtonElement : ToggleButton
    {
        protected override void OnClick()
        {
            var command = (DataContext as StateAwareModel)?.Command ?? (DataContext as Model.ParamButtonModel)?.Command;
            if (command != null)
            {
                RaiseEvent(new RoutedEventArgs(Property.CommandExecutedEvent, command));
            }
        }
    }
}
