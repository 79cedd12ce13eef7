// Replacement for the provider types of the WPFLocalizeExtension package (not served by the registry) that the
// ILocalizationProvider fragment and the program's dictionary provider use.
using System;
using System.Windows;

namespace WPFLocalizeExtension.Providers
{
    /// <summary>
    /// A resource key as a provider qualifies it; each provider says how it is written.
    /// </summary>
    public abstract class FullyQualifiedResourceKeyBase
    {
        public abstract override string ToString();
    }

    /// <summary>
    /// A lookup of <see cref="Key"/> failed for the reason in <see cref="Message"/>.
    /// </summary>
    public class ProviderErrorEventArgs : EventArgs
    {
        public ProviderErrorEventArgs(DependencyObject obj, string key, string message)
        {
            Key = key;
            Message = message;
        }

        public string Key { get; }

        public string Message { get; }
    }

    // The program's provider never raises these two events; the types only complete the delegates.
    public class ProviderChangedEventArgs : EventArgs
    {
    }

    public class ValueChangedEventArgs : EventArgs
    {
    }
}
