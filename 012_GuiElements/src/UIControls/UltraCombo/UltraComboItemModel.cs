/*
 * Holds one combo item's header, selection text and DoNotSort flag, and sets IsChecked to false at
 * construction. Header and Selection raise change notifications only when the new value differs.
 */
using GuiElements.Common.Models;

namespace GuiElements.UIControls.UltraCombo
{
    public class UltraComboItemModel : StateAwareModel
    {
        private string _header;
        private string _selection;

        public UltraComboItemModel(string header)
        {
            _header = header;
            _selection = string.Empty;
            IsChecked = false;
            DoNotSort = false;
        }

        public string Header
        {
            get { return _header; }
            set
            {
                if (_header != value)
                {
                    _header = value;
                    NotifyPropertyChanged("Header");
                }
            }
        }

        public string Selection
        {
            get => _selection;
            set
            {
                if (value != _selection)
                {
                    _selection = value;
                    NotifyPropertyChanged("Selection");
                }
            }
        }

        /// <summary>
        /// Raises no change notification. UltraComboComparer reads this flag to place groups ahead
        /// of the sorted ones.
        /// </summary>
        public bool DoNotSort { get; set; }
    }
}
