/*
 * Turns a flag into scroll bar visibility. True shows scroll bars as needed (Auto), and false
 * disables scrolling.
 */
namespace GuiElements.Utils
{
    using System;
    using System.Globalization;
    using System.Windows.Controls;
    using System.Windows.Data;

    /// <summary>
    /// Конвертация bool в ScrollBarVisibility.
    /// </summary>
    [ValueConversion(typeof(bool), typeof(ScrollBarVisibility))]
    public class TrueToScrollVisibilityConverter : IValueConverter
    {
        /// <inheritdoc />
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Convert.ToBoolean treats null as false, so a null value disables scrolling.
            return System.Convert.ToBoolean(value) ? ScrollBarVisibility.Auto : ScrollBarVisibility.Disabled;
        }

        /// <inheritdoc />
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only Auto maps back to true. Visible, Hidden and Disabled all give false.
            return (ScrollBarVisibility)value == ScrollBarVisibility.Auto;
        }
    }
}
