/*
 * Holds the string value of a button cell, which starts out empty. SetValue ignores anything that
 * is not a string and raises no change notification, while the Value property notifies only when
 * the text actually changes.
 */
namespace GuiElements.UIControls.ReportConfigTable
{
    public class RCTButtonCellModel : RCTCellModel
    {
        private string _value;

        public RCTButtonCellModel(RCTColumnModel columnOwner, RCTRowModel rowOwner) : base(columnOwner, rowOwner)
        {
            _value = string.Empty;
        }

        public override object GetValue()
        {
            return _value;
        }

        public override void SetValue(object val)
        {
            if (val is string)
            {
                _value = val as string;
            }
        }

        public string Value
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
