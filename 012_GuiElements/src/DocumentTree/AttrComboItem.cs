using GuiElements.Common.Models;

namespace GuiElements.DocumentTree
{
    /// <summary>
    /// Entry of a ComboWithLink list: the header shown; AttrLinkClicked hands back its index.
    /// </summary>
    public class AttrComboItem : BaseModel
    {
        private string _header;

        public string Header
        {
            get { return _header; }
            set
            {
                if (_header != value)
                {
                    _header = value;
                    NotifyPropertyChanged(nameof(Header));
                }
            }
        }
    }
}
