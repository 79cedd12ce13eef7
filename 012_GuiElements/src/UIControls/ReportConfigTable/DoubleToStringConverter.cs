/*
 * Converts a double to text through FormatValue.FormatDouble with the "F2" format, and text back
 * through FormatValue.ConvertToDouble; any other input gives an empty string or 0.0.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using GuiUtils;

namespace GuiElements.UIControls.ReportConfigTable
{
  [ValueConversion(typeof(string), typeof(double))]
  public class DoubleToStringConverter : IValueConverter
  {
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      if (value is double)
      {
        return FormatValue.FormatDouble((double)value, "F2");
      }
      return string.Empty;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      if (value is string)
      {
        return FormatValue.ConvertToDouble(value as string);
      }
      return 0.0;
    }
  }
}
