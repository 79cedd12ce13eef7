/*
 * Serves localized strings from dictionaries of the active culture, kept by one lazily created
 * instance. On creation it registers base dictionary paths, unless running under test or the
 * configured folder is missing. Setting CultureName finds that culture's paths, falls back to the
 * default culture and writes its name into settings, then reloads the active dictionaries. App
 * dictionaries are registered, saved and merged into the active set per app id, and lookups pass
 * the app id through.
 */
using System.Collections.Generic;
using System.Globalization;

namespace GuiElements.Localization.Provider
{
    public class DictionaryProvider
    {
        private static DictionaryProvider _instance;

        /// <summary>
        /// Fallback culture, used when no culture name is set or the requested one has no
        /// dictionaries.
        /// </summary>
        private static readonly CultureInfo _defaultCultureInfo = new CultureInfo(1049);

        private AvailableDictionaryPaths _availableDictionaryPaths = new AvailableDictionaryPaths();

        private StrDictionaries _activeCultureDictionaries = new StrDictionaries();

        /// <summary>
        /// Stays null until CultureName is set, so CurrentCultureInfo returns the default until
        /// then.
        /// </summary>
        private string _cultureName = null;

        public static DictionaryProvider Instance
        {
            get
            {
                // The constructor is private, so this getter is the only way to create the
                // provider.
                if (_instance == null)
                {
                    _instance = new DictionaryProvider();
                }
                return _instance;
            }
        }

        public List<CultureInfo> AvailableCultures { get { return _availableDictionaryPaths.AvailableCultures; } }

        public string CultureName
        {
            set
            {
                _cultureName = value;
                // A null result means no dictionaries are registered for the requested culture.
                var cultureDictionaryPaths = _availableDictionaryPaths.GetСultureDictionaryPaths(_cultureName);
                if (cultureDictionaryPaths == null)
                {
                    var name = _defaultCultureInfo.Name;
                    // The field and the saved language setting both take the default name, so
                    // later LoadAppDictionaries calls, which read the setting, load the same
                    // culture.
                    _cultureName =
                        GuiElements.GuiSettings.Settings.Language = name;
                    cultureDictionaryPaths = _availableDictionaryPaths.GetСultureDictionaryPaths(name);
                }
                // The active set is replaced only when paths were found; if even the default
                // culture has none, the dictionaries already loaded stay.
                if (cultureDictionaryPaths != null)
                {
                    _activeCultureDictionaries.Clear();
                    _activeCultureDictionaries.Fill(cultureDictionaryPaths);
                }
            }
        }

        public CultureInfo CurrentCultureInfo
        {
            get
            {
                if (!string.IsNullOrEmpty(_cultureName))
                {
                    // A new CultureInfo is built on every read, and an unrecognized name throws
                    // CultureNotFoundException here.
                    return new CultureInfo(_cultureName);
                }
                else
                {
                    return _defaultCultureInfo;
                }
            }
        }

        private DictionaryProvider()
        {
            // Under test nothing is registered, and the folder check is skipped.
            if (App.IsTesting)
            {
                return;
            }

            try
            {
                // An empty or missing folder is logged and leaves the provider without base
                // dictionaries.
                if (string.IsNullOrEmpty(GuiElements.GuiSettings.GuiSettings.Instance.DictionaryFolderPath) || !System.IO.Directory.Exists(GuiElements.GuiSettings.GuiSettings.Instance.DictionaryFolderPath))
                {
                    GuiUtils.Debug.Logger.Instance.Log(System.Diagnostics.TraceEventType.Error, "Invalid dictionaries folder path!");
                    return;
                }
                _availableDictionaryPaths.AddBraverioDictionaries();
            }
            catch (CultureNotFoundException ex)
            {
                // Only culture errors are caught; the bad culture name is logged and construction
                // completes.
                GuiUtils.Debug.Logger.Instance.Log(System.Diagnostics.TraceEventType.Error, string.Format("Invalid dictionary culture: '{0}'!", ex.InvalidCultureName));
            }
        }

        public void LoadAppDictionaries()
        {
            foreach (var  appId in GuiResources.AppPaths.Instance.AppIdList)
            {
                LoadAppDictionaries(appId, GuiResources.AppPaths.Instance.GetAppPath(appId));
            }
        }

        public void LoadAppDictionaries(string appId, string appFullPath)
        {
            if (!string.IsNullOrEmpty(appId) && !string.IsNullOrEmpty(appFullPath))
            {
                // Removing first makes a reload replace the app's earlier paths and loaded
                // dictionary.
                RemoveAppDictionaries(appId);
                _availableDictionaryPaths.AddAppDictionaries(appId, appFullPath);
                _availableDictionaryPaths.SaveAppDictionaries();

                // The language comes from settings rather than _cultureName.
                var cultureDictionaryPaths = _availableDictionaryPaths.GetСultureDictionaryPaths(GuiElements.GuiSettings.Settings.Language);
                if (cultureDictionaryPaths != null)
                {
                    // Only this app's dictionaries are added; other apps' dictionaries stay
                    // loaded.
                    _activeCultureDictionaries.Fill(cultureDictionaryPaths, appId);
                }
            }
        }

        public void RemoveAppDictionaries(string appId)
        {
            _availableDictionaryPaths.RemoveDictionaries(appId);
            _availableDictionaryPaths.SaveAppDictionaries();
            // The saved path list is updated before the app's dictionary leaves the active set.
            _activeCultureDictionaries.RemoveDictionary(appId);
        }

        public string GetLocalizedString(string str, string appId)
        {
            return _activeCultureDictionaries.GetLocalizedString(str, appId);
        }
    }
}
