/*
 * Bridges WPF command bindings to the static OnCommand event. It forwards the parameter only when
 * that parameter is a CommandParams.
 */
using System;
using System.Windows.Input;
using GuiElements.Commands;

namespace GuiElements.ApplicationCommands
{
    public class Command : ICommand
    {
        public static event Action<CommandParams> OnCommand;

        public void Execute(object parameter)
        {
            try
            {
                // Any other parameter, including null, is ignored without raising the event. A
                // handler that throws is silenced by the catch below.
                if (parameter is CommandParams commandParams)
                {
                    OnCommand?.Invoke(commandParams);
                }
            }
            catch
            {
            }
        }

        public bool CanExecute(object parameter) => true;

        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }
    }
}
