/*
 * A text box that edits a double Value, which can be tied to an Expression evaluated by the
 * parameters panel model. Typing parses Text into a private intermediate value and expression.
 * Enter, losing focus, the mouse wheel and the Up/Down keys commit these to the Value and
 * Expression dependency properties and raise SpinControl.SpinValueChangedEvent. Outside changes to
 * Value or Expression rewrite Text, and two lock flags stop text and value updates from
 * re-triggering each other. NaN means empty text; negative infinity marks a syntax error.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GuiElements.ApplicationModels;
using GuiElements.Common;
using GuiElements.Localization.Provider;
using GuiElements.Panels;
using GuiElements.Utils;
using GuiThemes;
using GuiUtils;
using Window = System.Windows.Window;

namespace GuiElements.UIControls
{
    internal class SpinExpressionControl : RegExTextBox
    {
        public static readonly DependencyProperty ValueProperty;
        public static readonly DependencyProperty SpinProperty;
        public static readonly DependencyProperty InterruptMouseWheelProperty;
        public static readonly DependencyProperty ExpressionProperty;
        public static readonly DependencyProperty OnlyNumericExpressionProperty;
        public static readonly DependencyProperty CheckFixButtonEnableDelegateProperty;

        static SpinExpressionControl()
        {
            // The NaN default means no value. The Spin default of 0.1 is the step for each wheel
            // notch or arrow key, before any modifier multiplier.
            ValueProperty = DependencyProperty.Register("Value", typeof(double), typeof(SpinExpressionControl), new UIPropertyMetadata(double.NaN));
            SpinProperty = DependencyProperty.Register("Spin", typeof(double), typeof(SpinExpressionControl), new UIPropertyMetadata(0.1));
            InterruptMouseWheelProperty = DependencyProperty.Register("InterruptMouseWheel", typeof(bool), typeof(SpinExpressionControl), new UIPropertyMetadata(false));
            ExpressionProperty = DependencyProperty.Register("Expression", typeof(string), typeof(SpinExpressionControl), new UIPropertyMetadata(string.Empty));
            OnlyNumericExpressionProperty = DependencyProperty.Register("OnlyNumericExpression", typeof(bool), typeof(SpinExpressionControl), new UIPropertyMetadata(false));
            // Called with the intermediate value on every assignment, including NaN and negative
            // infinity, so a caller can react before the value is committed.
            CheckFixButtonEnableDelegateProperty = DependencyProperty.Register("CheckFixButtonEnableDelegate", typeof(Action<double>), typeof(SpinExpressionControl), new UIPropertyMetadata(null));
        }

        public SpinExpressionControl()
        {
            _lockUpdateText = false;
            _lockUpdateValue = false;
            // Starts with no pending value or expression. _expressionType keeps its default enum
            // value until the first parse.
            _intermediateValue = double.NaN;
            _intermediateExpression = string.Empty;

            SelectionChanged += OnSelectionChanged;
            Loaded += SpinExpressionControl_Loaded;
            Unloaded += SpinExpressionControl_Unloaded;
        }

        private void SpinExpressionControl_Unloaded(object sender, RoutedEventArgs e)
        {
            ThemesHelper.UnsubscribeOnThemeChanged(ThemeChanged);
        }

        private void SpinExpressionControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire more than once, so the handler is removed before it is added to keep
            // a single subscription.
            ThemesHelper.UnsubscribeOnThemeChanged(ThemeChanged);
            ThemesHelper.SubscribeOnThemeChanged(ThemeChanged);
        }

        private void ThemeChanged(object sender, EventArgs e)
        {
            // Re-runs template setup when the theme switches.
            OnApplyTemplate();
        }

        public double Value
        {
            get => (double)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        private double IntermediateValue
        {
            get => _intermediateValue;
            set
            {
                _intermediateValue = value;
                // The delegate runs on every assignment, even when the same value is set again.
                CheckFixButtonEnableDelegate?.Invoke(_intermediateValue);
            }
        }

        public Action<double> CheckFixButtonEnableDelegate
        {
            get => (Action<double>)GetValue(CheckFixButtonEnableDelegateProperty);
            set => SetValue(CheckFixButtonEnableDelegateProperty, value);
        }

        public double Spin
        {
            get => (double)GetValue(SpinProperty);
            set => SetValue(SpinProperty, value);
        }

        public bool InterruptMouseWheel
        {
            get => (bool)GetValue(InterruptMouseWheelProperty);
            set => SetValue(InterruptMouseWheelProperty, value);
        }

        public string Expression
        {
            get => (string)GetValue(ExpressionProperty);
            set => SetValue(ExpressionProperty, value);
        }

        public string IntermediateExpression
        {
            get => _intermediateExpression;
            private set => _intermediateExpression = value;
        }

        public bool OnlyNumericExpression
        {
            get => (bool)GetValue(OnlyNumericExpressionProperty);
            set => SetValue(OnlyNumericExpressionProperty, value);
        }

        public bool AllowPositiveSignValue { get; set; }

        public bool IsValid()
        {
            // True only when a value is committed (not NaN) and the inherited IsValidValue flag is
            // set.
            return !double.IsNaN(Value) && IsValidValue;
        }

        /// <summary>
        /// Ignores the raw text and validates the parsed intermediate value instead.
        /// </summary>
        protected override void Validate(string value)
        {
            Validate(IntermediateValue);
        }

        private void Validate(double value)
        {
            if (Validator != null)
            {
                // Negative infinity is the marker ParseExpression sets on a syntax error, so it is
                // reported directly instead of going through the validator.
                if (double.IsNegativeInfinity(value))
                {
                    Validator.ErrorMessage = Localization.Provider.Utils.LocText(Properties.Resources.Validate_Syntax_Error, "Braverio");
                    Validator.ErrorType = ValidationErrorTypeEnum.Error;
                }
                else
                {
                    Validator.Validate(FormatValue.ConvertToString(value), false);
                }
            }
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            // Parses before the base handler runs, so anything the base class does on a text
            // change sees the fresh intermediate value.
            UpdateValueByText();
            base.OnTextChanged(e);
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);
            // Spins only while the box has focus, so scrolling past an unfocused box leaves it
            // unchanged. InterruptMouseWheel decides whether parents such as a scroll viewer also
            // get the wheel event.
            if (IsKeyboardFocused && !IsReadOnly)
            {
                ApplySpinValue(e.Delta > 0 ? Spin : -Spin);
                e.Handled = InterruptMouseWheel;
            }
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);

            // The arrow keys are not marked handled, so the text box still receives them
            // afterwards.
            if (e.Key == Key.Up && !IsReadOnly)
            {
                ApplySpinValue(Spin);
                return;
            }

            if (e.Key == Key.Down && !IsReadOnly)
            {
                ApplySpinValue(-Spin);
                return;
            }

            if (e.Key == Key.Return)
            {
                ApplyIntermediateValue();
            }
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);
            // Opening the context menu also takes focus. Skipping that case keeps an unfinished
            // edit from being committed and reformatted.
            if (!(e.NewFocus is ContextMenu))
            {
                ApplyIntermediateValue();
                UpdateTextByValue();
            }
        }

        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            // Redraws only when no edit is pending. This swaps the "value = expression" display
            // for the raw expression to edit; a pending edit keeps the typed text.
            if (!FormatValue.IsDifferent(IntermediateValue, Value) && IntermediateExpression == Expression)
            {
                UpdateTextByValue();
            }
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (e.Property == ValueProperty)
            {
                // An outside change to Value or Expression drops any pending edit and redraws
                // Text.
                IntermediateValue = Value;
                UpdateTextByValue();
            }
            else if (e.Property == ExpressionProperty)
            {
                IntermediateExpression = Expression;
                UpdateTextByValue();
            }
            else if (e.Property == IsEnabledProperty || e.Property == IsReadOnlyProperty)
            {
                UpdateTextByValue();
            }
        }

        private void UpdateTextByValue()
        {
            if (_lockUpdateText)
            {
                return;
            }

            // Setting Text raises OnTextChanged. This lock makes UpdateValueByText skip parsing
            // the text being written here.
            _lockUpdateValue = true;
            if (string.IsNullOrEmpty(Expression))
            {
                // A syntax-error value leaves the user's text as typed, so the faulty input stays
                // visible.
                if (!double.IsNegativeInfinity(Value))
                {
                    Text = FormatValue.FormatDouble(Value, AllowPositiveSignValue);
                    ExpressionIndicator = false;
                }
            }
            else if (IsKeyboardFocused)
            {
                Text = Expression;
                ExpressionIndicator = false;
            }
            else
            {
                // With an expression and no focus, the result is shown first. For example, value 3
                // and expression "a+1" give the formatted 3 followed by " = a+1", and the
                // indicator is set.
                Text = string.Format("{0} = {1}", FormatValue.FormatDouble(Value, false), Expression);
                ExpressionIndicator = true;
            }

            _lockUpdateValue = false;
        }

        private void UpdateValueByText()
        {
            if (_lockUpdateValue)
            {
                return;
            }

            // Blocks UpdateTextByValue while parsing, so a value change caused by the parse cannot
            // overwrite the text the user is editing.
            _lockUpdateText = true;
            ParseExpression();
            _lockUpdateText = false;
        }

        public void ApplyIntermediateValue()
        {
            // Text the parser classed as a numeric expression is committed as a plain value, with
            // no expression kept.
            if (_expressionType == ExpressionTypeEnum.numericExpression)
            {
                IntermediateExpression = string.Empty;
            }

            // Commits and raises the event only when something changed, so pressing Enter again or
            // losing focus again raises nothing.
            if (FormatValue.IsDifferent(IntermediateValue, Value) || IntermediateExpression != Expression)
            {
                Value = IntermediateValue;
                Expression = IntermediateExpression;
                RaiseEvent(new RoutedEventArgs(SpinControl.SpinValueChangedEvent));
            }
        }

        private void ApplySpinValue(double spinValue)
        {
            // The modifiers must match exactly, so holding Shift and Ctrl together leaves the step
            // unchanged.
            if (Keyboard.Modifiers == ModifierKeys.Shift)
            {
                spinValue *= Constants.MultiplierShiftSpin;
            }
            else if (Keyboard.Modifiers == ModifierKeys.Control)
            {
                spinValue *= Constants.MultiplierCtrlSpin;
            }

            if (!string.IsNullOrEmpty(Expression))
            {
                double value = double.NaN;
                // With an expression, the trailing signed number is changed in place. Example:
                // expression "a+2" with step 0.1 gives idx 1 and tail "+2", which parses to 2; the
                // sum is 2.1, so "a" plus "+2.1" becomes "a+2.1". If there is no + or -, or the
                // tail is not a number, the signed step is appended instead, so "a*b" becomes
                // "a*b+0.1".
                int idx = Expression.LastIndexOfAny(new[] { '+', '-' });
                if (idx != -1)
                {
                    value = FormatValue.ConvertToDouble(Expression.Substring(idx));
                }

                string expression = Expression;

                if (double.IsNaN(value))
                {
                    value = spinValue;
                }
                else
                {
                    value += spinValue;
                    expression = expression.Remove(idx);
                }

                // A sum of exactly zero is written with the minus sign.
                expression += value > 0 ? "+" : "-";
                expression += FormatValue.FormatDouble(Math.Abs(value), false);
                // Assigning Text parses again through OnTextChanged, which sets the intermediate
                // value and expression that ApplyIntermediateValue then commits.
                Text = expression;
                ApplyIntermediateValue();
            }
            else
            {
                // A NaN or negative-infinity intermediate value stays the same after the step is
                // added, so spinning leaves empty or invalid text as it is.
                IntermediateValue += spinValue;
                ApplyIntermediateValue();
            }
        }

        protected virtual double GetDefaultValue()
        {
            // This is the seed passed to the expression parser; an empty control starts from 0.
            // Subclasses may override it.
            if (double.IsNaN(Value))
            {
                return 0;
            }

            return Value;
        }

        private void ParseExpression()
        {
            var text = Text;
            if (!string.IsNullOrEmpty(text))
            {
                // A plain number is taken directly. Only text that fails to parse as a number goes
                // to the expression parser.
                double intermediateValue = FormatValue.ConvertToDouble(text);
                if (double.IsNaN(intermediateValue))
                {
                    FormatValue.CorrectValue(ref text);
                    var pos = text.IndexOf('=');
                    if (pos != -1)
                    {
                        // Drops everything up to the first '=', so the unfocused "value =
                        // expression" display parses back to just the expression.
                        text = text.Substring(pos + 1);
                    }

                    // Outside an IWindow the model is null and the text is treated as a failed
                    // parse.
                    var paramsPanelModel = (Window.GetWindow(this) as IWindow)?.WindowLayoutManager.CurrentDataContext.ParametersPanelModel;

                    intermediateValue = GetDefaultValue();
                    ExpressionTypeEnum expressionType = ExpressionTypeEnum.numericValue;
                    // A null model makes the comparison false, so the text counts as a syntax
                    // error.
                    bool expressionIsOk = paramsPanelModel?.ParseParamExpression(text, ref intermediateValue, ref expressionType) == true;
                    if (expressionIsOk)
                    {
                        _expressionType = expressionType;
                        IntermediateExpression = text;
                        IntermediateValue = intermediateValue;
                    }

                    // With OnlyNumericExpression set, a successful parse of any other expression
                    // type is overridden as a syntax error. In that case IntermediateValue is set
                    // twice and the delegate runs twice.
                    if (!expressionIsOk || (OnlyNumericExpression && expressionType != ExpressionTypeEnum.numericExpression))
                    {
                        _expressionType = ExpressionTypeEnum.syntaxError;
                        IntermediateExpression = string.Empty;
                        IntermediateValue = double.NegativeInfinity;
                        return;
                    }
                }
                else
                {
                    _expressionType = ExpressionTypeEnum.numericValue;
                    IntermediateExpression = string.Empty;
                    IntermediateValue = intermediateValue;
                }
            }
            else
            {
                // Empty text means no value: NaN, which IsValid reports as invalid.
                _expressionType = ExpressionTypeEnum.numericValue;
                IntermediateExpression = string.Empty;
                IntermediateValue = double.NaN;
            }
        }

        private void OnSelectionChanged(object sender, RoutedEventArgs e)
        {
            // Shift with Up or Down spins by the Shift multiplier, but the text box would also
            // extend the selection. Setting the length to zero collapses the selection so only the
            // caret remains.
            if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
            {
                if (Keyboard.IsKeyDown(Key.Up) || Keyboard.IsKeyDown(Key.Down))
                {
                    // Setting SelectionLength raises SelectionChanged again, so the handler is
                    // detached while it runs to avoid calling itself.
                    SelectionChanged -= OnSelectionChanged;
                    SelectionLength = 0;
                    e.Handled = true;
                    SelectionChanged += OnSelectionChanged;
                }
            }
        }

        /// <summary>
        /// The value and expression parsed from Text but not yet committed to Value and Expression.
        /// </summary>
        private double _intermediateValue;
        private string _intermediateExpression;
        /// <summary>
        /// Guards against calls feeding back into each other: _lockUpdateText is set while parsing
        /// text, and _lockUpdateValue while writing text.
        /// </summary>
        private bool _lockUpdateText;
        private bool _lockUpdateValue;
        /// <summary>
        /// The kind of the last parse result; ApplyIntermediateValue reads it.
        /// </summary>
        private ExpressionTypeEnum _expressionType;
    }
}
