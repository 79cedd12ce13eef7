/*
 * Passes a DragDropArgs object to the subscribers of the static OnCommand event and discards any
 * exception they throw. Since every handler gets the same instance, flags they set stay readable
 * by the caller after Execute returns.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace GuiElements.ApplicationCommands
{
    class DragDropRequestCommand : ICommand
    {
#pragma warning disable 67
        public static event Action<DragDropArgs> OnCommand;
#pragma warning restore 67

        public DragDropRequestCommand() {    }
        public void Execute(object parameter)
        {
            try
            {
                // A null or non-DragDropArgs parameter still raises the event, with null as its
                // argument.
                OnCommand?.Invoke(parameter as DragDropArgs);
            }
            catch
            {
            }
        }

        public void Execute(DragDropArgs args)
        {
            try
            {
                OnCommand?.Invoke(args);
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
