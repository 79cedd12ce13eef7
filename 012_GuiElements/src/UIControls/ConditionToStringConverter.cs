/*
 * Turns condition enum values into the operator text shown in the UI, and parses that text back,
 * both for single values and for whole ObservableCollection lists. Convert maps each of the seven
 * comparison members to a fixed symbol such as "=" or "<>". It maps NoCondition to an empty string
 * and the two containment members to localized resource text. ConvertBack runs the same table in
 * reverse. Both directions fetch the localized texts through the same LocText call, so a
 * containment label parses back only while it matches the current localization.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows.Data;
using GuiElements.Localization.Provider;
using Resources = GuiElements.Properties.Resources;

namespace GuiElements.UIControls
{
    /// <summary>
    /// Конвертер внутренних расширенных условий (с навороченными =, ≠ и т.д.) в стринги
    /// </summary>
    [ValueConversion(typeof(ConditionEnum), typeof(string))]
    public class ConditionToStringConverter : IValueConverter
    {
        /// <summary>
        /// Converts from binding source to target. A single enum value returns one string, and a
        /// condition collection returns a fresh ObservableCollection&lt;string&gt; in the same
        /// order. Any other input, or an enum member not listed below, yields an empty string,
        /// which is the same text NoCondition produces.
        /// </summary>
        public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            var type = value.GetType();

            // Enum values are cast to ConditionEnum. Each case returns directly, so only an
            // unlisted member reaches the empty-string fallback at the end.
            if (type.IsEnum)
            {
                var conditionValue = (ConditionEnum)value;
                switch (conditionValue)
                {
                    case ConditionEnum.NoCondition:
                        return string.Empty;
                    case ConditionEnum.Equal:
                        return "=";
                    case ConditionEnum.NotEqual:
                        return "<>";
                    case ConditionEnum.GeatherEqual:
                        return ">=";
                    case ConditionEnum.LessEqual:
                        return "<=";
                    case ConditionEnum.Geather:
                        return ">";
                    case ConditionEnum.Less:
                        return "<";
                    case ConditionEnum.Contains:
                        // Unlike the symbols, containment labels come from resources and change
                        // with the language.
                        return Resources.Condition_Contains.LocText("Braverio");
                    case ConditionEnum.NotContains:
                        return Resources.Condition_NotContains.LocText("Braverio");
                }
            }
            else if (type.IsAssignableFrom(typeof(ObservableCollection<ConditionEnum>)))
            {
                // A new collection is built on every call instead of editing the source list.
                // Members missing from the switch are skipped, so the result can be shorter than
                // the input.
                var converted = new ObservableCollection<string>();
                foreach (ConditionEnum conditionValue in (value as ObservableCollection<ConditionEnum>))
                {
                    switch (conditionValue)
                    {
                        case ConditionEnum.NoCondition:
                            converted.Add(string.Empty);
                            break;
                        case ConditionEnum.Equal:
                            converted.Add("=");
                            break;
                        case ConditionEnum.NotEqual:
                            converted.Add("<>");
                            break;
                        case ConditionEnum.GeatherEqual:
                            converted.Add(">=");
                            break;
                        case ConditionEnum.LessEqual:
                            converted.Add("<=");
                            break;
                        case ConditionEnum.Geather:
                            converted.Add(">");
                            break;
                        case ConditionEnum.Less:
                            converted.Add("<");
                            break;
                        case ConditionEnum.Contains:
                            converted.Add(Resources.Condition_Contains.LocText("Braverio"));
                            break;
                        case ConditionEnum.NotContains:
                            converted.Add(Resources.Condition_NotContains.LocText("Braverio"));
                            break;
                    }
                }
                return converted;
            }
            // Reached for values that are neither an enum nor a condition collection, and for
            // unlisted enum members.
            return string.Empty;
        }

        /// <summary>
        /// Converts from target back to source. Text becomes a ConditionEnum, a string collection
        /// becomes an ObservableCollection&lt;ConditionEnum&gt;, and anything unrecognised ends as
        /// NoCondition. Example: "&gt;=" returns GeatherEqual, while a string such as "=&gt;" that
        /// equals neither containment label returns NoCondition.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var type = value.GetType();
            if (type.IsAssignableFrom(typeof(string)))
            {
                switch (value as string)
                {
                    // Empty text maps back to NoCondition, mirroring what Convert emits for it.
                    case "":
                        return ConditionEnum.NoCondition;
                    case "=":
                        return ConditionEnum.Equal;
                    case "<>":
                        return ConditionEnum.NotEqual;
                    case ">=":
                        return ConditionEnum.GeatherEqual;
                    case "<=":
                        return ConditionEnum.LessEqual;
                    case ">":
                        return ConditionEnum.Geather;
                    case "<":
                        return ConditionEnum.Less;
                    default:
                        // Only strings outside the seven literal cases get here. Contains is
                        // tested before NotContains, so Contains wins if both labels ever read the
                        // same.
                        if ((value as string) == Resources.Condition_Contains.LocText("Braverio"))
                        {
                            return ConditionEnum.Contains;
                        }
                        else if ((value as string) == Resources.Condition_NotContains.LocText("Braverio"))
                        {
                            return ConditionEnum.NotContains;
                        }
                        // No match leaves the switch and falls through to the NoCondition return
                        // at the end.
                        break;
                }
            }
            else if (type.IsAssignableFrom(typeof(ObservableCollection<string>)))
            {
                // Strings that match no case are dropped instead of being turned into NoCondition.
                // For example, ["=", x, "<"], where x matches nothing, gives [Equal, Less].
                var converted = new ObservableCollection<ConditionEnum>();
                foreach (string conditionValue in (value as ObservableCollection<string>))
                {
                    switch (conditionValue)
                    {
                        case "":
                            converted.Add(ConditionEnum.NoCondition);
                            break;
                        case "=":
                            converted.Add(ConditionEnum.Equal);
                            break;
                        case "<>":
                            converted.Add(ConditionEnum.NotEqual);
                            break;
                        case ">=":
                            converted.Add(ConditionEnum.GeatherEqual);
                            break;
                        case "<=":
                            converted.Add(ConditionEnum.LessEqual);
                            break;
                        case ">":
                            converted.Add(ConditionEnum.Geather);
                            break;
                        case "<":
                            converted.Add(ConditionEnum.Less);
                            break;
                        default:
                            // Same localized comparison as the single-value path, repeated for
                            // each element.
                            if (conditionValue == Resources.Condition_Contains.LocText("Braverio"))
                            {
                                converted.Add(ConditionEnum.Contains);
                            }
                            else if (conditionValue == Resources.Condition_NotContains.LocText("Braverio"))
                            {
                                converted.Add(ConditionEnum.NotContains);
                            }
                            break;
                    }
                }
                return converted;
            }
            // Fallback for a value that is neither a string nor a string collection, and for an
            // unmatched single string.
            return ConditionEnum.NoCondition;
        }
    }
}
