/*
 * WPF one-way converter that turns a byte count into a short size text followed by a localized
 * unit word; ConvertBack is not supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using GuiElements.Localization.Provider;
using GuiElements.Properties;

namespace GuiElements.Dialogs.CustomDialogs
{
    using Utils = GuiElements.Localization.Provider.Utils;
    [ValueConversion(typeof(long), typeof(string))]
    public class FileSizeToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var fileSize = string.Empty;
            // Anything that is not a boxed long, including null or an int, yields an empty string.
            // Negative values fall through to the byte branch.
            if (value is long)
            {
                var t = (long) value;
                // Megabytes keep up to two decimals, while kilobytes use integer division. For
                // example, 1572864 gives 1.5 plus the megabyte text, and 1536 gives 1 plus the
                // kilobyte text. The numbers are formatted with the current culture, not the
                // culture argument.
                if (t >= 1024 * 1024)
                    fileSize = (t / 1048576D).ToString("0.##") + " " + Utils.LocText(Resources.Dialog_Mb, "Braverio");
                else if (t >= 1024)
                    fileSize = (t / 1024).ToString() + " " + Utils.LocText(Resources.Dialog_Kb, "Braverio");
                else fileSize = t.ToString() + " " + Utils.LocText(Resources.Dialog_Byte, "Braverio");
            }

            return fileSize;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
