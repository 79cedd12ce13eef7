using System;
using System.Globalization;

namespace GuiUtils
{
    /// <summary>
    /// Number formatting of the parameter fields: parsing with either decimal separator, display
    /// without needless zeros, and comparison with a tolerance.
    /// </summary>
    public static class FormatValue
    {
        /// <summary>
        /// Values closer than this are the same value.
        /// </summary>
        public const double Epsilon = 1e-9;

        /// <summary>
        /// Digits kept by Round and shown by FormatDouble.
        /// </summary>
        public const int Digits = 6;

        private static string DecimalSeparator => CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;

        /// <summary>
        /// Turns both '.' and ',' into the current decimal separator and drops spaces.
        /// </summary>
        public static void CorrectValue(ref string text)
        {
            if (text == null)
                return;
            text = text.Replace(" ", string.Empty).Replace("\u00A0", string.Empty)
                .Replace(".", DecimalSeparator).Replace(",", DecimalSeparator);
        }

        /// <summary>
        /// Parses a number written with either decimal separator; NaN when the text is not one.
        /// </summary>
        public static double ConvertToDouble(this string text)
        {
            CorrectValue(ref text);
            return double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out var value) ? value : double.NaN;
        }

        /// <summary>
        /// Parses a number written with either decimal separator into value (NaN when the text is not
        /// one); returns whether it was one.
        /// </summary>
        public static bool ConvertToDouble(this string text, out double value)
        {
            value = text.ConvertToDouble();
            return !double.IsNaN(value);
        }

        public static string ConvertToString(this double value)
        {
            return FormatDouble(value, false);
        }

        /// <summary>
        /// The value rounded to Digits places; with keepZeros the places are all shown, otherwise
        /// trailing zeros are dropped (2.5 rather than 2.500000).
        /// </summary>
        public static string FormatDouble(double value, bool keepZeros)
        {
            var rounded = Round(value);
            return rounded.ToString(keepZeros ? "F" + Digits : "0." + new string('#', Digits), CultureInfo.CurrentCulture);
        }

        public static string FormatDouble(this double value, string format)
        {
            return value.ToString(format, CultureInfo.CurrentCulture);
        }

        public static double Round(double value)
        {
            return Math.Round(value, Digits);
        }

        public static bool IsDifferent(this double value1, double value2)
        {
            if (double.IsNaN(value1) || double.IsNaN(value2))
                return double.IsNaN(value1) != double.IsNaN(value2);
            return Math.Abs(value1 - value2) > Epsilon;
        }
    }
}
