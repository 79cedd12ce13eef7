/*
 * Holds the customizable UI layout as dictionaries keyed by id (commands, groups, menus, toolbars,
 * toolbar sets, trays, quick panels, context panels), plus a command source and ribbon selector
 * settings, and persists it with BinaryFormatter. LoadCustomized reads the user's file and falls
 * back to LoadDefault, which reads the main file in the resources folder and merges every other
 * .bin file found there. Either load path ends with SetRealCommands. Serialize stamps
 * CurrentVersion so that OnDeserialized can reset fields that older files lack. RemoveApplication
 * strips one app's entries and then prunes any sets and trays that refer to ids removed earlier in
 * the same call.
 */
namespace GuiResources
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.Runtime.Serialization.Formatters.Binary;
    using System.Text;
    using System.Xml;
    using GuiElements;
    using GuiElements.ToolBarTray.Model;

    [Serializable]
    public class ResourcesData
    {
        /// <summary>
        /// Serialize copies this into _version before every write, and OnDeserialized compares the
        /// value it reads back against 7.
        /// </summary>
        [NonSerialized]
        public const int CurrentVersion = 8;
        private readonly Dictionary<string, CommandDescription> _commands;
        private readonly Dictionary<string, CommandsGroup> _commandGroups;
        private readonly Dictionary<string, MenuDescription> _mainMenu;
        private Dictionary<string, ToolBarDescription> _toolBars;
        private Dictionary<string, ToolBarSetDescription> _toolBarSet;
        private Dictionary<string, ToolBarTrayDescription> _toolBarTray;
        private readonly Dictionary<string, QuickPanelDescription> _quickPanels;
        private CommandSource _commandSources;

        /// <summary>
        /// Streams written before version 2 lack this field, so such files load with 0.
        /// OnDeserialized treats 0 as older than 7.
        /// </summary>
        [OptionalField(VersionAdded = 2)]
        private int _version;

        /// <summary>
        /// After loading a pre-version-2 file this can be null, because deserialization runs
        /// neither the constructor nor field initializers. Merge checks for that case.
        /// </summary>
        [OptionalField(VersionAdded = 2)]
        private Dictionary<string, ContextPanelDescription> _contextPanels;

        /// <summary>
        /// Static, so it is shared by every instance. Each OnDeserialized overwrites it, and it
        /// therefore holds the version of the object loaded most recently.
        /// </summary>
        [NonSerialized]
        private static int _readingVersion;

        /// <summary>
        /// Равен 7 начиная с версии 21.1.1
        /// </summary>
        [OptionalField(VersionAdded = 7)]
        private Dictionary<string, SetSelectorPositionEnum> _ribbonSelectorPosition = new Dictionary<string, SetSelectorPositionEnum>();

        /// <summary>
        /// Равен 7 начиная с версии 21.1.1
        /// </summary>
        [OptionalField(VersionAdded = 7)]
        private List<string> _lateralSelectorUnsortedIds = new List<string>();

        /// <summary>
        /// Runs only for newly created objects and not during BinaryFormatter deserialization.
        /// Fields added in later versions therefore also need the OnDeserialized reset.
        /// </summary>
        public ResourcesData()
        {
            _commands = new Dictionary<string, CommandDescription>();
            _commandGroups = new Dictionary<string, CommandsGroup>();
            _mainMenu = new Dictionary<string, MenuDescription>();
            _toolBars = new Dictionary<string, ToolBarDescription>();
            _toolBarSet = new Dictionary<string, ToolBarSetDescription>();
            _toolBarTray = new Dictionary<string, ToolBarTrayDescription>();
            _quickPanels = new Dictionary<string, QuickPanelDescription>();
            _contextPanels = new Dictionary<string, ContextPanelDescription>();
            _commandSources = new CommandSource();
        }

        public static int ReadingVersion
        {
            get => _readingVersion;
            set => _readingVersion = value;
        }

        public int Version
        {
            get => _version;
            set => _version = value;
        }

        public CommandSource CommandSource
        {
            get => _commandSources;
            set => _commandSources = value;
        }

        public Dictionary<string, CommandDescription> Commands => _commands;

        public Dictionary<string, CommandsGroup> CommandGroups => _commandGroups;

        public Dictionary<string, MenuDescription> Menu => _mainMenu;

        public Dictionary<string, ToolBarDescription> ToolBars
        {
            get => _toolBars;
            set => _toolBars = value;
        }

        public Dictionary<string, ToolBarSetDescription> ToolBarSet
        {
            get => _toolBarSet;
            set => _toolBarSet = value;
        }

        public Dictionary<string, ToolBarTrayDescription> ToolBarTray
        {
            get => _toolBarTray;
            set => _toolBarTray = value;
        }

        public Dictionary<string, QuickPanelDescription> QuickPanels => _quickPanels;

        public Dictionary<string, ContextPanelDescription> ContextPanels
        {
            get => _contextPanels;
            set => _contextPanels = value;
        }

        public Dictionary<string, SetSelectorPositionEnum> RibbonSelectorPosition
        {
            get => _ribbonSelectorPosition;
            set => _ribbonSelectorPosition = value;
        }

        public List<string> LateralSelectorUnsortedIds
        {
            get
            {
                // The setter accepts null, so the getter recreates an empty list instead of
                // returning null.
                if (_lateralSelectorUnsortedIds == null)
                    _lateralSelectorUnsortedIds = new List<string>();

                return _lateralSelectorUnsortedIds;
            }
            set =>  _lateralSelectorUnsortedIds = value;
        }

        /// <summary>
        /// Returns false and keeps the existing entry when the description is null or its id is
        /// already present. A description with a null Id makes ContainsKey throw. The other Add
        /// methods below apply the same rule to their own dictionaries, and each stores the given
        /// object by reference.
        /// </summary>
        public bool AddCommand(CommandDescription description)
        {
            if (description != null && !_commands.ContainsKey(description.Id))
            {
                _commands.Add(description.Id, description);
                return true;
            }

            return false;
        }

        public bool AddCommandsGroup(CommandsGroup description)
        {
            if (description != null && !_commandGroups.ContainsKey(description.Id))
            {
                _commandGroups.Add(description.Id, description);
                return true;
            }

            return false;
        }

        public bool AddToolBar(ToolBarDescription description)
        {
            if (description != null && !_toolBars.ContainsKey(description.Id))
            {
                _toolBars.Add(description.Id, description);
                return true;
            }

            return false;
        }

        public bool AddToolBarSet(ToolBarSetDescription description)
        {
            if (description != null && !_toolBarSet.ContainsKey(description.Id))
            {
                _toolBarSet.Add(description.Id, description);
                return true;
            }

            return false;
        }

        public bool AddToolBarTray(ToolBarTrayDescription description)
        {
            if (description != null && !_toolBarTray.ContainsKey(description.Id))
            {
                _toolBarTray.Add(description.Id, description);
                return true;
            }

            return false;
        }

        public bool AddQuickPanel(QuickPanelDescription description)
        {
            if (description != null && !_quickPanels.ContainsKey(description.Id))
            {
                _quickPanels.Add(description.Id, description);
                return true;
            }

            return false;
        }

        public bool AddContextPanel(ContextPanelDescription description)
        {
            if (description != null && !_contextPanels.ContainsKey(description.Id))
            {
                _contextPanels.Add(description.Id, description);
                return true;
            }

            return false;
        }

        public bool AddMenu(MenuDescription description)
        {
            if (description != null && !_mainMenu.ContainsKey(description.Id))
            {
                _mainMenu.Add(description.Id, description);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Entries keep their first-added value: if this object has command "A" and mergedData has
        /// "A" and "B", only "B" is added. Merged descriptions are shared by reference with
        /// mergedData.
        /// </summary>
        public void Merge(ResourcesData mergedData)
        {
            foreach (KeyValuePair<string, CommandDescription> kvp in mergedData.Commands)
            {
                AddCommand(kvp.Value);
            }

            foreach (KeyValuePair<string, CommandsGroup> kvp in mergedData.CommandGroups)
            {
                AddCommandsGroup(kvp.Value);
            }

            foreach (KeyValuePair<string, ToolBarDescription> kvp in mergedData.ToolBars)
            {
                ToolBarDescription toolBar = kvp.Value;
                AddToolBar(toolBar);
            }

            foreach (KeyValuePair<string, ToolBarSetDescription> kvp in mergedData.ToolBarSet)
            {
                ToolBarSetDescription toolBarSet = kvp.Value;
                AddToolBarSet(toolBarSet);
            }

            foreach (KeyValuePair<string, ToolBarTrayDescription> kvp in mergedData.ToolBarTray)
            {
                ToolBarTrayDescription toolBarTray = kvp.Value;
                AddToolBarTray(toolBarTray);
            }

            foreach (KeyValuePair<string, MenuDescription> kvp in mergedData.Menu)
            {
                AddMenu(kvp.Value);
            }

            foreach (KeyValuePair<string, QuickPanelDescription> kvp in mergedData.QuickPanels)
            {
                AddQuickPanel(kvp.Value);
            }

            // Either side may lack context panels after loading a pre-version-2 file, so they are
            // merged only when both dictionaries exist.
            if (mergedData.ContextPanels != null && _contextPanels != null)
            {
                foreach (KeyValuePair<string, ContextPanelDescription> kvp in mergedData.ContextPanels)
                {
                    AddContextPanel(kvp.Value);
                }
            }
        }

        /// <summary>
        /// This and the other Get methods return null for a null or empty id, or an unknown one,
        /// instead of throwing. RemoveApplication relies on that null to find references to removed
        /// entries.
        /// </summary>
        public CommandDescription GetCommand(string id)
        {
            if (!string.IsNullOrEmpty(id) && _commands.ContainsKey(id))
                return _commands[id];

            return null;
        }

        public CommandsGroup GetCommandsGroup(string id)
        {
            if (!string.IsNullOrEmpty(id) && _commandGroups.ContainsKey(id))
                return _commandGroups[id];

            return null;
        }

        public ToolBarDescription GetToolBar(string id)
        {
            if (!string.IsNullOrEmpty(id) && _toolBars.ContainsKey(id))
                return _toolBars[id];

            return null;
        }

        public ToolBarSetDescription GetToolBarSet(string id)
        {
            if (!string.IsNullOrEmpty(id) && _toolBarSet.ContainsKey(id))
                return _toolBarSet[id];

            return null;
        }

        public ToolBarTrayDescription GetToolBarTray(string id)
        {
            if (!string.IsNullOrEmpty(id) && _toolBarTray.ContainsKey(id))
                return _toolBarTray[id];

            return null;
        }

        public MenuDescription GetMenu(string id)
        {
            if (!string.IsNullOrEmpty(id) && _mainMenu.ContainsKey(id))
                return _mainMenu[id];

            return null;
        }

        public ContextPanelDescription GetContextPanel(string id)
        {
            if (!string.IsNullOrEmpty(id) && _contextPanels.ContainsKey(id))
                return _contextPanels[id];

            return null;
        }

        /// <summary>
        /// These Remove methods do nothing for unknown ids.
        /// </summary>
        public void RemoveContextPanel(string id)
        {
            if (!string.IsNullOrEmpty(id) && _contextPanels.ContainsKey(id))
                _contextPanels.Remove(id);
        }

        public void RemoveToolBar(string id)
        {
            if (!string.IsNullOrEmpty(id) && _toolBars.ContainsKey(id))
                _toolBars.Remove(id);
        }

        public void RemoveToolBarSet(string id)
        {
            if (!string.IsNullOrEmpty(id) && _toolBarSet.ContainsKey(id))
                _toolBarSet.Remove(id);
        }

        public void RemoveCommand(string id)
        {
            if (!string.IsNullOrEmpty(id) && _commands.ContainsKey(id))
                _commands.Remove(id);
        }

        private void RemoveGroup(string id)
        {
            if (!string.IsNullOrEmpty(id) && _commandGroups.ContainsKey(id))
                _commandGroups.Remove(id);
        }

        /// <summary>
        /// Matches on the runtime id that SetRealCommands fills in, together with the app id. It
        /// returns the first match in dictionary enumeration order, or null when nothing matches.
        /// </summary>
        public CommandDescription GetCommandDescription(uint command, string appId)
        {
            return _commands.Values.FirstOrDefault(n => n.RealCommandId == command && n.AppId == appId);
        }

        public bool IsCommandsInteraction(uint command1, uint command2)
        {
            // True only when some group that has CommandsInteraction set reports both commands as
            // belonging to the same group.
            return _commandGroups.Values.Where(n => n.CommandsInteraction).FirstOrDefault(n => n.IsSameGroupCommands(command1, command2)) != null;
        }

        /// <summary>
        /// The order matters: whole entries go first, then the remaining toolbars, sets and trays
        /// are pruned. Each pruning pass relies on the Get methods returning null for ids that the
        /// earlier steps removed.
        /// </summary>
        public void RemoveApplication(string appId)
        {
            _commandSources.ContextList.RemoveContext(appId);

            // The matches are copied with ToList before removal, because removing from a
            // dictionary while enumerating it throws.
            var removedContexts = _contextPanels.Where(n => n.Value.AppId == appId).ToList();
            foreach (var kvp in removedContexts)
            {
                RemoveContextPanel(kvp.Key);
            }

            // Sets that other apps also own are kept here. The loop further down only drops this
            // app as an owner of those sets.
            var removedSets = _toolBarSet.Where(n => n.Value.IsSoleOwner(appId)).ToList();
            foreach (var kvp in removedSets)
            {
                RemoveToolBarSet(kvp.Key);
            }

            var removedBars = _toolBars.Where(n => n.Value.AppId == appId).ToList();
            foreach (var kvp in removedBars)
            {
                RemoveToolBar(kvp.Key);
            }

            var removedGroups = _commandGroups.Where(n => n.Value.AppId == appId).ToList();
            foreach (var kvp in removedGroups)
            {
                RemoveGroup(kvp.Key);
            }

            var removedCommands = _commands.Where(n => n.Value.AppId == appId).ToList();
            foreach (var kvp in removedCommands)
            {
                RemoveCommand(kvp.Key);
            }

            foreach (var toolbar in _toolBars.Values)
            {
                // Walking backwards keeps the indexes still to visit valid after a removal. For
                // example, with items [x, y] both from the app, i=1 removes y and then i=0 removes
                // x.
                for (int i = toolbar.Items.Count - 1; i >= 0; --i)
                {
                    var item = toolbar.Items[i];
                    if (item.AppId == appId)
                    {
                        toolbar.Remove(item);
                    }
                }
            }

            foreach (ToolBarSetDescription set in _toolBarSet.Values)
            {
                set.RemoveOwner(appId);
                // Set items are toolbar ids. Any id whose toolbar was deleted above is removed
                // from the set here.
                for (int i = set.Items.Count - 1; i >= 0; --i)
                {
                    var item = set.Items[i];
                    if (GetToolBar(item) == null)
                    {
                        set.RemoveToolBar(item);
                    }
                }
            }

            foreach (ToolBarTrayDescription tray in _toolBarTray.Values)
            {
                // Tray items are set ids. This pass runs after the sole-owner sets were removed,
                // so their ids now resolve to null.
                for (int i = tray.Items.Count - 1; i >= 0; --i)
                {
                    var item = tray.Items[i];
                    if (GetToolBarSet(item) == null)
                    {
                        tray.Remove(item);
                    }
                }
            }
        }

        public bool ContainsApp(string appId)
        {
            // Only toolbars are checked, so an app whose only entries are commands or groups
            // counts as absent.
            return _toolBars.Values.Any(n => n.AppId == appId);
        }

        public List<string> GetAppList()
        {
            // Returns each app id that owns at least one toolbar, once, leaving out one fixed id.
            return _toolBars.Values.Where(n => n.AppId != "Braverio").Select(n => n.AppId).Distinct().ToList();
        }

        /// <summary>
        /// Сохранить положение селектора наборов панелей на ленте
        /// </summary>
        public void SetRibbonSelectorPosition(string baseDocType, SetSelectorPositionEnum position)
        {
            // Overwrites any earlier value for the same document type. Nothing is stored when the
            // type is empty or the dictionary is null.
            if (!string.IsNullOrEmpty(baseDocType) && _ribbonSelectorPosition != null)
                _ribbonSelectorPosition[baseDocType] = position;
        }

        /// <summary>
        /// Получить положение селектора наборов панелей на ленте
        /// </summary>
        public SetSelectorPositionEnum GetRibbonSelectorPosition(string baseDocType)
        {
            if (!string.IsNullOrEmpty(baseDocType) && _ribbonSelectorPosition != null && _ribbonSelectorPosition.ContainsKey(baseDocType))
                return _ribbonSelectorPosition[baseDocType];

            // An unknown document type falls back to the Ribbon position.
            return SetSelectorPositionEnum.Ribbon;
        }

        public void SaveCustomized()
        {
            // This is the same path that LoadCustomized uses when it is given no path.
            string filePath = Path.Combine(GuiElements.GuiSettings.FilePath.UiConfigDirectory, GuiElements.Properties.Internal.ResourcesData_FileName);
            Serialize(filePath);
        }

        /// <summary>
        /// resourcesData is replaced only when a file deserializes. The method returns true if the
        /// user's file or, failing that, the default main file was read.
        /// </summary>
        public static bool LoadCustomized(ref ResourcesData resourcesData, string filePath = null)
        {
            if (String.IsNullOrEmpty(filePath))
                filePath = Path.Combine(GuiElements.GuiSettings.FilePath.UiConfigDirectory, GuiElements.Properties.Internal.ResourcesData_FileName);

            bool isLoaded = Deserialize(filePath, ref resourcesData);

            // SetRealCommands runs only after a successful read. On the fallback path LoadDefault
            // calls it itself.
            if (isLoaded)
                resourcesData?.SetRealCommands();
            else
                isLoaded = LoadDefault(ref resourcesData);

            return isLoaded;
        }

        public static bool LoadDefault(ref ResourcesData resourcesData)
        {
            // The default files are looked up in a resources folder beside the application's base
            // directory.
            string resourcesFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "resources");
            string sourceFilePath = Path.Combine(resourcesFolder, GuiElements.Properties.Internal.ResourcesData_FileName);
            bool isLoaded = Deserialize(sourceFilePath, ref resourcesData);

            foreach (var resource_file in Directory.GetFiles(resourcesFolder, "*.bin"))
            {
                // The main file is skipped by case-insensitive name so that it is not read a
                // second time. Merging it into itself would add nothing, since duplicate ids are
                // ignored.
                if (!resource_file.EndsWith(GuiElements.Properties.Internal.ResourcesData_FileName, StringComparison.OrdinalIgnoreCase))
                {
                    ResourcesData mergedData = null;
                    Deserialize(resource_file, ref mergedData);
                    // Merging still happens when the main file failed to load, into whatever
                    // object resourcesData already referenced. Nothing is merged when that
                    // reference is null.
                    if (mergedData != null)
                        resourcesData?.Merge(mergedData);
                }
            }

            // The result reflects only the main file. Merged extra files do not affect it.
            if (isLoaded)
                resourcesData?.SetRealCommands();

            return isLoaded;
        }

        /// <summary>
        /// The target directory is created if needed, and FileMode.Create truncates any existing
        /// file. Every exception is caught, so the method gives the caller no sign of whether the
        /// write succeeded.
        /// </summary>
        public void Serialize(string filePath)
        {
            try
            {
                string dir = Path.GetDirectoryName(filePath);
                if (!Directory.Exists(dir))
                    Directory.CreateDirectory(dir);

                BinaryFormatter bf = new BinaryFormatter();
                using (Stream writer = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    // Stamping the version before writing lets the next load's OnDeserialized see
                    // 8 and keep the version-7 fields.
                    Version = CurrentVersion;
                    bf.Serialize(writer, this);
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Returns false when the file is missing or reading fails. In that case resourcesData
        /// keeps its previous value, because the assignment happens only after Deserialize and the
        /// cast both succeed.
        /// </summary>
        public static bool Deserialize(string path, ref ResourcesData resourcesData)
        {
            bool result = false;
            if (File.Exists(path))
            {
                try
                {
                    using (Stream reader = File.OpenRead(path))
                    {
                        BinaryFormatter bf = new BinaryFormatter();
                        resourcesData = (ResourcesData)bf.Deserialize(reader);
                        result = true;
                    }
                }
                catch (Exception)
                {
                    // при обновлении данные могут быть повреждены
                }
            }

            return result;
        }

        /// <summary>
        /// These constants name the output file and the XML element and attribute names used by
        /// SaveCommandsToXml.
        /// </summary>
        private const string AllCommandsFile = "allCommands.xml";
        private const string CommandsNode = "commands";
        private const string CommandNode = "command";
        private const string IdAttribute = "id";
        private const string TitleAttribute = "title";
        /// <summary>
        /// Writes every command, sorted by id, as a command element with its id and Header as title
        /// under a commands root, into allCommands.xml in the given directory. Failures are logged
        /// as critical rather than thrown.
        /// </summary>
        public void SaveCommandsToXml(string dirPath)
        {
            try
            {
                if (!Directory.Exists(dirPath))
                {
                    Directory.CreateDirectory(dirPath);
                }

                XmlDocument document = new XmlDocument();
                XmlElement rootNode = document.CreateElement(CommandsNode);
                document.AppendChild(rootNode);

                var sortIds = new List<string>(Commands.Keys);
                sortIds.Sort((string v1, string v2) =>
                {
                    // string.CompareTo compares using the current culture, so the output order can
                    // vary between cultures.
                    return v1.CompareTo(v2);
                });

                foreach (var id in sortIds)
                {
                    var command = GetCommand(id);
                    if (command != null)
                    {
                        XmlElement itemNode = document.CreateElement(CommandNode);
                        itemNode.SetAttribute(IdAttribute, command.Id);
                        itemNode.SetAttribute(TitleAttribute, command.Header);
                        rootNode.AppendChild(itemNode);
                    }
                }

                // The writer produces indented UTF-8 output with 4 spaces per level and an XML
                // declaration first.
                using (var writer = new XmlTextWriter(Path.Combine(dirPath, AllCommandsFile), Encoding.UTF8))
                {
                    writer.Formatting = Formatting.Indented;
                    writer.Indentation = 4;
                    writer.WriteStartDocument();

                    document.WriteTo(writer);
                }
            }
            catch (Exception ex)
            {
                GuiUtils.Debug.Logger.Instance.Log(TraceEventType.Critical, string.Format("Ошибка генерации файла: {0} Exception: {1}", AllCommandsFile, ex.Message));
            }
        }

        /// <summary>
        /// Patches run once per product version. The stored workspace version is compared with the
        /// product version, the patches are applied, and then the product version is recorded. It
        /// returns true only when patching ran.
        /// </summary>
        public bool Patch()
        {
            // A null result means no version has been recorded yet, and it is treated as older
            // than every patch.
            Version currentPatchedVersion = GuiUtils.WinAPI.GetWorkspacePatchedVersion(GuiElements.GuiSettings.ProductInfo.AppDataName);
            if (currentPatchedVersion == null || currentPatchedVersion < GuiElements.GuiSettings.ProductInfo.Version)
            {
                Patch_18_1(currentPatchedVersion);
                GuiUtils.WinAPI.SetWorkspacePatchedVersion(GuiElements.GuiSettings.ProductInfo.AppDataName, GuiElements.GuiSettings.ProductInfo.Version);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Appends AXIS_3D to the PMI_ANNOTATION toolbar when the last patched version is missing
        /// or below 18.1 and both entries exist. For example, a stored version of 17.5 triggers it,
        /// while a stored 18.1 does not.
        /// </summary>
        private void Patch_18_1(Version currentPatchedVersion)
        {
            Version v18_1 = new Version("18.1");
            if (currentPatchedVersion == null || v18_1 > currentPatchedVersion)
            {
                ToolBarDescription pmiAnnotationToolBar = GetToolBar("PMI_ANNOTATION");
                if (pmiAnnotationToolBar != null)
                {
                    CommandDescription axis3dCommand = GetCommand("AXIS_3D");
                    if (axis3dCommand != null)
                    {
                        ToolBarCommandDescription newCommandDescription = new ToolBarCommandDescription(axis3dCommand.Id, axis3dCommand.AppId);
                        pmiAnnotationToolBar.Add(newCommandDescription);
                    }
                }
            }
        }

        /// <summary>
        /// Copies the runtime command number and availability from ResourcesManager.RealCommands
        /// onto descriptions with the same id. GetCommandDescription depends on these values, and
        /// ids with no description are skipped.
        /// </summary>
        private void SetRealCommands()
        {
            foreach (RealCommand realComand in ResourcesManager.RealCommands.Values)
            {
                CommandDescription command = GetCommand(realComand.Id);
                if (command != null)
                {
                    command.RealCommandId = realComand.Cmd;
                    command.IsAvailable = realComand.IsAvailable;
                }
            }
        }

        /// <summary>
        /// Добавил для обратной совместимости при загрузке старых версий файла, созданного с помощью настройщика
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            // Publishes the version just read to the shared static field.
            ReadingVersion = Version;
            // Files older than 7 lack both selector fields, which therefore arrive null. Files
            // older than 2 read as 0 and land here as well.
            if (ReadingVersion < 7)
            {
                _ribbonSelectorPosition = new Dictionary<string, SetSelectorPositionEnum>();
                _lateralSelectorUnsortedIds = new List<string>();
            }
        }
    }
}
