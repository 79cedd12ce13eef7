/*
 * Model for a link-style button entry in a dialog item list. It holds a header and an icon symbol
 * string, both of which raise change notifications, and it reports the LinkButton item kind.
 */
using System.Windows;
using GuiElements.Common.Models;
using GuiElements.UIControls;

namespace GuiElements.Dialogs.CustomDialogs
{
    public class LinkButtonLCItemModel : StateAwareModel, ILCItem
    {
        #region fields
        private string _header = string.Empty;
        private string _iconSymbol = string.Empty;
        #endregion

        #region properties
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
                // The value is compared before it is assigned, so binding targets are notified
                // only when the text really changes; setting the same value does nothing.
                if (_header != value)
                {
                    _header = value;
                    NotifyPropertyChanged("Header");
                }
            }
        }

        /// <summary>
        /// Symbol source for icon
        /// </summary>
        public string IconSymbol
        {
            get
            {
                return _iconSymbol;
            }
            set
            {
                // This uses the same guard as Header, so an unchanged symbol raises no
                // notification.
                if (_iconSymbol != value)
                {
                    _iconSymbol = value;
                    NotifyPropertyChanged("IconSymbol");
                }
            }
        }
        public int TestIndex { get; set; }
        #endregion

        public virtual LCItemType GetItemType() { return LCItemType.LinkButton; }


    }
}
