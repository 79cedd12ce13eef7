/*
 * Raises the static OnCommand event with a start flag and a layout manager id through the
 * two-argument Execute overload; all instances share the same subscribers.
 */
using System;
using System.Windows.Input;

namespace GuiElements.ApplicationCommands
{
    public class UICustomizingCommand : ICommand
    {
        public static event Action<bool, int> OnCommand;

        public UICustomizingCommand() {   }
        public void Execute(object parameter)
        {     }


        public void Execute(bool start, int layoutManagerId)
        {
            try
            {
                // Exceptions thrown by subscribers are caught and dropped, and a throwing
                // subscriber keeps the ones after it from running.
                OnCommand?.Invoke(start, layoutManagerId);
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
