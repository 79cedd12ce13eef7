using System;
using System.Windows;
using System.Windows.Data;

namespace GuiElements.DocumentTree
{
    /// <summary>
    /// Determines visibility for attribute cells based on item type, MDI type, depth (relative indentation), and the colors palette for item.
    /// Values:
    /// Params are the same as "AttributesVisibilityConverter.cs"
    /// </summary>
    internal class AttributeVisibilityConverter : IMultiValueConverter
    {
        /// <summary>
        /// Expects five values: [0] is bool, [2] is bool and false, [4] is bool and true; any other
        /// shape collapses the cell.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values.Length == 5
                && values[2] is bool && !System.Convert.ToBoolean(values[2])   // not a display type (that does not count length.
                && (values[0] is bool && System.Convert.ToBoolean(values[0]))  // MDI files have no indentation.
                && (values[4] is bool && System.Convert.ToBoolean(values[4])))
            {
                // When [3] is true the cell is hidden but keeps its space.
                if (values[3] is bool && System.Convert.ToBoolean(values[3]))  // For view and sheet, the picture is colored and not empty.
                {
                    return Visibility.Hidden;
                }
                else if ((values[1] is uint && System.Convert.ToUInt32(values[1]) == 0) // For all other items, the count is equal to indentation, count 0 is the root.
                    || (values[1] is int && System.Convert.ToInt32(values[1]) < 0))
                {
                    return Visibility.Hidden;
                }
                else
                    return Visibility.Visible;
            }

            // Collapsed also covers wrong array length or non-bool entries.
            return Visibility.Collapsed;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }

    /// <summary>
    /// Determines visibility for max 2 attributes, such as colors and layers; there are tow model controllers,
    /// and two valueconverters.
    /// </summary>
    internal class AttributesVisibilityConverter : IMultiValueConverter
    {
        /// <summary>
        /// values[0] must exist; an empty array throws here. A non-bool entry counts as visible.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // For MDI files
            if (values[0] is bool && !System.Convert.ToBoolean(values[0]))
            {
                return Visibility.Collapsed;
            }
            // For VDS files
            if (values.Length > 1 && values[1] is bool && !System.Convert.ToBoolean(values[1]))
            {
                return Visibility.Collapsed;
            }
            return Visibility.Visible;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
