// Stand-in for the native CAD program: the data it ships and loads before the interface starts, read
// through GuiElements' own classes. Its command numbers go into ResourcesManager.RealCommands; its
// command descriptions (CmdDesc.txt) become SysPath\CmdDesc.db, which App.Init reads; its dictionaries
// lie in Dictionaries\ (GuiSettings.DictionaryFolderPath); its UI description (UIDescription\, the XML
// that ResourceParser reads) is parsed into the cache resources\ResourcesData.bin, which
// ResourcesManager.LoadCustomized loads, followed by PostAppsLoaded and the shortcuts map.
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using GuiElements.GuiSettings;
using GuiResources;

namespace CADHost
{
    public partial class Host
    {
        // The CAD program's command numbers of undo and redo.
        private const uint ID_EDIT_UNDO = 0xE12B;
        private const uint ID_EDIT_REDO = 0xE12C;

        // The ribbon, quick panel and main menu of the UI description that every context shows.
        private const string RibbonId = "DOCUMENT_RIBBON";
        private const string QuickPanelId = "DOCUMENT_QUICK_PANEL";
        private const string MainMenuId = "MAIN";

        /// <summary>The host's commands: id in the UI description, command number.</summary>
        private static readonly Dictionary<string, uint> Commands = new Dictionary<string, uint>
        {
            ["FILE_OPEN"] = ID_FILE_OPEN,
            ["OBJECT_PROPERTIES"] = ID_OBJECT_PROPERTIES,
            ["APP_EXIT"] = ID_APP_EXIT,
            ["UNDO"] = ID_EDIT_UNDO,
            ["REDO"] = ID_EDIT_REDO,
        };

        /// <summary>
        /// Before App.Init: the settings' folders, the host's command numbers and the command
        /// descriptions database.
        /// </summary>
        public static void PrepareData()
        {
            GuiSettings.Instance.SysPath = AppContext.BaseDirectory;
            GuiSettings.Instance.CmdDescDbFileName = "CmdDesc.db";
            GuiSettings.Instance.DictionaryFolderPath = Path.Combine(AppContext.BaseDirectory, "Dictionaries");

            foreach (var command in Commands)
            {
                ResourcesManager.RealCommands[command.Key] = new RealCommand { Id = command.Key, Cmd = command.Value, IsAvailable = true };
            }

            string dbFile = Path.Combine(GuiSettings.Instance.SysPath, GuiSettings.Instance.CmdDescDbFileName);
            File.Delete(dbFile);
            using (var connection = new SQLiteConnection($"Data Source={dbFile};Version=3;"))
            {
                connection.Open();
                using (var create = new SQLiteCommand("CREATE TABLE Help (id INTEGER, help TEXT)", connection))
                    create.ExecuteNonQuery();
                foreach (var line in File.ReadLines(Path.ChangeExtension(dbFile, "txt")))
                {
                    var parts = line.Split('\t');
                    if (parts.Length == 2)
                    {
                        using (var insert = new SQLiteCommand("INSERT INTO Help (id, help) VALUES (@id, @help)", connection))
                        {
                            insert.Parameters.AddWithValue("@id", Commands[parts[0]]);
                            insert.Parameters.AddWithValue("@help", parts[1]);
                            insert.ExecuteNonQuery();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// After App.Init: the UI description parsed into its cache and loaded (customized or
        /// default), the add-on applications synchronized (there are none) and the shortcuts map
        /// made from its hot keys and the user's UIShortcuts.xml.
        /// </summary>
        public static void LoadUIDescription()
        {
            string resources = Path.Combine(AppContext.BaseDirectory, "resources");
            var parsed = new ResourcesData();
            bool isParsed = ResourceParser.ParseBraverioResource(Path.Combine(AppContext.BaseDirectory, "UIDescription"), Path.Combine(resources, "log"), parsed);
            Log("ParseBraverioResource", isParsed.ToString());
            parsed.Serialize(Path.Combine(resources, GuiElements.Properties.Internal.ResourcesData_FileName));

            ResourcesManager.LoadCustomized();
            ResourcesManager.PostAppsLoaded();
            GuiSettings.Instance.Shortcuts.Load();
        }
    }
}
