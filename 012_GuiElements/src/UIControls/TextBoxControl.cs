using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GuiElements.Utils;

namespace GuiElements.UIControls
{
    /// <summary>
    /// Text box checked by a Validator: the text is validated on every change, the validator marks
    /// this box as its UIElement (unless it has an external one), and replacing the validator raises
    /// the bubbling ValidatorReplacedEvent so that a hosting control can take the marking over.
    /// </summary>
    public class TextBoxControl : TextBoxElementary
    {
        public static readonly DependencyProperty ValidatorProperty =
            DependencyProperty.Register("Validator", typeof(Validator), typeof(TextBoxControl),
                new FrameworkPropertyMetadata(null, (d, e) => ((TextBoxControl)d).OnValidatorChanged((Validator)e.OldValue, (Validator)e.NewValue)));

        public static readonly RoutedEvent ValidatorReplacedEvent =
            EventManager.RegisterRoutedEvent("ValidatorReplaced", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TextBoxControl));

        static TextBoxControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TextBoxControl), new FrameworkPropertyMetadata(typeof(TextBoxControl)));
        }

        public TextBoxControl()
        {
        }

        public Validator Validator
        {
            get { return (Validator)GetValue(ValidatorProperty); }
            set { SetValue(ValidatorProperty, value); }
        }

        /// <summary>
        /// Counts as valid when no validator is set.
        /// </summary>
        public bool IsValidValue => Validator == null || Validator.IsValid;

        protected virtual void OnValidatorChanged(Validator oldValidator, Validator newValidator)
        {
            oldValidator?.ResetError();
            if (newValidator != null)
            {
                if (!newValidator.IsExternalUiElement)
                {
                    newValidator.UIElement = this;
                }
                if (IsLoaded)
                {
                    Validate(Text);
                }
            }
            RaiseEvent(new RoutedEventArgs(ValidatorReplacedEvent, this));
        }

        protected virtual void Validate(string value)
        {
            if (Validator != null && IsEnabled)
            {
                Validator.Validate(value, false);
            }
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            Validate(Text);
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);
            if (Validator != null && !Validator.IsValid && IsEnabled && !IsReadOnly)
            {
                Validator.ShowMessage();
            }
        }
    }
}
