/*
 * Abstract base for entries in a style library list, holding the display data shared by every
 * kind: header text, style ID, a UI element used as a preview and a group name. Each setter raises
 * NotifyPropertyChanged from BaseModel only when the new value differs. Subclasses report their
 * kind through ItemType.
 */
using GuiElements.Common.Models;
using System.Windows;

namespace GuiElements.UIControls
{
    public abstract class StyleLibObserverItemModel : BaseModel
    {
        private string _header;
        private string _styleID;
        private UIElement _canvasImage;
        private string _groupName;

        public StyleLibObserverItemModel()
        {
            _header = string.Empty;
            _styleID = string.Empty;
            // The preview starts null, so consumers must handle an item that has no image yet.
            _canvasImage = null;
            _groupName = string.Empty;
        }

        /// <summary>
        /// Each subclass returns its own fixed kind; LineStyleItemModel returns LineStyle.
        /// </summary>
        public abstract StyleLibItemTypeEnum ItemType();

        public string Header
        {
            get { return _header; }
            set
            {
                if (_header != value)
                {
                    _header = value;
                    this.NotifyPropertyChanged(nameof(Header));
                }
            }
        }

        public string StyleID
        {
            get { return _styleID; }
            set
            {
                if (_styleID != value)
                {
                    _styleID = value;
                    this.NotifyPropertyChanged(nameof(StyleID));
                }
            }
        }

        public UIElement CanvasImage
        {
            get { return _canvasImage; }
            set
            {
                // UIElement is compared by reference, so only a different element object notifies.
                if (_canvasImage != value)
                {
                    _canvasImage = value;
                    NotifyPropertyChanged(nameof(CanvasImage));
                }
            }
        }
        public string GroupName
        {
            get { return _groupName; }
            set
            {
                if (_groupName != value)
                {
                    _groupName = value;
                    this.NotifyPropertyChanged(nameof(GroupName));
                }
            }
        }
    }
}
