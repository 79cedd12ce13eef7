/*
 * Holds the display text and help id for a link entry in an explanation list. Through the base
 * model, it raises a change notification only when a setter receives a value different from the
 * stored one.
 */
using GuiElements.Common.Models;

namespace GuiElements.Dialogs.CustomDialogs
{
    public class ExplanationLinkItem : BaseModel, IExplanationItem
    {
        private string _text;
        private int _helpId;

        public ExplanationLinkItem(string text, int help)
        {
            _text = text;
            _helpId = help;
        }


        /// <summary>
        /// Returns the Link kind so code handling mixed explanation items can tell this entry apart
        /// from text and preview entries.
        /// </summary>
        public virtual ExplanationItemType GetItemType()
        {
            return ExplanationItemType.Link;
        }


        public string Text
        {
            get => _text;
            set
            {
                if (value != _text)
                {
                    _text = value;
                    NotifyPropertyChanged("Text");
                }
            }
        }

        public int HelpId
        {
            get => _helpId;
            set
            {
                if (value != _helpId)
                {
                    _helpId = value;
                    NotifyPropertyChanged("HelpId");
                }
            }
        }
    }
}
