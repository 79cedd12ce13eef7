/*
 * A repeat button with two extra string dependency properties, Header and IconSymbol, for its
 * template to bind to. Both default to null.
 */
using System.Windows;
using System.Windows.Controls.Primitives;

namespace GuiElements.UIControls
{
    internal class RepeatButtonControl : RepeatButton
    {
        public static readonly DependencyProperty HeaderProperty;
        public static readonly DependencyProperty IconSymbolProperty;

        static RepeatButtonControl()
        {
            // Ties the default style key to this type, so WPF looks up a style for
            // RepeatButtonControl instead of reusing the RepeatButton look.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(RepeatButtonControl), new FrameworkPropertyMetadata(typeof(RepeatButtonControl)));
            HeaderProperty = DependencyProperty.Register("Header", typeof(string), typeof(RepeatButtonControl), new FrameworkPropertyMetadata(null));
            IconSymbolProperty = DependencyProperty.Register("IconSymbol", typeof(string), typeof(RepeatButtonControl), new FrameworkPropertyMetadata(null));
        }

        public string Header
        {
            get => (string)GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }

        public string IconSymbol
        {
            get => (string)GetValue(IconSymbolProperty);
            set => SetValue(IconSymbolProperty, value);
        }
    }
}
