/*
 * Converts a WPF Color to hex text for display and parses hex text back into a Color. Convert
 * starts from the Color's own string form, which has a leading '#' and puts alpha before red,
 * green and blue. It then trims that string as the converter parameter asks. ConvertBack accepts
 * text with or without the '#' and with or without alpha.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using System.Windows.Media;

namespace GuiElements.Utils
{
    /// <summary>
    /// Конвертирует Color в HEX-код цвета и обратно для UI-элементов.
    /// </summary>
    [ValueConversion(typeof(System.Windows.Media.Color), typeof(string))]
    internal class ColorHexToStringConverter : System.Windows.Data.IValueConverter
    {
        /// <inheritdoc />
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is System.Windows.Media.Color))
            {
                return string.Empty;
            }

            var color = (System.Windows.Media.Color)value;
            string colorStr = color.ToString();

            // Flags are matched by substring, so one parameter such as "NoHash NoAlpha" can carry
            // both of them.
            if (parameter is string)
            {
                string param = (string)parameter;
                if (!string.IsNullOrEmpty(param))
                {
                    if (param.Contains("NoHash"))
                    {
                        colorStr = colorStr.Replace("#", "");
                    }

                    if (param.Contains("NoAlpha"))
                    {
                        // The text has eight characters only after NoHash has removed the '#'. If
                        // the '#' is kept, the text has nine characters and the alpha digits stay.
                        if (colorStr.Length == 8)
                        {
                            colorStr = colorStr.Remove(0, 2);
                        }
                    }
                }
            }

            return colorStr;
        }

        /// <inheritdoc />
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var hex = value as string;
            if (string.IsNullOrEmpty(hex))
            {
                return System.Windows.Media.Colors.Transparent;
            }

            hex = hex.Replace("#", "");

            byte a = 255;
            byte r = 255;
            byte g = 255;
            byte b = 255;

            int start = 0;

            // Eight hex digits carry alpha first, so "#80FF0000" gives A=128, R=255, G=0, B=0. Six
            // digits leave alpha at 255. Text shorter than six digits makes Substring throw, and
            // non-hex digits make byte.Parse throw.
            if (hex.Length == 8)
            {
                a = byte.Parse(hex.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
                start = 2;
            }

            r = byte.Parse(hex.Substring(start, 2), System.Globalization.NumberStyles.HexNumber);
            g = byte.Parse(hex.Substring(start + 2, 2), System.Globalization.NumberStyles.HexNumber);
            b = byte.Parse(hex.Substring(start + 4, 2), System.Globalization.NumberStyles.HexNumber);
            return Color.FromArgb(a, r, g, b);
        }
    }
}
