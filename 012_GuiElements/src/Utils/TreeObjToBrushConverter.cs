/*
 * Chooses the brush for a tree node's icon or text from the values of a multi-binding. A true
 * "chosen" flag overrides everything else. Otherwise the node avatar's object type and modifier
 * pick a colored brush, and regular elements fall back to text brushes that depend on availability
 * flags, the theme and edit mode. Every brush is looked up by key in the application resources,
 * and the as cast gives null for anything that is not a Brush.
 */
using GuiElements.Common;
using System;
using System.Windows.Data;
using System.Windows.Media;

namespace GuiElements.Utils
{
    /// <summary>
    /// Expected value order is [0] avatar, [1] chosen, [2] inaccessible, [3] already used, [4] edit
    /// mode. Each optional index is read only after checking values.Length.
    /// </summary>
    internal class TreeObjToBrushConverter : IMultiValueConverter
    {
        #region Interface

        public object Convert(object[] values, Type targetType,
                              object parameter, System.Globalization.CultureInfo culture)
        {
            // values[1] shows whether the element is chosen
            if (values.Length > 1 && values[1] is bool && System.Convert.ToBoolean(values[1]))
            {
                return System.Windows.Application.Current.Resources["TreeIconChosenBrush"] as Brush;
            }
            else
            {
                // Anything other than an avatar in the first slot, including null, gets a
                // transparent brush before any type lookup.
                if (!(values[0] is TreeObjAvatar))
                    return Brushes.Transparent;

                TreeObjAvatar avatar = (TreeObjAvatar)values[0];

                // values[0] is TreeObjAvatar

                Brush brush;
                // The raw TreeObjType and TreeObjMod numbers are cast to enums, so a number
                // without a matching case falls into the default branch.
                switch ((TreeObjTypesEnum)avatar.TreeObjType)
                {
                    case TreeObjTypesEnum.BaseCPlane:
                    case TreeObjTypesEnum.LocalCPlane:
                        // For planes, sk_1 gives green, sk_2 gives red, and sk_None or any other
                        // modifier gives blue.
                        switch ((TreeObjModEnum)avatar.TreeObjMod)
                        {
                            case TreeObjModEnum.sk_1: return System.Windows.Application.Current.Resources["TreeIconGreenBrush"] as Brush;
                            case TreeObjModEnum.sk_2: return System.Windows.Application.Current.Resources["TreeIconRedBrush"] as Brush;
                            case TreeObjModEnum.sk_None: // fall through
                            default: return System.Windows.Application.Current.Resources["TreeIconBlueBrush"] as Brush;
                        }

                    case TreeObjTypesEnum.BaseCAxis:
                    case TreeObjTypesEnum.LocalCAxis:
                        // Axes swap the red and blue of planes, so an axis with sk_2 is blue and
                        // one with sk_None is red.
                        switch ((TreeObjModEnum)avatar.TreeObjMod)
                        {
                            case TreeObjModEnum.sk_1: return System.Windows.Application.Current.Resources["TreeIconGreenBrush"] as Brush;
                            case TreeObjModEnum.sk_2: return System.Windows.Application.Current.Resources["TreeIconBlueBrush"] as Brush;
                            case TreeObjModEnum.sk_None: // fall through
                            default: return System.Windows.Application.Current.Resources["TreeIconRedBrush"] as Brush;
                        }

                    case TreeObjTypesEnum.WARNING:
                        return System.Windows.Application.Current.Resources["TreeIconRedBrush"] as Brush;

                    case TreeObjTypesEnum.PartMacro:
                    case TreeObjTypesEnum.Sketch:
                    case TreeObjTypesEnum.OffsetCPlane:
                    case TreeObjTypesEnum.BossExtrusion:
                    case TreeObjTypesEnum.CutExtrusion:
                    case TreeObjTypesEnum.Detail3D:
                    case TreeObjTypesEnum.Undefined:
                    // All remaining types, including unlisted ones, are treated as regular
                    // elements.
                    default:
                        // values[2] shows whether the regular element is inaccessible
                        // values[3] shows whether the regular element is already used
                        if (values.Length > 3 && ((values[2] is bool && System.Convert.ToBoolean(values[2])) || (values[3] is bool && System.Convert.ToBoolean(values[3]))))
                        {
                            Brush inaccessibleBrush = System.Windows.Application.Current.Resources["InaccessibleRegularElementBrush"] as Brush;

                            // The edit-mode variant applies only under the Blue theme and only
                            // when a fifth value is true.
                            if (GuiSettings.Settings.Theme == GuiThemes.ThemeEnum.Blue && values.Length > 4 && values[4] is bool && System.Convert.ToBoolean(values[4]))
                            {
                                // values[4] shows whether the element is in edit mode
                                inaccessibleBrush = System.Windows.Application.Current.Resources["TreeNodeEditedInPlaceInactiveTextBrush"] as Brush;
                            }
                            return inaccessibleBrush;
                        }
                        // This is the normal brush for an available regular element.
                        brush = System.Windows.Application.Current.Resources["TextBrush"] as Brush;
                        if (GuiSettings.Settings.Theme == GuiThemes.ThemeEnum.Blue && values.Length > 4 && values[4] is bool && System.Convert.ToBoolean(values[4]))
                        {
                            // values[4] shows whether the element is in edit mode
                            brush = System.Windows.Application.Current.Resources["TreeNodeInEditModeTextBrush"] as Brush;
                        }
                        return brush;
                }
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes,
                                    object parameter, System.Globalization.CultureInfo culture)
        {
            // The conversion is one-way, so it returns null instead of converting back.
            return null;
        }

        #endregion
    }
}
