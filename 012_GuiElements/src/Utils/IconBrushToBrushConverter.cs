namespace GuiElements.Utils
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Media;
    using GuiElements.Common;
    using GuiElements.GuiSettings;

    /// <summary>
    /// Конвертер цвета фонового изображения пиктограмм дерева файлов.
    /// </summary>
    internal class IconBrushToBrushConverter : IMultiValueConverter
    {
        /// <inheritdoc />
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // индекс 0 - тип IconBrushEnum - описывает кисть
            // индекс 1 - bool - указывает на то, что узел выбран, свойство IsSelected
            // индекс 2 - bool - указывает на отсутствие прав доступа и узел не может быть редактируемым, свойство IsAccessDenied
            // индекс 3 - bool - указывает на невозможность редактирования узла для условных состояний, свойство IsNodeEditable
            if (values.Length > 1 && values[1] is bool isSelected && System.Convert.ToBoolean(isSelected))
            {
                // Selection overrides every other input, including the brush kind and access
                // flags.
                return Application.Current.Resources["TreeIconChosenBrush"] as Brush;
            }

            // When values holds fewer than one item this indexing throws; a non-enum first value
            // gives a transparent icon.
            if (!(values[0] is IconBrushEnum))
            {
                return Brushes.Transparent;
            }

            var brush = (IconBrushEnum)values[0];
            switch (brush)
            {
                case IconBrushEnum.BlueBrush:
                    return Application.Current.Resources["TreeIconBlueBrush"] as Brush;
                case IconBrushEnum.RedBrush:
                    return Application.Current.Resources["TreeIconRedBrush"] as Brush;
                case IconBrushEnum.GreenBrush:
                    return Application.Current.Resources["TreeIconGreenBrush"] as Brush;
                case IconBrushEnum.Undefined:
                default:
                    // Access and editability flags are read only when at least four values are
                    // bound; otherwise the plain text brush is used.
                    if (values.Length > 3)
                    {
                        // Если кнопка кнопка неактивной, то она тоже "NotEditable".
                        if (((values[2] is bool accessDenied && System.Convert.ToBoolean(accessDenied))
                            || (values[3] is bool nodeIsNotEditable && System.Convert.ToBoolean(nodeIsNotEditable))))
                        {
                            // The "as Brush" cast returns null if the resource is missing or not a
                            // Brush, which leaves the target unset.
                            Brush brushToReturn1 = Application.Current.Resources["InaccessibleRegularElementBrush"] as Brush;

                            // Если состояние элементов дерева - выбранное, то важно точнее указывать на неактивное состояние.
                            if (Settings.Theme == GuiThemes.ThemeEnum.Default && values.Length > 4 && values[4] is bool nodeIsEditing && System.Convert.ToBoolean(nodeIsEditing))
                            {
                                brushToReturn1 = Application.Current.Resources["TreeNodeEditedInPlaceInactiveTextBrush"] as Brush;
                            }

                            return brushToReturn1;
                        }
                    }

                    Brush brushToReturn = Application.Current.Resources["TextBrush"] as Brush;

                    if (Settings.Theme == GuiThemes.ThemeEnum.Default && values.Length > 4 && values[4] is bool nodeIsInEditing && System.Convert.ToBoolean(nodeIsInEditing))
                    {
                        brushToReturn = Application.Current.Resources["TreeNodeInEditModeTextBrush"] as Brush;
                    }

                    return brushToReturn;
            }
        }

        /// <inheritdoc />
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // No reverse conversion; returning null leaves bound sources untouched.
            return null;
        }
    }
}
