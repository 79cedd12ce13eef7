// Replacement for WPFLocalizeExtension.Engine.LocalizeDictionary (WPFLocalizeExtension package, not served by the
// registry): only what the program calls, the singleton that holds the default localization provider.
using System.ComponentModel;
using WPFLocalizeExtension.Providers;

namespace WPFLocalizeExtension.Engine
{
    /// <summary>
    /// Holds the localization provider that serves every lookup of the program.
    /// </summary>
    public class LocalizeDictionary : INotifyPropertyChanged
    {
        private ILocalizationProvider _defaultProvider;

        public static LocalizeDictionary Instance { get; } = new LocalizeDictionary();

        public ILocalizationProvider DefaultProvider
        {
            get => _defaultProvider;
            set
            {
                if (_defaultProvider == value)
                    return;

                _defaultProvider = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DefaultProvider)));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }

    /// <summary>
    /// Event arguments of <see cref="IDictionaryEventListener.ResourceChanged"/>; nothing in the program raises it.
    /// </summary>
    public class DictionaryEventArgs : System.EventArgs
    {
    }
}
