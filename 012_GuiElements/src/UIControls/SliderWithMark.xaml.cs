/*
 * Slider that snaps to whole ticks and, while ClickToValue is true, jumps straight to the clicked
 * point when the track beside the thumb is pressed, instead of paging. The template's PART_Track
 * is cached in OnApplyTemplate; Loaded hooks the track's two repeat buttons and Unloaded unhooks
 * them, so the handlers are attached only while the control is in the tree.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace GuiElements.UIControls
{
    /// <summary>
    /// SliderWithMark.xaml 的交互逻辑
    /// </summary>
    public partial class SliderWithMark
    {
        public static readonly DependencyProperty TextMarkProperty = DependencyProperty.Register(
            "TextMark", typeof(string), typeof(SliderWithMark), new UIPropertyMetadata(string.Empty));
        public string TextMark
        {
            get { return (string)GetValue(TextMarkProperty); }
            set { SetValue(TextMarkProperty, value); }
        }

        public static readonly DependencyProperty ClickToValueProperty = DependencyProperty.Register(
            "ClickToValue", typeof(bool), typeof(SliderWithMark), new UIPropertyMetadata(true));
        public bool ClickToValue
        {
            get { return (bool)GetValue(ClickToValueProperty); }
            set { SetValue(ClickToValueProperty, value); }
        }

        /// <summary>
        /// Set from the template; null until a template is applied.
        /// </summary>
        private Track _track;

        public SliderWithMark()
        {
            InitializeComponent();
            // Snapping with a step of 1 keeps dragged values on ticks one unit apart.
            TickFrequency = 1;
            IsSnapToTickEnabled = true;
            Loaded += SliderWithMark_Loaded;
            Unloaded += SliderWithMark_Unloaded;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _track = GetTemplateChild("PART_Track") as Track;
        }

        private void SliderWithMark_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_track != null)
            {
                _track.IncreaseRepeatButton.PreviewMouseDown -= IncreaseButton_PreviewMouseDown;
                _track.DecreaseRepeatButton.PreviewMouseDown -= DecreaseButton_PreviewMouseDown;
            }
        }

        private void SliderWithMark_Loaded(object sender, RoutedEventArgs e)
        {
            if (_track == null)
            {
                // Loaded can come before the template is applied; forcing it here fills _track
                // before the buttons are hooked.
                ApplyTemplate();
            }

            // Paired with the removal on Unloaded, so a control that is unloaded and loaded again
            // keeps a single subscription per button.
            _track.IncreaseRepeatButton.PreviewMouseDown += IncreaseButton_PreviewMouseDown;
            _track.DecreaseRepeatButton.PreviewMouseDown += DecreaseButton_PreviewMouseDown;
        }

        private void IncreaseButton_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (ClickToValue)
            {
                // Measured relative to the track, so X runs from 0 at its left edge to its
                // ActualWidth.
                var point = Mouse.GetPosition(_track);
                if (IsDirectionReversed)
                {
                    // The clicked fraction of the track width is scaled across the Minimum to
                    // Maximum range; e.g. clicking at 30% of a 0..10 track gives 3, or 7
                    // when reversed.
                    Value = Math.Round(Minimum + (Maximum - Minimum) * (1 - point.X / _track.ActualWidth));
                }
                else
                {
                    // Math.Round rounds halves to even, so a click at 25% of a 0..10 track gives
                    // 2, not 3.
                    Value = Math.Round(Minimum + (Maximum - Minimum) * (point.X / _track.ActualWidth));
                }
                // Focus moves to the slider for arrow keys; marking the press handled keeps the
                // repeat button from paging the value as well.
                Keyboard.Focus(this);
                e.Handled = true;
            }
        }
        /// <summary>
        /// Same absolute calculation as the increase side, since the click position alone decides
        /// the value.
        /// </summary>
        private void DecreaseButton_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (ClickToValue)
            {
                var point = Mouse.GetPosition(_track);
                if (IsDirectionReversed)
                {
                    Value = Math.Round(Minimum + (Maximum - Minimum) * (1 - point.X / _track.ActualWidth));
                }
                else
                {
                    Value = Math.Round(Minimum + (Maximum - Minimum) * (point.X / _track.ActualWidth));
                }
                Keyboard.Focus(this);
                e.Handled = true;
            }
        }
    }
}
