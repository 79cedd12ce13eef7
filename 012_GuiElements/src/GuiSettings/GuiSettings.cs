/*
 * Holds GUI settings in one lazily created instance: shortcut map, configuration paths, tooltip
 * and tip database file names. Tooltip database connection strings are kept per application id in
 * a pool that is created on first use, and only once both SysPath and ToolTipDbFileName are
 * non-empty. The pool is then seeded with a default entry that joins those two values. Lookups for
 * unknown ids return that default entry, and lookups return an empty string while the pool cannot
 * yet be created, so both values should be set before connections are added or read.
 */
using System.Collections.Generic;
using System.IO;
using GuiElements.Common.Shortcuts;

namespace GuiElements.GuiSettings
 {
    /// <summary>
    /// Пользовательские настройки для Gui
    /// </summary>
    public class GuiSettings
    {
        #region Instance

        /// <summary>
        /// Created on the first read of Instance and reused after that.
        /// </summary>
        private static GuiSettings _instance;
        /// <summary>
        /// Private, so Instance is the only way to get an object.
        /// </summary>
        private GuiSettings()
        {
        }

        public static GuiSettings Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new GuiSettings();

                return _instance;
            }
        }

        #endregion

        // public

        /// <summary>
        /// Горячие клавиши для команд GUI
        /// </summary>
        public ShortcutsMap Shortcuts
        {
            get { return _shortcuts; }
        }

        // Settings

        /// <summary>
        /// Имя файла баз с всплывающими подсказками
        /// </summary>
        public string ToolTipDbFileName
        {
            get { return _toolTipDbFileName; }
            set 
            {
                _toolTipDbFileName = value;
            }
        }

        /// <summary>
        /// Путь к папке с графическими конфигурацонными файлами
        /// </summary>
        public string SysPath
        {
            get { return _sysPath; }
            set 
            {
                _sysPath = value;
            }
        }

        /// <summary>
        /// Путь к папке с настройками УП
        /// </summary>
        public string DictionaryFolderPath
        {
            get { return _dictionaryFolderPath; }
            set
            {
                _dictionaryFolderPath = value;
            }
        }

        /// <summary>
        /// Путь к базе с краткими подсказами
        /// </summary>
        public void AddToolTipDbConnection(string appID, string connectionString)
        {
            // Writing an existing appID replaces its earlier connection string.
            InitCmdToolTipConnectionsPool();
            _cmdToolTipConnectionsPool[appID] = connectionString;
        }

        /// <summary>
        /// Returns the entry for appID, or the default entry otherwise. Example: with SysPath "sys"
        /// and ToolTipDbFileName "tips.db", an unknown id returns "sys\tips.db".
        /// </summary>
        public string GetToolTipDbConnection(string appID)
        {
            InitCmdToolTipConnectionsPool();

            if (_cmdToolTipConnectionsPool != null)
            {
                if (_cmdToolTipConnectionsPool.ContainsKey(appID))
                    return _cmdToolTipConnectionsPool[appID];
                else
                    return _cmdToolTipConnectionsPool["Braverio"];
            }
            // Reached while SysPath or ToolTipDbFileName is still empty, so the pool has not been
            // created.
            return string.Empty;
        }

        /// <summary>
        /// Имя файла базы с краткими подсказками
        /// </summary>
        public string TipsDbFileName
        {
            get { return _tipsDbFileName; }
            set
            {
                _tipsDbFileName = value;
            }
        }

        /// <summary>
        /// Имя файла базы с подробными подсказками
        /// </summary>
        public string CmdDescDbFileName
        {
            get; set;
        }

        /// <summary>
        /// Runs its body only once; later changes to SysPath or ToolTipDbFileName do not update the
        /// default entry.
        /// </summary>
        private void InitCmdToolTipConnectionsPool()
        {
            if (_cmdToolTipConnectionsPool == null
                && !string.IsNullOrEmpty(SysPath)
                && !string.IsNullOrEmpty(ToolTipDbFileName))
            {
                // The capacity of 1 is only a sizing hint, and more ids can still be added.
                _cmdToolTipConnectionsPool = new Dictionary<string, string>(1);
                _cmdToolTipConnectionsPool["Braverio"] = Path.Combine(SysPath, ToolTipDbFileName);
            }
        }

        private string _toolTipDbFileName;
        private string _sysPath;
        private string _dictionaryFolderPath;
        private Dictionary<string, string> _cmdToolTipConnectionsPool;
        private string _tipsDbFileName;
        
        /// <summary>
        /// Created along with the instance and exposed through a read-only property, so callers
        /// change its contents rather than replace it.
        /// </summary>
        private GuiElements.Common.Shortcuts.ShortcutsMap _shortcuts = new ShortcutsMap();
    }
}
