/*
 * Forwards a window, a frame id, a maximized flag and a left, top, width and height rectangle to
 * the subscribers of the static OnCommand event, through the seven-argument Execute overload.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace GuiElements.ApplicationCommands
{
    class OpenExternalWindowCommand : ICommand
    {
#pragma warning disable 67
        public static event Action<Window, int, bool, double, double, double, double> OnCommand;
#pragma warning restore 67

        public OpenExternalWindowCommand() { }

        public void Execute(object parameter)   {   }


        public void Execute(Window w, int frameId, bool maximized, double left, double top, double width, double height)
        {
            try
            {
                // All four doubles share one type, so a swapped pair such as width and height
                // compiles without complaint; keep the declared order.
                OnCommand?.Invoke(w, frameId, maximized, left, top, width, height);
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
