using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using GuiElements.Utils;

namespace GuiElements.UIControls
{
    /// <summary>
    /// Small mark beside an input field that a Validator shows while the field holds an error or
    /// a warning; the message is its tool tip.
    /// </summary>
    public class ErrorIndicator : UserControl
    {
        public static readonly DependencyProperty ErrorTypeProperty =
            DependencyProperty.Register("ErrorType", typeof(ValidationErrorTypeEnum), typeof(ErrorIndicator),
                new PropertyMetadata(ValidationErrorTypeEnum.No, (d, e) => ((ErrorIndicator)d).UpdateView()));

        private readonly Ellipse _mark = new Ellipse { Width = 6, Height = 6, Margin = new Thickness(2) };

        public ErrorIndicator()
        {
            Content = _mark;
            UpdateView();
        }

        public ValidationErrorTypeEnum ErrorType
        {
            get { return (ValidationErrorTypeEnum)GetValue(ErrorTypeProperty); }
            set { SetValue(ErrorTypeProperty, value); }
        }

        private void UpdateView()
        {
            Visibility = ErrorType == ValidationErrorTypeEnum.No ? Visibility.Collapsed : Visibility.Visible;
            string key = ErrorType == ValidationErrorTypeEnum.Warning ? "TextBoxWarningBorderBrush" : "TextBoxErrorBorderBrush";
            _mark.Fill = TryFindResource(key) as Brush ?? (ErrorType == ValidationErrorTypeEnum.Warning ? Brushes.Orange : Brushes.Red);
        }
    }
}
