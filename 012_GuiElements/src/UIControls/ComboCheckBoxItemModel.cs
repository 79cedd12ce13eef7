/*
 * Backs one entry of a combo box with check boxes: a header plus a nullable State whose null value
 * is a third, unset state. The constructor writes the fields directly, so initial values raise no
 * notification. The setters notify only on a real change.
 */
using System.Windows;
using System.Windows.Controls;
using GuiElements.Common.Models;
using static System.String;

namespace GuiElements.UIControls {
    public class ComboCheckBoxItemModel : BaseModel {
        private string _header;
        private bool? _state;
        public ComboCheckBoxItemModel(string header, bool? state) {
            _header = header;
            _state = state;
        }
        public string Header {
            get { return _header; }
            set {
                if (_header != value) {
                    _header = value;
                    NotifyPropertyChanged("Header");
                }
            }
        }
        public bool? State {
            get { return _state; }
            set {
                if (_state != value) {
                    _state = value;
                    NotifyPropertyChanged("State");
                }
            }
        }
    }
}
