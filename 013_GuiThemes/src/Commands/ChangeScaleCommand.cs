using System;
using System.Windows.Input;

namespace GuiThemes.Commands
{
    /// <summary>
    /// Tells the subscribers (the application's command handlers) that the interface scale was changed; executed by
    /// ThemesHelper and ScaleHelper after the resources have been updated.
    /// </summary>
    public class ChangeScaleCommand : ICommand
    {
        public static event Action<ScaleModeEnum> OnCommand;

        public ChangeScaleCommand()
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

        public void Execute(object scaleMode)
        {
            try
            {
                // scaleMode must be a boxed ScaleModeEnum; any other value throws on the cast, which is
                // swallowed, so no handler runs.
                OnCommand?.Invoke((ScaleModeEnum)scaleMode);
            }
            catch
            {
            }
        }
    }
}
