/*
 * Maps a parameter-list selection setting to a ListBox SelectionMode for bindings; non-enum input
 * yields Single.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;
using GuiElements.Panels.Model;

namespace GuiElements.UIControls
{
    [ValueConversion(typeof(ParameterListSelectionEnum), typeof(SelectionMode))]
    public class ParameterListSelectionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is ParameterListSelectionEnum parameterListSelectionEnum)
            {
                // Both of these are single-selection variants for the ListBox.
                if (parameterListSelectionEnum == ParameterListSelectionEnum.DownToEnd || parameterListSelectionEnum == ParameterListSelectionEnum.SingleWithKeyboard)
                    return SelectionMode.Single;
                // Any other value is cast by number, so its underlying integer must match a
                // SelectionMode member.
                return (SelectionMode)parameterListSelectionEnum;
            }
            return SelectionMode.Single;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Casts straight back without mapping Single to the two special values.
            return (ParameterListSelectionEnum)value;
        }
    }
}
