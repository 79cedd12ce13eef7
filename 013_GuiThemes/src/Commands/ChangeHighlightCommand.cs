using System;
using System.Windows.Input;

namespace GuiThemes.Commands
{
    /// <summary>
    /// Tells the subscribers (the application's command handlers) that the highlight colour was changed; executed by
    /// ThemesHelper and ScaleHelper after the resources have been updated.
    /// </summary>
    public class ChangeHighlightCommand : ICommand
    {
        public static event Action<HighlightColorEnum> OnCommand;

        public ChangeHighlightCommand()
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

        public void Execute(object color)
        {
            try
            {
                // color must be a boxed HighlightColorEnum; any other value throws on the cast, which is
                // swallowed, so no handler runs.
                OnCommand?.Invoke((HighlightColorEnum)color);
            }
            catch
            {
            }
        }
    }
}
