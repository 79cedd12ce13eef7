/*
 * Converts a byte to double for binding targets and clamps a double back into the byte range.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace GuiElements.Utils
{
    /// <summary>
    /// Конвертер типов byte и double, используется в converter
    /// </summary>
    [System.Windows.Data.ValueConversion(typeof(byte), typeof(double))]
    class ByteToDoubleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return System.Convert.ToDouble(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double dvalue = (double)value;

            if (Double.IsNaN(dvalue) || dvalue < 0)
            {
                return (byte)0;
            }
            if (dvalue > 255)
            {
                return (byte)255;
            }
            // Between 0 and 255 Convert.ToByte rounds to the nearest integer with halves going to
            // even, so 254.6 gives 255 and 2.5 gives 2.
            return System.Convert.ToByte(dvalue);
        }
    }
}
