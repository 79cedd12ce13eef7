/*
 * Holds three binding converters for the tree: column widths from doubles, a negative left margin
 * from an offset, and visibility from a bool.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace GuiElements.VarTree {
    [ValueConversion(typeof(double), typeof(GridLength))]
    internal class DoubleToGridLengthConverter : IValueConverter {

        /// <summary>
        /// NaN means no width is set and yields one star, which takes the remaining space; any
        /// other value becomes a fixed pixel width.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            if (double.IsNaN((double)value)) {
                return new GridLength(1, GridUnitType.Star);
            } else {
                return new GridLength((double)value, GridUnitType.Pixel);
            }
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            // A star width comes back as its factor, so one star returns 1.0.
            return ((GridLength)value).Value;
        }
    }

    [ValueConversion(typeof(double), typeof(Thickness))]
    internal class Offset2MarginConverter : IValueConverter {
        /// <summary>
        /// An offset of 40 gives Thickness(-40,0,0,0), shifting content 40 pixels left; NaN gives
        /// no margin.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            if (double.IsNaN((double)value)) {
                return new Thickness(0);
            } else {
                return new Thickness(-(double)value, 0, 0, 0);
            }
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            // Always returns 0.0, whatever the margin.
            return 0.0;
        }
    }

    [ValueConversion(typeof(bool), typeof(Visibility))]
    internal class TrueToVisibilityConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            // true shows the element; false or no value collapses it.
            return value is bool && (bool)value ? Visibility.Visible : Visibility.Collapsed;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            // Only Visible maps back to true; Collapsed, Hidden or a value that is not a
            // Visibility all give false.
            return value is Visibility && (Visibility)value == Visibility.Visible;
        }
    }
}
