/*
 * Shows an element only when the bound value's text is one of the semicolon-separated entries in
 * the converter parameter. For example, value "A" with parameter "A;B" gives Visible, and "C"
 * gives Collapsed.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace GuiElements.Dialogs.CustomDialogs
{
    public class ToleranceDialogTypeToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string strValue = value.ToString();
            var parameterValues = parameter.ToString().Split(';');
            // The match is exact and case-sensitive, and a null value or parameter throws.
            bool visibility = parameterValues.Contains(strValue);

            return visibility? Visibility.Visible: Visibility.Collapsed;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The converter works only one way, from source to target.
            throw new NotSupportedException();
        }
    }
}
