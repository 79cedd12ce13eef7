/*
 * Event data for ShortcutTextBox.ShortcutChangedEvent carrying the shortcut before and after a
 * change; the constructor binds the arguments to that event, so callers need not set RoutedEvent
 * themselves.
 */
using System.Windows;
using GuiElements.Common.Shortcuts;

namespace GuiElements.UIControls
{
    public class ShortcutRoutedEventArgs : RoutedEventArgs
    {
        #region Constructors
        public ShortcutRoutedEventArgs(KeyShortcut oldShortcut, KeyShortcut newShortcut)
            : base(ShortcutTextBox.ShortcutChangedEvent)
        {
            OldShortcut = oldShortcut;
            NewShortcut = newShortcut;
        }
        #endregion

        #region Properties
        /// <summary>
        /// The old shortcut keys.
        /// </summary>
        public KeyShortcut OldShortcut { get; set; }

        /// <summary>
        /// The new shortcut keys.
        /// </summary>
        public KeyShortcut NewShortcut { get; set; }
        #endregion
    }
}
