/*
 * Holds the persisted UI preferences as static properties: language, scale, current and
 * previous-session theme, highlight colour, icon type, new-tab direction and the
 * remember-last-command flag. Each one is backed by its own Setting and file. The static
 * constructor loads every setting through Deserialize and only then installs a SettingsProxy in
 * AppSettings, so the first use of any member triggers the load. The properties change only
 * in-memory values; nothing reaches disk until Serialize writes every setting back.
 */
using System;
using System.Globalization;
using GuiThemes;
using Microsoft.Win32;
using GuiElements.Properties;

namespace GuiElements.GuiSettings
{
    /// <summary> Настройки UI. </summary>
    public static class Settings
    {
        #region static field
        private const string _LANGUAGE_TAG = "language";
        private const string _SCALE_TAG = "scale";
        private const string _THEME_TAG = "theme";
        private const string _PREV_SESSION_THEME_TAG = "prev_session_theme";
        private const string _HIGHLIGHT_TAG = "highlight";
        private const string _ICONTYPE_TAG = "icon_type";
        private const string _NEWTABS_TAG = "new_tabs";
        private const string _SAVE_LATEST_COMMAND_TAG = "saveLatestCommand";

        /// <summary>
        /// Deserialize creates each Lazy and forces it at once, so all values are loaded by the
        /// time the static constructor finishes.
        /// </summary>
        private static Lazy<Setting<string>> _language;
        private static Lazy<Setting<ScaleModeEnum>> _scale;

        private static Lazy<Setting<ThemeEnum>> _theme;
        private static Lazy<Setting<ThemeEnum>> _prevSessionTheme;
        private static Lazy<Setting<HighlightColorEnum>> _highlight;

        private static Lazy<Setting<ToolBarTray.IconTypeEnum>> _iconType;

        private static Lazy<Setting<NewTabsDirectionEnum>> _newTabsDirection;

        private static Lazy<Setting<bool>> _saveLatestCommand;
        #endregion

        #region Properties

        /// <summary> Файл определяющий язык. </summary>
        public static string Language
        {
            get { return _language.Value.Value;  }
            set { _language.Value.Value = value; }
        }

        /// <summary> Файл определяющий масштаб. </summary>
        public static ScaleModeEnum Scale
        {
            get { return _scale.Value.Value; }
            set { _scale.Value.Value = value; }
        }

        /// <summary> Начальный масштаб </summary>
        public static ScaleModeEnum StartScale { get; private set; }

        /// <summary> Файл определяющий тему. </summary>
        public static ThemeEnum Theme
        {
            get { return _theme.Value.Value; }
            internal set { _theme.Value.Value = value; }
        }

        /// <summary> Тема последнего сеанса </summary>
        public static ThemeEnum PrevSessionTheme
        {
            get { return _prevSessionTheme.Value.Value; }
            internal set { _prevSessionTheme.Value.Value = value; }
        }

        /// <summary> Файл определяющий цвет выделения. </summary>
        public static HighlightColorEnum Highlight
        {
            get { return _highlight.Value.Value; }
            set { _highlight.Value.Value = value; }
        }

        /// <summary> Тип отображаемых иконок</summary>
        public static ToolBarTray.IconTypeEnum IconType
        {
            get { return _iconType.Value.Value; }
            set { _iconType.Value.Value = value; }
        }

        /// <summary> Направление вкладок</summary>
        public static NewTabsDirectionEnum NewTabsDirection
        {
            get { return _newTabsDirection.Value.Value; }
            set { _newTabsDirection.Value.Value = value; }
        }
        /// <summary> Признак запоминания последней выполненной команды в пдс </summary>
        public static bool SaveLatestCommand
        {
            get { return _saveLatestCommand.Value.Value; }
            set { _saveLatestCommand.Value.Value = value; }
        }

        #endregion

        /// <summary> Сохраняет настройки. </summary>
        public static void Serialize()
        {
            _language.Value.Save();
            _scale.Value.Save();
            _theme.Value.Save();

            // The previous-session theme is taken from the proxy's InternalTheme rather than from
            // Theme, and it is assigned just before the save so the file holds that value.
            PrevSessionTheme = AppSettings.Proxy.InternalTheme;
            _prevSessionTheme.Value.Save();

            _highlight.Value.Save();
            _iconType.Value.Save();
            _newTabsDirection.Value.Save();
            _saveLatestCommand.Value.Save();
        }

        /// <summary> Загружает настройки. </summary>
        public static void Deserialize()
        {
            // A second Deserialize call replaces every Setting and reloads it from disk, dropping
            // unsaved changes. The initial value passed in is always overwritten by LoadValue, so
            // the provider lambdas are the effective defaults; for scale that is Default.
            _scale = new Lazy<Setting<ScaleModeEnum>>(() => new Setting<ScaleModeEnum>(ScaleModeEnum.Undefined, _SCALE_TAG, FilePath.ScaleFileName, () => ScaleModeEnum.Default));
            _scale.Value.LoadValue();
            // Captures the scale loaded at startup; later Scale assignments change only the
            // setting, never StartScale.
            StartScale = _scale.Value.Value;

            // The registry-based default from DefaultCultureName is used only when the language
            // file is missing or cannot be parsed.
            _language = new Lazy<Setting<string>>(() => new Setting<string>(String.Empty, _LANGUAGE_TAG, FilePath.LanguageFileName, DefaultCultureName));
            _language.Value.LoadValue();

            _theme = new Lazy<Setting<ThemeEnum>>(() => new Setting<ThemeEnum>(ThemeEnum.Light, _THEME_TAG, FilePath.ThemeFileName, () => ThemeEnum.Light));
            _theme.Value.LoadValue();

            // When its file is missing or invalid, this setting falls back to Dark, whereas the
            // current theme falls back to Light.
            _prevSessionTheme = new Lazy<Setting<ThemeEnum>>(() => new Setting<ThemeEnum>(ThemeEnum.Light, _PREV_SESSION_THEME_TAG, FilePath.PrevSessionThemeFileName, () => ThemeEnum.Dark));
            _prevSessionTheme.Value.LoadValue();

            _highlight = new Lazy<Setting<HighlightColorEnum>>(() => new Setting<HighlightColorEnum>(HighlightColorEnum.White, _HIGHLIGHT_TAG, FilePath.HighlightFileName, () => HighlightColorEnum.Standard));
            _highlight.Value.LoadValue();

            _iconType = new Lazy<Setting<ToolBarTray.IconTypeEnum>>(() => new Setting<ToolBarTray.IconTypeEnum>(ToolBarTray.IconTypeEnum.Undefined, _ICONTYPE_TAG, FilePath.IconTypeFileName, () => ToolBarTray.IconTypeEnum.Monochrome));
            _iconType.Value.LoadValue();

            _newTabsDirection = new Lazy<Setting<NewTabsDirectionEnum>>(() => new Setting<NewTabsDirectionEnum>(NewTabsDirectionEnum.Window, _NEWTABS_TAG, FilePath.NewTabsDirectionFileName, () => NewTabsDirectionEnum.Window));
            _newTabsDirection.Value.LoadValue();

            _saveLatestCommand = new Lazy<Setting<bool>>(() => new Setting<bool>(false, _SAVE_LATEST_COMMAND_TAG, FilePath.SaveLatestCommandConfigFile, () => false));
            _saveLatestCommand.Value.LoadValue();
        }

        /// <summary> Загружает настройки. </summary>
        static Settings()
        {
            // Must run before the proxy is installed, because SettingsProxy reads the Lazy fields
            // and those stay null until Deserialize assigns them.
            Deserialize();
            AppSettings.Proxy = new SettingsProxy();
        }

        /// <summary>
        /// Builds the registry path from ProductInfo.AppDataName and ProductInfo.Version.Major, so
        /// ProductInfo.SetInfo has to have run before a default language is needed.
        /// </summary>
        private static string DefaultCultureName()
        {
            // По умолчанию должен быть русский
            const int defaultLangId = 0x0419;
            // Chooses the registry view that matches the process bitness, so a 64-bit process
            // reads the 64-bit view and a 32-bit process the 32-bit one.
            using (var key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, Environment.Is64BitProcess ? RegistryView.Registry64 : RegistryView.Registry32)
                .OpenSubKey($"SOFTWARE\\{string.Format(Properties.Internal.Path_ProductAppData, ProductInfo.AppDataName, ProductInfo.Version.Major)}"))
            {
                // A missing key uses 0x0419 directly, and a missing LanguageID value uses its
                // decimal text 1049. The stored text is parsed as a decimal culture identifier, so
                // 1033 gives en-US and 1049 gives ru-RU; non-numeric text throws FormatException.
                return new CultureInfo(key == null ? defaultLangId : int.Parse((string)key.GetValue("LanguageID", defaultLangId.ToString()))).Name;
            }
        }

        /// <summary> Прокси для класса реализации. </summary>
        private class SettingsProxy : GuiThemes.SettingsProxy.ISettingsProxy
        {
            /// <summary>
            /// Exposes the live setting objects to GuiThemes. Highlight and scale are read-only
            /// here, while the theme and previous-session theme setters write straight into the
            /// settings.
            /// </summary>
            public HighlightColorEnum CurrentHighlight => Settings._highlight.Value.Value;
            public ScaleModeEnum CurrentScale => Settings._scale.Value.Value;

            public ThemeEnum CurrentTheme
            {
                get => Settings._theme.Value.Value;
                set => Settings._theme.Value.Value = value;
            }

            public ThemeEnum PrevSessionTheme
            {
                get => Settings._prevSessionTheme.Value.Value;
                set => Settings._prevSessionTheme.Value.Value = value;
            }

            /// <summary>
            /// Plain in-memory value that is not saved by itself; Serialize copies it into the
            /// previous-session theme setting.
            /// </summary>
            public ThemeEnum InternalTheme { get; set; }
        }
    }
}
