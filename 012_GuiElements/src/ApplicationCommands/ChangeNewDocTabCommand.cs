/*
 * Passes the tab index given as the WPF command parameter to subscribers of the static OnCommand
 * event. CanExecute always allows it, and its requery is tied to CommandManager.RequerySuggested.
 */
using System;
using System.Windows.Input;

namespace GuiElements.ApplicationCommands
{
    public class ChangeNewDocTabCommand : ICommand
    {
        public static event Action<int> OnCommand;

        public ChangeNewDocTabCommand()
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

        public void Execute(object tabIndex)
        {
            try
            {
                // A null parameter, or one that is not a boxed int, makes the cast throw. The
                // empty catch absorbs that, so no handler runs.
                OnCommand?.Invoke((int)tabIndex);
            }
            catch
            {
            }
        }
    }
}
