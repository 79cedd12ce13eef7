/*
 * Multi-value converter for the visibility of a subject attribute in the tree, fed a bool flag and
 * a uint state. It returns Collapsed unless the flag is true and the state is a uint. Otherwise
 * the same number is read both as Subject2SpecDescrEnum and as Subject2CompositionEnum, and a
 * match with an Undefined or hidden member of either gives Hidden, while anything else gives
 * Visible.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace GuiElements.DocumentTree
{
    class SubjectAttributeVisibilityConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Needs exactly two values; a boxed int in the second slot fails the uint type test
            // and gives Collapsed.
            if (values.Length == 2 && values[0] is bool isInSpecDescriptionAndSubAss && System.Convert.ToBoolean(isInSpecDescriptionAndSubAss) && values[1] is uint)
            {
                Subject2SpecDescrEnum nameState = (Subject2SpecDescrEnum)System.Convert.ToUInt32(values[1]);
                switch (nameState)
                {
                    case Subject2SpecDescrEnum.Undefined:
                    case Subject2SpecDescrEnum.InSpecDescriptionAndHidden:
                    case Subject2SpecDescrEnum.NotInSpecDescriptionAndHidden:
                        return Visibility.Hidden;
                    default:
                        break;
                }

                // The same raw value is checked again under the composition enum, so a number that
                // passes the first switch can still hide the element here.
                Subject2CompositionEnum compositionState = (Subject2CompositionEnum)System.Convert.ToUInt32(values[1]);
                switch (compositionState)
                {
                    case Subject2CompositionEnum.Undefined:
                    case Subject2CompositionEnum.InCompositionAndHidden:
                    case Subject2CompositionEnum.NotInCompositionAndHidden:
                        return Visibility.Hidden;
                    default:
                        break;
                }

                return Visibility.Visible;
            }

            // Collapsed takes the element out of layout, whereas Hidden above keeps its space.
            return Visibility.Collapsed;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // Returning null means no values are written back to the sources, so only one-way
            // binding works.
            return null;
        }
    }
}
