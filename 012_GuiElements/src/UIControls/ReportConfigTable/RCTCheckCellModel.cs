/*
 * Holds the boolean value of a check cell, which starts as false. SetValue accepts only a boxed
 * bool and changes the field without notification, while the Value property notifies only when the
 * value flips.
 */
namespace GuiElements.UIControls.ReportConfigTable
{
    public class RCTCheckCellModel : RCTCellModel
    {
        private bool _value;

        public RCTCheckCellModel(RCTColumnModel columnOwner, RCTRowModel rowOwner) : base(columnOwner, rowOwner)
        {
            _value = false;
        }

        public override object GetValue()
        {
            return _value;
        }

        /// <summary>
        /// Null or values of other types, such as the string "true", leave the value unchanged.
        /// </summary>
        public override void SetValue(object val)
        {
            if (val is bool)
            {
                _value = (bool)val;
            }
        }

        public bool Value
        {
            get
            {
                return _value;
            }
            set
            {
                if (_value != value)
                {
                    _value = value;
                    NotifyPropertyChanged("Value");
                }
            }
        }
    }
}
