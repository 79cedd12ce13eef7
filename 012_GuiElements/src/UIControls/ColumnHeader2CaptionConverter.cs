/*
 * Produces the header text for a grid column from two bound values: a column name and a grid model
 * whose table data is searched for that column. The conversion is one-way, so ConvertBack yields
 * nothing.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using GuiElements.Panels.Model;

namespace GuiElements.UIControls
{
    internal class ColumnHeader2CaptionConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // A missing or empty name gives no header text. The values array must hold at least
            // two items, or the indexing below throws.
            if (!(values[0] is string columnName) || string.IsNullOrEmpty(columnName))
            {
                return null;
            }

            if (!(values[1] is BaseGridModel grideModel))
            {
                return columnName;
            }

            // The order of choice is the column's caption, then its icon character, then the bare
            // column name.
            if (string.IsNullOrEmpty(grideModel.TableData.Columns[columnName].Caption))
            {
                if (grideModel.TableData.Columns[columnName].ExtendedProperties.ContainsKey(BaseGridModel.EXT_PROPS_COLUMN_ICON))
                {
                    // The icon property must hold a boxed int code point, or the cast throws. It
                    // becomes a one-character string, or a surrogate pair for code points above
                    // the basic plane.
                    return char.ConvertFromUtf32((int)grideModel.TableData.Columns[columnName].ExtendedProperties[BaseGridModel.EXT_PROPS_COLUMN_ICON]);
                }
                else
                {
                    return columnName;
                }
            }
            else
            {
                return grideModel.TableData.Columns[columnName].Caption;
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return null;
        }

        #endregion
    }
}
