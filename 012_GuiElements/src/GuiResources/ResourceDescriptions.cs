using System;
using System.Collections.Generic;
using System.Linq;
using GuiResources;

namespace GuiResources
{
    /// <summary>
    /// One element of a tool bar: a command, a group, a separator or a control; Item holds the
    /// control's own description where there is one.
    /// </summary>
    [Serializable]
    public class ToolBarItemDescription
    {
        public ToolBarItemDescription(string id, string appId, ToolBarItemTypeEnum type)
            : this(id, appId, null, type)
        {
        }

        public ToolBarItemDescription(string id, string appId, object item, ToolBarItemTypeEnum type)
        {
            Id = id;
            AppId = appId;
            Item = item;
            ToolBarItemType = type;
        }

        public string Id { get; set; }

        public string AppId { get; set; }

        public object Item { get; set; }

        public ToolBarItemTypeEnum ToolBarItemType { get; set; }

        public override string ToString()
        {
            return string.Format("{0}: {1}", ToolBarItemType, Id);
        }
    }

    /// <summary>
    /// A tool bar (ribbon segment) of the UI description: its items in order and its layout.
    /// </summary>
    [Serializable]
    public class ToolBarDescription
    {
        private List<ToolBarItemDescription> _items = new List<ToolBarItemDescription>();

        public ToolBarDescription(string id, string header)
        {
            Id = id;
            Header = header;
            AppId = "Braverio";
            ColumnsCount = 1;
        }

        public string Id { get; set; }

        public string Header { get; set; }

        public string AppId { get; set; }

        public int ColumnsCount { get; set; }

        public bool Compressed { get; set; }

        public bool ManualResize { get; set; }

        /// <summary>True for tool bars the user made while customizing the UI.</summary>
        public bool UserToolBar { get; set; }

        public List<ToolBarItemDescription> Items => _items;

        /// <summary>True when an item other than a command, a group or a separator is on the bar.</summary>
        public bool ContainsControl
        {
            get
            {
                return _items.Any(n => n.ToolBarItemType != ToolBarItemTypeEnum.Command &&
                                       n.ToolBarItemType != ToolBarItemTypeEnum.CommandGroup &&
                                       n.ToolBarItemType != ToolBarItemTypeEnum.Separator);
            }
        }

        public void Add(ToolBarItemDescription item)
        {
            if (item != null)
                _items.Add(item);
        }

        public void Insert(int index, ToolBarItemDescription item)
        {
            if (item != null)
                _items.Insert(Math.Max(0, Math.Min(index, _items.Count)), item);
        }

        public void Remove(ToolBarItemDescription item)
        {
            _items.Remove(item);
        }

        /// <summary>Removes every item with this id and type.</summary>
        public void Remove(string id, ToolBarItemTypeEnum type)
        {
            _items.RemoveAll(n => n.Id == id && n.ToolBarItemType == type);
        }

        public void Replace(int index, ToolBarItemDescription item)
        {
            if (item != null && index >= 0 && index < _items.Count)
                _items[index] = item;
        }

        /// <summary>Index of the first item with this id, or -1.</summary>
        public int GetIndex(string id)
        {
            return _items.FindIndex(n => n.Id == id);
        }

        /// <summary>Copy with its own item list (the items themselves are shared).</summary>
        public ToolBarDescription Clone()
        {
            var clone = (ToolBarDescription)MemberwiseClone();
            clone._items = new List<ToolBarItemDescription>(_items);
            return clone;
        }

        /// <summary>Takes over the header, layout and items of another description.</summary>
        public void Update(ToolBarDescription source)
        {
            if (source == null)
                return;

            Header = source.Header;
            AppId = source.AppId;
            ColumnsCount = source.ColumnsCount;
            Compressed = source.Compressed;
            ManualResize = source.ManualResize;
            UserToolBar = source.UserToolBar;
            _items = new List<ToolBarItemDescription>(source._items);
        }

        /// <summary>
        /// Takes over the layout and the item order of the customized tool bar model. Items keep
        /// their descriptions; an item new to the bar is described as the command or group of its id.
        /// </summary>
        public void Update(GuiElements.ToolBarTray.Model.ToolBarSegmentModel model)
        {
            if (model == null)
                return;

            ColumnsCount = model.ColumnsCount;
            Compressed = model.IsCompressed;
            if (!ContainsControl)
                ManualResize = model.IsManualResizeAllowed;

            var unused = new List<ToolBarItemDescription>(_items);
            var items = new List<ToolBarItemDescription>();
            foreach (GuiElements.ToolBarTray.Model.ToolBarItemModel itemModel in model.Items)
            {
                string id = itemModel.ResourceId ?? string.Empty;
                ToolBarItemDescription description = unused.FirstOrDefault(n => (n.Id ?? string.Empty) == id);
                if (description != null)
                    unused.Remove(description);
                else if (ResourcesManager.ResourcesData.GetCommand(id) is CommandDescription command)
                    description = new ToolBarCommandDescription(command.Id, command.AppId);
                else if (ResourcesManager.ResourcesData.GetCommandsGroup(id) is CommandsGroup group)
                    description = new ToolBarGroupDescription(group.Id, group.AppId);

                if (description != null)
                    items.Add(description);
            }
            _items = items;
        }

        public override string ToString()
        {
            return string.Format("Панель: {0}, {1}", Id, Header);
        }
    }

    /// <summary>
    /// A set of tool bars (one ribbon tab). A set can be shared by several applications: it is
    /// removed with the last of its owners.
    /// </summary>
    [Serializable]
    public class ToolBarSetDescription
    {
        private readonly List<string> _items = new List<string>();
        private readonly List<string> _owners = new List<string>();

        public ToolBarSetDescription()
        {
        }

        public ToolBarSetDescription(string id, string header)
        {
            Id = id;
            Header = header;
        }

        public string Id { get; set; }

        public string Header { get; set; }

        public string IconSymbol { get; set; }

        public string IconFont { get; set; }

        public ColorFonts IconColorFonts { get; set; }

        /// <summary>True for sets the user made while customizing the UI.</summary>
        public bool IsСustom { get; set; }

        /// <summary>Ids of the tool bars, in order.</summary>
        public List<string> Items => _items;

        public string FirstOwner => _owners.FirstOrDefault();

        public void AddOwner(string appId)
        {
            if (!string.IsNullOrEmpty(appId) && !_owners.Contains(appId))
                _owners.Add(appId);
        }

        public void RemoveOwner(string appId)
        {
            _owners.Remove(appId);
        }

        /// <summary>True when appId is the only owner of the set.</summary>
        public bool IsSoleOwner(string appId)
        {
            return _owners.Count == 1 && _owners[0] == appId;
        }

        public bool Contains(string toolBarId)
        {
            return _items.Contains(toolBarId);
        }

        public void AddToolBar(string toolBarId)
        {
            if (!string.IsNullOrEmpty(toolBarId) && !_items.Contains(toolBarId))
                _items.Add(toolBarId);
        }

        public void AddToolBar(string toolBarId, int index)
        {
            if (!string.IsNullOrEmpty(toolBarId) && !_items.Contains(toolBarId))
                _items.Insert(Math.Max(0, Math.Min(index, _items.Count)), toolBarId);
        }

        public void RemoveToolBar(string toolBarId)
        {
            _items.Remove(toolBarId);
        }

        public override string ToString()
        {
            return string.Format("Набор панелей: {0}, {1}", Id, Header);
        }
    }

    /// <summary>
    /// A ribbon: the ordered ids of its tool-bar sets; sets can be hidden by the user.
    /// </summary>
    [Serializable]
    public class ToolBarTrayDescription
    {
        private readonly List<string> _items = new List<string>();
        private readonly List<string> _hiddenItems = new List<string>();

        public ToolBarTrayDescription()
        {
            AppId = "Braverio";
            SortingEnabled = true;
        }

        public string Id { get; set; }

        public string Title { get; set; }

        public RibbonTypeEnum Type { get; set; }

        public string AppId { get; set; }

        public string Icon { get; set; }

        public string IconFont { get; set; }

        public int RowsCount { get; set; }

        public bool SortingEnabled { get; set; }

        /// <summary>Ids of the tool-bar sets, in order.</summary>
        public List<string> Items => _items;

        public List<string> HiddenItems => _hiddenItems;

        public void Add(string setId)
        {
            if (!string.IsNullOrEmpty(setId) && !_items.Contains(setId))
                _items.Add(setId);
        }

        public void Insert(int index, string setId)
        {
            if (!string.IsNullOrEmpty(setId) && !_items.Contains(setId))
                _items.Insert(Math.Max(0, Math.Min(index, _items.Count)), setId);
        }

        public bool Contains(string setId)
        {
            return _items.Contains(setId);
        }

        /// <summary>Moves the set to the index (clamped to the list).</summary>
        public void Move(string setId, int newIndex)
        {
            int oldIndex = _items.IndexOf(setId);
            if (oldIndex < 0)
                return;

            _items.RemoveAt(oldIndex);
            _items.Insert(Math.Max(0, Math.Min(newIndex, _items.Count)), setId);
        }

        public void Remove(string setId)
        {
            _items.Remove(setId);
            _hiddenItems.Remove(setId);
        }

        public void ClearItems()
        {
            _items.Clear();
            _hiddenItems.Clear();
        }

        public bool IsHiddenSet(string setId)
        {
            return _hiddenItems.Contains(setId);
        }

        public void HideSet(string setId, bool hide)
        {
            if (hide)
            {
                if (!_hiddenItems.Contains(setId))
                    _hiddenItems.Add(setId);
            }
            else
            {
                _hiddenItems.Remove(setId);
            }
        }

        public override string ToString()
        {
            return string.Format("Лента: {0}", Id);
        }
    }

    /// <summary>
    /// A ribbon tab as a unit of the UI customization undo stack: the set and the tool bars it held.
    /// </summary>
    [Serializable]
    public class RibbonTabDescription
    {
        public RibbonTabDescription(ToolBarSetDescription set, List<ToolBarDescription> toolBars)
        {
            Set = set;
            ToolBars = toolBars ?? new List<ToolBarDescription>();
        }

        public ToolBarSetDescription Set { get; }

        public List<ToolBarDescription> ToolBars { get; }
    }

    /// <summary>
    /// A command context of the keyboard-shortcuts and customization dialogs: the commands and
    /// command groups that are available in one application state (a document type, a mode),
    /// and the menus and ribbons they were taken from. Commands and groups are kept by id and
    /// read through the applied resource data.
    /// </summary>
    [Serializable]
    public class CommandContext
    {
        public const string UndefContextId = "undefined";
        public const string AllContextId = "all";
        public const string UtilsContextId = "utils";
        public const string UtilsContextLabel = "Пользовательские команды";
        public const string AllCommandsLabel = "Все команды";

        private readonly List<string> _commandIds = new List<string>();
        private readonly List<string> _groupIds = new List<string>();
        private readonly List<string> _relatedMenuIds = new List<string>();
        private readonly List<string> _relatedRibbonIds = new List<string>();

        public CommandContext(string id, string title, string appId)
        {
            Id = id;
            Title = title;
            AppId = appId;
        }

        public string Id { get; }

        public string Title { get; set; }

        public string AppId { get; }

        public string Icon { get; set; }

        public string IconFont { get; set; }

        public bool IsEmpty => _commandIds.Count == 0 && _groupIds.Count == 0;

        public IReadOnlyList<string> CommandIds => _commandIds;

        public IReadOnlyList<string> GroupIds => _groupIds;

        /// <summary>The commands of the context that the resource data describes.</summary>
        public IEnumerable<CommandDescription> Commands
        {
            get
            {
                return _commandIds.Select(n => ResourcesManager.ResourcesData.GetCommand(n)).Where(n => n != null);
            }
        }

        /// <summary>The command groups of the context that the resource data describes.</summary>
        public IEnumerable<CommandsGroup> Groups
        {
            get
            {
                return _groupIds.Select(n => ResourcesManager.ResourcesData.GetCommandsGroup(n)).Where(n => n != null);
            }
        }

        public void AddCommand(string commandId)
        {
            if (!string.IsNullOrEmpty(commandId) && !_commandIds.Contains(commandId))
                _commandIds.Add(commandId);
        }

        public void RemoveCommand(string commandId)
        {
            _commandIds.Remove(commandId);
        }

        public void AddGroup(string groupId)
        {
            if (!string.IsNullOrEmpty(groupId) && !_groupIds.Contains(groupId))
                _groupIds.Add(groupId);
        }

        /// <summary>Adds the commands and groups of another context.</summary>
        public void AddFrom(CommandContext context)
        {
            if (context == null)
                return;

            foreach (var commandId in context._commandIds)
                AddCommand(commandId);
            foreach (var groupId in context._groupIds)
                AddGroup(groupId);
        }

        /// <summary>Adds the commands and groups that a tool bar holds.</summary>
        public void AddFrom(ToolBarDescription toolBar)
        {
            if (toolBar == null)
                return;

            foreach (var item in toolBar.Items)
            {
                if (item.ToolBarItemType == ToolBarItemTypeEnum.Command)
                    AddCommand(item.Id);
                else if (item.ToolBarItemType == ToolBarItemTypeEnum.CommandGroup)
                    AddGroup(item.Id);
            }
        }

        public void AddRelatedMenuId(string menuId)
        {
            if (!_relatedMenuIds.Contains(menuId))
                _relatedMenuIds.Add(menuId);
        }

        public void AddRelatedRibbonId(string ribbonId)
        {
            if (!_relatedRibbonIds.Contains(ribbonId))
                _relatedRibbonIds.Add(ribbonId);
        }

        public bool IsRelatedMenu(string menuId)
        {
            return _relatedMenuIds.Contains(menuId);
        }

        public bool IsRelatedRibbon(string ribbonId)
        {
            return _relatedRibbonIds.Contains(ribbonId);
        }

        public IReadOnlyList<string> RelatedMenuIds => _relatedMenuIds;

        public IReadOnlyList<string> RelatedRibbonsIds => _relatedRibbonIds;

        public override string ToString()
        {
            return string.Format("Контекст: {0}, {1}", Id, Title);
        }
    }

    /// <summary>
    /// A mode button of a quick panel or a tool bar: the command it runs and the colour of its mode
    /// mark. Its own items (Items) are the buttons of its drop-down.
    /// </summary>
    [Serializable]
    public class ModeButtonDescription : DescriptionsCollection
    {
        public ModeButtonDescription(string id, string commandId, CommandDescription selfDescription, string color)
        {
            Id = id;
            CommandId = commandId;
            SelfDescription = selfDescription;
            Color = color;
        }

        public string Id { get; }

        public string CommandId { get; }

        public CommandDescription SelfDescription { get; }

        /// <summary>Colour of the mode mark as written in the resource file (e.g. "#FF0000").</summary>
        public string Color { get; }
    }

    /// <summary>
    /// Registry of the add-on applications: application id to the full path of its module. The
    /// add-on's resource, dictionary and font files sit next to that module. Kept in the file
    /// FilePath.AppPaths.
    /// </summary>
    public class AppPaths
    {
        private const string RootElementName = "AppPaths";
        private const string AppElementName = "App";
        private const string IdAttrName = "Id";
        private const string PathAttrName = "Path";

        private static AppPaths _instance;
        private readonly Dictionary<string, string> _paths = new Dictionary<string, string>();
        private readonly string _filePath;

        public static AppPaths Instance => _instance ?? (_instance = new AppPaths(GuiElements.GuiSettings.FilePath.AppPaths));

        internal AppPaths(string filePath)
        {
            _filePath = filePath;
            Load();
        }

        public List<string> AppIdList => _paths.Keys.ToList();

        public string GetAppPath(string appId)
        {
            return !string.IsNullOrEmpty(appId) && _paths.TryGetValue(appId, out var path) ? path : string.Empty;
        }

        public bool IsContainsApp(string appId)
        {
            return !string.IsNullOrEmpty(appId) && _paths.ContainsKey(appId);
        }

        public void Add(string appId, string appFullPath, bool save)
        {
            if (string.IsNullOrEmpty(appId) || string.IsNullOrEmpty(appFullPath))
                return;

            _paths[appId] = appFullPath;
            if (save)
                Save();
        }

        public void Remove(string appId)
        {
            if (!string.IsNullOrEmpty(appId) && _paths.Remove(appId))
                Save();
        }

        private void Load()
        {
            try
            {
                if (!System.IO.File.Exists(_filePath))
                    return;

                var document = new System.Xml.XmlDocument();
                document.Load(_filePath);
                foreach (System.Xml.XmlElement app in document.GetElementsByTagName(AppElementName))
                {
                    string id = app.GetAttribute(IdAttrName);
                    string path = app.GetAttribute(PathAttrName);
                    if (!string.IsNullOrEmpty(id) && !string.IsNullOrEmpty(path))
                        _paths[id] = path;
                }
            }
            catch (Exception ex)
            {
                GuiUtils.Debug.Logger.Instance.Log(System.Diagnostics.TraceEventType.Error, $"Ошибка чтения файла: {_filePath} Exception: {ex.Message}");
            }
        }

        private void Save()
        {
            try
            {
                string dir = System.IO.Path.GetDirectoryName(_filePath);
                if (!string.IsNullOrEmpty(dir) && !System.IO.Directory.Exists(dir))
                    System.IO.Directory.CreateDirectory(dir);

                var document = new System.Xml.XmlDocument();
                var root = document.CreateElement(RootElementName);
                document.AppendChild(root);
                foreach (var kvp in _paths)
                {
                    var app = document.CreateElement(AppElementName);
                    app.SetAttribute(IdAttrName, kvp.Key);
                    app.SetAttribute(PathAttrName, kvp.Value);
                    root.AppendChild(app);
                }
                document.Save(_filePath);
            }
            catch (Exception ex)
            {
                GuiUtils.Debug.Logger.Instance.Log(System.Diagnostics.TraceEventType.Error, $"Ошибка записи файла: {_filePath} Exception: {ex.Message}");
            }
        }
    }
}

namespace GuiElements.Common.Models
{
    /// <summary>
    /// Quick-panel button with a drop-down menu of the commands that it holds (Items).
    /// </summary>
    [Serializable]
    public class MenuButtonDescription : DescriptionsCollection
    {
        public MenuButtonDescription(string id)
        {
            Id = id;
        }

        public string Id { get; }

        /// <summary>The menu opens as a popup rather than as a split button.</summary>
        public bool ShowPopup { get; set; }
    }

    /// <summary>
    /// Quick-panel button with a set of icon tiles (Items).
    /// </summary>
    [Serializable]
    public class ComboSplitButtonDescription : DescriptionsCollection
    {
        public ComboSplitButtonDescription(string id)
        {
            Id = id;
        }

        public string Id { get; }
    }

    /// <summary>
    /// A tool-bar control (scale, pages, numeric combo, text box ...): its id; the control kind is
    /// the item type of the ToolBarItemDescription that holds it.
    /// </summary>
    [Serializable]
    public class ControlDescription : DescriptionsCollection
    {
        public ControlDescription(string id)
        {
            Id = id;
        }

        public string Id { get; }
    }

    /// <summary>
    /// The command contexts read from the context files of one version; CumulativeContext holds
    /// every command of all of them.
    /// </summary>
    [Serializable]
    public class CommandContextList
    {
        private readonly List<CommandContext> _contexts = new List<CommandContext>();

        public CommandContextList(string version)
        {
            Version = version;
            CumulativeContext = new CommandContext(CommandContext.AllContextId, CommandContext.AllCommandsLabel, "Braverio");
        }

        public string Version { get; }

        public List<CommandContext> Contexts => _contexts;

        public CommandContext CumulativeContext { get; }

        public CommandContext GetContext(string id)
        {
            return _contexts.FirstOrDefault(n => n.Id == id);
        }

        /// <summary>Adds the context, or merges it into the one of the same id.</summary>
        public void AddContext(CommandContext context)
        {
            if (context == null)
                return;

            var existing = GetContext(context.Id);
            if (existing != null)
            {
                existing.AddFrom(context);
                foreach (var id in context.RelatedMenuIds)
                    existing.AddRelatedMenuId(id);
                foreach (var id in context.RelatedRibbonsIds)
                    existing.AddRelatedRibbonId(id);
            }
            else
            {
                _contexts.Add(context);
            }
            CumulativeContext.AddFrom(context);
        }

        /// <summary>
        /// Removes the context of an application and the application's commands (ids "appId_...")
        /// from the other contexts.
        /// </summary>
        public void RemoveContext(string appId)
        {
            _contexts.RemoveAll(n => n.Id == appId);
            foreach (var commandId in CumulativeContext.CommandIds.Where(n => n.StartsWith(appId + "_")).ToList())
            {
                foreach (var context in _contexts)
                    context.RemoveCommand(commandId);
                CumulativeContext.RemoveCommand(commandId);
            }
        }
    }
}

namespace GuiElements.ToolBarTray.Model
{
    using GuiElements.Common.Models;
    using GuiElements.GuiSettings;

    /// <summary>
    /// A menu of the UI description (main menu, context menus).
    /// </summary>
    [Serializable]
    public class MenuDescription
    {
        public string Id { get; set; }

        public List<MenuItemDescription> Items { get; } = new List<MenuItemDescription>();

        public override string ToString()
        {
            return string.Format("Меню: {0}", Id);
        }
    }

    /// <summary>
    /// A quick panel of the UI description: its buttons in order (Items).
    /// </summary>
    [Serializable]
    public class QuickPanelDescription : DescriptionsCollection
    {
        public QuickPanelDescription(string id)
        {
            Id = id;
        }

        public string Id { get; }
    }

    /// <summary>
    /// All command contexts of the resource data, one list per version of the context files.
    /// </summary>
    [Serializable]
    public class CommandSource
    {
        private readonly List<CommandContextList> _commandSourceList = new List<CommandContextList>();

        public List<CommandContextList> CommandSourceList => _commandSourceList;

        /// <summary>The list of the newest version (the last one added).</summary>
        public CommandContextList ContextList => _commandSourceList.LastOrDefault() ?? AddEmptyList();

        public CommandContextList GetContextList(string version)
        {
            return _commandSourceList.FirstOrDefault(n => n.Version == version);
        }

        public void AddContextList(CommandContextList list)
        {
            if (list != null && GetContextList(list.Version) == null)
                _commandSourceList.Add(list);
        }

        private const string ContextsNode = "contexts";
        private const string ContextNode = "context";
        private const string CommandNode = "command";
        private const string GroupNode = "group";

        /// <summary>
        /// Writes the contexts of every list with their command and group ids to
        /// "commandSource.xml" in dirPath (a parsing log).
        /// </summary>
        public void SaveCommandsToXml(string dirPath)
        {
            try
            {
                if (!System.IO.Directory.Exists(dirPath))
                    System.IO.Directory.CreateDirectory(dirPath);

                var document = new System.Xml.XmlDocument();
                var root = document.CreateElement(ContextsNode);
                document.AppendChild(root);
                foreach (var list in _commandSourceList)
                {
                    foreach (var context in list.Contexts)
                    {
                        var contextNode = document.CreateElement(ContextNode);
                        contextNode.SetAttribute("id", context.Id);
                        contextNode.SetAttribute("version", list.Version);
                        contextNode.SetAttribute("title", context.Title);
                        foreach (var id in context.CommandIds)
                        {
                            var node = document.CreateElement(CommandNode);
                            node.SetAttribute("id", id);
                            contextNode.AppendChild(node);
                        }
                        foreach (var id in context.GroupIds)
                        {
                            var node = document.CreateElement(GroupNode);
                            node.SetAttribute("id", id);
                            contextNode.AppendChild(node);
                        }
                        root.AppendChild(contextNode);
                    }
                }
                document.Save(System.IO.Path.Combine(dirPath, "commandSource.xml"));
            }
            catch (Exception ex)
            {
                GuiUtils.Debug.Logger.Instance.Log(System.Diagnostics.TraceEventType.Critical, $"Ошибка генерации файла: commandSource.xml Exception: {ex.Message}");
            }
        }

        private CommandContextList AddEmptyList()
        {
            var list = new CommandContextList(string.Empty);
            _commandSourceList.Add(list);
            return list;
        }
    }
}

namespace GuiElements.GuiSettings
{
    /// <summary>
    /// An item of a menu description: a command (Id), a separator or a sub menu (SubMenuHeader
    /// with Items).
    /// </summary>
    [Serializable]
    public class MenuItemDescription
    {
        public string Id { get; set; }

        public GuiResources.MenuItemType ItemType { get; set; }

        public string SubMenuHeader { get; set; }

        public List<MenuItemDescription> Items { get; } = new List<MenuItemDescription>();

        public override string ToString()
        {
            return string.Format("{0}: {1}{2}", ItemType, Id, SubMenuHeader);
        }
    }
}
