using GuiElements.Utils;
using System;
using System.Drawing;
using System.Windows;
using Media = System.Windows.Media;
using Imaging = System.Windows.Media.Imaging;
using Interop = System.Windows.Interop;
using WinAPI = GuiUtils.WinAPI;

namespace GuiElements.Panels.Model
{
    /// <summary>
    ///Model for the panel of the entered parameter "Checking the smoothness with a «Zebra» pattern"
    /// </summary>
    public class ParamSmoothnessCheckZebraModel : ParameterControlModel
    {
        #region Fields
        /// <summary>
        /// Input mask
        /// </summary>
        private string _inputMask = string.Empty;
        /// <summary>
        /// Zebra stripe color
        /// </summary>
        private Media.Color _color;
        /// <summary>
        /// Frequency of stripes
        /// </summary>
        private double _frequency;
        /// <summary>
        ///  Black rate
        /// </summary>
        private double _blackRate;
        /// <summary>
        /// Blur rate
        /// </summary>
        private double _blurRate;
        /// <summary>
        /// Turn rate
        /// </summary>

        private double _turnRate;
        /// <summary>
        /// Transparency
        /// </summary>
        private double _transparency;
        ///<summary>
        ///Texture for panel
        ///</summary>
        private Media.ImageSource _image;


        #endregion Fields
        #region Constructor

        /// <summary>
        /// Same three-digit mask as the image variant. ClearValue then applies the zebra defaults.
        /// </summary>
        public ParamSmoothnessCheckZebraModel() : base()
        {
            Mask = "[0-9]{1,3}";
            ClearValue();
        }

        #endregion Constructor
        #region Properties

        /// <summary>
        /// Zebra stripe color
        /// </summary>
        public Media.Color Color
        {
            get
            {
                return _color;
            }
            set
            {
                // Color is a value type, so this compares the channels, not references.
                if (value != _color)
                {
                    _color = value;
                    NotifyPropertyChanged("Color");
                }
            }
        }
        /// <summary>
        /// Frequency of stripes
        /// </summary>
        public double Frequency
        {
            get { return _frequency; }
            set
            {
                // NaN is rejected, as double.Equals treats NaN as equal to itself. Unlike the
                // image model, the value is stored unrounded.
                if (!value.Equals(double.NaN) && value != _frequency)
                {
                    _frequency = value;
                    NotifyPropertyChanged("Frequency");
                }
            }
        }

        /// <summary>
        /// Black rate
        /// </summary>
        public double BlackRate
        {
            get
            {
                return _blackRate;
            }
            set
            {
                // NaN is rejected. The value is stored unrounded.
                if (!value.Equals(double.NaN) && value != _blackRate)
                {
                    _blackRate = value;
                    NotifyPropertyChanged("BlackRate");
                }
            }
        }
        /// <summary>
        /// Blur rate
        /// </summary>
        public double BlurRate
        {
            get
            {
                return _blurRate;
            }
            set
            {
                // NaN is rejected. The value is stored unrounded.
                if (!value.Equals(double.NaN) && value != _blurRate)
                {
                    _blurRate = value;
                    NotifyPropertyChanged("BlurRate");
                }
            }
        }
        /// <summary>
        /// Turning rate
        /// </summary>
        public double TurnRate
        {
            get
            {
                return _turnRate;
            }
            set
            {
                // NaN is rejected. The value is stored unrounded.
                if (!value.Equals(double.NaN) && value != _turnRate)
                {
                    _turnRate = value;
                    NotifyPropertyChanged("TurnRate");
                }
            }
        }
        /// <summary>
        /// Transparency of stripes
        /// </summary>
        public double Transparency
        {
            get { return _transparency; }
            set
            {
                // NaN is rejected. The value is stored unrounded.
                if (!value.Equals(double.NaN) && value != _transparency)
                {
                    _transparency = value;
                    NotifyPropertyChanged("Transparency");
                }
            }
        }

        /// <summary>
        /// Regular expressions to enter
        /// </summary>
        public string Mask
        {
            get { return _inputMask; }
            set
            {
                if (value != _inputMask)
                {
                    _inputMask = value;
                    NotifyPropertyChanged("Mask");
                }
            }
        }

        /// <summary>
        /// Texture for panel
        /// </summary>
        public Media.ImageSource ImageBmp
        {
            get { return _image; }
            set
            {
                if (value != _image)
                {
                    _image = value;
                    NotifyPropertyChanged("ImageBmp");
                }
            }
        }

        #endregion Properties
        #region Public methods

        /// <summary>
        /// Перерисовывает модель с дефолтными параметрами
        /// </summary>
        //Redraws the model with the default parameters
        public override void ClearValue()
        {
            // Defaults are black stripes at frequency 1, with every rate and the transparency at
            // zero.
            Color = System.Windows.Media.Color.FromRgb(0, 0, 0);
            Frequency = 1.0;
            BlackRate = 0;
            BlurRate = 0;
            TurnRate = 0;
            Transparency = 0;
        }
        /// <summary>
        /// Set the image of the object.
        /// </summary>
        /// <param name="hbmp"></param>
        public void SetImage(IntPtr hbmp)
        {
            // A zero handle leaves the current image in place. The caller's handle is only read
            // here, not deleted.
            if (hbmp != IntPtr.Zero)
            {
                using (Bitmap bmp = Image.FromHbitmap(hbmp))
                {
                    // GetHbitmap makes a second GDI bitmap owned by this method. It must be
                    // deleted after conversion, or each call leaks a GDI handle.
                    IntPtr pointer = bmp.GetHbitmap();
                    // CreateBitmapSourceFromHBitmap copies the pixels, so deleting the handle
                    // afterwards does not affect ImageBmp.
                    ImageBmp = Interop.Imaging.CreateBitmapSourceFromHBitmap(pointer, IntPtr.Zero, Int32Rect.Empty, Imaging.BitmapSizeOptions.FromEmptyOptions());//Преобразование Bitmap в BitmapSource
                    WinAPI.DeleteObject(pointer); //Очистка битмапа под указателем pointer
                }
            }
        }
        #endregion
    }
}
