using System.Windows;
using System.Windows.Input;
using GuiElements.UIControls;

namespace GuiElements.Common.Shortcuts
{
    /// <summary>
    /// Shortcut box of one row of the keyboard shortcuts dialog. A key pressed with its modifiers
    /// becomes the row's Shortcut, and every change of Shortcut raises ShortcutChangedEvent with the
    /// shortcut before and after it. A system shortcut can't be taken: pressing one raises
    /// UnavailableShortcutPressedEvent and leaves the shortcut as it is.
    /// </summary>
    public class ShortcutTextBox : TextBoxElementary
    {
        public static readonly RoutedEvent ShortcutChangedEvent = EventManager.RegisterRoutedEvent(
            "ShortcutChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ShortcutTextBox));

        public static readonly RoutedEvent UnavailableShortcutPressedEvent = EventManager.RegisterRoutedEvent(
            "UnavailableShortcutPressed", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ShortcutTextBox));

        public static readonly DependencyProperty ShortcutProperty = DependencyProperty.Register(
            "Shortcut", typeof(KeyShortcut), typeof(ShortcutTextBox),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnShortcutChanged));

        public ShortcutTextBox()
        {
            IsReadOnly = true;
            IsReadOnlyCaretVisible = true;
        }

        public KeyShortcut Shortcut
        {
            get { return (KeyShortcut)GetValue(ShortcutProperty); }
            set { SetValue(ShortcutProperty, value); }
        }

        /// <summary>
        /// Modifier keys alone wait for the key they modify; Tab keeps moving the focus.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            var key = e.Key == Key.System ? e.SystemKey : e.Key;
            switch (key)
            {
                case Key.LeftCtrl:
                case Key.RightCtrl:
                case Key.LeftShift:
                case Key.RightShift:
                case Key.LeftAlt:
                case Key.RightAlt:
                case Key.LWin:
                case Key.RWin:
                case Key.Tab:
                    return;
            }
            e.Handled = true;
            var shortcut = new KeyShortcut(key, Keyboard.Modifiers);
            if (GuiSettings.GuiSettings.Instance.Shortcuts.IsSystemShortcut(shortcut))
                RaiseEvent(new RoutedEventArgs(UnavailableShortcutPressedEvent));
            else
                Shortcut = shortcut;
        }

        /// <summary>
        /// The first value, which the binding brings in, is shown without an event.
        /// </summary>
        private static void OnShortcutChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var box = (ShortcutTextBox)d;
            var oldShortcut = e.OldValue as KeyShortcut;
            var newShortcut = e.NewValue as KeyShortcut;
            box.Text = newShortcut?.ToString() ?? string.Empty;
            if (oldShortcut != null)
                box.RaiseEvent(new ShortcutRoutedEventArgs(oldShortcut, newShortcut));
        }
    }
}
