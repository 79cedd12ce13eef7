/*
 * Checkbox parameter with a nullable boolean value and its own label text. Header is redirected:
 * the text goes to CheckBoxHeader and the base header is blanked, so reading Header afterwards
 * gives an empty string.
 */
namespace GuiElements.Panels.Model
{
    public class ParameterCheckBoxModel : ParameterControlModel
    {
        private bool? _value;
        private string _checkBoxHeader;

        public override string Header
        {
            get { return base.Header; }
            set
            {
                CheckBoxHeader = value;
                base.Header = string.Empty;
            } 
        }

        public string CheckBoxHeader
        {
            get { return _checkBoxHeader; }
            set 
            {
                if (value != _checkBoxHeader)
                {
                    _checkBoxHeader = value;
                    NotifyPropertyChanged("CheckBoxHeader");
                }
            }
        }

        public ParameterCheckBoxModel() : base()
        {
            // Goes through the setter; since the field starts null, this notifies and leaves Value
            // false rather than null.
            Value = false;
        }

        public override void ClearValue()
        {
            // Writes the field directly, so no Value notification is raised, and bound views keep
            // the old state until something else notifies.
            _value = false;
        }

        public bool? Value
        {
            get { return _value; }
            set
            {
                if(value != _value)
                {
                    // Null is a distinct third state, so a change from false to null also
                    // notifies.
                    DisableEvent();
                    _value = value;
                    NotifyPropertyChanged("Value");
                    EnableEvent();
                }
            }
        }
    }
}
