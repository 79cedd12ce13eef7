/*
 * Model for a check box entry in a dialog item list. It exposes a header that raises a change
 * notification through the inherited NotifyPropertyChanged, and it reports its kind as CheckBox.
 */
using GuiElements.Common.Models;

namespace GuiElements.Dialogs.CustomDialogs
{
    /// <summary>
    /// Класс модели пункта CheckBox
    /// </summary>
    public class CheckBoxLCItemModel : StateAwareModel, ILCItem
    {
        private string _header = string.Empty;
        /// <summary>
        /// Header text
        /// </summary>
        public string Header
        {
            get
            {
                return _header;
            }
            set
            {
                if (_header != value)
                {
                    _header = value;
                    NotifyPropertyChanged("Header");
                }
            }
        }

        public virtual LCItemType GetItemType() { return LCItemType.CheckBox; }

        public int TestIndex { get; set; }

        /// <summary>
        /// Starts at -1 unless a caller assigns it.
        /// </summary>
        public int CheckID { get; set; } = -1;
    }
}
