/*
 * Passes a file name to whoever subscribes to the static OnCommand event. The ICommand Execute
 * does nothing, so only the string overload raises the event, and CanExecute always allows it.
 */
using System;
using System.Windows.Input;

namespace GuiElements.ApplicationCommands
{
    class NewDocTemplateCommand : ICommand
    {
        public static event Action<string> OnCommand;

        public NewDocTemplateCommand() { }

        public void Execute(object parameter) { }

        public void Execute(string file)
        {
            try
            {
                // Any exception from a subscriber is caught and discarded, so the caller sees no
                // error and handlers after the failing one are not run.
                OnCommand?.Invoke(file);
            }
            catch {}
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }
    }
}
