/*
 * Declares two commands of the same shape, each relaying a window and a bool to the static
 * OnCommand event of its own class. Because the events are separate static fields, subscribing to
 * one class never yields calls made through the other.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace GuiElements.ApplicationCommands
{
    class AppWindowActivatedCommand : ICommand
    {
#pragma warning disable 67
        public static event Action<Window, bool> OnCommand;
#pragma warning restore 67
        public AppWindowActivatedCommand() {  }

        public bool CanExecute(object parameter) { return true; }
        public void Execute(object o) { }
        public void Execute(Window w, bool activated) 
        {
            try
            {
                // A throwing handler ends the call without an error and skips any handlers after
                // it.
                OnCommand?.Invoke(w, activated);
            }
            catch
            {
            }
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }
    }



    class AppWindowEnabledCommand : ICommand
    {
#pragma warning disable 67
        public static event Action<Window, bool> OnCommand;
#pragma warning restore 67
        public AppWindowEnabledCommand() { }

        public bool CanExecute(object parameter) { return true; }
        public void Execute(object o) { }
        public void Execute(Window w, bool enabled)
        {
            try
            {
                // Handled the same way as the activation command: errors from handlers are caught
                // and discarded.
                OnCommand?.Invoke(w, enabled);
            }
            catch
            {
            }
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }
    }
}
