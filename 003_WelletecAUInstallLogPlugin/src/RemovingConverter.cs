/*
 * WPF one-way value converter returning true when the bound value's text contains "Removing an
 * update"; ConvertBack throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Welletec.AU.InstallLogPlugin
{
    public class RemovingConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value.ToString().Contains("Removing an update");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
