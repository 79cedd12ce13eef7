/*
 * Loads a text of "key"="value" lines into a lookup and serves it to WPFLocalizeExtension as a
 * localization provider. Dictionary parses the whole reader in its constructor and rejects the
 * entire input with NonValidDictionaryException if any line fails to split cleanly.
 * TranslateString looks up a key and falls back to the key itself. DictionaryLocalizationProvider
 * wraps one Dictionary, returns each key wrapped in DictionaryFullyQualifiedResourceKey, and
 * answers every lookup through TranslateString, ignoring culture and target.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Collections.ObjectModel;
using System.Windows;

using WPFLocalizeExtension.Providers;
using System.IO;

namespace KDPackageBuilder_MainApp.Localization
{
    public class NonValidDictionaryException : System.Exception
    {
        public NonValidDictionaryException() : base() { }
    }

    public class Dictionary
    {
        private Dictionary<string, string> _dictionary = new Dictionary<string, string>();

        public Dictionary(TextReader dicFileReader)
        {
            const string delim = "\"=\"";

            string line;
            while ((line = dicFileReader.ReadLine()) != null)
            {
                // Blank lines and any line under five characters are skipped silently rather than
                // rejected.
                if (line.Length < 5)
                    continue;

                string[] lineData = line.Split(new string[] { delim }, StringSplitOptions.None);
                // A line without the "=" delimiter, or with a second one that would make the split
                // ambiguous, gets the whole file rejected.
                if (lineData.Length != 2)
                    throw new NonValidDictionaryException();

                // The key is everything after the first quote of the left part, e.g.
                // "Open"="Öffnen" splits into "Open and Öffnen", giving Open.
                string key = lineData[0].Substring(lineData[0].IndexOf('"') + 1, lineData[0].Length - lineData[0].IndexOf('"') - 1);
                // The value runs up to the last quote of the right part, so Öffnen" becomes
                // Öffnen.
                string value = lineData[1].Substring(0, lineData[1].LastIndexOf('"'));

                // Duplicate keys do not throw; the later line overwrites the earlier one.
                _dictionary[key] = value;
            }
        }

        public String TranslateString(string key)
        {
            string result;
            // A missing key leaves result null, so the key itself is shown; both paths turn a
            // literal backslash-n into Environment.NewLine.
            _dictionary.TryGetValue(key, out result);
            if (result == null)
                result = key.Replace("\\n", Environment.NewLine);
            else
                result = result.Replace("\\n", Environment.NewLine);

            return result;
        }
    }

    class DictionaryFullyQualifiedResourceKey : FullyQualifiedResourceKeyBase
    {
        string _key;

        public DictionaryFullyQualifiedResourceKey(string key) 
        {
            _key = key;
        }

        public override string ToString()
        {
            return _key;
        }
    }

    class DictionaryLocalizationProvider : ILocalizationProvider
    {
        Dictionary _dictionary = null;

        /// <summary>
        /// Nothing is ever added here, so the collection stays empty.
        /// </summary>
        ObservableCollection<CultureInfo> _availableCultures = new ObservableCollection<CultureInfo>();
        public DictionaryLocalizationProvider(Dictionary dictionary)
        {
            _dictionary = dictionary;
        }

        public FullyQualifiedResourceKeyBase GetFullyQualifiedResourceKey(string key, DependencyObject target)
        {
            return new DictionaryFullyQualifiedResourceKey(key);
        }

        public object GetLocalizedObject(string key, DependencyObject target, CultureInfo culture)
        {
            // With no dictionary the key comes back unchanged, without the newline conversion
            // TranslateString does.
            if (_dictionary != null)
                return _dictionary.TranslateString(key);
            else
                return key;
        }

        public ObservableCollection<CultureInfo> AvailableCultures
        {
            get { return _availableCultures; }
        }

        public event ProviderChangedEventHandler ProviderChanged;
        public event ProviderErrorEventHandler ProviderError;
        public event ValueChangedEventHandler ValueChanged;
    }
}
