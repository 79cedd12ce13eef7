/*
 * Raises the static OnCommand event with a source window, a target window, a frame id and an
 * insert index, in that order, through the four-argument Execute; handler exceptions are
 * discarded.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace GuiElements.ApplicationCommands
{
    class MoveToAnotherWindowCommand : ICommand
    {
#pragma warning disable 67
        public static event Action<Window, Window, int, int> OnCommand;
#pragma warning restore 67

        public MoveToAnotherWindowCommand() { }

        public void Execute(object parameter)    {    }


        /// <summary>
        /// Arguments pass through unchecked, so handlers must cope with null windows or any index
        /// value.
        /// </summary>
        public void Execute(Window from, Window to, int frameId, int insertIndex)
        {
            try
            {
                OnCommand?.Invoke(from, to, frameId, insertIndex);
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
