using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using GuiElements.Dialogs.BaseDialogControls;

namespace GuiElements.Dialogs.CustomDialogs
{
    /// <summary>
    /// Content of the advanced colour dialog (ColorControl opens it): red, green and blue sliders
    /// with a preview. CurrentColor goes in before the dialog opens and is read back after OK.
    /// </summary>
    public class ColorSelectDlg : UserControl, IBaseDialogControl
    {
        public static readonly DependencyProperty CurrentColorProperty = DependencyProperty.Register("CurrentColor", typeof(Color), typeof(ColorSelectDlg),
            new FrameworkPropertyMetadata(Colors.Black, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnCurrentColorChanged));

        private readonly Slider _red = CreateSlider();
        private readonly Slider _green = CreateSlider();
        private readonly Slider _blue = CreateSlider();
        private readonly Border _preview = new Border { Height = 40, Margin = new Thickness(0, 8, 0, 0), BorderThickness = new Thickness(1), BorderBrush = Brushes.Gray };
        private bool _updating;

        public ColorSelectDlg()
        {
            var panel = new StackPanel { MinWidth = 240, Margin = new Thickness(8) };
            foreach (var pair in new[] { ("R", _red), ("G", _green), ("B", _blue) })
            {
                var row = new DockPanel { Margin = new Thickness(0, 2, 0, 2) };
                var label = new TextBlock { Text = pair.Item1, Width = 16, VerticalAlignment = VerticalAlignment.Center };
                var value = new TextBlock { Width = 28, TextAlignment = TextAlignment.Right, VerticalAlignment = VerticalAlignment.Center };
                value.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("Value") { Source = pair.Item2 });
                DockPanel.SetDock(label, Dock.Left);
                DockPanel.SetDock(value, Dock.Right);
                row.Children.Add(label);
                row.Children.Add(value);
                row.Children.Add(pair.Item2);
                panel.Children.Add(row);
                pair.Item2.ValueChanged += Slider_ValueChanged;
            }
            panel.Children.Add(_preview);
            Content = panel;
            ShowColor(CurrentColor);
        }

        public Color CurrentColor
        {
            get { return (Color)GetValue(CurrentColorProperty); }
            set { SetValue(CurrentColorProperty, value); }
        }

        private static Slider CreateSlider()
        {
            return new Slider { Minimum = 0, Maximum = 255, IsSnapToTickEnabled = true, TickFrequency = 1, SmallChange = 1, LargeChange = 16 };
        }

        private static void OnCurrentColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ColorSelectDlg)d).ShowColor((Color)e.NewValue);
        }

        private void ShowColor(Color color)
        {
            _updating = true;
            _red.Value = color.R;
            _green.Value = color.G;
            _blue.Value = color.B;
            _updating = false;
            _preview.Background = new SolidColorBrush(color);
        }

        #region IBaseDialogControl Members
        public bool PositiveButtonClick() { return true; }

        public bool NegativeButtonClick() { return true; }

        public bool CancelButtonClick() { return true; }

        public bool AdditionalButtonClick() { return true; }

        public void HelpButtonClick() { }

        public object GetData()
        {
            return CurrentColor;
        }

        public UIElement GetElementToFocus()
        {
            return _red;
        }

        public void OnParentNotify(IntPtr wParam, IntPtr lParam)
        {
        }
        #endregion IBaseDialogControl Members

        private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!_updating)
                CurrentColor = Color.FromRgb((byte)_red.Value, (byte)_green.Value, (byte)_blue.Value);
        }
    }
}
