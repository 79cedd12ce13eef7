/*
 * Raises the static OnCommand event with a LicenseCommandEnum value when the typed Execute
 * overload is called; all instances share the same subscribers.
 */
using System;
using System.Windows.Input;

namespace GuiElements.ApplicationCommands
{
    public class LicenseCommand : ICommand
    {
        public static event Action<LicenseCommandEnum> OnCommand;

        /// <summary>
        /// Get is the only value and is numbered 0, so default(LicenseCommandEnum) is Get.
        /// </summary>
        public enum LicenseCommandEnum
        {
            Get,
        }

        public LicenseCommand() { }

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
        }

        public void Execute(LicenseCommandEnum type)
        {
            try
            {
                // Handler exceptions are swallowed and never reach the caller.
                OnCommand?.Invoke(type);
            }
            catch
            {
            }

        }
    }
}
