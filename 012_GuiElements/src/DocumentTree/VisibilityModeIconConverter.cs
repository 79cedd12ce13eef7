/*
 * Multi-binding converter that maps a visibility state to a glyph string. The first bound value is
 * a uint cast to VisibilityModeEnum, and the second, a bool, picks one of two glyph sets.
 * Indeterminate, VisibleByLayer and InvisibleByLayer get the same glyph in both sets, and
 * Inherited shares the InheritedVisible glyph. ConvertBack returns null.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace GuiElements.DocumentTree
{
    internal class VisibilityModeIconConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // These are exact type tests. A boxed int, a null or DependencyProperty.UnsetValue in
            // either slot, or a value count other than two, yields the NUL char.
            if (values.Length != 2 || !(values[0] is uint) || !(values[1] is bool))
            {
                return '\0';
            }

            uint val = System.Convert.ToUInt32(values[0]);
            // True selects this set; only the visible, invisible and inherited states differ
            // between the two branches.
            if (System.Convert.ToBoolean(values[1]))
            {
                switch ((VisibilityModeEnum)val)
                {
                    case VisibilityModeEnum.Indeterminate:
                        return char.ConvertFromUtf32(0xF6CA);
                    case VisibilityModeEnum.Visible:
                        return char.ConvertFromUtf32(0xEB6B);
                    case VisibilityModeEnum.Invisible:
                        return char.ConvertFromUtf32(0xEDDC);
                    case VisibilityModeEnum.InheritedVisible:
                    case VisibilityModeEnum.Inherited:
                        return char.ConvertFromUtf32(0xEDDD);
                    case VisibilityModeEnum.InheritedInvisible:
                        return char.ConvertFromUtf32(0xEDDE);
                    // Layer-driven states ignore the bool: both branches return the same code
                    // point for them.
                    case VisibilityModeEnum.VisibleByLayer:
                        return char.ConvertFromUtf32(0xE578);
                    case VisibilityModeEnum.InvisibleByLayer:
                        return char.ConvertFromUtf32(0xEF47);
                    // A number with no listed member produces an empty string.
                    default:
                        return string.Empty;
                }
            }
            else
            {
                switch ((VisibilityModeEnum)val)
                {
                    case VisibilityModeEnum.Indeterminate:
                        return char.ConvertFromUtf32(0xF6CA);
                    case VisibilityModeEnum.Visible:
                        return char.ConvertFromUtf32(0xE57A);
                    case VisibilityModeEnum.Invisible:
                        return char.ConvertFromUtf32(0xE579);
                    case VisibilityModeEnum.InheritedVisible:
                    case VisibilityModeEnum.Inherited:
                        return char.ConvertFromUtf32(0xEDD9);
                    case VisibilityModeEnum.InheritedInvisible:
                        return char.ConvertFromUtf32(0xEDD8);
                    case VisibilityModeEnum.VisibleByLayer:
                        return char.ConvertFromUtf32(0xE578);
                    case VisibilityModeEnum.InvisibleByLayer:
                        return char.ConvertFromUtf32(0xEF47);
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
