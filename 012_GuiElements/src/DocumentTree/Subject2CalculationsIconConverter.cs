/*
 * Multi-binding converter that picks the glyph string for a node's calculation state. The first
 * bound value is the state as a uint, cast to Subject2CalculationsEnum. The second is a bool that
 * selects between two separate glyph sets, one per switch branch. Both sets use the same glyph for
 * Indeterminate and map Inherited and InheritedCalculated to one shared glyph. ConvertBack returns
 * null.
 */
using System;
using System.Globalization;
using System.Windows.Data;



namespace GuiElements.DocumentTree
{
    internal class Subject2CalculationsIconConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // These are exact type tests. A boxed int, a null or DependencyProperty.UnsetValue in
            // either slot, or a value count other than two, fails and yields the NUL char instead
            // of a glyph string.
            if (values.Length != 2 || !(values[0] is uint) || !(values[1] is bool))
            {
                return '\0';
            }

            uint val = System.Convert.ToUInt32(values[0]);
            if (System.Convert.ToBoolean(values[1]))
            {
                // True selects this glyph set; the else branch mirrors it case for case with
                // different code points, except Indeterminate, which is the same in both.
                switch ((Subject2CalculationsEnum)val)
                {
                    case Subject2CalculationsEnum.Indeterminate:
                        return char.ConvertFromUtf32(0xF6CA);
                    case Subject2CalculationsEnum.Calculated:
                        return char.ConvertFromUtf32(0xED91);
                    case Subject2CalculationsEnum.NotCalculated:
                        return char.ConvertFromUtf32(0xED90);
                    case Subject2CalculationsEnum.CalculatedByVar:
                        return char.ConvertFromUtf32(0xED8E);
                    case Subject2CalculationsEnum.NotCalculatedByVar:
                        return char.ConvertFromUtf32(0xED8F);
                    case Subject2CalculationsEnum.InheritedCalculated:
                    case Subject2CalculationsEnum.Inherited:
                        return char.ConvertFromUtf32(0xED8C);
                    case Subject2CalculationsEnum.InheritedNotCalculated:
                        return char.ConvertFromUtf32(0xED8D);
                    // A number that matches none of the listed enum members gives an empty string,
                    // so nothing is drawn.
                    default:
                        return string.Empty;
                }
            }
            else
            {
                switch ((Subject2CalculationsEnum)val)
                {
                    case Subject2CalculationsEnum.Indeterminate:
                        return char.ConvertFromUtf32(0xF6CA);
                    case Subject2CalculationsEnum.Calculated:
                        return char.ConvertFromUtf32(0xE581);
                    case Subject2CalculationsEnum.NotCalculated:
                        return char.ConvertFromUtf32(0xE580);
                    case Subject2CalculationsEnum.CalculatedByVar:
                        return char.ConvertFromUtf32(0xECD6);
                    case Subject2CalculationsEnum.NotCalculatedByVar:
                        return char.ConvertFromUtf32(0xECF4);
                    case Subject2CalculationsEnum.InheritedCalculated:
                    case Subject2CalculationsEnum.Inherited:
                        return char.ConvertFromUtf32(0xED67);
                    case Subject2CalculationsEnum.InheritedNotCalculated:
                        return char.ConvertFromUtf32(0xED68);
                    default:
                        return string.Empty;
                }
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
