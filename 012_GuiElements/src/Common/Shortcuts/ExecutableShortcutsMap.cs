/*
 * Maps pressed keys to application commands. Callers first fill the map through the Add methods,
 * which read each command's current combination from GuiSettings.GuiSettings.Instance.Shortcuts.
 * GetExecuteCommand then turns a virtual key plus the live modifier state into CommandParams.
 * After a successful match, a 300 ms DispatcherTimer blocks further matches, so one held key press
 * does not fire the command repeatedly. Clear empties the map so it can be rebuilt, for example
 * after shortcuts or menus change.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using GuiElements.Commands;
using GuiElements.GuiSettings;
using GuiElements.ToolBarTray.Model;
using GuiResources;
using GuiUtils;
using GuiUtils.Debug;
using VisualTreeHelper = GuiUtils.VisualTreeHelper;

namespace GuiElements.Common.Shortcuts
{
    public class ExecutableShortcutsMap
    {
        /// <summary>
        /// Non-null and enabled while the 300 ms block after a match is active. A new timer is
        /// created only when this is null, which happens after a call where the key is not down.
        /// </summary>
        private DispatcherTimer _timer;
        /// <summary>
        /// Command id to the KeyShortcut copied from the settings map when the id was added. Later
        /// reassignments in ShortcutsMap replace the Current object there, so they show up here
        /// only after Clear and re-adding.
        /// </summary>
        private Dictionary<string, KeyShortcut> _shortcuts = new Dictionary<string, KeyShortcut>();

        /// <summary>
        /// Returns null when blocked by the timer, when the key is unknown or not held down, when
        /// the combination matches no entry, or when the matched command has no real command id.
        /// Otherwise it returns params marked IsShortcut and starts the timer.
        /// </summary>
        public CommandParams GetExecuteCommand(int virtualKey)
        {
            CommandParams result = null;

            // Если идет обработка - выходим
            if ((_timer != null) && (_timer.IsEnabled))
                return result;

            Key key = KeyInterop.KeyFromVirtualKey(virtualKey);
            // A call for a key that is no longer physically down also drops any stopped timer,
            // which allows the next match to start a fresh block.
            if ((key == Key.None) || (!Keyboard.IsKeyDown(key)))
            {
                if (_timer != null)
                {
                    _timer.Stop();
                    _timer = null;
                }
                return result;
            }

            KeyShortcut search = new KeyShortcut(key, Keyboard.Modifiers);
            // Ignore Ctrl + W and Ctrl + F4 while the mouse is captured
            if ((WinAPI.GetCapture() != IntPtr.Zero) && (search.Modifiers == ModifierKeys.Control))
            {
                if(search.Key == Key.W || search.Key == Key.F4)
                    return null;
            }
                        
            // Scans every entry and stops at the first id whose shortcut equals the pressed
            // combination, so when two commands share one combination, dictionary order decides
            // which one runs.
            foreach (string id in _shortcuts.Keys)
            {
                if (_shortcuts[id].Equals(search))
                {
                    // This behavior depends on a focused element
                    if (id == "EDIT_CLEAR")
                    {
                        // CTRL + DEL in property tree must work natively: deliting string symbols in text editing field
                        var activeElement = Keyboard.FocusedElement as FrameworkElement;
                        if (activeElement != null &&
                            VisualTreeHelper.GetParent<DocumentTree.PropertiesTree.PropertiesTree>(activeElement, null) != null)
                            return null;
                    }
                    
                    var command = ResourcesManager.ResourcesData.GetCommand(id);
                    // Stops the scan without a result: a matched but unresolvable command does not
                    // fall through to other ids that have the same combination.
                    if ((command == null) || (command.RealCommandId == 0))
                        break;
                    
                    result = new CommandParams(command)
                                 {
                                     IsShortcut = true
                                 };
                    break;
                }
            }

            // For example, Ctrl+S matched at time zero makes any call in the next 300 ms return
            // null, even when Ctrl+S is still held.
            if ((_timer == null) && (result != null))
            {
                _timer = new DispatcherTimer()
                             {
                                 Interval = new TimeSpan(0, 0, 0, 0, 300)
                             };
                _timer.Tick += (sender, args) => TimerTick();
                _timer.Start();
            }

            return result;
        }

        public void Clear()
        {
            _shortcuts.Clear();
        }

        /// <summary>
        /// Adds every app command from all contexts except the one whose AppId is excluded by the
        /// literal check.
        /// </summary>
        public void AddAppShortcuts()
        {
            foreach (var context in ResourcesManager.ResourcesData.CommandSource.ContextList.Contexts)
            {
                if (context.AppId == "Braverio") continue;

                foreach (CommandDescription commandDesc in context.Commands)
                {
                    if (commandDesc.IsAppCommand)
                        AddShortcut(commandDesc.Id);
                }
            }
        }

        public void AddUtilShortcuts()
        {
            CommandContext utilContext = ResourcesManager.ResourcesData.CommandSource.ContextList.GetContext(CommandContext.UtilsContextId);
            if (utilContext != null)
            {
                foreach (CommandDescription commandDesc in utilContext.Commands)
                {
                    AddShortcut(commandDesc.Id);
                }
            }
        }

        public void AddMenuShortcuts(string menuId)
        {
            MenuDescription menu = ResourcesManager.ResourcesData.GetMenu(menuId);
            if (menu != null)
                AddMenuShortcuts(menu.Items);
        }
        
        /// <summary>
        /// Walks a menu tree recursively. Nested menus are resolved by id, sub-item roots recurse
        /// into their own items, and system hotkey groups add each command id in the group. Item
        /// types not listed here add nothing.
        /// </summary>
        private void AddMenuShortcuts(List<MenuItemDescription> menuItems)
        {
            foreach (MenuItemDescription descr in menuItems)
            {
                if (descr.ItemType == MenuItemType.Menu)
                {
                    MenuDescription menu = ResourcesManager.ResourcesData.GetMenu(descr.Id);
                    if (menu != null)
                        AddMenuShortcuts(menu.Items);
                }
                else if (descr.ItemType == MenuItemType.Item)
                {
                    AddShortcut(descr.Id);
                }
                else if (descr.ItemType == MenuItemType.SubItemsRoot)
                {
                    AddMenuShortcuts(descr.Items);
                }
                else if (descr.ItemType == MenuItemType.Hotkey)
                {
                    AddShortcut(descr.Id);
                }
                else if (descr.ItemType == MenuItemType.SysHotkey)
                {
                    AddShortcut(descr.Id);
                }
                else if (descr.ItemType == MenuItemType.SysHotkeyGroup)
                {
                    var group = ResourcesManager.ResourcesData.GetCommandsGroup(descr.Id);
                    if (group != null)
                    {
                        foreach (string id in group.Items)
                        {
                            AddShortcut(id);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds only commands that exist, are available and have a non-empty current combination in
        /// the settings map. An id that is already present keeps its first combination, so repeated
        /// calls are harmless.
        /// </summary>
        public void AddShortcut(string commandId)
        {
            ShortcutsMap shortcutsMap = GuiSettings.GuiSettings.Instance.Shortcuts;
            CommandDescription command = ResourcesManager.ResourcesData.GetCommand(commandId);
            if ((command != null) && (command.IsAvailable))
            {
                CommandShortcuts shortcut = shortcutsMap.GetCommandShortcuts(command.Id);
                if ((shortcut != null) && (!shortcut.Current.IsEmpty))
                {
                    if (!_shortcuts.ContainsKey(command.Id))
                        _shortcuts.Add(command.Id, shortcut.Current);
                }
            }
        }

        /// <summary>
        /// Only stops the timer and leaves the reference set, so the block ends but no new timer is
        /// made until a key-up call clears it.
        /// </summary>
        private void TimerTick()
        {
            _timer.Stop();
        }
    }
}
