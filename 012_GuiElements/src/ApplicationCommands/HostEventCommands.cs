using System;
using System.Windows.Input;
using GuiElements.ApplicationModels;
using GuiElements.Common.Models;
using GuiElements.DocumentTree;
using GuiElements.DocumentTree.PropertiesTree;

namespace GuiElements.ApplicationCommands
{
    /// <summary>
    /// Base of the relay commands below: always executable, CanExecuteChanged follows WPF's
    /// global requery. Each command raises its own static OnCommand event, which the host binds
    /// through GuiCommands.BindOn*.
    /// </summary>
    public abstract class HostEventCommandBase : ICommand
    {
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

        public abstract void Execute(object parameter);
    }

    /// <summary>
    /// Help request for a help id (HelpCommandParams or a command id with a HelpCommandOffset base). Parameters of another type are dropped without raising the event.
    /// </summary>
    public class HelpCommand : HostEventCommandBase
    {
        public static event Action<uint> OnCommand;

        public override void Execute(object parameter)
        {
            if (parameter is uint value)
                Execute(value);
        }

        public void Execute(uint value)
        {
            try
            {
                OnCommand?.Invoke(value);
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// Opens the keyboard settings (shortcuts) dialog on the host side.
    /// </summary>
    public class KeyboardSettingsCommand : HostEventCommandBase
    {
        public static event Action OnCommand;

        public override void Execute(object parameter)
        {
            Execute();
        }

        public void Execute()
        {
            try
            {
                OnCommand?.Invoke();
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// Tells the host that the main menu or the shortcuts changed.
    /// </summary>
    public class ProcessMainMenuChangedCommand : HostEventCommandBase
    {
        public static event Action OnCommand;

        public override void Execute(object parameter)
        {
            Execute();
        }

        public void Execute()
        {
            try
            {
                OnCommand?.Invoke();
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// Tells the host that the quick panel is loaded.
    /// </summary>
    public class QuickPanelLoadedCommand : HostEventCommandBase
    {
        public static event Action OnCommand;

        public override void Execute(object parameter)
        {
            Execute();
        }

        public void Execute()
        {
            try
            {
                OnCommand?.Invoke();
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// Button of the transparent tree tool bar pressed. Parameters of another type are dropped without raising the event.
    /// </summary>
    public class TransparentTreeCommand : HostEventCommandBase
    {
        public static event Action<TransparentTreeToolBarEventArgs> OnCommand;

        public override void Execute(object parameter)
        {
            if (parameter is TransparentTreeToolBarEventArgs value)
                Execute(value);
        }

        public void Execute(TransparentTreeToolBarEventArgs value)
        {
            try
            {
                OnCommand?.Invoke(value);
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// Transparent mode of a tree switched on. Parameters of another type are dropped without raising the event.
    /// </summary>
    public class TransparentTreeEnabledCommand : HostEventCommandBase
    {
        public static event Action<TreeID> OnCommand;

        public override void Execute(object parameter)
        {
            if (parameter is TreeID value)
                Execute(value);
        }

        public void Execute(TreeID value)
        {
            try
            {
                OnCommand?.Invoke(value);
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// Tree window closed. Parameters of another type are dropped without raising the event.
    /// </summary>
    public class TreeWndClosedCommand : HostEventCommandBase
    {
        public static event Action<TreeID> OnCommand;

        public override void Execute(object parameter)
        {
            if (parameter is TreeID value)
                Execute(value);
        }

        public void Execute(TreeID value)
        {
            try
            {
                OnCommand?.Invoke(value);
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// Tree filter switched on or off. Parameters of another type are dropped without raising the event.
    /// </summary>
    public class TreeFilterOnOffCommand : HostEventCommandBase
    {
        public static event Action<TreeID> OnCommand;

        public override void Execute(object parameter)
        {
            if (parameter is TreeID value)
                Execute(value);
        }

        public void Execute(TreeID value)
        {
            try
            {
                OnCommand?.Invoke(value);
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// Go to the variable of a tree node. Parameters of another type are dropped without raising the event.
    /// </summary>
    public class GoToVariableCommand : HostEventCommandBase
    {
        public static event Action<BaseTreeItem> OnCommand;

        public override void Execute(object parameter)
        {
            if (parameter is BaseTreeItem value)
                Execute(value);
        }

        public void Execute(BaseTreeItem value)
        {
            try
            {
                OnCommand?.Invoke(value);
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// Mode of the properties tree changed. Parameters of another type are dropped without raising the event.
    /// </summary>
    public class PropertiesTreeModeCommand : HostEventCommandBase
    {
        public static event Action<PropertiesTreeModeChangedEventArgs> OnCommand;

        public override void Execute(object parameter)
        {
            if (parameter is PropertiesTreeModeChangedEventArgs value)
                Execute(value);
        }

        public void Execute(PropertiesTreeModeChangedEventArgs value)
        {
            try
            {
                OnCommand?.Invoke(value);
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// Calculation state of a properties tree node changed. Parameters of another type are dropped without raising the event.
    /// </summary>
    public class PropertiesTreeNodeCalcCommand : HostEventCommandBase
    {
        public static event Action<TreeStateEventArgs> OnCommand;

        public override void Execute(object parameter)
        {
            if (parameter is TreeStateEventArgs value)
                Execute(value);
        }

        public void Execute(TreeStateEventArgs value)
        {
            try
            {
                OnCommand?.Invoke(value);
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// Composition state of a properties tree node changed. Parameters of another type are dropped without raising the event.
    /// </summary>
    public class PropertiesTreeNodeCompCommand : HostEventCommandBase
    {
        public static event Action<TreeStateEventArgs> OnCommand;

        public override void Execute(object parameter)
        {
            if (parameter is TreeStateEventArgs value)
                Execute(value);
        }

        public void Execute(TreeStateEventArgs value)
        {
            try
            {
                OnCommand?.Invoke(value);
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// Specification description state of a properties tree node changed. Parameters of another type are dropped without raising the event.
    /// </summary>
    public class PropertiesTreeNodeSpecDescrCommand : HostEventCommandBase
    {
        public static event Action<TreeStateEventArgs> OnCommand;

        public override void Execute(object parameter)
        {
            if (parameter is TreeStateEventArgs value)
                Execute(value);
        }

        public void Execute(TreeStateEventArgs value)
        {
            try
            {
                OnCommand?.Invoke(value);
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// Visibility of a properties tree node changed. Parameters of another type are dropped without raising the event.
    /// </summary>
    public class PropertiesTreeNodeVisibilityCommand : HostEventCommandBase
    {
        public static event Action<TreeStateEventArgs> OnCommand;

        public override void Execute(object parameter)
        {
            if (parameter is TreeStateEventArgs value)
                Execute(value);
        }

        public void Execute(TreeStateEventArgs value)
        {
            try
            {
                OnCommand?.Invoke(value);
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// Designation cell of the properties tree activated. Parameters of another type are dropped without raising the event.
    /// </summary>
    public class PropTreeDesignationActivatedCommand : HostEventCommandBase
    {
        public static event Action<PropTreeDesignationActivatedEventArgs> OnCommand;

        public override void Execute(object parameter)
        {
            if (parameter is PropTreeDesignationActivatedEventArgs value)
                Execute(value);
        }

        public void Execute(PropTreeDesignationActivatedEventArgs value)
        {
            try
            {
                OnCommand?.Invoke(value);
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// Designation of the properties tree committed. Parameters of another type are dropped without raising the event.
    /// </summary>
    public class PropTreeDesignationCommitedCommand : HostEventCommandBase
    {
        public static event Action<PropTreeDesignationBaseEventArgs> OnCommand;

        public override void Execute(object parameter)
        {
            if (parameter is PropTreeDesignationBaseEventArgs value)
                Execute(value);
        }

        public void Execute(PropTreeDesignationBaseEventArgs value)
        {
            try
            {
                OnCommand?.Invoke(value);
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// Button of the designation cell clicked. Parameters of another type are dropped without raising the event.
    /// </summary>
    public class PropTreeDesignationBtnCommand : HostEventCommandBase
    {
        public static event Action<PropTreeDesignationBaseEventArgs> OnCommand;

        public override void Execute(object parameter)
        {
            if (parameter is PropTreeDesignationBaseEventArgs value)
                Execute(value);
        }

        public void Execute(PropTreeDesignationBaseEventArgs value)
        {
            try
            {
                OnCommand?.Invoke(value);
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// PLM changes attribute of a tree node clicked. Parameters of another type are dropped without raising the event.
    /// </summary>
    public class PLMChangesClickedCommand : HostEventCommandBase
    {
        public static event Action<TreeItem> OnCommand;

        public override void Execute(object parameter)
        {
            if (parameter is TreeItem value)
                Execute(value);
        }

        public void Execute(TreeItem value)
        {
            try
            {
                OnCommand?.Invoke(value);
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// PLM status attribute of a tree node clicked. Parameters of another type are dropped without raising the event.
    /// </summary>
    public class PLMStatusClickedCommand : HostEventCommandBase
    {
        public static event Action<TreeItem> OnCommand;

        public override void Execute(object parameter)
        {
            if (parameter is TreeItem value)
                Execute(value);
        }

        public void Execute(TreeItem value)
        {
            try
            {
                OnCommand?.Invoke(value);
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// PLM composition attribute of a tree node clicked. Parameters of another type are dropped without raising the event.
    /// </summary>
    public class PLMCompositionClickedCommand : HostEventCommandBase
    {
        public static event Action<TreeItem> OnCommand;

        public override void Execute(object parameter)
        {
            if (parameter is TreeItem value)
                Execute(value);
        }

        public void Execute(TreeItem value)
        {
            try
            {
                OnCommand?.Invoke(value);
            }
            catch
            {
            }
        }
    }
}
