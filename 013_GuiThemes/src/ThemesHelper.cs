/*
 * Loads and switches the application's visual themes and highlight colors at run time. Themes is
 * built once from the compiled BAML resources under themes/ in this assembly; each theme is merged
 * with base templates read from GuiElements.dll and keyed by its ThemeName resource.
 * ApplyBaseValues installs the base resource set. ApplyThemeResources then places the chosen theme
 * into slot 0 of the application's merged dictionaries. SetHighlight overwrites a fixed set of
 * brush keys with color-specific brushes, and subscribers reach the three events only through weak
 * handlers registered by the Subscribe methods.
 */
using GuiThemes.Commands;
using GuiUtils.Debug;
using GuiUtils.Test;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Windows;
using System.Windows.Baml2006;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Xaml;

namespace GuiThemes
{
    /// <summary>
    /// Хелпер тем приложения
    /// </summary>
    public class ThemesHelper
    {
        #region Static Fields and Constants

        /// <summary>
        /// This is a bare file name here; the static constructor, which runs after this
        /// initializer, turns it into a full path beside the executing assembly.
        /// </summary>
        static string _assemblyForBaseTemplates = "GuiElements.dll";
        /// <summary>
        /// This value is compared exactly and case-sensitively with entry names inside the
        /// templates assembly's resources.
        /// </summary>
        static string _baseTemplatesDictionaryPath = @"uicontrols/basestyles/basetemplates.baml";
        /// <summary>
        /// This path is resolved by GetBaseValuesDict each time it builds the base dictionary.
        /// </summary>
        static string _baseValuesPath = @"/GuiThemes;component/Base/BaseValues.xaml";

        /// <summary>
        /// The error flag makes any direct += on the event a compile error, which steers callers to
        /// the weak Subscribe methods below.
        /// </summary>
        [Obsolete("Directly subscription is not allowed, use SubscribeOnThemeChanged() instead!", true)]
        [field: MemoryLeakIgnore]
        public static event EventHandler<EventArgs> ThemeChanged;
        [Obsolete("Directly subscription is not allowed, use SubscribeOnThemeChanging() instead!", true)]
        [field: MemoryLeakIgnore]
        public static event EventHandler<EventArgs> ThemeChanging;
        [Obsolete("Directly subscription is not allowed, use SubscribeOnHighlightChanged() instead!", true)]
        [field: MemoryLeakIgnore]
        public static event EventHandler<EventArgs> HighlightChanged;
        /// <summary>
        /// A null source selects the static event with that name, and the name string has to match
        /// the event name exactly. WeakEventManager holds subscribers weakly, so a subscriber that
        /// nothing else references can be collected without unsubscribing.
        /// </summary>
        public static void SubscribeOnThemeChanged(EventHandler<EventArgs> handler) { WeakEventManager<ThemesHelper, EventArgs>.AddHandler(null, "ThemeChanged", handler); }
        public static void SubscribeOnThemeChanging(EventHandler<EventArgs> handler) { WeakEventManager<ThemesHelper, EventArgs>.AddHandler(null, "ThemeChanging", handler); }
        public static void SubscribeOnHighlightChanged(EventHandler<EventArgs> handler) { WeakEventManager<ThemesHelper, EventArgs>.AddHandler(null, "HighlightChanged", handler); }
        /// <summary>
        /// Removal needs the same delegate, with the same method and target, that was passed to the
        /// matching Subscribe call.
        /// </summary>
        public static void UnsubscribeOnThemeChanged(EventHandler<EventArgs> handler) { WeakEventManager<ThemesHelper, EventArgs>.RemoveHandler(null, "ThemeChanged", handler); }
        public static void UnsubscribeOnThemeChanging(EventHandler<EventArgs> handler) { WeakEventManager<ThemesHelper, EventArgs>.RemoveHandler(null, "ThemeChanging", handler); }
        public static void UnsubscribeOnHighlightChanged(EventHandler<EventArgs> handler) { WeakEventManager<ThemesHelper, EventArgs>.RemoveHandler(null, "HighlightChanged", handler); }
        #endregion

        static ThemesHelper()
        {
            _assemblyForBaseTemplates = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), _assemblyForBaseTemplates);
        }

        #region Static Properties
        /// <summary>
        /// The result is built on the first successful read and cached: once _themes is set, every
        /// later read returns the same read-only view without touching resources again.
        /// </summary>
        public static ReadOnlyDictionary<string, ResourceDictionary> Themes
        {
            get
            {
                try
                {
                    if (_themes == null)
                    {
                        // _mutableThemes is checked separately, so a load that produced any
                        // dictionary is not re-read; later calls only decide whether to publish
                        // it.
                        if (_mutableThemes == null)
                        {
                            _mutableThemes = new Dictionary<string, ResourceDictionary>();

                            // GetManifestResourceStream returns null when the name is absent, and
                            // the ResourceReader constructor then throws, landing in the catch
                            // below with an empty _mutableThemes.
                            using (ResourceReader reader = new ResourceReader(Assembly.GetExecutingAssembly().GetManifestResourceStream("GuiThemes.g.resources")))
                            {
                                foreach (System.Collections.DictionaryEntry entry in reader)
                                {
                                    // Only entries whose resource key begins with themes/ are
                                    // treated as themes; everything else in the compiled resources
                                    // is skipped.
                                    if (entry.Key.ToString().StartsWith("themes/"))
                                    {
                                        LoadTheme(entry.Value as Stream, ref _mutableThemes);
                                    }
                                }
                            }
                        }

                        // An empty result resets the working dictionary so that a later read tries
                        // again, and the getter returns null in the meantime; ApplyThemeResources
                        // uses ?. for this case.
                        if (_mutableThemes.Count == 0)
                        {
                            _mutableThemes = null;
                        }
                        else
                        {
                            // ReadOnlyDictionary wraps rather than copies, so it reflects
                            // _mutableThemes for as long as that field keeps the same instance.
                            _themes = new ReadOnlyDictionary<string, ResourceDictionary>(_mutableThemes);
                        }
                    }
                }
                catch (Exception)
                {
                    // Errors are only logged; the getter then returns whatever _themes holds,
                    // which is null if nothing was published.
                    Logger.Instance.Log(System.Diagnostics.TraceEventType.Error, "Не удалось загрузить темы!");
                }

                return _themes;
            }
        }
        #endregion

        #region Static Methods
        /// <summary>
        /// Запись значений
        /// </summary>
        public static void ApplyBaseValues(bool testMode)
        {
            // This replaces the whole application resource dictionary, so a theme or highlight
            // brushes set earlier are dropped; run it before ApplyThemeResources and SetHighlight.
            Application.Current.Resources = GetBaseValuesDict();
            // In test mode, menu and tooltip popups open without animation; combo box popups never
            // animate in either mode.
            Application.Current.Resources.Add(SystemParameters.MenuPopupAnimationKey, testMode ? PopupAnimation.None : PopupAnimation.Slide);
            Application.Current.Resources.Add(SystemParameters.ToolTipPopupAnimationKey, testMode ? PopupAnimation.None : PopupAnimation.Slide);
            Application.Current.Resources.Add(SystemParameters.ComboBoxPopupAnimationKey, PopupAnimation.None);
        }

        /// <summary>
        /// Загрузка ресурсов для темы
        /// </summary>
        /// <param name="theme">Выбранная тема</param>
        public static void ApplyThemeResources(ThemeEnum theme)
        {
            // The theme is recorded before the lookup, so InternalTheme changes even when the
            // theme is not found and nothing is applied; SetThemeIfDiffer compares against this
            // value.
            AppSettings.Proxy.InternalTheme = theme;

            // This covers both a null Themes, when nothing loaded, and a theme that matches no
            // key. The key is the enum member name, so each theme's ThemeName must spell it
            // exactly.
            if (Themes?.ContainsKey(theme.ToString()) != true)
            {
                return;
            }

            // Slot 0 is treated as the theme's place: it is replaced when merged dictionaries
            // exist, and otherwise the theme becomes the first entry, so a dictionary merged at
            // index 0 by other code would be overwritten.
            if (Application.Current.Resources.MergedDictionaries.Count > 0)
            {
                Application.Current.Resources.MergedDictionaries[0] = Themes[theme.ToString()];
            }
            else
            {
                Application.Current.Resources.MergedDictionaries.Add(Themes[theme.ToString()]);
            }
        }

        /// <summary>
        /// Подгружает ресурсы темы и выполняет сохранение данной темы
        /// </summary>
        /// <param name="theme">Выбранная тема</param>
        /// <param name="notify">Флаг выполнения команды смены темы</param>
        static void SetTheme(ThemeEnum theme, bool notify = true)
        {
            // ThemeChanging fires while the old resources are still in place, then the adorners
            // reanimator gets its request, the new resources go in, the optional command runs, and
            // ThemeChanged fires last. Every handler receives a null sender and null args.
            ThemeChanging?.Invoke(null, null);
            _adornersReanimator.ReanimatingRequest();
            ApplyThemeResources(theme);

            if (notify)
            {
                // With notify set to false, the resources change but ChangeThemeCommand is not
                // executed.
                new ChangeThemeCommand().Execute(theme);
            }

            ThemeChanged?.Invoke(null, null);
        }

        public static void SetThemeIfDiffer(ThemeEnum theme, bool notify = true)
        {
            // InternalTheme is always set by ApplyThemeResources, so asking twice for the same
            // theme runs SetTheme once and raises the events once.
            if (AppSettings.Proxy.InternalTheme != theme)
            {
                SetTheme(theme, notify);
            }
        }

        /// <summary>
        /// Подгружает ресурсы выделения в соответствии с выбором темы
        /// </summary>
        /// <param name="color">выбранное выделение</param>
        public static void SetHighlight(HighlightColorEnum color)
        {
            // Keys are built from the enum member name, so color X reads XBrush, XBrush75Tr,
            // XBrush60Tr, XBrush50Tr, XBrush25Tr, XReadOnlyBrush and XBrushSpecial, and a missing
            // key or a non-SolidColorBrush value gives null. The indexer also searches the merged
            // dictionaries, so these brushes come from the current theme.
            var brush = Application.Current.Resources[$"{color}Brush"] as SolidColorBrush;
            var brush75 = Application.Current.Resources[$"{color}Brush75Tr"] as SolidColorBrush;
            var brush60 = Application.Current.Resources[$"{color}Brush60Tr"] as SolidColorBrush;
            var brush50 = Application.Current.Resources[$"{color}Brush50Tr"] as SolidColorBrush;
            var brush25 = Application.Current.Resources[$"{color}Brush25Tr"] as SolidColorBrush;
            var brushReadOnly = Application.Current.Resources[$"{color}ReadOnlyBrush"] as SolidColorBrush;
            var specialBrush = Application.Current.Resources[$"{color}BrushSpecial"] as SolidColorBrush;

            // Writes go to the top-level application dictionary, whose own entries take precedence
            // over the merged theme dictionaries, so each listed key now resolves to the shared
            // color brush instead of the theme's value.
            _brushesNames.Value.ForEach((name) => Application.Current.Resources[name] = brush);
            _brushes60TrNames.Value.ForEach((name) => Application.Current.Resources[name] = brush60);
            _brushes75TrNames.Value.ForEach((name) => Application.Current.Resources[name] = brush75);
            _brushes50TrNames.Value.ForEach((name) => Application.Current.Resources[name] = brush50);
            _brushes25TrNames.Value.ForEach((name) => Application.Current.Resources[name] = brush25);
            _specialBrushes.Value.ForEach((name) => Application.Current.Resources[name] = specialBrush);
            Application.Current.Resources["ReadOnlyBrush"] = brushReadOnly;

            // HighlightChanged is raised before ChangeHighlightCommand runs, and unlike SetTheme
            // there is no flag to skip the command.
            HighlightChanged?.Invoke(null, null);
            new ChangeHighlightCommand().Execute(color);
        }
        #endregion

        #region Static Auxiliary Methods
        /// <summary>
        /// Чтение файла Assembly.baml в объект типа T
        /// </summary>
        static T LoadBaml<T>(Stream stream)
        {
            // Every BAML node is replayed into a XamlObjectWriter that shares the reader's schema
            // context, and the writer builds the resulting object graph.
            var bamlReader = new Baml2006Reader(stream);
            var xamlWriter = new XamlObjectWriter(bamlReader.SchemaContext);

            while (bamlReader.Read())
            {
                xamlWriter.WriteNode(bamlReader);
            }

            // The cast throws InvalidCastException when the root object is not a T, and LoadTheme
            // catches that case separately.
            return (T)xamlWriter.Result;
        }

        /// <summary>
        /// Загрузка темы из потока. В случае успешной загрузки поток добавляется в <see cref="ThemesHelper.Themes"/>
        /// В качестве ключа в словаре используется значение ресурса ThemeName
        /// </summary>
        /// <param name="stream">Поток с темой (файл .baml, который был получен при компиляции)</param>
        static void LoadTheme(Stream stream, ref Dictionary<string, ResourceDictionary> themes)
        {
            try
            {
                var themeDictionary = LoadBaml<ResourceDictionary>(stream);

                if (null != themeDictionary)
                {
                    // Each call loads a fresh copy of the base templates into this theme's
                    // MergedDictionaries, so themes do not share template objects.
                    MergeDictionary(ref themeDictionary, _assemblyForBaseTemplates, _baseTemplatesDictionaryPath);

                    // A dictionary without a ThemeName key is skipped without logging. If the
                    // value is not a string, the key is null and the Dictionary indexer throws
                    // ArgumentNullException, which the second catch logs. A repeated ThemeName
                    // overwrites the earlier theme.
                    if (themeDictionary.Contains("ThemeName"))
                    {
                        themes[themeDictionary["ThemeName"] as string] = themeDictionary;
                    }
                }
            }
            catch (InvalidCastException)
            {
                Logger.Instance.Log(System.Diagnostics.TraceEventType.Error, "Не удалось загрузить тему!");
            }
            catch (Exception)
            {
                Logger.Instance.Log(System.Diagnostics.TraceEventType.Error, "Нет тега ThemeName!");
            }
        }

        static void MergeDictionary(ref ResourceDictionary targetDictionary, string sourceAssembly, string sourceDictionary)
        {
            try
            {
                // The assembly is loaded by full path, and every manifest resource in it is opened
                // as a .resources stream. One that is not a valid stream makes ResourceReader
                // throw, which ends the remaining scan with a single log entry.
                var assembly = Assembly.LoadFrom(sourceAssembly);

                foreach (var manifestName in assembly.GetManifestResourceNames())
                {

                    using (ResourceReader reader = new ResourceReader(assembly.GetManifestResourceStream(manifestName)))
                    {
                        foreach (System.Collections.DictionaryEntry entry in reader)
                        {
                            // Matching is exact and ordinal, and every matching entry is appended,
                            // so if several manifests hold it, the target merges each one.
                            if (entry.Key.ToString() == sourceDictionary)
                            {
                                var mergedDict = LoadBaml<ResourceDictionary>(entry.Value as Stream);

                                if (null != mergedDict)
                                {
                                    targetDictionary.MergedDictionaries.Add(mergedDict);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                Logger.Instance.Log(System.Diagnostics.TraceEventType.Error, "Не удалось сделать Merge словарей!");
            }
        }

        static ResourceDictionary GetBaseValuesDict()
        {
            // Each call builds a new dictionary from BaseValues.xaml, so ApplyBaseValues never
            // reuses an earlier instance.
            return new ResourceDictionary() { Source = new Uri(_baseValuesPath, UriKind.RelativeOrAbsolute) };
        }
        #endregion

        #region Lazy Static Fields and Constants

        /// <summary>
        /// This is the working dictionary that LoadTheme fills; it stays non-null after a load
        /// attempt unless Themes resets it for being empty.
        /// </summary>
        static Dictionary<string, ResourceDictionary> _mutableThemes = null;

        /// <summary>
        /// This is the published read-only view over _mutableThemes, and it stays null until at
        /// least one theme loads.
        /// </summary>
        static ReadOnlyDictionary<string, ResourceDictionary> _themes = null;

        /// <summary>
        /// These are the keys that SetHighlight points at the solid color brush. The following
        /// lists receive the 60, 75, 50 and 25 transparency variants and the special brush. Within
        /// a list, every key gets the same brush instance.
        /// </summary>
        static readonly Lazy<List<string>> _brushesNames = new Lazy<List<string>>(() =>
        new List<string>()
        {
            "InputBorderFocusedBrush",
            "MenuSelectedExItemBrush",
            "LinkLabelBlueThemeMouseOverBrush",
            "SwitcherActiveElementBrush",
            "TwinRadioButtonRunnerBrush",
            "ListBoxItemBackgroundSelectedBrush",
            "UpDownBoxButtonHighlightedBrush",
            "DataGridCellSelectedBackgroundBrush",
            "SelectedColorBoxBorderBrush",
            "SliderBorderFocusedBrush",
            "SliderThumbMouseOverBrush",
            "SliderSelRangeBrush",
            "RegularTreeBorderFocusedBrush",
            "HelpLinkUnderlineBrush",
            "TextBoxTextSelectedBrush",
            "ProgressBarBorderBrush",
            "DropOpenAreaBrush",
            "LinkButtonPushMouseOverBrush",
        });

        static readonly Lazy<List<string>> _brushes60TrNames = new Lazy<List<string>>(() =>
        new List<string>()
        {
            "UIChangesPopupBrush"
        });

        static readonly Lazy<List<string>> _brushes75TrNames = new Lazy<List<string>>(() =>
        new List<string>()
        {
            "TreeFocusedBkgndHvrBrush"
        });

        static readonly Lazy<List<string>> _brushes50TrNames = new Lazy<List<string>>(() =>
        new List<string>()
        {
            "FinBackgroundBrush",
            "TreeFocusedBackgroundBrush",
            "PreDefinedInputBrush",
            "UIChangesPopupBorderBrush"
        });

        static readonly Lazy<List<string>> _brushes25TrNames = new Lazy<List<string>>(() =>
        new List<string>()
        {
            "TreeFocusedBkgndSelBrush"
        });

        static readonly Lazy<List<string>> _specialBrushes = new Lazy<List<string>>(() =>
        new List<string>()
        {
            "FieldNameWithExpressionBrush"
        });

        /// <summary>
        /// This single instance is asked for reanimation on every theme switch in SetTheme, before
        /// the new resources are applied.
        /// </summary>
        static AdornersReanimator _adornersReanimator = new AdornersReanimator();
        #endregion
    }
}
