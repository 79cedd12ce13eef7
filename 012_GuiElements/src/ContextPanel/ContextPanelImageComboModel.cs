/*
 * A context panel combo whose entries are image buttons, one per command. The constructor sets the
 * tooltip from the description header. When the description's command is available, it also sets
 * the combo's own command parameters. Entries come from a whole commands group, from filtered
 * picks within a group, or from single commands; each becomes a FontButtonModel with a monochrome
 * icon font. Selection is an index into Items, set directly or by matching a command id against
 * each entry's WParam, and SelectedCommand turns that index back into the entry's command
 * parameters.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using GuiElements.Commands;
using GuiElements.Common.Models;
using GuiResources;
using GuiElements.Localization.Provider;
using GuiElements.Utils;

namespace GuiElements.ContextPanel
{
    public class ContextPanelImageComboModel : ContextPanelItemModel
    {
        private readonly ObservableCollection<BaseButtonModel> _items = new ObservableCollection<BaseButtonModel>();
        /// <summary>
        /// -1 means no entry is selected, and SelectedCommand then returns null.
        /// </summary>
        private int _selectedIndex = -1;

        public ContextPanelImageComboModel(GuiResources.ContextPanelItemDescription itemDescription)
        {
            if (null != itemDescription)
            {
                ItemDescription = itemDescription;
                ToolTipDefinition = new Common.ToolTipDefinition(Localization.Provider.Utils.LocText(itemDescription.Header, "Braverio"));
                var command = ResourcesManager.ResourcesData.GetCommand(itemDescription.Id);
                if (command != null && command.IsAvailable)
                {
                    if (command.AppId == "Braverio")
                    {
                        Command = new WmCommandParams(command.RealCommandId);
                    }
                    else
                    {
                        Command = new AppCommandParams(command.RealCommandId, command.AppId);
                    }
                }
            }
        }

        public void AddCommandsGroup(string groupId, List<int> filter)
        {
            var group = ResourcesManager.ResourcesData.GetCommandsGroup(groupId);
            if (group != null)
            {
                // A null filter takes every command of the group in order, looked up by id.
                // Otherwise each filter value is cast to uint and passed to the group's
                // GetCommand, and entries are added in filter order.
                if (filter == null)
                {
                    foreach (var commandId in group.Items)
                    {
                        // Ids with no matching command are skipped, and the rest of the group is
                        // still added.
                        var command = ResourcesManager.ResourcesData.GetCommand(commandId);
                        if (command != null)
                        {
                            Add(command);
                        }
                    }
                }
                else
                {
                    foreach (var idx in filter)
                    {
                        var command = @group.GetCommand((uint)idx);
                        if (command != null)
                        {
                            Add(command);
                        }
                    }
                }
            }
        }

        public void AddCommand(string commandId)
        {
            var command = ResourcesManager.ResourcesData.GetCommand(commandId);
            if (command != null)
            {
                Add(command);
            }
        }

        /// <summary>
        /// Every item's header is localized against "Braverio", whatever application the command
        /// belongs to.
        /// </summary>
        private void Add(CommandDescription command)
        {
            if (command != null)
            {
                var item = new FontButtonModel
                {
                    Command = new CommandParams(command),
                    Header = Localization.Provider.Utils.LocText(command.Header, "Braverio"),
                    IconSymbol = command.IconSymbol,
                    IconFont = AppFontsFamilyUtil.CreateMonochrome(command)
                };
                _items.Add(item);
            }
        }

        public void SelectByCommandId(int commandId)
        {
            // WParam is converted through ulong to long before it is compared with commandId, and
            // the first match wins. With no match, the selection is left as it was.
            var found = _items.Where(n => (long)(ulong)n.Command.WParam == commandId).FirstOrDefault();
            if (found != null)
            {
                SelectedIndex = _items.IndexOf(found);
            }
        }

        public ObservableCollection<BaseButtonModel> Items
        {
            get { return _items; }
        }

        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set
            {
                // Setting the same index again raises no change notification.
                if (value != _selectedIndex)
                {
                    _selectedIndex = value;
                    NotifyPropertyChanged("SelectedIndex");
                }
            }
        }

        public CommandParams SelectedCommand
        {
            get
            {
                // Indexes out of range, including -1, give null instead of throwing.
                if (SelectedIndex >= 0 && SelectedIndex < Items.Count)
                {
                    return Items[SelectedIndex].Command;
                }
                return null;
            }
        }
    }
}
