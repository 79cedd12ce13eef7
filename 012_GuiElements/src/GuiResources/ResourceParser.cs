/*
 * Loads XML descriptions of GUI resources into one ResourcesData store: commands, command groups,
 * toolbars, toolbar sets, ribbons (toolBarTray), menus, quick panels, context panels, hotkeys and
 * command contexts. ParseBraverioResource reads a fixed folder layout for the main application.
 * ParseApplicationResource reads one XML file that sits beside an application assembly. Both entry
 * points first store their target in the static _resourcesData, and every private parser then
 * reads and writes that field. The stages run in dependency order, because later stages resolve
 * ids against descriptions that earlier stages registered; an unresolved reference is usually
 * logged and dropped instead of thrown. Shared attribute helpers report missing or malformed
 * values through Logger, and OpenXmlFile turns an unreadable file into a logged null.
 */
using GuiElements.Common.Models;
using GuiElements.GuiSettings;
using GuiElements.Localization.Provider;
using GuiElements.ToolBarTray.Model;
using GuiUtils.Debug;
using System;
using System.IO;
using System.Xml;
using Logger = GuiUtils.Debug.Logger;

namespace GuiResources
{
    /// <summary>
    /// Static parser with no instance state apart from _resourcesData. Every Parse* and Fill*
    /// method writes into whatever store the last entry point assigned there.
    /// </summary>
    public static class ResourceParser
    {
        /// <summary>
        /// Target store shared by all private parsers. It is assigned only by ParseBraverioResource
        /// and ParseApplicationResource, so any other method, including the public
        /// ParseContextPanelsInFile, needs one of them to have run first or it dereferences null.
        /// </summary>
        private static ResourcesData _resourcesData;

        // Узлы.
        private const string CommandNode = "command"; // описание команды.
        /// <summary>
        /// Ids under this element are resolved by GetCommandDescription with the owning app id
        /// prefixed. Plain command elements are looked up by their raw id.
        /// </summary>
        private const string AppCommandNode = "appCommand"; // описание команды приложения.
        private const string GroupNode = "group"; // описание группы команд.
        private const string ToolBarNode = "toolBar"; // описание панели инструментов.
        private const string ScaleControlNode = "scaleControl"; // элемент панели инструментов (управление масштабом).
        private const string PageControl = "pageControl"; // элемент панели инструментов (управление страницами).
        private const string NumericComboBoxNode = "numericComboBox"; // элемент панели инструментов (выпадающий список с числами).
        private const string TextBoxNode = "textBox"; // элемент панели инструментов (поле для ввода текста).
        private const string ComboBoxImageNode = "comboBoxImage"; // элемент панели инструментов (выпадающий список с изображениями).
        private const string ComboBoxStyleNode = "comboBoxStyle"; // элемент панели инструментов (выбор стиля).
        private const string ButtonListNode = "buttonList"; // элемент панели инструментов (перечень прикладных кнопок).
        private const string ToolBarSetNode = "toolBarSet"; // описание набора панелей инструментов.
        private const string ToolBarTrayNode = "toolBarTray"; // описание ленты.
        private const string MenuNode = "menu"; // описание меню.
        private const string SeparatorNode = "separator"; // разделитель.
        private const string ItemNode = "item"; // описание элемента меню и панели инструментов.
        private const string AppItemNode = "appItem"; // описание элемента меню и панели инструментов приложения.
        /// <summary>
        /// Becomes a MenuItemType.Menu entry that only records the referenced menu id.
        /// CommandSourceFillCommands resolves it later against the registered menus.
        /// </summary>
        private const string InsertMenuNode = "insertMenu"; // вставка меню.
        private const string QuickPanelNode = "quickPanel"; // описание стандартной панели.
        private const string ModeButtonNode = "modeButton"; // кнопка с параметрами (цвет).
        private const string MenuButtonNode = "menuButton"; // кнопка с выпадающим меню.
        private const string ComboStateButtonNode = "comboStateButton"; // кнопка с выпадающим списком состояний.
        private const string ComboSplitButtonNode = "comboSplitButton"; // кнопка с набором плиток с иконками.
        private const string OrientationButtonNode = "orientationButton"; // кнопка-свитчер ориентации.
        private const string CoordinateBox = "coordinateBox"; // текстовые поля.
        private const string CoordinateSystem = "coordinateSystem"; // выпадающий список с с/к.
        private const string HotkeyNode = "hotkey"; // горячие клавиши.
        private const string SysHotkeyNode = "sysHotkey"; // системные горячие клавиши.
        /// <summary>
        /// Registered by ParseSystemHotKeys as a command group with fixed flags. ParseMenu accepts
        /// it only when that group already exists.
        /// </summary>
        private const string SysHotkeyGroupNode = "sysHotkeyGroup"; // группа системных горячих клавиш.
        private const string ContextNode = "context"; // описание контекста команд.
        private const string ContextPanelNode = "contextPanel"; // описание контекстной панели.
        private const string TopItemsNode = "topItems"; // верхний узел контекстной панели.
        private const string BottomItemsNode = "bottomItems"; // нижний узел контекстной панели.
        /// <summary>
        /// Required name of the root element in context files, and also the name of the folder that
        /// holds them.
        /// </summary>
        private const string ContextsRootNode = "contexts"; // описание контекстов команд.

        // Атрибуты.
        private const string IdAttribute = "id";
        private const string GroupIdAttribute = "groupId";
        private const string CommandAttribute = "command";
        private const string TitleAttribute = "title";
        /// <summary>
        /// Selects which CommandContextList a context file feeds. Files that share the same value
        /// share one list.
        /// </summary>
        private const string VersionAttribute = "version";
        private const string ShowTitleAttribute = "showTitle";
        private const string IconAttribute = "icon";
        private const string ColorAttribute = "color";
        private const string CheckIconAttribute = "checkIcon";
        private const string UncheckIconAttribute = "uncheckIcon";
        private const string HelpDbAttribute = "helpDb";
        private const string DescriptionAttribute = "description";
        private const string AppIconAttribute = "appIcon";
        private const string IconFontAttribute = "iconFont";
        private const string IconAccentFontAttribute = "iconAccentFont";
        private const string IconColor1FontAttribute = "iconColor1Font";
        private const string IconColor2FontAttribute = "iconColor2Font";
        private const string IconColor3FontAttribute = "iconColor3Font";
        private const string AppCheckIconAttribute = "appCheckIcon";
        private const string AppUncheckIconAttribute = "appUncheckIcon";
        private const string HotKeyAttribute = "hotkey";
        /// <summary>
        /// Stored lower-cased for main-application commands, so CheckHotkeys treats group names
        /// that differ only in case as the same group.
        /// </summary>
        private const string HotKeyGroupAttribute = "hotkeyGroup";
        /// <summary>
        /// Clamped by ParseToolBarDescription to the toolbar's child node count.
        /// </summary>
        private const string ColumnsCountAttribute = "columnsCount";
        private const string ManualResizeAttribute = "manualResize";
        private const string CompressedAttribute = "compressed";
        private const string RowsCountAttribute = "rowsCount";
        private const string TypeAttribute = "type";
        private const string HideDisabledAttribute = "hideDisabled";
        private const string CommandsInteractionAttribute = "commandsInteraction";
        private const string NonProcessGroupAttribute = "nonProcessGroup";
        private const string СheckableAttribute = "checkable";
        private const string ShowPopupAttribute = "showPopup";

        /// <summary>
        /// Парсинг описаний контекстов команд.
        /// </summary>
        /// <param name="directory">Путь к ресурсам сборки.</param>
        private static void ParseCommandSource(string directory)
        {
            // Searches recursively for every *.xml file. A missing directory makes EnumerateFiles
            // throw, and that exception reaches the catch in ParseBraverioResource, which skips
            // every remaining stage.
            var files = Directory.EnumerateFiles(directory, "*.xml", SearchOption.AllDirectories);

            foreach (string file in files)
            {
                // Each file has its own try/catch, so a broken context file does not stop the
                // files after it.
                ParseCommandSourceInFile(file);
            }
        }

        /// <summary>
        /// Парсинг описаний контекстов команд в отдельном файле.
        /// </summary>
        /// <param name="file">Путь до файла.</param>
        private static void ParseCommandSourceInFile(string file)
        {
            // Any exception raised while walking this file, for example a null dereference caused
            // by an unexpected structure, is logged as critical. Contexts that were already added
            // to the list before the exception stay there.
            try
            {
                XmlDocument xmlDocument = OpenXmlFile(file);

                // OpenXmlFile has already logged the read error, so the file is skipped quietly.
                if (xmlDocument == null)
                {
                    return;
                }

                XmlElement root = xmlDocument.DocumentElement;
                // Files whose root is not the contexts element are ignored without a log entry, so
                // the folder may hold other XML.
                if (root.Name != ContextsRootNode)
                {
                    return;
                }

                // The attribute is optional. A missing version yields string.Empty, so every file
                // without one feeds the same list.
                string version = GetStringAttribute(root, VersionAttribute, true);
                // One list per version string. The list is created and registered the first time a
                // version appears and reused by later files with the same version.
                CommandContextList list = _resourcesData.CommandSource.GetContextList(version);
                if (list == null)
                {
                    list = new CommandContextList(version);
                    _resourcesData.CommandSource.AddContextList(list);
                }

                // GetElementsByTagName returns matching elements at any depth under the root, not
                // only its direct children.
                XmlNodeList contexts = xmlDocument.GetElementsByTagName(ContextNode);

                foreach (XmlNode contextNode in contexts)
                {
                    // Both attributes are requested as non-optional, so a missing one is logged by
                    // GetStringAttribute and the context is then skipped by the check below.
                    string id = GetStringAttribute(contextNode, IdAttribute, false);
                    string label = GetStringAttribute(contextNode, TitleAttribute, false);
                    // Optional hex code point of the icon glyph. It is empty when absent or when
                    // it cannot be converted.
                    string icon = GetIconAttribute(contextNode, IconAttribute);

                    if (string.IsNullOrEmpty(id) || string.IsNullOrEmpty(label))
                    {
                        continue;
                    }

                    // Contexts listed here always belong to the main application, whose owner id
                    // is "Braverio".
                    CommandContext context = new CommandContext(id, label, "Braverio") {Icon = icon};

                    // Only direct menu and toolBarTray children contribute. Any other child
                    // element is ignored without a log entry.
                    foreach (XmlNode node in contextNode.ChildNodes)
                    {
                        if (node.Name == MenuNode)
                        {
                            // Menus are registered by ParseMenuInDirectory, which runs before
                            // ParseCommandSource. That is why a menu id can be resolved at this
                            // point.
                            string menuId = GetStringAttribute(node, IdAttribute, false);
                            if (string.IsNullOrEmpty(menuId))
                            {
                                continue;
                            }

                            MenuDescription menuDescription = _resourcesData.GetMenu(menuId);
                            if (menuDescription != null)
                            {
                                // Collects every command reachable from the menu, including
                                // inserted menus, submenus, hotkeys and system hotkey groups,
                                // before the menu is recorded as related to this context.
                                CommandSourceFillCommands(context, menuDescription.Items);
                                context.AddRelatedMenuId(menuId);
                            }
                            else
                            {
                                Logger.Instance.Log(System.Diagnostics.TraceEventType.Error,
                                                    $"Не найдено описание меню {menuId}; Файл: {node.BaseURI}");
                            }
                        }
                        else if (node.Name == ToolBarTrayNode)
                        {
                            // Ribbons come from ParseToolBarTrayInDirectory, which also runs
                            // earlier, so a tray id can be resolved here.
                            string trayId = GetStringAttribute(node, IdAttribute, false);
                            if (string.IsNullOrEmpty(trayId))
                            {
                                continue;
                            }

                            ToolBarTrayDescription trayDescription = _resourcesData.GetToolBarTray(trayId);
                            if (trayDescription != null)
                            {
                                // A ribbon contributes command groups only, found through its
                                // toolbar sets and toolbars. Plain command buttons on those
                                // toolbars are not added by this call.
                                CommandSourceFillGroups(context, trayDescription);
                                context.AddRelatedRibbonId(trayId);
                            }
                            else
                            {
                                Logger.Instance.Log(System.Diagnostics.TraceEventType.Error,
                                                    $"Не найдено описание ленты {trayId}; Файл: {node.BaseURI}");
                            }
                        }
                    }

                    // The context is added even if none of its menus or ribbons resolved, in which
                    // case it carries no commands.
                    list.AddContext(context);
                }

                // Добавляем контекст для пользовательских команд.
                list.AddContext(new CommandContext(CommandContext.UtilsContextId, CommandContext.UtilsContextLabel, "Braverio"));
            }
            catch (Exception e)
            {
                // Exception text is logged together with the file path; the stack trace is not
                // included.
                Logger.Instance.Log(System.Diagnostics.TraceEventType.Critical,
                                    $"Ошибка парсинга файла: {file} Exception: {e.Message}");
            }
        }

        /// <summary>
        /// Заполняет список команд контекста, т.к. некоторые команды и группы команд можно добавить непосредственно в контексте.
        /// Предполагается, что все описания команд и групп команд заполнены.
        /// </summary>
        /// <param name="context">Контекст.</param>
        /// <param name="items">Список описаний меню-ленты.</param>
        private static void CommandSourceFillCommands(CommandContext context, System.Collections.Generic.List<MenuItemDescription> items)
        {
            // Walks the item tree recursively. An id is added only when it resolves to a
            // registered command, so separators and items that ParseMenu could not resolve
            // contribute nothing.
            foreach (MenuItemDescription item in items)
            {
                if (item.ItemType == MenuItemType.Item)
                {
                    CommandDescription command = _resourcesData.GetCommand(item.Id);
                    if (command != null)
                    {
                        context.AddCommand(command.Id);
                    }
                }
                else if (item.ItemType == MenuItemType.Menu)
                {
                    // An insertMenu entry: follows the reference into the other menu's items. A
                    // reference to an unknown menu is skipped quietly, because nothing checked it
                    // when the menu was parsed.
                    MenuDescription menu = _resourcesData.GetMenu(item.Id);
                    if (menu == null)
                    {
                        continue;
                    }

                    CommandSourceFillCommands(context, menu.Items);
                }
                else if (item.ItemType == MenuItemType.SubItemsRoot)
                {
                    // A submenu keeps its children in item.Items, which ParseMenu filled
                    // recursively.
                    CommandSourceFillCommands(context, item.Items);
                }
                else if (item.ItemType == MenuItemType.Hotkey ||
                         item.ItemType == MenuItemType.SysHotkey)
                {
                    // Hotkey entries count as commands of the context too, so a command reachable
                    // only through a hotkey still belongs to it.
                    CommandDescription command = _resourcesData.GetCommand(item.Id);
                    if (command != null)
                    {
                        context.AddCommand(command.Id);
                    }
                }
                else if (item.ItemType == MenuItemType.SysHotkeyGroup)
                {
                    // A system hotkey group is expanded into its member command ids, and each
                    // member is checked on its own before it is added.
                    CommandsGroup group = _resourcesData.GetCommandsGroup(item.Id);
                    if (group == null)
                    {
                        continue;
                    }

                    // Group members are plain id strings, so each one is resolved again. A member
                    // without a registered command is dropped without a log entry.
                    foreach (string command in group.Items)
                    {
                        if (_resourcesData.GetCommand(command) != null)
                        {
                            context.AddCommand(command);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Заполняет список групп команд контекста на основе тулбаров ленты.
        /// Предполагается, что все описания групп команд и лент заполнены.
        /// </summary>
        /// <param name="context">Контекст.</param>
        /// <param name="tray">Список групп команд.</param>
        private static void CommandSourceFillGroups(CommandContext context, ToolBarTrayDescription tray)
        {
            // Three-level walk: ribbon, then toolbar set ids, then toolbar ids, then toolbar
            // items. A missing link at any level is skipped quietly, since the fill stages already
            // logged it.
            foreach (string toolBarSetId in tray.Items)
            {
                ToolBarSetDescription toolBarSet = _resourcesData.GetToolBarSet(toolBarSetId);
                if (toolBarSet == null)
                {
                    continue;
                }

                foreach (string toolBarId in toolBarSet.Items)
                {
                    ToolBarDescription toolBar = _resourcesData.GetToolBar(toolBarId);
                    if (toolBar == null)
                    {
                        continue;
                    }

                    foreach (ToolBarItemDescription toolBarItemDescription in toolBar.Items)
                    {
                        // Only items typed CommandGroup are used here. Command, mode-button,
                        // control and separator items are passed over.
                        if (toolBarItemDescription.ToolBarItemType != ToolBarItemTypeEnum.CommandGroup)
                        {
                            continue;
                        }

                        // Group ids were stored in ToolBarGroupDescription by
                        // ParseToolBarDescription, so they normally resolve. The null check covers
                        // a group that was removed or never registered.
                        CommandsGroup group = _resourcesData.GetCommandsGroup(toolBarItemDescription.Id);
                        if (group != null)
                        {
                            context.AddGroup(group.Id);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Парсит ресурсы из указанной директории.
        /// </summary>
        /// <param name="resourcesDirectory">Расположение ресурсов.</param>
        /// <param name="logDirectory">Расположение логов парсинга ресурсов.</param>
        /// <param name="resourcesData">Данные ресурсов КОМПАС.</param>
        public static bool ParseBraverioResource(string resourcesDirectory, string logDirectory, ResourcesData resourcesData)
        {
            // The result stays false unless every stage inside the try finishes without an
            // exception.
            bool result = false;
            // An invalid argument returns before the logger is touched. logDirectory itself is not
            // checked here.
            if (resourcesData == null || string.IsNullOrEmpty(resourcesDirectory))
            {
                return result;
            }

            // Must be assigned before any stage runs, because every private parser dereferences
            // this field.
            _resourcesData = resourcesData;

            // Обязательно включаем сохранение сообщений в лог
            Logger.Instance.SaveLog = true;

            // One try covers all stages, so the first exception ends the whole sequence. The log
            // file is still written after the catch.
            try
            {
                // Folder layout under resourcesDirectory. For example "res" gives "res/commands",
                // "res/toolBarTray/toolBarTray", "res/toolBarTray/toolBarSet",
                // "res/toolBarTray/toolBars", "res/menu/main", "res/contexts", "res/quickPanels"
                // and "res/contextPanels".
                string commandsDirectory = Path.Combine(resourcesDirectory, "commands");

                // 23 версия
                string toolBarTraysDirectory = Path.Combine(resourcesDirectory, ToolBarTrayNode, ToolBarTrayNode);
                string toolBarSetsDirectory = Path.Combine(resourcesDirectory, ToolBarTrayNode, ToolBarSetNode);
                string toolBarsDirectory = Path.Combine(resourcesDirectory, ToolBarTrayNode, "toolBars");
                string menusDirectory = Path.Combine(resourcesDirectory, MenuNode, "main");

                // 23 версия
                string contextsDirectory = Path.Combine(resourcesDirectory, ContextsRootNode);

                string quickPanelsDirectory = Path.Combine(resourcesDirectory, "quickPanels");
                string contextPanelDirectory = Path.Combine(resourcesDirectory, "contextPanels");

                // Commands come first because every later stage looks command ids up.
                ParseCommandsInDirectory(commandsDirectory);
                // Reads group elements from the same commands folder. FillGroupDescription needs
                // the commands registered by the previous step.
                ParseGroupsInDirectory(commandsDirectory, "Braverio");
                // Toolbars resolve commands and groups, so they follow both.
                ParseToolBarsInDirectory(toolBarsDirectory, "Braverio");
                // Null fonts mean that an appIcon on a main-application toolbar set is logged as
                // an error and the plain icon is kept.
                ParseToolBarSetInDirectory(toolBarSetsDirectory, "Braverio", null, null);
                // Ribbons are filled with toolbar set ids, so the sets must exist already. The
                // empty app id means no context is linked.
                ParseToolBarTrayInDirectory(toolBarTraysDirectory, string.Empty);
                // Runs on the menu folder before the menus themselves. ParseMenu accepts hotkey
                // and sysHotkeyGroup entries only when those commands and groups are already
                // registered.
                ParseSystemHotKeys(menusDirectory);
                ParseMenuInDirectory(menusDirectory, string.Empty);
                // Quick panels resolve commands and groups, and their menu buttons can register
                // new commands, so this stage runs after the command and group stages.
                ParseQuickPanelsInDirectory(quickPanelsDirectory);
                ParseContextPanelsInDirectory(contextPanelDirectory, "Braverio");
                // Contexts are built last among the parsers because they resolve menus and ribbons
                // by id.
                ParseCommandSource(contextsDirectory);
                // Runs after contexts because it scans each version list's cumulative context,
                // which only exists once ParseCommandSource has filled the lists.
                CheckHotkeys();

                // Both stores write their command dumps into logDirectory after a successful
                // parse.
                _resourcesData.CommandSource.SaveCommandsToXml(logDirectory);
                _resourcesData.SaveCommandsToXml(logDirectory);

                result = true;
            }
            catch (Exception e)
            {
                // Logs the full exception, including stack trace, and leaves result false.
                Logger.Instance.Log(System.Diagnostics.TraceEventType.Critical, $"Парсинг ресурсов не завершен; Exception: {e}");
            }

            // Сохраняем лог
            Logger.Instance.WriteLogToFile(Path.Combine(logDirectory, "log.txt"));
            // The logger stops keeping messages only after they have been written, and this
            // happens on both success and failure.
            Logger.Instance.SaveLog = false;

            return result;
        }

        /// <summary>
        /// Загрузка ресурсов приложения КОМПАС, должен быть загружен ResourcesSource.ResourceSource.xml
        /// </summary>
        /// <param name="appFullPath">Полный путь до сборки.</param>
        /// <param name="resourcesData">Данные ресурсов.</param>
        public static bool ParseApplicationResource(string appFullPath, ResourcesData resourcesData)
        {
            // Returns true only when the app was not loaded before and every stage of the load ran
            // without an exception.
            bool result = false;
            if (resourcesData == null)
            {
                return false;
            }

            // Assigned before the try because every stage below reads the shared field.
            _resourcesData = resourcesData;
            try
            {
                // The description file shares the assembly's name; for example "apps/draw.dll"
                // becomes "apps/draw.xml".
                string xmlFilepath = Path.ChangeExtension(appFullPath, "xml");
                XmlDocument xmlDocument = OpenXmlFile(xmlFilepath);

                // OpenXmlFile returns null after logging, in which case the method returns false.
                if (xmlDocument != null)
                {
                    XmlNode root = xmlDocument.DocumentElement;
                    // Имеем айди приложения, можно грузить ресурсы
                    if (root?.Attributes != null && root.Attributes[IdAttribute] != null)
                    {
                        // The root id becomes the owner id of everything parsed from this file and
                        // the prefix of its appCommand and appItem ids.
                        string appId = root.Attributes[IdAttribute].Value;

                        // Список путей к сборкам приложений.
                        AppPaths.Instance.Add(appId, appFullPath, true);

                        // приложение еще не было загружено => можно грузить
                        if (!resourcesData.ContainsApp(appId))
                        {
                            // A root without a title makes this line throw. The catch below logs
                            // the exception and the method returns false, after the app path above
                            // has already been added.
                            string title = root.Attributes[TitleAttribute].Value;
                            string appIcon = GetIconAttribute(root, AppIconAttribute);

                            // The font stays empty unless iconFont is given. An empty font later
                            // stops app icons from being applied to commands, toolbar sets and
                            // ribbons.
                            string appFont = string.Empty;
                            // Each colour font is optional and is set only when its attribute
                            // exists. The whole object is later attached to commands and toolbar
                            // sets that use app icons.
                            ColorFonts appColorFonts = new ColorFonts();
                            if (root.Attributes[IconFontAttribute] != null)
                            {
                                appFont = root.Attributes[IconFontAttribute].Value;
                            }

                            if (root.Attributes[IconAccentFontAttribute] != null)
                            {
                                appColorFonts.AccentFont = root.Attributes[IconAccentFontAttribute].Value;
                            }

                            if (root.Attributes[IconColor1FontAttribute] != null)
                            {
                                appColorFonts.Color1Font = root.Attributes[IconColor1FontAttribute].Value;
                            }

                            if (root.Attributes[IconColor2FontAttribute] != null)
                            {
                                appColorFonts.Color2Font = root.Attributes[IconColor2FontAttribute].Value;
                            }

                            if (root.Attributes[IconColor3FontAttribute] != null)
                            {
                                appColorFonts.Color3Font = root.Attributes[IconColor3FontAttribute].Value;
                            }

                            // Файл бд необходимо указывать именно таким образом в файле описания ресурсов, исходя из БД, которые поставляются:
                            // для приложения "basedraw" название указывается как <... helpDb="basedraw_db" ...>, 
                            // а соответствующий файл бд с именем "basedraw_db_" + Settings.Language + ".db" находится в папке с сборкой приложения - ..\basedraw_db_" + Settings.Language + ".db".
                            if (root.Attributes[HelpDbAttribute] != null)
                            {
                                // UpdateAppsHelpDbPath repeats the same path computation for every
                                // app registered in AppPaths.
                                GuiSettings.Instance.AddToolTipDbConnection(
                                    appId,
                                    Path.Combine(
                                        Path.GetDirectoryName(xmlFilepath),
                                        root.Attributes[HelpDbAttribute].Value + "_" + Settings.Language + ".db"));
                            }

                            // Removing first means a repeated load does not leave two contexts
                            // with the same id. Unlike main-application contexts, this context
                            // names the app itself as its owner.
                            CommandContextList contexts = _resourcesData.CommandSource.ContextList;
                            contexts.RemoveContext(appId);
                            // The context has to exist before ParseToolBarsInFile and
                            // ParseToolBarTrayInFile run, because both look it up by appId to link
                            // their toolbars and ribbons.
                            contexts.AddContext(new CommandContext(appId, title, appId) { Icon = appIcon, IconFont = appFont});

                            DictionaryProvider.Instance.LoadAppDictionaries(appId, appFullPath);
                            // Each stage reopens the same file. App commands are parsed first
                            // because groups, toolbars, menus and panels resolve them through the
                            // appId-prefixed key built in GetCommandDescription.
                            ParseAppCommandsInFile(xmlFilepath, appId, appFont, appColorFonts);
                            ParseGroupsInFile(xmlFilepath, appId);
                            ParseToolBarsInFile(xmlFilepath, appId);
                            // Receives the fonts so that appIcon on toolbar sets can be applied.
                            // The toolbar stage above receives no fonts.
                            ParseToolBarSetInFile(xmlFilepath, appId, appFont, appColorFonts);
                            // Ribbons receive only the main font, not the colour fonts.
                            ParseToolBarTrayInFile(xmlFilepath, appId, appFont);
                            ParseMenuInFile(xmlFilepath, appId);
                            ParseContextPanelsInFile(xmlFilepath, appId);
                            result = true;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Instance.Log(System.Diagnostics.TraceEventType.Critical, $"Exception: {e}");
            }

            return result;
        }

        public static void UpdateAppsHelpDbPath()
        {
            // For each app registered in AppPaths, rebuilds the help database path from whatever
            // Settings.Language currently holds. There is no try here; read errors are handled
            // inside OpenXmlFile.
            foreach (string appId in AppPaths.Instance.AppIdList)
            {
                string xmlFilepath = Path.ChangeExtension(AppPaths.Instance.GetAppPath(appId), "xml");
                // An unreadable file is logged by OpenXmlFile and that app is skipped.
                XmlDocument xmlDocument = OpenXmlFile(xmlFilepath);

                if (xmlDocument != null)
                {
                    XmlNode root = xmlDocument.DocumentElement;

                    // Имеем корневую ноду, проверяем наличие атрибутов
                    if (root != null)
                    {
                        // Файл бд необходимо указывать именно таким образом в файле описания ресурсов, исходя из БД, которые поставляются:
                        // для приложения "basedraw" название указывается как <... helpDb="basedraw_db" ...>, 
                        // а соответствующий файл бд с именем "basedraw_db_" + Settings.Language + ".db" находится в папке с сборкой приложения - ..\basedraw_db_" + Settings.Language + ".db".
                        if (root.Attributes[HelpDbAttribute] != null)
                        {
                            // Re-registers the connection for the app id. Whether this replaces an
                            // earlier entry is decided inside GuiSettings.
                            GuiSettings.Instance.AddToolTipDbConnection(
                                appId,
                                Path.Combine(
                                    Path.GetDirectoryName(xmlFilepath),
                                    root.Attributes[HelpDbAttribute].Value + "_" + Settings.Language + ".db"));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Common loader used by every parser. Any read or XML syntax error is logged as critical
        /// and turned into a null return, which every caller checks.
        /// </summary>
        private static XmlDocument OpenXmlFile(string path)
        {
            XmlDocument xmlDocument = null;

            try
            {
                // Dropping comments keeps them out of ChildNodes. Loops such as
                // FillToolBarSetDescription would otherwise log comment nodes as unknown elements.
                XmlReaderSettings settings = new XmlReaderSettings {IgnoreComments = true};
                // The using block disposes the reader, and with it the file handle, even when Load
                // throws.
                using (XmlReader reader = XmlReader.Create(path, settings))
                {
                    xmlDocument = new XmlDocument();
                    xmlDocument.Load(reader);
                }
            }
            catch (Exception e)
            {
                // Discards a partly built document so that callers only ever see a complete one or
                // null.
                xmlDocument = null;
                Logger.Instance.Log(System.Diagnostics.TraceEventType.Critical,
                                    $"Не удалось прочитать xml файл {path}; Exception: {e}");
            }

            return xmlDocument;
        }

        // Получение обязательного атрибута id.
        public static string GetIdAttribute(XmlNode xmlNode)
        {
            // Missing and empty ids are both logged with the node's XML and yield an empty string.
            // Callers test the result with IsNullOrEmpty and skip the node.
            string result = string.Empty;

            // Attributes is null for non-element nodes, and ?. turns that case into a missing id
            // instead of an exception.
            XmlAttribute attribute = xmlNode.Attributes?[IdAttribute];
            if (attribute != null)
            {
                result = attribute.Value;
            }

            if (string.IsNullOrEmpty(result))
            {
                Logger.Instance.Log(System.Diagnostics.TraceEventType.Error,
                                    $"Элемент \"{xmlNode.Name}\" без идентификатора. Файл: {xmlNode.BaseURI}; Строка: {xmlNode.OuterXml}");
            }

            return result;
        }

        // Получение атрибута типа string.
        public static string GetStringAttribute(XmlNode xmlNode, string attributeName, bool optional)
        {
            // optional only controls whether a missing attribute is logged. A present but empty
            // value is returned as-is without a log entry.
            string result = string.Empty;

            XmlAttribute attribute = xmlNode.Attributes?[attributeName];
            if (attribute != null)
            {
                result = attribute.Value;
            }
            else if (!optional)
            {
                Logger.Instance.Log(System.Diagnostics.TraceEventType.Error,
                                    $"Не найден атрибут {attributeName}; Файл: {xmlNode.BaseURI} Строка: {xmlNode.OuterXml}");
            }

            return result;
        }

        // Получение атрибута типа bool.
        private static bool GetBooleanAttribute(XmlNode xmlNode, string attributeName, bool optional, bool defaultValue)
        {
            // A missing attribute returns defaultValue without a log entry.
            bool result = defaultValue;

            XmlAttribute attribute = xmlNode.Attributes?[attributeName];
            if (attribute != null)
            {
                // Used only in the error message. The attribute is known to exist here, so this
                // call never logs a missing attribute.
                string value = GetStringAttribute(xmlNode, attributeName, optional);

                // bool.TryParse accepts "true" or "false" in any letter case, so "True" gives
                // true. A value such as "yes" fails, is logged, and leaves result false, because
                // TryParse overwrites its out argument even when defaultValue was true.
                if (!bool.TryParse(attribute.Value, out result))
                {
                    Logger.Instance.Log(System.Diagnostics.TraceEventType.Error,
                                        $"Значение атрибута {attributeName} = {value} не удается преобразовать в Boolean; Файл: {xmlNode.BaseURI} Строка: {xmlNode.OuterXml}");
                }
            }

            return result;
        }

        // Получение атрибута типа char (по Unicode).
        private static string GetIconAttribute(XmlNode xmlNode, string attributeName)
        {
            // Reads an icon as a hexadecimal Unicode code point. For example "E700" is parsed as
            // 0xE700 = 59136 and returned as a one-character string; code points above FFFF come
            // back as a two-char surrogate pair.
            string attributeValue = string.Empty;
            string result = string.Empty;
            try
            {
                // A missing attribute returns an empty string without a log entry, so icons are
                // optional wherever this helper is used.
                if (xmlNode.Attributes?[attributeName] != null)
                {
                    attributeValue = xmlNode.Attributes?[attributeName].Value;

                    if (!string.IsNullOrEmpty(attributeValue))
                    {
                        // Non-hex text, or a number that is not a valid code point such as a
                        // surrogate value, throws. The catch below logs the raw value and the
                        // result stays empty.
                        result = char.ConvertFromUtf32(Convert.ToInt32(attributeValue, 16));
                    }
                    else
                    {
                        // An attribute that is present but empty is logged as an unset symbol and
                        // yields an empty string.
                        Logger.Instance.Log(System.Diagnostics.TraceEventType.Error, $"Не задан символ атрибута {attributeName}; Файл {xmlNode.BaseURI}; Строка {xmlNode.OuterXml}");
                    }
                }
            }
            catch (Exception)
            {
                Logger.Instance.Log(System.Diagnostics.TraceEventType.Error,
                                    $"Значение атрибута {attributeName} = {attributeValue} не удается преобразовать в символ; Файл {xmlNode.BaseURI}; Строка {xmlNode.OuterXml}");
            }

            return result;
        }

        // Получение атрибута типа uint.
        private static uint GetUInt32Attribute(XmlNode xmlNode, string attributeName)
        {
            // A missing attribute is logged by GetStringAttribute and leaves strVal empty.
            // uint.Parse("") then throws and a second error is logged, so the caller receives 0.
            uint result = 0;
            string strVal = GetStringAttribute(xmlNode, attributeName, false);

            try
            {
                // Negative or too-large values such as "-1" or "4294967296" throw as well and also
                // end as 0.
                result = uint.Parse(strVal);
            }
            catch (Exception)
            {
                Logger.Instance.Log(System.Diagnostics.TraceEventType.Error,
                                    $"Значение атрибута {attributeName} = {strVal} не удается преобразовать в UInt32; Файл: {xmlNode.BaseURI} Строка: {xmlNode.OuterXml}");
            }

            return result;
        }

        // Получение атрибута СheckableAttribute.
        private static MenuItemStyleEnum GetMenuItemStyleAttribute(XmlNode xmlNode)
        {
            // checkable defaults to true, so a command is Checkable unless the attribute is
            // "false". An unparsable value becomes false through GetBooleanAttribute and therefore
            // PlainStyle.
            bool checkableAttribute = GetBooleanAttribute(xmlNode, СheckableAttribute, true, true);
            return !checkableAttribute ? MenuItemStyleEnum.PlainStyle : MenuItemStyleEnum.Checkable;
        }

        // Проверить на задвоенные горячие клавиши.
        private static void CheckHotkeys()
        {
            // One check per version list, so commands that appear only in different versions are
            // never compared with each other.
            foreach (CommandContextList list in _resourcesData.CommandSource.CommandSourceList)
            {
                // Ids of commands already used as the outer command. They are skipped as the inner
                // command so that each conflicting pair is reported once.
                var checkedCommandsIdList = new System.Collections.Generic.List<string>();
                foreach (CommandDescription firstCommandDescription in list.CumulativeContext.Commands)
                {
                    // Commands without a hotkey are still added to the checked list below, even
                    // though they are never compared.
                    var firstHotkey = new GuiElements.Common.Shortcuts.KeyShortcut(firstCommandDescription.HotKey);
                    if (!firstHotkey.IsEmpty)
                    {
                        foreach (CommandDescription commandDescription in list.CumulativeContext.Commands)
                        {
                            // A pair is compared only when the ids differ, the hotkey groups are
                            // equal, and at most one of the two is a system hotkey, so two system
                            // hotkeys never conflict. For example A and B both bound to Ctrl+S in
                            // the same group are reported while A is the outer command; when B is
                            // the outer command, A is already in the checked list.
                            if (firstCommandDescription.Id != commandDescription.Id && 
                                firstCommandDescription.HotKeyGroup == commandDescription.HotKeyGroup &&
                                !(firstCommandDescription.IsSystemHotKey && commandDescription.IsSystemHotKey) &&
                                !checkedCommandsIdList.Contains(commandDescription.Id))
                            {
                                var secondHotkey = new GuiElements.Common.Shortcuts.KeyShortcut(commandDescription.HotKey);
                                // Equality is decided by KeyShortcut's == operator, so hotkeys
                                // written differently in XML can still be compared as the same
                                // key.
                                if (!secondHotkey.IsEmpty && secondHotkey == firstHotkey)
                                {
                                    string firstSystemKey = firstCommandDescription.IsSystemHotKey ? "(Системная)" : string.Empty;
                                    string secondSystemKey = commandDescription.IsSystemHotKey ? "(Системная)" : string.Empty;

                                    Logger.Instance.Log(System.Diagnostics.TraceEventType.Error,
                                                        $"Конфликт горячей клавиши {firstCommandDescription.HotKey}. Команды: {firstCommandDescription.Id} {firstSystemKey}, {commandDescription.Id} {secondSystemKey}; {list.Version}");
                                }
                            }
                        }
                    }

                    // Added after the inner loop, so the current command is excluded from later
                    // inner passes but was still compared against every command in this pass.
                    checkedCommandsIdList.Add(firstCommandDescription.Id);
                }
            }
        }

        // Парсинг групп и описаний команд.

        // Парсинг групп команд в директории.
        private static void ParseGroupsInDirectory(string directory, string appId)
        {
            // Group elements are read from the same commands folder. A missing folder throws and
            // ends ParseBraverioResource's stages.
            var files = Directory.EnumerateFiles(directory, "*.xml", SearchOption.AllDirectories);
            foreach (string file in files)
            {
                ParseGroupsInFile(file, appId);
            }
        }

        // Парсинг групп команд в файле.
        private static void ParseGroupsInFile(string filePath, string appId)
        {
            XmlDocument xmlDocument = OpenXmlFile(filePath);
            if (xmlDocument != null)
            {
                // Finds group elements at any depth in the file.
                XmlNodeList groupNodeList = xmlDocument.GetElementsByTagName(GroupNode);
                foreach (object groupNode in groupNodeList)
                {
                    // GetElementsByTagName yields only elements, so the cast never produces null
                    // here.
                    ParseGroupDescription(groupNode as XmlNode, appId);
                }
            }
        }

        // Парсинг группы команд.
        private static void ParseGroupDescription(XmlNode xmlNode, string appId)
        {
            // Guards against a node that is not a group. Callers in this file pass only group
            // elements.
            if (xmlNode.Name != GroupNode)
            {
                return;
            }

            // An empty group is logged and never registered, so later references to its id fail to
            // resolve.
            if (!xmlNode.HasChildNodes)
            {
                Logger.Instance.Log(System.Diagnostics.TraceEventType.Error,
                                    $"Пустая группа команд {xmlNode.OuterXml}; Файл: {xmlNode.BaseURI}");
                return;
            }

            string id = GetIdAttribute(xmlNode);
            if (string.IsNullOrEmpty(id))
            {
                return;
            }

            // Defaults when attributes are absent: CommandsInteraction true, NonProcessGroup
            // false. An unparsable value becomes false through GetBooleanAttribute.
            CommandsGroup commandsGroup = new CommandsGroup(id, appId)
            {
                CommandsInteraction = GetBooleanAttribute(xmlNode, CommandsInteractionAttribute, true, true),
                NonProcessGroup = GetBooleanAttribute(xmlNode, NonProcessGroupAttribute, true, false)
            };
            // The group is registered before it is filled, and the registered object is the one
            // that gets filled. A rejected duplicate returns here, so its children are never added
            // to any group.
            if (!_resourcesData.AddCommandsGroup(commandsGroup))
            {
                Logger.Instance.Log(System.Diagnostics.TraceEventType.Error,
                                    $"Группа команд {id} уже есть в словаре; Файл: {xmlNode.BaseURI}");
                return;
            }

            // Members are added only if they resolve, so a group whose children are all unknown
            // stays registered but empty.
            FillGroupDescription(xmlNode, commandsGroup);
        }

        // Заполнение описания группы.
        private static void FillGroupDescription(XmlNode groupNode, CommandsGroup commandsGroup)
        {
            // Only command and appCommand children are members. Other elements are skipped without
            // a log entry.
            foreach (XmlNode childNode in groupNode.ChildNodes)
            {
                if (childNode.Name != CommandNode && childNode.Name != AppCommandNode)
                {
                    continue;
                }

                // An appCommand child is resolved with the group's AppId as prefix. A failed
                // lookup is logged inside GetCommandDescription.
                CommandDescription result = GetCommandDescription(childNode, commandsGroup.AppId);
                if (result != null)
                {
                    commandsGroup.Add(result.Id);
                }
            }
        }

        // Получение описания группы команд.
        private static CommandsGroup GetGroupDescription(XmlNode node)
        {
            // Looks a group up by its raw id with no app prefix, so app files reference groups by
            // their plain id. The result is null when the node is not a group, has no id, or the
            // id is unknown.
            CommandsGroup result = null;

            if (node.Name == GroupNode)
            {
                string id = GetIdAttribute(node);
                if (!string.IsNullOrEmpty(id))
                {
                    result = _resourcesData.GetCommandsGroup(id);
                    if (result == null)
                    {
                        Logger.Instance.Log(System.Diagnostics.TraceEventType.Error,
                                            $"Не найдено описание группы команд {id}; Файл: {node.BaseURI}; Строка: {node.OuterXml}");
                    }
                }
            }

            return result;
        }

        // Парсинг описаний команд в директории.
        private static void ParseCommandsInDirectory(string directory)
        {
            // All command files under the folder are read. Each file is opened once here and
            // opened again by ParseGroupsInDirectory.
            var files = Directory.EnumerateFiles(directory, "*.xml", SearchOption.AllDirectories);
            foreach (string file in files)
            {
                ParseCommandsInFile(file);
            }
        }

        // Парсинг описаний команд в файле.
        private static void ParseCommandsInFile(string filePath)
        {
            XmlDocument xmlDocument = OpenXmlFile(filePath);
            if (xmlDocument != null)
            {
                XmlNodeList nodeList = xmlDocument.GetElementsByTagName(CommandNode);
                foreach (object node in nodeList)
                {
                    // Main-application commands get the fixed owner id and no fonts, so the
                    // app-icon branch in ParseCommandDescription never runs for them.
                    ParseCommandDescription(node as XmlNode, "Braverio", null, null);
                }
            }
        }

        // Парсинг описаний команд приложения в файле.
        private static void ParseAppCommandsInFile(string filePath, string appId, string appFont, ColorFonts appColorFonts)
        {
            // Only appCommand elements are read from an application file. Plain command elements
            // there are not registered by this stage.
            XmlDocument xmlDocument = OpenXmlFile(filePath);
            if (xmlDocument != null)
            {
                XmlNodeList nodeList = xmlDocument.GetElementsByTagName(AppCommandNode);
                foreach (object node in nodeList)
                {
                    ParseCommandDescription(node as XmlNode, appId, appFont, appColorFonts);
                }
            }
        }

        // Парсинг описания команды.
        private static void ParseCommandDescription(XmlNode node, string appId, string appFont, ColorFonts appColorFonts)
        {
            // Guards against a node that is neither command nor appCommand. Both callers pass only
            // those elements.
            if (node.Name != CommandNode && node.Name != AppCommandNode)
            {
                return;
            }

            // An element needs its id plus at least one more attribute. A node with null
            // Attributes also returns here, because the lifted comparison with null is false.
            if (!(node.Attributes?.Count > 1))
            {
                return;
            }

            string id = GetIdAttribute(node);
            if (string.IsNullOrEmpty(id))
            {
                return;
            }

            // At least one of title, icon, both check icons, appIcon, or both app check icons is
            // required. Because && binds tighter than ||, hasAppIcon means appIcon alone or
            // appCheckIcon together with appUncheckIcon.
            bool hasHeader = null != node.Attributes[TitleAttribute];
            bool hasIcon = null != node.Attributes[IconAttribute];
            bool hasCheckAndUncheckIcons = null != node.Attributes[CheckIconAttribute] && null != node.Attributes[UncheckIconAttribute];
            bool hasAppIcon = null != node.Attributes[AppIconAttribute] || null != node.Attributes[AppCheckIconAttribute] && null != node.Attributes[AppUncheckIconAttribute];
            if (hasHeader || hasIcon || hasCheckAndUncheckIcons || hasAppIcon)
            {
                CommandDescription commandDescription;
                // The branch depends on the owner. Only main-application commands read showTitle,
                // hotkeyGroup, hideDisabled and checkable, and only app commands read description
                // and RealCommandId.
                if (appId == "Braverio")
                {
                    commandDescription = new CommandDescription(id, appId)
                    {
                        Header = GetStringAttribute(node, TitleAttribute, true),
                        ShowHeader = GetBooleanAttribute(node, ShowTitleAttribute, true, true),
                        IconSymbol = GetIconAttribute(node, IconAttribute),
                        CheckIcon = GetIconAttribute(node, CheckIconAttribute),
                        UncheckIcon = GetIconAttribute(node, UncheckIconAttribute),
                        HotKey = GetStringAttribute(node, HotKeyAttribute, true),
                        HotKeyGroup = GetStringAttribute(node, HotKeyGroupAttribute, true).ToLower(),
                        HideDisabledInQuickPanel =
                            GetBooleanAttribute(node, HideDisabledAttribute, true, false),
                        MenuItemStyle = GetMenuItemStyleAttribute(node)
                    };
                }
                else
                {
                    commandDescription = new CommandDescription(id, appId)
                    {
                        RealCommandId = GetUInt32Attribute(node, IdAttribute),
                        Header = GetStringAttribute(node, TitleAttribute, true),
                        IconSymbol = GetIconAttribute(node, IconAttribute),
                        CheckIcon = GetIconAttribute(node, CheckIconAttribute),
                        UncheckIcon = GetIconAttribute(node, UncheckIconAttribute),
                        HotKey = GetStringAttribute(node, HotKeyAttribute, true),
                        Description = GetStringAttribute(node, DescriptionAttribute, true)
                    };

                    // App icon glyphs are read separately and take effect only as a set, either
                    // appIcon or both check icons. When they apply, all three symbol fields are
                    // replaced, including with empty strings for glyphs that were not given.
                    string icon = GetIconAttribute(node, AppIconAttribute);
                    string checkIcon = GetIconAttribute(node, AppCheckIconAttribute);
                    string uncheckIcon = GetIconAttribute(node, AppUncheckIconAttribute);
                    if (!string.IsNullOrEmpty(icon) || !string.IsNullOrEmpty(checkIcon) && !string.IsNullOrEmpty(uncheckIcon))
                    {
                        // The app icon font is required to draw app glyphs. Without it the
                        // standard icons read above are kept and an error is logged.
                        if (!string.IsNullOrEmpty(appFont))
                        {
                            commandDescription.IconFont = appFont;
                            commandDescription.IconColorFonts = appColorFonts;
                            commandDescription.IconSymbol = icon;
                            commandDescription.CheckIcon = checkIcon;
                            commandDescription.UncheckIcon = uncheckIcon;
                        }
                        else
                        {
                            Logger.Instance.Log(System.Diagnostics.TraceEventType.Error,
                                                $"В команде {id} приложения {appId} используются иконки приложения, но шрифт приложения не задан; Файл: {node.BaseURI}; Строка {node.OuterXml}");
                        }
                    }
                }

                // A false return means the store rejected the id as a duplicate. The error is
                // logged and parsing continues.
                if (!_resourcesData.AddCommand(commandDescription))
                {
                    Logger.Instance.Log(System.Diagnostics.TraceEventType.Error,
                                        $"Описание команды {id} уже есть в словаре; Файл: {node.BaseURI}");
                }
            }
            else
            {
                Logger.Instance.Log(System.Diagnostics.TraceEventType.Error,
                                    $"Не найдены обязательные атрибуты описания команды {id}; Файл: {node.BaseURI}; Строка: {node.OuterXml}");
            }
        }

        // Получение описания команды.
        private static CommandDescription GetCommandDescription(XmlNode node, string appId)
        {
            // Resolves a reference element to a registered command. It accepts command,
            // appCommand, sysHotkey, hotkey and menuButton nodes and returns null for anything
            // else or when the command is not registered.
            CommandDescription result = null;

            if (node.Name == CommandNode || node.Name == AppCommandNode || node.Name == SysHotkeyNode ||
                node.Name == HotkeyNode || node.Name == MenuButtonNode)
            {
                string id = GetIdAttribute(node);
                if (!string.IsNullOrEmpty(id))
                {
                    if (node.Name == AppCommandNode)
                    {
                        // Only appCommand ids are prefixed; for example app "draw" and id "15" are
                        // looked up as "draw_15". Every other element kind uses its raw id.
                        id = appId + "_" + id;
                    }

                    // A missing command is logged with the node's XML, and the caller receives
                    // null.
                    result = _resourcesData.GetCommand(id);
                    if (result == null)
                    {
                        Logger.Instance.Log(System.Diagnostics.TraceEventType.Error,
                                            $"Не найдено описание команды {id}; Файл: {node.BaseURI}; Строка: {node.OuterXml}");
                    }
                }
            }

            return result;
        }

        // Парсинг контекстных панелей в директории.
        private static void ParseContextPanelsInDirectory(string directory, string appId = "Braverio")
        {
            // A missing contextPanels folder throws and ends the remaining stages of
            // ParseBraverioResource.
            var files = Directory.EnumerateFiles(directory, "*.xml", SearchOption.AllDirectories);
            foreach (string file in files)
            {
                ParseContextPanelsInFile(file, appId);
            }
        }

        // Парсинг контекстных панелей.
        public static void ParseContextPanelsInFile(string filePath, string appId = "Braverio")
        {
            // Public, but it writes into _resourcesData, so an entry point must have assigned the
            // store first.
            XmlDocument xmlDocument = OpenXmlFile(filePath);
            if (xmlDocument != null)
            {
                XmlNodeList nodeList = xmlDocument.GetElementsByTagName(ContextPanelNode);
                foreach (XmlNode contextPanelNode in nodeList)
                {
                    // A null result was already logged by ParseContextPanelDescription.
                    ContextPanelDescription contextPanel = ParseContextPanelDescription(contextPanelNode, appId);
                    if (contextPanel == null)
                    {
                        continue;
                    }

                    // A duplicate id is logged and the later panel is not added.
                    if (!_resourcesData.AddContextPanel(contextPanel))
                    {
                        Logger.Instance.Log(System.Diagnostics.TraceEventType.Error,
                                            $"Описание контекстной панели {contextPanel.Id} уже есть в словаре; Файл: {contextPanelNode.BaseURI}");
                    }
                }
            }
        }

        /// <summary>
        /// Builds one context panel from its topItems and bottomItems children. The result is null
        /// when the node is not a context panel, has no children or has no id.
        /// </summary>
        private static ContextPanelDescription ParseContextPanelDescription(XmlNode node, string appId)
        {
            ContextPanelDescription contextPanel = null;

            // A panel without children is rejected, even though a panel with children but no
            // topItems or bottomItems is accepted and stays empty.
            if (node.Name == ContextPanelNode && node.HasChildNodes)
            {
                string id = GetIdAttribute(node);
                if (!string.IsNullOrEmpty(id))
                {
                    contextPanel = new ContextPanelDescription(id, appId);
                    // The indexer returns only the first direct child element with this name. A
                    // second topItems element is ignored.
                    XmlNode topItemsNode = node[TopItemsNode];

                    if (topItemsNode != null)
                    {
                        ParseContextPanelCollection(topItemsNode, contextPanel, ContextPanelCollectionEnum.Top, appId);
                    }

                    XmlNode bottomItemsNode = node[BottomItemsNode];

                    if (bottomItemsNode != null)
                    {
                        ParseContextPanelCollection(bottomItemsNode, contextPanel, ContextPanelCollectionEnum.Bottom,
                                                    appId);
                    }
                }
            }

            // One log entry covers every reason for a null result.
            if (contextPanel == null)
            {
                Logger.Instance.Log(System.Diagnostics.TraceEventType.Error,
                                    $"Не удалось создать описание контекстной панели {node.OuterXml}; Файл: {node.BaseURI}");
            }

            return contextPanel;
        }

        private static void ParseContextPanelCollection(XmlNode node, ContextPanelDescription panelDescription,
                                                        ContextPanelCollectionEnum targetСollection, string appId)
        {
            // Each recognised child adds one or more items to the chosen collection in document
            // order. Unknown children are ignored without a log entry.
            foreach (XmlNode item in node.ChildNodes)
            {
                if (item.Name == CommandNode || item.Name == AppCommandNode)
                {
                    CommandDescription command = GetCommandDescription(item, appId);
                    if (command != null)
                    {
                        // The item is owned by the panel's appId, not by command.AppId.
                        ContextPanelItemDescription contextPanelItem =
                            new ContextPanelItemDescription(command.Id, appId, true, ContextPanelItemTypeEnum.Button);
                        panelDescription.Add(contextPanelItem, targetСollection);
                    }
                }
                else if (item.Name == GroupNode)
                {
                    // Groups are flattened. Each member that resolves becomes its own button,
                    // unlike toolbars, which keep a single group item.
                    CommandsGroup group = GetGroupDescription(item);
                    if (group == null)
                    {
                        continue;
                    }

                    foreach (string commandId in group.Items)
                    {
                        CommandDescription command = _resourcesData.GetCommand(commandId);
                        if (command != null)
                        {
                            ContextPanelItemDescription contextPanelItem =
                                new ContextPanelItemDescription(command.Id, appId, true, ContextPanelItemTypeEnum.Button);
                            panelDescription.Add(contextPanelItem, targetСollection);
                        }
                    }
                }
                else if (item.Name == ComboStateButtonNode)
                {
                    // groupId is required and is logged when missing. The group is looked up by
                    // its raw id.
                    string groupId = GetStringAttribute(item, GroupIdAttribute, false);
                    if (string.IsNullOrEmpty(groupId))
                    {
                        continue;
                    }

                    CommandsGroup group = _resourcesData.GetCommandsGroup(groupId);

                    if (group != null)
                    {
                        ContextPanelComboStateButtonDescription comboStateButton =
                            new ContextPanelComboStateButtonDescription(groupId, appId, true, ContextPanelItemTypeEnum.ComboStateButton);

                        // Member ids are copied without checking that each one resolves to a
                        // command.
                        foreach (string commandId in group.Items)
                        {
                            comboStateButton.Add(commandId);
                        }

                        panelDescription.Add(comboStateButton, targetСollection);
                    }
                    else
                    {
                        Logger.Instance.Log(System.Diagnostics.TraceEventType.Error,
                                            $"Не найдено описание группы команд {groupId}; Файл: {node.BaseURI}; Строка {node.OuterXml}");
                    }
                }
                else if (item.Name == ComboBoxImageNode)
                {
                    string id = GetIdAttribute(item);
                    if (string.IsNullOrEmpty(id))
                    {
                        continue;
                    }

                    // Title is requested as required and logged when missing, but the item is
                    // still added with an empty header.
                    string title = GetStringAttribute(item, TitleAttribute, false);

                    ContextPanelItemDescription contextPanelItem =
                        new ContextPanelItemDescription(id, appId, true, ContextPanelItemTypeEnum.ComboBoxImage)
                        {
                            Header = title
                        };

                    panelDescription.Add(contextPanelItem, targetСollection);
                }
                else if (item.Name == ComboBoxStyleNode)
                {
                    string id = GetIdAttribute(item);
                    if (string.IsNullOrEmpty(id))
                    {
                        continue;
                    }

                    string title = GetStringAttribute(item, TitleAttribute, false);

                    ContextPanelItemDescription contextPanelItem =
                        new ContextPanelItemDescription(id, appId, true, ContextPanelItemTypeEnum.ComboBoxStyle)
                        {
                            Header = title
                        };

                    panelDescription.Add(contextPanelItem, targetСollection);
                }
                else if (item.Name == SeparatorNode)
                {
                    // Separators carry empty id and owner strings. The same pattern is used for
                    // combobox style and button list items above and below.
                    ContextPanelItemDescription contextPanelItem = new ContextPanelItemDescription(string.Empty,
                                                                                                   string.Empty, false,
                                                                                                   ContextPanelItemTypeEnum.Separator);
                    panelDescription.Add(contextPanelItem, targetСollection);
                }
                else if (item.Name == ButtonListNode)
                {
                    // A button list needs only an id and a title; its buttons are not described in
                    // this file.
                    string id = GetIdAttribute(item);
                    if (string.IsNullOrEmpty(id))
                    {
                        continue;
                    }

                    string title = GetStringAttribute(item, TitleAttribute, false);

                    ContextPanelItemDescription contextPanelItem =
                        new ContextPanelItemDescription(id, appId, true, ContextPanelItemTypeEnum.ButtonList)
                        {
                            Header = title
                        };

                    panelDescription.Add(contextPanelItem, targetСollection);
                }
            }
        }

        // Парсинг меню и меню-ленты в директории.
        private static void ParseMenuInDirectory(string directory, string appId)
        {
            // A missing menu folder throws, and in ParseBraverioResource that also stops the
            // quick-panel, context-panel, context and hotkey-check stages.
            var files = Directory.EnumerateFiles(directory, "*.xml", SearchOption.AllDirectories);
            foreach (string file in files)
            {
                ParseMenuInFile(file, appId);
            }
        }

        // Парсинг файла меню и меню-ленты.
        private static void ParseMenuInFile(string file, string appId)
        {
            XmlDocument xmlDocument = OpenXmlFile(file);
            if (xmlDocument != null)
            {
                // All menu elements at any depth are taken, so a menu element nested inside
                // another is registered as a menu of its own.
                XmlNodeList nodes = xmlDocument.GetElementsByTagName(MenuNode);
                foreach (XmlNode node in nodes)
                {
                    string id = GetIdAttribute(node);
                    if (!string.IsNullOrEmpty(id))
                    {
                        // The items are filled before AddMenu. AddMenu's result is not checked, so
                        // a duplicate menu id is not logged here.
                        MenuDescription menuDescription = new MenuDescription {Id = id};
                        ParseMenu(id, node.ChildNodes, menuDescription.Items, appId);
                        _resourcesData.AddMenu(menuDescription);
                    }
                }
            }
        }

        // Парсинг меню и меню-ленты.
        private static void ParseMenu(string menuId, XmlNodeList nodeList,
                                      System.Collections.Generic.List<MenuItemDescription> menuItemsDescription, string appId)
        {
            // Every element child yields exactly one item appended in document order, whether or
            // not it resolved. Non-element children are skipped.
            foreach (XmlNode itemNode in nodeList)
            {
                // Text and other non-element nodes have null Attributes and add no item.
                if (itemNode.Attributes == null)
                {
                    continue;
                }

                MenuItemDescription item = new MenuItemDescription();

                // Разделитель.
                if (itemNode.Name == SeparatorNode)
                {
                    item.ItemType = MenuItemType.Separator;
                }

                // Элемент меню или подменю.
                else if (itemNode.Name == ItemNode || itemNode.Name == AppItemNode)
                {
                    // Any child node makes the item a submenu root. An item with no children is a
                    // plain command item.
                    item.ItemType = itemNode.HasChildNodes ? MenuItemType.SubItemsRoot : MenuItemType.Item;

                    // Read as optional, because submenu roots are identified by title instead of
                    // id.
                    string currentId = GetStringAttribute(itemNode, IdAttribute, true);
                    if (!string.IsNullOrEmpty(currentId))
                    {
                        // The prefix applies only to appItem and only when appId is non-empty. The
                        // main path passes an empty appId, so appItem ids there stay unprefixed.
                        if (itemNode.Name == AppItemNode && !string.IsNullOrEmpty(appId))
                        {
                            currentId = appId + "_" + currentId;
                        }

                        // если ссылка на команду то проверяем наличие команды
                        if (_resourcesData.GetCommand(currentId) != null)
                        {
                            // The id is kept only when the command exists. Otherwise the item is
                            // still appended without an id, and CommandSourceFillCommands adds
                            // nothing for it.
                            item.Id = currentId;
                        }
                        else
                        {
                            Logger.Instance.Log(System.Diagnostics.TraceEventType.Error,
                                                $"Не найдено описание команды {currentId}; Файл: {itemNode.BaseURI}");
                        }
                    }
                    // если это группа то идентификатора не должно быть
                    // зато заголовок - должен
                    else if (itemNode.HasChildNodes)
                    {
                        // если подменю, то в нем должен быть Title
                        string subMenuHeader = GetStringAttribute(itemNode, TitleAttribute, true);
                        // The header is stored only when it is non-empty; otherwise an error is
                        // logged and the submenu has no header.
                        if (!string.IsNullOrEmpty(subMenuHeader))
                        {
                            item.SubMenuHeader = subMenuHeader;
                        }
                        else
                        {
                            Logger.Instance.Log(System.Diagnostics.TraceEventType.Error,
                                                $"Меню: {menuId}. Не найден заголовок подменю; Файл: {itemNode.BaseURI}");
                        }
                    }

                    // Exactly one attribute is expected. For example an item with both id and
                    // title has Count 2 and is logged, but it is still kept with whatever was
                    // resolved.
                    if (itemNode.Attributes.Count != 1)
                    {
                        Logger.Instance.Log(System.Diagnostics.TraceEventType.Error,
                                            $"Меню: {menuId}. Неверный формат элемента {currentId}. Ожидается один атрибут: {IdAttribute} или {TitleAttribute}; Файл: {itemNode.BaseURI}");
                    }

                    // рекурсия для проработки подменю
                    if (itemNode.HasChildNodes)
                    {
                        // Children are parsed into this item's own Items list, with the same
                        // menuId used in log messages.
                        ParseMenu(menuId, itemNode.ChildNodes, item.Items, appId);
                    }
                }

                // Вставка меню.
                else if (itemNode.Name == InsertMenuNode)
                {
                    // Reads the id without a null check, so an insertMenu without an id throws out
                    // of ParseMenuInFile. The referenced menu's existence is not checked here;
                    // CommandSourceFillCommands skips unknown ones.
                    item.Id = itemNode.Attributes[IdAttribute].Value;
                    item.ItemType = MenuItemType.Menu;
                }

                // Горячая клавиша.
                else if (itemNode.Name == HotkeyNode || itemNode.Name == SysHotkeyNode)
                {
                    // горячие клавиши.
                    if (itemNode.Name == HotkeyNode)
                    {
                        // Hotkey ids are used as written, with no app prefix.
                        item.ItemType = MenuItemType.Hotkey;
                    }
                    // системные горячие клавиши.
                    else
                    {
                        item.ItemType = MenuItemType.SysHotkey;
                    }

                    string id = GetStringAttribute(itemNode, IdAttribute, true);
                    if (!string.IsNullOrEmpty(id))
                    {
                        if (_resourcesData.GetCommand(id) != null)
                        {
                            // The id is kept only if a command with it exists. Commands defined by
                            // sysHotkey elements were registered earlier by ParseSystemHotKeys.
                            item.Id = id;
                        }
                        else
                        {
                            Logger.Instance.Log(System.Diagnostics.TraceEventType.Error,
                                                $"При парсинге меню {menuId} не найдено описание горячей клавиши {id}; Файл: {itemNode.BaseURI}");
                        }
                    }
                }

                // Группа горячих клавиш.
                else if (itemNode.Name == SysHotkeyGroupNode)
                {
                    // The type is set even when the id is missing or unknown. Such an item keeps
                    // no id and expands to nothing later.
                    item.ItemType = MenuItemType.SysHotkeyGroup;
                    string id = GetStringAttribute(itemNode, IdAttribute, true);

                    if (!string.IsNullOrEmpty(id))
                    {
                        if (_resourcesData.GetCommandsGroup(id) != null)
                        {
                            item.Id = id;
                        }
                        else
                        {
                            Logger.Instance.Log(System.Diagnostics.TraceEventType.Error,
                                                $"При парсинге меню {menuId} не найдено описание группы горячих клавиш {id}; Файл: {itemNode.BaseURI}");
                        }
                    }
                }
                else
                {
                    // An unknown element is logged but still appended with the item's initial
                    // ItemType.
                    Logger.Instance.Log(System.Diagnostics.TraceEventType.Error,
                                        $"Неизвестный элемент {itemNode.Name} в меню {menuId}; Файл: {itemNode.BaseURI}");
                }

                menuItemsDescription.Add(item);
            }
        }

        // Парсинг стандартных панелей в директории.
        private static void ParseQuickPanelsInDirectory(string directory)
        {
            // Unlike the other directory walkers, this one opens each file itself. A missing
            // folder throws into ParseBraverioResource's catch.
            var files = Directory.EnumerateFiles(directory, "*.xml", SearchOption.AllDirectories);
            foreach (string file in files)
            {
                XmlDocument xmlDocument = OpenXmlFile(file);
                if (xmlDocument != null)
                {
                    XmlNodeList quickPanelNodeList = xmlDocument.GetElementsByTagName(QuickPanelNode);
                    foreach (XmlNode quickPanelNode in quickPanelNodeList)
                    {
                        string id = GetIdAttribute(quickPanelNode);
                        if (!string.IsNullOrEmpty(id))
                        {
                            // The panel is filled first, then registered. AddQuickPanel's result
                            // is not checked, so a duplicate id is not logged here.
                            QuickPanelDescription quickPanel = new QuickPanelDescription(id);
                            ParseQuickPanel(quickPanel, quickPanelNode.ChildNodes, quickPanel.Id);
                            _resourcesData.AddQuickPanel(quickPanel);
                        }
                    }
                }
            }
        }

        // Парсинг элементов стандартной панели.
        private static void ParseQuickPanel(DescriptionsCollection descriptionsCollection, XmlNodeList nodeList, string quickPanelId)
        {
            // Fills one collection and calls itself for mode, menu and combo-split buttons,
            // passing the nested button as the target collection and the same panel id for log
            // messages.
            foreach (XmlNode node in nodeList)
            {
                if (node.Name == SeparatorNode)
                {
                    // Separators carry neither a description object nor an id.
                    descriptionsCollection.Add(QuickPanelItemType.Separator, null, null);
                }
                else if (node.Name == CommandNode)
                {
                    string id = GetIdAttribute(node);
                    if (string.IsNullOrEmpty(id))
                    {
                        continue;
                    }

                    if (_resourcesData.GetCommand(id) != null)
                    {
                        // Only the command id is stored; the description object argument is null
                        // for plain commands.
                        descriptionsCollection.Add(QuickPanelItemType.Command, null, id);
                    }
                    else
                    {
                        Logger.Instance.Log(System.Diagnostics.TraceEventType.Error,
                                            $"Не найдено описание команды {id}; QuickPanel: {quickPanelId}; Файл: {node.BaseURI}");
                    }
                }
                else if (node.Name == GroupNode)
                {
                    string id = GetIdAttribute(node);
                    if (string.IsNullOrEmpty(id))
                    {
                        continue;
                    }

                    if (_resourcesData.GetCommandsGroup(id) != null)
                    {
                        // The group is stored as one item by id and is not flattened into its
                        // commands.
                        descriptionsCollection.Add(QuickPanelItemType.CommandsGroup, null, id);
                    }
                    else
                    {
                        Logger.Instance.Log(System.Diagnostics.TraceEventType.Error,
                                            $"Не найдено описание группы команд {id}; QuickPanel: {quickPanelId}; Файл: {node.BaseURI}");
                    }
                }
                else if (node.Name == ModeButtonNode)
                {
                    // Проверяем, что кнопка с параметрами будет содержать дочерние команды.
                    string id = GetIdAttribute(node);
                    if (string.IsNullOrEmpty(id))
                    {
                        continue;
                    }

                    // Both command and color are required and are logged when missing. A mode
                    // button without either is dropped.
                    string command = GetStringAttribute(node, CommandAttribute, false);
                    string color = GetStringAttribute(node, ColorAttribute, false);
                    if (string.IsNullOrEmpty(command) || string.IsNullOrEmpty(color))
                    {
                        continue;
                    }

                    if (_resourcesData.GetCommand(command) != null)
                    {
                        // Unlike the toolbar version, the quick-panel mode button receives null
                        // instead of the command object and keeps only the command id.
                        ModeButtonDescription modeButtonDescription = new ModeButtonDescription(id, command, null, color);
                        // Children of the mode button go into the button's own collection, not
                        // into the surrounding panel.
                        ParseQuickPanel(modeButtonDescription, node.ChildNodes, quickPanelId);
                        descriptionsCollection.Add(QuickPanelItemType.ModeButton, modeButtonDescription, id);
                    }
                    else
                    {
                        Logger
                            .Instance
                            .Log(System.Diagnostics.TraceEventType.Error,
                                 $"Не найдена команда {command} элемента ModeButton {node.OuterXml}. Файл: {node.BaseURI}");
                    }
                }
                else if (node.Name == MenuButtonNode)
                {
                    string id = GetIdAttribute(node);
                    if (string.IsNullOrEmpty(id))
                    {
                        continue;
                    }
                    // Title and icon are checked as raw strings; only their presence decides
                    // whether the menu button defines its own command.
                    string title = GetStringAttribute(node, TitleAttribute, true);
                    string icon = GetStringAttribute(node, IconAttribute, true);
                    bool showPopup = GetBooleanAttribute(node, ShowPopupAttribute, true, false);

                    if (!string.IsNullOrEmpty(title) && !string.IsNullOrEmpty(icon))
                    {
                        // A self-describing menu button registers a new main-application command
                        // that carries only a header. Unlike the toolbar version, no icon symbol
                        // is stored on it.
                        CommandDescription commandDescription = new CommandDescription(id, "Braverio") {Header = title};

                        // A duplicate id is logged, but the menu button is still created and added
                        // below.
                        if (!_resourcesData.AddCommand(commandDescription))
                        {
                            Logger.Instance.Log(System.Diagnostics.TraceEventType.Error,
                                                $"Описание команды {id} уже есть в словаре; Файл: {node.BaseURI}");
                        }

                        MenuButtonDescription menuButtonDescription = new MenuButtonDescription(id) { ShowPopup = showPopup };
                        ParseQuickPanel(menuButtonDescription, node.ChildNodes, quickPanelId);
                        descriptionsCollection.Add(QuickPanelItemType.MenuButton, menuButtonDescription, id);
                    }
                    else if (GetCommandDescription(node, "Braverio") != null)
                    {
                        // Without its own title and icon, the menu button must reuse a command
                        // already registered under its id. If there is none, GetCommandDescription
                        // logs it and nothing is added.
                        MenuButtonDescription menuButtonDescription = new MenuButtonDescription(id) { ShowPopup = showPopup };
                        ParseQuickPanel(menuButtonDescription, node.ChildNodes, quickPanelId);
                        descriptionsCollection.Add(QuickPanelItemType.MenuButton, menuButtonDescription, id);
                    }
                }
                else if (node.Name == ComboSplitButtonNode)
                {
                    // Проверяем, что кнопка с выпадающим списком будет содержать дочерние команды.
                    string id = GetIdAttribute(node);
                    if (string.IsNullOrEmpty(id))
                    {
                        continue;
                    }

                    // A combo-split button needs only an id, with no command lookup. It is added
                    // with a null id argument, and its children become its tiles.
                    ComboSplitButtonDescription comboSplitButtonDescription = new ComboSplitButtonDescription(id);
                    ParseQuickPanel(comboSplitButtonDescription, node.ChildNodes, quickPanelId);
                    descriptionsCollection.Add(QuickPanelItemType.ComboSplitButton, comboSplitButtonDescription, null);
                }

                else if (node.Name == OrientationButtonNode)
                {
                    string id = GetIdAttribute(node);
                    if (string.IsNullOrEmpty(id))
                    {
                        continue;
                    }

                    // Orientation buttons, coordinate boxes, coordinate-system lists and numeric
                    // combo boxes all need a registered command with the element's own id.
                    if (_resourcesData.GetCommand(id) != null)
                    {
                        descriptionsCollection.Add(QuickPanelItemType.OrientationButton, null, id);
                    }
                    else
                    {
                        Logger.Instance.Log(System.Diagnostics.TraceEventType.Error,
                                            $"Не найдено описание команды {id}; QuickPanel: {quickPanelId}; Файл: {node.BaseURI}");
                    }
                }

                else if (node.Name == CoordinateBox)
                {
                    string id = GetIdAttribute(node);
                    if (string.IsNullOrEmpty(id))
                    {
                        continue;
                    }

                    if (_resourcesData.GetCommand(id) != null)
                    {
                        descriptionsCollection.Add(QuickPanelItemType.CoordinateBox, null, id);
                    }
                    else
                    {
                        Logger.Instance.Log(System.Diagnostics.TraceEventType.Error,
                                            $"Не найдено описание команды {id}; QuickPanel: {quickPanelId}; Файл: {node.BaseURI}");
                    }
                }

                else if (node.Name == CoordinateSystem)
                {
                    string id = GetIdAttribute(node);
                    if (string.IsNullOrEmpty(id))
                    {
                        continue;
                    }

                    if (_resourcesData.GetCommand(id) != null)
                    {
                        descriptionsCollection.Add(QuickPanelItemType.CoordinateSystem, null, id);
                    }
                    else
                    {
                        Logger.Instance.Log(System.Diagnostics.TraceEventType.Error,
                                            $"Не найдено описание команды {id}; QuickPanel: {quickPanelId}; Файл: {node.BaseURI}");
                    }
                }

                else if (node.Name == NumericComboBoxNode)
                {
                    string id = GetIdAttribute(node);
                    if (string.IsNullOrEmpty(id))
                    {
                        continue;
                    }

                    if (_resourcesData.GetCommand(id) != null)
                    {
                        descriptionsCollection.Add(QuickPanelItemType.NumericComboBox, null, id);
                    }
                    else
                    {
                        Logger.Instance.Log(System.Diagnostics.TraceEventType.Error,
                                            $"Не найдено описание команды {id}; QuickPanel: {quickPanelId}; Файл: {node.BaseURI}");
                    }
                }
            }
        }

        // Парсинг панелей инструментов в директории.
        private static void ParseToolBarsInDirectory(string directory, string appId = "Braverio")
        {
            // A missing toolBars folder throws and ends ParseBraverioResource's remaining stages.
            var files = Directory.EnumerateFiles(directory, "*.xml", SearchOption.AllDirectories);
            foreach (string file in files)
            {
                ParseToolBarsInFile(file, appId);
            }
        }

        // Парсинг панелей инструментов в файле.
        private static void ParseToolBarsInFile(string filePath, string appId = "Braverio")
        {
            XmlDocument xmlDocument = OpenXmlFile(filePath);
            if (xmlDocument != null)
            {
                XmlNodeList toolBarNodeList = xmlDocument.GetElementsByTagName(ToolBarNode);
                foreach (XmlNode toolBarNode in toolBarNodeList)
                {
                    // A null result was already logged by ParseToolBarDescription.
                    ToolBarDescription toolBarDescription = ParseToolBarDescription(toolBarNode, appId);
                    if (toolBarDescription == null)
                    {
                        continue;
                    }

                    // A duplicate is logged, but the code still goes on to link the toolbar to the
                    // app context.
                    if (!_resourcesData.AddToolBar(toolBarDescription))
                    {
                        Logger.Instance.Log(System.Diagnostics.TraceEventType.Error,
                                            $"Описание панели инструментов {toolBarDescription.Id} уже есть в словаре; Файл: {toolBarNode.BaseURI}");
                    }

                    // Main-application toolbars are not linked here; main contexts get their
                    // groups through ribbons in ParseCommandSource.
                    if (appId == "Braverio") continue;
                    // The context is the one created by ParseApplicationResource just before this
                    // stage. If it is absent, linking is skipped.
                    CommandContext context = _resourcesData?.CommandSource.ContextList?.GetContext(appId);
                    if (context == null) continue;

                    context.AddFrom(toolBarDescription);
                }
            }
        }

        // Парсинг панели инструментов.
        private static ToolBarDescription ParseToolBarDescription(XmlNode node, string appId)
        {
            ToolBarDescription result = null;

            // The element needs its id plus at least one more attribute; title is checked next.
            if (node.Name == ToolBarNode && node.Attributes?.Count > 1)
            {
                string id = GetIdAttribute(node);

                // A missing title is logged here, and the method then logs a second time below
                // because result stays null.
                if (!string.IsNullOrEmpty(id) && node.Attributes[TitleAttribute] == null)
                {
                    Logger.Instance.Log(System.Diagnostics.TraceEventType.Error,
                                        $"Не найден обязательный атрибут title панели инструментов {id}; Файл: {node.BaseURI}");
                }
                else if (!string.IsNullOrEmpty(id))
                {
                    string title = node.Attributes[TitleAttribute].Value;
                    result = new ToolBarDescription(id, title) {AppId = appId};

                    if (null != node.Attributes[ColumnsCountAttribute])
                    {
                        // int.Parse has no local catch. A non-numeric value throws out of
                        // ParseToolBarsInFile and ends the caller's try block.
                        int columnsCount = int.Parse(node.Attributes[ColumnsCountAttribute].Value);
                        // Clamped to the child node count; for example columnsCount 5 on a toolbar
                        // with 3 children becomes 3 and is logged.
                        if (columnsCount > node.ChildNodes.Count)
                        {
                            columnsCount = node.ChildNodes.Count;
                            Logger.Instance.Log(System.Diagnostics.TraceEventType.Error,
                                                $"Количество колонок не может быть больше количества элементов {node.OuterXml}. Файл: {node.BaseURI}");
                        }

                        result.ColumnsCount = columnsCount;
                    }

                    if (null != node.Attributes[ManualResizeAttribute])
                    {
                        // bool.Parse accepts only true or false in any case. Any other text
                        // throws, just like a bad columnsCount.
                        result.ManualResize = bool.Parse(node.Attributes[ManualResizeAttribute].Value);
                    }

                    if (null != node.Attributes[CompressedAttribute])
                    {
                        result.Compressed = bool.Parse(node.Attributes[CompressedAttribute].Value);
                    }

                    // A toolbar without children is returned valid and empty.
                    if (!node.HasChildNodes)
                    {
                        return result;
                    }

                    foreach (XmlNode toolBarItemNode in node.ChildNodes)
                    {
                        if (toolBarItemNode.Name == CommandNode || toolBarItemNode.Name == AppCommandNode)
                        {
                            // Элемент типа команда обязательно должен быть в описании команд.
                            CommandDescription command = GetCommandDescription(toolBarItemNode, appId);

                            // Если команда найдена, то создаем соответствующий элемент.
                            if (command != null)
                            {
                                // The item keeps the command's own AppId. An appCommand child was
                                // resolved with this toolbar's app prefix.
                                result.Add(new ToolBarCommandDescription(command.Id, command.AppId));
                            }
                        }
                        else if (toolBarItemNode.Name == GroupNode)
                        {
                            // Элемент типа группа команд обязательно должен быть в описании групп команд.
                            CommandsGroup group = GetGroupDescription(toolBarItemNode);

                            // Если группа найдена, то создаем соответствующий элемент.
                            if (group != null)
                            {
                                // Groups are resolved by raw id and keep their own AppId. They
                                // stay a single item, which is what CommandSourceFillGroups later
                                // looks for.
                                result.Add(new ToolBarGroupDescription(group.Id, group.AppId));
                            }
                        }
                        else if (toolBarItemNode.Name == ModeButtonNode)
                        {
                            // Mode buttons need an id, a command and a color. A missing id,
                            // command or color drops the item, and only the missing attributes or
                            // an unknown command are logged.
                            string modeButtonId = GetIdAttribute(toolBarItemNode);
                            if (!string.IsNullOrEmpty(modeButtonId))
                            {
                                string commandId = GetStringAttribute(toolBarItemNode, CommandAttribute, false);
                                string color = GetStringAttribute(toolBarItemNode, ColorAttribute, false);

                                if (!string.IsNullOrEmpty(commandId) && !string.IsNullOrEmpty(color))
                                {
                                    CommandDescription command = _resourcesData.GetCommand(commandId);

                                    if (command != null)
                                    {
                                        // Unlike the quick-panel version, the resolved command
                                        // object is passed along with its id.
                                        ModeButtonDescription modeButton =
                                            new ModeButtonDescription(modeButtonId, command.Id, command, color);
                                        // Mode, control and menu buttons are always owned by
                                        // "Braverio", whatever appId this toolbar has; only
                                        // separators take the toolbar's appId.
                                        ToolBarItemDescription toolBarItemDescription = new ToolBarItemDescription(
                                            modeButtonId, "Braverio", modeButton,
                                            ToolBarItemTypeEnum.ModeButton);
                                        result.Add(toolBarItemDescription);
                                    }
                                    else
                                    {
                                        Logger
                                            .Instance
                                            .Log(System.Diagnostics.TraceEventType.Error,
                                                 $"Не найдена команда {commandId} элемента ModeButton {toolBarItemNode.OuterXml}. Файл: {toolBarItemNode.BaseURI}");
                                    }
                                }
                            }
                        }

                        // Создаем элементы на текущей панели инструментов...
                        else if (toolBarItemNode.Name == ScaleControlNode)
                        {
                            // Scale, page, numeric and text controls need only an id. No command
                            // has to exist for them.
                            string itemId = GetIdAttribute(toolBarItemNode);
                            if (!string.IsNullOrEmpty(itemId))
                            {
                                ControlDescription control = new ControlDescription(itemId);
                                ToolBarItemDescription toolBarItem =
                                    new ToolBarItemDescription(itemId, "Braverio", control,
                                                               ToolBarItemTypeEnum.SpcScaleControl);
                                result.Add(toolBarItem);
                            }
                        }
                        else if (toolBarItemNode.Name == PageControl)
                        {
                            string itemId = GetIdAttribute(toolBarItemNode);
                            if (!string.IsNullOrEmpty(itemId))
                            {
                                ControlDescription control = new ControlDescription(itemId);
                                ToolBarItemDescription toolBarItem =
                                    new ToolBarItemDescription(itemId, "Braverio", control,
                                                               ToolBarItemTypeEnum.SpcPageControl);
                                result.Add(toolBarItem);
                            }
                        }
                        else if (toolBarItemNode.Name == NumericComboBoxNode)
                        {
                            string itemId = GetIdAttribute(toolBarItemNode);
                            if (!string.IsNullOrEmpty(itemId))
                            {
                                ControlDescription control = new ControlDescription(itemId);
                                ToolBarItemDescription toolBarItem =
                                    new ToolBarItemDescription(itemId, "Braverio", control,
                                                               ToolBarItemTypeEnum.NumericComboBox);
                                result.Add(toolBarItem);
                            }
                        }
                        else if (toolBarItemNode.Name == TextBoxNode)
                        {
                            string itemId = GetIdAttribute(toolBarItemNode);
                            if (!string.IsNullOrEmpty(itemId))
                            {
                                ControlDescription control = new ControlDescription(itemId);
                                ToolBarItemDescription toolBarItem =
                                    new ToolBarItemDescription(itemId, "Braverio", control, ToolBarItemTypeEnum.TextBox);
                                result.Add(toolBarItem);
                            }
                        }
                        else if (toolBarItemNode.Name == SeparatorNode)
                        {
                            // Разделитель.
                            ToolBarItemDescription toolBarItem =
                                new ToolBarItemDescription(string.Empty, appId, null, ToolBarItemTypeEnum.Separator);
                            // A separator has an empty id and takes the toolbar's appId.
                            result.Add(toolBarItem);
                        }
                        else if (toolBarItemNode.Name == MenuButtonNode)
                        {
                            // Same two routes as in ParseQuickPanel: define a new command from
                            // title and icon, or reuse a registered command under the same id.
                            string itemId = GetIdAttribute(toolBarItemNode);
                            if (string.IsNullOrEmpty(itemId))
                            {
                                continue;
                            }

                            string itemTitle = GetStringAttribute(toolBarItemNode, TitleAttribute, true);
                            string icon = GetStringAttribute(toolBarItemNode, IconAttribute, true);

                            if (!string.IsNullOrEmpty(itemTitle) && !string.IsNullOrEmpty(icon))
                            {
                                // Presence is checked on the raw strings, but the icon symbol is
                                // parsed as hex. An unparsable icon still defines the command,
                                // only with an empty symbol.
                                CommandDescription commandDescription =
                                    new CommandDescription(itemId, "Braverio")
                                    {
                                        Header = itemTitle,
                                        IconSymbol = GetIconAttribute(toolBarItemNode, IconAttribute)
                                    };

                                if (!_resourcesData.AddCommand(commandDescription))
                                {
                                    Logger.Instance.Log(System.Diagnostics.TraceEventType.Error,
                                                        $"Описание команды {itemId} уже есть в словаре; Файл: {toolBarItemNode.BaseURI}");
                                }

                                // The button is added to the toolbar before its children are
                                // parsed into the same object, so the toolbar item and the parsed
                                // contents are one instance.
                                MenuButtonDescription menuButton = new MenuButtonDescription(itemId);
                                ToolBarItemDescription toolBarItemDescription =
                                    new ToolBarItemDescription(itemId, "Braverio", menuButton,
                                                               ToolBarItemTypeEnum.MenuButton);
                                result.Add(toolBarItemDescription);

                                ParseMenuButton(menuButton, toolBarItemNode.ChildNodes);
                            }
                            else if (GetCommandDescription(toolBarItemNode, "Braverio") != null)
                            {
                                MenuButtonDescription menuButton = new MenuButtonDescription(itemId);
                                ToolBarItemDescription toolBarItemDescription =
                                    new ToolBarItemDescription(itemId, "Braverio", menuButton,
                                                               ToolBarItemTypeEnum.MenuButton);
                                result.Add(toolBarItemDescription);

                                ParseMenuButton(menuButton, toolBarItemNode.ChildNodes);
                            }
                        }
                    }
                }
            }

            // This single log entry covers a wrong element name, too few attributes, a missing id
            // and a missing title.
            if (result == null)
            {
                Logger.Instance.Log(System.Diagnostics.TraceEventType.Error,
                                    $"Не удалось создать описание панели инструментов {node.OuterXml}. Файл: {node.BaseURI}");
            }

            return result;
        }

        /// <summary>
        /// Fills a menu button's drop-down. Only separator, command and group children count,
        /// resolved by raw id with no app prefix; other children are ignored without a log entry.
        /// </summary>
        private static void ParseMenuButton(DescriptionsCollection descriptionsCollection, XmlNodeList nodeList)
        {
            foreach (XmlNode node in nodeList)
            {
                // Разделитель.
                if (node.Name == SeparatorNode)
                {
                    descriptionsCollection.Add(ToolBarItemTypeEnum.Separator, null, null);
                }

                // Элемент типа команда обязательно должен быть в описании команд.
                else if (node.Name == CommandNode)
                {
                    string id = GetIdAttribute(node);
                    if (!string.IsNullOrEmpty(id))
                    {
                        var command = _resourcesData.GetCommand(id);

                        // Если команда найдена, то добавляем в колекцию группы.
                        if (command != null)
                        {
                            // Both the resolved command object and its id are stored in the
                            // collection.
                            descriptionsCollection.Add(ToolBarItemTypeEnum.Command, command, id);
                        }
                        else
                        {
                            Logger.Instance.Log(System.Diagnostics.TraceEventType.Error,
                                                $"Не найдено описание команды {id}; Файл: {node.BaseURI}");
                        }
                    }
                }
                // Элемент типа группа команд обязательно должен быть в 
                // описании групп команд.
                else if (node.Name == GroupNode)
                {
                    string id = GetIdAttribute(node);
                    if (!string.IsNullOrEmpty(id))
                    {
                        var group = _resourcesData.GetCommandsGroup(id);

                        // Если группа найдена, то добавляем в колекцию группы.
                        if (group != null)
                        {
                            // Groups stay whole items here. They are not expanded into their
                            // commands.
                            descriptionsCollection.Add(ToolBarItemTypeEnum.CommandGroup, group, id);
                        }
                        else
                        {
                            Logger.Instance.Log(System.Diagnostics.TraceEventType.Error,
                                                $"Не найдено описание группы команд {id}; Файл: {node.BaseURI}");
                        }
                    }
                }
            }
        }

        // Парсинг наборов панелей инструментов в директории.
        private static void ParseToolBarSetInDirectory(string directory, string appId, string appFont, ColorFonts appColorFonts)
        {
            // A missing toolBarSet folder throws and ends ParseBraverioResource's remaining
            // stages.
            var files = Directory.EnumerateFiles(directory, "*.xml", SearchOption.AllDirectories);
            foreach (string file in files)
            {
                ParseToolBarSetInFile(file, appId, appFont, appColorFonts);
            }
        }

        //Парсинг наборов панелей инструментов в файле.
        private static void ParseToolBarSetInFile(string filePath, string appId, string appFont, ColorFonts appColorFonts)
        {
            XmlDocument xmlDocument = OpenXmlFile(filePath);
            if (xmlDocument != null)
            {
                // One node list is used for two passes over the same elements.
                XmlNodeList toolBarSetNode = xmlDocument.GetElementsByTagName(ToolBarSetNode);

                // Сначала парсим все описания наборов панелей инструментов в файле.
                foreach (object toolBarNode in toolBarSetNode)
                {
                    // Pass one registers or extends every set in the file before any is filled, so
                    // pass two can find each set by id.
                    ParseToolBarSetDescription(toolBarNode as XmlNode, appId, appFont, appColorFonts);
                }

                // После того, как все описания успешно подгружены, наполняем наборы описаниями панелей инструментов.
                foreach (object toolBarNode in toolBarSetNode)
                {
                    // Pass two adds toolbars. Toolbars were parsed by an earlier stage in both
                    // entry points, so their ids resolve.
                    FillToolBarSetDescription(toolBarNode as XmlNode);
                }
            }
        }

        // Парсинг набора панелей инструментов.
        private static void ParseToolBarSetDescription(XmlNode node, string appId, string appFont, ColorFonts appColorFonts)
        {
            // The element needs its id plus at least one more attribute.
            if (node.Name != ToolBarSetNode || !(node.Attributes?.Count > 1))
            {
                return;
            }

            string id = GetIdAttribute(node);
            if (string.IsNullOrEmpty(id))
            {
                return;
            }
            // Title is required, plus either icon or appIcon. Missing ones are logged and the set
            // is not registered.
            if (null == node.Attributes[TitleAttribute] || (null == node.Attributes[IconAttribute] &&
                                                            null == node.Attributes[AppIconAttribute]))
            {
                Logger.Instance.Log(System.Diagnostics.TraceEventType.Error,
                                    $"В описании набора панелей инструментов {id} не найдены обязательные атрибуты: {TitleAttribute} или {IconAttribute}/{AppIconAttribute}. Файл: {node.BaseURI}");
                return;
            }

            // An existing set referenced again with children is not recreated. The new app is only
            // added as an owner, and the second pass appends that app's toolbars to the existing
            // set.
            ToolBarSetDescription toolBarSetDescription = _resourcesData.GetToolBarSet(id);
            if (toolBarSetDescription != null && node.HasChildNodes)
            {
                toolBarSetDescription.AddOwner(appId);
                return;
            }

            // Reached for a new set or for a childless reference to an existing one. In the second
            // case AddToolBarSet below rejects the id and logs it.
            string title = node.Attributes[TitleAttribute].Value;
            toolBarSetDescription = new ToolBarSetDescription
            {
                Id = id, Header = title, IconSymbol = GetIconAttribute(node, IconAttribute)
            };

            // Only sets that list toolbars record this app as an owner.
            if (node.HasChildNodes)
            {
                toolBarSetDescription.AddOwner(appId);
            }

            // The app icon replaces the plain icon only when an app font exists; the colour fonts
            // are copied along with it.
            string appIcon = GetIconAttribute(node, AppIconAttribute);

            if (!string.IsNullOrEmpty(appIcon))
            {
                if (!string.IsNullOrEmpty(appFont))
                {
                    toolBarSetDescription.IconFont = appFont;
                    toolBarSetDescription.IconColorFonts = appColorFonts;
                    toolBarSetDescription.IconSymbol = appIcon;
                }
                else
                {
                    Logger.Instance.Log(System.Diagnostics.TraceEventType.Error,
                                        $"Используется иконка приложения {appId}, но шрифт приложения не задан; Файл: {node.BaseURI}; Строка {node.OuterXml}");
                }
            }

            if (!_resourcesData.AddToolBarSet(toolBarSetDescription))
            {
                Logger.Instance.Log(System.Diagnostics.TraceEventType.Error,
                                    $"Набор панелей инструментов {id} уже есть в словаре; Файл: {node.BaseURI};");
            }
        }

        // Заполнить описание набора панелей инструментов.
        private static void FillToolBarSetDescription(XmlNode toolBarSetNode)
        {
            // A set without children has nothing to add, so the pass returns quietly.
            if (toolBarSetNode.Name != ToolBarSetNode || !toolBarSetNode.HasChildNodes)
            {
                return;
            }

            string id = GetIdAttribute(toolBarSetNode);
            if (string.IsNullOrEmpty(id))
            {
                return;
            }

            // A set rejected in pass one by missing attributes is logged again here as not found.
            ToolBarSetDescription toolBarSetDescription = _resourcesData.GetToolBarSet(id);
            if (toolBarSetDescription == null)
            {
                Logger.Instance.Log(System.Diagnostics.TraceEventType.Error,
                                    $"Не найдено описание набора тулбаров {id}; Файл: {toolBarSetNode.BaseURI}; Строка: {toolBarSetNode.OuterXml}");
                return;
            }

            foreach (XmlNode toolBarNode in toolBarSetNode.ChildNodes)
            {
                // Any child other than toolBar is logged and skipped.
                if (toolBarNode.Name != ToolBarNode)
                {
                    Logger.Instance.Log(System.Diagnostics.TraceEventType.Error,
                                        $"Набор панелей инструментов {id} содержит неопознанные элементы; Файл: {toolBarNode.BaseURI}; Строка: {toolBarNode.OuterXml}");
                    continue;
                }

                string toolBarId = GetIdAttribute(toolBarNode);
                if (string.IsNullOrEmpty(toolBarId))
                {
                    continue;
                }

                // The toolbar must already be registered, otherwise it is logged and left out of
                // the set.
                if (_resourcesData.GetToolBar(toolBarId) != null)
                {
                    toolBarSetDescription.AddToolBar(toolBarId);
                }
                else
                {
                    Logger.Instance.Log(System.Diagnostics.TraceEventType.Error,
                                        $"Не найдено описание панели инструментов {toolBarId} в наборе {id}; Файл: {toolBarNode.BaseURI}; Строка: {toolBarNode.OuterXml}");
                }
            }
        }

        // Парсинг ленты в директории.
        private static void ParseToolBarTrayInDirectory(string directory, string appId)
        {
            // The empty font passed below means a main-application ribbon with appIcon is logged
            // and keeps its plain icon.
            var files = Directory.EnumerateFiles(directory, "*.xml", SearchOption.AllDirectories);
            foreach (string file in files)
            {
                ParseToolBarTrayInFile(file, appId, string.Empty);
            }
        }

        // Парсинг панелей инструментов в файле.
        private static void ParseToolBarTrayInFile(string filePath, string appId, string appFont)
        {
            XmlDocument xmlDocument = OpenXmlFile(filePath);
            if (xmlDocument != null)
            {
                // One node list is used for two passes, as in ParseToolBarSetInFile.
                XmlNodeList toolBarTrayNode = xmlDocument.GetElementsByTagName(ToolBarTrayNode);
                // The context is resolved once per file from appId. In the main path appId is
                // empty, and whatever GetContext returns for it is passed on.
                CommandContext context = _resourcesData?.CommandSource.ContextList?.GetContext(appId);
                // Сначала парсим все описания лент панелей инструментов в файле.
                foreach (object toolBarNode in toolBarTrayNode)
                {
                    // Pass one registers every ribbon in the file and links each one to the
                    // context when there is one.
                    ParseToolBarTrayDescription(toolBarNode as XmlNode, context, appFont);
                }

                // После того, как все описания успешно подгружены, наполняем ленты описаниями наборов панелей инструментов.
                foreach (object toolBarNode in toolBarTrayNode)
                {
                    // Pass two adds toolbar set ids, which were registered by the previous stage.
                    FillToolBarTrayDescription(toolBarNode as XmlNode);
                }
            }
        }

        // Парсинг ленты панелей инструментов.
        private static void ParseToolBarTrayDescription(XmlNode toolBarTrayNode, CommandContext context, string appFont)
        {
            // The element needs its id plus at least one more attribute.
            if (toolBarTrayNode.Name != ToolBarTrayNode || !(toolBarTrayNode.Attributes?.Count > 1))
            {
                return;
            }

            string id = GetIdAttribute(toolBarTrayNode);
            if (string.IsNullOrEmpty(id))
            {
                return;
            }

            // Multiline is the default only when type is absent. For an unknown value,
            // Enum.TryParse sets type to default(RibbonTypeEnum) before it is used below.
            RibbonTypeEnum type = RibbonTypeEnum.Multiline;
            string typeStr = GetStringAttribute(toolBarTrayNode, TypeAttribute, true);
            if (!string.IsNullOrEmpty(typeStr) && !Enum.TryParse(typeStr, out type))
            {
                Logger.Instance.Log(System.Diagnostics.TraceEventType.Error,
                                    $"Указан неизвестный тип ленты {id}; Файл: {toolBarTrayNode.BaseURI}");
            }

            // Title is requested as required and logged if missing, but the ribbon is still built
            // with an empty title. AppId is empty when there is no context.
            ToolBarTrayDescription toolBarTrayDescription = new ToolBarTrayDescription
            {
                Id = id,
                Title = GetStringAttribute(toolBarTrayNode, TitleAttribute, false),
                Icon = GetIconAttribute(toolBarTrayNode, IconAttribute),
                Type = type,
                AppId = string.IsNullOrEmpty(context?.AppId) ? string.Empty : context.AppId
            };

            // An app icon applies only together with an app font. Ribbons take only the main font,
            // not the colour fonts.
            string appIcon = GetIconAttribute(toolBarTrayNode, AppIconAttribute);

            if (!string.IsNullOrEmpty(appIcon))
            {
                if (!string.IsNullOrEmpty(appFont))
                {
                    toolBarTrayDescription.IconFont = appFont;
                    toolBarTrayDescription.Icon = appIcon;
                }
                else
                {
                    Logger.Instance.Log(System.Diagnostics.TraceEventType.Error,
                                        $"Используется иконка приложения {(string.IsNullOrEmpty(context?.AppId) ? "Неизвестное приложение" : context.AppId)}, но шрифт приложения не задан; Файл: {toolBarTrayNode.BaseURI}; Строка {toolBarTrayNode.OuterXml}");
                }
            }

            // rowsCount is read only for multiline ribbons; int.Parse throws on a non-numeric
            // value. Linear ribbons are forced to one row, and other types keep the description's
            // own default.
            if (toolBarTrayNode.Attributes[RowsCountAttribute] != null && type == RibbonTypeEnum.Multiline)
            {
                toolBarTrayDescription.RowsCount = int.Parse(toolBarTrayNode.Attributes[RowsCountAttribute].Value);
            }
            else if (type == RibbonTypeEnum.Linear)
            {
                toolBarTrayDescription.RowsCount = 1;
            }

            // A duplicate is logged, but the id is still linked to the context below.
            if (!_resourcesData.AddToolBarTray(toolBarTrayDescription))
            {
                Logger.Instance.Log(System.Diagnostics.TraceEventType.Error,
                                    $"Лента панелей инструментов {id} уже есть в словаре; Файл: {toolBarTrayNode.BaseURI}");
            }

            // Records the ribbon as related to the app context. ParseCommandSource does the same
            // for main-application contexts.
            if (context != null) context.AddRelatedRibbonId(id);
        }

        // Заполнить описание ленты.
        private static void FillToolBarTrayDescription(XmlNode toolBarTrayNode)
        {
            // A ribbon without children has no sets to add.
            if (toolBarTrayNode.Name != ToolBarTrayNode || !toolBarTrayNode.HasChildNodes)
            {
                return;
            }

            string id = GetIdAttribute(toolBarTrayNode);
            if (string.IsNullOrEmpty(id))
            {
                return;
            }

            // Unlike the toolbar-set fill, a ribbon missing from the store is skipped without a
            // log entry.
            ToolBarTrayDescription toolBarTrayDescription = _resourcesData.GetToolBarTray(id);
            if (toolBarTrayDescription == null)
            {
                return;
            }

            foreach (XmlNode toolBarSetNode in toolBarTrayNode.ChildNodes)
            {
                // Any child other than toolBarSet is logged and skipped.
                if (toolBarSetNode.Name != ToolBarSetNode)
                {
                    Logger.Instance.Log(System.Diagnostics.TraceEventType.Error,
                                        $"Описание ленты панелей инструментов {id} содержит неопознанные элементы; Файл: {toolBarTrayNode.BaseURI}; Строка: {toolBarTrayNode.OuterXml}");
                    continue;
                }

                string toolBarSetId = GetIdAttribute(toolBarSetNode);
                if (string.IsNullOrEmpty(toolBarSetId))
                {
                    continue;
                }

                // The set must already be registered. ParseToolBarSetInDirectory runs before the
                // ribbons in the main path and ParseToolBarSetInFile does so in the app path.
                if (_resourcesData.GetToolBarSet(toolBarSetId) != null)
                {
                    toolBarTrayDescription.Add(toolBarSetId);
                }
                else
                {
                    Logger.Instance.Log(System.Diagnostics.TraceEventType.Error,
                                        $"Не найдено описание набора тулбаров {toolBarSetId} в ленте {id}; Файл: {toolBarTrayNode.BaseURI}; Строка: {toolBarTrayNode.OuterXml}");
                }
            }
        }

        // Парсинг системных горячих клавиш в директории.
        private static void ParseSystemHotKeys(string directory)
        {
            // Reads the menu folder, which ParseMenuInDirectory reads again afterwards. A missing
            // folder throws into ParseBraverioResource's catch.
            var files = Directory.EnumerateFiles(directory, "*.xml", SearchOption.AllDirectories);

            foreach (string file in files)
            {
                XmlDocument xmlDocument = OpenXmlFile(file);
                if (xmlDocument == null)
                {
                    continue;
                }

                // Ищем системные команды.
                XmlNodeList sysHotkeyNodeList = xmlDocument.GetElementsByTagName(SysHotkeyNode);
                // The search also returns sysHotkey elements nested inside sysHotkeyGroup, so
                // group members are registered by this loop before the group loop below resolves
                // them.
                foreach (XmlNode sysHotkeyNode in sysHotkeyNodeList)
                {
                    // Elements without an id are logged by GetIdAttribute and skipped.
                    string id = GetIdAttribute(sysHotkeyNode);
                    if (string.IsNullOrEmpty(id))
                    {
                        continue;
                    }

                    // Если описания системной команды нет в глобальном списке, то добавляем его.
                    if (sysHotkeyNode.Attributes?.Count > 1)
                    {
                        // An element with more than its id defines a new system-hotkey command
                        // owned by the main application. Its hotkey attribute is required and
                        // logged when missing.
                        CommandDescription commandDescription =
                            new CommandDescription(id, "Braverio")
                            {
                                HotKey = GetStringAttribute(sysHotkeyNode, HotKeyAttribute, false),
                                IsSystemHotKey = true
                            };

                        // A duplicate id is logged and the existing command is not marked as a
                        // system hotkey by this branch.
                        if (!_resourcesData.AddCommand(commandDescription))
                        {
                            Logger.Instance.Log(System.Diagnostics.TraceEventType.Error,
                                                $"Описание команды {id} уже есть в словаре; Файл: {sysHotkeyNode.BaseURI}");
                        }
                    }

                    // В противном случае просто выставляем признак сиcтемной команды.
                    else
                    {
                        // An element with only an id marks an existing command as a system hotkey.
                        // An unknown id is skipped without a log entry.
                        CommandDescription commandDescription = _resourcesData.GetCommand(id);
                        if (commandDescription != null)
                        {
                            commandDescription.IsSystemHotKey = true;
                        }
                    }
                }

                // Ищем группы системных команд.
                XmlNodeList sysHotkeyGroupNodeList = xmlDocument.GetElementsByTagName(SysHotkeyGroupNode);

                // Groups are processed after all single hotkeys in this file, so their members can
                // be resolved.
                foreach (XmlNode sysHotkeyGroup in sysHotkeyGroupNodeList)
                {
                    // Empty groups are skipped without a log entry and are never registered.
                    if (!sysHotkeyGroup.HasChildNodes)
                    {
                        continue;
                    }

                    string id = GetIdAttribute(sysHotkeyGroup);
                    if (string.IsNullOrEmpty(id))
                    {
                        continue;
                    }

                    // Fixed flags for system hotkey groups: no command interaction, and marked as
                    // a non-process group.
                    CommandsGroup commandsGroup = new CommandsGroup(id, "Braverio")
                    {
                        CommandsInteraction = false, 
                        NonProcessGroup = true
                    };
                    // A duplicate group id is logged and its children are not added.
                    if (!_resourcesData.AddCommandsGroup(commandsGroup))
                    {
                        Logger.Instance.Log(System.Diagnostics.TraceEventType.Error,
                                            $"Группа команд {id} уже есть в словаре; Файл: {sysHotkeyGroup.BaseURI}");
                        continue;
                    }

                    // Only sysHotkey children become members. Each one is resolved by raw id, and
                    // unresolved ids are logged by GetCommandDescription.
                    foreach (XmlNode childNode in sysHotkeyGroup.ChildNodes)
                    {
                        if (childNode.Name != SysHotkeyNode)
                        {
                            continue;
                        }

                        CommandDescription result = GetCommandDescription(childNode, "Braverio");

                        if (result != null)
                        {
                            commandsGroup.Add(result.Id);
                        }
                    }
                }
            }
        }
    }
}
