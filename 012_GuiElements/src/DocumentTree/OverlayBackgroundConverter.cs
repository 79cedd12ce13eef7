using System;
using System.Windows;
using System.Windows.Data;

namespace GuiElements.DocumentTree
{
    /// <summary>
    /// Multi-binding converter that returns the total horizontal indent of the overlay rectangle as
    /// one double.
    /// </summary>
    internal class OverlayBackgroundConverter : IMultiValueConverter
    {
        /// <summary>
        /// Для визуализации всплывающих замечаний и ошибок, промежуточные слои дерева прозрачны. Чтобы устранить
        /// данный эффект, создается отдельный элемент Rectangle, вписывается в те же границы, что сам элемент дерева
        /// и с ним связывается проперти высоты(Height). Столько же места Rectangle занимает в Grid. В Rectangle забиндиваются
        /// левый и правый отступы (Left Margin, Right Margin), левый и правый паддинги (Left Padding, Right Padding),
        /// так, чтобы его левый и правый крае совпадали с левым и правым краями представления элемента дерева. К таким ресусрам
        /// относятся: векторный объект-иконка, текст заголовка и, возможно, скролбар уровнем ниже. У потомков эти
        /// параметры наследуются. Параметр GeneralIndent - это просто сумма, получившихся чисел.
        /// </summary>
        /// <param name="values"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Suppress startup exceptions
            double leftIndent = values[0] == null || values[0] == DependencyProperty.UnsetValue ? 0 : System.Convert.ToDouble(values[0]);
            // Values come by position: left indent, right indent, left padding, right padding,
            // then scroll bar width. A null or unset value counts as 0. For example, 10, 0, 4, 4
            // and unset give 18.
            double rightIndent = values[1] == null || values[1] == DependencyProperty.UnsetValue ? 0 : System.Convert.ToDouble(values[1]);
            double leftPadding = values[2] == null || values[2] == DependencyProperty.UnsetValue ? 0 : System.Convert.ToDouble(values[2]);
            double rightPadding = values[3] == null || values[3] == DependencyProperty.UnsetValue ? 0 : System.Convert.ToDouble(values[3]);
            double scrollBarWidth = values[4] == null || values[4] == DependencyProperty.UnsetValue ? 0 : System.Convert.ToDouble(values[4]);

            return leftIndent + rightIndent + leftPadding + rightPadding + scrollBarWidth;
        }

        /// <summary>
        /// Used one-way only. Null is returned because the sum cannot be split back into its parts.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
