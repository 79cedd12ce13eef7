/*
 * Combo-box item that pairs a displayed header, passed to the base item model, with a property
 * identifier that raises a change notification when it is replaced.
 */
using GuiElements.UIControls.UltraCombo;

namespace GuiElements.ApplicationModels
{
    public class ColumnsConfigItemModel : UltraComboItemModel
    {
        private string _propID;
        public ColumnsConfigItemModel(string propID, string header) : base(header)
        {
            _propID = propID;
        }

        public string PropertyID
        {
            get { return _propID; }
            set
            {
                // Equal values are skipped, so no notification fires for them.
                if (_propID != value)
                {
                    _propID = value;
                    NotifyPropertyChanged("PropertyID");
                }
            }
        }
    }
}
