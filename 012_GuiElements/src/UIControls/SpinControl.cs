/*
 * Numeric text box that keeps a double Value and its Text in step in both directions, with NaN
 * standing for an empty box. Arrow keys, and the mouse wheel while focused, add or subtract Spin
 * to Value. Typing parses Text into Value, and every real change raises the bubbling
 * SpinValueChanged event. The two private lock flags stop the Value-to-Text and Text-to-Value
 * paths from feeding back into each other. Text is reformatted from Value on Return and when focus
 * leaves.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using GuiElements.Panels;
using GuiUtils;

namespace GuiElements.UIControls
{
    internal class SpinControl : RegExTextBox
    {
        static SpinControl()
        {
            // Value defaults to NaN, meaning no number, and Spin defaults to 0.1 per step; the
            // wheel event bubbles on unless InterruptMouseWheel is set.
            SpinValueChangedEvent = EventManager.RegisterRoutedEvent("BubblingValueChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SpinControl));
            ValueProperty = DependencyProperty.Register("Value", typeof(double), typeof(SpinControl), new UIPropertyMetadata(double.NaN));
            SpinProperty = DependencyProperty.Register("Spin", typeof(double), typeof(SpinControl), new UIPropertyMetadata(0.1));
            InterruptMouseWheelProperty = DependencyProperty.Register("InterruptMouseWheel", typeof(bool), typeof(SpinControl), new UIPropertyMetadata(false));
        }

        public SpinControl()
        {
            SelectionChanged += OnSelectionChanged;
        }

        public bool AllowPositiveSignValue { get; set; }

        #region SpinValueChanged event

        public static RoutedEvent SpinValueChangedEvent;

        public event RoutedEventHandler SpinValueChanged
        {
            add { AddHandler(SpinValueChangedEvent, value); }
            remove { RemoveHandler(SpinValueChangedEvent, value); }
        }

        #endregion

        #region Members

        public static readonly DependencyProperty ValueProperty;
        public static readonly DependencyProperty SpinProperty;
        public static readonly DependencyProperty InterruptMouseWheelProperty;

        
        /// <summary>
        /// Holds the first Text assigned before the control is loaded; it is captured once in
        /// OnPropertyChanged and left alone while non-null.
        /// </summary>
        internal string GridCellOldText = null;
        
        /// <summary>
        /// Set while UpdateValueByText writes Value, so the resulting property change does not
        /// rewrite the text the user is typing.
        /// </summary>
        private bool _lockUpdateText = false;
        /// <summary>
        /// Set while UpdateTextByValue writes Text, so the resulting TextChanged does not parse the
        /// formatted text back into Value.
        /// </summary>
        private bool _lockUpdateValue = false;

        /// <summary>
        /// The text the box held when it got the keyboard focus; callers restore it when the
        /// edit is not valid.
        /// </summary>
        public string TextBeforeEdit { get; private set; }

        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public double Spin
        {
            get { return (double)GetValue(SpinProperty); }
            set { SetValue(SpinProperty, value); }
        }

        public bool InterruptMouseWheel
        {
            get { return (bool)GetValue(InterruptMouseWheelProperty); }
            set { SetValue(InterruptMouseWheelProperty, value); }
        }
        #endregion

        #region Override

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);

            if (e.Key == Key.Up && !IsReadOnly)
            {
                ApplySpinValue(Spin);
            }
            else if (e.Key == Key.Down && !IsReadOnly)
            {
                ApplySpinValue(-Spin);
            }
            else if (e.Key == Key.Return)
            {
                // Return reformats the text from the current Value without moving focus.
                UpdateTextByValue();
            }
        }

        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            TextBeforeEdit = Text;
        }

        protected override void OnPreviewLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnPreviewLostKeyboardFocus(e);
            UpdateTextByValue();
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);

            if (IsKeyboardFocused && !IsReadOnly)
            {
                ApplySpinValue(e.Delta > 0 ? Spin : -Spin);
                // When InterruptMouseWheel is true the wheel event stops here, so an enclosing
                // scroll container does not also scroll.
                e.Handled = InterruptMouseWheel;
            }
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
           
            if (e.Property == ValueProperty)
            {
                UpdateTextByValue();
            }
            else if (e.Property == TextBox.TextProperty && !IsLoaded && GridCellOldText == null)
            {
                // Only the first Text set before loading is kept; later changes, and any change
                // after load, leave it untouched.
                GridCellOldText = Text;
            }
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            UpdateValueByText();
        }
        #endregion

        private void ApplySpinValue(double spinValue)
        {
            // Modifiers are compared for equality, so Shift alone or Control alone scales the
            // step, while Shift+Control uses the plain step.
            if (Keyboard.Modifiers == ModifierKeys.Shift)
            {
                spinValue *= Constants.MultiplierShiftSpin;
            }
            else if (Keyboard.Modifiers == ModifierKeys.Control)
            {
                spinValue *= Constants.MultiplierCtrlSpin;
            }

            // An empty box (Value NaN) starts from zero: with Spin 0.1, Up gives 0.1, while Up on
            // 2.0 gives 2.1.
            double tempValue = spinValue;
            
            if (!double.IsNaN(Value))
            {
                tempValue += Value;
            }

            if (FormatValue.IsDifferent(Value, tempValue))
            {
                // Setting Value goes through OnPropertyChanged, which rewrites Text; the event
                // flag true marks a spin, while UpdateValueByText passes false for a typed change.
                Value = tempValue;
                RaiseEvent(new SpinControlEventArgs(SpinValueChangedEvent, true));
            }
        }

        private void UpdateTextByValue()
        {
            if(_lockUpdateText) 
                return;

            _lockUpdateValue = true;

            if (double.IsNaN(Value))
            {
                // With no value, the text is cleared only if it still converts to a number, so
                // text that does not convert is left as typed.
                if (!double.IsNaN(FormatValue.ConvertToDouble(Text)))
                {
                    Text = string.Empty;
                }
            }
            else
            {
                Text = FormatValue.FormatDouble(Value, AllowPositiveSignValue);
            }
            _lockUpdateValue = false;
        }

        private void UpdateValueByText()
        {
            if (_lockUpdateValue) 
                return;

            double tempValue = FormatValue.ConvertToDouble(Text);
            if (FormatValue.IsDifferent(tempValue, Value))
            {
                _lockUpdateText = true;
                Value = tempValue;
                _lockUpdateText = false;

                RaiseEvent(new SpinControlEventArgs(SpinValueChangedEvent, false));
            }
        }

        private void OnSelectionChanged(object sender, RoutedEventArgs e)
        {
            // Shift+Up/Down would normally extend the selection, but here Shift scales the spin
            // step, so the selection is collapsed instead.
            if(Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
            {
                if(Keyboard.IsKeyDown(Key.Up) || Keyboard.IsKeyDown(Key.Down))
                {
                     // Unhooked while collapsing the selection so that setting SelectionLength
                     // does not re-enter this handler.
                     SelectionChanged -= OnSelectionChanged;

                    SelectionLength = 0;
                    e.Handled = true;

                     SelectionChanged += OnSelectionChanged;
                }
            }
        }
    }
}
