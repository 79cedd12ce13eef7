/*
 * Holds the settings of an image-based smoothness check panel: shifts and scales in both
 * directions, a turn count, transparency, an input mask and a texture image. Each numeric setter
 * ignores NaN and unchanged values and stores the value rounded to a whole number, so the
 * properties are doubles that hold integers. The constructor sets the mask, then ClearValue resets
 * all six numbers to zero. SetImage loads the texture from a file path and logs an unsupported
 * format instead of throwing.
 */
using GuiElements.Utils;
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Media;
using Media = System.Windows.Media;
using Imaging = System.Windows.Media.Imaging;
using Debug = GuiUtils.Debug;

namespace GuiElements.Panels.Model
{
    /// <summary>
    /// Модель для панели элемента ввода параметра "Проверка гладкости" изображением
    /// </summary>
    public class ParamSmoothnessCheckImageModel : ParameterControlModel
    {
        #region Fields

        /// <summary>
        /// Регулярное выражение для ввода
        /// </summary>
        private string _inputMask = string.Empty;

        /// <summary>
        /// Смещение для горизонтального направления
        /// </summary>
        private double _horzShift;

        /// <summary>
        ///  Масштаб для горизонтального направления
        /// </summary>
        private double _horzScale;

        /// <summary>
        /// Смещение для вертикального направления
        /// </summary>
        private double _vertShift;

        /// <summary>
        ///  Масштаб для вертикального направления
        /// </summary>
        private double _vertScale;

        /// <summary>
        ///  Количество оборотов
        /// </summary>
        private double _turnRate;

        /// <summary>
        ///  Степень прозрачности
        /// </summary>
        private double _transparency;

        /// <summary>
        /// Текстура для панели
        /// </summary>
        private ImageSource _image;

        #endregion Fields

        #region Constructor

        public ParamSmoothnessCheckImageModel()
        {
            // Accepts one to three decimal digits, such as 0 to 999.
            Mask = "[0-9]{1,3}";
            // All fields already start at zero, so these setters see no change and raise no
            // notifications here.
            ClearValue();
        }

        #endregion Constructor

        #region Properties

        /// <summary>
        /// Смещение для горизонтального направления
        /// </summary>
        public double HorizontalShift
        {
            get { return _horzShift; }
            set
            {
                // Equals is used because double.Equals treats NaN as equal to NaN, while == would
                // be false. Convert.ToInt32 rounds half to even (2.5 gives 2, 3.5 gives 4) and
                // throws OverflowException outside the int range. The check uses the raw value:
                // with 2 stored, setting 2.4 passes, stores 2 again and notifies.
                if (!value.Equals(double.NaN) && value != _horzShift)
                {
                    _horzShift = Convert.ToInt32(value);
                    NotifyPropertyChanged("HorizontalShift");
                }
            }
        }

        /// <summary>
        ///  Масштаб для горизонтального направления
        /// </summary>
        public double HorizontalScale
        {
            get { return _horzScale; }
            set
            {
                if (!value.Equals(double.NaN) && value != _horzScale)
                {
                    _horzScale = Convert.ToInt32(value);
                    NotifyPropertyChanged("HorizontalScale");
                }
            }
        }

        /// <summary>
        /// Смещение для вертикального направления
        /// </summary>
        public double VerticalShift
        {
            get { return _vertShift; }
            set
            {
                if (!value.Equals(double.NaN) && value != _vertShift)
                {
                    _vertShift = Convert.ToInt32(value);
                    NotifyPropertyChanged("VerticalShift");
                }
            }
        }

        /// <summary>
        ///  Масштаб для вертикального направления
        /// </summary>
        public double VerticalScale
        {
            get { return _vertScale; }
            set
            {
                if (!value.Equals(double.NaN) && value != _vertScale)
                {
                    _vertScale = Convert.ToInt32(value);
                    NotifyPropertyChanged("VerticalScale");
                }
            }
        }

        /// <summary>
        ///  Количество оборотов
        /// </summary>
        public double TurnRate
        {
            get
            {
                return _turnRate;
            }
            set
            {
                // Same NaN filter and rounding as the other numeric setters; for example, 1.6
                // turns is stored as 2.
                if (!value.Equals(double.NaN) && value != _turnRate)
                {
                    _turnRate = Convert.ToInt32(value);
                    NotifyPropertyChanged("TurnRate");
                }
            }
        }

        /// <summary>
        ///  Степень прозрачности
        /// </summary>
        public double Transparency
        {
            get { return _transparency; }
            set
            {
                if (!value.Equals(double.NaN) && value != _transparency)
                {
                    _transparency = Convert.ToInt32(value);
                    NotifyPropertyChanged("Transparency");
                }
            }
        }

        /// <summary>
        /// Регулярное выражение для ввода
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
        /// Текстура для панели
        /// </summary>
        public ImageSource ImageBmp
        {
            get { return _image; }
            set
            {
                // Compares by reference, so assigning a new image object always notifies, even if
                // it shows the same picture.
                if (value != _image)
                {
                    _image = value;
                    NotifyPropertyChanged("ImageBmp");
                }
            }
        }

        #endregion Properties

        /// <summary>
        /// Очистить модель
        /// </summary>
        public override void ClearValue()
        {
            // Goes through the setters, so only values that were not already zero raise a
            // notification.
            HorizontalShift = 0.0;
            HorizontalScale = 0.0;
            VerticalShift = 0.0;
            VerticalScale = 0.0;
            TurnRate = 0;
            Transparency = 0.0;
        }

        /// <summary>
        /// Установить текстуру объекта
        /// </summary>
        /// <param name="filename">имя файла</param>
        public void SetImage(string filename)
        {
            // A null, empty or missing file name is ignored and the current image is kept.
            if (filename != null && filename != string.Empty && File.Exists(filename))
            {
                try
                {
                    // The path is made absolute because the Uri constructor rejects relative
                    // paths. Only NotSupportedException is caught and logged with the file name
                    // and message; any other exception propagates to the caller.
                    ImageBmp = new Imaging.BitmapImage(new Uri(Path.GetFullPath(filename)));
                }
                catch (NotSupportedException ex)
                {
                    Debug.Logger.Instance.Log(TraceEventType.Error,
                        string.Format(Properties.Internal.Error_ParamSmoothness_ImageLoad, filename, ex.Message));
                }
            }
        }
    }
}
