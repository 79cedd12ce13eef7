using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace GuiElements.UIControls
{
    /// <summary>
    /// Popup under a grid cell that shows the cell's error message (ErrorMessage); the grid sets
    /// PlacementTarget and opens and closes it.
    /// </summary>
    internal class ErrorMessagePopup : Popup
    {
        public static readonly DependencyProperty ErrorMessageProperty =
            DependencyProperty.Register("ErrorMessage", typeof(string), typeof(ErrorMessagePopup), new FrameworkPropertyMetadata(string.Empty));

        public ErrorMessagePopup()
        {
            Placement = PlacementMode.Bottom;
            AllowsTransparency = true;
            var text = new TextBlock { Margin = new Thickness(6, 3, 6, 3), TextWrapping = TextWrapping.Wrap, MaxWidth = 300 };
            text.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("ErrorMessage") { Source = this });
            var border = new Border { BorderThickness = new Thickness(1), Child = text };
            border.SetResourceReference(Border.BackgroundProperty, "PopupErrorBckgndBrush");
            border.SetResourceReference(Border.BorderBrushProperty, "TextBoxErrorBorderBrush");
            Child = border;
        }

        public string ErrorMessage
        {
            get { return (string)GetValue(ErrorMessageProperty); }
            set { SetValue(ErrorMessageProperty, value); }
        }
    }
}
