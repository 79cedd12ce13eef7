/*
 * A slider that acts as one colour stop on a gradient bar. Its Value, scaled by 0.01, drives the
 * Offset of a shared GradientStop, and its Color drives that stop's Color. The end items marked
 * IsFirst or IsLast cannot be dragged. A double-click on the thumb followed by drag completion
 * opens a palette popup through IsOpen, and picking a colour there updates Color and closes the
 * popup. Each Value change can be rejected through CheckValidValue, and LeftValue and MaximumValue
 * forward into Value and RightValue.
 */
namespace GuiElements.UIControls
{
    using System.Windows;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Media;

    public class ColorMultiSliderItem : System.Windows.Controls.Slider
    {
        public static readonly DependencyProperty IsOpenProperty;
        public static readonly DependencyProperty LeftValueProperty;
        public static readonly DependencyProperty RightValueProperty;
        public static readonly DependencyProperty MinimumValueProperty;
        public static readonly DependencyProperty MaximumValueProperty;
        public static readonly DependencyProperty IsSelectedProperty;
        public static readonly DependencyProperty ColorProperty;
        public static readonly DependencyProperty DefaultColorProperty;
        public static readonly DependencyProperty IsDocBackgroundColorProperty;

        object _item;
        bool showpopup;
        bool _lockNewValue;

        public event System.Action<ColorMultiSliderItem, Color> ColorChangedEvent;
        public event System.Action<ColorMultiSliderItem> SelectedEvent;

        static ColorMultiSliderItem()
        {
            // Setting LeftValue copies the new number into Value, so it passes through
            // OnValueChanged and can be rejected there like a drag.
            ColorMultiSliderItem.LeftValueProperty = DependencyProperty.RegisterAttached("LeftValue", typeof(double), typeof(ColorMultiSliderItem), new FrameworkPropertyMetadata(double.MinValue, new PropertyChangedCallback(LeftValueChanged)));
            ColorMultiSliderItem.RightValueProperty = DependencyProperty.RegisterAttached("RightValue", typeof(double), typeof(ColorMultiSliderItem), new FrameworkPropertyMetadata(double.MaxValue));
            ColorMultiSliderItem.MinimumValueProperty = DependencyProperty.RegisterAttached("MinimumValue", typeof(double), typeof(ColorMultiSliderItem), new FrameworkPropertyMetadata(double.MinValue));
            ColorMultiSliderItem.MaximumValueProperty = DependencyProperty.RegisterAttached("MaximumValue", typeof(double), typeof(ColorMultiSliderItem), new FrameworkPropertyMetadata(double.MaxValue, new PropertyChangedCallback(MaximumValueChanged)));
            ColorMultiSliderItem.IsSelectedProperty = DependencyProperty.RegisterAttached("IsSelected", typeof(bool), typeof(ColorMultiSliderItem), new FrameworkPropertyMetadata(false, new PropertyChangedCallback(IsSelectedChanged)));
            ColorMultiSliderItem.ColorProperty = DependencyProperty.RegisterAttached("Color", typeof(Color), typeof(ColorMultiSliderItem), new FrameworkPropertyMetadata(Colors.Black, new PropertyChangedCallback(ColorChanged)));
            ColorMultiSliderItem.DefaultColorProperty = DependencyProperty.RegisterAttached("DefaultColor", typeof(Color), typeof(ColorMultiSliderItem), new FrameworkPropertyMetadata(Colors.White));
            ColorMultiSliderItem.IsDocBackgroundColorProperty = DependencyProperty.RegisterAttached("IsDocBackgroundColor", typeof(bool), typeof(ColorMultiSliderItem), new FrameworkPropertyMetadata(false));
            // IsOpen is the only property registered with Register rather than RegisterAttached.
            ColorMultiSliderItem.IsOpenProperty = DependencyProperty.Register("IsOpen", typeof(bool), typeof(ColorMultiSliderItem), new PropertyMetadata(false));
        }

        public ColorMultiSliderItem()
        {
            this.IsFirst = false;
            this.IsLast = false;

            // The slider's own range is widened to the extremes so base clamping never limits
            // Value, which leaves CheckValidValue as the only range check in this class.
            this.Maximum = double.MaxValue;
            this.Minimum = double.MinValue;
            // The stop starts with the default black Color and an offset of Value times 0.01.
            // OnValueChanged and ColorChanged later change this same object in place rather than
            // replacing it.
            this.Gradient = new GradientStop(this.Color, this.Value * .01);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The template is expected to supply a Thumb named "Thumb" and a ColorControl named
            // "PART_ColorPalette". Each handler is removed before it is added, so applying the
            // template again leaves one subscription, not two.
            Thumb thumb = this.GetTemplateChild("Thumb") as Thumb;
            thumb.MouseDoubleClick -= new MouseButtonEventHandler(this.Thumb_DblClick);
            thumb.MouseDoubleClick += new MouseButtonEventHandler(this.Thumb_DblClick);

            ColorControl colorsPalette = this.GetTemplateChild("PART_ColorPalette") as ColorControl;
            colorsPalette.ColorChanged -= new System.Action<Color>(this.ColorsPalette_SelectedColorChanged);
            colorsPalette.ColorChanged += new System.Action<Color>(this.ColorsPalette_SelectedColorChanged);
        }

        public bool IsOpen
        {
            get { return (bool)GetValue(IsOpenProperty); }
            set { SetValue(IsOpenProperty, value); }
        }

        public double LeftValue
        {
            get { return (double)this.GetValue(LeftValueProperty); }
            set { this.SetValue(LeftValueProperty, (object)value); }
        }

        public double RightValue
        {
            get { return (double)this.GetValue(RightValueProperty); }
            set { this.SetValue(RightValueProperty, (object)value); }
        }

        public double MaximumValue
        {
            get { return (double)this.GetValue(MaximumValueProperty); }
            set { this.SetValue(MaximumValueProperty, (object)value); }
        }

        public double MinimumValue
        {
            get { return (double)this.GetValue(MinimumValueProperty); }
            set { this.SetValue(MinimumValueProperty, (object)value); }
        }

        public bool IsSelected
        {
            get { return (bool)this.GetValue(IsSelectedProperty); }
            set { this.SetValue(IsSelectedProperty, (object)value); }
        }

        public Color Color
        {
            get { return (Color)this.GetValue(ColorProperty); }
            set { this.SetValue(ColorProperty, (object)value); }
        }

        public Color DefaultColor
        {
            get { return (Color)this.GetValue(DefaultColorProperty); }
            set { this.SetValue(DefaultColorProperty, (object)value); }
        }

        public bool IsDocBackgroundColor
        {
            get { return (bool)this.GetValue(IsDocBackgroundColorProperty); }
            set { this.SetValue(IsDocBackgroundColorProperty, (object)value); }
        }

        public GradientStop Gradient { get; set; }

        public object Item
        {
            get { return _item; }
            set { _item = value; }
        }

        public bool IsFirst { get; set; }

        public bool IsLast { get; set; }

        /// <summary>
        /// Returning false rejects the move from oldValue to newValue, and the slider goes back to
        /// oldValue.
        /// </summary>
        public delegate bool CanChangeValueDelegate(ColorMultiSliderItem sender, double oldValue, double newValue);

        public CanChangeValueDelegate CheckValidValue { get; set; }

        protected override void OnThumbDragStarted(DragStartedEventArgs e)
        {
            // Starting a drag on an unselected item first raises SelectedEvent, so a click both
            // selects the item and begins the drag.
            if (!this.IsSelected) { this.SelectedEvent?.Invoke(this); }

            if (IsFirst || IsLast)
            {
                // For end items the base slider receives a cancelled drag-completed instead of a
                // drag start, which keeps the end stops fixed at their positions. This goes to the
                // base method, not the override, so the popup check is skipped.
                base.OnThumbDragCompleted(new DragCompletedEventArgs(0, 0, true));
            }
            else
            {
                base.OnThumbDragStarted(e);
            }
        }

        protected override void OnThumbDragDelta(DragDeltaEventArgs e)
        {
            if (IsFirst || IsLast) { return; }
            base.OnThumbDragDelta(e);
            // Any real drag movement clears a pending double-click. The popup therefore opens only
            // when a double-click is not followed by dragging.
            this.showpopup = false;
        }

        protected override void OnThumbDragCompleted(DragCompletedEventArgs e)
        {
            base.OnThumbDragCompleted(e);
            // A double-click sets showpopup. The popup opens when the drag after it completes, and
            // the flag is reset so the popup opens only once.
            if (this.showpopup)
            {
                this.IsOpen = true;
                this.showpopup = false;
            }
        }

        private void ColorsPalette_SelectedColorChanged(Color newColor)
        {
            // Only the RGB channels come from the palette; the stop keeps its own alpha. For
            // example, picking an opaque red while the current colour has A = 128 gives red at A =
            // 128.
            newColor.A = this.Color.A;
            this.Color = newColor;
            this.ColorChangedEvent?.Invoke(this, newColor);
            // The popup closes after any palette pick, and the event has already reported the
            // colour with the alpha applied.
            this.IsOpen = false;
        }

        private void Thumb_DblClick(object sender, MouseButtonEventArgs e)
        {
            this.showpopup = true;
        }

        protected override void OnValueChanged(double oldValue, double newValue)
        {
            if (!this._lockNewValue)
            {
                // For a rejected value, the lock flag makes the nested OnValueChanged caused by
                // restoring oldValue do nothing. Neither the rejected value nor the restore
                // reaches base.OnValueChanged or the gradient.
                if (CheckValidValue != null && !CheckValidValue(this, oldValue, newValue))
                {
                    _lockNewValue = true;
                    this.Value = oldValue;
                    _lockNewValue = false;
                    return;
                }

                base.OnValueChanged(oldValue, newValue);

                // The offset follows Value scaled by 0.01, so a Value of 25 gives an offset of
                // 0.25 on the gradient.
                this.Gradient.Offset = newValue * .01;
            }
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Every key press is marked handled, so the keyboard cannot move the thumb; only
            // dragging or setting LeftValue changes Value.
            e.Handled = true;
        }

        /// <summary>
        /// LeftValue is a way to set Value: its change callback writes the new number into Value.
        /// </summary>
        private static void LeftValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ColorMultiSliderItem).Value = (double)e.NewValue;
        }

        /// <summary>
        /// MaximumValue is copied into RightValue each time it changes.
        /// </summary>
        private static void MaximumValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ColorMultiSliderItem).RightValue = (double)e.NewValue;
        }

        /// <summary>
        /// The callback has no body, so changing IsSelected has no side effects in this class.
        /// </summary>
        private static void IsSelectedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Keeps the GradientStop's colour in step with Color whenever the Color property changes.
        /// </summary>
        private static void ColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var item = d as ColorMultiSliderItem;
            if (item != null)
            {
                item.Gradient.Color = item.Color;
            }
        }
    }
}
