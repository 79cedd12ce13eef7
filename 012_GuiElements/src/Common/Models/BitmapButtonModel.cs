/*
 * Adds a bitmap image to the base button model; unlike the base setters, Bitmap raises
 * NotifyPropertiesChanged on every assignment, even an unchanged one.
 */
using System.Windows;
using System.Windows.Media.Imaging;

namespace GuiElements.Common.Models
{
    public class BitmapButtonModel : BaseButtonModel
    {
        public BitmapSource Bitmap
        {
            get { return _bitmapSource; }
            set
            {
                _bitmapSource = value;
                NotifyPropertiesChanged();
            }
        }

        #region ДАННЫЕ ЧЛЕНЫ

        private BitmapSource _bitmapSource;

        #endregion ДАННЫЕ ЧЛЕНЫ
    }
}
