/*
 * Slider whose selection range acts as a fill from one end up to the thumb. The fill direction is
 * chosen with SetLeftToRightFill or SetRightToLeftFill, and a ValueChanged handler, attached in
 * the constructor, then moves only the end that follows the thumb.
 */
using System.Windows;
using System.Windows.Controls;

namespace GuiElements.UIControls
{
    /// <summary>
    /// Interaction logic for Slider.xaml
    /// </summary>
    public partial class SimpleSlider : Slider
    {
        /// <summary>
        /// Registered under the name leftToRightFillProp_, which XAML and bindings must use;
        /// defaults to left-to-right.
        /// </summary>
        public static readonly DependencyProperty LeftToRightFillProperty = DependencyProperty.Register(
            "leftToRightFillProp_", typeof(bool), typeof(SimpleSlider), new UIPropertyMetadata(true));

        public bool leftToRightFillProp_
        {
            get { return (bool)GetValue(LeftToRightFillProperty); }
            set { SetValue(LeftToRightFillProperty, value); }
        }

        public SimpleSlider()
        {
            InitializeComponent();
            UseOwnValueChange(true);
        }

        public void SetLeftToRightFill()
        {
            leftToRightFillProp_ = true;
            SelectionStart = Minimum;
            SelectionEnd = Value;
        }

        public void SetRightToLeftFill()
        {
            leftToRightFillProp_ = false;
            SelectionStart = Value;
            SelectionEnd = Maximum;
        }

        /// <summary>
        /// Each call with true adds another subscription, and each call with false removes one.
        /// </summary>
        public void UseOwnValueChange(bool use)
        {
            if (use)
            {
                ValueChanged += Slider_ValueChanged;
            }
            else
            {
                ValueChanged -= Slider_ValueChanged;
            }
        }

        void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Does nothing unless the selection range is enabled, so the fill is only kept current
            // while the range is shown.
            if (IsSelectionRangeEnabled)
            {
                if (leftToRightFillProp_)
                {
                    ((Slider)sender).SelectionEnd = e.NewValue;
                }
                else
                {
                    ((Slider)sender).SelectionStart = e.NewValue;
                }
            }
        }
    }
}
