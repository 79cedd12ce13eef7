/*
 * Passes a panel's bounds (left, top, width, height) to whoever subscribes to the static OnCommand
 * event. Only the four-argument Execute raises it, because the ICommand Execute(object) does
 * nothing.
 */
using System;
using System.Windows.Input;

namespace GuiElements.ApplicationCommands
{
    class AuxPanelLoadedCommand : ICommand
    {
        public static event Action<int, int, int, int> OnCommand;

        public AuxPanelLoadedCommand()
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

        public void Execute(int left, int top, int width, int height)
        {
            try
            {
                // Exceptions from subscribers are swallowed. Handlers after a throwing one in the
                // invocation list then do not run.
                OnCommand?.Invoke(left, top, width, height);
            }
            catch
            {
            }
        }
    }
}
