/*
 * Models a grid cell that holds a restricted double, paired with a Validator, a spin step and an
 * optional mask. Writes to Value are gated by the validator's current error state. FormattedValue
 * turns the stored double into display text.
 */
namespace GuiElements.Panels.Model
{
    using GuiUtils;
    using GuiElements.Utils;


    public class ParamGridColumnNumeric : ParamGridColumn
    {
        private Validator _validator;
        private double _value;
        private double _spin;
        /// <summary>
        /// The spin step starts at 1 unless one of the longer constructors sets it.
        /// </summary>
        public ParamGridColumnNumeric(double value, Validator validator)
        {
            _value = value;
            _validator = validator;
            _spin = 1;

        }
        public ParamGridColumnNumeric(double value, Validator validator, double spin)
            :
            this(value, validator)
        {
            _spin = spin;
        }

        public ParamGridColumnNumeric(double value, Validator validator, double spin,string regExMask)
            :
            this(value, validator, spin)
        {
            RegExMask = regExMask;
        }

        public override object Clone()
        {
            // The copy gets its own validator from Validator.Clone, so later changes to either
            // validator do not reach the other.
            return new ParamGridColumnNumeric(_value, _validator.Clone() as Validator, _spin, this.RegExMask);
        }

        public override ParamGridColumnEnum ColumnType
        {
            get
            {
                return ParamGridColumnEnum.RestrictedDouble;
            }
        }

        public double Value
        {
            get
            {
                return _value;
            }
            set
            {
                // The incoming number is not checked here. It is kept only while the validator
                // reports no error; otherwise the assignment is silently dropped.
                if (_validator.ErrorType == ValidationErrorTypeEnum.No)
                    _value = value;
            }
        }

        public string FormattedValue
        {
            get
            {
                return FormatValue.FormatDouble(_value,false);
            }
            
        }

        public Validator Validator
        {
            get
            {
                return _validator;
            }
            set
            {
                // The validator must stay non-null, because the Value setter and Clone both
                // dereference it.
                _validator = value;

            }
        }

        public double Spin
        {
            get
            {
                return _spin;
            }

            set
            {
                _spin = value;

            }
        }
    }
}
