/*
 * Holds the chosen string of a combo cell together with the list of strings it can offer. Both
 * start empty. The list is created once and exposed only for reading, so callers fill it in place
 * and its own collection notifications reach bound controls. SetValue accepts only strings and
 * skips notification, and nothing here checks that Value is one of the listed strings.
 */
using System.Collections.ObjectModel;

namespace GuiElements.UIControls.ReportConfigTable
{
    public class RCTComboCellModel : RCTCellModel
    {
        private string _value;
        private ObservableCollection<string> _valueColection;

        public RCTComboCellModel(RCTColumnModel columnOwner, RCTRowModel rowOwner) : base(columnOwner, rowOwner)
        {
            _value = string.Empty;
            _valueColection = new ObservableCollection<string>();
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

        public ObservableCollection<string> ValueCollection
        {
            get
            {
                return _valueColection;
            }
        }
    }
}
