/*
 * A menu item with a string Selection dependency property that defaults to empty, styled by a
 * default style keyed to its own type.
 */
using System.Windows;
using System.Windows.Controls;

namespace GuiElements.UIControls.UltraCombo
{
    public class UltraComboItem : MenuItem
    {
        public static readonly DependencyProperty SelectionProperty =
            DependencyProperty.Register("Selection", typeof(string), typeof(UltraComboItem),
                                        new FrameworkPropertyMetadata(string.Empty));

        public string Selection
        {
            get { return (string)this.GetValue(UltraComboItem.SelectionProperty); }
            set { this.SetValue(UltraComboItem.SelectionProperty, value); }
        }
        /// <summary>
        /// Without this override the item would take MenuItem's default style. With it, the theme
        /// is searched for a style keyed to UltraComboItem.
        /// </summary>
        static UltraComboItem()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof (UltraComboItem),
                new FrameworkPropertyMetadata(typeof (UltraComboItem)));
        }
    }
}
