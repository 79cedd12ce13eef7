using System;
using System.Windows.Input;

namespace GuiThemes.Commands
{
    /// <summary>
    /// Tells the subscribers (the application's command handlers) that the theme was changed; executed by
    /// ThemesHelper and ScaleHelper after the resources have been updated.
    /// </summary>
    public class ChangeThemeCommand : ICommand
    {
        public static event Action<ThemeEnum> OnCommand;

        public ChangeThemeCommand()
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

        public void Execute(object theme)
        {
            try
            {
                // theme must be a boxed ThemeEnum; any other value throws on the cast, which is
                // swallowed, so no handler runs.
                OnCommand?.Invoke((ThemeEnum)theme);
            }
            catch
            {
            }
        }
    }
}
