/*
 * Holds the value of an integer cell, kept internally as a double, together with int bounds that
 * default to the full int range. SetValue takes a boxed int or double and converts it, so a boxed
 * 3 becomes 3.0 and GetValue then returns a boxed double rather than an int. Value refuses NaN and
 * notifies only on real changes. Fractional values such as 2.5 are stored as given.
 */
using System;

namespace GuiElements.UIControls.ReportConfigTable
{
    public class RCTIntCellModel : RCTCellModel
    {
        private double _value;
        private int _minValue;
        private int _maxValue;

        public RCTIntCellModel(RCTColumnModel columnOwner, RCTRowModel rowOwner) : base(columnOwner, rowOwner)
        {
            _value = 0;
            _minValue = int.MinValue;
            _maxValue = int.MaxValue;
        }

        public override object GetValue()
        {
            return _value;
        }

        public override void SetValue(object val)
        {
            // Other numeric types, such as long or float, fail both type tests and are ignored.
            if (val is int || val is double)
            {
                _value = Convert.ToDouble(val);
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
                if (_value != value && !double.IsNaN(value))
                {
                    // value is already a double here, so the conversion returns it unchanged.
                    _value = Convert.ToDouble(value);
                    NotifyPropertyChanged("Value");
                }
            }
        }

        /// <summary>
        /// The bounds are only stored and announced. Value does not check against them.
        /// </summary>
        public int MinValue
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

        public int MaxValue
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
