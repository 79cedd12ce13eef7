/*
 * Names a component group by Header and identifies it by Id. Only Header raises change
 * notification, and ToString returns the header, so plain list displays show the name.
 */
using GuiElements.Common.Models;

namespace GuiElements.ComponentGroupsPanel.Model { 
    public class ComponentGroupModel : BaseModel {

        private string _header;

        public ComponentGroupModel(string name, uint id) {
            Header = name;
            Id = id;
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

        public uint Id { get; set; }

        public override string ToString() {
            return Header;
        }
    }
}
