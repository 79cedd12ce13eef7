/*
 * Command that passes a group id and a command id to the static OnCommand event; it can always
 * execute and ties CanExecuteChanged to CommandManager requery.
 */
using GuiElements.ApplicationCommands;
using System.Windows.Input;

namespace GuiElements.ApplicationCommands
{
  class ContextPanelImageComboChangeCommand : ICommand
  {
    public static event System.Action<string, int> OnCommand;
    public event System.EventHandler CanExecuteChanged
    {
      add { CommandManager.RequerySuggested += value; }
      remove { CommandManager.RequerySuggested -= value; }
    }
    public bool CanExecute(object parameter) { return true; }

    /// <summary>
    /// Direct calls to this overload fail to compile, which leaves the two-argument Execute as the
    /// working entry point.
    /// </summary>
    [System.Obsolete("Overload with object not allowed!", true)]
    public void Execute(object parameter) {} // shall never be used, because it has two parameters

    public void Execute(string groupId, int commandId)
    {
      try
      {
        OnCommand?.Invoke(groupId, commandId);
      }
      catch
      {}
    }
  }
}
