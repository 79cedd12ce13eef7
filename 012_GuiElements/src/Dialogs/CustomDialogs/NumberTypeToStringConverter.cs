/*
 * Converts a list numbering style enum to display text for WPF bindings, and converts that text
 * back. Convert returns either a sample sequence or, when the converter parameter is "symbol", a
 * single sample character. ConvertBack accepts only the sample sequences and returns None for
 * anything else.
 */
using GuiElements.Localization.Provider;
using GuiElements.Properties;
using System;
using System.Globalization;
using System.Windows.Data;

namespace GuiElements.Dialogs.CustomDialogs
{
    using Utils = GuiElements.Localization.Provider.Utils;
    [ValueConversion(typeof(ListParamDlg.NumberTypeEnum), typeof(string))]
    public class NumberTypeToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is ListParamDlg.NumberTypeEnum ntEnum)
            {
                // Any parameter other than the exact string "symbol", including null or a
                // non-string, selects the full sample sequence.
                bool isSymbolParam = (parameter as string) == "symbol";
                switch (ntEnum)
                {
                    case ListParamDlg.NumberTypeEnum.None:
                        // The symbol form of None is empty, while the full form is localized text
                        // taken from resources.
                        return isSymbolParam ? string.Empty : Utils.LocText(Resources.Dialog_DoNotUse, "Braverio");
                    case ListParamDlg.NumberTypeEnum.Arabic:
                        return isSymbolParam ? "1" : "1, 2, 3, 4, 5...";
                    case ListParamDlg.NumberTypeEnum.RomeHigh:
                        return isSymbolParam ? "I" : "I, II, III, IV, V...";
                    case ListParamDlg.NumberTypeEnum.RomeLow:
                        return isSymbolParam ? "i" : "i, ii, iii, iv, v...";
                    case ListParamDlg.NumberTypeEnum.LatinHigh:
                        return isSymbolParam ? "A" : "A, B, C, D, E...";
                    case ListParamDlg.NumberTypeEnum.LatinLow:
                        return isSymbolParam ? "a" : "a, b, c, d, e...";
                    case ListParamDlg.NumberTypeEnum.RusHigh:
                        // These are Cyrillic letters, distinct from the Latin ones above, so
                        // ConvertBack can tell RusHigh from LatinHigh.
                        return isSymbolParam ? "А" : "А, Б, В, Г, Д...";
                    case ListParamDlg.NumberTypeEnum.RusLow:
                        return isSymbolParam ? "а" : "а, б, в, г, д...";
                }
            }
            // Reached for a non-enum value or an enum value with no case above.
            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Matching is exact and case-sensitive, so "i, ii, iii, iv, v..." and "I, II, III, IV,
            // V..." give different values.
            if (value is string theValue && !string.IsNullOrEmpty(theValue))
            {
                switch (theValue)
                {
                    case "1, 2, 3, 4, 5...":
                        return ListParamDlg.NumberTypeEnum.Arabic;
                    case "I, II, III, IV, V...":
                        return ListParamDlg.NumberTypeEnum.RomeHigh;
                    case "i, ii, iii, iv, v...":
                        return ListParamDlg.NumberTypeEnum.RomeLow;
                    case "A, B, C, D, E...":
                        return ListParamDlg.NumberTypeEnum.LatinHigh;
                    case "a, b, c, d, e...":
                        return ListParamDlg.NumberTypeEnum.LatinLow;
                    case "А, Б, В, Г, Д...":
                        return ListParamDlg.NumberTypeEnum.RusHigh;
                    case "а, б, в, г, д...":
                        return ListParamDlg.NumberTypeEnum.RusLow;
                }
            }

            // Symbol strings such as "1", the localized None text, and null or empty input all
            // come back as None.
            return ListParamDlg.NumberTypeEnum.None;
        }
    }
}
