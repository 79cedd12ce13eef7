/*
 * Maps a tree item's state value to a background brush for bindings. Three states take named
 * brushes from the application resources, and every other state falls back to transparent. Only
 * one-way conversion is supported.
 */
using GuiElements.Common;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace GuiElements.Trees
{
    /// <summary>
    ///Data converter that converts the state of a mirror reflection tree item to a background color for the given item.
    /// </summary>
    public class MirrorReflectionTreeItemStateConvverter: IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The unboxing cast requires the bound value to be a boxed
            // MirrorReflectionTreeItemState.
            switch ((MirrorReflectionTreeItemState)value)
            {
                case MirrorReflectionTreeItemState.ParentItem:
                    // Looked up in the application-wide resources at each conversion. The as-cast
                    // yields null when a resource is missing or is not a SolidColorBrush.
                    return Application.Current.Resources["ParentMirrorTreeItemBrush"] as SolidColorBrush;

                case MirrorReflectionTreeItemState.HasMirrorExecution:
                    return Application.Current.Resources["HasMirrorExecutionBrush"] as SolidColorBrush;

                case MirrorReflectionTreeItemState.NonSymmetricComponent:
                    return Application.Current.Resources["NonSymmetricComponentBrush"] as SolidColorBrush;

                default:
                    // Any state without a brush of its own gets no visible background.
                    return Brushes.Transparent;


            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The binding must be one-way, since converting a brush back to a state is not
            // supported.
            throw new NotImplementedException();
        }
    }
}
