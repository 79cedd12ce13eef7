/*
 * Edits a numeric interval while keeping the last committed lower and upper values as a baseline.
 * SetInterval loads both values and sets the baseline, and edits then change only LowerValue and
 * UpperValue. IsAllowedSendNewValue asks for both validators to pass, no NaN and a change from the
 * baseline. After sending, OnSendNewValueValue moves the baseline to the sent values. When
 * IsNeedReestablishParamValue is true, ReestablishParamValue puts the baseline back.
 */
using System;
using GuiElements.Commands;
using GuiElements.Utils;
using GuiUtils;

namespace GuiElements.Panels.Model {
    public class ParamNumericIntervalModel : ParameterControlModel {
        private double _lowerValue;
        private double _upperValue;

        private double _lowerParamValue;
        private double _upperParamValue;

        private Validator _lowerValueValidator;
        private Validator _upperValueValidator;

        public double LowerValue {
            get => this._lowerValue;
            set {
                // Notifies on every set, even when the value is unchanged.
                this._lowerValue = value;
                NotifyPropertyChanged("LowerValue");
            }
        }

        public double UpperValue {
            get => this._upperValue;
            set {
                this._upperValue = value;
                NotifyPropertyChanged("UpperValue");
            }
        }

        public Validator LowerValueValidator {
            get => this._lowerValueValidator;
            set {
                if (value != this._lowerValueValidator) {
                    this._lowerValueValidator = value;
                    NotifyPropertyChanged("LowerValueValidator");
                }
            }
        }

        public Validator UpperValueValidator {
            get => this._upperValueValidator;
            set {
                if (value != this._upperValueValidator) {
                    this._upperValueValidator = value;
                    NotifyPropertyChanged("UpperValueValidator");
                }
            }
        }

        /// <summary>
        /// Reads both validators, so SetValidator must be called before this or any property built
        /// on it.
        /// </summary>
        public bool IsValidValue => this._lowerValueValidator.IsValid && this._upperValueValidator.IsValid;

        public bool IsValueChanged =>
            FormatValue.IsDifferent(this._lowerValue, this._lowerParamValue) ||
            FormatValue.IsDifferent(this._upperValue, this._upperParamValue);

        public bool IsNanValue => Double.IsNaN(this._lowerValue) || Double.IsNaN(this._upperValue);

        public bool IsAllowedSendNewValue => IsValidValue && !IsNanValue && IsValueChanged;

        /// <summary>
        /// Triggers a revert when either validator fails, or when a value is NaN and State cast to
        /// uint is not zero; NaN with State 0 needs no revert and still cannot be sent.
        /// </summary>
        public bool IsNeedReestablishParamValue =>
            !IsValidValue || (IsNanValue && (uint) this.State != 0);

        /// <summary>
        /// For example, SetInterval(1, 5) followed by UpperValue = 8 makes IsValueChanged true;
        /// after OnSendNewValueValue the baseline becomes (1, 8).
        /// </summary>
        public void SetInterval(double lowerValue, double upperValue) {
            LowerValue = lowerValue;
            UpperValue = upperValue;
            this._lowerParamValue = this._lowerValue;
            this._upperParamValue = this._upperValue;
        }

        public void SetValidator(Validator validator) {
            LowerValueValidator = validator;
            // The upper bound gets a clone, so the two properties hold separate validator objects;
            // a null validator throws here.
            UpperValueValidator = (Validator)validator.Clone();
        }

        public void ReestablishParamValue() {
            LowerValue = this._lowerParamValue;
            UpperValue = this._upperParamValue;
        }

        public void OnSendNewValueValue() {
            this._lowerParamValue = this._lowerValue;
            this._upperParamValue = this._upperValue;
        }
    }
}
