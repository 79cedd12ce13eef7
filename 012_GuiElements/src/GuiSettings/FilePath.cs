using System;
using System.Diagnostics;
using IOPath = System.IO.Path;

namespace GuiElements.GuiSettings
{
    /// <summary>
    /// Two roots are used: per-user files go under the roaming profile folder, while defaults, UI
    /// changes and site links are read from a "UIConfig" folder next to the running executable.
    /// </summary>
    public static class FilePath
    {
        /// <summary>Путь к папке настроек интерфейса в "...\AppData\Roaming".</summary>
        public static string UiConfigDirectory
        {
            get
            {
                // In test mode an extra subfolder is appended, so test runs keep their settings
                // apart from normal ones; otherwise the empty string leaves the path unchanged.
                string test = ProductInfo.IsTestMode ? GuiElements.Properties.Internal.ConfigTestFolder : String.Empty;
                // The folder name is formatted from the product name and only the major version,
                // so minor updates share one settings folder while a new major version starts with
                // its own.
                return IOPath.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                    String.Format(GuiElements.Properties.Internal.Path_ProductAppData,
                    ProductInfo.AppDataName, ProductInfo.Version.Major),
                    test);
            }
        }

        /// <summary>Путь к файлу <see cref="GuiElements.Properties.Internal.ResourcesData_FileName"/> в папке настроек интерфейса.</summary>
        public static string ResourcesDataPath
        {
            get
            {
                return IOPath.Combine(UiConfigDirectory, GuiElements.Properties.Internal.ResourcesData_FileName);
            }
        }

        /// <summary>Путь к файлу параметров кнопок ленты.</summary>
        public static string GroupsConfigFileName
        {
            get
            {
                return IOPath.Combine(UiConfigDirectory, Properties.Internal.Path_UIProcParamGroups);
            }
        }

        /// <summary>Путь к файлу параметров кнопок ленты с настройками по умолчанию.</summary>
        public static string GroupsConfigDefaultFileName
        {
            get
            {
                // The shipped default sits beside the executable, so the per-user file can be
                // rebuilt from it; the file name is the same as in the per-user folder.
                return IOPath.Combine(IOPath.Combine(IOPath.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName), "UIConfig"), Properties.Internal.Path_UIProcParamGroups);
            }
        }

        /// <summary>Путь к файлу изменений интерфейса для текущего языка.</summary>
        public static string UIChangesFileName
        {
            // The file name is formatted with the current language, so its value changes when
            // Settings.Language changes and should not be cached across a language switch.
            get { return IOPath.Combine(IOPath.Combine(IOPath.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName), "UIConfig"), string.Format(Properties.Internal.UIChangesFileName, Settings.Language)); }
        }

        /// <summary>Путь к файлу клавиатурных комбинаций.</summary>
        public static string ShortcutsFileName
        {
            get
            {
                return IOPath.Combine(UiConfigDirectory, Properties.Internal.Path_UIShortcuts);
            }
        }

        /// <summary>Путь к файлу настроек языка интерфейса.</summary>
        public static string LanguageFileName
        {
            get
            {
                return IOPath.Combine(UiConfigDirectory, Properties.Internal.Path_UILanguage);
            }
        }

        /// <summary>Путь к файлу настроек масштабирования интерфейса.</summary>
        public static string ScaleFileName
        {
            get
            {
                return IOPath.Combine(UiConfigDirectory, Properties.Internal.Path_UIScale);
            }
        }

        /// <summary>Путь к файлу настроек темы интерфейса.</summary>
        public static string ThemeFileName
        {
            get
            {
                return IOPath.Combine(UiConfigDirectory, Properties.Internal.Path_UITheme);
            }
        }

        /// <summary>Путь к файлу с последней используемой темой.</summary>
        public static string PrevSessionThemeFileName
        {
            get
            {
                return IOPath.Combine(UiConfigDirectory, Properties.Internal.Path_UIPrevSessionTheme);
            }
        }

        /// <summary>Путь к файлу подсветки кнопок на ленте.</summary>
        public static string HighlightFileName
        {
            get
            {
                return IOPath.Combine(UiConfigDirectory, Properties.Internal.Path_UIHighlight);
            }
        }

        /// <summary>Путь к файлу настроек сохранения последней команды.</summary>
        public static string SaveLatestCommandConfigFile
        {
            get
            {
                return IOPath.Combine(UiConfigDirectory, Properties.Internal.Path_UISaveLatestCommand);
            }
        }

        /// <summary>Путь к файлу со списком последних команд.</summary>
        public static string LatestCommandsBinFile
        {
            get
            {
                return IOPath.Combine(UiConfigDirectory, Properties.Internal.Path_LatestCommandsBin);
            }
        }

        /// <summary>Путь к файлу настроек размера иконок на ленте.</summary>
        public static string IconTypeFileName
        {
            get
            {
                return IOPath.Combine(UiConfigDirectory, Properties.Internal.Path_UIIconType);
            }
        }

        /// <summary>Путь к файлу настроек размещения новых вкладок.</summary>
        public static string NewTabsDirectionFileName
        {
            get
            {
                return IOPath.Combine(UiConfigDirectory, Properties.Internal.Path_UINewTabsDirection);
            }
        }

        /// <summary>Путь к файлу настроек видимости окна диалогов.</summary>
        public static string DialogsFileName
        {
            get
            {
                return IOPath.Combine(UiConfigDirectory, Properties.Internal.Path_UIDialogs);
            }
        }

        /// <summary>Путь к файлу с высотой DataGrid'a со списком последних команд.</summary>
        public static string ControlsHeightFileName
        {
            get
            {
                return IOPath.Combine(UiConfigDirectory, Properties.Internal.Path_UIControlsHeight);
            }
        }

        /// <summary>Путь к файлу с параметрами колонок дерева переменных.</summary>
        public static string VarTreeColumnsPath
        {
            get
            {
                return IOPath.Combine(UiConfigDirectory, "VarTreeColumns.xml");
            }
        }

        /// <summary>Путь к файлу с ширинами колонок DataGrid'a со списком последних команд.</summary>
        public static string GridColumnsWidthFileName
        {
            get
            {
                return IOPath.Combine(UiConfigDirectory, Properties.Internal.Path_GridColumnsWidth);
            }
        }

        /// <summary>Путь к файлу с состоянием видимости боковых панелей.</summary>
        public static string PanelVisibilityFileName
        {
            get
            {
                return IOPath.Combine(UiConfigDirectory, Properties.Internal.Path_UIPanelVisibility);
            }
        }

        /// <summary>Путь к файлу с ширинами колонок таблицы горячих клавиш.</summary>
        public static string HubColumnsWidthFileName
        {
            get
            {
                return IOPath.Combine(UiConfigDirectory, Properties.Internal.Path_UIHubColumnsWidth);
            }
        }

        /// <summary>Путь к файлу с источником команд.</summary>
        public static string CommandSource
        {
            get { return System.IO.Path.Combine(UiConfigDirectory, Properties.Internal.File_CommandSource); }
        }

        /// <summary>Путь к файлу с конфигурацией конструктора интерфейса.</summary>
        public static string UILayoutConfigFilePath
        {
            get
            {
                return IOPath.Combine(UiConfigDirectory, Properties.Internal.Path_UILayoutConfig);
            }
        }

        /// <summary>Путь к XML файлу с настройками дерева документов шаблонов.</summary>
        public static string DocTemplateTreeConfigPath
        {
            get { return IOPath.Combine(UiConfigDirectory, Properties.Internal.File_DocTemplateTreeConfig); }
        }

        /// <summary>Путь к файлу с путями до папок словарей проверки орфографии для приложения</summary>
        public static string AppDictionariesPaths
        {
            get { return IOPath.Combine(UiConfigDirectory, Properties.Internal.Path_AppDictionariesPaths); }
        }

        /// <summary>Путь к файлу с путями по папкам приложения</summary>
        public static string AppPaths
        {
            get { return IOPath.Combine(UiConfigDirectory, Properties.Internal.Path_AppPaths); }
        }

        /// <summary>Путь к файлу со ссылками на сайт.</summary>
        public static string WebSiteLinks
        {
            // Depends on Settings.Language like the UI changes file, so each language reads its
            // own links file.
            get { return IOPath.Combine(IOPath.Combine(IOPath.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName), "UIConfig"),
                string.Format(Properties.Internal.Path_WebSiteLinks, Settings.Language)); }
        }

        /// <summary>Путь к файлу с соц сетями.</summary>
        public static string SocialLinks
        {
            get { return IOPath.Combine(IOPath.Combine(IOPath.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName), "UIConfig"),
                string.Format(Properties.Internal.Path_SocialLinks, Settings.Language)); }
        }

        /// <summary>Путь к файлу со настройками панелей.</summary>
        public static string PanelSettingsPath
        {
            get { return IOPath.Combine(UiConfigDirectory, Properties.Internal.Path_UIPanelSettings); }
        }

        /// <summary>Путь к файлу с позицией главного окна.</summary>
        public static string MainWindowPositionPath
        {
            get { return IOPath.Combine(UiConfigDirectory, Properties.Internal.Path_UIMainWindowPosition); }
        }



        /// <summary>
        /// Backups are kept beside the file as its full name plus this suffix, e.g. "x.xml" gives
        /// "x.xml.bak".
        /// </summary>
        private static readonly string BakExtension = ".bak";
        /// <summary>
        /// A file that failed to load is kept as its name plus this suffix, so it can still be
        /// inspected after the backup replaces it.
        /// </summary>
        private static readonly string BadExtension = ".bad";
        internal static readonly string SaveErrorCaption = "Ошибка записи конфигурационного файла";
        internal static readonly string LoadErrorCaption = "Ошибка чтения конфигурационного файла";

        /// <summary>
        /// Call before writing a settings file, so a failed write can be undone with RestoreBackup.
        /// An existing backup is overwritten, and a missing original leaves no backup.
        /// </summary>
        internal static void MakeBackup(string originalFilePath)
        {
            // Errors are swallowed, so a failed backup never blocks saving the settings.
            try
            {
                if (System.IO.File.Exists(originalFilePath))
                {
                    System.IO.File.Copy(originalFilePath, originalFilePath + BakExtension, true);
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Order matters: the current file is first copied aside as ".bad", and only then
        /// overwritten by the backup, so the broken contents are not lost. The backup is deleted
        /// once restored, so a second call finds nothing to restore.
        /// </summary>
        internal static void RestoreBackup(string originalFilePath)
        {
            // Any IO error is swallowed; the method may then leave the original, ".bad" and ".bak"
            // files in a partial state.
            try
            {
                if (System.IO.File.Exists(originalFilePath))
                {
                    System.IO.File.Copy(originalFilePath, originalFilePath + BadExtension, true);
                }
                if (System.IO.File.Exists(originalFilePath + BakExtension))
                {
                    System.IO.File.Copy(originalFilePath + BakExtension, originalFilePath, true);
                    System.IO.File.Delete(originalFilePath + BakExtension);
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Call after a successful save, so a stale backup cannot later replace newer settings.
        /// Missing backups and IO errors are ignored.
        /// </summary>
        internal static void DeleteBackup(string originalFilePath)
        {
            try
            {
                if (System.IO.File.Exists(originalFilePath + BakExtension))
                {
                    System.IO.File.Delete(originalFilePath + BakExtension);
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Shows a modal message box, so it blocks the calling thread until closed and must be
        /// called where a WPF message box may be shown. The text asks for the profile folder to be
        /// copied before closing, while the ".bad" and ".bak" files are still in place.
        /// </summary>
        internal static void ShowConfigErrorMessage(string caption, string filePath, string errorMsg)
        {
            System.Windows.MessageBox.Show(String.Format("Файл: {0}.\n\n" +
                "Ошибка: {1}\n\n" +
                "Просьба сообщить об ошибке в команду UI.\n" +
                "Необходимы:\n" +
                "- сценарий\n" +
                "- копия этого сообщения\n" +
                "- копия папки профайла Компас, сделанная до закрытия этого сообщения",
                filePath,
                errorMsg),
                caption);
        }
    }
}
