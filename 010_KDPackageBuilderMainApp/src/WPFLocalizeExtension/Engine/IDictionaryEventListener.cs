using System.Windows;

namespace WPFLocalizeExtension.Engine
{
    /// <summary>
    /// This interface is used by <see cref="LocalizeDictionary"/> to manage dependency objects that have asked for an update on a specific resource.
    /// </summary>
    public interface IDictionaryEventListener
    {
        /// <summary>
        /// Is raised when a resource changed
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">The event args</param>
        void ResourceChanged(DependencyObject sender, DictionaryEventArgs e);
    }
}
