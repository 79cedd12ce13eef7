/*
 * Hides an element when its icon string is null or empty and shows it otherwise.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace GuiElements.Utils
{
    /// <summary>
    /// Конвертер строки иконки в видимость: пустая строка скрывает элемент
    /// </summary>
    [ValueConversion(typeof(string), typeof(Visibility))]
    public class IconToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Hidden keeps the element's layout space, unlike Collapsed. The value must be a
            // string or null, or the cast throws.
            return string.IsNullOrEmpty((string)value) ? Visibility.Hidden : Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
