using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

// The validators only the dialogs use; they sit beside Validator and NumericRangeValidator in
// GuiElements.Utils, where their callers name them.
namespace GuiElements.Utils
{
    /// <summary>
    /// Accepts a text that matches the regular expression ValidateMask (no mask accepts all).
    /// </summary>
    public class RegExValidator : Validator
    {
        public string ValidateMask { get; set; }

        public override bool CheckValue(string value)
        {
            return string.IsNullOrEmpty(ValidateMask) || Regex.IsMatch(value ?? string.Empty, ValidateMask);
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
                ErrorType = ValidationErrorTypeEnum.Error;
            }
            return base.Validate(value, callFromDerived) && result;
        }
    }

    /// <summary>
    /// Checks a text against ListOfAllowedValues (case sensitive): in ValueСoincidence mode the
    /// text must be one of them, in ContainsValue mode (typing) part of one of them. A failure
    /// reports ValidationErrorText.
    /// </summary>
    public class ListValidator : Validator
    {
        public List<string> ListOfAllowedValues { get; } = new List<string>();

        public string ValidationErrorText { get; set; }

        public ListValidationTypeEnum ValidationType { get; set; } = ListValidationTypeEnum.ContainsValue;

        public override bool CheckValue(string value)
        {
            return CheckValue(value, ValidationType);
        }

        public bool CheckValue(string value, ListValidationTypeEnum validationType)
        {
            if (value == null)
            {
                return false;
            }
            return validationType == ListValidationTypeEnum.ValueСoincidence
                ? ListOfAllowedValues.Contains(value)
                : ListOfAllowedValues.Exists(n => n.Contains(value));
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
                ErrorMessage = ValidationErrorText;
                ErrorType = ValidationErrorTypeEnum.Error;
            }
            return base.Validate(value, callFromDerived) && result;
        }
    }

    /// <summary>
    /// Range check for an angle in degrees; besides a plain number it accepts the degree, minute
    /// and second form 12°30'15".
    /// </summary>
    public class AngleValidator : NumericRangeValidator
    {
        private static readonly Regex DmsPattern = new Regex("^\\s*([-+]?)\\s*(\\d+(?:[.,]\\d+)?)\\s*°(?:\\s*(\\d+(?:[.,]\\d+)?)\\s*')?(?:\\s*(\\d+(?:[.,]\\d+)?)\\s*\")?\\s*$");

        public AngleValidator(double minValue, double maxValue)
            : base(minValue, maxValue)
        {
            InputMask = "^[-+]?\\d*([.,]\\d*)?(°\\d*([.,]\\d*)?('\\d*([.,]\\d*)?\"?)?)?$";
        }

        /// <summary>
        /// The angle in degrees of a plain number or of the degree/minute/second form.
        /// </summary>
        public static bool TryParseAngle(string value, out double degrees)
        {
            if (TryParse(value, out degrees))
            {
                return true;
            }
            var match = DmsPattern.Match(value ?? string.Empty);
            if (!match.Success)
            {
                return false;
            }
            degrees = Part(match.Groups[2].Value) + Part(match.Groups[3].Value) / 60.0 + Part(match.Groups[4].Value) / 3600.0;
            if (match.Groups[1].Value == "-")
            {
                degrees = -degrees;
            }
            return true;
        }

        private static double Part(string text)
        {
            return string.IsNullOrEmpty(text) ? 0.0 : double.Parse(text.Replace(',', '.'), CultureInfo.InvariantCulture);
        }

        public override bool CheckValue(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return AllowEmptyValue;
            }
            double degrees;
            return TryParseAngle(value, out degrees) && degrees >= MinValue && degrees <= MaxValue;
        }

        public override bool Validate(string value, bool callFromDerived = false)
        {
            if (!EnableValidation)
            {
                return true;
            }
            double degrees;
            if (!string.IsNullOrWhiteSpace(value) && TryParseAngle(value, out degrees) && !TryParse(value, out _))
            {
                // The degree form is checked here; the numeric check of the base would refuse it.
                bool inRange = degrees >= MinValue && degrees <= MaxValue;
                if (!inRange)
                {
                    ErrorMessage = string.Format(CultureInfo.CurrentCulture, "Значение должно быть в диапазоне от {0} до {1}", MinValue, MaxValue);
                    ErrorType = ValidationErrorTypeEnum.Error;
                }
                else
                {
                    ResetError();
                }
                return inRange;
            }
            return base.Validate(value, callFromDerived);
        }
    }
}
