using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GuiElements.Utils;

namespace GuiElements.UIControls
{
    /// <summary>
    /// Text box that accepts only text matching RegExMask (typed or pasted) and is checked by a
    /// Validator. Escape restores UndoText, the last text accepted on Return or on losing focus.
    /// </summary>
    public class RegExTextBox : TextBoxControl
    {
        /// <summary>
        /// Spin multipliers of the numeric boxes derived from this one.
        /// </summary>
        protected static class Constants
        {
            public const double MultiplierShiftSpin = 10.0;
            public const double MultiplierCtrlSpin = 0.1;
        }

        public static readonly DependencyProperty RegExMaskProperty =
            DependencyProperty.Register("RegExMask", typeof(string), typeof(RegExTextBox), new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty ExpressionIndicatorProperty =
            DependencyProperty.Register("ExpressionIndicator", typeof(bool), typeof(RegExTextBox), new FrameworkPropertyMetadata(false));

        static RegExTextBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RegExTextBox), new FrameworkPropertyMetadata(typeof(RegExTextBox)));
        }

        public RegExTextBox()
        {
            DataObject.AddPastingHandler(this, OnPasting);
        }

        /// <summary>
        /// Regular expression the whole text must match; null or empty accepts everything.
        /// </summary>
        public string RegExMask
        {
            get { return (string)GetValue(RegExMaskProperty); }
            set { SetValue(RegExMaskProperty, value); }
        }

        /// <summary>
        /// Set while the text is an expression rather than a plain value.
        /// </summary>
        public bool ExpressionIndicator
        {
            get { return (bool)GetValue(ExpressionIndicatorProperty); }
            set { SetValue(ExpressionIndicatorProperty, value); }
        }

        /// <summary>
        /// Text restored by Escape.
        /// </summary>
        public string UndoText { get; set; }

        /// <summary>
        /// When set, a replaced validator is also announced through ValidatorReplaced.
        /// </summary>
        public bool PassValidatorReplacedEvent { get; set; }

        public event RoutedEventHandler ValidatorReplaced;

        protected override void OnValidatorChanged(Validator oldValidator, Validator newValidator)
        {
            base.OnValidatorChanged(oldValidator, newValidator);
            if (PassValidatorReplacedEvent)
            {
                ValidatorReplaced?.Invoke(this, new RoutedEventArgs(ValidatorReplacedEvent, this));
            }
        }

        /// <summary>
        /// Starts typing with the given character: focuses the box and replaces its text.
        /// </summary>
        public void StartPredefinedInput(char nChar)
        {
            if (IsReadOnly)
            {
                return;
            }
            Focus();
            string text = nChar.ToString();
            if (IsMatch(text))
            {
                Text = text;
                CaretIndex = Text.Length;
            }
            else
            {
                SelectAll();
            }
        }

        /// <summary>
        /// True when the text fits the mask.
        /// </summary>
        public bool IsMatch(string text)
        {
            if (string.IsNullOrEmpty(RegExMask) || string.IsNullOrEmpty(text))
            {
                return true;
            }
            Match match = Regex.Match(text, RegExMask);
            return match.Success && match.Index == 0 && match.Length == text.Length;
        }

        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            UndoText = Text;
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);
            if (IsValidValue)
            {
                UndoText = Text;
            }
            else if (Validator != null && Validator.InsertValidValueOnLostFocus && UndoText != null)
            {
                Text = UndoText;
            }
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            if (e.Key == Key.Escape && UndoText != null && Text != UndoText && !IsReadOnly)
            {
                Text = UndoText;
                CaretIndex = Text.Length;
                e.Handled = true;
            }
            else if (e.Key == Key.Return && IsValidValue)
            {
                UndoText = Text;
            }
        }

        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            if (!IsMatch(GetProposedText(e.Text)))
            {
                e.Handled = true;
            }
            base.OnPreviewTextInput(e);
        }

        private string GetProposedText(string input)
        {
            string text = Text ?? string.Empty;
            int start = Math.Min(SelectionStart, text.Length);
            int length = Math.Min(SelectionLength, text.Length - start);
            return text.Remove(start, length).Insert(start, input);
        }

        private void OnPasting(object sender, DataObjectPastingEventArgs e)
        {
            string pasted = e.DataObject.GetDataPresent(DataFormats.UnicodeText) ? e.DataObject.GetData(DataFormats.UnicodeText) as string : null;
            if (pasted == null || !IsMatch(GetProposedText(pasted)))
            {
                e.CancelCommand();
            }
        }
    }
}
