/*
 * Raises the static OnCommand event, shared by all instances, with a document name taken from the
 * WPF command parameter; CanExecute always returns true.
 */
using System;
using System.Windows.Input;

namespace GuiElements.ApplicationCommands
{
    public class OpenDoc : ICommand
    {
        public static event Action<string> OnCommand;

        public void Execute(object parameter)
        {
            try
            {
                var name = parameter as string;
                // Null, non-string and empty parameters are dropped; any exception from a handler
                // is swallowed by the catch below.
                if (name != null)
                    if (name != string.Empty)
                        OnCommand?.Invoke(name);
            }
            catch
            {
            }
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged
        {
            add
            {
                CommandManager.RequerySuggested += value;
            }
            remove
            {
                CommandManager.RequerySuggested -= value;
            }
        }
    }
}
