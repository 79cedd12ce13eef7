/*
 * Models a tree node for a document template. It extends VerticalTreeItemModel, reports its kind
 * as docTemplateItem and offers no roaming control. It carries a title, a bitmap and a uid that
 * raise property-change notifications for bindings, plus a free-form Data string that does not.
 */
using System;
using System.Windows;
using System.Windows.Media;
using GuiElements.Common.Types;

namespace GuiElements.Trees
{
    public class DocTemplateTreeItemModel : VerticalTreeItemModel
    {
        /// <summary>
        /// Starts as an empty string rather than null, so Uid reads as empty until it is assigned.
        /// </summary>
        private string _uid = string.Empty;
        private string _title;
        private ImageSource _bitmap;
        public DocTemplateTreeItemModel(string header, string icon = "") : base(header, icon)
        {
            Title = string.Empty;
            Bitmap = null;
            ShowIdentation = true;
        }

        /// <summary>
        /// Unlike the short constructor, the title and bitmap come from the caller and may be null.
        /// Both constructors turn indentation on.
        /// </summary>
        public DocTemplateTreeItemModel(string header, string icon , string title, ImageSource bitmap) : base(header,icon)
        {
            Title = title;
            Bitmap = bitmap;
            ShowIdentation = true;
        }

        public override TreeItemType Type()
        {
            return TreeItemType.docTemplateItem;
        }

        public override FrameworkElement ProvideRoamingControl()
        {
            return null;
        }

        /// <summary>
        /// This is a plain auto-property, so reassigning it raises no change notification and bound
        /// views do not refresh.
        /// </summary>
        public string Data { get; set; }

        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                if (_title != value)
                {
                    _title = value;
                    NotifyPropertyChanged("Title");
                }
            }
        }

        public ImageSource Bitmap
        {
            get
            {
                return _bitmap;
            }
            set
            {
                // This compares by reference, so a different instance of an identical image still
                // raises Bitmap.
                if (_bitmap != value)
                {
                    _bitmap = value;
                    NotifyPropertyChanged("Bitmap");
                }
            }
        }

        public string Uid
        {
            get
            {
                return _uid;
            }
            set
            {
                if (_uid != value)
                {
                    _uid = value;
                    NotifyPropertyChanged("Uid");
                }
            }
        }
    }
}
