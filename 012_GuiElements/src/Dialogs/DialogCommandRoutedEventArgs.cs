/*
 * Carries a DialogCommandEnum value with a routed event, so handlers further along the event route
 * can read which dialog command was raised.
 */
using GuiUtils;

using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Interop;

namespace GuiElements.Dialogs
{
    class DialogCommandRoutedEventArgs : RoutedEventArgs
    {
        DialogCommandEnum _command;

        public DialogCommandRoutedEventArgs(RoutedEvent routedEvent, DialogCommandEnum command) : base(routedEvent)
        {
        
            _command = command;
        }

        public DialogCommandEnum Command {get{ return _command; } }
    }
}
