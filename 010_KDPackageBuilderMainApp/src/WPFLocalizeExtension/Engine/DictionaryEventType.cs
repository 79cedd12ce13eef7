namespace WPFLocalizeExtension.Engine
{
    /// <summary>
    /// Determines the type of a <see cref="DictionaryEventArgs"/>. Used by <see cref="IDictionaryEventListener"/>.
    /// </summary>
    public enum DictionaryEventType
    {
        /// <summary>
        /// A key separation changed
        /// </summary>
        SeparationChanged = 0,

        /// <summary>
        /// A provider has changed
        /// </summary>
        ProviderChanged,

        /// <summary>
        /// A provider has been updated
        /// </summary>
        ProviderUpdated,

        /// <summary>
        /// The culture has changed
        /// </summary>
        CultureChanged,

        /// <summary>
        /// A value has changed
        /// </summary>
        ValueChanged,
    }
}
