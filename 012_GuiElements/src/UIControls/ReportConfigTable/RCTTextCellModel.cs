/*
 * Holds the free text of a text cell, which starts as an empty string. SetValue accepts only
 * strings and changes the field without notification, while the Value property notifies only when
 * the text differs. The comparison is ordinal and case-sensitive, so a change in case alone counts
 * as a change.
 */
namespace GuiElements.UIControls.ReportConfigTable
{
    public class RCTTextCellModel : RCTCellModel
    {
        private string _value;

        public RCTTextCellModel(RCTColumnModel columnOwner, RCTRowModel rowOwner) : base(columnOwner, rowOwner)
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
