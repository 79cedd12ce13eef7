/*
 * Holds a selectable list of icon buttons for one parameter and tracks the chosen one by index or
 * by each button's command LParam. Fill rebuilds the list from a named command group in the
 * resources, either fully or narrowed to a given list of numeric ids. Each resolved command
 * becomes a FontButtonModel whose command sends NEW_VALUE together with this control's Id. Clear
 * and the CurrentId setter change the selection between DisableEvent and EnableEvent calls.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using GuiElements.Common.Models;
using GuiElements.Commands;

using GuiResources;

namespace GuiElements.Panels.Model
{
    public class ParameterImageComboModel :
        ParameterControlModel
    {
        private readonly ObservableCollection<BaseButtonModel> _items;
        /// <summary>
        /// Starts at 0 even though the list is empty; Clear sets it to -1.
        /// </summary>
        private int _selectedIndex;
        private bool _isSelectedHeaderVisible = true;

        public ParameterImageComboModel()
        {
            _items = new ObservableCollection<BaseButtonModel>();
        }

        public ObservableCollection<BaseButtonModel> Items => _items;

        public BaseButtonModel CurrentItem
        {
            get
            {
                // A negative index means nothing is selected; a non-negative index is used without
                // a bound check.
                if (SelectedIndex < 0)
                {
                    return null;
                }

                return _items[SelectedIndex];
            }
        }

        public int CurrentId
        {
            get => (int)CurrentItem.Command.LParam;

            // Selects the first button whose LParam matches. When none matches, FirstOrDefault
            // gives null, IndexOf gives -1, and the selection is left as it was.
            set
            {
                BaseButtonModel item = _items.FirstOrDefault(n => n.Command.LParam == value);
                int index = _items.IndexOf(item);

                if (index != -1)
                {
                    DisableEvent();
                    SelectedIndex = index;
                    EnableEvent();
                }
            }
        }

        public int SelectedIndex
        {
            get => _selectedIndex;
            set
            {
                if (value != _selectedIndex)
                {
                    _selectedIndex = value;
                    NotifyPropertyChanged("SelectedIndex");
                }
            }
        }

        public bool IsSelectedHeaderVisible
        {
            get => _isSelectedHeaderVisible;
            set
            {
                if (_isSelectedHeaderVisible != value)
                {
                    _isSelectedHeaderVisible = value;
                    NotifyPropertyChanged("IsSelectedHeaderVisible");
                }
            }
        }

        /// <summary>
        /// Without a filter, every command named in the group is added in group order and resolved
        /// through the global command table. With a filter, the ids are added in filter order and
        /// looked up inside the group. Ids that do not resolve are skipped, and an unknown group
        /// leaves the list empty.
        /// </summary>
        public void Fill(string commandsGroupId, List<int> filter)
        {
            Clear();

            CommandsGroup commandsGroup = ResourcesManager.ResourcesData.GetCommandsGroup(commandsGroupId);

            if (commandsGroup != null)
            {
                if (filter == null)
                {
                    foreach (string item in commandsGroup.Items)
                    {
                        CommandDescription command = ResourcesManager.ResourcesData.GetCommand(item);

                        if (command != null)
                        {
                            Add(command);
                        }
                    }
                }
                else
                {
                    foreach (int commandId in filter)
                    {
                        GuiResources.CommandDescription command = commandsGroup.GetCommand((uint)commandId);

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
            CommandDescription command = ResourcesManager.ResourcesData.GetCommand(commandId);

            if (command != null)
            {
                Add(command);
            }
        }

        public void Add(BaseButtonModel item)
        {
            if (item != null)
            {
                _items.Add(item);
            }
        }

        /// <summary>
        /// Does nothing on an empty list, so SelectedIndex keeps its value in that case.
        /// </summary>
        public void Clear()
        {
            if (_items.Count > 0)
            {
                DisableEvent();
                _items.Clear();
                SelectedIndex = -1;
                EnableEvent();
            }
        }

        /// <summary>
        /// Header text is localized, and the command's RealCommandId goes into the
        /// ProcessCommandParams together with this control's Id.
        /// </summary>
        private void Add(GuiResources.CommandDescription command)
        {
            if (command != null)
            {
                FontButtonModel item = new FontButtonModel
                {
                    Command = new ProcessCommandParams(ProcessMessages.NEW_VALUE, Id, (int)command.RealCommandId),
                    Header = Localization.Provider.Utils.LocText(command.Header, "Braverio"),
                    IconSymbol = command.IconSymbol
                };

                Add(item);
            }
        }
    }
}
