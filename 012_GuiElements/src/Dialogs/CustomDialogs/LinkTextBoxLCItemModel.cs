/*
 * Model for a dialog list entry that pairs link text with editable text box content. Both strings
 * start empty and notify on change, and the entry reports the LinkTextBox item kind.
 */
using GuiElements.Common.Models;

namespace GuiElements.Dialogs.CustomDialogs
{
    public class LinkTextBoxLCItemModel : StateAwareModel, ILCItem
    {
        #region fields
        private string _linkText = string.Empty;
        private string _text = string.Empty;
        #endregion

        #region properties
        /// <summary>
        /// Link text
        /// </summary>
        public string LinkText
        {
            get
            {
                return _linkText;
            }
            set
            {
                // The notification name must match the property name, or bound views won't refresh
                // this value.
                if (_linkText != value)
                {
                    _linkText = value;
                    NotifyPropertyChanged("LinkText");
                }
            }
        }

        /// <summary>
        /// TextBox context
        /// </summary>
        public string Text
        {
            get
            {
                return _text;
            }
            set
            {
                // Only a changed value is stored and announced, so writing back the same text
                // raises nothing.
                if (_text != value)
                {
                    _text = value;
                    NotifyPropertyChanged("Text");
                }
            }
        }

        public int TestIndex { get; set; }
        #endregion

        public virtual LCItemType GetItemType() { return LCItemType.LinkTextBox; }

    }
}
