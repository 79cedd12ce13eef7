/*
 * WPF one-way value converter returning true when the bound value's text contains "Installing the
 * update"; ConvertBack throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Welletec.AU.InstallLogPlugin
{
    public class InstallingConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value.ToString().Contains("Installing the update");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
