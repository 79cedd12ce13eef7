using GuiElements.Common.Models;

namespace GuiElements.Dialogs.CustomDialogs
{
    /// <summary>
    /// Row model for a line of text in the licence dialog list.
    /// </summary>
    public class TextLCItemModel : StateAwareModel, ILCItem
    {
        private string _text = string.Empty;

        public string Text
        {
            get { return _text; }
            set
            {
                if (_text != value)
                {
                    _text = value;
                    NotifyPropertyChanged("Text");
                }
            }
        }

        public int TestIndex { get; set; }

        public virtual LCItemType GetItemType() { return LCItemType.Text; }
    }
}
