using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;
using GuiElements.Panels.Model;
using GuiUtils;

namespace GuiElements.UIControls
{
    /// <summary>
    /// Text of a properties-grid cell (ParamPropCellBase), used to group the rows by a column.
    /// </summary>
    public class CellConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value)
            {
                case ParamPropCellText text: return text.Text;
                case ParamPropCellNumeric numeric: return numeric.FormattedValue;
                case ParamPropCellNumericCombo numericCombo: return numericCombo.Value?.ToString(culture);
                case ParamPropCellCombo combo: return combo.SelectedText;
                case ParamPropCellLink link: return link.Text;
                case ParamPropCellDesignation designation: return designation.DesignationText;
                case ParamPropCellBool check: return check.IsChecked?.ToString();
                case ParamPropCellColor color: return color.Value.ToString();
            }
            return value?.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }
    }

    /// <summary>
    /// Link cell of the properties grid (DataContext: ParamPropCellLink); it never enters edit mode.
    /// </summary>
    public class LinkCell : LinkLabelControl
    {
        public LinkCell()
        {
            SetBinding(HeaderProperty, new Binding("Text") { Mode = BindingMode.OneWay });
        }
    }

    /// <summary>
    /// Editor of a combo cell (DataContext: ParamPropCellCombo). It opens its list when the cell
    /// asks for it (ShowPopup); choosing an item sets SelectedId and reports the new value
    /// through the owning grid.
    /// </summary>
    public class PropertyComboCell : ComboBox
    {
        public PropertyComboCell()
        {
            SetBinding(ItemsSourceProperty, new Binding("Items") { Mode = BindingMode.OneWay });
            Loaded += PropertyComboCell_Loaded;
        }

        private ParamPropCellCombo Model => DataContext as ParamPropCellCombo;

        private void PropertyComboCell_Loaded(object sender, RoutedEventArgs e)
        {
            var model = Model;
            if (model == null)
                return;
            SelectedItem = model.Items?.Find(item => item.Id == model.SelectedId);
            if (model.ShowPopup)
            {
                model.ShowPopup = false;
                IsDropDownOpen = true;
            }
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            var model = Model;
            var item = SelectedItem as ParamPropCellComboItem;
            if (!IsLoaded || model == null || item == null || item.Id == model.SelectedId)
                return;
            model.SelectedId = item.Id;
            this.GetParent<PParPropertiesGrid>()?.CommitCellValue(model);
        }
    }

    /// <summary>
    /// Display template of a properties-grid cell, by its type.
    /// </summary>
    public class CellTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            switch (item)
            {
                case ParamPropCellBool _:
                    return CellTemplates.CheckBox;
                case ParamPropCellLink _:
                    return CellTemplates.Link;
                case ParamPropCellColor _:
                    return CellTemplates.Color;
                case ParamPropCellBase _:
                    return CellTemplates.Text;
            }
            return base.SelectTemplate(item, container);
        }
    }

    /// <summary>
    /// Editing template of a properties-grid cell: a spin box for numbers, a text box for text,
    /// the combo editor for lists; other cells keep their display template.
    /// </summary>
    public class CellEditingTemplateSelector : CellTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            switch (item)
            {
                case ParamPropCellNumeric _:
                    return CellTemplates.Spin;
                case ParamPropCellText _:
                    return CellTemplates.TextBox;
                case ParamPropCellCombo _:
                    return CellTemplates.Combo;
            }
            return base.SelectTemplate(item, container);
        }
    }

    /// <summary>
    /// The cell templates of PParPropertiesGrid, built once.
    /// </summary>
    internal static class CellTemplates
    {
        private static readonly CellConverter _textConverter = new CellConverter();

        internal static readonly DataTemplate Text = Create(typeof(TextBlock), f =>
        {
            f.SetBinding(TextBlock.TextProperty, new Binding { Converter = _textConverter, Mode = BindingMode.OneWay });
            f.SetValue(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis);
            f.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
        });

        internal static readonly DataTemplate Link = Create(typeof(LinkCell), f => { });

        internal static readonly DataTemplate CheckBox = Create(typeof(CheckBox), f =>
        {
            f.SetBinding(ToggleButton.IsCheckedProperty, new Binding("IsChecked") { Mode = BindingMode.TwoWay });
            f.SetBinding(UIElement.IsEnabledProperty, new Binding("IsReadOnly") { Converter = new InvertConverter(), Mode = BindingMode.OneWay });
            f.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            f.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(CheckBox_Click));
        });

        internal static readonly DataTemplate Color = Create(typeof(Rectangle), f =>
        {
            f.SetBinding(Shape.FillProperty, new Binding("Value") { Converter = new ColorToBrushConverter(), Mode = BindingMode.OneWay });
            f.SetValue(FrameworkElement.MarginProperty, new Thickness(2));
        });

        internal static readonly DataTemplate Spin = Create(typeof(SpinControl), f =>
        {
            f.SetBinding(System.Windows.Controls.TextBox.TextProperty, new Binding("FormattedValue") { Mode = BindingMode.OneWay });
            f.SetBinding(RegExTextBox.RegExMaskProperty, new Binding("RegExMask") { Mode = BindingMode.OneWay });
        });

        internal static readonly DataTemplate TextBox = Create(typeof(TextBox), f =>
        {
            f.SetBinding(System.Windows.Controls.TextBox.TextProperty, new Binding("Text") { Mode = BindingMode.OneWay });
            f.SetBinding(System.Windows.Controls.TextBox.MaxLengthProperty, new Binding("MaxLength") { Mode = BindingMode.OneWay });
        });

        internal static readonly DataTemplate Combo = Create(typeof(PropertyComboCell), f => { });

        private static DataTemplate Create(Type type, Action<FrameworkElementFactory> setup)
        {
            var factory = new FrameworkElementFactory(type);
            setup(factory);
            var template = new DataTemplate { VisualTree = factory };
            template.Seal();
            return template;
        }

        private static void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            var checkBox = sender as CheckBox;
            if (checkBox?.DataContext is ParamPropCellBool cell)
            {
                checkBox.GetParent<PParPropertiesGrid>()?.CommitCellValue(cell);
            }
        }

        private class InvertConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return !(value is bool b && b);
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return DependencyProperty.UnsetValue;
            }
        }

        private class ColorToBrushConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return value is System.Windows.Media.Color color ? new SolidColorBrush(color) : null;
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return DependencyProperty.UnsetValue;
            }
        }
    }
}
