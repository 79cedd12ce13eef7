/*
 * Model for a numeric slider parameter: a double Value with Min, Max and Step, an input mask for
 * typed text, and a NumericRangeValidator whose bounds follow Min and Max through their setters.
 * The value can also be exchanged with native memory as a single double through SetValue and
 * GetValue on an IntPtr. ClearValue resets the value to Min.
 */
using System;
using System.Runtime.InteropServices;
using GuiElements.Utils;

namespace GuiElements.Panels.Model
{
    public class ParamSliderModel : ParameterControlModel
    {
        private double _value;
        private double _min;
        /// <summary>
        /// The default range is 0 to 100 with a step of 1, matching the bounds both constructors
        /// give the validator.
        /// </summary>
        private double _max = 100;
        private NumericRangeValidator _validator;
        private double _step = 1;
        private bool _clickToValue = true;
        private string _inputMask = string.Empty;

        public ParamSliderModel()
        {
            // The mask allows an optional minus sign, digits, and one dot or comma as the decimal
            // separator, for example -12,5 or .5.
            Mask = @"-?\d*(\.|,)?\d*";
            // The default constructor does not use the Min and Max setters; the validator gets its
            // 0 to 100 bounds here directly.
            _validator = new NumericRangeValidator(0, 100,@"[0-9]{1,3}",@".*");
        }
        public ParamSliderModel(Double min, Double max)
        {
            // The validator is created first: the Min and Max setters copy their bounds into it.
            _validator = new NumericRangeValidator(0, 100, @"[0-9]{1,3}", @".*");
            // The setters do nothing when the new bound equals the field. For example, min 0
            // leaves both Min and the validator's MinValue untouched, which is consistent because
            // both already start at 0.
            Min = min;
            Max = max;
            Mask = @"-?\d*(\.|,)?\d*";
        }

        public Double Value
        {
            get { return _value; }
            set
            {
                // NaN is dropped without notice. Any other value is stored and notified even if it
                // is unchanged, and it is not clamped to Min and Max.
                if (!double.IsNaN(value))
                {
                    _value = value;
                    NotifyPropertyChanged("Value");
                }
            }
        }

        public Double Min
        {
            get { return _min; }
            set
            {
                if (value != _min)
                {
                    _min = value;
                    _validator.MinValue = value;
                    NotifyPropertyChanged("Min");
                }
            }
        }

        public Double Max
        {
            get { return _max; }
            set
            {
                if (value != _max)
                {
                    _max = value;
                    _validator.MaxValue = value;
                    NotifyPropertyChanged("Max");
                }
            }
        }

        public Double Step
        {
            get { return _step; }
            set
            {
                // As with Value, NaN is dropped, and any other step is stored and notified.
                if (!double.IsNaN(value))
                {
                    _step = value;
                    NotifyPropertyChanged("Step");
                }
            }
        }

        public Boolean ClickToValue
        {
            get { return _clickToValue; }
            set
            {
                if (value != _clickToValue)
                {
                    _clickToValue = value;
                    NotifyPropertyChanged("ClickToValue");
                }
            }
        }

        public String Mask
        {
            get { return _inputMask; }
            set
            {
                if (value != _inputMask)
                {
                    _inputMask = value;
                    NotifyPropertyChanged("Mask");
                }
            }
        }

        public virtual NumericRangeValidator Validator
        {
            get { return _validator; }
            set
            {
                // A new validator does not receive the current Min and Max. Later Min or Max
                // changes update whichever validator is current at that time.
                if (value != _validator)
                {
                    _validator = value;
                    NotifyPropertyChanged("Validator");
                }
            }
        }

        public override void ClearValue()
        {
            // Goes through the Value setter, so a notification is raised.
            Value = _min;
        }

        public override void SetValue(IntPtr intPtr)
        {
            // A null pointer is ignored. Otherwise exactly one double, 8 bytes, is read from it.
            if (intPtr != IntPtr.Zero)
            {
                Double[] data = new Double[1];
                Marshal.Copy(intPtr, data, 0, 1);
                DisableEvent();
                Value = data[0];
                EnableEvent();
            }
        }

        public override bool GetValue(IntPtr intPtr)
        {
            var result = false;
            if (intPtr != IntPtr.Zero)
            {
                // Writes one double to the pointer, so the caller must supply room for it. The
                // method returns false only for a null pointer.
                Marshal.Copy(new[] { Value }, 0, intPtr, 1);
                result = true;
            }
            return result;
        }
    }
}
