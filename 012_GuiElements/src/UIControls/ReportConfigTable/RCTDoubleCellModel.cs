/*
 * Holds the numeric value of a double cell along with lower and upper bounds. The value starts at
 * 0 and the bounds span the full double range. SetValue accepts only a boxed double and skips
 * notification, while Value refuses NaN and notifies only on real changes.
 */
namespace GuiElements.UIControls.ReportConfigTable
{
    public class RCTDoubleCellModel : RCTCellModel
    {
        private double _value;
        private double _minValue;
        private double _maxValue;

        public RCTDoubleCellModel(RCTColumnModel columnOwner, RCTRowModel rowOwner) : base(columnOwner, rowOwner)
        {
            _value = 0;
            _minValue = double.MinValue;
            _maxValue = double.MaxValue;
        }

        public override object GetValue()
        {
            return _value;
        }

        public override void SetValue(object val)
        {
            if (val is double)
            {
                _value = (double)val;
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
                // NaN is refused and the old value is kept. Infinities are not NaN, so they pass
                // this test.
                if (_value != value && !double.IsNaN(value))
                {
                    _value = value;
                    NotifyPropertyChanged("Value");
                }
            }
        }

        /// <summary>
        /// The bounds are only stored and announced. The Value setter does not compare against
        /// them.
        /// </summary>
        public double MinValue
        {
            get
            {
                return _minValue;
            }
            set
            {
                if (_minValue != value)
                {
                    _minValue = value;
                    NotifyPropertyChanged("MinValue");
                }
            }
        }

        public double MaxValue
        {
            get
            {
                return _maxValue;
            }
            set
            {
                if (_maxValue != value)
                {
                    _maxValue = value;
                    NotifyPropertyChanged("MaxValue");
                }
            }
        }
    }
}
