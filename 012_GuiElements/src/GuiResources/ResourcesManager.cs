/*
 * Keeps the GUI resource descriptions (toolbars, ribbon trays, toolbar sets, menus, quick panels
 * and commands) in static state and builds view models from them. Most reads go through the
 * ResourcesData property, which returns an editable copy while a customization session is open and
 * the main data otherwise. The menu, quick panel and preview toolbar builders read the main data
 * field directly. A session runs BeginCustomizeMode, then Customizing_* edits with UpdateUI
 * refreshing against the copy, then either ApplyCustomization to save and reload or
 * EndCustomizeMode to discard. Adding or removing applications keeps resources, shortcuts,
 * dictionaries, app paths and layouts in step and reloads every toolbar tray.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using GuiElements.ApplicationModels;
using GuiElements.Common;
using GuiElements.Common.Models;
using GuiElements.Common.Shortcuts;
using GuiElements.Commands;
using GuiElements.DocumentTree;
using GuiElements.GuiSettings;
using GuiElements.Localization.Provider;
using GuiElements.LayoutManager;
using GuiElements.ToolBarElements;
using GuiElements.ToolBarTray;
using GuiElements.ToolBarTray.Model;
using GuiElements.UICustomization;
using GuiElements.Utils;
using GuiElements.QuickPanel.Model;
using GuiElements.Properties;
using GuiUtils.Debug;
using GuiUtils.Test;
using ToolBarComboModel = GuiElements.ToolBarElements.ToolBarComboModel;

namespace GuiResources
{
    /// <summary>
    /// Класс следит за ресурсными описаниями (ToolBars, Menu, CommandsGroups и т.д.) и ассоциирует с ними их представления (ToolBarModel, MenuModel, CommandsGroupModel и т.д.)
    /// </summary>
    public static class ResourcesManager
    {
        /// <summary>
        /// Main resource data used outside customization. LoadCustomized and ApplyCustomization
        /// replace it as a whole, while the ribbon, context panel and reset methods change it in
        /// place.
        /// </summary>
        private static ResourcesData _resourcesData = new ResourcesData();
        /// <summary>
        /// Lookup of RealCommand by string key, exposed through RealCommands; nothing else in this
        /// class adds to it or reads it.
        /// </summary>
        [MemoryLeakIgnore]
        private static readonly Dictionary<string, RealCommand> _realCommands = new Dictionary<string, RealCommand>();

        /// <summary>
        /// Set only between BeginCustomizeMode and EndCustomizeMode. Its being non-null is what
        /// IsCustomizeMode reports, and it makes UpdateUI refresh only this context.
        /// </summary>
        private static GuiElements.ApplicationModels.DataContext _customizeDataContext;
        /// <summary>
        /// Working copy edited during a customization session, loaded from the just-saved data when
        /// the session starts; while it is non-null the ResourcesData property returns it instead
        /// of the main data.
        /// </summary>
        private static ResourcesData _customResourcesData;

        /// <summary>
        /// Rebuilds a quick-panel item list from a toolbar description. Commands become
        /// PanelToolBarCommandModel, separators PanelToolBarSeparator and menu buttons
        /// PanelToolBarMenuButtonModel with their entries; any other item type is ignored.
        /// </summary>
        public static void FillToolBarItems(string toolBarId, ObservableItemsCollection<StateAwareModel> items)
        {
            // A null or empty id leaves the list untouched. Any other id clears the list first, so
            // an unknown toolbar id leaves it empty.
            if (toolBarId != null && toolBarId != string.Empty)
            {
                items.Clear();
                ToolBarDescription tool = ResourcesData.GetToolBar(toolBarId);
                if (tool != null)
                {
                    foreach (var item in tool.Items)
                    {
                        switch (item.ToolBarItemType)
                        {
                            case ToolBarItemTypeEnum.Command:
                                // Only a missing command description skips the item; IsAvailable
                                // is not checked in this branch. HideDisabled passes on the
                                // command's HideDisabledInQuickPanel flag.
                                CommandDescription command = ResourcesData.GetCommand(item.Id);
                                if (command != null)
                                {
                                    // The tooltip title is the header localized without an app id,
                                    // and the command id is passed as the tooltip's third
                                    // argument.
                                    items.Add(new PanelToolBarCommandModel
                                    {
                                        Command = new WmCommandParams(command.RealCommandId),
                                        IconSymbol = command.IconSymbol,
                                        ToolTipDefinition = new ToolTipDefinition(command.Header.LocText(), string.Empty,
                                            command.Id),
                                        HideDisabled = command.HideDisabledInQuickPanel
                                    });
                                }
                                break;
                            case ToolBarItemTypeEnum.Separator:
                                items.Add(new PanelToolBarSeparator());
                                break;
                            case ToolBarItemTypeEnum.MenuButton:
                                // The button's own command decides whether the whole menu button
                                // appears: if that command is missing or unavailable, none of its
                                // entries are added.
                                MenuButtonDescription menuBtnDescript = item.Item as MenuButtonDescription;
                                CommandDescription commandDescription = ResourcesData.GetCommand(menuBtnDescript.Id);
                                if (commandDescription != null && commandDescription.IsAvailable)
                                {
                                    // Uid is set to the id of the button's command.
                                    PanelToolBarMenuButtonModel menuButton = new PanelToolBarMenuButtonModel
                                    {
                                        Command = new WmCommandParams(commandDescription.RealCommandId),
                                        IconSymbol = commandDescription.IconSymbol,
                                        ToolTipDefinition = new ToolTipDefinition(commandDescription.Header.LocText(), String.Empty, commandDescription.Id),
                                        Uid = commandDescription.Id,
                                        HideDisabled = commandDescription.HideDisabledInQuickPanel
                                    };

                                    // Each entry is a tuple whose Item1 is a ToolBarItemTypeEnum
                                    // and whose Item2 is the payload: a CommandDescription for
                                    // commands, a CommandsGroup for groups. Entries of other types
                                    // add nothing.
                                    foreach (Tuple<object, object, object> itemDescription in menuBtnDescript.Items)
                                    {
                                        // Separators inside a menu button become Separator models,
                                        // not PanelToolBarSeparator.
                                        if ((ToolBarItemTypeEnum)itemDescription.Item1 == ToolBarItemTypeEnum.Separator)
                                        {
                                            menuButton.Add(new Separator());
                                        }
                                        else if ((ToolBarItemTypeEnum)itemDescription.Item1 == ToolBarItemTypeEnum.Command)
                                        {
                                            CommandDescription cDescription = (CommandDescription)itemDescription.Item2;
                                            if (cDescription.IsAvailable)
                                            {
                                                // A single command carried in Item2 is used as is,
                                                // without a lookup, so only its IsAvailable flag
                                                // filters it.
                                                menuButton.Add(cDescription);
                                            }
                                        }
                                        else if ((ToolBarItemTypeEnum)itemDescription.Item1 == ToolBarItemTypeEnum.CommandGroup)
                                        {
                                            // A group is flattened into the button. Each id is
                                            // resolved through ResourcesData and missing or
                                            // unavailable commands are dropped, so a group of
                                            // three with one unavailable command adds two entries.
                                            foreach (String commandId in ((CommandsGroup)itemDescription.Item2).Items)
                                            {
                                                CommandDescription cDescription = ResourcesData.GetCommand(commandId);
                                                if (cDescription != null && cDescription.IsAvailable)
                                                {
                                                    menuButton.Add(cDescription);
                                                }
                                            }
                                        }
                                    }
                                    items.Add(menuButton);
                                }
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Every caller that reads through this property sees the session copy during
        /// customization, so edits made by the Customizing_* methods land in the copy and not in
        /// the main data.
        /// </summary>
        public static ResourcesData ResourcesData
        {
            get
            {
                if (_customResourcesData == null)
                    return _resourcesData;
                return _customResourcesData;
            }
        }

        public static Dictionary<string, RealCommand> RealCommands
        {
            get { return _realCommands; }
        }

        /// <summary>
        /// Свойство показывает находится ли в данный момент GUI в режиме кастомизации
        /// </summary>
        public static bool IsCustomizeMode => _customizeDataContext != null;

        /// <summary>
        /// Assigned from outside this class; SynchronizePanelsDlg accepts it being null.
        /// </summary>
        internal static GuiElements.ToolBarTray.PanelsDlgTab PanelsDlgTab { get; set; }

        /// <summary>
        /// Loads the saved UI resources. The saved resourcesData UI version picks the path: a
        /// version of 5 takes the rebuild branch, while 0 or any value of 8 or more takes the plain
        /// load in the else branch.
        /// </summary>
        public static void LoadCustomized()
        {
            var uiVersion = GuiElements.GuiSettings.ProductInfo.ReadUIVersion(GuiElements.GuiSettings.FilePath.UiConfigDirectory,
                GuiElements.GuiSettings.UIVersionEnum.resourcesData);
            if (uiVersion != 0 && uiVersion < 8)
            {
                ResourcesData customizedResourcesData = null;
                // Rebuild path: it starts from the default data and takes only the ribbon and
                // context-panel parts from the saved file. It then parses installed applications
                // into the new data and writes the result back with SaveCustomized, so the saved
                // file holds the merged data.
                if (ResourcesData.LoadDefault(ref customizedResourcesData))
                {
                    // Assigned before the two Load calls because they write into _resourcesData
                    // directly.
                    _resourcesData = customizedResourcesData;
                    var resDataPath = Path.Combine(GuiElements.GuiSettings.FilePath.UiConfigDirectory,
                        Internal.ResourcesData_FileName);
                    LoadCustomizedRibbon(resDataPath);
                    LoadCustomizedContextPanel(resDataPath);
                    ReloadApps();
                    _resourcesData.SaveCustomized();
                }
            }
            else
            {
                ResourcesData customizedResourcesData = null;
                // If loading fails, _resourcesData keeps its current value.
                if (ResourcesData.LoadCustomized(ref customizedResourcesData, null))
                    _resourcesData = customizedResourcesData;
            }
        }

        /// <summary>
        /// Merges the ribbon part of a saved file into the main data. ToolBars, ToolBarSet and
        /// ToolBarTray must all be present in the file; otherwise nothing is copied.
        /// </summary>
        public static void LoadCustomizedRibbon(string filePath)
        {
            ResourcesData customizedResourcesData = null;
            // The return value of LoadCustomized is not used; a null output is what stops the
            // merge.
            ResourcesData.LoadCustomized(ref customizedResourcesData, filePath);
            if (customizedResourcesData != null)
            {
                if (customizedResourcesData.ToolBars != null
                    && customizedResourcesData.ToolBarSet != null
                    && customizedResourcesData.ToolBarTray != null)
                {
                    // ToolBars and ToolBarSet are replaced as whole collections, but trays are
                    // merged one by one below.
                    _resourcesData.ToolBars = customizedResourcesData.ToolBars;
                    _resourcesData.ToolBarSet = customizedResourcesData.ToolBarSet;
                    _resourcesData.RibbonSelectorPosition = customizedResourcesData.RibbonSelectorPosition;
                    _resourcesData.LateralSelectorUnsortedIds = customizedResourcesData.LateralSelectorUnsortedIds;
                    // Only trays found both in the current data and in the file are updated. A
                    // tray found only in the file is ignored, and one missing from the file keeps
                    // its current sets and hidden flags.
                    foreach (var ribbonDescription in _resourcesData.ToolBarTray.Values)
                    {
                        if (customizedResourcesData.ToolBarTray.ContainsKey(ribbonDescription.Id))
                        {
                            ToolBarTrayDescription customRibbonDescription = customizedResourcesData.ToolBarTray[ribbonDescription.Id];
                            ribbonDescription.RowsCount = customRibbonDescription.RowsCount;
                            ribbonDescription.SortingEnabled = customRibbonDescription.SortingEnabled;
                            // The tray's items are cleared and added again in the file's order,
                            // and each set's hidden flag is copied along with it.
                            ribbonDescription.ClearItems();
                            foreach (var item in customRibbonDescription.Items)
                            {
                                ribbonDescription.Add(item);
                                ribbonDescription.HideSet(item, customRibbonDescription.IsHiddenSet(item));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Takes only ContextPanels from a saved file, and only when the file's Version is above 1.
        /// For version 1 or lower, or when ContextPanels is null, the main data is left as it is.
        /// </summary>
        public static void LoadCustomizedContextPanel(string filePath)
        {
            ResourcesData customizedResourcesData = null;
            ResourcesData.LoadCustomized(ref customizedResourcesData, filePath);
            if (customizedResourcesData != null)
            {
                var version = customizedResourcesData.Version;
                if (customizedResourcesData.ContextPanels != null && version > 1)
                {
                    _resourcesData.ContextPanels = customizedResourcesData.ContextPanels;
                }
            }
        }

        /// <summary>
        /// Order matters. The main data is saved first so that the copy loaded next reflects it,
        /// and the context is set last, so IsCustomizeMode turns true only after the copy exists.
        /// </summary>
        public static void BeginCustomizeMode(GuiElements.ApplicationModels.DataContext dc)
        {
            _resourcesData.SaveCustomized();
            _customResourcesData = new ResourcesData();
            ResourcesData.LoadCustomized(ref _customResourcesData, null);
            _customizeDataContext = dc;
        }

        /// <summary>
        /// Discards the copy without saving it and clears the undo stack, so undo entries from the
        /// session do not outlive it.
        /// </summary>
        public static void EndCustomizeMode()
        {
            _customResourcesData = null;
            _customizeDataContext = null;
            UndoStack.Clear();
        }

        /// <summary>
        /// Saves the copy, reloads the main data from what was just saved, then ends the session.
        /// UpdateUI runs after EndCustomizeMode, so the context is null by then and every toolbar
        /// tray is reloaded, not only the customization context.
        /// </summary>
        public static void ApplyCustomization()
        {
            _customResourcesData.SaveCustomized();
            ResourcesData.LoadCustomized(ref _resourcesData, null);
            EndCustomizeMode();
            UpdateUI();
        }

        /// <summary>
        /// Restores the ribbon parts from the default data. Unlike LoadCustomizedRibbon,
        /// ToolBarTray is replaced as a whole, and LateralSelectorUnsortedIds is cleared rather
        /// than copied.
        /// </summary>
        public static void ResetCustomizationRibbon()
        {
            ResourcesData resourcesDataDefault = null;
            ResourcesData.LoadDefault(ref resourcesDataDefault);
            if (resourcesDataDefault != null)
            {
                if (resourcesDataDefault.ToolBars != null
                    && resourcesDataDefault.ToolBarSet != null
                    && resourcesDataDefault.ToolBarTray != null)
                {
                    _resourcesData.ToolBars = resourcesDataDefault.ToolBars;
                    _resourcesData.ToolBarSet = resourcesDataDefault.ToolBarSet;
                    _resourcesData.ToolBarTray = resourcesDataDefault.ToolBarTray;
                    _resourcesData.RibbonSelectorPosition =
                        resourcesDataDefault.RibbonSelectorPosition;
                    _resourcesData.LateralSelectorUnsortedIds.Clear();
                }
            }
            // These run even when the defaults failed to load or lacked a ribbon part. ReloadApps
            // parses resources again for any registered application missing from the data.
            ReloadApps();
            UpdateUI();
        }

        /// <summary>
        /// Replaces ContextPanels with the defaults when they are available. It does not call
        /// UpdateUI, so models change only when something else reloads them.
        /// </summary>
        public static void ResetCustomizationContextPanel()
        {
            ResourcesData resourcesDataDefault = null;
            ResourcesData.LoadDefault(ref resourcesDataDefault);
            if (resourcesDataDefault != null)
            {
                if (resourcesDataDefault.ContextPanels != null)
                {
                    _resourcesData.ContextPanels = resourcesDataDefault.ContextPanels;
                }
            }
        }

        /// <summary>
        /// Метод проверяет on-disk файлы приложений и синхронизирует их.
        /// </summary>
        public static void ReloadApps()
        {
            // Three passes, in order. First, apps whose file no longer exists are removed; this
            // also drops them from AppPaths, so the second pass does not try to parse them.
            foreach (var appId in AppPaths.Instance.AppIdList)
            {
                if (!File.Exists(AppPaths.Instance.GetAppPath(appId)))
                    RemoveApplication(appId);
            }

            // Second, every registered app whose resources are not yet in the main data is parsed
            // into it.
            foreach (var appId in AppPaths.Instance.AppIdList)
            {
                if (!_resourcesData.ContainsApp(appId))
                    ResourceParser.ParseApplicationResource(AppPaths.Instance.GetAppPath(appId), _resourcesData);
            }

            // Third, apps still present in the data but no longer registered in AppPaths are
            // removed. Each removal reloads all toolbar trays through RemoveApplication.
            var resdataAppList = _resourcesData.GetAppList();
            foreach (var appId in resdataAppList)
            {
                if (!AppPaths.Instance.IsContainsApp(appId))
                    RemoveApplication(appId);
            }
        }

        public static void PostAppsLoaded()
        {
            // Apps are synchronized before their dictionaries are loaded and help paths updated,
            // so those steps see the final app list.
            ReloadApps();
            DictionaryProvider.Instance.LoadAppDictionaries();
            ResourceParser.UpdateAppsHelpDbPath();
        }

        /// <summary>
        /// Метод обновляет модели в соответствии с ресурсными описаниями.
        /// Если мы находимся в режиме кастомизации то обновляет только DataContext кастомизации
        /// </summary>
        public static void UpdateUI()
        {
            // During a session only the customization context is reloaded and the panels dialog
            // synchronized; otherwise every tray of every DataContext is reloaded.
            if (_customizeDataContext != null)
            {
                _customizeDataContext.ReloadToolBarTray();
                SynchronizePanelsDlg();
            }
            else
                GuiElements.ApplicationModels.DataContext.ReloadAllToolBarTrays();
        }

        public static void SynchronizePanelsDlg()
        {
            if (PanelsDlgTab != null)
                PanelsDlgTab.Synchronize();
        }

        /// <summary>
        /// An app counts as integrated when the command source holds a context under its id; during
        /// a session the check runs against the copy.
        /// </summary>
        public static bool IsAppIntegrated(string appId)
        {
            bool containsContext = (ResourcesData.CommandSource.ContextList.GetContext(appId) != null);
            return containsContext;
        }

        /// <summary>
        /// Removes an app's shortcuts, resources, dictionaries, path entry and layout objects in
        /// every layout manager, then reloads all trays so its buttons disappear.
        /// </summary>
        public static void RemoveApplication(string appId)
        {
            GuiElements.GuiSettings.GuiSettings.Instance.Shortcuts.RemoveAppShortcuts(appId);
            // Removes from the data the ResourcesData property returns, which is the copy during a
            // session.
            ResourcesData.RemoveApplication(appId);
            DictionaryProvider.Instance.RemoveAppDictionaries(appId);
            AppPaths.Instance.Remove(appId);

            foreach (var layoutManager in GuiElements.LayoutManager.LayoutManager.AllLayoutManagers.Values)
                layoutManager.LayoutData.RemoveApplication(appId);

            GuiElements.ApplicationModels.DataContext.ReloadAllToolBarTrays();
        }

        /// <summary>
        /// Добавляет пользовательскую команду; если команда с таким именем уже есть, обновляет ее RealCommandId
        /// </summary>
        public static void AddUtil(string name, uint cmd)
        {
            // A new utility command uses the name as both its id and its unlocalized header. Its
            // AppId is the literal that InflateMenu and CreateToolBarMenuItem map to
            // WmCommandParams.
            CommandDescription cd = new CommandDescription(name, "Braverio");
            cd.Header = name;
            cd.RealCommandId = cmd;
            // When AddCommand succeeds, the command id is registered in the utilities context; no
            // tray reload happens on this path.
            if (ResourcesData.AddCommand(cd))
            {
                ResourcesData.CommandSource.ContextList.GetContext(CommandContext.UtilsContextId).AddCommand(cd.Id);
            }
            else
            {
                // If the id already exists, only RealCommandId is updated, and trays reload only
                // when it changed. For example, AddUtil("Calc", 5) followed by AddUtil("Calc", 5)
                // changes nothing, while a later AddUtil("Calc", 7) sets 7 and reloads.
                CommandDescription cdExisting = ResourcesData.GetCommand(name);
                if (cdExisting.RealCommandId != cmd)
                {
                    cdExisting.RealCommandId = cmd;
                    GuiElements.ApplicationModels.DataContext.ReloadAllToolBarTrays();
                }
            }
        }

        /// <summary>
        /// An unknown oldName does nothing and reloads nothing. Otherwise the same description
        /// object gets the new id and header, the utilities context swaps the ids, and toolbars are
        /// updated.
        /// </summary>
        public static void RenameUtil(string oldName, string newName)
        {
            CommandDescription cd = ResourcesData.GetCommand(oldName);
            if (cd != null)
            {
                cd.Id = newName;
                cd.Header = newName;

                CommandContext context = ResourcesData.CommandSource.ContextList.GetContext(CommandContext.UtilsContextId);
                context.RemoveCommand(oldName);
                context.AddCommand(newName);

                foreach (ToolBarDescription tool in ResourcesData.ToolBars.Values)
                {
                    // In each toolbar that contains oldName, the item at the index GetIndex
                    // returns is replaced by a new item description carrying the new id and the
                    // command's AppId. Menus and quick panels are not touched here.
                    int index = tool.GetIndex(oldName);
                    if (index >= 0)
                    {
                        tool.Replace(index, new ToolBarCommandDescription(newName, cd.AppId));
                    }
                }
                GuiElements.ApplicationModels.DataContext.ReloadAllToolBarTrays();
            }
        }

        /// <summary>
        /// Removes the command from the utilities context, from the data and from the command items
        /// of every toolbar, then reloads the trays.
        /// </summary>
        public static void RemoveUtil(string name)
        {
            CommandContext context = ResourcesData.CommandSource.ContextList.GetContext(CommandContext.UtilsContextId);
            context.RemoveCommand(name);

            ResourcesData.RemoveCommand(name);

            foreach (ToolBarDescription tool in ResourcesData.ToolBars.Values)
            {
                tool.Remove(name, ToolBarItemTypeEnum.Command);
            }
            GuiElements.ApplicationModels.DataContext.ReloadAllToolBarTrays();
        }

        /// <summary>
        /// Наполняет модель меню соответствующими MenuItem-ами
        /// </summary>
        public static bool InflateMenu(string id, MenuModel menu)
        {
            var menuInflated = false;
            if (_resourcesData.Menu.ContainsKey(id))
            {
                menu.Clear();
                InflateMenu(id, menu.MenuItems, _resourcesData.Menu[id].Items);
                menu.MenuId = id;
                menuInflated = true;
            }
            else
            {
		        Logger.Instance.Log(TraceEventType.Error, $"Меню с идентификатором {id} не найдено в ресурсах");
            }
            return menuInflated;
        }

        /// <summary>
        /// Walks menu item descriptions recursively into a model list. Each item's id is first
        /// looked up as a command: if one is found but is unavailable, the item and everything
        /// under it are skipped; if none is found, the item is still handled by its type.
        /// </summary>
        private static void InflateMenu(string menuId, System.Collections.ObjectModel.ObservableCollection<GuiElements.Common.Models.MenuItem> menuItems, List<MenuItemDescription> resMenuItems)
        {
            foreach (MenuItemDescription item in resMenuItems)
            {
                //Проверка на доступность команды, либо доступность всего меню.
                CommandDescription command = _resourcesData.GetCommand(item.Id);
                if (command == null || command.IsAvailable)
                {
                    // A Menu item splices the referenced menu's items into the current list at
                    // this level, not as a nested submenu.
                    if (item.ItemType == MenuItemType.Menu)
                    {
                        MenuDescription menu = _resourcesData.GetMenu(item.Id);
                        if (menu != null)
                        {
                            InflateMenu(menuId, menuItems, menu.Items);
                        }
                    }
                    else if (item.ItemType == MenuItemType.Item && command != null)
                    {
                        // The header is localized without an app id, and the icon font comes from
                        // CreateMonochrome for the command.
                        var menuItem = new GuiElements.Common.Models.MenuItem
                        {
                            Header = command.Header.LocText(),
                            IconFont = AppFontsFamilyUtil.CreateMonochrome(command),
                            IconSymbol = command.IconSymbol,
                            CheckStyle = MenuItemStyleEnum.IconCheckBox,
                            ResourceId = command.Id
                        };
                        // Commands with the AppId literal get WmCommandParams; any other AppId
                        // gets AppCommandParams carrying that id.
                        if (command.AppId == "Braverio")
                            menuItem.Command = new WmCommandParams(command.RealCommandId);
                        else
                            menuItem.Command = new AppCommandParams(command.RealCommandId, command.AppId);

                        // Without an icon symbol the entry is shown as a checkable item rather
                        // than an icon check box.
                        if (string.IsNullOrEmpty(command.IconSymbol))
                            menuItem.CheckStyle = MenuItemStyleEnum.Checkable;

                        ShortcutsMap shorutsMap = GuiElements.GuiSettings.GuiSettings.Instance.Shortcuts;

                        // A shortcut already in the map wins. Otherwise the command's default
                        // HotKey string is parsed and also stored as current in the map, so
                        // building a menu can add entries to the shortcut settings.
                        KeyShortcut hotKey = shorutsMap.GetCurrent(command.Id);

                        if (hotKey != null)
                        {
                            menuItem.Shortcut = hotKey.ToString();
                        }
                        else if (!string.IsNullOrEmpty(command.HotKey))
                        {
                            var hotKeyNew = new KeyShortcut(command.HotKey);
                            shorutsMap.SetCurrent(command.Id, hotKeyNew);
                            menuItem.Shortcut = hotKeyNew.ToString();
                        }

                        menuItems.Add(menuItem);
                    }
                    else if (item.ItemType == MenuItemType.SubItemsRoot)
                    {
                        // A submenu's header comes from the command when one exists, or else from
                        // SubMenuHeader; with neither, the whole subtree is left out. Only a
                        // command-backed submenu gets a Command.
                        GuiElements.Common.Models.MenuItem subMenu = null;
                        if (command != null)
                        {
                            subMenu = new GuiElements.Common.Models.MenuItem
                            {
                                Header = command.Header.LocText(),
                                ResourceId = command.Id
                            };
                            if (command.AppId == "Braverio")
                                subMenu.Command = new WmCommandParams(command.RealCommandId);
                            else
                                subMenu.Command = new AppCommandParams(command.RealCommandId, command.AppId);
                        }
                        else if (!string.IsNullOrEmpty(item.SubMenuHeader))
                        {
                            subMenu = new GuiElements.Common.Models.MenuItem
                            {
                                Header = item.SubMenuHeader.LocText()
                            };
                        }

                        if (subMenu != null)
                        {
                            // The submenu's children are built by the same rules from the item's
                            // own Items list, then the submenu is appended.
                            InflateMenu(menuId, subMenu.MenuItems, item.Items);
                            menuItems.Add(subMenu);
                        }
                    }
                    else if (item.ItemType == MenuItemType.Separator)
                    {
                        menuItems.Add(new GuiElements.Common.Models.Separator());
                    }
                }
            }
        }

        /// <summary>
        /// Наполняет модель панели быстрого доступых соответствующими QuickPanelModelItem-ами
        /// </summary>
        public static void InflateQuickPanelModel(QuickPanelModel model, string id)
        {
            // An unknown id does nothing. The model is not cleared here, so items are appended to
            // whatever it already holds.
            if (_resourcesData.QuickPanels.ContainsKey(id))
            {
                InflateQuickPanelModel(model, _resourcesData.QuickPanels[id]);
            }
        }

        /// <summary>
        /// Each item is a tuple: Item1 is the QuickPanelItemType, Item3 holds the id string for the
        /// id-based kinds, and Item2 holds the nested description for mode, menu and combo split
        /// buttons. Those containers are filled by calling this method again with their own
        /// description as the source.
        /// </summary>
        private static void InflateQuickPanelModel(IQuickPanelCollection quickPanelCollection, DescriptionsCollection descriptionCollection)
        {
            foreach (Tuple<object, object, object> item in descriptionCollection.Items)
            {
                if ((QuickPanelItemType)item.Item1 == QuickPanelItemType.Separator)
                {
                    quickPanelCollection.Add(new GuiElements.Common.Models.Separator());
                }
                else if ((QuickPanelItemType)item.Item1 == QuickPanelItemType.Command)
                {
                    CommandDescription command = _resourcesData.GetCommand((string)item.Item3);

                    // As in the other branches, a command id missing from the data is skipped.
                    if (command != null && command.IsAvailable)
                        quickPanelCollection.Add(command);
                }
                else if ((QuickPanelItemType)item.Item1 == QuickPanelItemType.CommandsGroup)
                {
                    // A group's commands are added flat, in group order, skipping missing or
                    // unavailable ones; an unknown group adds nothing.
                    CommandsGroup commandsGroup = _resourcesData.GetCommandsGroup((string)item.Item3);
                    if (commandsGroup != null)
                    {
                        foreach (string commandId in commandsGroup.Items)
                        {
                            CommandDescription command = _resourcesData.GetCommand(commandId);

                            if (command != null && command.IsAvailable)
                                quickPanelCollection.Add(command);
                        }
                    }
                }
                else if ((QuickPanelItemType)item.Item1 == QuickPanelItemType.ModeButton)
                {
                    // Item2 is cast directly, so a payload of another type throws
                    // InvalidCastException. The mode button appears only if its command exists and
                    // is available, and it takes its colour string and children from the
                    // description.
                    ModeButtonDescription modeButton = (ModeButtonDescription)item.Item2;
                    CommandDescription commandDescription = _resourcesData.GetCommand(modeButton.CommandId);
                    if (commandDescription != null && commandDescription.IsAvailable)
                    {
                        QuickPanelModeModel modeModel = new QuickPanelModeModel
                        {
                            Command = new WmCommandParams(commandDescription.RealCommandId),
                            IconSymbol = commandDescription.IconSymbol,
                            ModeColorString = modeButton.Color,
                            ToolTipDefinition = new ToolTipDefinition(commandDescription.Header.LocText(), String.Empty, commandDescription.Id),
                            HideDisabled = commandDescription.HideDisabledInQuickPanel
                        };
                        InflateQuickPanelModel(modeModel, modeButton);
                        quickPanelCollection.Add(modeModel);
                    }
                }
                else if ((QuickPanelItemType)item.Item1 == QuickPanelItemType.MenuButton)
                {
                    MenuButtonDescription menuButton = (MenuButtonDescription)item.Item2;
                    CommandDescription commandDescription = _resourcesData.GetCommand(menuButton.Id);
                    if (commandDescription != null && commandDescription.IsAvailable)
                    {
                        // ShowPopup picks only the model class. Both models get the same command,
                        // icon, tooltip, Uid and HideDisabled and are filled the same way.
                        if (!menuButton.ShowPopup)
                        {
                            QuickPanelMenuButtonModel menuButtonModel = new QuickPanelMenuButtonModel
                            {
                                Command = new WmCommandParams(commandDescription.RealCommandId),
                                IconSymbol = commandDescription.IconSymbol,
                                ToolTipDefinition = new ToolTipDefinition(commandDescription.Header.LocText(), String.Empty, commandDescription.Id),
                                Uid = commandDescription.Id,
                                HideDisabled = commandDescription.HideDisabledInQuickPanel
                            };
                            InflateQuickPanelModel(menuButtonModel, menuButton);
                            quickPanelCollection.Add(menuButtonModel);
                        }
                        else
                        {
                            QuickPanelMenuButtonListModel menuButtonModel = new QuickPanelMenuButtonListModel
                            {
                                Command = new WmCommandParams(commandDescription.RealCommandId),
                                IconSymbol = commandDescription.IconSymbol,
                                ToolTipDefinition = new ToolTipDefinition(commandDescription.Header.LocText(), String.Empty, commandDescription.Id),
                                Uid = commandDescription.Id,
                                HideDisabled = commandDescription.HideDisabledInQuickPanel
                            };
                            InflateQuickPanelModel(menuButtonModel, menuButton);
                            quickPanelCollection.Add(menuButtonModel);
                        }
                    }
                }
                else if ((QuickPanelItemType)item.Item1 == QuickPanelItemType.ComboSplitButton)
                {
                    // A combo split button is added without any command lookup, so it appears even
                    // if none of its children pass the filtering.
                    ComboSplitButtonDescription comboSplitButton = (ComboSplitButtonDescription)item.Item2;
                    QuickPanelComboSplitButtonModel splitButton = new QuickPanelComboSplitButtonModel
                    {
                        Uid = comboSplitButton.Id
                    };
                    InflateQuickPanelModel(splitButton, comboSplitButton);
                    quickPanelCollection.Add(splitButton);
                }
                else if ((QuickPanelItemType)item.Item1 == QuickPanelItemType.OrientationButton)
                {
                    CommandDescription commandDescription = _resourcesData.GetCommand((string)item.Item3);
                    if (commandDescription != null && commandDescription.IsAvailable)
                    {
                        // The orientation model gets an icon, a tooltip and HideDisabled but no
                        // Command. Its tooltip passes null where the other branches pass an empty
                        // string and the id.
                        QuickPanelOrientationModel orientationModel = new QuickPanelOrientationModel
                        {
                            IconSymbol = commandDescription.IconSymbol,
                            ToolTipDefinition = new ToolTipDefinition(commandDescription.Header.LocText(), null, null),
                            HideDisabled = commandDescription.HideDisabledInQuickPanel
                        };
                        quickPanelCollection.Add(orientationModel);
                    }
                }
                else if ((QuickPanelItemType)item.Item1 == QuickPanelItemType.CoordinateBox)
                {
                    CommandDescription commandDescription = _resourcesData.GetCommand((string)item.Item3);
                    if (commandDescription != null && commandDescription.IsAvailable)
                    {
                        // The coordinate models get a command and a tooltip but no icon.
                        QuickPanelCoordModel coordModel = new QuickPanelCoordModel
                        {
                            Command = new WmCommandParams(commandDescription.RealCommandId),
                            ToolTipDefinition = new ToolTipDefinition(commandDescription.Header.LocText(), null, null),
                            HideDisabled = commandDescription.HideDisabledInQuickPanel
                        };
                        quickPanelCollection.Add(coordModel);
                    }
                }
                else if ((QuickPanelItemType)item.Item1 == QuickPanelItemType.CoordinateSystem)
                {
                    CommandDescription commandDescription = _resourcesData.GetCommand((string)item.Item3);
                    if (commandDescription != null && commandDescription.IsAvailable)
                    {
                        QuiPCoordSysModel coordSysModel = new QuiPCoordSysModel
                        {
                            Command = new WmCommandParams(commandDescription.RealCommandId),
                            ToolTipDefinition = new ToolTipDefinition(commandDescription.Header.LocText(), null, null),
                            HideDisabled = commandDescription.HideDisabledInQuickPanel
                        };
                        quickPanelCollection.Add(coordSysModel);
                    }
                }
                else if ((QuickPanelItemType)item.Item1 == QuickPanelItemType.NumericComboBox)
                {
                    CommandDescription commandDescription = _resourcesData.GetCommand((string)item.Item3);
                    if (commandDescription != null && commandDescription.IsAvailable)
                    {
                        // The numeric combo takes RealCommandId through its constructor rather
                        // than through a Command property.
                        ToolBarComboModel numbCombo = new ToolBarComboModel(commandDescription.RealCommandId)
                        {
                            IconSymbol = commandDescription.IconSymbol,
                            HideDisabled = commandDescription.HideDisabledInQuickPanel
                        };
                        quickPanelCollection.Add(numbCombo);
                    }
                }
            }
        }

        /// <summary>
        /// Создает модель (панель) по ресурсному описанию (панели)
        /// </summary>
        public static ToolBarSegmentModel CreateToolBarModel(ToolBarDescription toolBarDescription, int contextId)
        {
            // Returns null for a null description. It also returns null for a toolbar with no
            // items, unless UICustomization reports customize mode, in which case an empty segment
            // is built.
            ToolBarSegmentModel segment = null;
            if (toolBarDescription != null)
            {
                if ((toolBarDescription.Items.Count > 0) || GuiElements.UICustomization.UICustomization.IsCustomizeMode)
                {
                    // The header is localized with the toolbar's AppId. Manual resizing is allowed
                    // only when ManualResize is set and the toolbar holds no control, and IsSystem
                    // is the negation of UserToolBar.
                    segment = new ToolBarSegmentModel
                    {
                        LayoutObjectID = toolBarDescription.Id,
                        AppId = toolBarDescription.AppId,
                        Header = toolBarDescription.Header.LocText(toolBarDescription.AppId),
                        ColumnsCount = toolBarDescription.ColumnsCount,
                        IsManualResizeAllowed = !toolBarDescription.ContainsControl && toolBarDescription.ManualResize,
                        IsCompressed = toolBarDescription.Compressed,
                        IsSystem = !toolBarDescription.UserToolBar
                    };

                    foreach (var item in toolBarDescription.Items)
                    {
                        // Items for which CreateToolBarItem returns null (missing ids, unavailable
                        // commands or unsupported kinds) are left out of the segment.
                        ToolBarItemModel itemModel = CreateToolBarItem(item, contextId);
                        if (itemModel != null)
                        {
                            segment.Add(itemModel);
                        }
                    }
                }
            }
            return segment;
        }

        /// <summary>
        /// Rebuilds an item from an existing item model by its ResourceId. Only Command and
        /// CommandGroup models are handled; other types, and ids no longer found in the data, give
        /// null.
        /// </summary>
        public static ToolBarItemModel CreateToolBarItem(ToolBarItemModel model, int contextId = -1)
        {
            ToolBarItemModel toolBarItem = null;
            switch (model.ItemType)
            {
                case ToolBarItemTypeEnum.Command:
                    CommandDescription commandDescription = ResourcesData.GetCommand(model.ResourceId);
                    if (commandDescription != null)
                    {
                        // Goes through the description overload, so the same availability
                        // filtering applies.
                        toolBarItem = CreateToolBarItem(new ToolBarCommandDescription(commandDescription.Id, commandDescription.AppId), contextId);
                    }
                    break;
                case ToolBarItemTypeEnum.CommandGroup:
                    CommandsGroup commandsGroup = ResourcesData.GetCommandsGroup(model.ResourceId);
                    if (commandsGroup != null)
                    {
                        toolBarItem = CreateToolBarItem(new ToolBarGroupDescription(commandsGroup.Id, commandsGroup.AppId), contextId);
                    }
                    break;
            }
            return toolBarItem;
        }

        /// <summary>
        /// Создает модель кнопки по ресурсному описанию (кнопки)
        /// </summary>
        public static ToolBarItemModel CreateToolBarItem(ToolBarItemDescription description, int contextId)
        {
            ToolBarItemModel item = null;
            switch (description.ToolBarItemType)
            {
                case ToolBarItemTypeEnum.Command:
                    CommandDescription command = ResourcesData.GetCommand(description.Id);
                    if (command != null && command.IsAvailable)
                    {
                        // A single command becomes a split command model holding exactly one menu
                        // item; ContextId is not set for it.
                        ToolBarSplitCommandModel segButton = new ToolBarSplitCommandModel
                        {
                            ResourceId = command.Id,
                            ItemType = ToolBarItemTypeEnum.Command
                        };
                        GuiElements.Common.Models.MenuItem menuItem = CreateToolBarMenuItem(command);
                        segButton.Add(menuItem);

                        item = segButton;
                    }
                    break;
                case ToolBarItemTypeEnum.CommandGroup:
                    CommandsGroup commandsGroup = ResourcesData.GetCommandsGroup(description.Id);
                    if (commandsGroup != null)
                    {
                        // A group becomes one split model holding a menu item for each available
                        // command, tagged with contextId. It is returned even when every command
                        // is filtered out, as an empty split button.
                        ToolBarSplitCommandModel segButton = new ToolBarSplitCommandModel
                        {
                            ResourceId = commandsGroup.Id,
                            ItemType = ToolBarItemTypeEnum.CommandGroup,
                            ContextId = contextId
                        };

                        foreach (string commandId in commandsGroup.Items)
                        {
                            CommandDescription commandDescList = ResourcesData.GetCommand(commandId);
                            if (commandDescList != null && commandDescList.IsAvailable)
                            {
                                GuiElements.Common.Models.MenuItem menuItem = CreateToolBarMenuItem(commandDescList);
                                segButton.Add(menuItem);
                            }
                        }
                        item = segButton;
                    }
                    break;
                case ToolBarItemTypeEnum.SpcScaleControl:
                    // Scale, page and text-box controls send values as TOOLBAR_CONTROL_NEW_VALUE
                    // messages carrying the command's RealCommandId, a zero parameter and the work
                    // view as target. The cast of Item to ControlDescription throws for a payload
                    // of another type.
                    ControlDescription controlScale = (ControlDescription)description.Item;
                    CommandDescription scaleCD = ResourcesData.GetCommand(controlScale.Id);
                    if (scaleCD != null && scaleCD.IsAvailable)
                    {
                        item = new ToolBarScaleModel(new MessageCommandParams(ProcessMessages.TOOLBAR_CONTROL_NEW_VALUE,
                            scaleCD.RealCommandId, 0, MessageTargetEnum.workView));
                    }
                    break;
                case ToolBarItemTypeEnum.SpcPageControl:
                    ControlDescription controlPage = (ControlDescription)description.Item;
                    CommandDescription pageCD = ResourcesData.GetCommand(controlPage.Id);
                    if (pageCD != null && pageCD.IsAvailable)
                    {
                        item = new ToolBarPageModel(new MessageCommandParams(ProcessMessages.TOOLBAR_CONTROL_NEW_VALUE,
                            pageCD.RealCommandId, 0, MessageTargetEnum.workView));
                    }
                    break;
                case ToolBarItemTypeEnum.TextBox:
                    ControlDescription ctrlDesc = (ControlDescription)description.Item;
                    CommandDescription resCommand = ResourcesData.GetCommand(ctrlDesc.Id);
                    if (resCommand != null && resCommand.IsAvailable)
                    {
                        // The text box is created read-only and uses the localized command header.
                        ToolBarTextBoxModel textBox = new ToolBarTextBoxModel
                        {
                            Command = new MessageCommandParams(ProcessMessages.TOOLBAR_CONTROL_NEW_VALUE,
                                resCommand.RealCommandId, 0, MessageTargetEnum.workView),
                            Header = resCommand.Header.LocText(),
                            IsReadOnly = true
                        };
                        item = textBox;
                    }
                    break;
            }
            return item;
        }

        /// <summary>
        /// Builds the menu item used inside toolbar split buttons. It adds an automatic icon when
        /// the command has none, and app icon fonts for commands whose AppId is not the literal.
        /// </summary>
        private static GuiElements.Common.Models.MenuItem CreateToolBarMenuItem(CommandDescription commandDescription)
        {
            // Localized with the command's AppId; the same string is used as header and tooltip
            // title.
            String header = commandDescription.Header.LocText(commandDescription.AppId);
            GuiElements.Common.Models.MenuItem menuItem = new GuiElements.Common.Models.MenuItem
            {
                IconSymbol = commandDescription.IconSymbol,
                Header = header,
                CheckStyle = MenuItemStyleEnum.IconDecorated,
                ToolTipDefinition = new ToolTipDefinition(header, string.Empty, commandDescription.Id),
                ResourceId = commandDescription.Id
            };
            // An automatic icon is built from the localized header: the first letter, plus the
            // capitalized first letter of the second word. Example: "line arc" gives "lA". Empty
            // words from leading or repeated spaces are skipped.
            if (string.IsNullOrEmpty(commandDescription.IconSymbol) && !string.IsNullOrEmpty(commandDescription.Header))
            {
                // The emptiness test is on the raw Header, but the split uses the localized
                // string; if that string splits into nothing, no auto icon or font is set. A
                // single word yields only its first letter, so "Circle" gives "C".
                var piecesOfHeader = header.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (piecesOfHeader.Length > 0)
                {
                    if (piecesOfHeader.Length == 1)
                    {
                        menuItem.IconSymbol = piecesOfHeader[0].Substring(0, 1);
                    }
                    if (piecesOfHeader.Length > 1)
                    {
                        menuItem.IconSymbol = piecesOfHeader[0].Substring(0, 1);
                        menuItem.IconSymbol += piecesOfHeader[1].Substring(0, 1).ToUpper();
                    }
                    menuItem.IsAutoIcon = true;
                    // The AutoIconFont from the application resources is used for both the
                    // monochrome font and the third colour layer.
                    menuItem.IconFont = menuItem.IconColor3Font = (FontFamily)System.Windows.Application.Current.Resources["AutoIconFont"];
                }
            }
            //Формируем имя dll-файла со шрифтами иконок приложения
            if (commandDescription.AppId != "Braverio" && !string.IsNullOrEmpty(commandDescription.IconFont) &&
                !string.IsNullOrEmpty(commandDescription.IconSymbol))
            {
                // This branch and the auto icon never both run: this one needs the description's
                // IconSymbol to be non-empty and the other needs it empty. Fonts are applied only
                // as far as AppFontsFamilyUtil created them, and ForceMonochrome is set whenever
                // the colour fonts were not created.
                AppFontsFamilyUtil appFontsHelper = new AppFontsFamilyUtil(commandDescription.AppId, commandDescription.IconFont, commandDescription.IconColorFonts);
                if (appFontsHelper.IsMonochromeFontCreated)
                    menuItem.IconFont = appFontsHelper.MonochromeFontFamily;
                if (appFontsHelper.IsColorsFontCreated)
                {
                    menuItem.IconAccentFont = appFontsHelper.AccentFontFamily;
                    menuItem.IconColor1Font = appFontsHelper.Color1FontFamily;
                    menuItem.IconColor2Font = appFontsHelper.Color2FontFamily;
                    menuItem.IconColor3Font = appFontsHelper.Color3FontFamily;
                }
                menuItem.ForceMonochrome = !appFontsHelper.IsColorsFontCreated;
            }
            // InvisibleCanExecute is false for both command kinds.
            if (commandDescription.AppId == "Braverio")
                menuItem.Command = new WmCommandParams(commandDescription.RealCommandId)
                {
                    InvisibleCanExecute = false
                };
            else
                menuItem.Command = new AppCommandParams(commandDescription.RealCommandId, commandDescription.AppId)
                {
                    InvisibleCanExecute = false
                };
            // Outside UICustomization's customize mode the item starts with the enabled state
            // cached for its command; in that mode IsEnabled is not set here.
            if (!GuiElements.UICustomization.UICustomization.IsCustomizeMode)
                menuItem.IsEnabled = StateAwareModel.GetEnabledDictionaryState(menuItem.Command);
            return menuItem;
        }

        /// <summary>
        /// Builds a lightweight toolbar model for document preview from the main data; an unknown
        /// id yields an empty model. Only command, mode button, numeric combo and separator items
        /// are produced.
        /// </summary>
        public static DocumentPreviewToolBarModel CreatePreviewToolBarModel(string id)
        {
            DocumentPreviewToolBarModel model = new DocumentPreviewToolBarModel();
            if (_resourcesData.ToolBars.ContainsKey(id))
            {
                foreach (var itemDescription in _resourcesData.ToolBars[id].Items)
                {
                    switch (itemDescription.ToolBarItemType)
                    {
                        case ToolBarItemTypeEnum.Command:
                            // Commands here always get WmCommandParams, whatever their AppId.
                            CommandDescription command = ResourcesData.GetCommand(itemDescription.Id);
                            if (command != null && command.IsAvailable)
                            {
                                String header = command.Header.LocText();
                                ToolBarButtonModel modelItem = new ToolBarButtonModel
                                {
                                    Command = new WmCommandParams(command.RealCommandId)
                                    {
                                        InvisibleCanExecute = false
                                    },
                                    IconSymbol = command.IconSymbol,
                                    Header = header,
                                    IsHeaderVisible = command.ShowHeader,
                                    ToolTipDefinition = new ToolTipDefinition(header, string.Empty, command.Id)
                                };
                                model.Items.Add(modelItem);
                            }
                            break;
                        case ToolBarItemTypeEnum.ModeButton:
                            // A mode button is checked through its own SelfDescription, not
                            // through a command lookup.
                            var modeButton = (ModeButtonDescription)itemDescription.Item;
                            if (modeButton.SelfDescription.IsAvailable)
                            {
                                String modeButtonHeader = modeButton.SelfDescription.Header.LocText();
                                ToolBarSelectorModel modelItem = new ToolBarSelectorModel
                                {
                                    Command = new WmCommandParams(modeButton.SelfDescription.RealCommandId)
                                    {
                                        InvisibleCanExecute = false
                                    },
                                    IconSymbol = modeButton.SelfDescription.IconSymbol,
                                    Header = modeButtonHeader,
                                    IsHeaderVisible = modeButton.SelfDescription.ShowHeader,
                                    ModeBrushString = modeButton.Color,
                                    ToolTipDefinition = new ToolTipDefinition(modeButtonHeader, string.Empty, modeButton.Id)
                                };
                                model.Items.Add(modelItem);
                            }
                            break;
                        case ToolBarItemTypeEnum.NumericComboBox:
                            ControlDescription toolnumerCombo = (ControlDescription)itemDescription.Item;
                            // The combo header is localized with the command's AppId.
                            CommandDescription toolCmd = _resourcesData.GetCommand(toolnumerCombo.Id);
                            if (toolCmd != null && toolCmd.IsAvailable)
                            {
                                ToolBarComboModel numCombo = new ToolBarComboModel(toolCmd.RealCommandId)
                                {
                                    Header = toolCmd.Header.LocText(toolCmd.AppId)
                                };
                                model.Items.Add(numCombo);
                            }
                            break;
                        case ToolBarItemTypeEnum.Separator:
                            // A bare ToolBarElementModel stands for a separator in this model.
                            model.Items.Add(new ToolBarElementModel());
                            break;
                    }
                }
            }
            return model;
        }

        /// <summary>
        /// Создает модель панели инструментов по ресурсному описанию
        /// </summary>
        public static ToolBarSetModel CreateToolBarSetModel(ToolBarSetDescription setDescription,
             GuiElements.ApplicationModels.ToolBarTrayModel oldRibbonModel, int contextId = -1)
        {
            // Both the set's AppId and its header localization use FirstOwner, and IsSystem is the
            // negation of the custom flag.
            ToolBarSetModel setModel = new ToolBarSetModel
            {
                SetID = setDescription.Id,
                Header = setDescription.Header.LocText(setDescription.FirstOwner),
                IconSymbol = setDescription.IconSymbol,
                AppId = setDescription.FirstOwner,
                IsSystem = !setDescription.IsСustom,
            };

            //Формируем имя dll-файла со шрифтами иконок приложения
            if (setModel.AppId != "Braverio" && !string.IsNullOrEmpty(setDescription.IconFont))
            {
                // Same font logic as CreateToolBarMenuItem, except that it needs only IconFont and
                // not an icon symbol.
                AppFontsFamilyUtil appFontsHelper = new AppFontsFamilyUtil(setModel.AppId, setDescription.IconFont, setDescription.IconColorFonts);
                if (appFontsHelper.IsMonochromeFontCreated)
                    setModel.IconFont = appFontsHelper.MonochromeFontFamily;
                if (appFontsHelper.IsColorsFontCreated)
                {
                    setModel.IconAccentFont = appFontsHelper.AccentFontFamily;
                    setModel.IconColor1Font = appFontsHelper.Color1FontFamily;
                    setModel.IconColor2Font = appFontsHelper.Color2FontFamily;
                    setModel.IconColor3Font = appFontsHelper.Color3FontFamily;
                }
                setModel.ForceMonochrome = !appFontsHelper.IsColorsFontCreated;
            }

            foreach (var toolIdStr in setDescription.Items)
            {
                ToolBarSegmentModel segment = null;
                ToolBarDescription toolDesc = ResourcesData.GetToolBar(toolIdStr);
                if (toolDesc != null)
                {
                    // Outside a session, toolbars that contain a control reuse the segment object
                    // from the old ribbon model, as long as that model has items, instead of being
                    // built again. If FindToolBar returns null, that toolbar is left out of the
                    // set.
                    if (!IsCustomizeMode && oldRibbonModel != null && oldRibbonModel.Items.Count > 0 && toolDesc.ContainsControl)
                    {
                        segment = oldRibbonModel.FindToolBar(setDescription.Id, toolDesc.Id);
                    }
                    else
                    {
                        segment = CreateToolBarModel(toolDesc, contextId);
                    }
                    if (segment != null)
                    {
                        setModel.Add(segment); 
                    }
                }
            }
            return setModel;
        }

        /// <summary>
        /// Создает модель ленты по ее ресурсному описанию
        /// </summary>
        public static GuiElements.ApplicationModels.ToolBarTrayModel CreateToolBarTrayModel(string ribbonId, GuiElements.ApplicationModels.ToolBarTrayModel oldRibbonModel, int contextId = -1)
        {
            // Returns an empty model and logs an error when the ribbon id is unknown.
            GuiElements.ApplicationModels.ToolBarTrayModel ribbonModel = new GuiElements.ApplicationModels.ToolBarTrayModel();
            if (ResourcesData.ToolBarTray.ContainsKey(ribbonId))
            {
                ToolBarTrayDescription ribbonDescription = ResourcesData.GetToolBarTray(ribbonId);

                ribbonModel.Id = ribbonDescription.Id;
                ribbonModel.Title = ribbonDescription.Title.LocText();
                ribbonModel.Type = ribbonDescription.Type;
                // The tray's RowsCount becomes the model's VisibleRowsCount.
                ribbonModel.VisibleRowsCount = ribbonDescription.RowsCount;
                ribbonModel.SortingEnabled = ribbonDescription.SortingEnabled;

                // Sets are added in the tray's order. Unknown set ids are skipped, and hidden sets
                // are skipped except during a session, when they are included.
                foreach (string setId in ribbonDescription.Items)
                {
                    ToolBarSetDescription setDescription = ResourcesData.GetToolBarSet(setId);
                    if (setDescription != null)
                    {
                        bool isHiddenSet = ribbonDescription.IsHiddenSet(setId);
                        if (IsCustomizeMode || !isHiddenSet)
                        {
                            ToolBarSetModel setModel = CreateToolBarSetModel(setDescription, oldRibbonModel, contextId);
                            ribbonModel.Add(setModel);
                        }
                    }
                }

                // The set selector holds one button per set; its command carries the set id in SParam.
                if (ribbonModel.NeedSetSelector)
                {
                    ribbonModel.SetSelector = new SetSelectorModel { RibbonId = ribbonModel.Id };
                    foreach (ToolBarSetModel set in ribbonModel.Items)
                    {
                        // During a session each button is a CustomizingSetSelectorButtonModel
                        // carrying the ribbon id, the set id and the IsSystem flag. The command's
                        // first argument is the set's AppId converted by AppIdToUInt.
                        SetSelectorButtonModel button = IsCustomizeMode
                            ? new CustomizingSetSelectorButtonModel(ribbonModel.Id, set.SetID) { IsSystem = set.IsSystem }
                            : new SetSelectorButtonModel();
                        button.Command = new WpfCommandParams(CommandParams.AppIdToUInt(set.AppId), 0, set.SetID);
                        button.Header = set.Header;
                        button.IconSymbol = set.IconSymbol;
                        button.IconFont = set.IconFont;
                        ribbonModel.SetSelector.Add(button);
                    }
                }
            }
            else
            {
                Logger.Instance.Log(TraceEventType.Error, $"Не удалось создать модель ленты id: {ribbonId}, т.к. не найдено ее ресурсное описание.");
            }
            return ribbonModel;
        }

        /// <summary>
        /// Writes an edited segment back into its description and refreshes the UI. During a
        /// session, AddUndo runs before Update and AddRedo after it, and the operation goes on the
        /// undo stack; outside a session no undo entry is made.
        /// </summary>
        public static void ApplyCustomizingToolBar(ToolBarSegmentModel model, GuiElements.LayoutManager.LayoutManager layoutManager)
        {
            if (model != null && layoutManager != null)
            {
                ToolBarDescription desc = ResourcesData.GetToolBar(model.LayoutObjectID);
                if (desc != null)
                {
                    ToolBarChangedOperation toolBarOp = null;
                    // toolBarOp stays null outside a session, and both of its uses are guarded by
                    // IsCustomizeMode.
                    if (IsCustomizeMode)
                    {
                        toolBarOp = new ToolBarChangedOperation(model.LayoutObjectID, layoutManager);
                        toolBarOp.AddUndo();
                    }

                    desc.Update(model);

                    if (IsCustomizeMode)
                    {
                        toolBarOp.AddRedo();
                        UndoStack.Add(toolBarOp);
                    }

                    UpdateUI();
                }
            }
        }

        /// <summary>
        /// Updates two segments as one step. Both AddUndo calls run before either Update and both
        /// AddRedo calls after, and a CombinedOperation puts them on the undo stack as a single
        /// entry. This happens whatever IsCustomizeMode reports.
        /// </summary>
        public static void Customizing_ChangeToolBars(ToolBarSegmentModel model1, ToolBarSegmentModel model2,
            GuiElements.LayoutManager.LayoutManager layoutManager)
        {
            if (model1 != null && model2 != null && layoutManager != null)
            {
                ToolBarChangedOperation toolBarOp1 = new ToolBarChangedOperation(model1.LayoutObjectID, layoutManager);
                toolBarOp1.AddUndo();

                ToolBarChangedOperation toolBarOp2 = new ToolBarChangedOperation(model2.LayoutObjectID, layoutManager);
                toolBarOp2.AddUndo();

                // A segment whose description is missing is not updated, but its operation is
                // still recorded.
                ResourcesData.GetToolBar(model1.LayoutObjectID)?.Update(model1);
                ResourcesData.GetToolBar(model2.LayoutObjectID)?.Update(model2);

                toolBarOp1.AddRedo();
                toolBarOp2.AddRedo();

                CombinedOperation combinedOp = new CombinedOperation(layoutManager);
                combinedOp.Add(toolBarOp1);
                combinedOp.Add(toolBarOp2);
                UndoStack.Add(combinedOp);

                UpdateUI();
            }
        }

        public static void Customizing_AddToolBar(string setId, ToolBarDescription toolBarDescription, GuiElements.LayoutManager.LayoutManager layoutManager)
        {
            // Acts only during a session, with a non-empty set id and non-null arguments. The
            // description is added only when its id is new; otherwise the existing one with that
            // id is used.
            if (IsCustomizeMode && !string.IsNullOrEmpty(setId) && toolBarDescription != null && layoutManager != null)
            {
                if (ResourcesData.GetToolBar(toolBarDescription.Id) == null)
                {
                    ResourcesData.AddToolBar(toolBarDescription);
                }

                // An unknown set id is ignored, but the description and the layout entry are still
                // added.
                ResourcesData.GetToolBarSet(setId)?.AddToolBar(toolBarDescription.Id);

                // The layout entry is keyed by GetSegmentUniqueID of set and toolbar and uses
                // default layout parameters; no UpdateUI call is made here.
                layoutManager.LayoutData.Add(
                    new LayoutObjectRepresentative(ToolBarSetModel.GetSegmentUniqueID(setId, toolBarDescription.Id),
                        toolBarDescription.AppId, default(LayoutParameters), default(LayoutParameters)));
            }
        }

        public static void Customizing_RemoveToolBar(string setId, string toolBarId, GuiElements.LayoutManager.LayoutManager layoutManager)
        {
            if (IsCustomizeMode && !string.IsNullOrEmpty(setId) && !string.IsNullOrEmpty(toolBarId) && layoutManager != null)
            {
                ResourcesData.GetToolBarSet(setId)?.RemoveToolBar(toolBarId);
                layoutManager.LayoutData.Remove(ToolBarSetModel.GetSegmentUniqueID(setId, toolBarId));

                // The description itself is deleted only when no set lists the toolbar any more.
                // For example, with toolbar T in sets S1 and S2, removing it from S1 keeps T, and
                // removing it afterwards from S2 deletes it.
                if (!ResourcesData.ToolBarSet.Values.Any(n => n.Contains(toolBarId)))
                {
                    ResourcesData.RemoveToolBar(toolBarId);
                }
            }
        }

        public static void Customizing_AddToolBarSet(string ribbonId, ToolBarSetDescription setDescription,
            int insertIndex, bool updateModel)
        {
            ToolBarTrayDescription ribbonDescription = ResourcesData.GetToolBarTray(ribbonId);
            if (ribbonDescription != null && setDescription != null)
            {
                // The set description is added to the data before its id is placed in the tray,
                // and an insertIndex of -1 appends. UpdateUI runs only when updateModel is true.
                ResourcesData.AddToolBarSet(setDescription);
                if (insertIndex != -1)
                {
                    ribbonDescription.Insert(insertIndex, setDescription.Id);
                }
                else
                {
                    ribbonDescription.Add(setDescription.Id);
                }

                if (updateModel)
                {
                    UpdateUI();
                }
            }
        }

        public static void Customizing_RemoveToolBarSet(string ribbonId, string setId, bool updateModel)
        {
            ToolBarTrayDescription ribbonDescription = ResourcesData.GetToolBarTray(ribbonId);
            if (ribbonDescription != null)
            {
                ribbonDescription.Remove(setId);
                // The set description is deleted only when no tray lists it any more; an unknown
                // ribbon id does nothing.
                if (!ResourcesData.ToolBarTray.Values.Any(n => n.Contains(setId)))
                {
                    ResourcesData.RemoveToolBarSet(setId);
                }

                if (updateModel)
                {
                    UpdateUI();
                }
            }
        }

        public static void Customizing_MoveToolBarSet(string ribbonId, List<string> setOrder, bool updateModel)
        {
            ToolBarTrayDescription ribbonDescription = ResourcesData.GetToolBarTray(ribbonId);
            if (ribbonDescription != null)
            {
                // Replaces the tray's order with setOrder as given: a set id not in setOrder is no
                // longer in the tray afterwards, and the ids in setOrder are not checked against
                // the data.
                ribbonDescription.ClearItems();
                foreach (string setId in setOrder)
                {
                    ribbonDescription.Add(setId);
                }

                if (updateModel)
                {
                    UpdateUI();
                }
            }
        }

        public static void Customizing_ToolBarSetSorting(string ribbonId, bool sortingEnabled, bool updateModel)
        {
            ToolBarTrayDescription ribbonDescription = ResourcesData.GetToolBarTray(ribbonId);
            if (ribbonDescription != null)
            {
                // Only stores the flag; Customizing_ToolBarSetVisibility reorders sets only while
                // it is false.
                ribbonDescription.SortingEnabled = sortingEnabled;

                if (updateModel)
                {
                    UpdateUI();
                }
            }
        }

        public static void Customizing_ToolBarSetChangeIcon(string setId, string icon)
        {
            ToolBarSetDescription setDescription = ResourcesData.GetToolBarSet(setId);
            if (setDescription != null)
            {
                // Refreshes the UI every time, unlike the methods that take updateModel.
                setDescription.IconSymbol = icon;

                UpdateUI();
            }
        }

        public static void Customizing_ToolBarSetVisibility(string ribbonId, string setId, bool updateModel)
        {
            ToolBarTrayDescription ribbonDescription = ResourcesData.GetToolBarTray(ribbonId);
            ToolBarSetDescription setDescription = ResourcesData.GetToolBarSet(setId);

            if (ribbonDescription != null && setDescription != null)
            {
                // Toggles the set's hidden flag; isHiddenSet holds the new state.
                bool isHiddenSet = !ribbonDescription.IsHiddenSet(setId);
                // With sorting off, the index passed to Move comes from the position of the first
                // hidden set. With A, B, C, D where C and D are hidden, hiding A finds C at 2 and
                // moves A to 1, and showing D moves it to 2. With no hidden sets, hiding B in A,
                // B, C moves it to the last index, 2.
                if (!ribbonDescription.SortingEnabled)
                {
                    int index = -1;
                    for (int i = 0; i < ribbonDescription.Items.Count; i++)
                    {
                        if (ribbonDescription.IsHiddenSet(ribbonDescription.Items[i]))
                        {
                            index = isHiddenSet ? i - 1 : i;
                            break;
                        }
                        else if (i == ribbonDescription.Items.Count - 1)
                        {
                            index = ribbonDescription.Items.Count - 1;
                        }
                    }
                    ribbonDescription.Move(setId, index);
                }

                // The hidden flag is set after the move.
                ribbonDescription.HideSet(setId, isHiddenSet);

                if (updateModel)
                {
                    UpdateUI();
                }
            }
        }

        public static void Customizing_ToolBarSetChangeHeader(string setId, string header)
        {
            ToolBarSetDescription setDescription = ResourcesData.GetToolBarSet(setId);
            if (setDescription != null)
            {
                // The header is stored as given and localized by LocText when the set model is
                // next built.
                setDescription.Header = header;

                UpdateUI();
            }
        }

        public static void RibbonRowsChange(string ribbonId, int rowsCount)
        {
            ToolBarTrayDescription ribbonDescription = ResourcesData.GetToolBarTray(ribbonId);
            if (ribbonDescription != null)
            {
                // The new count reaches the models as VisibleRowsCount when UpdateUI rebuilds the
                // trays.
                ribbonDescription.RowsCount = rowsCount;

                UpdateUI();
            }
        }
    }
}
