using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using GuiElements.UIControls;

namespace GuiElements.Utils
{
    /// <summary>
    /// Checks the text of an input element. A failed check keeps ErrorMessage and ErrorType, marks
    /// UIElement with an error adorner and shows the ErrorIndicator; ShowMessage shows the message
    /// in a popup under the element.
    /// </summary>
    public class Validator : INotifyPropertyChanged
    {
        private string _errorMessage;
        private ValidationErrorTypeEnum _errorType = ValidationErrorTypeEnum.No;
        private bool _enableValidation = true;
        private UIElement _uiElement;
        private Popup _messagePopup;

        public event PropertyChangedEventHandler PropertyChanged;

        public string ErrorMessage
        {
            get { return _errorMessage; }
            set { _errorMessage = value; OnPropertyChanged(nameof(ErrorMessage)); }
        }

        public ValidationErrorTypeEnum ErrorType
        {
            get { return _errorType; }
            set
            {
                _errorType = value;
                OnPropertyChanged(nameof(ErrorType));
                OnPropertyChanged(nameof(IsValid));
                UpdateErrorView();
            }
        }

        /// <summary>
        /// A warning still counts as valid.
        /// </summary>
        public bool IsValid => !EnableValidation || ErrorType != ValidationErrorTypeEnum.Error;

        /// <summary>
        /// Switching validation off clears a shown error.
        /// </summary>
        public bool EnableValidation
        {
            get { return _enableValidation; }
            set
            {
                _enableValidation = value;
                if (!value)
                {
                    ResetError();
                }
                OnPropertyChanged(nameof(EnableValidation));
            }
        }

        /// <summary>
        /// The element that gets the error adorner.
        /// </summary>
        public UIElement UIElement
        {
            get { return _uiElement; }
            set
            {
                if (_uiElement != null && _uiElement != value)
                {
                    Property.RemoveAdorner(_uiElement, AdornerKind.Error);
                }
                _uiElement = value;
                UpdateErrorView();
            }
        }

        /// <summary>
        /// Set when UIElement is given by the owner of the validator, so a text box does not take it
        /// over.
        /// </summary>
        public bool IsExternalUiElement { get; set; }

        public ErrorIndicator ErrorIndicator { get; set; }

        /// <summary>
        /// When set, the owning box replaces invalid text with the last valid one on losing focus.
        /// </summary>
        public bool InsertValidValueOnLostFocus { get; set; }

        /// <summary>
        /// One-shot request: the next Validate shows the message when it fails.
        /// </summary>
        public bool ShowMessageWhenValidate { get; set; }

        /// <summary>
        /// Checks the value without touching the error state.
        /// </summary>
        public virtual bool CheckValue(string value)
        {
            return true;
        }

        /// <summary>
        /// Checks the value and keeps the result. callFromDerived leaves the reset of the error state
        /// to the derived validator.
        /// </summary>
        public virtual bool Validate(string value, bool callFromDerived = false)
        {
            if (!EnableValidation)
            {
                return true;
            }
            bool result = CheckValue(value);
            if (result && !callFromDerived)
            {
                ResetError();
            }
            if (!callFromDerived && ShowMessageWhenValidate)
            {
                if (!result)
                {
                    ShowMessage();
                }
                ShowMessageWhenValidate = false;
            }
            return result;
        }

        public void ResetError()
        {
            _errorMessage = null;
            ErrorType = ValidationErrorTypeEnum.No;
            HideMessage();
        }

        /// <summary>
        /// Shows ErrorMessage in a popup under UIElement; closes on the next click or key.
        /// </summary>
        public void ShowMessage()
        {
            if (IsValid && ErrorType == ValidationErrorTypeEnum.No || string.IsNullOrEmpty(ErrorMessage) || UIElement == null)
            {
                return;
            }
            HideMessage();
            _messagePopup = new Popup
            {
                PlacementTarget = UIElement,
                Placement = PlacementMode.Bottom,
                StaysOpen = false,
                AllowsTransparency = true,
                Child = new Border
                {
                    Padding = new Thickness(4, 2, 4, 2),
                    BorderThickness = new Thickness(1),
                    BorderBrush = Application.Current?.TryFindResource(ErrorType == ValidationErrorTypeEnum.Warning ? "TextBoxWarningBorderBrush" : "TextBoxErrorBorderBrush") as System.Windows.Media.Brush,
                    Background = Application.Current?.TryFindResource("PopupErrorBckgndBrush") as System.Windows.Media.Brush ?? System.Windows.SystemColors.InfoBrush,
                    Child = new TextBlock { Text = ErrorMessage, TextWrapping = TextWrapping.Wrap, MaxWidth = 300 }
                },
                IsOpen = true
            };
        }

        private void HideMessage()
        {
            if (_messagePopup != null)
            {
                _messagePopup.IsOpen = false;
                _messagePopup = null;
            }
        }

        public virtual Validator Clone()
        {
            var clone = (Validator)MemberwiseClone();
            clone.PropertyChanged = null;
            clone._uiElement = null;
            clone._messagePopup = null;
            clone.ErrorIndicator = null;
            return clone;
        }

        private void UpdateErrorView()
        {
            bool hasError = EnableValidation && ErrorType != ValidationErrorTypeEnum.No;
            if (_uiElement != null)
            {
                if (hasError)
                {
                    Property.RemoveAdorner(_uiElement, AdornerKind.Error);
                    Property.AddErrorAdorner(this);
                }
                else
                {
                    Property.RemoveAdorner(_uiElement, AdornerKind.Error);
                }
            }
            if (ErrorIndicator != null)
            {
                ErrorIndicator.ErrorType = hasError ? ErrorType : ValidationErrorTypeEnum.No;
                ErrorIndicator.ToolTip = hasError ? ErrorMessage : null;
            }
        }

        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }

    /// <summary>
    /// Accepts numbers in [MinValue, MaxValue] written with the current or the invariant decimal
    /// separator; an empty text passes only with AllowEmptyValue.
    /// </summary>
    public class NumericRangeValidator : Validator
    {
        public NumericRangeValidator()
            : this(double.MinValue, double.MaxValue)
        {
        }

        public NumericRangeValidator(double minValue, double maxValue)
        {
            MinValue = minValue;
            MaxValue = maxValue;
            AllowEmptyValue = true;
            InputMask = @"^[-+]?\d*([.,]\d*)?([eE][-+]?\d*)?$";
        }

        public NumericRangeValidator(double minValue, double maxValue, string inputMask, string valueMask)
            : this(minValue, maxValue)
        {
            InputMask = inputMask;
            ValueMask = valueMask;
        }

        public double MinValue { get; set; }

        public double MaxValue { get; set; }

        public bool AllowEmptyValue { get; set; }

        /// <summary>
        /// Regular expression for the characters that may be typed.
        /// </summary>
        public string InputMask { get; set; }

        /// <summary>
        /// Regular expression the whole text must match, if set.
        /// </summary>
        public string ValueMask { get; set; }

        public static bool TryParse(string value, out double result)
        {
            value = value?.Trim();
            return double.TryParse(value, NumberStyles.Float, CultureInfo.CurrentCulture, out result)
                || double.TryParse(value?.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out result);
        }

        public override bool CheckValue(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return AllowEmptyValue;
            }
            if (!string.IsNullOrEmpty(ValueMask) && !System.Text.RegularExpressions.Regex.IsMatch(value, "^(?:" + ValueMask + ")$"))
            {
                return false;
            }
            double number;
            return TryParse(value, out number) && number >= MinValue && number <= MaxValue;
        }

        public override bool Validate(string value, bool callFromDerived = false)
        {
            if (!EnableValidation)
            {
                return true;
            }
            bool result = CheckValue(value);
            if (!result)
            {
                double number;
                ErrorMessage = string.IsNullOrWhiteSpace(value)
                    ? "Введите значение"
                    : !TryParse(value, out number)
                        ? "Введите число"
                        : string.Format(CultureInfo.CurrentCulture, "Значение должно быть в диапазоне от {0} до {1}", MinValue, MaxValue);
                ErrorType = ValidationErrorTypeEnum.Error;
            }
            return base.Validate(value, callFromDerived) && result;
        }
    }
}
