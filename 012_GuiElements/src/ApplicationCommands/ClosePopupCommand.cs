/*
 * Lets code close a popup by calling the parameterless Execute, which raises the static OnCommand
 * event. A binding that goes through Execute(object) does nothing.
 */
using System;
using System.Windows.Input;

namespace GuiElements.ApplicationCommands
{
    public class ClosePopupCommand : ICommand
    {
        public static event Action OnCommand;

        public ClosePopupCommand()
        {
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public void Execute(object parameter)
        {
            // do nothing
        }

        public void Execute()
        {
            try
            {
                // The event is static, so every instance of this command notifies the same
                // handlers. Exceptions they throw are dropped.
                OnCommand?.Invoke();
            }
            catch
            {
            }
        }
    }
}
