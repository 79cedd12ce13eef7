/*
 * Hands a window to the subscribers of the static OnCommand event, which every instance shares.
 * The object overload accepts only a Window and routes it to the typed overload, which raises the
 * event.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace GuiElements.ApplicationCommands
{
    public class MainWindowLocationChangedCommand : ICommand
    {
        public static event Action<Window> OnCommand;


        public MainWindowLocationChangedCommand() {     }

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

        public void Execute(object parameter)
        {
            var wnd = parameter as Window;
            // Any other parameter, null included, is ignored.
            if (wnd != null)
                Execute(wnd);
        }

        public void Execute(Window window)
        {
            try
            {
                // A throwing handler stops the handlers after it, and its exception is swallowed.
                OnCommand?.Invoke(window);
            }
            catch
            {
            }
        }
    }
}
