/*
 * Wraps a CommandParams value in a routed event args object that is always raised as
 * Property.CommandExecutedEvent.
 */
using GuiElements.Commands;
using System.Windows;

namespace GuiElements {
    internal class CommandParamsRoutedEventArgs: RoutedEventArgs {
        public CommandParamsRoutedEventArgs(CommandParams commandParams) : base(Property.CommandExecutedEvent) {
            CommandParams = commandParams;
        }
        public CommandParams CommandParams { get; set; }
    }
}
