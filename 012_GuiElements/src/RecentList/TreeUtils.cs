/*
 * Two WPF value converters split a full document path string for display: one yields the directory
 * part and the other the file name part. Each one catches any exception from the path API, logs a
 * warning that includes the input value and returns null. Converting back returns the value
 * unchanged.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using GuiUtils.Debug;

namespace GuiElements.RecentList
{
    [ValueConversion(typeof(string), typeof(string))]
    internal class PathNameToPath: IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // A non-string value becomes null through the as-cast, and GetDirectoryName then
                // returns null; only exceptions thrown by the path API reach the catch.
                return System.IO.Path.GetDirectoryName(value as string);
            }
            catch (Exception )
            {
                Logger.Instance.Log(System.Diagnostics.TraceEventType.Warning, string.Format("Неудалось получить путь документа: {0}!", value));
                return null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }

    [ValueConversion(typeof(string), typeof(string))]
    internal class PathNameToFileName: IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // As in the directory converter, a non-string value becomes null through the cast,
                // and GetFileName returns null for it.
                return System.IO.Path.GetFileName(value as string);
            }
            catch (Exception )
            {
                Logger.Instance.Log(System.Diagnostics.TraceEventType.Warning, string.Format("Неудалось получить имя документа: {0}!", value));
                return null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
