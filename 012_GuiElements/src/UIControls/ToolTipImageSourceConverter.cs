/*
 * Binding converter that turns a non-empty string into a path under GuiSettings.Instance.SysPath
 * via Path.Combine; anything else, including null or empty, becomes null. Conversion is one way:
 * ConvertBack returns null.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Data;
using GuiElements.GuiSettings;

namespace GuiElements.UIControls 
{
    [ValueConversion(typeof(string), typeof(string))]
    public class ToolTipImageSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is string) || string.IsNullOrEmpty((string)value))
            {
                return null;
            }
            return Path.Combine(GuiSettings.GuiSettings.Instance.SysPath, (string)value);
        }
      
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
