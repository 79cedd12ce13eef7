/*
 * Converts a window state to the glyph string shown on the restore/maximize button: one code point
 * for Maximized and another for every other state. The value must be a WindowState or the cast
 * throws. ConvertBack hands the value back unchanged.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace GuiUtils.Test
{
    [ValueConversion(typeof(WindowState), typeof(char))]
    class WindowStateToIconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if ((WindowState)value == WindowState.Maximized)
            {
                return Char.ConvertFromUtf32(0xF727);
            }
            else
            {
                return Char.ConvertFromUtf32(0xF6D0);
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
