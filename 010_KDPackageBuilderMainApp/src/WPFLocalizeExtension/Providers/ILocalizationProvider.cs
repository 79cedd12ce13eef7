using System.Collections.ObjectModel;
using System.Globalization;
using WPFLocalizeExtension.Engine;
using System.Windows;

namespace WPFLocalizeExtension.Providers
{
    /// <summary>
    /// Value changed event handler
    /// </summary>
    public delegate void ValueChangedEventHandler(object sender, ValueChangedEventArgs args);

    /// <summary>
    /// Provider error event handler
    /// </summary>
    public delegate void ProviderErrorEventHandler(object sender, ProviderErrorEventArgs args);

    /// <summary>
    /// Provider changed event handler
    /// </summary>
    public delegate void ProviderChangedEventHandler(object sender, ProviderChangedEventArgs args);

    /// <summary>
    /// A generic interface for localization providers.
    /// </summary>
    public interface ILocalizationProvider
    {
        /// <summary>
        /// This method is called to ensure a fully qualified resource key. This is only an internal helper method for <see cref="LocalizeDictionary"/>.
        /// </summary>
        /// <param name="key">The key</param>
        /// <param name="target">The target</param>
        /// <returns>The fully qualified resource key with possible additional properties</returns>
        FullyQualifiedResourceKeyBase GetFullyQualifiedResourceKey(string key, DependencyObject target);

        /// <summary>
        /// Returns a localized object for a resource key and dependency object
        /// </summary>
        /// <param name="key">The resource key</param>
        /// <param name="target">The target to which the localized string will be assigned to (dependency object)</param>
        /// <param name="culture">The culture of the resource lookup</param>
        /// <returns>The localized object</returns>
        object GetLocalizedObject(string key, DependencyObject target, CultureInfo culture);

        /// <summary>
        /// An observable collection of available cultures for this provider
        /// </summary>
        ObservableCollection<CultureInfo> AvailableCultures
        {
            // The contract only requires a getter. The collection itself is observable, so
            // listeners can follow cultures being added or removed without reading the property
            // again.
            get;
        }

        /// <summary>
        /// A value changed event handler
        /// </summary>
        event ValueChangedEventHandler ValueChanged;

        /// <summary>
        /// A provider error event handler
        /// </summary>
        event ProviderErrorEventHandler ProviderError;

        /// <summary>
        /// A provider changed event handler
        /// </summary>
        event ProviderChangedEventHandler ProviderChanged;
    }
}
