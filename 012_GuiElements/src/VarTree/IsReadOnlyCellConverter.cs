/*
 * Tells a multi-binding whether a cell is read-only by testing whether every VarHeaderEnum flag in
 * the second bound value is also set in the first.
 */
using System;
using System.Windows.Data;

namespace GuiElements.VarTree {
    [ValueConversion(typeof(object[]), typeof(bool))]
    public class IsReadOnlyCellConverter : IMultiValueConverter {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            // For example, a first value holding flags A and B with a second value of B gives
            // true; a first value of A alone gives false.
            return ((VarHeaderEnum)values[0] & (VarHeaderEnum)values[1]) == (VarHeaderEnum)values[1];
        }
        public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture) {
            return null;
        }
    }
}
