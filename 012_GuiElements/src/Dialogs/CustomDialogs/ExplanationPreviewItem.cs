/*
 * Loads an image from a file path and holds it as a preview entry in an explanation list. The
 * image stays null when the file does not exist or loading throws.
 */
using System;
using System.IO;
using System.Windows.Media.Imaging;
using GuiElements.Common.Models;

namespace GuiElements.Dialogs.CustomDialogs
{
    public class ExplanationPreviewItem : BaseModel, IExplanationItem
    {
        private BitmapImage _image;

        public ExplanationPreviewItem(string path)
        {
            try
            {
                // Relative and absolute paths are both accepted. The File.Exists check makes a
                // missing file produce a null image instead of an exception.
                _image = File.Exists(path) ? new BitmapImage(new Uri(path, UriKind.RelativeOrAbsolute)) : null;
            }
            catch (Exception)
            {
                _image = null;
            }
        }


        public virtual ExplanationItemType GetItemType()
        {
            return ExplanationItemType.Preview;
        }


        public BitmapImage Image
        {
            get => _image;
            set
            {
                if (value != _image)
                {
                    _image = value;
                    NotifyPropertyChanged("Image");
                }
            }
        }
    }
}
