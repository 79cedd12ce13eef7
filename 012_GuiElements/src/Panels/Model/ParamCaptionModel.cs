/*
 * Holds a caption string that is never null, raising PropertyChanged only when the text actually
 * changes.
 */
namespace GuiElements.Panels.Model {
    public class ParamCaptionModel : ParameterControlModel {
        private string _value;

        public ParamCaptionModel() {
            _value = string.Empty;
        }

        public string Value {
            get { return this._value; }
            set {
                // Null is stored as an empty string, so assigning null to an empty caption raises
                // no notification.
                value = value ?? string.Empty;
                if (value != this._value) {
                    this._value = value;
                    NotifyPropertyChanged("Value");
                }
            }
        }
    }
}
