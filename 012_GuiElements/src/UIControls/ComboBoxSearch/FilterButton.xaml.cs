/*
 * A button control that exposes a string IconSymbol dependency property for XAML binding and gives
 * its tooltip's text as a hint.
 */
using GuiElements.ApplicationModels;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace GuiElements.UIControls.ComboBoxSearch
{
    public partial class FilterButton
    {
        public static readonly DependencyProperty IconSymbolProperty = DependencyProperty.Register(
            "IconSymbol", typeof(string), typeof(FilterButton));

        public string IconSymbol
        {
            get => (string)GetValue(IconSymbolProperty);
            set => SetValue(IconSymbolProperty, value);
        }
        public FilterButton()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns null when no tooltip is set; subclasses can override it to supply other hint
        /// text.
        /// </summary>
        public virtual string GetHint() => ToolTip?.ToString();
    }
}
