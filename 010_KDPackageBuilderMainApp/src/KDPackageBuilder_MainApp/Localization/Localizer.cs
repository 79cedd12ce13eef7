/*
 * Loads the application's ".dic" translation file from a language folder under the application
 * directory and installs it as the default provider of the LocalizeDictionary singleton, so
 * TranslateString and the WPF bindings resolve keys through it. Assigning CurrentLanguageName
 * drives the whole process: it tries the requested language, then the default language, then
 * "ru-RU". Provider errors are rethrown as ArgumentException.
 */
using System.ComponentModel;
using System.IO;
using WPFLocalizeExtension.Engine;
using WPFLocalizeExtension.Providers;

namespace KDPackageBuilder_MainApp.Localization
{
    public class Localizer
    {
        private string _currentLanguageName;
        private string _defaultLanguageName;
        private DictionaryLocalizationProvider _dictionaryLocalizationProvider;

        /// <summary>
        /// The default name is stored first because the CurrentLanguageName setter reads
        /// _defaultLanguageName when the requested language has no usable dictionary.
        /// </summary>
        public Localizer(string currentLanguageName, string defaultLanguageName)
        {
            _defaultLanguageName = defaultLanguageName;
            CurrentLanguageName = currentLanguageName;
        }


        /// <summary>
        /// Returns null both when the file does not exist and when its content raises
        /// NonValidDictionaryException, so callers treat a missing file and a rejected file the
        /// same way.
        /// </summary>
        private Dictionary LoadDictionary(string dictionaryPath)
        {
            Dictionary dictionary = null;

            if (File.Exists(dictionaryPath))
            {
                FileStream dictionaryStream = File.OpenRead(dictionaryPath);
                TextReader tempReader = new StreamReader(dictionaryStream);
                try
                {
                    dictionary = new Dictionary(tempReader);
                }
                catch (NonValidDictionaryException)
                {
                    dictionary = null;
                }
                tempReader.Close();
                dictionaryStream.Close();
            }

            return dictionary;
        }

        public string CurrentLanguageName
        {
            get
            {
                return _currentLanguageName;
            }
            set
            {
                Dictionary dictionary = null;

                // пробуем загрузить для текущего языка
                LocalizationResourcePath = Path.Combine(App.AppDirectory, value);


                // For a value of "en-US", this reads
                // AppDirectory\en-US\<AppFilenameWithoutExtension>.dic.
                dictionary = LoadDictionary(Path.Combine(LocalizationResourcePath, App.AppFilenameWithoutExtension + ".dic"));
                if (dictionary != null)
                {
                    _currentLanguageName = value;
                }
                else
                {
                    // пробуем загрузить для языка по умолчанию
                    LocalizationResourcePath = Path.Combine(App.AppDirectory, _defaultLanguageName);
                    dictionary = LoadDictionary(Path.Combine(LocalizationResourcePath, App.AppFilenameWithoutExtension + ".dic"));
                    if (dictionary != null)
                    {
                        // The getter then reports the default language, not the assigned value, so
                        // callers can read it back to see which language actually loaded.
                        _currentLanguageName = _defaultLanguageName;
                    }
                    else
                    {
                        // если все плохо, загружаем языковой ресурс хардкодной ветки ru-RU
                        _currentLanguageName = "ru-RU";
                        // LocalizationResourcePath still points at the ru-RU folder even though no
                        // dictionary was loaded in this branch.
                        LocalizationResourcePath = Path.Combine(App.AppDirectory, _currentLanguageName);
                    }
                }

                _dictionaryLocalizationProvider = new DictionaryLocalizationProvider(dictionary);
                _dictionaryLocalizationProvider.ProviderError += new ProviderErrorEventHandler(Localizator_ProviderError);

                // Replacing the singleton's provider means that after each assignment, every
                // lookup, including TranslateString, goes through the newly loaded dictionary.
                LocalizeDictionary.Instance.DefaultProvider = _dictionaryLocalizationProvider;
                LocalizeDictionary.Instance.PropertyChanged += new PropertyChangedEventHandler(Localizator_PropertyChanged);
            }
        }

        public string LocalizationResourcePath { get; private set; }

        public string TranslateString(string key)
        {
            // The null target and culture leave both to the provider, and the cast to string
            // throws InvalidCastException if the stored value is not a string.
            return (string)LocalizeDictionary.Instance.DefaultProvider.GetLocalizedObject(key, null, null);
        }

        private void Localizator_ProviderError(object sender, ProviderErrorEventArgs args)
        {
            // The exception is raised inside the provider's lookup, so it reaches whoever
            // requested the failing key.
            throw new System.ArgumentException(string.Format("Localization error: Key={0}. {1}", args.Key, args.Message));
        }

        private void Localizator_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }
    }
}
