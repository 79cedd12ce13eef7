/*
 * Command that converts its parameter to an int id and raises the static OnCommand event with it;
 * execution is always allowed.
 */
using System;
using GuiElements.ApplicationCommands;
using System.Windows.Input;

namespace GuiElements.ApplicationCommands
{
	public class ContextMenuOpeningCommand : ICommand
	{
    public static event Action<int> OnCommand = null;

    public ContextMenuOpeningCommand()
    {}
    public bool CanExecute(object parameter)
    {
      return true;
    }

    public event EventHandler CanExecuteChanged
    {
      add { CommandManager.RequerySuggested += value; }
      remove { CommandManager.RequerySuggested -= value; }
    }

    public void Execute(object layoutManagerId)
    {
      // Conversion failures, such as a non-numeric string, and exceptions thrown by subscribers
      // are swallowed silently.
      try
      {
        int id = Convert.ToInt32(layoutManagerId);
        OnCommand?.Invoke(id);
      }
      catch
      {}
    }
	}
}
